/*
 * Checks small helpers one call at a time, grouped by area: HRESULT conversion and throwing,
 * checked allocation, string buffers with a fixed fallback, code-page conversion, BSTRs, id
 * comparison, geometry, registry writes, app flags, debug tracing and GDI lifetimes. Each fact
 * builds raw blocks with the Native helpers. Results are read back through byte offsets or through
 * the records the module keeps, such as Registry, TraceLog, DibDraws and GdiObjects.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;
using static Native;

public unsafe class HelperTests
{
    [Fact]
    public void ErrorsBecomeHResults()
    {
        // Zero and negative values pass through unchanged, while a positive error code is folded
        // into 0x80070000, so 5 becomes 0x80070005.
        Assert.Equal(0, Module1.ErrorToHResult(0));
        Assert.Equal(-5, Module1.ErrorToHResult(unchecked((uint)-5)));
        Assert.Equal(unchecked((int)0x80070005), Module1.ErrorToHResult(5));
        // Posting to handle 0x7FFF returns 0. The last error then yields 0x80070578, both as a
        // returned HRESULT and as the code of the thrown COleException.
        Assert.Equal(0, Module1.PostMessageW(0x7FFF, 1, 0, 0));
        Assert.Equal(unchecked((int)0x80070578), Module1.LastErrorToHResult());
        Assert.Equal(unchecked((int)0x80070578), Assert.Throws<COleException>(() => Module1.ThrowLastError()).m_sc);
        // -2147024882 surfaces as CMemoryException, while another failure code such as -2147467259
        // becomes a COleException carrying that code.
        Assert.Throws<CMemoryException>(() => Module1.ThrowHResult(-2147024882));
        Assert.Equal(-2147467259, Assert.Throws<COleException>(() => Module1.ThrowHResult(-2147467259)).m_sc);
        Assert.Equal(6u, Module1.CheckedMultiply(2, 3));
        // 0x10000 times 0x10000 needs 33 bits, so the product throws COleException 0x80070216
        // instead of wrapping to 0.
        Assert.Equal(unchecked((int)0x80070216), Assert.Throws<COleException>(() => Module1.CheckedMultiply(0x10000, 0x10000)).m_sc);
        Assert.Equal(0, Module1.InitCriticalSection(Block<ATL.CComCriticalSection>(32)));
        Assert.Equal(0, Module1.CriticalSectionInit(Block<CCriticalSection>(40)));
    }

    [Fact]
    public void ElementsAllocateOnBothPaths()
    {
        // Ten 4-byte elements come back non-null and zero elements give null. Both 0x40000000
        // times 8 and 0xFFFFFFF0 times 1 throw OutOfMemoryException.
        void* small = Module1.AllocateElements(10, 4, true);
        Assert.True(small != null);
        Module1.DeallocateElements(small, 10, 4);
        Assert.True(Module1.AllocateElements(0, 4, true) == null);
        Assert.Throws<OutOfMemoryException>(() => Module1.AllocateElements(0x40000000, 8, true));
        Assert.Throws<OutOfMemoryException>(() => Module1.AllocateElements(0xFFFFFFF0, 1, true));
        // 0x10000 times 0x10001 is 0x100010000, past 32 bits, so both task-memory calls return
        // null. A small block can be grown to 100 by 2 and freed with CoTaskMemFree.
        Assert.True(Module1.AllocTaskMem(0x10000, 0x10001) == null);
        Assert.True(Module1.ReallocTaskMem(null, 0x10000, 0x10001) == null);
        void* task = Module1.AllocTaskMem(4, 2);
        task = Module1.ReallocTaskMem(task, 100, 2);
        Assert.True(task != null);
        Module1.CoTaskMemFree(task);
    }

    [Fact]
    public void StringBuffersGrowAndShrink()
    {
        char* fixedBuffer = Block<char>(256);
        char* buffer = fixedBuffer;
        // The fixed buffer is kept while the length fits its 128 chars, and 200 moves to a heap
        // buffer. Growing to 300 keeps existing chars, and shrinking to 5 returns to the fixed
        // buffer.
        Module1.AllocateStringBuffer(&buffer, 100, fixedBuffer, 128);
        Assert.True(buffer == fixedBuffer);
        Module1.AllocateStringBuffer(&buffer, 200, fixedBuffer, 128);
        Assert.True(buffer != fixedBuffer);
        buffer[199] = 'x';
        Module1.AllocateStringBuffer(&buffer, 300, fixedBuffer, 128);
        Assert.Equal('x', buffer[199]);
        Assert.Equal('\0', buffer[299]);
        Module1.AllocateStringBuffer(&buffer, 5, fixedBuffer, 128);
        Assert.True(buffer == fixedBuffer);
        // A null slot throws COleException -2147024809, and a negative length or a null fixed
        // buffer also throws.
        Assert.Equal(-2147024809, Assert.Throws<COleException>(() => Module1.AllocateStringBuffer(null, 1, fixedBuffer, 128)).m_sc);
        char** slot = (char**)Block<int>(4);
        Assert.Throws<COleException>(() => Module1.AllocateStringBuffer(slot, -1, fixedBuffer, 128));
        Assert.Throws<COleException>(() => Module1.AllocateStringBuffer(slot, 1, null, 128));

        foreach (string text in new[] { "short", new string('y', 300) })
        {
            // Each buffer starts pointing at its own inline area 4 bytes in, 256 bytes or 128
            // chars. The 300-char text needs more than 127 chars plus terminator, so it moves to a
            // separate allocation, while the short one stays inline.
            ATL.CW2WEX* str = Block<ATL.CW2WEX>(4 + 256);
            *(int*)str = (int)str + 4;
            Module1.CopyToStringBuffer(str, W(text));
            Assert.Equal(text, Module1.ToNETString(*(char**)str));
            Assert.Equal(text.Length > 127, *(int*)str != (int)str + 4);
            Module1.FreeStringBuffer(str);
        }
        ATL.bf* temp = Block<ATL.bf>(8);
        Module1.AllocateHeapBuffer(temp, 64);
        Module1.ReleaseTempBuffer(temp);
        ATL.CRegParser.CParseBuffer* parse = Block<ATL.CRegParser.CParseBuffer>(12);
        // A request of 50 leaves 1000 at offset 4 and a request of 200 leaves 200. A request of
        // 0x7fffffff leaves a null pointer at offset 8.
        Assert.Equal(1000, *(int*)((byte*)Module1.ParseBufferInit(parse, 50) + 4));
        Module1.ParseBufferFree(parse);
        Assert.Equal(200, *(int*)((byte*)Module1.ParseBufferInit(parse, 200) + 4));
        Module1.ParseBufferFree(parse);
        Assert.True(*(void**)((byte*)Module1.ParseBufferInit(parse, 0x7fffffff) + 8) == null);
        ATL.CSimpleMap* map = Block<ATL.CSimpleMap>(12);
        char* key = W("k"), value = W("v");
        // The second add swaps the arguments. Index 1 of the array at offset 4 then equals the
        // pointer passed as value, so that array holds values. RemoveAll zeroes all three fields.
        Assert.Equal(1, Module1.SimpleMapAdd(map, &key, &value));
        Assert.Equal(1, Module1.SimpleMapAdd(map, &value, &key));
        Assert.True((*(char***)((byte*)map + 4))[1] == key);
        Module1.SimpleMapRemoveAll(map);
        Assert.Equal(new[] { 0, 0, 0 }, new[] { *(int*)map, *(int*)((byte*)map + 4), *(int*)((byte*)map + 8) });
    }

    [Fact]
    public void TextConvertsAndEscapes()
    {
        // Each text is tried from code page 0, built as Windows-1252 bytes here, and from 65001 as
        // UTF-8. One text is short and one is 200 chars, past the 128-char inline area, and both
        // must round-trip exactly.
        foreach (string text in new[] { "\u20ac\u201cA\u201d caf\u00e9", new string('\u00e9', 200) })
            foreach (uint codePage in new uint[] { 0, 65001 })
            {
                ATL.CA2WEX* buffer = Block<ATL.CA2WEX>(4 + 256);
                byte[] bytes = codePage == 0 ? System.Text.Encoding.GetEncoding(1252).GetBytes(text + "\0") : Utf8(text);
                fixed (byte* source = bytes)
                    Module1.ConversionBufferInit(buffer, (sbyte*)source, codePage);
                Assert.Equal(text, Module1.ToNETString(*(char**)buffer));
                Module1.ConversionBufferFree(buffer);
            }
        ATL.CA2WEX* failed = Block<ATL.CA2WEX>(260);
        // Code page 42 makes the conversion throw COleException 0x80070057.
        Assert.Equal(unchecked((int)0x80070057), Assert.Throws<COleException>(() => Module1.ConversionBufferInit(failed, A("x"), 42)).m_sc);

        char* dest = Block<char>(64);
        // Each single quote is doubled, and output is truncated to fit. With room for 4 chars, a'b
        // becomes a'' plus the terminator.
        Module1.EscapeQuotes(dest, 32, W("it's"));
        Assert.Equal("it''s", Module1.ToNETString(dest));
        Module1.EscapeQuotes(dest, 4, W("a'b"));
        Assert.Equal("a''", Module1.ToNETString(dest));
        // Hex digits in either case map to 0 through 15, and any other char, here g, maps to 0.
        Assert.Equal(new byte[] { 0, 9, 10, 15, 10, 15, 0 }, Array.ConvertAll("09AFafg".ToCharArray(), Module1.ChToByte));
        // The copy needs room for the terminator: the 3 chars of abc fit in 4 but not in 3. A null
        // pointer converts to an empty string.
        Assert.True(Module1.ocscpy_s(dest, 4, W("abc")));
        Assert.Equal("abc", Module1.ToNETString(dest));
        Assert.False(Module1.ocscpy_s(dest, 3, W("abc")));
        Assert.Equal("", Module1.ToNETString(null));

        _bstr_t* bstr = Block<_bstr_t>(4);
        // The _bstr_t holds a pointer to an object whose first int is the BSTR, and destroying it
        // zeroes that pointer.
        Module1.ConstructBstr(bstr, A("hello"));
        Assert.Equal(5u, Module1.BStrLength((CniBStr*)*(int**)bstr));
        Assert.Equal("hello", Marshal.PtrToStringBSTR((IntPtr)(**(int**)bstr)));
        Module1.DestroyBstr(bstr);
        Assert.Equal(0, *(int*)bstr);
        fixed (byte* ansi = new byte[] { 0x4D, 0xFC, 0x6C, 0x80, 0 })
            Module1.ConstructBstr(bstr, (sbyte*)ansi);
        Assert.Equal("M\u00fcl\u20ac", Marshal.PtrToStringBSTR((IntPtr)(**(int**)bstr)));
        // An empty wrapper reports length 0.
        CniBStr* plain = Block<CniBStr>(4);
        Assert.Equal(0u, Module1.BStrLength(plain));
        *(IntPtr*)plain = Marshal.StringToBSTR("ab");
        Module1.FreeBStr(plain);
    }

    [Fact]
    public void IdsCompareAndGeometryMoves()
    {
        // b differs from a only in the last hex digit, unless that digit was already f, which is
        // why the expected equality is computed from a == b.
        Guid a = Guid.NewGuid(), b = new Guid(a.ToString().Substring(0, 35) + "f");
        _GUID* ga = (_GUID*)&a, gb = (_GUID*)&b;
        Assert.Equal(1, Module1.IsEqualGUID(ga, ga));
        Assert.Equal(a == b ? 1 : 0, Module1.IsEqualGUID(ga, gb));
        Assert.Equal(a, Module1.ToNETGUID(ga));
        // x and y differ only in the last byte, 9 versus 10. y sorts before z because its first
        // field 1 is below 2, and a GUID is never less than itself.
        Guid x = new Guid(1, 2, 3, 0, 0, 0, 0, 0, 0, 0, 9), y = new Guid(1, 2, 3, 0, 0, 0, 0, 0, 0, 0, 10), z = new Guid(2, 0, 0, new byte[8]);
        Assert.True(Module1.GuidLess((CniGuidWrapper*)&x, (_GUID*)&y));
        Assert.False(Module1.GuidLess((CniGuidWrapper*)&y, (_GUID*)&x));
        Assert.True(Module1.GuidLess((CniGuidWrapper*)&y, (_GUID*)&z));
        Assert.False(Module1.GuidLess((CniGuidWrapper*)&x, (_GUID*)&x));
        // A command id is a GUID followed by an int: ids 7 and 7 with the same GUID match, while 7
        // and 8 do not.
        int* cmd1 = stackalloc int[5], cmd2 = stackalloc int[5];
        *(Guid*)cmd1 = a; *(Guid*)cmd2 = a; cmd1[4] = 7; cmd2[4] = 7;
        Assert.True(Module1.CmdIDEquals((CmxCmdID*)cmd1, (_mxCmdID*)cmd2));
        cmd2[4] = 8;
        Assert.False(Module1.CmdIDEquals((CmxCmdID*)cmd1, (_mxCmdID*)cmd2));
        // Two fresh 52-byte blocks compare equal, and changing byte 40 alone breaks equality.
        CNIIM* id1 = Block<CNIIM>(52), id2 = Block<CNIIM>(52);
        Assert.True(Module1.NiimEquals(id1, id2));
        ((byte*)id2)[40] = 1;
        Assert.False(Module1.NiimEquals(id1, id2));
        // Image types 1, 2, 3 and 4 map to 5, 4, 3 and 1, and the unlisted 9 maps to 2.
        Assert.Equal(new[] { 5, 4, 3, 1, 2 }, Array.ConvertAll(new[] { 1, 2, 3, 4, 9 }, t => Module1.ImageTypeConvert((__MIDL___MIDL_itf_MxProviderInterface_0000_0000_0031)t)));
        int* rect = stackalloc int[] { 1, 2, 5, 6 }, other = stackalloc int[] { 4, 6, 8, 10 }, size = stackalloc int[] { 3, 4 };
        Assert.False(Module1.RectEquals((CniRect*)rect, (CniRect*)other));
        // Offsetting rect 1,2,5,6 by size 3,4 gives 4,6,8,10.
        Module1.RectOffset((CniRect*)rect, (CniSize*)size);
        Assert.True(Module1.RectEquals((CniRect*)rect, (CniRect*)other));
        CWnd* wnd = Block<CWnd>(128);
        // For a window moved to 10,20, screen point 15,25 becomes client point 5,5.
        int hWnd = Module1.CreateWindowRow(0, 0, 0, 0, null);
        Module1.MoveWindow(hWnd, 10, 20, 5, 5);
        *(int*)((byte*)wnd + 32) = hWnd;
        int* point = stackalloc int[] { 15, 25 };
        Module1.ScreenToClient(wnd, (tagPOINT*)point);
        Assert.Equal(new[] { 5, 5 }, new[] { point[0], point[1] });
    }

    [Fact]
    public void RegistryValuesLand()
    {
        ATL.CRegKey* key = Block<ATL.CRegKey>(8);
        *(int*)key = unchecked((int)0x80000001);
        // The string value stores the type given, 2, with UTF-16 bytes including the terminator:
        // six bytes for ab. The multi-string stores type 7 and ten bytes for a, b and their
        // terminators. A null value returns 13.
        Assert.Equal(0, Module1.SetRegStringValue(key, W("s"), W("ab"), 2));
        Assert.Equal(0, Module1.SetRegMultiStringValue(key, W("m"), W("a\0b\0\0")));
        Assert.Equal(13, Module1.SetRegStringValue(key, W("n"), null, 1));
        Assert.Equal(13, Module1.SetRegMultiStringValue(key, W("n"), null));
        var values = Module1.Registry[unchecked((int)0x80000001)];
        Assert.Equal(2u, values["s"].Key);
        Assert.Equal(new byte[] { 97, 0, 98, 0, 0, 0 }, values["s"].Value);
        Assert.Equal(7u, values["m"].Key);
        Assert.Equal(10, values["m"].Value.Length);
        // Closing zeroes the handle, and a later write through handle 0 returns 6.
        Module1.CloseRegKey(key);
        Assert.Equal(0, *(int*)key);
        Assert.Equal(6, Module1.SetRegStringValue(key, W("s"), W("ab"), 1));
        // Updating a fresh module from resource 101 returns 0x80070715.
        Assert.Equal(unchecked((int)0x80070715), Module1.UpdateRegistryFromResource(Block<ATL.CComModule>(64), 101u, 1, null));

        // The registrar keeps its replacement map at offset 4 and a critical section at 16.
        // ClearReplacements frees the heap strings, leaves offset 8 of the map at 0 and the
        // section not held.
        ATL.CRegObject* registrar = Block<ATL.CRegObject>(64);
        Module1.InitCriticalSection((ATL.CComCriticalSection*)((byte*)registrar + 16));
        ATL.CSimpleMap* map = (ATL.CSimpleMap*)((byte*)registrar + 4);
        char* key1 = (char*)Module1.CopyToHeap("k"), value1 = (char*)Module1.CopyToHeap("v");
        Module1.SimpleMapAdd(map, &key1, &value1);
        Assert.Equal(0, Module1.ClearReplacements(registrar));
        Assert.Equal(0, *(int*)((byte*)map + 8));
        Assert.False(Module1.IsCriticalSectionHeld((_RTL_CRITICAL_SECTION*)((byte*)registrar + 16)));
    }

    [Fact]
    public void AppBitsReachTheirLibraries()
    {
        Assert.True(Module1.AfxGetApp() == (CWinApp*)Module1.TheApp);
        CWinApp* app = Block<CWinApp>(256);
        *(int*)((byte*)app + 172) = 0x2A;
        Assert.Equal(new[] { 0, 2, 0, 8, 0, 32 }, new[] { Module1.SupportsRestartManager(app), Module1.SupportsApplicationRecovery(app), Module1.SupportsAutosaveAtRestart(app), Module1.SupportsAutosaveAtInterval(app), Module1.ReopenPreviousFilesAtRestart(app), Module1.RestoreAutosavedFilesAtRestart(app) });
        CmxMaxApp* maxApp = Block<CmxMaxApp>(16);
        // A nonzero context is stored at offset 4 with result 0, a zero context returns
        // -2147024809, and destroying the app clears the slot.
        Assert.Equal(0, Module1.MaxAppHandleContext(maxApp, 12));
        Assert.Equal(12, *(int*)((byte*)maxApp + 4));
        Assert.Equal(-2147024809, Module1.MaxAppHandleContext(maxApp, 0));
        Module1.DestroyMaxApp(maxApp);
        Assert.Equal(0, *(int*)((byte*)maxApp + 4));

        Module1.TraceLog.Clear();
        // Each debug entry point appends its kind, first argument, condition or null, file, line,
        // function and message to TraceLog.
        Module1.mxwDisplayDebugFail(1, W("f.cpp"), 10, W("Fn"), W("failed"));
        Module1.mxwDisplayDebugAssert(2, W("x > 0"), W("g.cpp"), 20, W("Gn"), W("assert"));
        Module1.mxwDisplayDebugMsg(3, W("h.cpp"), 30, W("Hn"), W("msg"));
        Assert.Equal(new object[] { "Fail", 1, null, "f.cpp", 10, "Fn", "failed" }, Module1.TraceLog[0]);
        Assert.Equal(new object[] { "Assert", 2, "x > 0", "g.cpp", 20, "Gn", "assert" }, Module1.TraceLog[1]);
        Assert.Equal(new object[] { "Msg", 3, null, "h.cpp", 30, "Hn", "msg" }, Module1.TraceLog[2]);

        CDib* dib = Block<CDib>(40);
        // Without a DC, DibDraw returns 0. With the three fields set to 1, two draws both return 1
        // but open only once, and they draw to the handle 4 bytes into the DC.
        Assert.Equal(0, Module1.DibDraw(dib, null));
        *(int*)((byte*)dib + 4) = *(int*)((byte*)dib + 36) = *(int*)((byte*)dib + 28) = 1;
        int opened = Module1.DibOpenCount;
        CDC* dc = Block<CDC>(8);
        *(int*)((byte*)dc + 4) = 77;
        Assert.Equal(1, Module1.DibDraw(dib, dc));
        Assert.Equal(1, Module1.DibDraw(dib, dc));
        Assert.Equal(opened + 1, Module1.DibOpenCount);
        Assert.Equal(77, Module1.DibDraws[Module1.DibDraws.Count - 1][1]);

        CniDC* memoryDc = Block<CniDC>(12);
        // A second DcCreateCompatible deletes the handle the first one made. The bitmap is
        // recorded as type 2 with its size, and destroying the bitmap and the memory DC removes
        // that record and zeroes the DC handle.
        Module1.DcCreateCompatible(memoryDc, null);
        int first = *(int*)((byte*)memoryDc + 4);
        Module1.DcCreateCompatible(memoryDc, null);
        Assert.False(Module1.GdiObjects.ContainsKey(first));
        CniBitmap* bitmap = Block<CniBitmap>(8);
        int* size = stackalloc int[] { 30, 20 };
        Module1.BitmapCreateCompatible(bitmap, null, (CniSize*)size);
        int bitmapHandle = *(int*)((byte*)bitmap + 4);
        Assert.Equal(new[] { 2, 30, 20 }, Module1.GdiObjects[bitmapHandle]);
        Module1.DestroyBitmap(bitmap);
        Module1.DestroyMemoryDc((CniMemoryDC*)memoryDc);
        Assert.False(Module1.GdiObjects.ContainsKey(bitmapHandle));
        Assert.Equal(0, *(int*)((byte*)memoryDc + 4));
    }
}
