using System;
using System.Runtime.InteropServices;

/// <summary>Test data in unmanaged memory: zeroed blocks and wide or narrow strings.</summary>
static unsafe class Native
{
    public static T* Block<T>(int size) where T : unmanaged => (T*)Module1.calloc(1, (uint)size);
    public static char* W(string s) => (char*)Marshal.StringToHGlobalUni(s);
    public static sbyte* A(string s) => (sbyte*)Marshal.StringToHGlobalAnsi(s);
    public static byte[] Utf8(string s) => System.Text.Encoding.UTF8.GetBytes(s + "\0");
    /// <summary>A wide string (std.wstring layout) holding the text.</summary>
    public static std.wstring* Str(string s)
    {
        std.wstring* str = Block<std.wstring>(24);
        *(int*)((byte*)str + 20) = 7;
        return Module1.StringAssign(str, W(s));
    }
    public static string Text(std.wstring* s)
    {
        char* p = *(int*)((byte*)s + 20) >= 8 ? *(char**)s : (char*)s;
        return new string(p, 0, *(int*)((byte*)s + 16));
    }
}
static class Heap
{
    /// <summary>Heap blocks the action deletes.</summary>
    public static int Freed(Func<Action> setUp)
    {
        Action action = setUp();
        int before = Module1.HeapBlocks;
        action();
        return before - Module1.HeapBlocks;
    }
}
