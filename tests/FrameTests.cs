/*
 * Runs the frame DLL through its exported entry points inside xUnit facts and reads or writes the
 * frame object through raw byte offsets. Start launches the host entry with a project argument and
 * polls until the frame window exists. Stop asks the UI thread for its thread handle, posts
 * WM_QUIT and waits for that thread to end. Each fact here that calls Start ends with Stop on the
 * same frame pointer. Offset 32 holds the window handle in every window object used here, and
 * other offsets reach child objects such as the help window at 312.
 */
using System;
using System.Threading;
using NationalInstruments.SignalExpress.UI;
using Xunit;
using static Native;

public unsafe class FrameTests
{
    /// <summary>Starts the DLL as the host does and waits for the frame.</summary>
    static byte* Start()
    {
        // The frame is created on another thread, so the loop polls at most 500 times at 10 ms,
        // about five seconds; the assert fails if the window never appears.
        Module1.MaxCreateThread2(A("-project demo"), Block<ImxApp>(16));
        for (int i = 0; i < 500 && Module1.GetFrameWindow() == null; i++)
            Thread.Sleep(10);
        Assert.True(Module1.GetFrameWindow() != null);
        return (byte*)Module1.GetFrame();
    }
    /// <summary>Posts WM_QUIT and waits for the frame's thread to end.</summary>
    static void Stop(byte* frame)
    {
        int hWnd = *(int*)(frame + 32);
        int* thread = Block<int>(4);
        // The UI thread answers this message by writing its thread handle into the 4-byte block,
        // and the loop waits about five seconds for it to turn nonzero.
        Module1.PostMessageW(hWnd, Module1.WM_GETUITHREAD, 0, (int)thread);
        for (int i = 0; i < 500 && *thread == 0; i++)
            Thread.Sleep(10);
        Module1.PostMessageW(hWnd, Module1.WM_QUIT, 0, 0);
        // A zero result from the wait means the thread ended within five seconds. After that the
        // frame window must be gone both from the module's record and as a window.
        Assert.Equal(0u, Module1.WaitForSingleObject(*thread, 5000));
        Assert.True(Module1.GetFrameWindow() == null);
        Assert.False(Module1.IsWindow(hWnd));
    }
    /// <summary>
    /// Builds a 20-byte view id from a fixed GUID followed by an int index, so ids that differ only
    /// in index name different views.
    /// </summary>
    static _mxViewID* ViewId(int index)
    {
        _mxViewID* id = Block<_mxViewID>(20);
        *(Guid*)id = new Guid("8d5a0c6e-1111-4b1a-9c1e-0123456789ab");
        *(int*)((byte*)id + 16) = index;
        return id;
    }

    [Fact]
    public void FrameCallsReachTheFrame()
    {
        byte* frame = Start();
        var managed = Module1.GetManagedFrame((CmxuExplorerFrame*)frame);
        // The help window reached through frame offset 312 must be a child of the frame window.
        Assert.Equal(*(int*)(frame + 32), Module1.FindWindow(*(int*)(*(int*)(frame + 312) + 32)).Parent);
        _mxViewID* id = ViewId(1);
        ViewInfo view = managed.ShowView(Module1.ToNETmxViewID(*id));
        // Showing a view stores a GC root to it at frame offset 712, and hiding the view later
        // clears that root.
        Assert.Same(view, Module1.GetViewInfoTarget((ViewInfoGcRoot*)(frame + 712)));
        // With a null first argument, a flag of 0 leaves the view unpinned and a flag of 1 pins
        // it.
        Assert.Equal(0, Module1.PinView(null, *id, 0));
        Assert.False(view.Pinned);
        Module1.PinView(null, *id, 1);
        Assert.True(view.Pinned);
        // Index 2 names no shown view, so the call fails with 0x80004005. With the shown id, the
        // three flags land as CanClose false, CanFloat true and CanPin false.
        Assert.Equal(unchecked((int)0x80004005), Module1.SetViewOptions(*ViewId(2), 0, 0, 0));
        Assert.Equal(0, Module1.SetViewOptions(*id, 0, 1, 0));
        Assert.Equal(new[] { false, true, false }, new[] { view.CanClose, view.CanFloat, view.CanPin });
        Module1.HideView(null, *id);
        Assert.False(view.Visible);
        Assert.Null(Module1.GetViewInfoTarget((ViewInfoGcRoot*)(frame + 712)));
        // Image type 4 gives image fields 1 and 0, and image type 2 gives 4 and -1. The image list
        // still holds one entry after both calls, and all-zero arguments remove the tooltip.
        Module1.ShowToolTip(1, 10, 20, W("title"), W("text"), (__MIDL___MIDL_itf_MxProviderInterface_0000_0000_0031)4, (HICON__*)99);
        Assert.Equal(new object[] { 10, 20, "title", "text", 1, 0 }, managed.ToolTip);
        Module1.ShowToolTip(1, 10, 20, W("title"), W("text"), (__MIDL___MIDL_itf_MxProviderInterface_0000_0000_0031)2, (HICON__*)98);
        Assert.Equal(new object[] { 4, -1 }, new[] { managed.ToolTip[4], managed.ToolTip[5] });
        Assert.Single(managed.ImageList);
        Module1.ShowToolTip(0, 0, 0, null, null, 0, null);
        Assert.Null(managed.ToolTip);
        // Called from the test thread, this fails with 0x80004005 and leaves CanClosePanes true. A
        // later fact shows the same call returning 0 inside the frame thread's message handling.
        Assert.Equal(unchecked((int)0x80004005), Module1.SetCanClosePanes(0));
        Assert.True(managed.CanClosePanes);
        Assert.Equal(unchecked((int)0x80004001), Module1.ShowView(1, *id));
        *(int*)(frame + 336) = 1234;
        int item = 0;
        Module1.GetActiveItem((ImxItemUI**)&item);
        Assert.Equal(1234, item);
        // Returns 1 while no managed menu is shown, 0 while one is, and 0x80004005 once the frame
        // has stopped.
        Assert.Equal(1, Module1.IsMenuClosed());
        managed.MenuShown = true;
        Assert.Equal(0, Module1.IsMenuClosed());
        Module1.RequestFrameUpdate();
        Stop(frame);
        Assert.Equal(unchecked((int)0x80004005), Module1.IsMenuClosed());
    }

