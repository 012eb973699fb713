// Stands in for the C runtime, the C++ runtime's throw helpers, comutil and the COM task-memory and
// BSTR functions that this DLL imports. The heap is libc's; BSTRs are Mono's.
using System;
using System.Runtime.InteropServices;

internal unsafe partial class Module1
{
    [DllImport("libc")] internal static extern void* malloc(uint size);
    [DllImport("libc")] internal static extern void free(void* p);
    [DllImport("libc")] internal static extern void* calloc(uint count, uint size);
    [DllImport("libc")] internal static extern void* realloc(void* p, uint size);
    [DllImport("libc")] internal static extern void* memmove(void* dest, void* src, uint count);
    [DllImport("libc")] internal static extern uint malloc_usable_size(void* p);
    [DllImport("libc")] internal static extern void* memset(void* dest, int value, uint count);
    [DllImport("libc", EntryPoint = "strdup")] internal static extern sbyte* _strdup(sbyte* text);

    /// <summary>_wcsdup: a heap copy of a 16-bit wide string (libc's wchar_t is 32 bits).</summary>
    internal static char* _wcsdup(char* text)
    {
        if (text == null)
            return null;
        int length = 0;
        while (text[length] != '\0')
            length++;
        char* copy = (char*)malloc((uint)(length * 2 + 2));
        if (copy != null)
            memmove(copy, text, (uint)(length * 2 + 2));
        return copy;
    }

    /// <summary>Blocks that operator new gave this thread, less those it deleted.</summary>
    [ThreadStatic] internal static int HeapBlocks;
    /// <summary>operator new: throws the memory exception when the heap is exhausted.</summary>
    internal static void* @new(uint size)
    {
        void* p = malloc(size == 0 ? 1u : size);
        if (p == null)
            AfxThrowMemoryException();
        HeapBlocks++;
        return p;
    }
    internal static void delete(void* p)
    {
        if (p != null)
            HeapBlocks--;
        free(p);
    }
    internal static void delete(void* p, uint size)
    {
        delete(p);
    }
    /// <summary>operator delete[]</summary>
    internal static void DeleteArray(uint p)
    {
        free((void*)p);
    }
    internal static void DeleteArray(int p)
    {
        free((void*)p);
    }
    /// <summary>_recalloc: resizes a block and zeroes the bytes past the old size.</summary>
    internal static void* _recalloc(void* p, uint count, uint size)
    {
        ulong total = (ulong)count * size;
        if (total > uint.MaxValue)
            return null;
        uint old = p == null ? 0u : malloc_usable_size(p);
        byte* q = (byte*)realloc(p, (uint)total == 0 ? 1u : (uint)total);
        for (uint i = old; q != null && i < (uint)total; i++)
            q[i] = 0;
        return q;
    }
    internal static void _invalid_parameter_noinfo_noreturn()
    {
        throw new ArgumentException("invalid parameter");
    }
    /// <summary>std::_Throw_bad_array_new_length: an allocation size that does not fit.</summary>
    internal static void _Throw_bad_array_new_length()
    {
        throw new OutOfMemoryException("bad array new length");
    }
    internal static void _atexit_m(delegate*<void> handler)
    {
        IntPtr fn = (IntPtr)handler;
        AppDomain.CurrentDomain.ProcessExit += (s, e) => ((delegate*<void>)fn)();
    }
    internal static void ___CxxCallUnwindDelDtor(delegate*<void*, void> dtor, void* p)
    {
        dtor(p);
    }
    /// <summary>COM task memory is libc's heap (as Mono's); null when the memory can't be had.</summary>
    internal static void* CoTaskMemAlloc(uint size)
    {
        return malloc(size);
    }
    internal static void* CoTaskMemRealloc(void* p, uint size)
    {
        return realloc(p, size);
    }
    internal static void CoTaskMemFree(void* p)
    {
        free(p);
    }
    internal static void SysFreeString(uint bstr)
    {
        Marshal.FreeBSTR((IntPtr)bstr);
    }
    internal static uint SysStringLen(uint bstr)
    {
        return *(uint*)(bstr - 4) / 2;
    }
    /// <summary>_com_util::ConvertStringToBSTR: the text is in the ANSI code page.</summary>
    internal static int ConvertStringToBSTR(sbyte* text)
    {
        if (text == null)
            return 0;
        int length = 0;
        while (text[length] != 0)
            length++;
        return (int)Marshal.StringToBSTR(new string(text, 0, length, AnsiCodePage));
    }
    internal static void _com_issue_error(int hr)
    {
        throw new COMException("com error", hr);
    }
}

/// <summary>The MFC exceptions this DLL raises.</summary>
internal class CMemoryException : Exception { }
internal class CInvalidArgException : Exception { }
internal class COleException : Exception
{
    internal readonly int m_sc;
    internal COleException(int sc) { m_sc = sc; }
}
