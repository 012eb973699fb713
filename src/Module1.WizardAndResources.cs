using System;

internal partial class Module1
{
    // Dialog templates of this DLL: template id -> the dialog's width and height, then each
    // control's id, x, y, width and height.
    internal const ushort IDD_CREATENEW_WIZARD = 10105, IDD_CREATENEW_START = 10106, IDD_RENAME_ITEM = 11140;
    internal static readonly System.Collections.Generic.Dictionary<ushort, int[]> DialogTemplates = new System.Collections.Generic.Dictionary<ushort, int[]>
    {
        [IDD_CREATENEW_WIZARD] = new[] { 400, 300, 11017, 5, 270, 75, 25, 11016, 85, 270, 75, 25, 2, 325, 270, 75, 25, 11010, 165, 270, 75, 25, 11015, 245, 270, 75, 25 },
        [IDD_CREATENEW_START] = new[] { 400, 260, 11012, 0, 0, 400, 260 },
        [IDD_RENAME_ITEM] = new[] { 240, 60, 11141, 10, 20, 220, 22 },
    };
    // The DLL's other resources: resource type -> id -> data. Icon 11000 (RT_ICON) is a blank 16x16
    // placeholder: its width and height, every pixel transparent.
    internal static readonly System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, int[]>> Resources = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, int[]>>
    {
        [3] = new System.Collections.Generic.Dictionary<int, int[]> { [11000] = new[] { 16, 16 } },
    };

    // Vtables (GetMessageMap, DoDataExchange, OnInitDialog, PostNcDestroy, PreCreateWindow) and the COM vtables of
    // the wizard's site (IUnknown, then the Site* methods) and page wrapper (IUnknown, then PageWrapper*).
    internal unsafe static readonly void** WizardVtable = AfxMakeVtable((nint)(delegate*<CmxuCreateNewWizard*, AFX_MSGMAP*>)&GetWizardMessageMap, (nint)(delegate*<CmxuCreateNewWizard*, CDataExchange*, void>)&WizardDoDataExchange, (nint)(delegate*<CmxuCreateNewWizard*, int>)&WizardOnInitDialog, 0);
    internal unsafe static readonly void** StartPageVtable = AfxMakeVtable((nint)(delegate*<CmxuCreateNewStartPage*, AFX_MSGMAP*>)&GetStartPageMessageMap, (nint)(delegate*<CmxuCreateNewStartPage*, CDataExchange*, void>)&StartPageDoDataExchange, (nint)(delegate*<CDialog*, int>)&OnInitDialog, 0);
    internal unsafe static readonly void** RenameDialogVtable = AfxMakeVtable(0, (nint)(delegate*<CmxuRenameItemDlg*, CDataExchange*, void>)&RenameDialogDoDataExchange, (nint)(delegate*<CmxuRenameItemDlg*, int>)&RenameDialogOnInitDialog, 0);
    internal unsafe static readonly void** SizeBoxVtable = AfxMakeVtable((nint)(delegate*<CmxuSizeBox*, AFX_MSGMAP*>)&GetSizeBoxMessageMap, 0, 0, 0);
    internal unsafe static readonly void** WndVtable = AfxMakeVtable((nint)(delegate*<CmxuWnd*, AFX_MSGMAP*>)&WndGetMessageMap, 0, 0, 0, (nint)(delegate*<CmxuWnd*, tagCREATESTRUCTW*, int>)&WndPreCreateWindow);
    internal unsafe static readonly void** ViewCacheVtable = AfxMakeVtable((nint)(delegate*<CmxuViewCache*, AFX_MSGMAP*>)&ViewCacheGetMessageMap, 0, 0, 0);
    internal unsafe static readonly void** WizardSiteVtable = AfxMakeVtable(0, 0, 0, (nint)(delegate*<CmxuCreateNewWizardSite*, ImxCreateNewPage*, int>)&SiteAddPage, (nint)(delegate*<CmxuCreateNewWizardSite*, uint, int>)&SiteSetButtons, (nint)(delegate*<CmxuCreateNewWizardSite*, int>)&SiteClose, (nint)(delegate*<CmxuCreateNewWizardSite*, int>)&SiteGoNext, (nint)(delegate*<CmxuCreateNewWizardSite*, int>)&SiteGoBack, (nint)(delegate*<CmxuCreateNewWizardSite*, ImxCreateNewWizard2*, _GUID*, _mxCreateCookie*, void>)&SiteSwitchProvider);
    internal unsafe static readonly void** PageWrapperVtable = AfxMakeVtable(0, 0, 0, (nint)(delegate*<CmxuCreateNewPageWrapper*, _mxCreateCookie*, int>)&PageWrapperSetCookie, (nint)(delegate*<CmxuCreateNewPageWrapper*, int>)&PageWrapperOnActivate, (nint)(delegate*<CmxuCreateNewPageWrapper*, int>)&PageWrapperOnDeactivate, (nint)(delegate*<CmxuCreateNewPageWrapper*, int>)&PageWrapperOnBack, (nint)(delegate*<CmxuCreateNewPageWrapper*, int>)&PageWrapperOnNext, (nint)(delegate*<CmxuCreateNewPageWrapper*, int>)&PageWrapperOnFinish, (nint)(delegate*<CmxuCreateNewPageWrapper*, int>)&PageWrapperOnCancel, (nint)(delegate*<CmxuCreateNewPageWrapper*, int>)&PageWrapperOnHelp);