    [Fact]
    public void BusyCursorAndFrameHandlers()
    {
        byte* frame = Start();
        int hWnd = *(int*)(frame + 32);
        var managed = Module1.GetManagedFrame((CmxuExplorerFrame*)frame);
        // Busy calls are counted: two true calls and one false leave the frame busy, and it takes
        // a second false to clear it. While busy, the frame refuses to close.
        Module1.SetBusy(true);
        Module1.SetBusy(true);
        Module1.SetBusy(false);
        Assert.True(Module1.IsBusy());
        Assert.False(Module1.CanCloseFrame((CmxuExplorerFrame*)frame));
        Module1.SetCursor(null);
        // While busy, message 32 returns 1 and sets the cursor the module then reports; once no
        // longer busy, the same message returns 0.
        Assert.Equal(1, Module1.SendMessageW(hWnd, 32, (uint)hWnd, 1));
        Assert.Equal(0x10000 + 32514, (int)Module1.GetCursor());
        Module1.SetBusy(false);
        Assert.Equal(0, Module1.SendMessageW(hWnd, 32, (uint)hWnd, 1));
        Assert.Equal(1, Module1.SendMessageW(hWnd, 17, 0, 0));

        // While a managed menu is shown, the frame rejects a message for its own window. Message
        // 33 records the window as mouse-activated and closes the menu, after which the message is
        // accepted unless the last argument is true.
        managed.MenuShown = true;
        int* msg = stackalloc int[7];
        msg[0] = hWnd;
        Assert.False(Module1.FrameAcceptsMessage((CmxuExplorerFrame*)frame, (tagMSG*)msg, false));
        Assert.Equal(1, Module1.SendMessageW(hWnd, 33, 0, 0));
        Assert.Equal(hWnd, Module1.MouseActivatedWindow);
        Assert.False(managed.MenuShown);
        Assert.True(Module1.FrameAcceptsMessage((CmxuExplorerFrame*)frame, (tagMSG*)msg, false));
        Assert.False(Module1.FrameAcceptsMessage((CmxuExplorerFrame*)frame, (tagMSG*)msg, true));
        int* pos = stackalloc int[7];
        // Message 70 keeps only 4 of the 0x104 in the last slot.
        pos[6] = 0x104;
        Module1.SendMessageW(hWnd, 70, 0, (int)pos);
        Assert.Equal(4, pos[6]);
        Assert.Equal(4, Module1.SendMessageW(hWnd, 135, 0, 0));
        Assert.Equal(0, Module1.SendMessageW(hWnd, 20, 0, 0));
        Assert.Equal(1, Module1.SendMessageW(hWnd, (uint)Module1.FrameRegisteredMessage, 0, 0));
        Assert.Equal(1, Module1.SendRegisteredMessage((HWND__*)hWnd, 5));
        // ClearFrameFlags resets both byte flags, at offsets 355 and 557.
        frame[355] = frame[557] = 1;
        Module1.ClearFrameFlags((CmxuExplorerFrame*)frame);
        Assert.Equal(0, frame[355] + frame[557]);
        // The interface 128 bytes into the frame gives back the frame's own window handle.
        Assert.Equal(hWnd, (int)Module1.GetSiteWindow((CmxuExplorerFrame*)(frame + 128)));
        Stop(frame);
    }

