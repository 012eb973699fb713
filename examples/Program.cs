// The host's part: starts the DLL's UI thread, waits for the explorer frame, calls the frame's
// functions with the views it names, then posts WM_QUIT and waits for the thread to end.
using System;
using System.Runtime.InteropServices;
using System.Threading;

static unsafe class Program
{
    static _mxViewID View(string type, int index)
    {
        _mxViewID id;
        *(Guid*)&id = new Guid(type);
        *(int*)((byte*)&id + 16) = index;
        return id;
    }

    static int Main(string[] args)
    {
        string commandLine = args.Length > 0 ? string.Join(" ", args) : "-project example";
        var host = (ImxApp*)Marshal.AllocHGlobal(16);
        Module1.MaxCreateThread2((sbyte*)Marshal.StringToHGlobalAnsi(commandLine), host);
        for (int i = 0; i < 500 && Module1.efx() == null; i++)
            Thread.Sleep(10);
        HWND__* frame = Module1.efx();
        Console.WriteLine("frame window: " + (int)frame);
        if (frame == null)
            return 1;

        _mxViewID explorer = View("6f9619ff-8b86-d011-b42d-00c04fc964ff", 1), properties = View("6f9619ff-8b86-d011-b42d-00c04fc964ff", 2);
        var managed = Module1.egk(Module1.efy());
        managed.ShowView(Module1.ToNETmxViewID(explorer));
        Console.WriteLine("pin explorer: " + Module1.ekm(null, explorer, 1));
        Console.WriteLine("options of explorer: " + Module1.ekp(explorer, 0, 1, 1));
        Console.WriteLine("options of properties (not shown): 0x" + Module1.ekp(properties, 1, 1, 1).ToString("x8"));
        Console.WriteLine("tooltip: " + Module1.eko(1, 40, 60, (char*)Marshal.StringToHGlobalUni("Hint"), (char*)Marshal.StringToHGlobalUni("A tooltip"), 0, null));
        Console.WriteLine("hide explorer: " + Module1.ekl(null, explorer));
        Console.WriteLine("set CanClosePanes from this thread: 0x" + Module1.ekk(0).ToString("x8"));
        Console.WriteLine("menu shown (1 = no): " + Module1.ehi());

        int thread = 0;
        Module1.PostMessageW(frame, Module1.WM_GETUITHREAD, 0, (int)&thread);
        for (int i = 0; i < 500 && Volatile.Read(ref thread) == 0; i++)
            Thread.Sleep(10);
        Module1.PostMessageW(frame, Module1.WM_QUIT, 0, 0);
        Console.WriteLine("thread ended: " + (Module1.WaitForSingleObject(thread, 5000) == 0));
        Console.WriteLine("frame window after quit: " + (int)Module1.efx());
        return 0;
    }
}