    // The DLL's load: its global initializers run once and the app is constructed (CWinApp's
    // constructor makes it the module's app); the app is destroyed at exit, as MFC's global app is.
    internal unsafe static readonly CniTiming* Timing = (CniTiming*)calloc(1u, (uint)sizeof(CniTiming));
    internal unsafe static readonly CNImswUIApp* TheApp = (CNImswUIApp*)calloc(1u, (uint)sizeof(CNImswUIApp));
    unsafe static Module1()
    {
        RegisterExitHandler();
        InitializeTiming(Timing);
        RegisterTimingCleanup();
        RegisterIconCleanup();
        ConstructWinApp((CWinApp*)TheApp);
        _atexit_m(&DestroyTheApp);
    }
    internal unsafe static void DestroyTheApp()
    {
        DestroyApp(TheApp);
    }

    // Constructors: the object's storage is zeroed, then its vtables and links are set.
    internal unsafe static CmxuCreateNewWizard* ConstructWizard(CmxuCreateNewWizard* d)
    {
        memset(d, 0, (uint)sizeof(CmxuCreateNewWizard));
        *(void***)d = WizardVtable;
        *(void***)((long)d + 324) = WizardSiteVtable;
        *(int*)((long)d + 336) = (int)d;
        return d;
    }
    internal unsafe static CmxuCreateNewStartPage* ConstructStartPage(CmxuCreateNewStartPage* d)
    {
        memset(d, 0, (uint)sizeof(CmxuCreateNewStartPage));
        *(void***)d = StartPageVtable;
        return d;
    }
    internal unsafe static CmxuCreateNewPageWrapper* ConstructPageWrapper(CmxuCreateNewPageWrapper* d, CmxuCreateNewStartPage* page)
    {
        memset(d, 0, (uint)sizeof(CmxuCreateNewPageWrapper));
        *(void***)d = PageWrapperVtable;
        *(int*)((long)d + 20) = (int)page;
        return d;
    }
    /// <summary>The rename dialog shows a copy of the name (a CString at +168).</summary>
    internal unsafe static CmxuRenameItemDlg* ConstructRenameDialog(CmxuRenameItemDlg* d, char* name)
    {
        memset(d, 0, (uint)sizeof(CmxuRenameItemDlg));
        *(void***)d = RenameDialogVtable;
        *(char**)((long)d + 168) = _wcsdup(name);
        return d;
    }
    internal unsafe static CmxuSizeBox* ConstructSizeBox(CmxuSizeBox* d)
    {
        memset(d, 0, (uint)sizeof(CmxuSizeBox));
        *(void***)d = SizeBoxVtable;
        return d;
    }
    internal unsafe static CmxuWnd* ConstructWnd(CmxuWnd* d)
    {
        memset(d, 0, (uint)sizeof(CmxuWnd));
        *(void***)d = WndVtable;
        return d;
    }

