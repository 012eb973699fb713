// Stands in for kernel32's critical sections and code-page conversion, ole32's per-thread
// initialisation, advapi32's registry (in memory), gdi32's DCs and bitmaps, and msvfw32's DrawDib:
// each a handle table with its real state.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

internal unsafe partial class Module1
{
    static readonly Dictionary<int, object> criticalSections = new Dictionary<int, object>();
    internal static int InitializeCriticalSectionAndSpinCount(_RTL_CRITICAL_SECTION* section, uint spinCount)
    {
        return InitializeCriticalSectionEx(section, spinCount, 0u);
    }
    /// <summary>InitializeCriticalSectionEx: only CRITICAL_SECTION_NO_DEBUG_INFO is a valid flag.</summary>
    internal static int InitializeCriticalSectionEx(_RTL_CRITICAL_SECTION* section, uint spinCount, uint flags)
    {
        if ((flags & ~0x01000000u) != 0)
        {
            SetLastError(87); // ERROR_INVALID_PARAMETER
            return 0;
        }
        lock (criticalSections)
            criticalSections[(int)section] = new object();
        return 1;
    }
    static object Section(_RTL_CRITICAL_SECTION* section)
    {
        lock (criticalSections)
            return criticalSections[(int)section];
    }
    internal static void EnterCriticalSection(_RTL_CRITICAL_SECTION* section)
    {
        Monitor.Enter(Section(section));
    }
    internal static void LeaveCriticalSection(_RTL_CRITICAL_SECTION* section)
    {
        Monitor.Exit(Section(section));
    }
    internal static bool IsCriticalSectionHeld(_RTL_CRITICAL_SECTION* section)
    {
        return Monitor.IsEntered(Section(section));
    }
    /// <summary>The ANSI code page (CP_ACP): Windows-1252.</summary>
    internal static readonly Encoding AnsiCodePage = Encoding.GetEncoding(1252);
    internal static int MultiByteToWideChar(uint codePage, uint flags, sbyte* source, int sourceLength, char* dest, int destLength)
    {
        Encoding encoding;
        switch (codePage)
        {
            case 0: case 1252: encoding = AnsiCodePage; break;
            case 28591: encoding = Encoding.GetEncoding(28591); break;
            case 65001: encoding = Encoding.UTF8; break;
            default:
                SetLastError(87);
                return 0;
        }
        string text = encoding.GetString((byte*)source, sourceLength);
        // Only the byte count given is converted: a sourceLength of -1 is not read as a
        // null-terminated string, unlike Windows, which converts up to and including the
        // terminator. The flags are ignored, so MB_ERR_INVALID_CHARS never fails on invalid input
        // as it does in Windows.
        if (destLength == 0)
            return text.Length;
        if (text.Length > destLength)
        {
            SetLastError(122); // ERROR_INSUFFICIENT_BUFFER
            return 0;
        }
        for (int i = 0; i < text.Length; i++)
            dest[i] = text[i];
        return text.Length;
    }
    /// <summary>FindResourceW: a resource of this DLL (src/), by type and id; a type or name given as a
    /// string is none of them.</summary>
    internal static void* FindResourceW(HINSTANCE__* module, char* name, char* type)
    {
        if (module != DllInstance || !Resources.TryGetValue((int)type, out var ids))
        {
            SetLastError(1813); // ERROR_RESOURCE_TYPE_NOT_FOUND
            return null;
        }
        if (!ids.ContainsKey((int)name))
        {
            SetLastError(1814); // ERROR_RESOURCE_NAME_NOT_FOUND
            return null;
        }
        return (void*)(((int)type << 16) | (int)name);
    }
    [ThreadStatic] internal static int OleInitCount;
    internal static int OleInitialize(void* reserved)
    {
        return OleInitCount++ == 0 ? 0 : 1;
    }
    internal static void OleUninitialize()
    {
        OleInitCount--;
    }

