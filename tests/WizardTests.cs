using System.Collections.Generic;
using Xunit;
using static Native;

public unsafe class WizardTests
{
    static readonly List<string> log = new List<string>();
    static int wizardWnd;
    static CmxuCreateNewWizardSite* site;
    static int Activate(int self) { log.Add("activate " + *(int*)(self + 4)); return 0; }
    static int Deactivate(int self) { log.Add("deactivate " + *(int*)(self + 4)); return 0; }
    static int Back(int self) { log.Add("back " + *(int*)(self + 4)); return 0; }
    static int Next(int self) { log.Add("next " + *(int*)(self + 4)); return Module1.SiteAddPage(site, TestPage(*(int*)(self + 4) + 1)); }
    static int Cookie(int self, int cookie) { log.Add("cookie " + cookie); return 0; }
    static int Provide(int self, int site, int type, int cookie) { return Module1.SiteAddPage((CmxuCreateNewWizardSite*)site, TestPage(10)); }
    static readonly void** pageVtable = Module1.AfxMakeVtable(0, 0, 0, (nint)(delegate*<int, int, int>)&Cookie, (nint)(delegate*<int, int>)&Activate, (nint)(delegate*<int, int>)&Deactivate, (nint)(delegate*<int, int>)&Back, (nint)(delegate*<int, int>)&Next);
    /// <summary>A page that records its calls; its window is the newest child of the wizard.</summary>
    static ImxCreateNewPage* TestPage(int number)
    {
        int* page = Block<int>(8);
        *(void***)page = pageVtable;
        page[1] = number;
        Module1.CreateWindowRow(0, wizardWnd, 0, 0, "page " + number);
        return (ImxCreateNewPage*)page;
    }
    static Win Control(byte* wizard, int offset) => Module1.FindWindow(*(int*)(wizard + offset + 32));

    [Fact]
    public void WizardRunsItsPages()
    {
        byte* wizard = Block<byte>(1008);
        *(void***)wizard = Module1.WizardVtable;
        *(void***)(wizard + 324) = Module1.WizardSiteVtable;
        *(byte**)(wizard + 336) = wizard;
        *(int*)(wizard + 304) = 55;
        site = (CmxuCreateNewWizardSite*)(wizard + 324);
        Assert.Equal(1, Module1.CreateDialogFromTemplate((CDialog*)wizard, Module1.IDD_CREATENEW_WIZARD, null));
        wizardWnd = *(int*)(wizard + 32);
        int[] ids = { 11017, 11016, 2, 11010, 11015 };
        for (int i = 0; i < 5; i++)
        {
            Assert.Equal(ids[i], Control(wizard, 368 + 128 * i).Id);
            Assert.Equal(0x04000000, Control(wizard, 368 + 128 * i).Style & 0x04000000);
        }
        byte* start = Block<byte>(344);
        *(void***)start = Module1.StartPageVtable;
        int startWnd = (int)Module1.CreateStartPage((CmxuCreateNewStartPage*)start, (HWND__*)wizardWnd);
        Assert.Equal(11012, Module1.FindWindow(*(int*)(start + 216 + 32)).Id);
        int* wrapper = Block<int>(24);
        *(void***)wrapper = Module1.PageWrapperVtable;
        wrapper[5] = (int)start;
        Assert.Equal(0, Module1.SiteAddPage(site, (ImxCreateNewPage*)wrapper));
        Assert.Equal(startWnd, *(int*)(wizard + 320));
        Assert.True(Module1.FindWindow(startWnd).Visible);

        for (int offset = 368; offset <= 880; offset += 128)
            Module1.MoveWindow(*(int*)(wizard + offset + 32), 10, 260, 80, 30);
        Module1.MoveWindow(wizardWnd, 0, 0, 400, 300);
        Win startPage = Module1.FindWindow(startWnd), startControl = Module1.FindWindow(*(int*)(start + 216 + 32));
        Assert.Equal(new[] { 400, 260, 400, 260 }, new[] { startPage.Width, startPage.Height, startControl.Width, startControl.Height });

        Module1.SiteSetButtons(site, 4);
        Assert.Equal(new[] { true, false, false }, new[] { Control(wizard, 752).Enabled, Control(wizard, 496).Enabled, Control(wizard, 880).Enabled });
        Module1.SiteAddPage(site, TestPage(1));
        Module1.SiteGoNext(site);
        Module1.SiteSetButtons(site, 16);
        Assert.Equal(new[] { false, true, true }, new[] { Control(wizard, 752).Enabled, Control(wizard, 496).Enabled, Control(wizard, 880).Enabled });
        Assert.Equal("page 1", Module1.ToNETString(*(char**)(*(int*)(wizard + 288) + 12)));
        Module1.SiteGoBack(site);
        Module1.SiteGoBack(site);
        Assert.Equal(new[] { "cookie 55", "activate 1", "next 1", "deactivate 1", "cookie 55", "activate 2", "back 2", "deactivate 2", "activate 1", "back 1", "deactivate 1" }, log.ToArray());
        Assert.Equal(startWnd, *(int*)(wizard + 320));
        Assert.Equal(*(int*)(wizard + 288), *(int*)(wizard + 292));

        void*** provider = (void***)Block<int>(4);
        *provider = Module1.AfxMakeVtable(0, 0, 0, (nint)(delegate*<int, int, int, int, int>)&Provide);
        Module1.SiteSwitchProvider(site, (ImxCreateNewWizard2*)provider, null, (_mxCreateCookie*)77);
        Assert.Equal("cookie 77", log[log.Count - 2]);
        Assert.Equal(*(int*)(wizard + 288), *(int*)(wizard + 292));

        *(byte*)(wizard + 349) = 1;
        Module1.SetCursor(null);
        Assert.Equal(1, Module1.SendMessageW(wizardWnd, 32, (uint)wizardWnd, 1));
        Assert.Equal(0x10000 + 32512, (int)Module1.GetCursor());
        *(byte*)(wizard + 349) = 0;
        Module1.SetCursor(null);
        Assert.Equal(0, Module1.SendMessageW(wizardWnd, 32, (uint)wizardWnd, 1));
        Assert.Equal(0, (int)Module1.GetCursor());
        Module1.SiteClose(site);
        Assert.False(Module1.IsWindow(wizardWnd));
        Assert.False(Module1.IsWindow(startWnd));
    }