    // Message maps: (message, notify code, signature, handler).
    unsafe static AFX_MSGMAP* startPageMap, wizardMap, wndMap, viewCacheMap, sizeBoxMap;
    internal unsafe static AFX_MSGMAP* StartPageMessageMap()
    {
        return startPageMap != null ? startPageMap : startPageMap = AfxMakeMessageMap(null,
            5, 0, Sig_vwii, (nint)(delegate*<CmxuCreateNewStartPage*, uint, int, int, void>)&StartPageOnSize);
    }
    internal unsafe static AFX_MSGMAP* WizardMessageMap()
    {
        return wizardMap != null ? wizardMap : wizardMap = AfxMakeMessageMap(null,
            1, 0, Sig_is, (nint)(delegate*<CmxuCreateNewWizard*, tagCREATESTRUCTW*, int>)&WizardOnCreate,
            20, 0, Sig_bD, (nint)(delegate*<CmxuCreateNewWizard*, CDC*, int>)&WizardOnEraseBackground,
            5, 0, Sig_vwii, (nint)(delegate*<CmxuCreateNewWizard*, uint, int, int, void>)&WizardOnSize,
            32, 0, Sig_bWww, (nint)(delegate*<CmxuCreateNewWizard*, CWnd*, uint, uint, int>)&WizardOnSetCursor,
            16, 0, Sig_vv, (nint)(delegate*<CmxuCreateNewWizard*, void>)&WizardClose,
            273, 11010, Sig_vv, (nint)(delegate*<int, void>)&WizardGoNext,
            273, 11016, Sig_vv, (nint)(delegate*<int, void>)&WizardGoBack,
            273, 11015, Sig_vv, (nint)(delegate*<int, void>)&WizardOnFinish,
            273, 2, Sig_vv, (nint)(delegate*<int, void>)&WizardOnCancel,
            273, 11017, Sig_vv, (nint)(delegate*<int, void>)&WizardOnHelp);
    }
    internal unsafe static AFX_MSGMAP* WndMessageMap()
    {
        return wndMap != null ? wndMap : wndMap = AfxMakeMessageMap(null);
    }
    internal unsafe static AFX_MSGMAP* ViewCacheMessageMap()
    {
        return viewCacheMap != null ? viewCacheMap : viewCacheMap = AfxMakeMessageMap(null);
    }
    internal unsafe static AFX_MSGMAP* SizeBoxMessageMap()
    {
        return sizeBoxMap != null ? sizeBoxMap : sizeBoxMap = AfxMakeMessageMap(null,
            32, 0, Sig_bWww, (nint)(delegate*<CmxuSizeBox*, CWnd*, uint, uint, int>)&SizeBoxOnSetCursor);
    }