    /// <summary>Registry values by key handle and value name: type and bytes. The predefined keys are open.</summary>
    internal static readonly Dictionary<int, Dictionary<string, KeyValuePair<uint, byte[]>>> Registry = new Dictionary<int, Dictionary<string, KeyValuePair<uint, byte[]>>>
    {
        [unchecked((int)0x80000000)] = new Dictionary<string, KeyValuePair<uint, byte[]>>(),
        [unchecked((int)0x80000001)] = new Dictionary<string, KeyValuePair<uint, byte[]>>(),
        [unchecked((int)0x80000002)] = new Dictionary<string, KeyValuePair<uint, byte[]>>(),
    };
    internal static int RegSetValueExW(int key, char* name, int reserved, uint type, byte* data, uint size)
    {
        lock (Registry)
        {
            if (!Registry.TryGetValue(key, out var values))
                return 6; // ERROR_INVALID_HANDLE
            byte[] bytes = new byte[size];
            for (int i = 0; i < size; i++)
                bytes[i] = data[i];
            values[ToNETString(name)] = new KeyValuePair<uint, byte[]>(type, bytes);
            return 0;
        }
    }
    internal static int RegCloseKey(uint key)
    {
        lock (Registry)
        {
            if (!Registry.ContainsKey((int)key))
                return 6;
            if (key < 0x80000000u)
                Registry.Remove((int)key);
            return 0;
        }
    }

    /// <summary>GDI objects by handle: kind (1 DC, 2 bitmap, 3 window DC), width, height.</summary>
    internal static readonly Dictionary<int, int[]> GdiObjects = new Dictionary<int, int[]>();
    static int nextGdi = 0x40000;
    static int NewGdi(int kind, int width, int height)
    {
        lock (GdiObjects)
        {
            GdiObjects[++nextGdi] = new[] { kind, width, height };
            return nextGdi;
        }
    }
    static int DeleteGdi(int handle, int kind)
    {
        lock (GdiObjects)
            return GdiObjects.TryGetValue(handle, out int[] o) && o[0] == kind && GdiObjects.Remove(handle) ? 1 : 0;
    }
    internal static HDC__* CreateCompatibleDC(HDC__* dc)
    {
        return (HDC__*)NewGdi(1, 1, 1);
    }
    internal static int DeleteDC(uint dc)
    {
        return DeleteGdi((int)dc, 1);
    }
    internal static int ReleaseDC(int hWnd, int dc)
    {
        return DeleteGdi(dc, 3);
    }
    internal static void* CreateCompatibleBitmap(HDC__* dc, int width, int height)
    {
        return (void*)NewGdi(2, width, height);
    }
    /// <summary>
    /// Only handles made by CreateCompatibleBitmap can be deleted here; any other handle gives 0,
    /// unlike Windows, where DeleteObject also frees pens, brushes, fonts, regions and palettes.
    /// </summary>
    internal static int DeleteObject(int handle)
    {
        return DeleteGdi(handle, 2);
    }
    /// <summary>CGdiObject's destructor: deletes the object it holds at +4.</summary>
    internal static void DestroyGdiObject(CniGDIObj* obj)
    {
        if (*(int*)((byte*)obj + 4) != 0)
            DeleteObject(*(int*)((byte*)obj + 4));
        *(int*)((byte*)obj + 4) = 0;
    }

    /// <summary>Each DrawDibDraw: the DrawDib handle, DC, header, bits and flags.</summary>
    internal static readonly List<int[]> DibDraws = new List<int[]>();
    internal static int DibOpenCount;
    internal static void* DrawDibOpen()
    {
        return (void*)(0x50000 + Interlocked.Increment(ref DibOpenCount));
    }
    internal static int DrawDibDraw(int hdd, HDC__* dc, int x, int y, int dx, int dy, int header, int bits, int sx, int sy, int sdx, int sdy, uint flags)
    {
        if (hdd == 0 || header == 0)
            return 0;
        // The call is only recorded, and the destination and source rectangles are dropped;
        // nothing is drawn to the DC, unlike DrawDib.
        lock (DibDraws)
            DibDraws.Add(new[] { hdd, (int)dc, header, bits, (int)flags });
        return 1;
    }
}
