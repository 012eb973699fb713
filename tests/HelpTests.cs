/*
 * Tests the help window that sits beside a view: the help info holding base, view and item texts
 * for two text types, the two panes that show them, the toggle that expands one pane, and the
 * message handlers of the help classes. NewHelpWindow creates a parent window, constructs a view
 * with help and returns the help window pointer stored 4 bytes into the view. Inside the help
 * window, 32 holds its handle, 180 its help info, 132 and 148 the first and second panes, and 160
 * the handle given to SetPaneShare.
 */
using System.Collections.Generic;
using Xunit;
using static Native;

public unsafe class HelpTests
{
    static CmxuHelpInfo* Info(byte* help) => (CmxuHelpInfo*)(help + 180);
    static string PaneText(byte* help, int offset) => Module1.FindWindow(*(int*)(*(int*)(help + offset) + 32)).Text;
    static Win Pane(byte* help, int offset) => Module1.FindWindow(*(int*)(*(int*)(help + offset) + 32));
    static byte* NewHelpWindow()
    {
        byte* parent = Block<byte>(128);
        Module1.AfxCreateWindow((CWnd*)parent, 0, null, 0);
        CmxuViewWithHelp* view = Module1.ConstructViewWithHelp(Block<CmxuViewWithHelp>(20), true);
        Module1.CreateViewHelpWnd(view, (CWnd*)parent);
        return *(byte**)((byte*)view + 4);
    }

    [Fact]
    public void HelpTextsChooseAndRefreshOnce()
    {
        byte* help = NewHelpWindow();
        var info = Info(help);
        var none = (__MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016)0;
        var type1 = (__MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016)1;
        // A set call returns true only when it changes something: the same text with the same id
        // returns false, while a new id with the same text returns true.
        Assert.True(Module1.SetBaseHelp(info, none, Str("base"), 5));
        Assert.False(Module1.SetBaseHelp(info, none, Str("base"), 5));
        Assert.True(Module1.SetBaseHelp(info, none, Str("base"), 6));
        // The first text prefers item over view over base for type 0 entries, and the second text
        // does the same for type 1 entries.
        Assert.Equal("base", Text(Module1.FirstHelpText(info)));
        Module1.SetViewHelp(info, none, Str("view"), 7);
        Assert.Equal("view", Text(Module1.FirstHelpText(info)));
        Module1.SetItemHelp(info, none, Str("item"), 8);
        Assert.Equal("item", Text(Module1.FirstHelpText(info)));
        // HasBothHelpTexts turns true only once a type 1 text exists beside the type 0 ones.
        Assert.False(Module1.HasBothHelpTexts((CmxuItemHelpWnd*)help));
        Module1.SetBaseHelp(info, type1, Str("more"), 1);
        Assert.Equal("more", Text(Module1.SecondHelpText(info)));
        Module1.SetViewHelp(info, type1, Str("more view"), 2);
        Assert.Equal("more view", Text(Module1.SecondHelpText(info)));
        // Setting item text equal to the second text already shown, with the same id, reports no
        // change.
        Assert.False(Module1.SetItemHelp(info, type1, Str("more view"), 2));
        Assert.True(Module1.HasBothHelpTexts((CmxuItemHelpWnd*)help));

        // The copy's six slots start at 32-byte steps and then 28-byte steps, each with 7 at
        // offset 20. AssignHelpInfo leaves the copy showing the same chosen texts, with item id 8
        // at offset 56.
        byte* copy = Block<byte>(180);
        foreach (int slot in new[] { 0, 32, 64, 96, 124, 152 })
            *(int*)(copy + slot + 20) = 7;
        Module1.AssignHelpInfo((CmxuHelpInfo*)copy, info);
        Assert.Equal(new[] { "item", "more view" }, new[] { Text(Module1.FirstHelpText((CmxuHelpInfo*)copy)), Text(Module1.SecondHelpText((CmxuHelpInfo*)copy)) });
        Assert.Equal(8, *(int*)(copy + 56));

        Module1.MoveWindow(*(int*)(help + 32), 0, 0, 200, 100);
        // Deferral nests: two true calls need two false calls. The panes stay empty after the
        // first false and fill only after the second, splitting the 100-pixel height into 50 and
        // 50.
        Module1.DeferHelpRefresh((CmxuItemHelpWnd*)help, true);
        Module1.DeferHelpRefresh((CmxuItemHelpWnd*)help, true);
        Module1.DeferHelpRefresh((CmxuItemHelpWnd*)help, false);
        Assert.Equal("", PaneText(help, 132));
        Module1.DeferHelpRefresh((CmxuItemHelpWnd*)help, false);
        Assert.Equal(new[] { "item", "more view" }, new[] { PaneText(help, 132), PaneText(help, 148) });
        Assert.Equal(new[] { 50, 50 }, new[] { Pane(help, 132).Height, Pane(help, 148).Y });

        // An item whose first int is 0 keeps the current texts. An item whose first int is 3
        // clears both texts and zeroes the id at info offset 56.
        int* item = stackalloc int[] { 0 };
        Module1.HelpWndSetItem((CmxuItemHelpWnd*)help, (gz*)item);
        Assert.Equal("item", Text(Module1.FirstHelpText(info)));
        item[0] = 3;
        Module1.HelpWndSetItem((CmxuItemHelpWnd*)help, (gz*)item);
        Assert.Equal(new[] { "", "" }, new[] { Text(Module1.FirstHelpText(info)), Text(Module1.SecondHelpText(info)) });
        Assert.Equal(0, *(int*)((byte*)info + 56));
    }