    [Fact]
    public void WizardClosesOnWmClose()
    {
        byte* wizard = Block<byte>(1008);
        *(void***)wizard = Module1.WizardVtable;
        Module1.CreateDialogFromTemplate((CDialog*)wizard, Module1.IDD_CREATENEW_WIZARD, null);
        int hWnd = *(int*)(wizard + 32);
        Module1.SendMessageW(hWnd, 16, 0, 0);
        Assert.False(Module1.IsWindow(hWnd));
        Assert.Equal(0, Module1.CreateDialogFromTemplate((CDialog*)wizard, 1, null));
    }

    [Fact]
    public void RenameDialogSelectsAndSavesTheName()
    {
        byte* dialog = Block<byte>(320);
        *(void***)dialog = Module1.RenameDialogVtable;
        *(System.IntPtr*)(dialog + 168) = Module1.CopyToHeap("old name");
        Module1.CreateDialogFromTemplate((CDialog*)dialog, Module1.IDD_RENAME_ITEM, null);
        Win edit = Module1.FindWindow(*(int*)(dialog + 208));
        Assert.Equal(new object[] { 11141, "old name", 0, -1 }, new object[] { edit.Id, edit.Text, edit.SelStart, edit.SelEnd });
        Module1.SendMessageW(edit.Handle, 12, 0, (int)W("new name"));
        Module1.UpdateData((CDialog*)dialog, true);
        Assert.Equal("new name", Module1.ToNETString(*(char**)(dialog + 168)));
    }

    [Fact]
    public void SizeBoxAndWindowClassSetTheirCursors()
    {
        byte* box = Block<byte>(128);
        *(void***)box = Module1.SizeBoxVtable;
        Module1.AfxCreateWindow((CWnd*)box, 0, null, 0);
        Assert.Equal(1, Module1.SendMessageW(*(int*)(box + 32), 32, 0, 1));
        Assert.Equal(0x10000 + 32642, (int)Module1.GetCursor());

        byte* wnd = Block<byte>(128);
        int* cs = Block<int>(48);
        Assert.Equal(1, Module1.WndPreCreateWindow((CmxuWnd*)wnd, (tagCREATESTRUCTW*)cs));
        Assert.Equal(0x10000 + 32512, Module1.WindowClasses[Module1.ToNETString((char*)cs[10])]);
        cs[3] = 0x7FFF;
        cs[10] = 0;
        Assert.Equal(0, Module1.WndPreCreateWindow((CmxuWnd*)wnd, (tagCREATESTRUCTW*)cs));
        Assert.Equal(0, cs[10]);
    }
}
