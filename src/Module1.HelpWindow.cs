using System;

internal partial class Module1
{
    // Item help window (368 bytes): CWnd, +132 and +148 its two panes, +140/+156 their expanded
    // bytes, +141/+157 their tabbed bytes, +160 the layout (the window's own handle), +164 the
    // item, +168 the split ratio, +180 the help info (six strings with their IDs), +360 the defer
    // count, +364 the view that owns it. A pane (CmxuItemHelpBase, 152 bytes) keeps its toggle
    // state at +144 and its help window at +148.
    internal unsafe static readonly void** HelpWndVtable = AfxMakeVtable((nint)(delegate*<CmxuItemHelpWnd*, AFX_MSGMAP*>)&GetMessageMap, 0, 0, 0);
    internal unsafe static readonly void** HelpPaneVtable = AfxMakeVtable((nint)(delegate*<CmxuItemHelpPane*, AFX_MSGMAP*>)&GetMessageMap, 0, 0, 0);
    internal unsafe static readonly void** HelpBaseVtable = AfxMakeVtable((nint)(delegate*<CmxuItemHelpBase*, AFX_MSGMAP*>)&GetMessageMap, 0, 0, 0);
    internal unsafe static readonly void** HelpFloatingFrameVtable = AfxMakeVtable((nint)(delegate*<CmxuItemHelpFloatingFrame*, AFX_MSGMAP*>)&GetMessageMap, 0, 0, (nint)(delegate*<CmxuItemHelpFloatingFrame*, void>)&PostNcDestroy);
    internal unsafe static readonly void** DispatchWndVtable = AfxMakeVtable((nint)(delegate*<CmxuDispatchWnd*, AFX_MSGMAP*>)&GetMessageMap, 0, 0, (nint)(delegate*<CmxuDispatchWnd*, void>)&PostNcDestroy);