    static void Toggle(byte* help, int offset)
    {
        // A three-int notify header whose third field is the help notify code, sent as message 78
        // to the pane's handle.
        int* header = stackalloc int[] { 0, 0, (int)Module1.HelpNotifyCode };
        Module1.SendMessageW(Pane(help, offset).Handle, 78, 0, (int)header);
    }
    /// <summary>
    /// Formats a visible pane as Y+Height x Width, or returns hidden.
    /// </summary>
    static string Shown(byte* help, int offset) => Pane(help, offset).Visible ? Pane(help, offset).Y + "+" + Pane(help, offset).Height + "x" + Pane(help, offset).Width : "hidden";

    [Fact]
    public void PaneToggleExpandsAndRestoresTheSplit()
    {
        byte* help = NewHelpWindow();
        // Gives the first pane a 0.3 share of 100, which yields the 30 and 70 split checked after
        // each restore.
        Module1.SetPaneShare(*(int*)(help + 160), (HWND__*)Pane(help, 132).Handle, 100, 0.3, false);
        Module1.MoveWindow(*(int*)(help + 32), 0, 0, 200, 100);
        // Toggling does nothing, with flag 156 left at 0, both when no texts are set and while
        // byte 141 is 1.
        Toggle(help, 148);
        Assert.Equal(0, help[156]);
        Module1.SetBaseHelp(Info(help), 0, Str("a"), 1);
        Module1.SetBaseHelp(Info(help), (__MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016)1, Str("b"), 2);
        help[141] = 1;
        Toggle(help, 148);
        Assert.Equal(0, help[156]);
        help[141] = 0;
        // For each pane, the first toggle shows it alone at the full 200x100 and sets byte 144 in
        // that pane. The second toggle restores 30 and 70 and clears both bytes.
        foreach (int offset in new[] { 148, 132 })
        {
            Toggle(help, offset);
            Assert.Equal(new[] { offset == 132 ? "0+100x200" : "hidden", offset == 148 ? "0+100x200" : "hidden" }, new[] { Shown(help, 132), Shown(help, 148) });
            Assert.Equal(new[] { offset == 132 ? 1 : 0, offset == 148 ? 1 : 0 }, new[] { (int)(*(byte**)(help + 132))[144], (int)(*(byte**)(help + 148))[144] });
            Toggle(help, offset);
            Assert.Equal(new[] { "0+30x200", "30+70x200" }, new[] { Shown(help, 132), Shown(help, 148) });
            Assert.Equal(new[] { 0, 0 }, new[] { (int)(*(byte**)(help + 132))[144], (int)(*(byte**)(help + 148))[144] });
        }
    }

