// Stands in for user32 (windows, messages, cursors, icons) and the kernel32 thread and error calls
// this DLL imports. A window is a row in a table; SendMessageW runs its procedure at once, and
// PostMessageW queues the message for the thread that created the window.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

/// <summary>One window: its handle, owning CWnd, control id, parent, thread, class and state.</summary>
internal class Win
{
    internal int Handle, Owner, Id, Parent, Thread, Style, X, Y, Width, Height, SelStart, SelEnd;
    internal string Text = "", Class;
    internal bool Enabled = true, Visible, Invalid;
}

internal unsafe partial class Module1
{
    internal const uint WM_QUIT = 18;
    internal static readonly Dictionary<int, Win> Windows = new Dictionary<int, Win>();
    static int nextHandle = 0x100;
    static readonly ConcurrentDictionary<int, BlockingCollection<int[]>> queues = new ConcurrentDictionary<int, BlockingCollection<int[]>>();
    [ThreadStatic] static uint lastError;
    static int currentCursor;

    internal static Win FindWindow(int handle)
    {
        lock (Windows)
            return Windows.TryGetValue(handle, out Win win) ? win : null;
    }
    internal static int CreateWindowRow(int owner, int parent, int id, int style, string text)
    {
        lock (Windows)
        {
            var win = new Win { Handle = nextHandle++, Owner = owner, Parent = parent, Id = id, Style = style, Text = text ?? "", Thread = GetCurrentThreadId(), Visible = (style & 0x10000000) != 0 };
            Windows[win.Handle] = win;
            return win.Handle;
        }
    }
    /// <summary>
    /// Children are destroyed, each with WM_DESTROY, before this window gets its own. Windows sends
    /// WM_DESTROY to a window before its children. Windows with no owning CWnd get no WM_NCDESTROY
    /// here.
    /// </summary>
    internal static int DestroyWindow(int handle)
    {
        Win win = FindWindow(handle);
        if (win == null)
            return 0;
        List<int> children = new List<int>();
        lock (Windows)
            foreach (Win child in Windows.Values)
                if (child.Parent == handle)
                    children.Add(child.Handle);
        foreach (int child in children)
            DestroyWindow(child);
        SendMessageW(handle, 2u, 0u, 0);
        lock (Windows)
            Windows.Remove(handle);
        // WM_NCDESTROY is the last message; MFC detaches the CWnd and calls PostNcDestroy.
        if (win.Owner != 0)
            AfxWndProc((CWnd*)win.Owner, handle, 130u, 0u, 0);
        return 1;
    }
    internal static bool IsWindow(int handle)
    {
        return FindWindow(handle) != null;
    }
    internal static int GetDlgItem(int parent, int id)
    {
        lock (Windows)
            foreach (Win win in Windows.Values)
                if (win.Parent == parent && win.Id == id)
                    return win.Handle;
        return 0;
    }
    /// <summary>
    /// Runs the procedure on the calling thread even for a window created on another thread;
    /// Windows switches to the creating thread.
    /// </summary>
    internal static int SendMessageW(int hWnd, uint msg, uint wParam, int lParam)
    {
        Win win = FindWindow(hWnd);
        if (win == null)
            return 0;
        if (win.Owner != 0)
            return AfxWndProc((CWnd*)win.Owner, hWnd, msg, wParam, lParam);
        return DefWindowProcW(hWnd, msg, wParam, lParam);
    }
    internal static int SendMessageW(HWND__* hWnd, uint msg, uint wParam, int lParam)
    {
        return SendMessageW((int)hWnd, msg, wParam, lParam);
    }
    internal static int SendMessageW(HWND__* hWnd, uint msg, uint wParam, void* lParam)
    {
        return SendMessageW((int)hWnd, msg, wParam, (int)lParam);
    }
    /// <summary>
    /// Handles only these four messages and answers 0 to the rest. An unknown handle throws on
    /// WM_SETTEXT or EM_SETSEL, where Windows fails.
    /// </summary>
    internal static int DefWindowProcW(int hWnd, uint msg, uint wParam, int lParam)
    {
        Win win = FindWindow(hWnd);
        switch (msg)
        {
            case 12: // WM_SETTEXT
                win.Text = ToNETString((char*)lParam);
                return 1;
            case 20: // WM_ERASEBKGND
            case 33: // WM_MOUSEACTIVATE: MA_ACTIVATE
                return 1;
            case 177: // EM_SETSEL
                win.SelStart = (int)wParam;
                win.SelEnd = lParam;
                return 0;
        }
        return 0;
    }
    internal static int PostMessageW(int hWnd, uint msg, uint wParam, int lParam)
    {
        Win win = FindWindow(hWnd);
        if (win == null)
        {
            lastError = 1400; // ERROR_INVALID_WINDOW_HANDLE
            return 0;
        }
        queues.GetOrAdd(win.Thread, t => new BlockingCollection<int[]>()).Add(new[] { hWnd, (int)msg, (int)wParam, lParam });
        return 1;
    }
    internal static int PostMessageW(HWND__* hWnd, uint msg, uint wParam, int lParam)
    {
        return PostMessageW((int)hWnd, msg, wParam, lParam);
    }
    /// <summary>Waits for the next message of this thread; 0 once it is WM_QUIT.</summary>
    internal static int GetMessageW(tagMSG* msg, HWND__* hWnd, uint first, uint last)
    {
        // hWnd, first and last are ignored, and only four fields are filled; Windows filters by
        // window and message range.
        int[] m = queues.GetOrAdd(GetCurrentThreadId(), t => new BlockingCollection<int[]>()).Take();
        for (int i = 0; i < 4; i++)
            ((int*)msg)[i] = m[i];
        return m[1] == WM_QUIT ? 0 : 1;
    }
    internal static int DispatchMessageW(tagMSG* msg)
    {
        int* m = (int*)msg;
        return SendMessageW(m[0], (uint)m[1], (uint)m[2], m[3]);
    }
    internal static uint GetWindowThreadProcessId(int hWnd, int processId)
    {
        Win win = FindWindow(hWnd);
        return win == null ? 0u : (uint)win.Thread;
    }
    internal static uint GetWindowThreadProcessId(HWND__* hWnd, int processId)
    {
        return GetWindowThreadProcessId((int)hWnd, processId);
    }
    /// <summary>
    /// Always returns 0 and sends no focus messages, whereas Windows returns the window that had
    /// the focus.
    /// </summary>
    internal static int SetFocus(uint hWnd)
    {
        focus = (int)hWnd;
        return 0;
    }
    internal static int focus;
    internal static int ScreenToClient(int hWnd, tagPOINT* point)
    {
        for (Win win = FindWindow(hWnd); win != null; win = FindWindow(win.Parent))
        {
            ((int*)point)[0] -= win.X;
            ((int*)point)[1] -= win.Y;
        }
        return 1;
    }
    internal static int MoveWindow(int hWnd, int x, int y, int cx, int cy)
    {
        Win win = FindWindow(hWnd);
        if (win == null)
            return 0;
        win.X = x; win.Y = y; win.Width = cx; win.Height = cy;
        // Only WM_SIZE is sent; Windows also sends WM_MOVE and the position-changing messages.
        SendMessageW(hWnd, 5u, 0u, cx & 0xFFFF | cy << 16);
        return 1;
    }
    /// <summary>GW_CHILD (5): the child at the top of the Z order, the newest; GW_HWNDNEXT (2): the
    /// sibling below, the next older.</summary>
    internal static int GetWindow(int hWnd, uint cmd)
    {
        Win win = FindWindow(hWnd);
        if (win == null)
            return 0;
        int parent = cmd == 5u ? hWnd : win.Parent, below = cmd == 5u ? int.MaxValue : hWnd, found = 0;
        lock (Windows)
            foreach (Win sibling in Windows.Values)
                if (sibling.Parent == parent && sibling.Handle < below && sibling.Handle > found)
                    found = sibling.Handle;
        return found;
    }
    internal static int GetDlgCtrlID(int hWnd)
    {
        Win win = FindWindow(hWnd);
        return win == null ? 0 : win.Id;
    }
    internal static int IsChild(int parent, int hWnd)
    {
        for (Win win = FindWindow(FindWindow(hWnd)?.Parent ?? 0); win != null; win = FindWindow(win.Parent))
            if (win.Handle == parent)
                return 1;
        return 0;
    }
    internal static int GetWindowTextLengthW(int hWnd)
    {
        Win win = FindWindow(hWnd);
        return win == null ? 0 : win.Text.Length;
    }
    /// <summary>Copies up to max - 1 characters of the text and a terminator; returns the count.</summary>
    internal static int GetWindowTextW(int hWnd, char* buffer, int max)
    {
        // Reads the table directly; for windows of its own process, Windows sends WM_GETTEXT.
        Win win = FindWindow(hWnd);
        if (max <= 0)
            return 0;
        int count = win == null ? 0 : Math.Min(win.Text.Length, max - 1);
        for (int i = 0; i < count; i++)
            buffer[i] = win.Text[i];
        buffer[count] = '\0';
        return count;
    }
    /// <summary>The window's rectangle in screen coordinates (each window's origin adds its parent's).</summary>
    internal static int GetWindowRect(int hWnd, tagRECT* rect)
    {
        Win win = FindWindow(hWnd);
        if (win == null)
            return 0;
        int* r = (int*)rect;
        r[0] = r[1] = 0;
        for (Win w = win; w != null; w = FindWindow(w.Parent))
        {
            r[0] += w.X;
            r[1] += w.Y;
        }
        r[2] = r[0] + win.Width;
        r[3] = r[1] + win.Height;
        return 1;
    }
    /// <summary>
    /// The client area is the whole window, with no border or caption taken off as in Windows.
    /// </summary>
    internal static int GetClientRect(int hWnd, tagRECT* rect)
    {
        Win win = FindWindow(hWnd);
        if (win == null)
            return 0;
        ((int*)rect)[0] = ((int*)rect)[1] = 0;
        ((int*)rect)[2] = win.Width;
        ((int*)rect)[3] = win.Height;
        return 1;
    }
    /// <summary>Marks the window for repainting.</summary>
    internal static int InvalidateRect(int hWnd, tagRECT* rect, int erase)
    {
        Win win = FindWindow(hWnd);
        if (win == null)
            return 0;
        win.Invalid = true;
        return 1;
    }
    internal static int ShowWindow(int hWnd, int show)
    {
        Win win = FindWindow(hWnd);
        if (win == null)
            return 0;
        bool was = win.Visible;
        win.Visible = show != 0;
        SendMessageW(hWnd, 24u, (uint)(show != 0 ? 1 : 0), 0);
        return was ? 1 : 0;
    }
    // System cursors are handles 0x10000 + their id; the current one is kept.
    internal static HICON__* LoadCursorW(int instance, int id)
    {
        // Any id gives a handle and instance is ignored, where Windows returns null for a cursor
        // it cannot find.
        return (HICON__*)(0x10000 + id);
    }
    internal static HICON__* LoadCursorW(HINSTANCE__* instance, char* id)
    {
        return LoadCursorW((int)instance, (int)id);
    }
    internal static HICON__* SetCursor(HICON__* cursor)
    {
        return (HICON__*)Interlocked.Exchange(ref currentCursor, (int)cursor);
    }
    internal static HICON__* GetCursor()
    {
        return (HICON__*)currentCursor;
    }
    internal static readonly List<int[]> Icons = new List<int[]>();
    /// <summary>Loads an image resource of the module (a bitmap, icon or cursor); the table keeps its id, type and size.</summary>
    internal static void* LoadImageW(HINSTANCE__* instance, int id, uint type, int cx, int cy, uint flags)
    {
        if (FindResourceW(instance, (char*)id, (char*)new[] { 2, 3, 1 }[type]) == null)
            return null;
        lock (Icons)
        {
            Icons.Add(new[] { id, (int)type, cx, cy });
            return (void*)(0x20000 + Icons.Count);
        }
    }
    internal static uint GetLastError()
    {
        return lastError;
    }
    internal static void SetLastError(uint error)
    {
        lastError = error;
    }
    internal static int GetCurrentThreadId()
    {
        return Thread.CurrentThread.ManagedThreadId;
    }
    static readonly Dictionary<int, Thread> threadHandles = new Dictionary<int, Thread>();
    /// <summary>The pseudo-handle of the current thread is -2; the process' is -1.</summary>
    internal static int GetCurrentThread()
    {
        return -2;
    }
    internal static void* GetCurrentProcess()
    {
        return (void*)-1;
    }
    /// <summary>Makes a real handle to a thread (the current one for the pseudo-handle).</summary>
    internal static int DuplicateHandle(void* sourceProcess, int source, void* targetProcess, int target, uint access, int inherit, uint options)
    {
        lock (threadHandles)
        {
            Thread thread = source == -2 ? Thread.CurrentThread : threadHandles.TryGetValue(source, out Thread t) ? t : null;
            if (thread == null || target == 0)
            {
                lastError = 6; // ERROR_INVALID_HANDLE
                return 0;
            }
            *(int*)target = NewThreadHandle(thread);
            return 1;
        }
    }
    static int NewThreadHandle(Thread thread)
    {
        lock (threadHandles)
        {
            int handle = 0x30000 + threadHandles.Count;
            threadHandles[handle] = thread;
            return handle;
        }
    }
    /// <summary>Starts a real thread that runs the routine with its parameter; returns its handle.</summary>
    internal static int CreateThread(void* attributes, uint stackSize, delegate*<void*, uint> start, void* parameter, uint flags, uint* threadId)
    {
        IntPtr routine = (IntPtr)start, argument = (IntPtr)parameter;
        // stackSize, attributes and flags are ignored, so CREATE_SUSPENDED does not hold the
        // thread as in Windows. threadId gets the managed id.
        Thread thread = new Thread(() => ((delegate*<void*, uint>)routine)((void*)argument)) { IsBackground = true };
        if (threadId != null)
            *threadId = (uint)thread.ManagedThreadId;
        thread.Start();
        return NewThreadHandle(thread);
    }
    internal static Thread ThreadFromHandle(int handle)
    {
        lock (threadHandles)
            return threadHandles.TryGetValue(handle, out Thread t) ? t : null;
    }
}
internal unsafe partial class Module1
{
    /// <summary>Waits for a thread handle's thread to end: 0 when it has, 258 on time-out.</summary>
    internal static uint WaitForSingleObject(int handle, uint milliseconds)
    {
        Thread thread = ThreadFromHandle(handle);
        if (thread == null)
            return uint.MaxValue;
        return thread.Join(milliseconds == uint.MaxValue ? Timeout.Infinite : (int)milliseconds) ? 0u : 258u;
    }
}