    unsafe static AFX_MSGMAP* helpBaseMap, helpFrameMap, helpPaneMap, helpWndMap;
    internal unsafe static AFX_MSGMAP* HelpBaseMessageMap()
    {
        return helpBaseMap != null ? helpBaseMap : helpBaseMap = AfxMakeMessageMap(null,
            20, 0, Sig_bD, (nint)(delegate*<CmxuItemHelpBase*, CDC*, int>)&OnEraseBkgnd,
            78, (nint)HelpNotifyCode, Sig_vNMHDRpl, (nint)(delegate*<CmxuItemHelpBase*, tagNMHDR*, int*, void>)&OnHelpNotify,
            24, 0, Sig_vbh, (nint)(delegate*<CmxuItemHelpBase*, int, uint, void>)&OnShowWindow,
            7, 0, Sig_vW, (nint)(delegate*<CmxuItemHelpBase*, CWnd*, void>)&OnSetFocus);
    }
    internal unsafe static AFX_MSGMAP* HelpFrameMessageMap()
    {
        return helpFrameMap != null ? helpFrameMap : helpFrameMap = AfxMakeMessageMap(HelpBaseMessageMap(),
            28, 0, Sig_vbh, (nint)(delegate*<CmxuItemHelpFloatingFrame*, int, uint, void>)&OnActivateApp);
    }
    internal unsafe static AFX_MSGMAP* HelpPaneMessageMap()
    {
        return helpPaneMap != null ? helpPaneMap : helpPaneMap = AfxMakeMessageMap(HelpBaseMessageMap(),
            78, (nint)HelpNotifyCode, Sig_vNMHDRpl, (nint)(delegate*<CmxuItemHelpPane*, tagNMHDR*, int*, void>)&OnHelpNotify);
    }
    internal unsafe static AFX_MSGMAP* HelpWndMessageMap()
    {
        return helpWndMap != null ? helpWndMap : helpWndMap = AfxMakeMessageMap(null,
            5, 0, Sig_vwii, (nint)(delegate*<CmxuItemHelpWnd*, uint, int, int, void>)&HelpWndOnSize,
            20, 0, Sig_bD, (nint)(delegate*<CmxuItemHelpWnd*, CDC*, int>)&HelpWndOnEraseBkgnd,
            24, 0, Sig_vbh, (nint)(delegate*<CmxuItemHelpWnd*, int, uint, void>)&HelpWndOnShowWindow);
    }
    // The help info's text slots; each slot's context ID follows it at +24.
    static readonly int[] HelpSlots = { 0, 32, 64, 96, 124, 152 };
    internal unsafe static void TogglePane(int d, CmxuItemHelpPane* pane)
    {
        TogglePane((CmxuItemHelpWnd*)d, pane);
    }
    internal unsafe static CmxuItemHelpWnd* ConstructHelpWnd(CmxuItemHelpWnd* d, CmxuViewWithHelp* owner, int style, bool floating)
    {
        for (int i = 0; i < 92; i++)
            ((int*)d)[i] = 0;
        *(void***)d = HelpWndVtable;
        foreach (int offset in HelpSlots)
            *(int*)((long)d + 180 + offset + 20) = 7;
        *(int*)((long)d + 364) = (int)owner;
        return d;
    }
    /// <summary>Creates the help window under the parent, and its two panes.</summary>
    internal unsafe static void CreateHelpWnd(CmxuItemHelpWnd* d, CWnd* parent)
    {
        AfxCreateWindow((CWnd*)d, 0x50000000U, parent == null ? null : *(HWND__**)((long)parent + 32), 0);
        *(int*)((long)d + 160) = *(int*)((long)d + 32);
        for (int offset = 132; offset <= 148; offset += 16)
        {
            CmxuItemHelpPane* pane = (CmxuItemHelpPane*)calloc(1U, 152U);
            *(void***)pane = HelpPaneVtable;
            *(int*)((long)pane + 148) = (int)d;
            AfxCreateWindow((CWnd*)pane, 0x50000000U, *(HWND__**)((long)d + 32), 0);
            *(int*)((long)d + offset) = (int)pane;
        }
        HelpWndRecalcLayout(d);
    }
    /// <summary>Layout: an expanded pane fills the window; otherwise they split it by the layout's shares.</summary>
    internal unsafe static void HelpWndRecalcLayout(CmxuItemHelpWnd* d)
    {
        CWnd* first = *(CWnd**)((long)d + 132);
        CWnd* second = *(CWnd**)((long)d + 148);
        int* rect = stackalloc int[4];
        if (first == null || second == null || GetClientRect(*(int*)((long)d + 32), (tagRECT*)rect) == 0)
            return;
        if (*(byte*)((long)d + 140) != 0 || *(byte*)((long)d + 156) != 0)
        {
            MoveWindow(*(byte*)((long)d + 140) != 0 ? first : second, 0, 0, rect[2], rect[3], 1);
            return;
        }
        int height = (int)(rect[3] * GetPaneShare(*(int*)((long)d + 160), 0));
        MoveWindow(first, 0, 0, rect[2], height, 1);
        MoveWindow(second, 0, height, rect[2], rect[3] - height, 1);
    }
    /// <summary>The first pane shows the text FirstHelpText chooses, the second the one SecondHelpText chooses.</summary>
    internal unsafe static void UpdateFirstHelpPane(CmxuItemHelpWnd* d)
    {
        ShowHelpText(*(CWnd**)((long)d + 132), FirstHelpText((CmxuHelpInfo*)((long)d + 180)));
    }
    internal unsafe static void UpdateSecondHelpPane(CmxuItemHelpWnd* d)
    {
        ShowHelpText(*(CWnd**)((long)d + 148), SecondHelpText((CmxuHelpInfo*)((long)d + 180)));
    }
    unsafe static void ShowHelpText(CWnd* pane, std.wstring* text)
    {
        if (pane != null)
            SetWindowTextW(pane, 8U <= (uint)(*(int*)((long)text + 20)) ? (char*)*(int*)text : (char*)text);
    }
    /// <summary>Clears the help info: every text empty, every ID and flag zero.</summary>
    internal unsafe static void ClearHelpInfo(CmxuHelpInfo* d)
    {
        foreach (int offset in HelpSlots)
        {
            StringTidy((std.wstring*)((long)d + offset), true, 0U);
            *(int*)((long)d + offset + 24) = 0;
        }
        *(byte*)((long)d + 28) = 0;
        *(short*)((long)d + 60) = 0;
        *(byte*)((long)d + 92) = 0;
    }
    /// <summary>Sets a pane's toggle (expand button) state, kept at +144 of the pane, and redraws the
    /// pane when asked. Which pane shows is the layout's work.</summary>
    internal unsafe static void SetPaneToggle(uint pane, bool show, bool redraw)
    {
        if (pane == 0)
            return;
        *(byte*)(pane + 144) = (byte)(show ? 1 : 0);
        if (redraw)
            InvalidateRect(*(int*)(pane + 32), null, 1);
    }
    internal unsafe static void SetPaneToggle(int pane, bool show, bool redraw)
    {
        SetPaneToggle((uint)pane, show, redraw);
    }
    internal unsafe static bool IsSameItem(gz* d, int item)
    {
        return *(int*)d == item;
    }
    /// <summary>The help base's PostNcDestroy: the window is gone, so the object is deleted.</summary>
    internal unsafe static void PostNcDestroy(CmxuItemHelpBase* d)
    {
        DeleteBlock(d);
    }
}