    // Create New wizard: +288 the PageInfo history (title, page, window), +300 the provider,
    // +304 the cookie, +312 the current PageInfo, +324 the site (its +12 is the wizard),
    // +340 the button flags, +349 the busy byte, +368.. the five controls.
    unsafe static int PageCall(int page, int slot)
    {
        return ((delegate*<int, int>)(*(void***)page)[slot])(page);
    }
    /// <summary>The newest dialog window (no control id) under the wizard: the page just made.</summary>
    unsafe static int NewestPageWindow(int wizardWnd)
    {
        int child = GetWindow(wizardWnd, 5U); // GW_CHILD: the top of the Z order, the newest
        while (child != 0 && GetDlgCtrlID(child) != 0)
            child = GetWindow(child, 2U); // GW_HWNDNEXT
        return child;
    }
    internal unsafe static int WizardAddPage(int d, ImxCreateNewPage* page)
    {
        CmxuCreateNewWizard.PageInfo* current = (CmxuCreateNewWizard.PageInfo*)(d + 312);
        if (*(int*)(d + 316) != 0)
        {
            PageCall(*(int*)(d + 316), 5);
            ShowWindow(*(int*)(d + 320), 0);
            // Push the current page onto the history, growing it when full.
            if (*(int*)(d + 292) == *(int*)(d + 296))
            {
                uint count = (uint)(*(int*)(d + 292) - *(int*)(d + 288)) / 12U;
                uint capacity = count == 0U ? 4U : count * 2U;
                CmxuCreateNewWizard.PageInfo* buffer = (CmxuCreateNewWizard.PageInfo*)AllocateElements(capacity, 12U, true);
                for (uint i = 0; i < capacity * 3U; i++)
                    ((int*)buffer)[i] = 0;
                CmxuCreateNewWizard.PageInfo* old = *(CmxuCreateNewWizard.PageInfo**)(d + 288);
                MovePageInfos(old, (CmxuCreateNewWizard.PageInfo*)*(int*)(d + 292), buffer);
                for (uint i = 0; i < count; i++)
                    free(*(void**)((long)old + i * 12U));
                if (old != null)
                    DeallocateElements(old, count, 12U);
                *(int*)(d + 288) = (int)buffer;
                *(int*)(d + 292) = (int)buffer + (int)(count * 12U);
                *(int*)(d + 296) = (int)buffer + (int)(capacity * 12U);
            }
            MovePageInfos(current, current + 1, (CmxuCreateNewWizard.PageInfo*)*(int*)(d + 292));
            *(int*)(d + 292) += 12;
        }
        *(int*)(d + 316) = (int)page;
        ((delegate*<int, int, int>)(*(void***)page)[3])((int)page, *(int*)(d + 304));
        *(int*)(d + 320) = NewestPageWindow(*(int*)(d + 32));
        // The title is the page window's text.
        free(*(void**)current);
        int length = GetWindowTextLengthW(*(int*)(d + 320));
        *(char**)current = (char*)malloc((uint)(length * 2 + 2));
        GetWindowTextW(*(int*)(d + 320), *(char**)current, length + 1);
        int hr = PageCall((int)page, 4);
        ShowWindow(*(int*)(d + 320), 1);
        WizardRecalcLayout((CmxuCreateNewWizard*)d);
        UpdateWizardButtons((CmxuCreateNewWizard*)d);
        return hr;
    }
    internal unsafe static int WizardAddPage(CmxuCreateNewWizardSite* site, ImxCreateNewPage* page)
    {
        return WizardAddPage(*(int*)((long)site + 12), page);
    }
    internal unsafe static void WizardGoNext(int d)
    {
        if (*(int*)(d + 316) != 0)
            PageCall(*(int*)(d + 316), 7);
    }
    /// <summary>Back: when the current page agrees, the last page of the history becomes current again.</summary>
    internal unsafe static void WizardGoBack(int d)
    {
        if (*(int*)(d + 316) == 0 || *(int*)(d + 292) == *(int*)(d + 288) || PageCall(*(int*)(d + 316), 6) != 0)
            return;
        PageCall(*(int*)(d + 316), 5);
        ShowWindow(*(int*)(d + 320), 0);
        CmxuCreateNewWizard.PageInfo* last = (CmxuCreateNewWizard.PageInfo*)(*(int*)(d + 292) - 12);
        MovePageInfos(last, last + 1, (CmxuCreateNewWizard.PageInfo*)(d + 312));
        free(*(void**)last);
        *(int*)last = 0;
        *(int*)(d + 292) -= 12;
        ShowWindow(*(int*)(d + 320), 1);
        PageCall(*(int*)(d + 316), 4);
        WizardRecalcLayout((CmxuCreateNewWizard*)d);
        UpdateWizardButtons((CmxuCreateNewWizard*)d);
    }
    /// <summary>Drops the history and the current page (each deactivated first).</summary>
    unsafe static void ClearPages(int d)
    {
        if (*(int*)(d + 316) != 0)
        {
            PageCall(*(int*)(d + 316), 5);
            ShowWindow(*(int*)(d + 320), 0);
        }
        for (int info = *(int*)(d + 288); info != *(int*)(d + 292); info += 12)
        {
            free(*(void**)info);
            *(int*)info = 0;
        }
        free(*(void**)(d + 312));
        *(int*)(d + 312) = *(int*)(d + 316) = *(int*)(d + 320) = 0;
        *(int*)(d + 292) = *(int*)(d + 288);
    }
    /// <summary>Close: the pages are dropped and the dialog ends.</summary>
    internal unsafe static void WizardEnd(int d, bool endDialog)
    {
        ClearPages(d);
        if (endDialog)
            DestroyWindow(*(int*)(d + 32));
    }
    internal unsafe static void WizardEnd(CmxuCreateNewWizard* d, bool endDialog)
    {
        WizardEnd((int)d, endDialog);
    }
    /// <summary>Finish, Cancel and Help go to the current page (slots 8, 9, 10); when it answers
    /// S_OK to Finish or Cancel, the dialog ends.</summary>
    unsafe static void PageButton(int d, int slot, bool end)
    {
        if ((*(int*)(d + 316) == 0 || PageCall(*(int*)(d + 316), slot) == 0) && end)
            WizardEnd(d, true);
    }
    internal unsafe static void WizardOnFinish(int d)
    {
        PageButton(d, 8, true);
    }
    internal unsafe static void WizardOnCancel(int d)
    {
        PageButton(d, 9, true);
    }
    internal unsafe static void WizardOnHelp(int d)
    {
        PageButton(d, 10, false);
    }
    /// <summary>Hands over to another provider, which adds its pages through the site (slot 3).</summary>
    internal unsafe static void WizardSwitchProvider(int d, ImxCreateNewWizard2* provider, _GUID* type, _mxCreateCookie* cookie)
    {
        ClearPages(d);
        *(int*)(d + 300) = (int)provider;
        *(int*)(d + 304) = (int)cookie;
        ((delegate*<int, int, _GUID*, _mxCreateCookie*, int>)(*(void***)provider)[3])((int)provider, d + 324, type, cookie);
        UpdateWizardButtons((CmxuCreateNewWizard*)d);
    }
    /// <summary>The current page fills the client area above the buttons.</summary>
    internal unsafe static void WizardRecalcLayout(CmxuCreateNewWizard* d)
    {
        int* client = stackalloc int[4];
        int* button = stackalloc int[4];
        if (*(int*)((long)d + 320) == 0 || GetClientRect(*(int*)((long)d + 32), (tagRECT*)client) == 0)
            return;
        int top = client[3];
        for (int offset = 368; offset <= 880; offset += 128)
        {
            if (GetWindowRect(*(int*)((long)d + offset + 32), (tagRECT*)button) == 0 || button[3] <= button[1])
                continue;
            ScreenToClient(*(int*)((long)d + 32), (tagPOINT*)button);
            if (button[1] < top)
                top = button[1];
        }
        MoveWindow(*(int*)((long)d + 320), 0, 0, client[2], top);
    }
    /// <summary>The start page's OnActivate shows its window; finishing and cancelling need nothing more.</summary>
    internal unsafe static int StartPageOnActivate(int d)
    {
        ShowWindow(*(int*)(d + 32), 1);
        return 0;
    }
    internal unsafe static int StartPageOnFinish(int d)
    {
        return 0;
    }
    internal unsafe static int StartPageOnCancel(int d)
    {
        return 0;
    }
}
