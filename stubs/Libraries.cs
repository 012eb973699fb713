// Stands in for the libraries this DLL imports besides Windows and MFC: the item-ID library (an
// item ID is 52 bytes of plain data), the debug-trace library (records every call), the host
// framework's CmxApp, and the pane layout of the help window (keyed by the layout's handle).
using System;
using System.Collections.Generic;

internal unsafe partial class Module1
{
    internal const int ItemIdSize = 52;
    internal static void NIIMCleanup(__MIDL___MIDL_itf_niim_0000_0000_0001* id)
    {
        for (int i = 0; i < ItemIdSize; i++)
            ((byte*)id)[i] = 0;
    }
    internal static int NIIMCompare(__MIDL___MIDL_itf_niim_0000_0000_0001* a, __MIDL___MIDL_itf_niim_0000_0000_0001* b)
    {
        for (int i = 0; i < ItemIdSize; i++)
            if (((byte*)a)[i] != ((byte*)b)[i])
                return ((byte*)a)[i] < ((byte*)b)[i] ? -1 : 1;
        return 0;
    }

    /// <summary>Every trace call: kind, level, expression, file, line, function, message.</summary>
    internal static readonly List<object[]> TraceLog = new List<object[]>();
    static void Trace(string kind, int level, char* expression, char* file, int line, char* function, char* msg)
    {
        lock (TraceLog)
            TraceLog.Add(new object[] { kind, level, expression == null ? null : ToNETString(expression), ToNETString(file), line, ToNETString(function), ToNETString(msg) });
    }
    internal static void mxwDisplayDebugFailW(int level, char* file, int line, char* function, char* msg)
    {
        Trace("Fail", level, null, file, line, function, msg);
    }
    internal static void mxwDisplayDebugAssertW(int level, char* expression, char* file, int line, char* function, char* msg)
    {
        Trace("Assert", level, expression, file, line, function, msg);
    }
    internal static void mxwDisplayDebugMsgW(int level, char* file, int line, char* function, char* msg)
    {
        Trace("Msg", level, null, file, line, function, msg);
    }

    /// <summary>CmxApp::HandleContext: the app takes the context as its current one (+4).</summary>
    internal static int HandleContext(CmxApp* app, uint contextID)
    {
        if (contextID == 0)
            return -2147024809; // E_INVALIDARG
        *(uint*)((byte*)app + 4) = contextID;
        return 0;
    }
    /// <summary>CmxApp's destructor: the app has no context.</summary>
    internal static void DestroyCmxApp(CmxApp* app)
    {
        *(uint*)((byte*)app + 4) = 0;
    }

    /// <summary>A layout of two panes, the child windows of the layout's window (its handle) in
    /// the order they were made: shares, expanded and tabbed state, selected pane.</summary>
    internal class Layout
    {
        internal readonly double[] Share = { 0.5, 0.5 };
        internal readonly bool[] Expanded = new bool[2];
        internal bool Tabbed;
        internal int Selected = -1;
    }
    internal static readonly Dictionary<int, Layout> Layouts = new Dictionary<int, Layout>();
    internal static bool TabbedLayouts = true;
    internal static Layout LayoutOf(int layout)
    {
        lock (Layouts)
            return Layouts.TryGetValue(layout, out Layout l) ? l : Layouts[layout] = new Layout();
    }
    static List<int> LayoutPanes(int layout)
    {
        List<int> panes = new List<int>();
        lock (Windows)
            foreach (Win win in Windows.Values)
                if (win.Parent == layout)
                    panes.Add(win.Handle);
        panes.Sort();
        return panes;
    }
    /// <summary>Redraws the layout: tabbed, the selected pane fills the window and the other is
    /// hidden; split, the panes share the window's height and both show.</summary>
    static void ApplyLayout(int layout)
    {
        Win wnd = FindWindow(layout);
        if (wnd == null)
            return;
        Layout l = LayoutOf(layout);
        List<int> panes = LayoutPanes(layout);
        int first = (int)(wnd.Height * l.Share[0]);
        for (int i = 0; i < panes.Count && i < 2; i++)
        {
            if (l.Tabbed)
                MoveWindow(panes[i], 0, 0, wnd.Width, wnd.Height);
            else
                MoveWindow(panes[i], 0, i == 0 ? 0 : first, wnd.Width, i == 0 ? first : wnd.Height - first);
            ShowWindow(panes[i], !l.Tabbed || i == l.Selected ? 5 : 0);
        }
    }
    /// <summary>Whether layouts may show panes as tabs.</summary>
    internal static bool TabsAllowed()
    {
        return TabbedLayouts;
    }
    /// <summary>Sizes a pane to a share of the total.</summary>
    internal static void SetPaneShare(int layout, HWND__* pane, double total, double share, bool redraw)
    {
        int index = LayoutPanes(layout).IndexOf((int)pane);
        if (index >= 0)
            LayoutOf(layout).Share[index] = share;
        if (redraw)
            ApplyLayout(layout);
    }
    /// <summary>The share of a pane.</summary>
    internal static double GetPaneShare(int layout, int index)
    {
        return LayoutOf(layout).Share[index];
    }
    /// <summary>Selects a pane.</summary>
    internal static void SelectPane(int layout, int index, int flags, bool redraw)
    {
        LayoutOf(layout).Selected = index;
        if (redraw)
            ApplyLayout(layout);
    }
    /// <summary>Sets a pane's expanded state and whether the layout shows tabs.</summary>
    internal static void SetPaneExpanded(int layout, int index, bool expanded, bool tabbed, bool redraw)
    {
        Layout l = LayoutOf(layout);
        l.Expanded[index] = expanded;
        l.Tabbed = tabbed;
        if (redraw)
            ApplyLayout(layout);
    }
    internal const uint HelpNotifyCode = 2000;
    /// <summary>The views' help notification: WM_NOTIFY with the help code to the view's window.</summary>
    internal static void SendHelpNotify(uint view)
    {
        int hWnd = *(int*)(view + 32);
        int* header = stackalloc int[3];
        header[0] = hWnd;
        header[2] = (int)HelpNotifyCode;
        SendMessageW(hWnd, 78u, 0u, (int)header);
    }
    internal static void SendSecondaryHelpNotify(uint view)
    {
        SendHelpNotify(view);
    }
}