    [Fact]
    public void ManagedEventsReachTheFrame()
    {
        byte* frame = Start();
        int hWnd = *(int*)(frame + 32);
        var managed = Module1.GetManagedFrame((CmxuExplorerFrame*)frame);
        // After the managed handle is recreated, the frame window's owner must still be the frame
        // object.
        managed.RecreateHandle();
        Assert.Equal((int)frame, Module1.FindWindow(hWnd).Owner);
        IntPtr context = IntPtr.Zero;
        // Running a tool passes the frame window handle as the tool's context.
        managed.RunTool(new ToolInfo { Run = c => context = c });
        Assert.Equal(hWnd, (int)context);
        byte* help = *(byte**)(frame + 312);
        // Help info sits 180 bytes into the help window. Base help set there appears in the pane
        // at help offset 132 once help display is turned on.
        Module1.SetBaseHelp((CmxuHelpInfo*)(help + 180), 0, Str("shown help"), 1);
        managed.SetHelpDisplayed(true);
        Assert.Equal("shown help", Module1.FindWindow(*(int*)(*(int*)(help + 132) + 32)).Text);
        managed.RequestUpdate();
        // RequestUpdate refreshes tools, menus and views, in that order, and leaves no pending
        // Update change. Message 867 then adds three more entries, for six in all.
        Assert.Equal(new[] { "tools batched", "menus batched", "views batched" }, managed.Refreshed.ToArray());
        Assert.Equal(0, managed.Changes[BeginChangeType.Update]);
        Module1.SendMessageW(hWnd, 867, 0, 0);
        Assert.Equal(6, managed.Refreshed.Count);
        Stop(frame);
    }

    /// <summary>
    /// Holds the result SetCanClosePanes returned inside the message handler.
    /// </summary>
    static int frameThreadResult;
    /// <summary>
    /// Handles message 0x9000 for the helper window, then posts WM_QUIT to that same window.
    /// </summary>
    static int OnTest(void* wnd, uint wParam, int lParam)
    {
        frameThreadResult = Module1.SetCanClosePanes(0);
        Module1.PostMessageW(*(int*)((byte*)wnd + 32), Module1.WM_QUIT, 0, 0);
        return 0;
    }
    static AFX_MSGMAP* testMap;
    static AFX_MSGMAP* TestMap(void* wnd) => testMap;

    [Fact]
    public void CanClosePanesChangesOnTheFrameThread()
    {
        // Builds a message map that routes 0x9000 to OnTest and a vtable whose map getter returns
        // it, so the helper window dispatches that message.
        testMap = Module1.AfxMakeMessageMap(null, 0x9000, 0, Module1.Sig_lwl, (nint)(delegate*<void*, uint, int, int>)&OnTest);
        byte* helper = Block<byte>(128);
        *(void***)helper = Module1.AfxMakeVtable((nint)(delegate*<void*, AFX_MSGMAP*>)&TestMap);
        Module1.AfxCreateWindow((CWnd*)helper, 0, null, 0);
        // The message is posted before ContextThreadProc runs on the test thread. The asserts show
        // OnTest ran during that call with SetCanClosePanes returning 0, and slot 3 of the context
        // ended nonzero.
        Module1.PostMessageW(*(int*)(helper + 32), 0x9000, 0, 0);
        int* context = Block<int>(20);
        Module1.ContextThreadProc(context);
        Assert.Equal(0, frameThreadResult);
        Assert.NotEqual(0, context[3]);
    }

    [Fact]
    public void IconAndBarsAreKept()
    {
        // Clearing the cached icon forces one load. The first EnsureIconLoaded adds a 16x16 entry
        // for resource 11000, and the second call adds nothing.
        Module1.CachedIcon = null;
        int icons = Module1.Icons.Count;
        Assert.Equal(1, Module1.EnsureIconLoaded());
        Module1.EnsureIconLoaded();
        Assert.Equal(icons + 1, Module1.Icons.Count);
        Assert.Equal(new[] { 11000, 1, 16, 16 }, Module1.Icons[icons]);
        var strip = new mswToolStrip();
        // Each bar keeps the strip behind a GC root at offset 16 and its parent handle at offset
        // 12. The tool bar, created with true, puts the strip in dialog mode.
        byte* tool = (byte*)Module1.CreateItemToolBar((HWND__*)7, null, true, strip);
        Assert.Same(strip, Module1.GetToolStrip((ToolStripGcRoot*)(tool + 16)));
        Assert.True(strip.DialogMode);
        byte* menu = (byte*)Module1.CreateItemMenuBar((HWND__*)8, null, false, strip);
        byte* popup = (byte*)Module1.CreateItemPopupMenuBar((HWND__*)9, null, false, strip);
        Assert.Equal(new[] { 8, 9 }, new[] { *(int*)(menu + 12), *(int*)(popup + 12) });
        Assert.Same(strip, Module1.GetToolStrip((ToolStripGcRoot*)(popup + 16)));
    }
}
