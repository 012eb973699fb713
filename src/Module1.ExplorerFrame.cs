/*
 * Runs the explorer frame on its own UI thread and lets other threads find it. MaxCreateThread3
 * fills a 20-byte context and starts a thread on ContextThreadProc. RunContext allocates the
 * frame, creates its window, help window and managed frame, and wires the managed events through a
 * delegate proxy. It then publishes the frame pointer in explorerFrame and pumps messages until
 * WM_QUIT, after which it unpublishes and frees what it made. GetFrame and GetFrameWindow read the
 * published pointer from any thread, and the frame's message map routes window messages, including
 * the custom WM_* numbers, to the Frame* handlers.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using NationalInstruments.SignalExpress.UI;

internal partial class Module1
{
    // Explorer frame (720 bytes): CWnd, +308 the help-displayed byte, +312 the help window,
    // +336 the active item, +476 the project (the host app), +687 the update byte, +700 the
    // managed frame's handle, +704 its delegate map (proxy handle at +708), +712 the active view.
    // Context (20 bytes): +0 the command line, +4 the flags, +8 the host app, +12 the frame, +16
    // its thread's handle.
    internal const uint WM_GETACTIVEITEM = 1130, WM_UPDATEFRAME = 1134, WM_ISMENUSHOWN = 1141, WM_GETUITHREAD = 1142;
    internal unsafe static HICON__* CachedIcon;
    internal static int MouseActivatedWindow;
    internal static uint FrameRegisteredMessage = 0xC101;
    internal static int OtherBusyCount;
    internal static int BusyCount;
    internal static IntPtr BusyExemptWindow;
    /// <summary>
    /// Holds the frame pointer as an int. RunContext sets it after setup and zeroes it before
    /// teardown, and it is read and written through Volatile so other threads see the change.
    /// </summary>
    static int explorerFrame;

    /// <summary>
    /// Only the first slot is filled, with FrameGetMessageMap; the other three are zero. RunContext
    /// writes this vtable at +0 of the frame.
    /// </summary>
    internal unsafe static readonly void** FrameVtable = AfxMakeVtable((nint)(delegate*<CmxuExplorerFrame*, AFX_MSGMAP*>)&FrameGetMessageMap, 0, 0, 0);
    unsafe static AFX_MSGMAP* frameMap;
    internal unsafe static AFX_MSGMAP* FrameMessageMap()
    {
        // The map is built on first call and cached. FrameRegisteredMessage is read at that
        // moment, so changing it later does not change the map.
        return frameMap != null ? frameMap : frameMap = AfxMakeMessageMap(null,
            33, 0, Sig_bWww, (nint)(delegate*<CmxuExplorerFrame*, CWnd*, uint, uint, int>)&FrameOnMouseActivate,
            5, 0, Sig_vwii, (nint)(delegate*<CmxuExplorerFrame*, uint, int, int, void>)&FrameOnSize,
            20, 0, Sig_bD, (nint)(delegate*<CmxuExplorerFrame*, CDC*, int>)&FrameOnEraseBkgnd,
            70, 0, Sig_vPOS, (nint)(delegate*<CmxuExplorerFrame*, tagWINDOWPOS*, void>)&FrameOnWindowPosChanging,
            135, 0, Sig_wv, (nint)(delegate*<CmxuExplorerFrame*, uint>)&FrameOnGetDlgCode,
            32, 0, Sig_bWww, (nint)(delegate*<CmxuExplorerFrame*, CWnd*, uint, uint, int>)&FrameOnSetCursor,
            17, 0, Sig_bv, (nint)(delegate*<CmxuExplorerFrame*, int>)&FrameOnQueryEndSession,
            867, 0, Sig_vv, (nint)(delegate*<CmxuExplorerFrame*, void>)&FrameOnIdleUpdateCmdUI,
            (nint)WM_GETACTIVEITEM, 0, Sig_lwl, (nint)(delegate*<CmxuExplorerFrame*, uint, int, int>)&FrameOnGetActiveItem,
            (nint)WM_UPDATEFRAME, 0, Sig_lwl, (nint)(delegate*<CmxuExplorerFrame*, uint, int, int>)&FrameOnUpdateFrame,
            (nint)WM_ISMENUSHOWN, 0, Sig_lwl, (nint)(delegate*<CmxuExplorerFrame*, uint, int, int>)&FrameOnIsMenuShown,
            (nint)WM_GETUITHREAD, 0, Sig_lwl, (nint)(delegate*<CmxuExplorerFrame*, uint, int, int>)&FrameOnGetUIThread,
            (nint)FrameRegisteredMessage, 0, Sig_lwl, (nint)(delegate*<CmxuExplorerFrame*, uint, int, int>)&FrameOnRegisteredMessage);
    }
    /// <summary>
    /// Returns null both before the frame is published and after RunContext clears it. Otherwise it
    /// returns the window handle at +32 of the frame.
    /// </summary>
    internal unsafe static HWND__* GetFrameWindow()
    {
        CmxuExplorerFrame* d = GetFrame();
        return d == null ? null : *(HWND__**)((long)d + 32);
    }
    internal unsafe static CmxuExplorerFrame* GetFrame()
    {
        return (CmxuExplorerFrame*)Volatile.Read(ref explorerFrame);
    }
    internal unsafe static mswExplorerFrame GetManagedFrame(CmxuExplorerFrame* d)
    {
        // The slot holds the GCHandle made in RunContext as an int. A zero slot gives null.
        int slot = *(int*)((long)d + 700);
        return slot == 0 ? null : (mswExplorerFrame)GCHandle.FromIntPtr(new IntPtr(slot)).Target;
    }
    /// <summary>The frame may close while nothing keeps it busy.</summary>
    internal unsafe static bool CanCloseFrame(CmxuExplorerFrame* d)
    {
        return !IsBusy();
    }
    /// <summary>Whether the message is for the frame's window or one inside it (on this thread, if asked).</summary>
    internal unsafe static bool IsFrameMessage(CmxuExplorerFrame* d, tagMSG* msg, bool onlyThisThread)
    {
        // The message's window is the first field of the MSG. The thread test checks that window's
        // owning thread, and a match is the frame's own window or any window IsChild reports under
        // it.
        int hWnd = *(int*)msg;
        if (onlyThisThread && GetWindowThreadProcessId(hWnd, 0) != GetCurrentThreadId())
            return false;
        return hWnd == *(int*)((long)d + 32) || IsChild(*(int*)((long)d + 32), hWnd) != 0;
    }
    internal unsafe static void SetActiveView(CmxuExplorerFrame* d, ViewInfo view)
    {
        SetViewInfoTarget((ViewInfoGcRoot*)((long)d + 712), view);
    }
    internal unsafe static void ClearActiveView(CmxuExplorerFrame* d, ViewInfo view)
    {
        // Clears the active view only while that same view is still the active one, so an older
        // view closing leaves a newer active view in place.
        if (GetViewInfoTarget((ViewInfoGcRoot*)((long)d + 712)) == view)
            SetViewInfoTarget((ViewInfoGcRoot*)((long)d + 712), null);
    }
    internal unsafe static void RefreshViews(CmxuExplorerFrame* d)
    {
        GetManagedFrame(d).Refresh("views");
    }
    internal unsafe static void RefreshTools(CmxuExplorerFrame* d)
    {
        GetManagedFrame(d).Refresh("tools");
    }
    internal unsafe static void RefreshMenus(CmxuExplorerFrame* d)
    {
        GetManagedFrame(d).Refresh("menus");
    }
    /// <summary>Hands out the active item: false when there is none.</summary>
    internal unsafe static bool CopyActiveItem(int activeItem, int result)
    {
        *(int*)result = activeItem;
        // The item is written to result even when it is 0.
        return activeItem != 0;
    }
    internal unsafe static void RunTool(int context, ToolInfo tool)
    {
        // A tool without a Run delegate does nothing.
        tool.Run?.Invoke((IntPtr)context);
    }
    internal unsafe static CmxuExplorerFrame.delegate_proxy_type GetGcRoot(ProxyGcRoot* d)
    {
        int slot = *(int*)d;
        return slot == 0 ? null : (CmxuExplorerFrame.delegate_proxy_type)GCHandle.FromIntPtr(new IntPtr(slot)).Target;
    }
    internal unsafe static void SetGcRoot(ProxyGcRoot* d, CmxuExplorerFrame.delegate_proxy_type proxy)
    {
        // The first set allocates a GCHandle and stores it as an int. Later sets retarget the same
        // handle, so a nonzero slot keeps its value.
        if (*(int*)d == 0)
            *(int*)d = GCHandle.ToIntPtr(GCHandle.Alloc(proxy)).ToInt32();
        else
        {
            GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)d));
            handle.Target = proxy;
        }
    }
    internal unsafe static mxTypes.mxViewID ToNETmxViewID(_mxViewID viewID)
    {
        // Reads the 16-byte GUID and the uint index at +16, the layout View in the example writes.
        return new mxTypes.mxViewID(ToNETGUID((_GUID*)&viewID), *(uint*)((byte*)&viewID + 16));
    }
    /// <summary>Creates the context and its thread, which runs ContextThreadProc.</summary>
    internal unsafe static void* MaxCreateThread3(sbyte* _commandLine, int flags, ImxApp* theApp)
    {
        // The context is 20 zeroed bytes used as five ints. The command line is duplicated with
        // _strdup so the thread keeps its own copy, and a null command line stays 0.
        int* context = (int*)calloc(1U, 20U);
        context[0] = _commandLine == null ? 0 : (int)_strdup(_commandLine);
        context[1] = flags;
        context[2] = (int)theApp;
        uint threadId;
        // The thread handle goes into the fifth int; the thread ID is not kept.
        context[4] = CreateThread(null, 0U, &ContextThreadProc, context, 0U, &threadId);
        return context;
    }
    /// <summary>The context's run: creates the frame, runs this thread's messages until WM_QUIT, destroys the frame.</summary>
    internal unsafe static void RunContext(CmxuContext* context)
    {
        CmxuExplorerFrame* d = (CmxuExplorerFrame*)calloc(1U, 720U);
        *(void***)d = FrameVtable;
        mswExplorerFrame frame = new mswExplorerFrame();
        *(int*)((long)d + 700) = GCHandle.ToIntPtr(GCHandle.Alloc(frame)).ToInt32();
        AllocViewInfoRoot((ViewInfoGcRoot*)((long)d + 712));
        // The frame window must exist before the help window, because CreateHelpWnd takes its
        // parent's handle from +32.
        AfxCreateWindow((CWnd*)d, 0x10CF0000U, null, 0);
        CmxuItemHelpWnd* help = ConstructHelpWnd((CmxuItemHelpWnd*)@new(368U), null, 0, false);
        CreateHelpWnd(help, (CWnd*)d);
        *(int*)((long)d + 312) = (int)help;
        *(int*)((long)d + 476) = *(int*)((long)context + 8);
        *(byte*)((long)d + 687) = 1;
        // The proxy comes from the delegate map at +704 and handles the managed frame's six
        // events. Its handle at +708 is freed at teardown.
        CmxuExplorerFrame.delegate_proxy_type proxy = GetDelegateProxy((msclr.delegate_map.@internal.delegate_proxy_factory*)((long)d + 704), d);
        frame.HandleCreated += proxy.FrameOnHandleCreated;
        frame.ToolRun += proxy.FrameOnToolRun;
        frame.UpdateRequested += proxy.FrameOnUpdateRequested;
        frame.ViewShown += proxy.FrameOnViewShown;
        frame.ViewClosed += proxy.FrameOnViewClosed;
        frame.HelpDisplayChanged += proxy.FrameOnHelpDisplayChanged;
        *(int*)((long)context + 12) = (int)d;
        // Publishing comes last, so a thread that sees a nonzero frame finds the window, help
        // window and event handlers already set up.
        Volatile.Write(ref explorerFrame, (int)d);

        // Seven ints hold the MSG. GetMessageW returns 0 when WM_QUIT arrives, which ends the
        // loop.
        int* msg = stackalloc int[7];
        while (GetMessageW((tagMSG*)msg, null, 0U, 0U) != 0)
            DispatchMessageW((tagMSG*)msg);

        // The frame is unpublished before teardown, so GetFrame returns null while the window and
        // memory are being freed.
        Volatile.Write(ref explorerFrame, 0);
        DestroyWindow(*(int*)((long)d + 32));
        // CreateHelpWnd allocated the two panes at +132 and +148 with calloc, so they are released
        // with free before the help window itself is deleted.
        free(*(void**)((long)help + 132));
        free(*(void**)((long)help + 148));
        delete(help);
        FreeViewInfoRoot((ViewInfoGcRoot*)((long)d + 712));
        // Both GC handles, the managed frame's at +700 and the proxy's at +708, are freed before
        // the frame block.
        GCHandle.FromIntPtr(new IntPtr(*(int*)((long)d + 700))).Free();
        GCHandle.FromIntPtr(new IntPtr(*(int*)((long)d + 708))).Free();
        free(d);
    }
    /// <summary>At exit: the frame's cached icon is let go.</summary>
    internal unsafe static void ReleaseCachedIcon()
    {
        // Only the cached pointer is cleared; later readers of CachedIcon see null.
        CachedIcon = null;
    }
}
