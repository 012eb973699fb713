// The host's part: runs the Create New wizard and the rename dialog by clicks, then starts the
// DLL's UI thread, waits for the explorer frame, calls the frame's functions with the views it
// names, then posts WM_QUIT and waits for the thread to end.
using System;
using System.Runtime.InteropServices;
using System.Threading;

static unsafe class Program
{
    /// <summary>
    /// Builds a view ID by writing the parsed GUID into the first 16 bytes of the struct and the
    /// index into the int at byte 16. ToNETmxViewID reads back the same two parts.
    /// </summary>
    static _mxViewID View(string type, int index)
    {
        _mxViewID id;
        *(Guid*)&id = new Guid(type);
        *(int*)((byte*)&id + 16) = index;
        return id;
    }

    const uint WM_SETTEXT = 12, WM_COMMAND = 273;
    /// <summary>
    /// Shared by RunWizard, Provide, CurrentPage and OwnPageNext. RunWizard must set it before the
    /// provider is switched in, because Provide reads the wizard's window through it.
    /// </summary>
    static CmxuCreateNewWizard* wizard;
    /// <summary>
    /// The host's own page: a single pointer-sized slot that holds its vtable. CurrentPage compares
    /// the wizard's current-page pointer at +316 against this address.
    /// </summary>
    static int* ownPage;
    /// <summary>
    /// Ok and SetCookie fill slots of the host page's vtable and return 0 for every call.
    /// </summary>
    static int Ok(int page) => 0;
    static int SetCookie(int page, int cookie) => 0;
    /// <summary>
    /// Sits at index 7 of the host page's vtable. It passes the wizard's site, which lives at +324
    /// of the wizard, together with 16 to SiteSetButtons.
    /// </summary>
    static int OwnPageNext(int page) => Module1.SiteSetButtons((CmxuCreateNewWizardSite*)((byte*)wizard + 324), 16);
    /// <summary>The provider adds the DLL's start page, then a page of its own (a CmxuWnd under the wizard).</summary>
    static int Provide(int provider, int site, int type, int cookie)
    {
        // The wizard's window handle is read at +32. Both the start page and the extra child
        // window are created under it.
        HWND__* wizardWnd = *(HWND__**)((byte*)wizard + 32);
        var start = Module1.ConstructStartPage((CmxuCreateNewStartPage*)Module1.@new((uint)sizeof(CmxuCreateNewStartPage)));
        Module1.CreateStartPage(start, wizardWnd);
        // The site receives the wrapper rather than the start page itself, so the start page is
        // added through its wrapper.
        var wrapper = Module1.ConstructPageWrapper((CmxuCreateNewPageWrapper*)Module1.@new((uint)sizeof(CmxuCreateNewPageWrapper)), start);
        Module1.SiteAddPage((CmxuCreateNewWizardSite*)site, (ImxCreateNewPage*)wrapper);
        var pageWnd = Module1.ConstructWnd((CmxuWnd*)Module1.@new((uint)sizeof(CmxuWnd)));
        Module1.AfxCreateWindow((CWnd*)pageWnd, 0x40000000, wizardWnd, 0);
        // Four bytes is just room for the vtable pointer. In the vtable, the first three slots are
        // zero, SetCookie is fourth, and OwnPageNext sits among the Ok entries.
        ownPage = (int*)Module1.@new(4);
        *(void***)ownPage = Module1.AfxMakeVtable(0, 0, 0, (nint)(delegate*<int, int, int>)&SetCookie, (nint)(delegate*<int, int>)&Ok, (nint)(delegate*<int, int>)&Ok,
            (nint)(delegate*<int, int>)&Ok, (nint)(delegate*<int, int>)&OwnPageNext, (nint)(delegate*<int, int>)&Ok, (nint)(delegate*<int, int>)&Ok, (nint)(delegate*<int, int>)&Ok);
        // Provide returns whatever adding the host's page returns.
        return Module1.SiteAddPage((CmxuCreateNewWizardSite*)site, (ImxCreateNewPage*)ownPage);
    }
    /// <summary>
    /// Checks first whether the wizard window still exists. Then it reports the host's page only
    /// when the pointer at +316 equals ownPage, and the start page in every other case.
    /// </summary>
    static string CurrentPage()
    {
        if (!Module1.IsWindow(*(int*)((byte*)wizard + 32)))
            return "none, the wizard has closed";
        return *(int**)((byte*)wizard + 316) == ownPage ? "the host's own page" : "the start page";
    }
    static void RunWizard()
    {
        wizard = Module1.ConstructWizard((CmxuCreateNewWizard*)Module1.@new((uint)sizeof(CmxuCreateNewWizard)));
        Module1.CreateDialogFromTemplate((CDialog*)wizard, Module1.IDD_CREATENEW_WIZARD, null);
        int wizardWnd = *(int*)((byte*)wizard + 32);
        // A one-slot object whose vtable holds Provide in its fourth entry. It is handed to the
        // site at +324 of the wizard.
        void*** provider = (void***)Module1.@new(4);
        *provider = Module1.AfxMakeVtable(0, 0, 0, (nint)(delegate*<int, int, int, int, int>)&Provide);
        Module1.SiteSwitchProvider((CmxuCreateNewWizardSite*)((byte*)wizard + 324), (ImxCreateNewWizard2*)provider, null, null);
        Console.WriteLine("wizard page: " + CurrentPage());
        // Each button is pressed by sending WM_COMMAND with the tuple's ID to the wizard window,
        // in the order Next, Back, Finish. After Finish, CurrentPage may report that the window is
        // gone.
        foreach (var (name, id) in new[] { ("Next", 11010), ("Back", 11016), ("Finish", 11015) })
        {
            Module1.SendMessageW(wizardWnd, WM_COMMAND, (uint)id, 0);
            Console.WriteLine("after " + name + ": " + CurrentPage());
        }

        var dialog = Module1.ConstructRenameDialog((CmxuRenameItemDlg*)Module1.@new((uint)sizeof(CmxuRenameItemDlg)), (char*)Marshal.StringToHGlobalUni("Signal 1"));
        Module1.CreateDialogFromTemplate((CDialog*)dialog, Module1.IDD_RENAME_ITEM, null);
        // The new name is typed by sending WM_SETTEXT to the control handle kept at +208 of the
        // dialog. UpdateData with true runs before the name string at +168 is read back, so the
        // printed name is what that call leaves there.
        Module1.SendMessageW(*(int*)((byte*)dialog + 208), WM_SETTEXT, 0, (int)Marshal.StringToHGlobalUni("Signal 2"));
        Module1.UpdateData((CDialog*)dialog, true);
        Console.WriteLine("renamed \"Signal 1\" to \"" + Module1.ToNETString(*(char**)((byte*)dialog + 168)) + "\"");
    }

