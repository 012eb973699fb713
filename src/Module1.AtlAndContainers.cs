internal partial class Module1 {
    /// <summary>
    /// Lays out a parse buffer as three 32-bit fields: a zeroed counter at offset 0, the capacity
    /// at offset 4 and the data pointer at offset 8. It returns the same buffer pointer so the call
    /// can be chained.
    /// </summary>
    internal static unsafe ATL.CRegParser.CParseBuffer* ParseBufferInit(ATL.CRegParser.CParseBuffer* buffer, int nInitial) {
        int size;
        // Any requested size under 100 falls back to 1000. For example, nInitial 40 becomes 1000,
        // while 250 stays 250.
        if (nInitial >= 100) {
            size = nInitial;
        } else {
            size = 1000;
        }
        nInitial = size;
        *(int*)buffer = 0;
        *(int*)((nint)buffer + 4) = nInitial;
        // The data pointer is stored even when allocation fails, so callers must check the pointer
        // at offset 8 for null before using it.
        void* data = AllocTaskMem((uint)nInitial, 2u);
        *(void**)((nint)buffer + 8) = data;
        // The first 16-bit slot is set to zero only when memory was obtained, so a new buffer
        // reads as an empty string.
        if (data != null) {
            *(short*)data = 0;
        }
        return buffer;
    }
    /// <summary>
    /// Frees only the data block whose pointer ParseBufferInit stored at offset 8. The buffer
    /// struct itself belongs to the caller.
    /// </summary>
    internal static unsafe void ParseBufferFree(ATL.CRegParser.CParseBuffer* buffer) {
        CoTaskMemFree(*(void**)((nint)buffer + 8));
    }
    /// <summary>
    /// These three methods are fixed stubs. QueryInterface always reports not implemented, AddRef
    /// always returns 1 and Release always returns 0, so no reference count is kept.
    /// </summary>
    internal static unsafe int RegObjectQueryInterface(ATL.CRegObject* regObject, _GUID* riid, void** ppvObject) {
        return HResultNotImplemented;
    }
    internal static unsafe uint RegObjectAddRef(ATL.CRegObject* regObject) {
        return 1u;
    }
    internal static unsafe uint RegObjectRelease(ATL.CRegObject* regObject) {
        return 0u;
    }
    /// <summary>
    /// The critical section embedded at offset 16 is held while the expansion vector at offset 4 is
    /// cleared, and the clear's result is passed through. Any other code touching that vector must
    /// take the same section.
    /// </summary>
    internal static unsafe int ClearReplacements(ATL.CRegObject* regObject) {
        ATL.CRegObject* section = (ATL.CRegObject*)((nint)regObject + 16);
        EnterCriticalSection((_RTL_CRITICAL_SECTION*)section);
        int result = ClearExpansionVector((ATL.CExpansionVector*)((nint)regObject + 4));
        LeaveCriticalSection((_RTL_CRITICAL_SECTION*)section);
        return result;
    }
    /// <summary>
    /// Converts one hexadecimal digit character to its value by offsetting from '0' (48). '0'-'9'
    /// map to 0-9, and both 'A'-'F' and 'a'-'f' map to 10-15.
    /// </summary>
    internal static byte ChToByte([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U2)] char ch) {
        int offset = ch - 48;
        switch (offset) {
        case 0:
        case 1:
        case 2:
        case 3:
        case 4:
        case 5:
        case 6:
        case 7:
        case 8:
        case 9:
            return (byte)offset;
        // Offsets 17-22 are 'A'-'F'. For example, 'C' is 67, its offset is 19, and 67 - 55 gives
        // 12.
        case 17:
        case 18:
        case 19:
        case 20:
        case 21:
        case 22:
            return (byte)(ch - 55);
        // Offsets 49-54 are 'a'-'f'. For example, 'f' is 102 and 102 - 87 gives 15.
        case 49:
        case 50:
        case 51:
        case 52:
        case 53:
        case 54:
            return (byte)(ch - 87);
        }
        // Any character that is not a hex digit yields 0, which cannot be told apart from '0'.
        return 0;
    }
    /// <summary>
    /// These six queries each test one bit of the flag word at offset 172 (1, 2, 4, 8, 16, 32).
    /// They return the masked value rather than 1, so ReopenPreviousFilesAtRestart gives 16 when
    /// its bit is set, and callers must test for nonzero.
    /// </summary>
    internal static unsafe int SupportsRestartManager(CWinApp* app) {
        return *(int*)((nint)app + 172) & 1;
    }
    internal static unsafe int SupportsApplicationRecovery(CWinApp* app) {
        return *(int*)((nint)app + 172) & 2;
    }
    internal static unsafe int SupportsAutosaveAtRestart(CWinApp* app) {
        return *(int*)((nint)app + 172) & 4;
    }
    internal static unsafe int SupportsAutosaveAtInterval(CWinApp* app) {
        return *(int*)((nint)app + 172) & 8;
    }
    internal static unsafe int ReopenPreviousFilesAtRestart(CWinApp* app) {
        return *(int*)((nint)app + 172) & 16;
    }
    internal static unsafe int RestoreAutosavedFilesAtRestart(CWinApp* app) {
        return *(int*)((nint)app + 172) & 32;
    }
    internal static unsafe uint GetApplicationRestartFlags(CWinApp* app) {
        return 0u;
    }
    internal static unsafe void* GetApplicationRecoveryParameter(CWinApp* app) {
        return null;
    }
    internal static unsafe uint GetApplicationRecoveryPingInterval(CWinApp* app) {
        return 5000u;
    }
    internal static unsafe void DestroyApp(CNImswUIApp* app) {
        DestroyWinApp((CWinApp*)app);
    }
    internal static unsafe void* MaxCreateThread2(sbyte* _commandLine, ImxApp* theApp) {
        return MaxCreateThread3(_commandLine, 0, theApp);
    }
    /// <summary>
    /// The self-check matters because StringTidy releases str's storage first. Moving a string onto
    /// itself would otherwise discard its own contents before MoveString reads them.
    /// </summary>
    internal static unsafe std.wstring* StringMoveAssign(std.wstring* str, std.wstring* _Right) {
        if ((nint)str != (nint)_Right) {
            StringTidy(str, true, 0u);
            MoveString(str, _Right);
        }
        return str;
    }
    /// <summary>
    /// Each of these buffers keeps its current pointer at offset 0 and an inline area starting at
    /// offset 4. The heap block is freed only when the pointer has moved away from that inline
    /// area.
    /// </summary>
    internal static unsafe void ReleaseTempBuffer(ATL.bf* buffer) {
        if (!(*(int*)buffer == (nint)buffer + 4)) {
            FreeHeapBuffer(buffer);
        }
    }
    internal static unsafe void ReleaseTempBuffer(ATL.bg* buffer) {
        if (!(*(int*)buffer == (nint)buffer + 4)) {
            FreeHeapBuffer(buffer);
        }
    }
    internal static unsafe void ReleaseTempBuffer(ATL.bh* buffer) {
        if (!(*(int*)buffer == (nint)buffer + 4)) {
            FreeHeapBuffer(buffer);
        }
    }
    /// <summary>
    /// The stored pointer is zeroed after deletion, so a second release passes zero instead of the
    /// freed address.
    /// </summary>
    internal static unsafe void ReleaseResource(ATL.CAutoVectorPtr* holder) {
        DeleteArray(*(int*)holder);
        *(int*)holder = 0;
    }
    /// <summary>
    /// Keys and values are two parallel arrays at offsets 0 and 4, with the element count at offset
    /// 8. Each array is freed if present and its pointer cleared, and the count is always reset,
    /// leaving an empty map.
    /// </summary>
    internal static unsafe void SimpleMapRemoveAll(ATL.CSimpleMap* map) {
        void* keys = *(void**)map;
        if (keys != null) {
            free(keys);
            *(int*)map = 0;
        }
        void* values = *(void**)((nint)map + 4);
        if (values != null) {
            free(values);
            *(int*)((nint)map + 4) = 0;
        }
        *(int*)((nint)map + 8) = 0;
    }
    /// <summary>
    /// Appends one pair by growing both parallel arrays by one 4-byte slot each and writing the new
    /// pair at the old count. It returns 1 on success and 0 when either reallocation fails.
    /// </summary>
    internal static unsafe int SimpleMapAdd(ATL.CSimpleMap* map, char** key, char** val) {
        int* size = (int*)((nint)map + 8);
        // _recalloc receives the new element count and a 4-byte element size. For example, a map
        // holding 3 pairs is resized to 4 slots.
        char** keys = (char**)_recalloc(*(void**)map, (uint)(*size + 1), 4u);
        if (keys == null) {
            return 0;
        }
        *(char***)map = keys;
        char*** valuesSlot = (char***)((nint)map + 4);
        char** values = (char**)_recalloc(*valuesSlot, (uint)(*size + 1), 4u);
        if (values == null) {
            return 0;
        }
        *valuesSlot = values;
        // The count is read only after both arrays have been replaced, and it is raised only after
        // the key and value are written. A failed reallocation above therefore leaves the count
        // unchanged.
        int index = *size;
        char** keySlot = *(char***)map + index;
        if (keySlot != null) {
            *keySlot = *key;
        }
        char** valueSlot = *valuesSlot + index;
        if (valueSlot != null) {
            *valueSlot = *val;
        }
        *size = *size + 1;
        return 1;
    }
    internal static unsafe void SimpleMapDestruct(ATL.CSimpleMap* map) {
        SimpleMapRemoveAll(map);
    }
    /// <summary>
    /// The converted text uses the inline area at offset 4 unless ConversionBufferInit had to
    /// allocate. Only a pointer outside that area is passed to free.
    /// </summary>
    internal static unsafe void ConversionBufferFree(ATL.CA2WEX* buffer) {
        char* data = *(char**)buffer;
        if ((nint)data != (nint)buffer + 4) {
            free((void*)data);
        }
    }
    /// <summary>
    /// Searches backward for the last occurrence of _Count characters from _Ptr that begins at or
    /// before _Off. The string's length is read from offset 16, and uint.MaxValue signals no match.
    /// </summary>
    internal static unsafe uint StringReverseFind(std.wstring* str, char* _Ptr, uint _Off, uint _Count) {
        uint size = (uint)(*(int*)((nint)str + 16));
        // An empty pattern matches at min(_Off, size). For example, _Off 20 on a 10-character
        // string returns 10.
        if (_Count == 0u) {
            uint result;
            if (_Off >= size) {
                result = size;
            } else {
                result = _Off;
            }
            return result;
        }
        // A pattern longer than the string cannot match, so the method falls through to
        // uint.MaxValue.
        if (_Count <= size) {
            uint lastStart = size - _Count;
            uint start;
            // The search start is clamped so the whole pattern fits. For example, size 10, _Count
            // 3 and _Off 20 start the scan at index 7.
            if (_Off >= lastStart) {
                start = lastStart;
            } else {
                start = _Off;
            }
            char* begin;
            // When the capacity field at offset 20 is 8 or more, the characters live in a separate
            // block whose pointer is stored first. Otherwise they are stored inline in the string
            // object itself.
            if (8u <= (uint)(*(int*)((nint)str + 20))) {
                begin = *(char**)str;
            } else {
                begin = (char*)str;
            }
            char* current = begin + start;
            // Each position first compares a single character as a cheap filter before calling
            // CompareChars on the full pattern. The scan stops with no match after index 0 has
            // been tested.
            while (*current != *_Ptr || CompareChars(current, _Ptr, _Count) != 0) {
                if (current == begin) {
                    return uint.MaxValue;
                }
                current--;
            }
            return (uint)(current - begin);
        }
        return uint.MaxValue;
    }
    /// <summary>
    /// These overloads free the heap block stored at offset 0 of the temp buffer. ReleaseTempBuffer
    /// calls them only after confirming the pointer is not the inline area.
    /// </summary>
    internal static unsafe void FreeHeapBuffer(ATL.bf* buffer) {
        free(*(void**)buffer);
    }
    internal static unsafe void FreeHeapBuffer(ATL.bg* buffer) {
        free(*(void**)buffer);
    }
    internal static unsafe void FreeHeapBuffer(ATL.bh* buffer) {
        free(*(void**)buffer);
    }
    /// <summary>
    /// Converts a narrow string in code page nCodePage to UTF-16 into the buffer. A null input
    /// stores a null pointer and converts nothing.
    /// </summary>
    internal static unsafe void ConversionBufferInit(ATL.CA2WEX* buffer, sbyte* psz, uint nCodePage) {
        if (psz == null) {
            *(int*)buffer = 0;
            return;
        }
        // Scans to the terminating zero byte so the character count can be taken without a library
        // call.
        sbyte* end = psz;
        if (*psz != 0) {
            do {
                end++;
            } while (*end != 0);
        }
        // The length counts the terminator too, so "abc" gives 4 and the converted text stays
        // zero-terminated.
        int length = (int)(end - psz + 1);
        char* fixedBuffer = (char*)((nint)buffer + 4);
        // AllocateStringBuffer chooses between the 128-character inline area at offset 4 and a
        // heap block, depending on the requested length.
        AllocateStringBuffer((char**)buffer, length, fixedBuffer, 128);
        if (0 == MultiByteToWideChar(nCodePage, 0u, psz, length, *(char**)buffer, length)) {
            // Only when the last error is 122 does the code ask MultiByteToWideChar for the
            // required count (null output, size 0), resize the buffer to it and retry once.
            if (GetLastError() == 122u) {
                int required = MultiByteToWideChar(nCodePage, 0u, psz, length, null, 0);
                AllocateStringBuffer((char**)buffer, required, fixedBuffer, 128);
                if (0 != MultiByteToWideChar(nCodePage, 0u, psz, length, *(char**)buffer, required)) {
                    return;
                }
            }
            // On any remaining failure, a heap block is freed before the error is thrown so the
            // buffer does not keep it. The inline area is never freed.
            char* allocated = *(char**)buffer;
            if (allocated != fixedBuffer) {
                free((void*)allocated);
            }
            ThrowLastError();
        }
    }
    /// <summary>
    /// Writes _Count copies of _Ch starting at _Off directly into the current storage, without
    /// changing the stored length. _Off + _Count must lie within the string's buffer.
    /// </summary>
    internal static unsafe void StringFillChars(std.wstring* str, uint _Off, uint _Count, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U2)] char _Ch) {
        // A single character is written without a loop. A count of 0 takes the loop branch and
        // writes nothing.
        if (_Count == 1u) {
            char* data;
            if (8u <= (uint)(*(int*)((nint)str + 20))) {
                data = *(char**)str;
            } else {
                data = (char*)str;
            }
            data[_Off] = _Ch;
        } else {
            char* data;
            if (8u <= (uint)(*(int*)((nint)str + 20))) {
                data = *(char**)str;
            } else {
                data = (char*)str;
            }
            uint remaining = _Count;
            char* dest = data + _Off;
            if (0u < _Count) {
                do {
                    *dest = _Ch;
                    dest++;
                    remaining = remaining - 1u;
                } while (remaining > 0u);
            }
        }
    }
    /// <summary>
    /// These overloads allocate nBytes with malloc and throw the out-of-memory HRESULT before
    /// anything is stored. On failure the buffer's previous pointer is left as it was.
    /// </summary>
    internal static unsafe void AllocateHeapBuffer(ATL.bf* buffer, uint nBytes) {
        byte* data = (byte*)malloc(nBytes);
        if (data == null) {
            ThrowHResult(HResultOutOfMemory);
        }
        *(byte**)buffer = data;
    }
    internal static unsafe void AllocateHeapBuffer(ATL.bg* buffer, uint nBytes) {
        char* data = (char*)malloc(nBytes);
        if (data == null) {
            ThrowHResult(HResultOutOfMemory);
        }
        *(char**)buffer = data;
    }
    internal static unsafe void AllocateHeapBuffer(ATL.bh* buffer, uint nBytes) {
        char* data = (char*)malloc(nBytes);
        if (data == null) {
            ThrowHResult(HResultOutOfMemory);
        }
        *(char**)buffer = data;
    }
    /// <summary>
    /// Multiplies in 64 bits so overflow can be detected instead of wrapping.
    /// </summary>
    internal static uint CheckedMultiply(uint tLeft, uint tRight) {
        ulong product = (ulong)tLeft * (ulong)tRight;
        uint result = default;
        // Products up to 4294967295 are returned. For example, 65536 × 65536 = 4294967296 exceeds
        // the limit and throws instead.
        if (product <= 4294967295ul) {
            result = (uint)product;
        } else {
            ThrowHResult(-2147024362);
        }
        return result;
    }
    internal static unsafe void PlacementDelete(void* memory, char** place) {
    }
    /// <summary>
    /// A null pointer becomes an empty managed string rather than null, so callers need no null
    /// check on the result.
    /// </summary>
    internal static unsafe string ToNETString(char* str) {
        if (str == null) {
            return "";
        }
        return System.Runtime.InteropServices.Marshal.PtrToStringUni((System.IntPtr)(void*)str);
    }
    /// <summary>
    /// Copies a native GUID field by field: a 32-bit value at offset 0, 16-bit values at offsets 4
    /// and 6, then the eight bytes at offsets 8-15.
    /// </summary>
    internal static unsafe System.Guid ToNETGUID(_GUID* _guid) {
        System.Guid guid = new System.Guid((uint)(*(int*)_guid), *(ushort*)((nint)_guid + 4), *(ushort*)((nint)_guid + 6), *(byte*)((nint)_guid + 8), *(byte*)((nint)_guid + 9), *(byte*)((nint)_guid + 10), *(byte*)((nint)_guid + 11), *(byte*)((nint)_guid + 12), *(byte*)((nint)_guid + 13), *(byte*)((nint)_guid + 14), *(byte*)((nint)_guid + 15));
        return guid;
    }
    /// <summary>
    /// Maps the interface image-type value to a local code: 1→5, 2→4, 3→3 and 4→1. Any other value,
    /// including 0, gives 2.
    /// </summary>
    internal static int ImageTypeConvert(__MIDL___MIDL_itf_MxProviderInterface_0000_0000_0031 type) {
        int result = 2;
        // The switch works on type - 1, so type 4 lands on case 3 and yields 1.
        switch ((int)type - 1) {
        case 0:
            result = 5;
            break;
        case 1:
            result = 4;
            break;
        case 2:
            result = 3;
            break;
        case 3:
            result = 1;
            break;
        }
        return result;
    }
    internal static unsafe int MaxAppHandleContext(CmxMaxApp* app, uint contextID) {
        return HandleContext((CmxApp*)app, contextID);
    }
    /// <summary>
    /// Both methods ignore the app object, write a fixed result (flags 3, and 1 for the UI query)
    /// and return 0.
    /// </summary>
    internal static unsafe int MaxAppGetFlags(CmxMaxApp* app, uint* flags) {
        *(int*)flags = 3;
        return 0;
    }
    internal static unsafe int MaxAppIsMaxUI(CmxMaxApp* app, int* isMaxUI) {
        *isMaxUI = 1;
        return 0;
    }
    internal static unsafe void SingleLockDestruct(CSingleLock* singleLock) {
        DestroySingleLock(singleLock);
    }
    /// <summary>
    /// Initializes the critical section embedded at offset 8 with a spin count of 0. It returns 0
    /// on success or an HRESULT built from the last error.
    /// </summary>
    internal static unsafe int CriticalSectionInit(CCriticalSection* criticalSection) {
        if (InitializeCriticalSectionAndSpinCount((_RTL_CRITICAL_SECTION*)((nint)criticalSection + 8), 0u) == 0) {
            uint error = GetLastError();
            uint hresult;
            // Errors that are already zero or negative as an int pass through unchanged. Positive
            // codes keep their low 16 bits and are ORed with 0x80070000, so error 8 becomes
            // 0x80070008, a negative int.
            if ((int)error <= 0) {
                hresult = error;
            } else {
                hresult = error & 65535u | 2147942400u;
            }
            return (int)hresult;
        }
        return 0;
    }
    /// <summary>
    /// OLE is initialized on this thread for the whole RunContext call and uninitialized afterward,
    /// so the context runs with OLE available on its own thread.
    /// </summary>
    internal static unsafe uint ContextThreadProc(void* data) {
        OleInitialize(null);
        RunContext((CmxuContext*)data);
        OleUninitialize();
        return 0u;
    }
    internal static unsafe AFX_MSGMAP* WndGetMessageMap(CmxuWnd* wnd) {
        return WndMessageMap();
    }
    /// <summary>
    /// The window class is replaced only when the base PreCreateWindow succeeds. The registered
    /// class name is stored at offset 40 of CREATESTRUCTW, the lpszClass field, so the window is
    /// created with that class.
    /// </summary>
    internal static unsafe int WndPreCreateWindow(CmxuWnd* wnd, tagCREATESTRUCTW* cs) {
        if (PreCreateWindow((CWnd*)wnd, cs) != 0) {
            *(char**)((nint)cs + 40) = AfxRegisterWndClass(8u, LoadCursorW(null, (char*)32512), null, null);
            return 1;
        }
        return 0;
    }
    internal static unsafe void mxwDisplayDebugMsg(int traceLevel, char* fileName, int lineNumber, char* functionName, char* msg) {
        mxwDisplayDebugMsgW(traceLevel, fileName, lineNumber, functionName, msg);
    }
    /// <summary>
    /// The edit control at dialog offset 176 and the text string at offset 168 are both exchanged
    /// with control ID 11141.
    /// </summary>
    internal static unsafe void RenameDialogDoDataExchange(CmxuRenameItemDlg* dialog, CDataExchange* pDX) {
        DDX_Control(pDX, 11141, (CWnd*)((nint)dialog + 176));
        DDX_Text(pDX, 11141, (ATL.CString*)((nint)dialog + 168));
    }
    /// <summary>
    /// The control's text is set from the string at offset 168 after base initialization. Message
    /// 177 is then sent with 0 and -1 to the window handle at offset 208. Returning 1 leaves the
    /// default focus handling in place.
    /// </summary>
    internal static unsafe int RenameDialogOnInitDialog(CmxuRenameItemDlg* dialog) {
        OnInitDialog((CDialog*)dialog);
        SetWindowTextW((CWnd*)((nint)dialog + 176), GetString((ATL.CString*)((nint)dialog + 168)));
        SendMessageW(*(HWND__**)((nint)dialog + 208), 177u, 0u, -1);
        return 1;
    }
    internal static unsafe void EmptyDestruct(std._Container_base12* container) {
    }
    internal static unsafe void EmptyDestruct(std._Iterator_base12* iterator) {
    }
    internal static unsafe AFX_MSGMAP* ViewCacheGetMessageMap(CmxuViewCache* cache) {
        return ViewCacheMessageMap();
    }
    internal static unsafe void EmptyDestruct(std.kg* value) {
    }
    internal static unsafe void EmptyDestruct(std.kh* value) {
    }
    /// <summary>
    /// The window pointer at offset 32 is copied to *win. A null window also writes null to *win
    /// and returns false, so the output is always set.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool ViewCacheTryGetWindow(CmxuViewCache* cache, HWND__** win) {
        HWND__* window = *(HWND__**)((nint)cache + 32);
        if (window == null) {
            *win = null;
            return false;
        }
        *win = window;
        return true;
    }
    /// <summary>
    /// Each GetHeadIterator overload copies the head-node pointer stored first in the tree into a
    /// one-field iterator and returns the caller's iterator for chaining.
    /// </summary>
    internal static unsafe std.kb* GetHeadIterator(std.kn* tree, std.kb* result) {
        *(int*)result = *(int*)tree;
        return result;
    }
    internal static unsafe std.KeyVectorIterator* GetHeadIterator(std.KeyVectorMap* tree, std.KeyVectorIterator* result) {
        *(int*)result = *(int*)tree;
        return result;
    }
    internal static unsafe std.kk* GetHeadIterator(std.ks* tree, std.kk* result) {
        *(int*)result = *(int*)tree;
        return result;
    }
    /// <summary>
    /// Appends a copy of *_Val. Elements are 76 bytes, with first, last and end-of-storage pointers
    /// at offsets 0, 4 and 8.
    /// </summary>
    internal static unsafe void HelpInfoVectorPushBack(std.HelpInfoVector* vector, CmxuViewCache.HelpInfo* _Val) {
        CmxuViewCache.HelpInfo* last = *(CmxuViewCache.HelpInfo**)((nint)vector + 4);
        bool inside;
        // The value is inside the vector when first <= _Val < last. Growing could move the storage
        // and leave _Val pointing at freed memory, so that case is handled by index.
        if (_Val < last && !(*(CmxuViewCache.HelpInfo**)vector > _Val)) {
            inside = true;
        } else {
            inside = false;
        }
        if (inside) {
            // The index is taken before any growth. For example, _Val at first + 152 gives index
            // 2, and the element is re-found at the new first + 152 afterward.
            nint index = ((nint)_Val - (nint)(*(CmxuViewCache.HelpInfo**)vector)) / 76;
            if (last == *(CmxuViewCache.HelpInfo**)((nint)vector + 8)) {
                GrowCachedHelpInfos(vector, 1u);
            }
            CmxuViewCache.HelpInfo* slot = *(CmxuViewCache.HelpInfo**)((nint)vector + 4);
            CmxuViewCache.HelpInfo* source = (CmxuViewCache.HelpInfo*)(index * 76 + (nint)(*(CmxuViewCache.HelpInfo**)vector));
            // The copy is made into the raw slot at last, and last then advances by one 76-byte
            // element.
            if (slot != null) {
                CopyCachedHelpInfo(slot, source);
            }
            *(int*)((nint)vector + 4) = *(int*)((nint)vector + 4) + 76;
        } else {
            if (last == *(CmxuViewCache.HelpInfo**)((nint)vector + 8)) {
                GrowCachedHelpInfos(vector, 1u);
            }
            CmxuViewCache.HelpInfo* slot = *(CmxuViewCache.HelpInfo**)((nint)vector + 4);
            if (slot != null) {
                CopyCachedHelpInfo(slot, _Val);
            }
            *(int*)((nint)vector + 4) = *(int*)((nint)vector + 4) + 76;
        }
    }
    /// <summary>
    /// VectorEnd reads the last pointer at offset 4, and VectorBegin reads the first pointer at
    /// offset 0. Each writes it into the result iterator.
    /// </summary>
    internal static unsafe std.HelpInfoIterator* VectorEnd(std.HelpInfoVector* vector, std.HelpInfoIterator* result) {
        *(int*)result = *(int*)((nint)vector + 4);
        return result;
    }
    internal static unsafe std.HelpInfoIterator* VectorBegin(std.HelpInfoVector* vector, std.HelpInfoIterator* result) {
        *(int*)result = *(int*)vector;
        return result;
    }
    /// <summary>
    /// The root holds a GCHandle as a 32-bit value at offset 0. The handle is rebuilt from it, and
    /// its current target is returned as a ViewInfo.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe NationalInstruments.SignalExpress.UI.ViewInfo GetViewInfoTarget(ViewInfoGcRoot* root) {
        nint pointer = new System.IntPtr(*(int*)root);
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)pointer;
        return (NationalInstruments.SignalExpress.UI.ViewInfo)handle.Target;
    }
    /// <summary>
    /// Performs the same steps as GetViewInfoTarget and returns the same object.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe NationalInstruments.SignalExpress.UI.ViewInfo GetViewInfoPointer(ViewInfoGcRoot* root) {
        nint pointer = new System.IntPtr(*(int*)root);
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)pointer;
        return (NationalInstruments.SignalExpress.UI.ViewInfo)handle.Target;
    }
    /// <summary>
    /// Retargets the existing handle to t without allocating a new one, then returns the root for
    /// chaining.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe ViewInfoGcRoot* SetViewInfoTarget(ViewInfoGcRoot* root, NationalInstruments.SignalExpress.UI.ViewInfo t) {
        nint pointer = new System.IntPtr(*(int*)root);
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)pointer;
        handle.Target = (object)t;
        return root;
    }
    /// <summary>
    /// Frees the handle and zeroes the stored value, so a zero root marks a freed handle. The
    /// target must not be read after this call.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeViewInfoRoot(ViewInfoGcRoot* root) {
        nint pointer = new System.IntPtr(*(int*)root);
        System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)pointer;
        handle.Free();
        *(int*)root = 0;
    }
    /// <summary>
    /// Allocates a handle with no target and stores it in the root. SetViewInfoTarget must be
    /// called before the target is useful.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe ViewInfoGcRoot* AllocViewInfoRoot(ViewInfoGcRoot* root) {
        System.IntPtr handle = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc((object)null);
        *(void**)root = handle.ToPointer();
        return root;
    }
    internal static unsafe std.ko* VectorEnd(std.ki* vector, std.ko* result) {
        *(int*)result = *(int*)((nint)vector + 4);
        return result;
    }
    internal static unsafe std.ko* VectorBegin(std.ki* vector, std.ko* result) {
        *(int*)result = *(int*)vector;
        return result;
    }
    internal static unsafe void VectorDestruct(std.ki* vector) {
        TidyVector(vector);
    }
    /// <summary>
    /// Measures a zero-terminated string by scanning to the first '\0', giving 0 for an empty
    /// string, then assigns that many characters.
    /// </summary>
    internal static unsafe std.wstring* StringAssign(std.wstring* str, char* _Ptr) {
        uint length;
        if (*(ushort*)_Ptr == 0) {
            length = 0u;
        } else {
            char* end = _Ptr;
            do {
                end++;
            } while (*end != '\0');
            length = (uint)(end - _Ptr);
        }
        return StringAssign(str, _Ptr, length);
    }
    /// <summary>
    /// A self-assignment is skipped. Otherwise the whole of _Right is copied from position 0 with
    /// count uint.MaxValue.
    /// </summary>
    internal static unsafe std.wstring* StringCopyAssign(std.wstring* str, std.wstring* _Right) {
        if ((nint)str != (nint)_Right) {
            StringAssign(str, _Right, 0u, uint.MaxValue);
        }
        return str;
    }
    /// <summary>
    /// Each ReleaseNodeHolder overload returns one node to the allocator using that tree's node
    /// size (20, 32, 24, 88, 112, 12 or 24 bytes). None of them runs the node value's cleanup.
    /// </summary>
    internal static unsafe void ReleaseNodeHolder(std.lb* holder) {
        DeallocateElements(*(void**)holder, 1u, 20u);
    }
    /// <summary>
    /// Frees a red-black subtree. It recurses into the right child at offset 8 and walks the left
    /// child at offset 0 in a loop, so recursion depth follows right links only.
    /// </summary>
    internal static unsafe void EraseSubtree(std.kn* tree, std.la* _Rootnode) {
        std.la* node = _Rootnode;
        // The byte at offset 13 marks the sentinel node. Reaching it ends the walk, and the
        // sentinel itself is never freed.
        if (*(sbyte*)((nint)_Rootnode + 13) == 0) {
            do {
                EraseSubtree(tree, *(std.la**)((nint)node + 8));
                // The left child is read before the current node is released, because its fields
                // cannot be read after deallocation.
                node = *(std.la**)node;
                DeallocateElements((void*)_Rootnode, 1u, 20u);
                _Rootnode = node;
            } while (*(sbyte*)((nint)node + 13) == 0);
        }
    }
    internal static unsafe void ReleaseNodeHolder(std.lh* holder) {
        DeallocateElements(*(void**)holder, 1u, 32u);
    }
    internal static unsafe void ReleaseNodeHolder(std.li* holder) {
        DeallocateElements(*(void**)holder, 1u, 24u);
    }
    internal static unsafe void ReleaseNodeHolder(std.lk* holder) {
        DeallocateElements(*(void**)holder, 1u, 88u);
    }
    internal static unsafe void EmptyDestruct(std.ll* value) {
    }
    /// <summary>
    /// Both fields are zeroed before the head node is allocated, and the new head pointer is then
    /// stored at offset 0.
    /// </summary>
    internal static unsafe std.lb* ConstructWithHead(std.lb* holder, std.lc* _Parg) {
        *(int*)holder = 0;
        *(int*)((nint)holder + 4) = 0;
        *(void**)holder = AllocateHeadNode(holder);
        return holder;
    }
    /// <summary>
    /// Releases the single 8-byte block and clears the pointer so it is not released twice.
    /// </summary>
    internal static unsafe void ReleaseProxy(std.lj* holder) {
        DeallocateElements(*(void**)holder, 1u, 8u);
        *(int*)holder = 0;
    }
    /// <summary>
    /// The element count is at offset 16 and the start offset at offset 12. Removing the last
    /// element resets the start offset to 0.
    /// </summary>
    internal static unsafe void DequePopBack(std.ku* deque) {
        *(int*)((nint)deque + 16) = *(int*)((nint)deque + 16) + -1;
        if (*(int*)((nint)deque + 16) == 0) {
            *(int*)((nint)deque + 12) = 0;
        }
    }
    /// <summary>
    /// Popping from the front also advances the start offset by one, unless the deque becomes
    /// empty, in which case the offset resets to 0.
    /// </summary>
    internal static unsafe void DequePopFront(std.ku* deque) {
        *(int*)((nint)deque + 16) = *(int*)((nint)deque + 16) + -1;
        if (*(int*)((nint)deque + 16) == 0) {
            *(int*)((nint)deque + 12) = 0;
        } else {
            *(int*)((nint)deque + 12) = *(int*)((nint)deque + 12) + 1;
        }
    }
    internal static unsafe std.lo* GetHeadIterator(std.kv* tree, std.lo* result) {
        *(int*)result = *(int*)tree;
        return result;
    }
    /// <summary>
    /// Works like the other EraseSubtree overloads, but first destroys the key/vector pair stored
    /// at node offset 16 before freeing the 32-byte node.
    /// </summary>
    internal static unsafe void EraseSubtree(std.KeyVectorMap* tree, std.KeyVectorNode* _Rootnode) {
        std.KeyVectorNode* node = _Rootnode;
        if (*(sbyte*)((nint)_Rootnode + 13) == 0) {
            do {
                EraseSubtree(tree, *(std.KeyVectorNode**)((nint)node + 8));
                node = *(std.KeyVectorNode**)node;
                DestroyKeyVectorPair((std.KeyVectorPair*)((nint)_Rootnode + 16), 0u);
                DeallocateElements((void*)_Rootnode, 1u, 32u);
                _Rootnode = node;
            } while (*(sbyte*)((nint)node + 13) == 0);
        }
    }
    internal static unsafe void EraseSubtree(std.ks* tree, std.lf* _Rootnode) {
        std.lf* node = _Rootnode;
        if (*(sbyte*)((nint)_Rootnode + 13) == 0) {
            do {
                EraseSubtree(tree, *(std.lf**)((nint)node + 8));
                node = *(std.lf**)node;
                DeallocateElements((void*)_Rootnode, 1u, 24u);
                _Rootnode = node;
            } while (*(sbyte*)((nint)node + 13) == 0);
        }
    }
    /// <summary>
    /// Each 88-byte node's value at offset 16 is passed to NIIMCleanup before the node memory is
    /// returned.
    /// </summary>
    internal static unsafe void EraseSubtree(std.kv* tree, std.ln* _Rootnode) {
        std.ln* node = _Rootnode;
        if (*(sbyte*)((nint)_Rootnode + 13) == 0) {
            do {
                EraseSubtree(tree, *(std.ln**)((nint)node + 8));
                node = *(std.ln**)node;
                std.lr* value = (std.lr*)((nint)_Rootnode + 16);
                NIIMCleanup((__MIDL___MIDL_itf_niim_0000_0000_0001*)value);
                DeallocateElements((void*)_Rootnode, 1u, 88u);
                _Rootnode = node;
            } while (*(sbyte*)((nint)node + 13) == 0);
        }
    }
    /// <summary>
    /// Ignores all of its arguments and reports success without writing text or length.
    /// </summary>
    internal static unsafe int StubReturnOk(ma* instance, uint index, char** text, uint* length) {
        return 0;
    }
    /// <summary>
    /// Both InitIterator overloads store the given element pointer as the iterator's only field.
    /// </summary>
    internal static unsafe std.mc* InitIterator(std.mc* iterator, gz* value) {
        *(gz**)iterator = value;
        return iterator;
    }
    internal static unsafe std.CookieRecipeIterator* InitIterator(std.CookieRecipeIterator* iterator, CmxuViewCache.CookieRecipe** value) {
        *(CmxuViewCache.CookieRecipe***)iterator = value;
        return iterator;
    }
    /// <summary>
    /// Destroys every 76-byte element from first to last, then frees the whole allocation. A vector
    /// whose first pointer is null is left untouched.
    /// </summary>
    internal static unsafe void HelpInfoVectorTidy(std.HelpInfoVector* vector) {
        CmxuViewCache.HelpInfo* first = *(CmxuViewCache.HelpInfo**)vector;
        if (first != null) {
            CmxuViewCache.HelpInfo* last = *(CmxuViewCache.HelpInfo**)((nint)vector + 4);
            CmxuViewCache.HelpInfo* item = first;
            if (item != last) {
                do {
                    DestroyCachedHelpInfo(item);
                    item = (CmxuViewCache.HelpInfo*)((nint)item + 76);
                } while (item != last);
            }
            first = *(CmxuViewCache.HelpInfo**)vector;
            // The element count for deallocation comes from capacity, not size. For example, with
            // end-of-storage at first + 760, ten 76-byte elements are released.
            DeallocateElements((void*)first, (uint)(((nint)(*(void**)((nint)vector + 8)) - (nint)first) / 76), 76u);
            *(int*)vector = 0;
            *(int*)((nint)vector + 4) = 0;
            *(int*)((nint)vector + 8) = 0;
        }
    }
    /// <summary>
    /// memmove allows the source and destination ranges to overlap. The returned pointer is one
    /// past the last copied element, so three 4-byte pointers return _Dest + 12 bytes.
    /// </summary>
    internal static unsafe CmxuViewCache.ViewInfo*** CopyViewInfoRange(CmxuViewCache.ViewInfo*** _First, CmxuViewCache.ViewInfo*** _Last, CmxuViewCache.ViewInfo*** _Dest) {
        uint byteCount = (uint)(int)((nint)_Last - (nint)_First);
        memmove((void*)_Dest, (void*)_First, byteCount);
        return (CmxuViewCache.ViewInfo***)((int)byteCount + (nint)_Dest);
    }
    /// <summary>
    /// Neither undo nor redo enumeration is supported, and both always return the not-implemented
    /// HRESULT.
    /// </summary>
    internal static unsafe int ActionStackEnumUndo(CmxuActionStack* stack, ImxEnumActions** enumerator) {
        return HResultNotImplemented;
    }
    internal static unsafe int ActionStackEnumRedo(CmxuActionStack* stack, ImxEnumActions** enumerator) {
        return HResultNotImplemented;
    }
    internal static unsafe std.me* GetHeadIterator(std.mi* tree, std.me* result) {
        *(int*)result = *(int*)tree;
        return result;
    }
    internal static unsafe void ReleaseNodeHolder(std.mk* holder) {
        DeallocateElements(*(void**)holder, 1u, 12u);
    }
    /// <summary>
    /// Two command IDs are equal only when their GUIDs match and the 32-bit values at offset 16
    /// match as well.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool CmdIDEquals(CmxCmdID* cmdID, _mxCmdID* other) {
        return IsEqualGUID((_GUID*)cmdID, (_GUID*)other) != 0 && *(int*)((nint)cmdID + 16) == *(int*)((nint)other + 16);
    }
    /// <summary>
    /// Only the item command at pair offset 4 needs destruction. The key in the first 4 bytes is
    /// left as is.
    /// </summary>
    internal static unsafe void CommandPairDestruct(std.ItemCommandPair* pair) {
        DestroyItemCommand((CmxuItemCommand*)((nint)pair + 4));
    }
    internal static unsafe std.ItemCommandIterator* GetHeadIterator(std.ItemCommandMap* tree, std.ItemCommandIterator* result) {
        *(int*)result = *(int*)tree;
        return result;
    }
    internal static unsafe std.ne* GetHeadIterator(std.my* tree, std.ne* result) {
        *(int*)result = *(int*)tree;
        return result;
    }
    internal static unsafe void ReleaseNodeHolder(std.ItemCommandNodeHolder* holder) {
        DeallocateElements(*(void**)holder, 1u, 112u);
    }
    internal static unsafe void ReleaseNodeHolder(std.nm* holder) {
        DeallocateElements(*(void**)holder, 1u, 24u);
    }
    /// <summary>
    /// Forward search for the first occurrence of _Count characters from _Ptr at or after _Off. It
    /// returns uint.MaxValue when there is no match.
    /// </summary>
    internal static unsafe uint StringFind(std.wstring* str, char* _Ptr, uint _Off, uint _Count) {
        // An empty pattern matches at _Off as long as _Off does not exceed the length. Past the
        // end it falls through and returns no match.
        if (_Count == 0u && _Off <= (uint)(*(int*)((nint)str + 16))) {
            return _Off;
        }
        uint size = (uint)(*(int*)((nint)str + 16));
        if (_Off < size) {
            uint remaining = size - _Off;
            if (_Count <= remaining) {
                // This counts the start positions that leave room for the pattern. For example,
                // length 10, _Off 2 and _Count 3 give 1 - 3 + 8 = 6 positions, indices 2 through
                // 7.
                remaining = 1u - _Count + remaining;
                char* begin;
                if (8u <= (uint)(*(int*)((nint)str + 20))) {
                    begin = *(char**)str;
                } else {
                    begin = (char*)str;
                }
                char* search = begin + _Off;
                while (remaining != 0u) {
                    uint left = remaining;
                    char* match = search;
                    // Skips ahead to the next position holding the pattern's first character. It
                    // stops with no match if the remaining positions run out first.
                    while (*match != *_Ptr) {
                        match++;
                        left = left - 1u;
                        if (0u >= left) {
                            return uint.MaxValue;
                        }
                    }
                    if (CompareChars(match, _Ptr, _Count) == 0) {
                        return (uint)(match - begin);
                    }
                    // Positions skipped by the inner scan, plus the one just tested, are removed
                    // from the budget, and the search resumes one past the failed candidate.
                    remaining = (uint)(remaining - 1u - (uint)(match - search));
                    search = match + 1;
                }
            }
        }
        return uint.MaxValue;
    }
    /// <summary>
    /// Before freeing each 112-byte node, destroys the item command at offset 4 of the pair stored
    /// at node offset 16.
    /// </summary>
    internal static unsafe void EraseSubtree(std.ItemCommandMap* tree, std.ItemCommandNode* _Rootnode) {
        std.ItemCommandNode* node = _Rootnode;
        if (*(sbyte*)((nint)_Rootnode + 13) == 0) {
            do {
                EraseSubtree(tree, *(std.ItemCommandNode**)((nint)node + 8));
                node = *(std.ItemCommandNode**)node;
                std.ItemCommandPair* value = (std.ItemCommandPair*)((nint)_Rootnode + 16);
                DestroyItemCommand((CmxuItemCommand*)((nint)value + 4));
                DeallocateElements((void*)_Rootnode, 1u, 112u);
                _Rootnode = node;
            } while (*(sbyte*)((nint)node + 13) == 0);
        }
    }
    internal static unsafe void EraseSubtree(std.my* tree, std.nk* _Rootnode) {
        std.nk* node = _Rootnode;
        if (*(sbyte*)((nint)_Rootnode + 13) == 0) {
            do {
                EraseSubtree(tree, *(std.nk**)((nint)node + 8));
                node = *(std.nk**)node;
                DeallocateElements((void*)_Rootnode, 1u, 24u);
                _Rootnode = node;
            } while (*(sbyte*)((nint)node + 13) == 0);
        }
    }
    /// <summary>
    /// Performs no work for any node it is given.
    /// </summary>
    internal static unsafe void DestroyNode(std.ItemCommandAllocator* allocator, std.ItemCommandNode** _Ptr) {
    }
    /// <summary>
    /// Each of these factories allocates the bar object and then constructs it with the bar
    /// definition, dialog-mode flag, context window and managed tool strip. The constructed bar is
    /// returned to the caller.
    /// </summary>
    internal static unsafe CmxuItemToolBar* CreateItemToolBar(HWND__* context, nr* toolbar, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool dlgMode, NationalInstruments.SignalExpress.UI.mswToolStrip strip) {
        CmxuItemToolBar* bar = AllocItemToolBar();
        ConstructItemToolBar(bar, toolbar, dlgMode, context, strip);
        return bar;
    }
    internal static unsafe CmxuItemMenuBar* CreateItemMenuBar(HWND__* context, ns* toolbar, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool dlgMode, NationalInstruments.SignalExpress.UI.mswToolStrip strip) {
        CmxuItemMenuBar* bar = AllocItemMenuBar();
        ConstructItemMenuBar(bar, toolbar, dlgMode, context, strip);
        return bar;
    }
    internal static unsafe CmxuItemPopupMenuBar* CreateItemPopupMenuBar(HWND__* context, ImxPopupMenu* toolbar, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool dlgMode, NationalInstruments.SignalExpress.UI.mswToolStrip strip) {
        CmxuItemPopupMenuBar* bar = AllocItemPopupMenuBar();
        ConstructItemPopupMenuBar(bar, toolbar, dlgMode, context, strip);
        return bar;
    }
    /// <summary>
    /// Returns an iterator at the vector's last pointer, stored at offset 4.
    /// </summary>
    internal static unsafe std.nv* VectorEnd(std.nw* vector, std.nv* result) {
        *(int*)result = *(int*)((nint)vector + 4);
        return result;
    }
}
