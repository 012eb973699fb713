/*
 * Low-level helpers behind a create-new wizard UI, its pages, string buffers, GDI wrappers and
 * registry writes, each reading and writing fields at fixed byte offsets inside native objects.
 * The wizard site forwards page requests to the wizard object it holds at offset 12, and the page
 * wrapper forwards to the start page it holds at offset 20. Memory comes from AllocateElements and
 * must go back through DeallocateElements with the same count and element size, since both sides
 * use that size to decide whether an aligned header exists. Several Win32 error paths turn
 * GetLastError codes into HRESULTs before throwing or returning them.
 */
using System;

internal partial class Module1
{
    /// <summary>
    /// Out-of-memory codes become a memory exception. Every other code is raised as an OLE
    /// exception carrying the HRESULT.
    /// </summary>
    internal static void ThrowHResult(int hr)
    {
        if (hr == HResultOutOfMemory) AfxThrowMemoryException();
        AfxThrowOleException(hr);
    }
    internal unsafe static void TermCriticalSection(ATL.CComCriticalSection* d)
    {
    }
    /// <summary>
    /// Returns 0 on success. On failure it returns the last Win32 error mapped to an HRESULT the
    /// same way ErrorToHResult maps it.
    /// </summary>
    internal unsafe static int InitCriticalSection(ATL.CComCriticalSection* d)
    {
        int result = 0;
        if (InitializeCriticalSectionEx((_RTL_CRITICAL_SECTION*)d, 0U, 0U) == 0)
        {
            uint error = GetLastError();
            uint hr;
            // Values that are zero or negative as signed ints already have the failure form and
            // pass through unchanged.
            if ((int)error <= 0)
                hr = error;
            else
                hr = error & 65535U | 2147942400U;
            result = (int)hr;
        }
        return result;
    }
    internal static int _AfxInitManaged()
    {
        return 0;
    }
    internal unsafe static void FreeBlock(void* p)
    {
        delete(p);
    }
    internal unsafe static void RegisterExitHandler()
    {
        _atexit_m((delegate*<void>)&CleanupAtExit);
    }
    internal unsafe static int CreateDialogFromTemplate(CDialog* d, uint nIDTemplate, CWnd* pParentWnd)
    {
        return Create(d, (ushort)nIDTemplate, pParentWnd);
    }
    /// <summary>
    /// Returns null for a zero count. Blocks of 4096 bytes or more, when alignment is requested,
    /// get 35 extra bytes so the result can be aligned to 32 with the raw pointer stored just below
    /// it.
    /// </summary>
    internal unsafe static void* AllocateElements(uint _Count, uint _Sz, bool _Try_aligned_allocation)
    {
        if (_Count == 0)
            return null;
        // Division-based overflow test on count times size. With _Sz 4 and _Count 2^30,
        // uint.MaxValue/4 is 1073741823, which is less than 1073741824, so it throws instead of
        // wrapping.
        if (uint.MaxValue / _Sz < _Count)
            _Throw_bad_array_new_length();

        void* block;
        uint size = _Count * _Sz;
        if (_Try_aligned_allocation && 4096U <= size)
        {
            uint paddedSize = size + 35U;
            // A padded size that is not larger than the original size means the addition wrapped.
            if (paddedSize <= size)
                _Throw_bad_array_new_length();
            void* raw = @new(paddedSize);
            if (raw == null)
                _invalid_parameter_noinfo_noreturn();
            // Rounds raw+35 down to a multiple of 32, which lands between raw+4 and raw+35. For
            // example, raw 4096 gives 4131 masked to 4128, and the raw pointer is saved at 4124
            // for DeallocateElements.
            block = (void*)(((uint)raw + 35U) & 4294967264U);
            *(int*)((long)block - 4) = (int)raw;
        }
        else
        {
            block = @new(size);
            if (block == null)
                _invalid_parameter_noinfo_noreturn();
        }
        return block;
    }
    /// <summary>
    /// Mirrors AllocateElements. When count times size reaches 4096, it assumes the aligned layout
    /// and recovers the raw pointer from the 4 bytes before _Ptr, so callers must pass the same
    /// count and size they allocated with.
    /// </summary>
    internal unsafe static void DeallocateElements(void* _Ptr, uint _Count, uint _Sz)
    {
        if (_Count > uint.MaxValue / _Sz)
            _invalid_parameter_noinfo_noreturn();

        if (4096U <= _Count * _Sz)
        {
            // A large block that is not 32-byte aligned cannot have come from the aligned path.
            if (((nint)_Ptr & 31) != 0)
                _invalid_parameter_noinfo_noreturn();

            uint raw = (uint)(*(int*)((nint)_Ptr - 4));
            if (!(raw < (nuint)_Ptr))
                _invalid_parameter_noinfo_noreturn();

            // The gap between the user pointer and the raw pointer must fall between 4 and 35
            // bytes, which is the only range the allocator's rounding can produce.
            uint offset = (uint)(int)((nint)_Ptr - (int)raw);
            if (4U > offset)
                _invalid_parameter_noinfo_noreturn();

            if (offset > 35U)
                _invalid_parameter_noinfo_noreturn();

            _Ptr = (void*)raw;
        }

        delete(_Ptr);
    }
    internal unsafe static void DestroyCharAllocator(std.CharAllocator* d)
    {
    }
    internal unsafe static void DestroyWideCharAllocator(std.WideCharAllocator* d)
    {
    }
    internal unsafe static void DestroyStringValue(std.StringValue._Bxty* d)
    {
    }
    internal unsafe static void DestroyWideStringValue(std.WideStringValue._Bxty* d)
    {
    }
    /// <summary>
    /// Stores the new length at offset 16 and writes a zero terminator at that index. A capacity of
    /// 8 or more at offset 20 means the characters live in a heap buffer whose pointer is the first
    /// field; smaller capacities keep them inline in the object.
    /// </summary>
    internal unsafe static void SetStringLength(std.wstring* d, uint _Newsize)
    {
        *(int*)((long)d + 16) = (int)_Newsize;
        char* buffer;
        if (8U <= (uint)(*(int*)((long)d + 20)))
            buffer = (char*)*(int*)d;
        else
            buffer = (char*)d;
        *(short*)((int)(_Newsize * 2) + (long)buffer) = 0;
    }
    internal unsafe static void DestroyChars(std.WideCharAllocatorImpl* d, char** _Ptr)
    {
    }
    internal unsafe static void delete(void* A_0, void* A_1)
    {
    }
    /// <summary>
    /// Compares the 16 bytes one by one and returns 1 only when every byte matches. It returns 0 at
    /// the first mismatch.
    /// </summary>
    internal unsafe static int IsEqualGUID(_GUID* rguid1, _GUID* rguid2)
    {
        int result = 0;
        uint remaining = 16U;
        byte* left = (byte*)rguid1;
        byte* right = (byte*)rguid2;
        while (*left == *right)
        {
            if (remaining == 1U)
            {
                result = 1;
                break;
            }
            remaining = remaining - 1U;
            left = left + 1;
            right = right + 1;
        }
        return result;
    }
    internal unsafe static int SendMessage(HWND__* hWnd, uint Msg, uint wParam, int lParam)
    {
        return SendMessageW(hWnd, Msg, wParam, lParam);
    }
    internal unsafe static void* AllocateMemory(uint nSize)
    {
        return @new(nSize);
    }
    internal unsafe static CniHResult* InitHResult(CniHResult* d)
    {
        *(sbyte*)d = 0;
        *(int*)((long)d + 4) = 0;
        return d;
    }
    internal unsafe static void FreeBStr(CniBStr* d)
    {
        uint bstr = (uint)(*(int*)d);
        if (bstr != 0)
            SysFreeString(bstr);
    }
    /// <summary>
    /// Strict less-than over the identifier's layout: the 32-bit field, then two 16-bit fields,
    /// then the last 8 bytes in order. Equal values return false.
    /// </summary>
    internal unsafe static bool GuidLess(CniGuidWrapper* d, _GUID* other)
    {
        uint leftData1 = (uint)(*(int*)d);
        uint rightData1 = (uint)(*(int*)other);
        if (leftData1 < rightData1)
            return true;
        if (leftData1 > rightData1)
            return false;
        ushort leftData2 = *(ushort*)((long)d + 4);
        ushort rightData2 = *(ushort*)((long)other + 4);
        if (leftData2 < rightData2)
            return true;
        if (leftData2 > rightData2)
            return false;
        ushort leftData3 = *(ushort*)((long)d + 6);
        ushort rightData3 = *(ushort*)((long)other + 6);
        if (leftData3 < rightData3)
            return true;
        if (leftData3 > rightData3)
            return false;
        // distance lets the other operand be read at the same relative position. The loop runs
        // while position minus (d+8) is below 8, which covers bytes 8 through 15.
        CniGuidWrapper* position = (CniGuidWrapper*)((long)d + 8);
        int distance = (int)((long)other - (long)d);
        nint start = -8 - (nint)d;
        do
        {
            byte leftByte = *(byte*)position;
            byte rightByte = *(byte*)(distance + (long)position);
            if (leftByte < rightByte)
                return true;
            if (leftByte > rightByte)
                return false;
            position = (CniGuidWrapper*)((long)position + 1);
        } while (start + (nint)position < 8);
        return false;
    }
    internal unsafe static void CleanupNiim(CNIIM* d)
    {
        NIIMCleanup((__MIDL___MIDL_itf_niim_0000_0000_0001*)d);
    }
    internal unsafe static bool NiimEquals(CNIIM* d, CNIIM* other)
    {
        bool result;
        result = NIIMCompare((__MIDL___MIDL_itf_niim_0000_0000_0001*)d, (__MIDL___MIDL_itf_niim_0000_0000_0001*)other) == 0 ? true : false;
        return result;
    }
    internal unsafe static void mxwDisplayDebugFail(int traceLevel, char* fileName, int lineNumber, char* functionName, char* msg)
    {
        mxwDisplayDebugFailW(traceLevel, fileName, lineNumber, functionName, msg);
    }
    internal unsafe static AFX_MSGMAP* GetStartPageMessageMap(CmxuCreateNewStartPage* d)
    {
        return StartPageMessageMap();
    }
    internal unsafe static void StartPageDoDataExchange(CmxuCreateNewStartPage* d, CDataExchange* pDX)
    {
        // Binds dialog control 11012 to the embedded window object at offset 216, which
        // StartPageOnSize later resizes.
        DDX_Control(pDX, 11012, (CWnd*)((long)d + 216));
    }
    /// <summary>
    /// Creates the dialog as a child of the wrapped parent and returns the window handle stored at
    /// offset 32 of the dialog object.
    /// </summary>
    internal unsafe static HWND__* CreateStartPage(CmxuCreateNewStartPage* d, HWND__* parent)
    {
        CWnd* parentWnd = FromHandle(parent);
        Create((CDialog*)d, IDD_CREATENEW_START, parentWnd);
        return (HWND__*)*(int*)((long)d + 32);
    }
    internal unsafe static int StartPageSetCookie(CmxuCreateNewStartPage* d, _mxCreateCookie* cookie)
    {
        return 0;
    }
    internal unsafe static int StartPageOnDeactivate(CmxuCreateNewStartPage* d)
    {
        return 0;
    }
    internal unsafe static int StartPageOnBack(CmxuCreateNewStartPage* d)
    {
        return 0;
    }
    internal unsafe static int StartPageOnNext(CmxuCreateNewStartPage* d)
    {
        return 0;
    }
    internal unsafe static int StartPageOnHelp(CmxuCreateNewStartPage* d)
    {
        return 0;
    }
    /// <summary>
    /// Runs default handling first, then stretches the embedded control to the full new client
    /// size. The resize only happens when that control has a window handle, that is, a nonzero
    /// value at its offset 32.
    /// </summary>
    internal unsafe static void StartPageOnSize(CmxuCreateNewStartPage* d, uint nType, int cx, int cy)
    {
        Default((CWnd*)d);
        CWnd* control = (CWnd*)((long)d + 216);
        if (control != null && *(int*)((long)control + 32) != 0)
            MoveWindow(control, 0, 0, cx, cy, 1);
    }
    /// <summary>
    /// Copies the vector's end pointer (second field) into the caller's iterator and returns that
    /// same iterator.
    /// </summary>
    internal unsafe static std.TreeItemIterator* TreeItemVectorEnd(std.TreeItemVector* d, std.TreeItemIterator* h)
    {
        *(int*)h = *(int*)((long)d + 4);
        return h;
    }
    internal unsafe static std.TreeItemIterator* TreeItemVectorBegin(std.TreeItemVector* d, std.TreeItemIterator* h)
    {
        *(int*)h = *(int*)d;
        return h;
    }
    internal unsafe static void DestroyTreeItemVector(std.TreeItemVector* d)
    {
        TidyTreeItemVector(d);
    }
    internal unsafe static void FreeGuidTreeNode(std.GuidTreeNodeHolder* d)
    {
        // Frees a single 44-byte node. That is below the 4096-byte threshold, so no alignment
        // header is involved.
        DeallocateElements((void*)*(int*)d, 1U, 44U);
    }
    internal unsafe static std.GuidTreeIterator* GuidTreeBegin(std.GuidTree* d, std.GuidTreeIterator* h)
    {
        *(int*)h = *(int*)d;
        return h;
    }
    /// <summary>
    /// The vector keeps three pointers: first, last and end of storage. Capacity in 4-byte elements
    /// is (end - first) &gt;&gt; 2, which matches what AllocateElements was given. All three are
    /// zeroed so that a second call does nothing.
    /// </summary>
    internal unsafe static void TidyTreeItemVector(std.TreeItemVector* d)
    {
        uint first = (uint)(*(int*)d);
        if (first != 0)
        {
            DeallocateElements((void*)first, (uint)((int)((uint)(*(int*)((long)d + 8)) - first) >> 2), 4U);
            *(int*)d = 0;
            *(int*)((long)d + 4) = 0;
            *(int*)((long)d + 8) = 0;
        }
    }
    /// <summary>
    /// Counts characters up to the zero terminator, excluding the terminator, then assigns that
    /// many. For example, "ab" gives a length of 2.
    /// </summary>
    internal unsafe static std.wstring* AssignFromPointer(std.wstring* d, char* _Ptr)
    {
        uint length;
        if (*(ushort*)_Ptr == 0)
        {
            length = 0;
        }
        else
        {
            char* end = _Ptr;
            do
            {
                end = (char*)((long)end + 2);
            } while (*(short*)end != 0);
            length = (uint)(int)((long)end - (long)_Ptr >> 1);
        }
        return StringAssign(d, _Ptr, length);
    }
    /// <summary>
    /// A nonzero byte at offset 13 marks a terminating node, and the walk stops there. Each node
    /// recurses into the child at offset 8, iterates to the child at offset 0, destroys its value
    /// at offset 16 and frees its 44 bytes.
    /// </summary>
    internal unsafe static void EraseGuidTreeNodes(std.GuidTree* d, std.GuidTreeNode* _Rootnode)
    {
        std.GuidTreeNode* node = _Rootnode;
        if (*(sbyte*)((long)_Rootnode + 13) == 0)
        {
            do
            {
                EraseGuidTreeNodes(d, (std.GuidTreeNode*)*(int*)((long)node + 8));
                // The next node is read before the current one is freed, because reading it
                // afterwards would touch released memory.
                node = (std.GuidTreeNode*)*(int*)node;
                DestroyGuidTreeValue((std.GuidTreeValue*)((long)_Rootnode + 16), 0U);
                DeallocateElements((void*)_Rootnode, 1U, 44U);
                _Rootnode = node;
            } while (*(sbyte*)((long)node + 13) == 0);
        }
    }
    /// <summary>
    /// Uses memmove, so overlapping ranges copy correctly. Returns the destination advanced by the
    /// same byte count.
    /// </summary>
    internal unsafe static CmxuCreateNewTreeItem** CopyTreeItemPointers(CmxuCreateNewTreeItem** _First, CmxuCreateNewTreeItem** _Last, CmxuCreateNewTreeItem** _Dest)
    {
        uint size = (uint)(int)((long)_Last - (long)_First);
        memmove((void*)_Dest, (void*)_First, size);
        return (CmxuCreateNewTreeItem**)((int)size + (long)_Dest);
    }
    internal unsafe static void DestroyCObject(CObject* d)
    {
    }
    internal unsafe static CWinApp* AfxGetApp()
    {
        AFX_MODULE_STATE* moduleState = AfxGetModuleState();
        // The application pointer is the field at offset 4 of the current module state.
        return (CWinApp*)*(int*)((long)moduleState + 4);
    }
    internal unsafe static void mxwDisplayDebugAssert(int traceLevel, char* expression, char* fileName, int lineNumber, char* functionName, char* msg)
    {
        mxwDisplayDebugAssertW(traceLevel, expression, fileName, lineNumber, functionName, msg);
    }
    /// <summary>
    /// The byte at offset 9 records that the object owns its DC. An existing DC is deleted only
    /// when that flag is set. The flag is then raised for the newly created compatible DC.
    /// </summary>
    internal unsafe static void DcCreateCompatible(CniDC* d, HDC__* dc)
    {
        if (*(byte*)((long)d + 9) != 0)
        {
            uint oldDc = (uint)(*(int*)((long)d + 4));
            if (oldDc != 0)
                DeleteDC(oldDc);
        }
        *(int*)((long)d + 4) = (int)CreateCompatibleDC(dc);
        *(sbyte*)((long)d + 9) = 1;
    }
    internal unsafe static void DestroyScreenDc(CniScreenDC* d)
    {
        DestroyWindowDC((CniWindowDC*)d);
    }
    internal unsafe static void DestroyMemoryDc(CniMemoryDC* d)
    {
        DestroyDC((CniDC*)d);
    }
    internal unsafe static void DestroyBitmap(CniBitmap* d)
    {
        DestroyGdiObject((CniGDIObj*)d);
    }
    internal unsafe static void BitmapCreateCompatible(CniBitmap* d, HDC__* dc, CniSize* size)
    {
        // The size structure stores width first and height at offset 4, and the new bitmap handle
        // goes into the wrapper's offset 4.
        int height = *(int*)((long)size + 4);
        int width = *(int*)size;
        *(int*)((long)d + 4) = (int)CreateCompatibleBitmap(dc, width, height);
    }
    internal unsafe static AFX_MSGMAP* GetWizardMessageMap(CmxuCreateNewWizard* d)
    {
        return WizardMessageMap();
    }
    /// <summary>
    /// Attaches five controls spaced 128 bytes apart, then adds the same style bit to each. The
    /// style changes must come after binding because they act on the controls' windows.
    /// </summary>
    internal unsafe static void WizardDoDataExchange(CmxuCreateNewWizard* d, CDataExchange* pDX)
    {
        DDX_Control(pDX, 11017, (CWnd*)((long)d + 368));
        DDX_Control(pDX, 11016, (CWnd*)((long)d + 496));
        DDX_Control(pDX, 2, (CWnd*)((long)d + 624));
        DDX_Control(pDX, 11010, (CWnd*)((long)d + 752));
        DDX_Control(pDX, 11015, (CWnd*)((long)d + 880));
        ModifyStyle((CWnd*)((long)d + 368), 0, 67108864, 0);
        ModifyStyle((CWnd*)((long)d + 496), 0, 67108864, 0);
        ModifyStyle((CWnd*)((long)d + 624), 0, 67108864, 0);
        ModifyStyle((CWnd*)((long)d + 752), 0, 67108864, 0);
        ModifyStyle((CWnd*)((long)d + 880), 0, 67108864, 0);
    }
    /// <summary>
    /// The button flags at offset 340 drive the controls. Bit 4 enables the control at 752. The
    /// control at 880 needs bit 16 and a nonzero field at 316. The control at 496 is enabled by the
    /// entry count of the 12-byte array whose pointers start at offset 288, so any entry enables
    /// it.
    /// </summary>
    internal unsafe static void UpdateWizardButtons(CmxuCreateNewWizard* d)
    {
        EnableWindow((CWnd*)((long)d + 752), *(int*)((long)d + 340) & 4);
        EnableWindow((CWnd*)((long)d + 496), (*(int*)((long)d + 288 + 4) - *(int*)((long)d + 288)) / 12);
        int enable = 0;
        if ((*(int*)((long)d + 340) & 16) != 0 && *(int*)((long)d + 316) != 0)
            enable = 1;
        EnableWindow((CWnd*)((long)d + 880), enable);
    }
    internal unsafe static int WizardOnCreate(CmxuCreateNewWizard* d, tagCREATESTRUCTW* cs)
    {
        // Returns 1 when PreCreateWindow accepts the create structure and -1 otherwise.
        return PreCreateWindow((CWnd*)d, cs) != 0 ? 1 : -1;
    }
    internal unsafe static int WizardOnInitDialog(CmxuCreateNewWizard* d)
    {
        OnInitDialog((CDialog*)d);
        return 0;
    }
    internal unsafe static void WizardClose(CmxuCreateNewWizard* d)
    {
        WizardEnd(d, true);
    }
    /// <summary>
    /// Returns 0 without erasing anything.
    /// </summary>
    internal unsafe static int WizardOnEraseBackground(CmxuCreateNewWizard* d, CDC* pDC)
    {
        return 0;
    }
    /// <summary>
    /// Default sizing runs before the layout is recalculated, so the recalculation sees the new
    /// size.
    /// </summary>
    internal unsafe static void WizardOnSize(CmxuCreateNewWizard* d, uint nType, int cx, int cy)
    {
        Default((CWnd*)d);
        WizardRecalcLayout(d);
    }
    internal unsafe static int SiteAddPage(CmxuCreateNewWizardSite* d, ImxCreateNewPage* page)
    {
        return WizardAddPage(*(int*)((long)d + 12), page);
    }
    /// <summary>
    /// Stores the new flags on the wizard before refreshing, because UpdateWizardButtons reads them
    /// from offset 340.
    /// </summary>
    internal unsafe static int SiteSetButtons(CmxuCreateNewWizardSite* d, uint buttons)
    {
        CmxuCreateNewWizard* wizard = (CmxuCreateNewWizard*)*(int*)((long)d + 12);
        *(int*)((long)wizard + 340) = (int)buttons;
        UpdateWizardButtons(wizard);
        return 0;
    }
    internal unsafe static int SiteClose(CmxuCreateNewWizardSite* d)
    {
        WizardEnd(*(int*)((long)d + 12), true);
        return 0;
    }
    internal unsafe static int SiteGoNext(CmxuCreateNewWizardSite* d)
    {
        WizardGoNext(*(int*)((long)d + 12));
        return 0;
    }
    internal unsafe static int SiteGoBack(CmxuCreateNewWizardSite* d)
    {
        WizardGoBack(*(int*)((long)d + 12));
        return 0;
    }
    internal unsafe static void SiteSwitchProvider(CmxuCreateNewWizardSite* d, ImxCreateNewWizard2* provider, _GUID* type, _mxCreateCookie* cookie)
    {
        WizardSwitchProvider(*(int*)((long)d + 12), provider, type, cookie);
    }
    /// <summary>
    /// While the byte at offset 349 is set, the cursor is forced to a system cursor and 1 is
    /// returned to stop further handling. Otherwise the default handler runs.
    /// </summary>
    internal unsafe static int WizardOnSetCursor(CmxuCreateNewWizard* d, CWnd* pWnd, uint nHitTest, uint message)
    {
        if (*(byte*)((long)d + 349) != 0)
        {
            SetCursor(LoadCursorW(0, 32512));
            return 1;
        }
        return Default((CWnd*)d);
    }
    internal unsafe static std.UIntPairIterator* UIntPairVectorBegin(std.UIntPairVector* d, std.UIntPairIterator* h)
    {
        *(int*)h = *(int*)d;
        return h;
    }
    internal unsafe static std.ChannelIdIterator* ChannelIdVectorEnd(std.ChannelIdVector* d, std.ChannelIdIterator* h)
    {
        *(int*)h = *(int*)((long)d + 4);
        return h;
    }
    internal unsafe static std.ChannelIdIterator* ChannelIdVectorBegin(std.ChannelIdVector* d, std.ChannelIdIterator* h)
    {
        *(int*)h = *(int*)d;
        return h;
    }
    internal unsafe static void DestroyChannelIdVector(std.ChannelIdVector* d)
    {
        TidyVector(d);
    }
    /// <summary>
    /// The inline buffer starts at offset 4 and is not heap memory, so only a pointer elsewhere is
    /// freed.
    /// </summary>
    internal unsafe static void FreeStringBuffer(ATL.CW2WEX* d)
    {
        char* buffer = (char*)*(int*)d;
        if ((long)buffer != (long)d + 4)
            free((void*)buffer);
    }
    internal unsafe static void FreeListNode(std.ListNodeHolder* d)
    {
        DeallocateElements((void*)*(int*)d, 1U, 12U);
    }
    /// <summary>
    /// The length includes the terminator. A null input stores a null buffer pointer and copies
    /// nothing.
    /// </summary>
    internal unsafe static void CopyToStringBuffer(ATL.CW2WEX* d, char* psz)
    {
        if (psz == null)
        {
            *(int*)d = 0;
        }
        else
        {
            char* end = psz;
            if (*(short*)psz != 0)
            {
                do
                {
                    end = (char*)((long)end + 2);
                } while (*(short*)end != 0);
            }
            int length = (int)((long)end - (long)psz >> 1) + 1;
            // Uses the inline 128-character buffer at offset 4 when length fits, so strings of up
            // to 127 characters plus the terminator need no heap memory.
            AllocateStringBuffer((char**)d, length, (char*)((long)d + 4), 128);
            int buffer = *(int*)d;
            uint byteLength = (uint)(length * 2);
            // A result of 0 or 80 returns normally. Code 12 raises a memory exception, and every
            // other code raises an invalid-argument exception.
            switch (memcpy_s(buffer, byteLength, (void*)psz, byteLength))
            {
                case 0:
                case 80:
                    return;
                case 12:
                    AfxThrowMemoryException();
                    AfxThrowInvalidArgException();
                    AfxThrowInvalidArgException();
                    break;
                case 22:
                case 34:
                    AfxThrowInvalidArgException();
                    AfxThrowInvalidArgException();
                    break;
                default:
                    AfxThrowInvalidArgException();
                    break;
            }
        }
    }
    /// <summary>
    /// The cookie is always stored at offset 12. It is forwarded only when a page pointer is
    /// present at offset 20.
    /// </summary>
    internal unsafe static int PageWrapperSetCookie(CmxuCreateNewPageWrapper* d, _mxCreateCookie* cookie)
    {
        *(int*)((long)d + 12) = (int)cookie;
        uint page = (uint)(*(int*)((long)d + 20));
        if (page != 0)
            StartPageSetCookie((CmxuCreateNewStartPage*)page, cookie);
        return 0;
    }
    internal unsafe static int PageWrapperOnActivate(CmxuCreateNewPageWrapper* d)
    {
        return StartPageOnActivate(*(int*)((long)d + 20));
    }
    internal unsafe static int PageWrapperOnDeactivate(CmxuCreateNewPageWrapper* d)
    {
        return StartPageOnDeactivate((CmxuCreateNewStartPage*)*(int*)((long)d + 20));
    }
    internal unsafe static int PageWrapperOnBack(CmxuCreateNewPageWrapper* d)
    {
        return StartPageOnBack((CmxuCreateNewStartPage*)*(int*)((long)d + 20));
    }
    internal unsafe static int PageWrapperOnNext(CmxuCreateNewPageWrapper* d)
    {
        return StartPageOnNext((CmxuCreateNewStartPage*)*(int*)((long)d + 20));
    }
    internal unsafe static int PageWrapperOnFinish(CmxuCreateNewPageWrapper* d)
    {
        return StartPageOnFinish(*(int*)((long)d + 20));
    }
    internal unsafe static int PageWrapperOnCancel(CmxuCreateNewPageWrapper* d)
    {
        return StartPageOnCancel(*(int*)((long)d + 20));
    }
    internal unsafe static int PageWrapperOnHelp(CmxuCreateNewPageWrapper* d)
    {
        return StartPageOnHelp((CmxuCreateNewStartPage*)*(int*)((long)d + 20));
    }
    /// <summary>
    /// Copies 12-byte entries forward from [_First, _Last) to _Dest and returns the position one
    /// past the last written entry.
    /// </summary>
    internal unsafe static CmxuCreateNewWizard.PageInfo* MovePageInfos(CmxuCreateNewWizard.PageInfo* _First, CmxuCreateNewWizard.PageInfo* _Last, CmxuCreateNewWizard.PageInfo* _Dest)
    {
        CmxuCreateNewWizard.PageInfo* dest = _Dest;
        CmxuCreateNewWizard.PageInfo* source = _First;
        if ((long)_First != (long)_Last)
        {
            // offset is source minus dest. Adding it to dest reaches the source entry in lockstep,
            // so offset 4 is read from the source.
            int offset = (int)((long)_First - (long)_Dest);
            do
            {
                // The title is assigned through AssignPageTitle rather than copied as raw bytes.
                AssignPageTitle((PageInfoTitle*)dest, (PageInfoTitle*)source);
                *(int*)((long)dest + 4) = *(int*)((long)dest + offset + 4);
                *(int*)((long)dest + 8) = *(int*)((long)source + 8);
                dest = (CmxuCreateNewWizard.PageInfo*)((long)dest + 12);
                source = (CmxuCreateNewWizard.PageInfo*)((long)source + 12);
            } while ((long)source != (long)_Last);
        }
        return dest;
    }
    /// <summary>
    /// Picks storage for nLength characters. Lengths up to nFixedBufferLength use the fixed buffer,
    /// freeing any heap buffer. Longer lengths grow an existing heap buffer with _recalloc, or
    /// zero-allocate a new one when the fixed buffer was in use.
    /// </summary>
    internal unsafe static void AllocateStringBuffer(char** ppBuff, int nLength, char* pszFixedBuffer, int nFixedBufferLength)
    {
        if (ppBuff == null)
            ThrowHResult(-2147024809);

        if (nLength < 0)
            ThrowHResult(-2147024809);

        if (pszFixedBuffer == null)
            ThrowHResult(-2147024809);

        char* current = *ppBuff;
        if (current != pszFixedBuffer)
        {
            // For example, with a 128-character fixed buffer and a heap buffer already in use,
            // length 200 resizes that heap buffer, while length 50 frees it and switches back to
            // the fixed one.
            if (nLength > nFixedBufferLength)
            {
                char* resized = (char*)_recalloc(current, (uint)nLength, 2U);
                if (resized == null)
                    ThrowHResult(HResultOutOfMemory);

                *ppBuff = resized;
            }
            else
            {
                free(current);
                *ppBuff = pszFixedBuffer;
            }
        }
        else
        {
            if (nLength > nFixedBufferLength)
                *ppBuff = (char*)calloc((uint)nLength, 2U);
            else
                *ppBuff = pszFixedBuffer;
        }

        // Catches a failed calloc from the fixed-to-heap path.
        if (*ppBuff == null)
            ThrowHResult(HResultOutOfMemory);
    }
    internal unsafe static int StringProviderGetString(CmxuStringProvider* d, uint A_0, char** A_1, uint* A_2)
    {
        return 0;
    }
    internal unsafe static int StringProvider2GetString(CmxuStringProvider2* d, uint A_0, char** A_1, uint* A_2)
    {
        return 0;
    }
    internal unsafe static AFX_MSGMAP* GetSizeBoxMessageMap(CmxuSizeBox* d)
    {
        return SizeBoxMessageMap();
    }
    internal unsafe static int SizeBoxOnSetCursor(CmxuSizeBox* d, CWnd* pWnd, uint nHitTest, uint message)
    {
        SetCursor(LoadCursorW(0, 32642));
        return 1;
    }
    /// <summary>
    /// Returns 0 when d is null or its field at offset 4 is zero. The draw handle at offset 32 is
    /// opened lazily on the first draw and reused afterwards. A null dc draws with a null HDC.
    /// </summary>
    internal unsafe static int DibDraw(CDib* d, CDC* dc)
    {
        if (d != null && *(int*)((long)d + 4) != 0)
        {
            if (*(int*)((long)d + 32) == 0)
                *(int*)((long)d + 32) = (int)DrawDibOpen();
            HDC__* hdc;
            if (dc == null)
                hdc = null;
            else
                hdc = (HDC__*)*(int*)((long)dc + 4);
            DrawDibDraw(*(int*)((long)d + 32), hdc, 0, 0, -1, -1, *(int*)((long)d + 36), *(int*)((long)d + 28), 0, 0, -1, -1, 4096U);
            return 1;
        }
        return 0;
    }
    /// <summary>
    /// Compares up to _Count 16-bit units as unsigned values. It returns -1 or 1 at the first
    /// difference and 0 when all are equal or the count is zero.
    /// </summary>
    internal unsafe static int CompareChars(char* _First1, char* _First2, uint _Count)
    {
        if (_Count != 0)
        {
            uint remaining = _Count;
            char* right = _First2;
            char* left = _First1;
            while (0U < remaining)
            {
                if (*(ushort*)left != *(ushort*)right)
                {
                    int result = -1;
                    if (*(ushort*)left >= *(ushort*)right)
                        result = -result;
                    return result;
                }
                left = (char*)((long)left + 2);
                right = (char*)((long)right + 2);
                remaining = remaining - 1;
            }
        }
        return 0;
    }
    internal unsafe static std.wstring* AssignFromCString(std.wstring* d, char* _Ptr)
    {
        uint length;
        if (*(ushort*)_Ptr == 0)
        {
            length = 0;
        }
        else
        {
            char* end = _Ptr;
            do
            {
                end = (char*)((long)end + 2);
            } while (*(short*)end != 0);
            length = (uint)(int)((long)end - (long)_Ptr >> 1);
        }
        return StringAssign(d, _Ptr, length);
    }
    /// <summary>
    /// Small strings (capacity below 8) have their inline characters copied, including the
    /// terminator, hence length+1. Large strings hand over their heap pointer, and the source's
    /// pointer is nulled so that StringTidy does not free it.
    /// </summary>
    internal unsafe static void MoveString(std.wstring* d, std.wstring* _Right)
    {
        if ((uint)(*(int*)((long)_Right + 20)) < 8)
        {
            uint count = (uint)(*(int*)((long)_Right + 16) + 1);
            if (count != 0)
                memmove((void*)d, (void*)_Right, count << 1);
        }
        else
        {
            if (d != null)
                *(int*)d = *(int*)_Right;
            *(int*)_Right = 0;
        }
        *(int*)((long)d + 16) = *(int*)((long)_Right + 16);
        *(int*)((long)d + 20) = *(int*)((long)_Right + 20);
        StringTidy(_Right, false, 0U);
    }
    /// <summary>
    /// Multiplies in 64 bits and returns null when the product exceeds uint.MaxValue, instead of
    /// allocating a wrapped size. For example, 65536 by 65536 gives 2^32, which yields null.
    /// </summary>
    internal unsafe static void* AllocTaskMem(uint nCount, uint nSize)
    {
        uint size;
        ulong total = (ulong)nCount * (ulong)nSize;
        if (total <= 4294967295ul)
            size = (uint)total;
        else
            return null;
        return CoTaskMemAlloc(size);
    }
    internal unsafe static void* ReallocTaskMem(void* pvMemory, uint nCount, uint nSize)
    {
        uint size;
        ulong total = (ulong)nCount * (ulong)nSize;
        if (total <= 4294967295ul)
            size = (uint)total;
        else
            return null;
        return CoTaskMemRealloc(pvMemory, size);
    }
    /// <summary>
    /// Copies the source plus its terminator, (length+1)*2 bytes, into a destination of maxSize
    /// characters. Returns true only when memcpy_s reports 0.
    /// </summary>
    internal unsafe static bool ocscpy_s(char* dest, uint maxSize, char* src)
    {
        int length;
        if (src == null)
        {
            length = 0;
        }
        else
        {
            char* end = src;
            if (*(short*)src != 0)
            {
                do
                {
                    end = (char*)((long)end + 2);
                } while (*(short*)end != 0);
            }
            length = (int)((long)end - (long)src >> 1);
        }
        return 0 == memcpy_s((void*)dest, maxSize << 1, (void*)src, (uint)(length * 2 + 2));
    }
    internal static void ThrowLastError()
    {
        uint hr;
        uint error = GetLastError();
        if ((int)error <= 0)
            hr = error;
        else
            hr = error & 65535U | 2147942400U;
        ThrowHResult((int)hr);
    }
    internal static int LastErrorToHResult()
    {
        uint hr;
        uint error = GetLastError();
        if ((int)error <= 0)
            hr = error;
        else
            hr = error & 65535U | 2147942400U;
        return (int)hr;
    }
    /// <summary>
    /// Positive codes keep their low 16 bits and gain the fixed high bits. For example, 5 becomes 5
    /// | 0x80070000 = 0x80070005.
    /// </summary>
    internal static int ErrorToHResult(uint nError)
    {
        uint hr;
        if ((int)nError <= 0)
            hr = nError;
        else
            hr = nError & 65535U | 2147942400U;
        return (int)hr;
    }
    internal unsafe static int GetModuleLockCount(ATL.CAtlModule* d)
    {
        return *(int*)((long)d + 8);
    }
    /// <summary>
    /// Copies lp into lpDest, writing each character with code 39 twice. It stops so that one slot
    /// always remains for the terminator. For example, size 4 and source "a'b" produce "a''"
    /// followed by the terminator.
    /// </summary>
    internal unsafe static void EscapeQuotes(char* lpDest, uint destSizeInChars, char* lp)
    {
        if (destSizeInChars != 0)
        {
            uint written = 0;
            // With a size of 1 the loop is skipped and only the terminator is written. With a size
            // of 0 nothing is written at all.
            if (0U < destSizeInChars - 1U)
            {
                do
                {
                    ushort current = *(ushort*)lp;
                    if (current == 0)
                        break;
                    *(ushort*)lpDest = current;
                    lpDest = (char*)((long)lpDest + 2);
                    if (*(ushort*)lp == 39)
                    {
                        written = written + 1;
                        // The duplicate counts toward the limit and is dropped when it would take
                        // the terminator's slot.
                        if (written < destSizeInChars - 1U)
                        {
                            *(short*)lpDest = 39;
                            lpDest = (char*)((long)lpDest + 2);
                        }
                    }
                    lp = (char*)((long)lp + 2);
                    written = written + 1;
                } while (written < destSizeInChars - 1U);
            }
            *(short*)lpDest = 0;
        }
    }
    internal unsafe static void TermAtlModule(ATL._ATL_MODULE70* d)
    {
    }
    internal unsafe static int UpdateRegistryFromResourceDefault(ATL.CComModule* d, char* lpszRes, int bRegister, ATL._ATL_REGMAP_ENTRY* pMapEntries)
    {
        // This overload always reports failure.
        return HResultFail;
    }
    internal unsafe static int UpdateRegistryFromResourceDefault(ATL.CComModule* d, uint nResID, int bRegister, ATL._ATL_REGMAP_ENTRY* pMapEntries)
    {
        return HResultFail;
    }
    /// <summary>
    /// Passes the module through as its base type to the shared registry updater. The
    /// numeric-resource overload below does the same.
    /// </summary>
    internal unsafe static int UpdateRegistryFromResource(ATL.CComModule* d, char* lpszRes, int bRegister, ATL._ATL_REGMAP_ENTRY* pMapEntries)
    {
        return UpdateRegistryFromResourceS((ATL.CAtlModule*)d, lpszRes, bRegister, pMapEntries);
    }
    internal unsafe static int UpdateRegistryFromResource(ATL.CComModule* d, uint nResID, int bRegister, ATL._ATL_REGMAP_ENTRY* pMapEntries)
    {
        return UpdateRegistryFromResourceS((ATL.CAtlModule*)d, nResID, bRegister, pMapEntries);
    }
    /// <summary>
    /// Closes and zeroes the key handle only if one is open. The second field is cleared in every
    /// case.
    /// </summary>
    internal unsafe static void CloseRegKey(ATL.CRegKey* d)
    {
        uint key = (uint)(*(int*)d);
        if (key != 0)
        {
            RegCloseKey(key);
            *(int*)d = 0;
        }
        *(int*)((long)d + 4) = 0;
    }
    /// <summary>
    /// Returns 13 without writing when the value is null. Otherwise the byte count is the character
    /// count plus the terminator, times 2.
    /// </summary>
    internal unsafe static int SetRegStringValue(ATL.CRegKey* d, char* pszValueName, char* pszValue, uint dwType)
    {
        if (pszValue == null)
            return 13;
        char* end = pszValue;
        if (*(short*)pszValue != 0)
        {
            do
            {
                end = (char*)((long)end + 2);
            } while (*(short*)end != 0);
        }
        return RegSetValueExW(*(int*)d, pszValueName, 0, dwType, (byte*)pszValue, (uint)(int)(((long)end - (long)pszValue >> 1) * 2 + 2));
    }
    /// <summary>
    /// Walks consecutive zero-terminated strings until it reaches an empty one, which has length 1.
    /// For example, "ab", "c" and then an empty string give 6+4+2 = 12 bytes, including the final
    /// terminator. The data is written with value type 7.
    /// </summary>
    internal unsafe static int SetRegMultiStringValue(ATL.CRegKey* d, char* pszValueName, char* pszValue)
    {
        if (pszValue == null)
            return 13;
        char* current = pszValue;
        uint totalBytes = 0;
        uint length;
        do
        {
            char* end = current;
            if (*(short*)current != 0)
            {
                do
                {
                    end = (char*)((long)end + 2);
                } while (*(short*)end != 0);
            }
            length = (uint)(int)(((long)end - (long)current >> 1) + 1);
            current = (char*)((int)(length * 2) + (long)current);
            totalBytes = length * 2 + totalBytes;
        } while (length != 1);
        return RegSetValueExW(*(int*)d, pszValueName, 0, 7, (byte*)pszValue, totalBytes);
    }
}