    static int Main(string[] args)
    {
        RunWizard();
        // With no arguments the command line is "-project example"; otherwise the arguments are
        // joined with single spaces.
        string commandLine = args.Length > 0 ? string.Join(" ", args) : "-project example";
        // A 16-byte block from AllocHGlobal serves as the host app pointer, and its contents are
        // left as allocated.
        var host = (ImxApp*)Marshal.AllocHGlobal(16);
        Module1.MaxCreateThread2((sbyte*)Marshal.StringToHGlobalAnsi(commandLine), host);
        // Polls every 10 ms, at most 500 times (about five seconds), until the UI thread publishes
        // its frame. GetFrameWindow returns null until that happens.
        for (int i = 0; i < 500 && Module1.GetFrameWindow() == null; i++)
            Thread.Sleep(10);
        HWND__* frame = Module1.GetFrameWindow();
        Console.WriteLine("frame window: " + (int)frame);
        // Exit code 1 means the frame did not appear within the polling time.
        if (frame == null)
            return 1;

        // Both IDs share one GUID and differ only in the index: 1 for the explorer and 2 for
        // properties.
        _mxViewID explorer = View("6f9619ff-8b86-d011-b42d-00c04fc964ff", 1), properties = View("6f9619ff-8b86-d011-b42d-00c04fc964ff", 2);
        // The managed frame comes from the GCHandle stored at +700 of the frame. ShowView gets the
        // ID in its managed form.
        var managed = Module1.GetManagedFrame(Module1.GetFrame());
        managed.ShowView(Module1.ToNETmxViewID(explorer));
        Console.WriteLine("pin explorer: " + Module1.PinView(null, explorer, 1));
        Console.WriteLine("options of explorer: " + Module1.SetViewOptions(explorer, 0, 1, 1));
        Console.WriteLine("options of properties (not shown): 0x" + Module1.SetViewOptions(properties, 1, 1, 1).ToString("x8"));
        Console.WriteLine("tooltip: " + Module1.ShowToolTip(1, 40, 60, (char*)Marshal.StringToHGlobalUni("Hint"), (char*)Marshal.StringToHGlobalUni("A tooltip"), 0, null));
        Console.WriteLine("hide explorer: " + Module1.HideView(null, explorer));
        Console.WriteLine("set CanClosePanes from this thread: 0x" + Module1.SetCanClosePanes(0).ToString("x8"));
        Console.WriteLine("menu shown (1 = no): " + Module1.IsMenuClosed());

        // The address of this local goes out as lParam with WM_GETUITHREAD. The loop polls it with
        // Volatile.Read until it turns nonzero or about five seconds pass, and the value is then
        // waited on as a thread handle.
        int thread = 0;
        Module1.PostMessageW(frame, Module1.WM_GETUITHREAD, 0, (int)&thread);
        for (int i = 0; i < 500 && Volatile.Read(ref thread) == 0; i++)
            Thread.Sleep(10);
        // WM_QUIT makes GetMessageW return 0 in RunContext's loop, which then unpublishes and
        // destroys the frame.
        Module1.PostMessageW(frame, Module1.WM_QUIT, 0, 0);
        // WaitForSingleObject returns 0 when the thread handle is signaled within 5000 ms, so true
        // means the thread ended.
        Console.WriteLine("thread ended: " + (Module1.WaitForSingleObject(thread, 5000) == 0));
        // Once RunContext has finished, the published frame pointer is zero, so this prints 0.
        Console.WriteLine("frame window after quit: " + (int)Module1.GetFrameWindow());
        return 0;
    }
}
