/*
 * Drives the create-new wizard, the rename dialog, the size box and a plain window through
 * Module1's window layer. Wizard pages are fake objects whose vtable slots write to the shared
 * log, with the page number in int 1. Next adds the following page through the shared site, and
 * the provider adds the start page and then page 1. The test clicks buttons by sending command
 * messages and checks the order of page calls, the page layout, button states and cursors.
 */
using System.Collections.Generic;
using Xunit;
using static Native;

public unsafe class WizardTests
{
    static readonly List<string> log = new List<string>();
    static int wizardWnd;
    static CmxuCreateNewWizardSite* site;
    /// <summary>
    /// Records the call with the page number stored at self+4 and returns hr. Finish returns 1, and
    /// the wizard is still open after the later Help click.
    /// </summary>
    static int Log(int self, string call, int hr) { log.Add(call + " " + *(int*)(self + 4)); return hr; }
    static int Activate(int self) => Log(self, "activate", 0);
    static int Deactivate(int self) => Log(self, "deactivate", 0);
    static int Back(int self) => Log(self, "back", 0);
    /// <summary>
    /// After logging, Next adds the page numbered one higher and returns the result of SiteAddPage.
    /// </summary>
    static int Next(int self) { Log(self, "next", 0); return Module1.SiteAddPage(site, TestPage(*(int*)(self + 4) + 1)); }
    static int Finish(int self) => Log(self, "finish", 1);
    static int Cancel(int self) => Log(self, "cancel", 0);
    static int Help(int self) => Log(self, "help", 0);
    static int Cookie(int self, int cookie) { log.Add("cookie " + cookie); return 0; }
    /// <summary>The provider adds the DLL's start page, then a page of its own.</summary>
    static int Provide(int self, int site, int type, int cookie)
    {
        var start = Module1.ConstructStartPage(Block<CmxuCreateNewStartPage>(344));
        Module1.CreateStartPage(start, (HWND__*)wizardWnd);
        Module1.SiteAddPage((CmxuCreateNewWizardSite*)site, (ImxCreateNewPage*)Module1.ConstructPageWrapper(Block<CmxuCreateNewPageWrapper>(24), start));
        return Module1.SiteAddPage((CmxuCreateNewWizardSite*)site, TestPage(1));
    }
    /// <summary>
    /// Slots 0 to 2 are zero; Cookie is at slot 3, then Activate through Help fill slots 4 to 10.
    /// </summary>
    static readonly void** pageVtable = Module1.AfxMakeVtable(0, 0, 0, (nint)(delegate*<int, int, int>)&Cookie, (nint)(delegate*<int, int>)&Activate, (nint)(delegate*<int, int>)&Deactivate, (nint)(delegate*<int, int>)&Back, (nint)(delegate*<int, int>)&Next, (nint)(delegate*<int, int>)&Finish, (nint)(delegate*<int, int>)&Cancel, (nint)(delegate*<int, int>)&Help);
    /// <summary>A page that records its calls; its window is a CmxuWnd under the wizard.</summary>
    static ImxCreateNewPage* TestPage(int number)
    {
        // The page object holds its vtable and number. Its window is created as a child of the
        // wizard and titled "page N".
        int* page = Block<int>(8);
        *(void***)page = pageVtable;
        page[1] = number;
        var wnd = (CWnd*)Module1.ConstructWnd(Block<CmxuWnd>(128));
        Module1.AfxCreateWindow(wnd, 0x40000000, (HWND__*)wizardWnd, 0);
        Module1.SetWindowTextW(wnd, W("page " + number));
        return (ImxCreateNewPage*)page;
    }
    /// <summary>
    /// Button members sit 128 bytes apart from offset 368 in the wizard, and each one's handle is
    /// at offset 32 within it.
    /// </summary>
    static Win Control(byte* wizard, int offset) => Module1.FindWindow(*(int*)(wizard + offset + 32));
    static int Click(int id) => Module1.SendMessageW(wizardWnd, 273, (uint)id, 0);
    /// <summary>
    /// Reads the page number of the page object pointed to at wizard+316.
    /// </summary>
    static int Current(byte* wizard) => *(int*)(*(int*)(wizard + 316) + 4);

