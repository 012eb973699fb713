// Stands in for MFC: CWnd/CDialog over the window table, the window procedure that walks the
// message maps, DDX, module state and MFC's exceptions. An object MFC calls back into carries a
// vtable at +0 with the slots GetMessageMap, DoDataExchange, OnInitDialog, PostNcDestroy,
// PreCreateWindow; a CWnd keeps its window handle at +32. A message map is a base map and entries
// of (message, notify code, signature, handler), ended by a zero signature; for WM_COMMAND the
// notify code is the command's wParam: control id | notification code << 16.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal unsafe partial class Module1
{
    // Handler signatures.
    internal const int Sig_vwii = 1, Sig_bWww = 2, Sig_bD = 3, Sig_vbh = 4, Sig_vW = 5, Sig_is = 6, Sig_vPOS = 7, Sig_wv = 8, Sig_bv = 9, Sig_vv = 10, Sig_lwl = 11, Sig_vNMHDRpl = 12;
    [ThreadStatic] static int[] currentMessage;

    internal static AFX_MSGMAP* AfxMakeMessageMap(AFX_MSGMAP* baseMap, params nint[] entries)
    {
        nint* map = (nint*)calloc((uint)(entries.Length + 6), (uint)sizeof(nint));
        map[0] = (nint)baseMap;
        map[1] = (nint)(map + 2);
        for (int i = 0; i < entries.Length; i++)
            map[2 + i] = entries[i];
        return (AFX_MSGMAP*)map;
    }
    internal static void** AfxMakeVtable(params nint[] slots)
    {
        nint* table = (nint*)calloc((uint)Math.Max(slots.Length, 5), (uint)sizeof(nint));
        for (int i = 0; i < slots.Length; i++)
            table[i] = slots[i];
        return (void**)table;
    }
    static void* VtableSlot(void* obj, int slot)
    {
        void** vtable = *(void***)obj;
        return vtable == null ? null : vtable[slot];
    }
    /// <summary>MFC's window procedure: the handler the object's message maps give, else the default.</summary>
    internal static int AfxWndProc(CWnd* wnd, int hWnd, uint msg, uint wParam, int lParam)
    {
        int[] saved = currentMessage;
        currentMessage = new[] { hWnd, (int)msg, (int)wParam, lParam };
        try
        {
            if (msg == 272u) // WM_INITDIALOG
            {
                void* onInit = VtableSlot(wnd, 2);
                return onInit == null ? 1 : ((delegate*<void*, int>)onInit)(wnd);
            }
            if (msg == 130u) // WM_NCDESTROY
            {
                *(int*)((byte*)wnd + 32) = 0;
                void* post = VtableSlot(wnd, 3);
                if (post != null)
                    ((delegate*<void*, void>)post)(wnd);
                return 0;
            }
            void* getMap = VtableSlot(wnd, 0);
            for (nint* map = getMap == null ? null : (nint*)((delegate*<void*, AFX_MSGMAP*>)getMap)(wnd); map != null; map = (nint*)map[0])
                for (nint* e = (nint*)map[1]; e[2] != 0; e += 4)
                    if ((uint)e[0] == msg && (msg != 78u || (uint)e[1] == *(uint*)((byte*)lParam + 8)) && (msg != 273u || (uint)e[1] == wParam))
                        return CallHandler(wnd, (int)e[2], (void*)e[3], wParam, lParam);
            return DefWindowProcW(hWnd, msg, wParam, lParam);
        }
        finally
        {
            currentMessage = saved;
        }
    }
    static int CallHandler(CWnd* wnd, int sig, void* pfn, uint wParam, int lParam)
    {
        int* dc = stackalloc int[4];
        int result = 0;
        switch (sig)
        {
            case Sig_vwii: ((delegate*<void*, uint, int, int, void>)pfn)(wnd, wParam, lParam & 0xFFFF, lParam >> 16 & 0xFFFF); break;
            case Sig_bWww: return ((delegate*<void*, CWnd*, uint, uint, int>)pfn)(wnd, FromHandle((HWND__*)wParam), (uint)lParam & 0xFFFF, (uint)lParam >> 16);
            case Sig_bD: dc[1] = (int)wParam; return ((delegate*<void*, CDC*, int>)pfn)(wnd, (CDC*)dc);
            case Sig_vbh: ((delegate*<void*, int, uint, void>)pfn)(wnd, (int)wParam, (uint)lParam); break;
            case Sig_vW: ((delegate*<void*, CWnd*, void>)pfn)(wnd, FromHandle((HWND__*)wParam)); break;
            case Sig_is: return ((delegate*<void*, tagCREATESTRUCTW*, int>)pfn)(wnd, (tagCREATESTRUCTW*)lParam);
            case Sig_vPOS: ((delegate*<void*, tagWINDOWPOS*, void>)pfn)(wnd, (tagWINDOWPOS*)lParam); break;
            case Sig_wv: return (int)((delegate*<void*, uint>)pfn)(wnd);
            case Sig_bv: return ((delegate*<void*, int>)pfn)(wnd);
            case Sig_vv: ((delegate*<void*, void>)pfn)(wnd); break;
            case Sig_lwl: return ((delegate*<void*, uint, int, int>)pfn)(wnd, wParam, lParam);
            case Sig_vNMHDRpl: ((delegate*<void*, tagNMHDR*, int*, void>)pfn)(wnd, (tagNMHDR*)lParam, &result); break;
        }
        return result;
    }
    /// <summary>CWnd::Default: the default procedure for the message being handled.</summary>
    internal static int Default(CWnd* wnd)
    {
        int[] m = currentMessage;
        return m == null ? 0 : DefWindowProcW(m[0], (uint)m[1], (uint)m[2], m[3]);
    }
    /// <summary>CWnd::FromHandle: the CWnd attached to the window, else a new one attached to it.</summary>
    internal static CWnd* FromHandle(HWND__* hWnd)
    {
        Win win = FindWindow((int)hWnd);
        if (win == null)
            return null;
        if (win.Owner == 0)
            Attach((CWnd*)calloc(1u, 128u), hWnd);
        return (CWnd*)win.Owner;
    }
    /// <summary>CWnd::Attach</summary>
    internal static int Attach(CWnd* wnd, HWND__* hWnd)
    {
        Win win = FindWindow((int)hWnd);
        if (win == null)
            return 0;
        win.Owner = (int)wnd;
        *(int*)((byte*)wnd + 32) = (int)hWnd;
        return 1;
    }
    /// <summary>CWnd::Detach</summary>
    internal static HWND__* Detach(CWnd* wnd)
    {
        int hWnd = *(int*)((byte*)wnd + 32);
        Win win = FindWindow(hWnd);
        if (win != null && win.Owner == (int)wnd)
            win.Owner = 0;
        *(int*)((byte*)wnd + 32) = 0;
        return (HWND__*)hWnd;
    }
    /// <summary>CWnd::CreateEx: PreCreateWindow (vtable slot 4, else CWnd's), then a window owned by
    /// the CWnd with the class and style it leaves, which gets WM_CREATE.</summary>
    internal static int AfxCreateWindow(CWnd* wnd, uint style, HWND__* parent, int id)
    {
        int* cs = stackalloc int[12];
        cs[3] = (int)parent;
        cs[8] = (int)style;
        void* preCreate = VtableSlot(wnd, 4);
        if ((preCreate == null ? PreCreateWindow(wnd, (tagCREATESTRUCTW*)cs) : ((delegate*<void*, tagCREATESTRUCTW*, int>)preCreate)(wnd, (tagCREATESTRUCTW*)cs)) == 0)
            return 0;
        int hWnd = CreateWindowRow((int)wnd, cs[3], id, cs[8], null);
        FindWindow(hWnd).Class = cs[10] == 0 ? null : ToNETString((char*)cs[10]);
        *(int*)((byte*)wnd + 32) = hWnd;
        if (SendMessageW(hWnd, 1u, 0u, (int)cs) == -1)
        {
            DestroyWindow(hWnd);
            return 0;
        }
        return 1;
    }
    /// <summary>CDialog::Create: the dialog at its template's size (WM_CREATE), the controls at their
    /// rectangles, then OnInitDialog.</summary>
    internal static int Create(CDialog* dialog, ushort templateId, CWnd* parent)
    {
        if (!DialogTemplates.TryGetValue(templateId, out int[] t))
        {
            SetLastError(1814); // ERROR_RESOURCE_NAME_NOT_FOUND
            return 0;
        }
        int parentWnd = parent == null ? 0 : *(int*)((byte*)parent + 32);
        int* cs = stackalloc int[12];
        cs[3] = parentWnd;
        cs[4] = t[1];
        cs[5] = t[0];
        cs[8] = parent == null ? 0 : 0x40000000;
        int hWnd = CreateWindowRow((int)dialog, parentWnd, 0, cs[8], null);
        Win win = FindWindow(hWnd);
        win.Width = t[0];
        win.Height = t[1];
        *(int*)((byte*)dialog + 32) = hWnd;
        if (SendMessageW(hWnd, 1u, 0u, (int)cs) == -1)
        {
            DestroyWindow(hWnd);
            return 0;
        }
        for (int i = 2; i + 4 < t.Length; i += 5)
        {
            Win control = FindWindow(CreateWindowRow(0, hWnd, t[i], 0x50000000, null));
            control.X = t[i + 1];
            control.Y = t[i + 2];
            control.Width = t[i + 3];
            control.Height = t[i + 4];
        }
        SendMessageW(hWnd, 272u, 0u, 0);
        return 1;
    }
    /// <summary>CDialog::OnInitDialog: UpdateData(FALSE), that is DoDataExchange in the load direction.</summary>
    internal static int OnInitDialog(CDialog* dialog)
    {
        int* dx = stackalloc int[2];
        dx[1] = (int)dialog;
        void* ddx = VtableSlot(dialog, 1);
        if (ddx != null)
            ((delegate*<void*, CDataExchange*, void>)ddx)(dialog, (CDataExchange*)dx);
        return 1;
    }
    /// <summary>CDialog::UpdateData</summary>
    internal static int UpdateData(CDialog* dialog, bool save)
    {
        int* dx = stackalloc int[2];
        dx[0] = save ? 1 : 0;
        dx[1] = (int)dialog;
        ((delegate*<void*, CDataExchange*, void>)VtableSlot(dialog, 1))(dialog, (CDataExchange*)dx);
        return 1;
    }
    static int DdxItem(CDataExchange* dx, int id)
    {
        int item = GetDlgItem(*(int*)(*(int*)((byte*)dx + 4) + 32), id);
        if (item == 0)
            throw new ArgumentException("no control " + id);
        return item;
    }
    internal static void DDX_Control(CDataExchange* dx, int id, CWnd* control)
    {
        if (*(int*)((byte*)control + 32) == 0)
            Attach(control, (HWND__*)DdxItem(dx, id));
    }
    /// <summary>Moves a control's text to (save) or from (load) the CString, a heap string pointer at +0.</summary>
    internal static void DDX_Text(CDataExchange* dx, int id, ATL.CString* value)
    {
        Win item = FindWindow(DdxItem(dx, id));
        if (*(int*)dx != 0)
        {
            free(*(void**)value);
            *(IntPtr*)value = CopyToHeap(item.Text);
        }
        else
            item.Text = ToNETString(*(char**)value);
    }
    internal static IntPtr CopyToHeap(string text)
    {
        char* p = (char*)malloc((uint)(text.Length * 2 + 2));
        for (int i = 0; i < text.Length; i++)
            p[i] = text[i];
        p[text.Length] = '\0';
        return (IntPtr)p;
    }
    static readonly char* emptyText = (char*)calloc(1u, 2u);
    /// <summary>CString's operator LPCWSTR</summary>
    internal static char* GetString(ATL.CString* value)
    {
        char* p = *(char**)value;
        return p == null ? emptyText : p;
    }
    /// <summary>CWnd::ModifyStyle</summary>
    internal static int ModifyStyle(CWnd* wnd, int remove, int add, uint flags)
    {
        Win win = FindWindow(*(int*)((byte*)wnd + 32));
        int style = win.Style & ~remove | add;
        if (style == win.Style)
            return 0;
        win.Style = style;
        return 1;
    }
    /// <summary>CWnd::PreCreateWindow: fails for a parent that is not a window.</summary>
    internal static int PreCreateWindow(CWnd* wnd, tagCREATESTRUCTW* cs)
    {
        int parent = *(int*)((byte*)cs + 12);
        return parent == 0 || IsWindow(parent) ? 1 : 0;
    }
    /// <summary>CWnd::SetWindowTextW</summary>
    internal static void SetWindowTextW(CWnd* wnd, char* text)
    {
        SendMessageW(*(int*)((byte*)wnd + 32), 12u, 0u, (int)text);
    }
    /// <summary>CWnd::EnableWindow: returns whether it was disabled before.</summary>
    internal static int EnableWindow(CWnd* wnd, int enable)
    {
        Win win = FindWindow(*(int*)((byte*)wnd + 32));
        bool was = win.Enabled;
        win.Enabled = enable != 0;
        return was ? 0 : 1;
    }
    /// <summary>CWnd::MoveWindow</summary>
    internal static void MoveWindow(CWnd* wnd, int x, int y, int cx, int cy, int repaint)
    {
        MoveWindow(*(int*)((byte*)wnd + 32), x, y, cx, cy);
    }
    /// <summary>CWnd::SendMessageToDescendants(WM_IDLEUPDATECMDUI): the idle update of the child windows.</summary>
    internal static void SendIdleUpdateCmdUI(CWnd* wnd)
    {
        List<int> children = new List<int>();
        lock (Windows)
            foreach (Win win in Windows.Values)
                if (win.Parent == *(int*)((byte*)wnd + 32))
                    children.Add(win.Handle);
        foreach (int child in children)
            SendMessageW(child, 867u, 1u, 0);
    }
    internal static readonly Dictionary<string, int> WindowClasses = new Dictionary<string, int>();
    /// <summary>Registers a window class with its style and cursor and returns its name.</summary>
    internal static char* AfxRegisterWndClass(uint style, HICON__* cursor, void* brush, void* icon)
    {
        string name = "Afx:" + style.ToString("x") + ":" + ((int)cursor).ToString("x");
        lock (WindowClasses)
            WindowClasses[name] = (int)cursor;
        return (char*)Marshal.StringToHGlobalUni(name);
    }
    /// <summary>This DLL's instance handle.</summary>
    internal static readonly HINSTANCE__* DllInstance = (HINSTANCE__*)0x10000000;
    /// <summary>The module state: the app at +4, the instance and resource handles at +8 and +12.</summary>
    static readonly AFX_MODULE_STATE* moduleState = NewModuleState();
    static AFX_MODULE_STATE* NewModuleState()
    {
        int* state = (int*)calloc(1u, 64u);
        state[2] = state[3] = (int)DllInstance;
        return (AFX_MODULE_STATE*)state;
    }
    internal static AFX_MODULE_STATE* AfxGetModuleState()
    {
        return moduleState;
    }
    internal static HINSTANCE__* AfxGetResourceHandle()
    {
        return (HINSTANCE__*)((int*)moduleState)[3];
    }
    /// <summary>The module that holds the resource; null, with the lookup's error, when none does.</summary>
    internal static HINSTANCE__* AfxFindResourceHandle(int id, int type)
    {
        return FindResourceW(AfxGetResourceHandle(), (char*)id, (char*)type) != null ? AfxGetResourceHandle() : null;
    }
    /// <summary>CWinApp's constructor: the module's app is this one.</summary>
    internal static void ConstructWinApp(CWinApp* app)
    {
        *(int*)((byte*)moduleState + 4) = (int)app;
    }
    /// <summary>CWinApp's destructor: the module no longer has this app.</summary>
    internal static void DestroyWinApp(CWinApp* app)
    {
        if (*(int*)((byte*)moduleState + 4) == (int)app)
            *(int*)((byte*)moduleState + 4) = 0;
    }
    /// <summary>CSingleLock's destructor: unlocks the critical section it holds (+0 object, +8 acquired).</summary>
    internal static void DestroySingleLock(CSingleLock* singleLock)
    {
        if (*(int*)((byte*)singleLock + 8) != 0)
        {
            LeaveCriticalSection((_RTL_CRITICAL_SECTION*)(*(int*)singleLock + 8));
            *(int*)((byte*)singleLock + 8) = 0;
        }
    }
    internal static void AfxThrowMemoryException()
    {
        throw new CMemoryException();
    }
    internal static void AfxThrowInvalidArgException()
    {
        throw new CInvalidArgException();
    }
    internal static void AfxThrowOleException(int sc)
    {
        throw new COleException(sc);
    }
}