    /// <summary>
    /// Collects, in order, the window pointer each routed notification arrives at.
    /// </summary>
    static readonly List<int> notified = new List<int>();
    static void Notified(void* wnd, tagNMHDR* header, int* result) { notified.Add((int)wnd); }

    [Fact]
    public void HelpWindowsAnswerTheirMessages()
    {
        byte* help = NewHelpWindow();
        int hWnd = *(int*)(help + 32);
        // Message 20 returns 1 on the help window. After a resize to 300x80, the second pane spans
        // the full 300 width.
        Assert.Equal(1, Module1.SendMessageW(hWnd, 20, 0, 0));
        Module1.SendMessageW(hWnd, 24, 0, 0);
        Module1.MoveWindow(hWnd, 0, 0, 300, 80);
        Assert.Equal(300, Pane(help, 148).Width);

        // Both view windows share a vtable whose message map routes message 78 with the help
        // notify code to Notified.
        var viewMap = Module1.AfxMakeMessageMap(null, 78, (nint)Module1.HelpNotifyCode, Module1.Sig_vNMHDRpl, (nint)(delegate*<void*, tagNMHDR*, int*, void>)&Notified);
        void** viewVtable = Module1.AfxMakeVtable((nint)(delegate*<void*, AFX_MSGMAP*>)&ViewMap);
        mapOfViews = viewMap;
        byte* first = Block<byte>(128), second = Block<byte>(128), helpBase = Block<byte>(140);
        *(void***)first = *(void***)second = viewVtable;
        *(void***)helpBase = Module1.HelpBaseVtable;
        Module1.AfxCreateWindow((CWnd*)first, 0, null, 0);
        Module1.AfxCreateWindow((CWnd*)second, 0, null, 0);
        Module1.AfxCreateWindow((CWnd*)helpBase, 0, null, 0);
        int baseWnd = *(int*)(helpBase + 32);
        *(int*)(helpBase + 136) = (int)second;
        int* header = stackalloc int[] { 0, 0, (int)Module1.HelpNotifyCode };
        Module1.SendMessageW(baseWnd, 78, 0, (int)header);
        *(int*)(helpBase + 132) = (int)first;
        Module1.SendMessageW(baseWnd, 78, 0, (int)header);
        Assert.Equal(new[] { (int)second, (int)first }, notified.ToArray());
        Assert.Equal(0, Module1.SendMessageW(baseWnd, 20, 0, 0));
        *(int*)(helpBase + 128) = 1234;
        Module1.SendMessageW(baseWnd, 7, 0, 0);
        Assert.Equal(1234, Module1.focus);

        // A zeroed 140-byte block from the module heap given the floating frame vtable. Destroying
        // its window after message 28 frees exactly one heap block.
        byte* frame = (byte*)Module1.@new(140);
        for (int i = 0; i < 140; i++)
            frame[i] = 0;
        *(void***)frame = Module1.HelpFloatingFrameVtable;
        Module1.AfxCreateWindow((CWnd*)frame, 0, null, 0);
        Module1.SendMessageW(*(int*)(frame + 32), 28, 1, 0);
        int blocks = Module1.HeapBlocks;
        Module1.DestroyWindow(*(int*)(frame + 32));
        Assert.Equal(blocks - 1, Module1.HeapBlocks);
    }
    static AFX_MSGMAP* mapOfViews;
    static AFX_MSGMAP* ViewMap(void* view) => mapOfViews;
}