    [Fact]
    public void WizardRunsItsPagesByClicks()
    {
        byte* wizard = (byte*)Module1.ConstructWizard(Block<CmxuCreateNewWizard>(1008));
        site = (CmxuCreateNewWizardSite*)(wizard + 324);
        Assert.Equal(1, Module1.CreateDialogFromTemplate((CDialog*)wizard, Module1.IDD_CREATENEW_WIZARD, null));
        wizardWnd = *(int*)(wizard + 32);
        // Checks five buttons for id, one style bit and a Y position of 270. The log order later
        // shows that 11010 triggers Next, 11015 Finish, 11017 Help and 11016 Back.
        int[] ids = { 11017, 11016, 2, 11010, 11015 };
        for (int i = 0; i < 5; i++)
            Assert.Equal(new[] { ids[i], 0x04000000, 270 }, new[] { Control(wizard, 368 + 128 * i).Id, Control(wizard, 368 + 128 * i).Style & 0x04000000, Control(wizard, 368 + 128 * i).Y });

        void*** provider = (void***)Block<int>(4);
        *provider = Module1.AfxMakeVtable(0, 0, 0, (nint)(delegate*<int, int, int, int, int>)&Provide);
        // The cookie is passed as the pointer value 55, and Cookie logs it each time a page is
        // activated.
        Module1.SiteSwitchProvider(site, (ImxCreateNewWizard2*)provider, null, (_mxCreateCookie*)55);
        byte* startInfo = *(byte**)(wizard + 288);
        byte* start = *(byte**)(*(int*)(startInfo + 4) + 20);
        Win startPage = Module1.FindWindow(*(int*)(startInfo + 8)), startList = Module1.FindWindow(*(int*)(start + 216 + 32));
        Win page1 = Module1.FindWindow(*(int*)(wizard + 320));
        // The start page, its list and page 1 are all sized 400 by 270. After the provider runs,
        // only page 1 is visible.
        Assert.Equal(new object[] { 11012, 400, 270, 400, 270, 400, 270, false, true }, new object[] { startList.Id, startPage.Width, startPage.Height, startList.Width, startList.Height, page1.Width, page1.Height, startPage.Visible, page1.Visible });

        Click(11010);
        Assert.Equal(new object[] { 2, "page 1" }, new object[] { Current(wizard), Module1.ToNETString(*(char**)(*(int*)(wizard + 288) + 12)) });
        // Offset 752 is index 3 (11010), 496 is index 1 (11016) and 880 is index 4 (11015). With
        // 16, only the first of these is disabled.
        Module1.SiteSetButtons(site, 16);
        Assert.Equal(new[] { false, true, true }, new[] { Control(wizard, 752).Enabled, Control(wizard, 496).Enabled, Control(wizard, 880).Enabled });
        Click(11015);
        Click(11017);
        Assert.True(Module1.IsWindow(wizardWnd));
        Click(11016);
        Click(11016);
        Assert.Equal(new[] { "cookie 55", "activate 1", "next 1", "deactivate 1", "cookie 55", "activate 2", "finish 2", "help 2", "back 2", "deactivate 2", "activate 1", "back 1", "deactivate 1" }, log.ToArray());
        Assert.True(startPage.Visible);
        // Backing out of page 1 shows the start page again, and the words at 288 and 292 become
        // equal.
        Assert.Equal(*(int*)(wizard + 288), *(int*)(wizard + 292));

        *(byte*)(wizard + 349) = 1;
        Module1.SetCursor(null);
        Assert.Equal(1, Module1.SendMessageW(wizardWnd, 32, (uint)wizardWnd, 1));
        Assert.Equal(0x10000 + 32512, (int)Module1.GetCursor());
        *(byte*)(wizard + 349) = 0;
        Module1.SetCursor(null);
        Assert.Equal(0, Module1.SendMessageW(wizardWnd, 32, (uint)wizardWnd, 1));
        Assert.Equal(0, (int)Module1.GetCursor());
        // Clicking id 2 destroys both the wizard and the start page window.
        Click(2);
        Assert.False(Module1.IsWindow(wizardWnd));
        Assert.False(Module1.IsWindow(startPage.Handle));
    }

    [Fact]
    public void WizardClosesOnWmClose()
    {
        byte* wizard = (byte*)Module1.ConstructWizard(Block<CmxuCreateNewWizard>(1008));
        Module1.CreateDialogFromTemplate((CDialog*)wizard, Module1.IDD_CREATENEW_WIZARD, null);
        int hWnd = *(int*)(wizard + 32);
        // Sending 16 destroys the wizard, and creating it again from template 1 then returns 0.
        Module1.SendMessageW(hWnd, 16, 0, 0);
        Assert.False(Module1.IsWindow(hWnd));
        Assert.Equal(0, Module1.CreateDialogFromTemplate((CDialog*)wizard, 1, null));
    }

    [Fact]
    public void RenameDialogSelectsAndSavesTheName()
    {
        byte* dialog = (byte*)Module1.ConstructRenameDialog(Block<CmxuRenameItemDlg>(304), W("old name"));
        Module1.CreateDialogFromTemplate((CDialog*)dialog, Module1.IDD_RENAME_ITEM, null);
        Win edit = Module1.FindWindow(*(int*)(dialog + 208));
        // The edit shows the old name with the selection running from 0 to -1, and is 220 wide.
        Assert.Equal(new object[] { 11141, "old name", 0, -1, 220 }, new object[] { edit.Id, edit.Text, edit.SelStart, edit.SelEnd, edit.Width });
        // New text is put into the edit control, and UpdateData with true copies it into the
        // string pointer at offset 168.
        Module1.SendMessageW(edit.Handle, 12, 0, (int)W("new name"));
        Module1.UpdateData((CDialog*)dialog, true);
        Assert.Equal("new name", Module1.ToNETString(*(char**)(dialog + 168)));
    }

    [Fact]
    public void SizeBoxAndWindowClassSetTheirCursors()
    {
        byte* box = (byte*)Module1.ConstructSizeBox(Block<CmxuSizeBox>(128));
        Module1.AfxCreateWindow((CWnd*)box, 0, null, 0);
        // The size box answers the cursor message itself, returning 1 and setting its own cursor.
        Assert.Equal(1, Module1.SendMessageW(*(int*)(box + 32), 32, 0, 1));
        Assert.Equal(0x10000 + 32642, (int)Module1.GetCursor());

        byte* wnd = (byte*)Module1.ConstructWnd(Block<CmxuWnd>(128));
        Assert.Equal(1, Module1.AfxCreateWindow((CWnd*)wnd, 0, null, 0));
        // The plain window's class records the cursor given for it in WindowClasses.
        Assert.Equal(0x10000 + 32512, Module1.WindowClasses[Module1.FindWindow(*(int*)(wnd + 32)).Class]);
        // With parent handle 0x7FFF, creation fails and returns 0.
        Assert.Equal(0, Module1.AfxCreateWindow((CWnd*)Module1.ConstructWnd(Block<CmxuWnd>(128)), 0, (HWND__*)0x7FFF, 0));
    }
}
