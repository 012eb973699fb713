/*
 * Tests the notify dispatch objects in three ways. Cloning must copy the vtable, the 52-byte ID at
 * offset 12 and each kind's fields from offset 64. Delivering a dispatch to a dispatch window must
 * not call the target at once: the call runs only when this thread's message loop is pumped, even
 * if delivery came from another thread. Observers and selected info must be released as expected.
 * The recorders share the static calls list and windowThread, and Target wires them into a fake
 * target object by vtable slot.
 */
using System.Collections.Generic;
using System.Threading;
using Xunit;
using static Native;
using ID = __MIDL___MIDL_itf_niim_0000_0000_0001;
using HelpType = __MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016;

public unsafe class NotifyTests
{
    /// <summary>
    /// Every recorder appends here, adding " on another thread" when it runs on a thread other than
    /// windowThread, so each expected string also checks the thread.
    /// </summary>
    static readonly List<string> calls = new List<string>();
    static int windowThread;
    static void Call(string call) { calls.Add(Module1.GetCurrentThreadId() == windowThread ? call : call + " on another thread"); }
    static void Begin(void* t) => Call("begin");
    static void End(void* t) => Call("end");
    /// <summary>
    /// Recorders print only the ID's first byte, which Id sets, so "add 6" means the ID built by
    /// Id(6).
    /// </summary>
    static void Add(void* t, ID* id) => Call("add " + *(byte*)id);
    static void AddUI(void* t, ImxItemUI* item) => Call("add item " + (int)item);
    static void Remove(void* t, ID* id) => Call("remove " + *(byte*)id);
    static void Removing(void* t, ID* id) => Call("removing " + *(byte*)id);
    /// <summary>
    /// Pointer arguments are printed as their integer values, because the tests pass plain numbers
    /// such as 500 or 33 in pointer parameters.
    /// </summary>
    static void Attributes(void* t, ID* id, uint count, uint* attributes) => Call($"attributes {*(byte*)id} {count} {(int)attributes}");
    static void Selected(void* t, ID* id, HWND__* context, bool immediate) => Call($"selected {*(byte*)id} {(int)context} {immediate}");
    static void Delayed(void* t, ID* id, HWND__* context) => Call($"delayed {*(byte*)id} {(int)context}");
    static void UpdateUI(void* t, ID* id, uint action, _GUID* extra, uint data) => Call($"update ui {*(byte*)id} {action} {(int)extra} {data}");
    static void UpdateViews(void* t, ID* id, HWND__* context, HWND__* sibling, uint msg, uint p1, uint p2) => Call($"update views {*(byte*)id} {(int)context} {(int)sibling} {msg} {p1} {p2}");
    /// <summary>
    /// The path is printed through Text, so a cloned dispatch must hold a readable string of its
    /// own, not only a matching pointer.
    /// </summary>
    static void Help(void* t, ID* id, HWND__* context, HelpType type, std.wstring* path, uint help) => Call($"help {*(byte*)id} {(int)context} {type} {Text(path)} {help}");
    /// <summary>
    /// The view is printed by its fifth int, at byte offset 16, which the tests set to 3.
    /// </summary>
    static void ViewHelp(void* t, ID* id, _mxViewID view, HWND__* context, HelpType type, std.wstring* path, uint help) => Call($"view help {*(byte*)id} {((int*)&view)[4]} {(int)context} {type} {Text(path)} {help}");
    static void* Target()
    {
        // Entries are placed by index, from Begin at slot 0 to ViewHelp at slot 16. The zeros at
        // slots 7 and 10 to 12 keep the later recorders at their slots and are not called by any
        // tested kind.
        void** vtable = (void**)Module1.AfxMakeVtable((nint)(delegate*<void*, void>)&Begin, (nint)(delegate*<void*, void>)&End, (nint)(delegate*<void*, ID*, void>)&Add,
            (nint)(delegate*<void*, ImxItemUI*, void>)&AddUI, (nint)(delegate*<void*, ID*, void>)&Remove, (nint)(delegate*<void*, ID*, void>)&Removing,
            (nint)(delegate*<void*, ID*, uint, uint*, void>)&Attributes, 0, (nint)(delegate*<void*, ID*, HWND__*, bool, void>)&Selected,
            (nint)(delegate*<void*, ID*, HWND__*, void>)&Delayed, 0, 0, 0, (nint)(delegate*<void*, ID*, uint, _GUID*, uint, void>)&UpdateUI,
            (nint)(delegate*<void*, ID*, HWND__*, HWND__*, uint, uint, uint, void>)&UpdateViews, (nint)(delegate*<void*, ID*, HWND__*, HelpType, std.wstring*, uint, void>)&Help,
            (nint)(delegate*<void*, ID*, _mxViewID, HWND__*, HelpType, std.wstring*, uint, void>)&ViewHelp);
        // The target is a zeroed 8-byte block whose first word is the vtable pointer.
        void** target = (void**)Block<int>(8);
        *target = vtable;
        return target;
    }
    /// <summary>
    /// The first byte tags the ID for the recorders. Byte 51 is also set, so both ends of the 52
    /// bytes are nonzero before DestroySelectedInfo is checked to clear them.
    /// </summary>
    static __MIDL___MIDL_itf_niim_0000_0000_0001* Id(byte first)
    {
        var id = Block<__MIDL___MIDL_itf_niim_0000_0000_0001>(52);
        ((byte*)id)[0] = first;
        ((byte*)id)[51] = 9;
        return id;
    }
    /// <summary>
    /// Calls vtable slot 1 of the dispatch object and returns the address of the object it creates.
    /// </summary>
    static byte* Clone(void* dispatch) => (byte*)((delegate*<void*, void*>)(*(void***)dispatch)[1])(dispatch);

    [Fact]
    public void ClonesCarryEveryField()
    {
        var id = Id(4);
        std.wstring* path = Str("c:\\help\\a long help path.chm");
        _mxViewID* view = Block<_mxViewID>(20);
        ((int*)view)[4] = 3;
        // Each tuple holds the expected allocation size, the dispatch and the ints expected from
        // offset 64 on. Field order need not follow constructor order: UpdateUI built with 5, 600,
        // 7 stores 5, 7, 600. The view-help kind copies the 20-byte view into offsets 64 to 83,
        // giving 0, 0, 0, 0, 3, followed by 305 and 2.
        var kinds = new (int size, int dispatch, int[] fields)[]
        {
            (64, (int)Module1.ConstructAddItemDispatch(Block<CmxuNotifyTarget.NotifyAddItemDispatch>(64), id), new int[0]),
            (64, (int)Module1.ConstructRemoveItemDispatch(Block<CmxuNotifyTarget.NotifyRemoveItemDispatch>(64), id), new int[0]),
            (64, (int)Module1.ConstructRemovingItemDispatch(Block<CmxuNotifyTarget.NotifyRemovingItemDispatch>(64), id), new int[0]),
            (72, (int)Module1.ConstructItemAttributeChangeDispatch(Block<CmxuNotifyTarget.NotifyItemAttributeChangeDispatch>(72), id, 2, 500), new[] { 2, 500 }),
            (72, (int)Module1.ConstructItemSelectedDispatch(Block<CmxuNotifyTarget.NotifyItemSelectedDispatch>(72), id, 300, true), new[] { 300 }),
            (68, (int)Module1.ConstructDelayedSelectedDispatch(Block<CmxuNotifyTarget.NotifyDelayedSelectedDispatch>(68), id, 301), new[] { 301 }),
            (76, (int)Module1.ConstructUpdateUIDispatch(Block<CmxuNotifyTarget.NotifyUpdateUIDispatch>(76), id, 5, 600, 7), new[] { 5, 7, 600 }),
            (84, (int)Module1.ConstructUpdateItemViewsDispatch(Block<CmxuNotifyTarget.NotifyUpdateItemViewsDispatch>(84), id, 302, 303, 8, 9, 10), new[] { 302, 303, 8, 9, 10 }),
            (100, (int)Module1.ConstructSetActiveHelpDispatch(Block<CmxuNotifyTarget.NotifySetActiveHelpDispatch>(100), id, 304, (__MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016)1, path, 11), new[] { 304, 1 }),
            (120, (int)Module1.ConstructSetActiveViewHelpDispatch(Block<CmxuNotifyTarget.NotifySetActiveViewHelpDispatch>(120), id, *view, 305, (__MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016)2, path, 12), new[] { 0, 0, 0, 0, 3, 305, 2 }),
        };
        foreach (var (size, address, fields) in kinds)
        {
            // Each clone must be a new object with the same vtable.
            byte* dispatch = (byte*)address, copy = Clone(dispatch);
            Assert.True(copy != dispatch);
            Assert.True(*(void**)copy == *(void**)dispatch);
            // The usable size may be rounded up by the allocator, so up to 16 extra bytes are
            // accepted.
            Assert.InRange((int)Module1.malloc_usable_size(copy), size, size + 16);
            // The ID sits at offset 12 and takes 52 bytes, ending at 64, where the per-kind fields
            // begin.
            Assert.True(Module1.NiimEquals((CNIIM*)(copy + 12), (CNIIM*)id));
            for (int i = 0; i < fields.Length; i++)
                Assert.Equal(fields[i], *(int*)(copy + 64 + 4 * i));
        }
        // The selected kind stores its bool immediate at byte 68, right after the int context at
        // 64.
        Assert.Equal(1, Clone((void*)kinds[4].dispatch)[68]);
        byte* help = Clone((void*)kinds[8].dispatch), viewHelp = Clone((void*)kinds[9].dispatch);
        // The help kind keeps its string at 72 and its help value at 96, which is 24 bytes
        // further, the size of a string. The view-help kind uses 92 and 116.
        Assert.Equal(new object[] { Text(path), 11, Text(path), 12 }, new object[] { Text((std.wstring*)(help + 72)), *(int*)(help + 96), Text((std.wstring*)(viewHelp + 92)), *(int*)(viewHelp + 116) });
        // For a heap string the first word is the buffer pointer, so a different value shows that
        // the clone owns a separate copy of the text.
        Assert.NotEqual(*(int*)(help + 72), *(int*)path);
        // Builds the add-item-interface dispatch by hand, with its vtable in word 0 and the item
        // value 77 in int 3, which Clone must carry over.
        int* item = Block<int>(16);
        *(void***)item = Module1.AddItemInterfaceDispatchVtable;
        item[3] = 77;
        Assert.Equal(77, ((int*)Module1.Clone((CmxuNotifyTarget.NotifyAddItemInterfaceDispatch*)item))[3]);
    }

    /// <summary>
    /// Queues a quit message after anything already posted, then dispatches messages until
    /// GetMessageW returns 0. Deliveries posted earlier on this thread therefore run before the
    /// loop ends.
    /// </summary>
    static void RunMessages()
    {
        // Seven ints give the 28 bytes that a tagMSG needs on this 32-bit layout.
        int* msg = stackalloc int[7];
        int quit = Module1.CreateWindowRow(0, 0, 0, 0, null);
        Module1.PostMessageW(quit, Module1.WM_QUIT, 0, 0);
        while (Module1.GetMessageW((tagMSG*)msg, null, 0, 0) != 0)
            Module1.DispatchMessageW((tagMSG*)msg);
    }

    /// <summary>The dispatch's DispatchWindow (vtable slot 2) hands it to the dispatch window.</summary>
    static void Deliver(int dispatch, int wnd) => ((delegate*<int, int, void>)(*(void***)dispatch)[2])(dispatch, wnd);

    [Fact]
    public void EveryKindCallsTheTargetOnTheWindowThread()
    {
        windowThread = Module1.GetCurrentThreadId();
        // The dispatch window is built by hand in 132 bytes: its vtable in word 0 and the target
        // at 128. After creation its handle is read from offset 32.
        byte* wnd = Block<byte>(132);
        *(void***)wnd = Module1.DispatchWndVtable;
        *(void**)(wnd + 128) = Target();
        Module1.AfxCreateWindow((CWnd*)wnd, 0, null, 0);
        int hWnd = *(int*)(wnd + 32);
        var id = Id(6);
        std.wstring* path = Str("a.chm");
        _mxViewID* view = Block<_mxViewID>(20);
        ((int*)view)[4] = 3;
        int* mxs = Block<int>(16), ui = Block<int>(16);
        *(void***)mxs = Module1.BeginChangesMXSDispatchVtable;
        *(void***)ui = Module1.BeginChangesUIDispatchVtable;
        // With int 3 set to 1, the MXS object is expected to call Begin. The UI object, left at 0,
        // is expected to call End.
        mxs[3] = 1;
        var kinds = new (int dispatch, string call)[]
        {
            ((int)mxs, "begin"),
            ((int)ui, "end"),
            ((int)Module1.ConstructAddItemDispatch(Block<CmxuNotifyTarget.NotifyAddItemDispatch>(64), id), "add 6"),
            ((int)Module1.ConstructAddItemInterfaceDispatch(Block<CmxuNotifyTarget.NotifyAddItemInterfaceDispatch>(16), 77), "add item 77"),
            ((int)Module1.ConstructRemoveItemDispatch(Block<CmxuNotifyTarget.NotifyRemoveItemDispatch>(64), id), "remove 6"),
            ((int)Module1.ConstructRemovingItemDispatch(Block<CmxuNotifyTarget.NotifyRemovingItemDispatch>(64), id), "removing 6"),
            ((int)Module1.ConstructItemAttributeChangeDispatch(Block<CmxuNotifyTarget.NotifyItemAttributeChangeDispatch>(72), id, 2, 500), "attributes 6 2 500"),
            ((int)Module1.ConstructItemSelectedDispatch(Block<CmxuNotifyTarget.NotifyItemSelectedDispatch>(72), id, 33, true), "selected 6 33 True"),
            ((int)Module1.ConstructDelayedSelectedDispatch(Block<CmxuNotifyTarget.NotifyDelayedSelectedDispatch>(68), id, hWnd), "delayed 6 " + hWnd),
            ((int)Module1.ConstructUpdateUIDispatch(Block<CmxuNotifyTarget.NotifyUpdateUIDispatch>(76), id, 5, 600, 7), "update ui 6 5 600 7"),
            ((int)Module1.ConstructUpdateItemViewsDispatch(Block<CmxuNotifyTarget.NotifyUpdateItemViewsDispatch>(84), id, 302, 303, 8, 9, 10), "update views 6 302 303 8 9 10"),
            ((int)Module1.ConstructSetActiveHelpDispatch(Block<CmxuNotifyTarget.NotifySetActiveHelpDispatch>(100), id, 304, (HelpType)1, path, 11), "help 6 304 1 a.chm 11"),
            ((int)Module1.ConstructSetActiveViewHelpDispatch(Block<CmxuNotifyTarget.NotifySetActiveViewHelpDispatch>(120), id, *view, 305, (HelpType)2, path, 12), "view help 6 3 305 2 a.chm 12"),
        };
        // Each kind is delivered twice: once from this thread and once from a new thread that is
        // joined before pumping. In both cases calls must stay empty until RunMessages runs, then
        // hold exactly the expected call with no thread suffix.
        foreach (var (dispatch, call) in kinds)
            foreach (bool fromOtherThread in new[] { false, true })
            {
                calls.Clear();
                int window = (int)wnd;
                if (fromOtherThread)
                {
                    var other = new Thread(() => Deliver(dispatch, window));
                    other.Start();
                    other.Join();
                }
                else
                    Deliver(dispatch, window);
                Assert.Empty(calls);
                RunMessages();
                Assert.Equal(new[] { call }, calls.ToArray());
            }

        // A delayed-selected dispatch whose context window belongs to another thread is passed
        // straight to DispatchWindow, and the heap block count must end where it started.
        int blocks = Module1.HeapBlocks, otherWindow = 0;
        var maker = new Thread(() => otherWindow = Module1.CreateWindowRow(0, 0, 0, 0, null));
        maker.Start();
        maker.Join();
        Module1.DispatchWindow(Module1.ConstructDelayedSelectedDispatch(Block<CmxuNotifyTarget.NotifyDelayedSelectedDispatch>(68), id, otherWindow), (CmxuDispatchWnd*)wnd);
        Assert.Equal(blocks, Module1.HeapBlocks);
    }

    [Fact]
    public void ObserversAndSelectionsAreReleased()
    {
        // The int at index 1 acts as a count starting at 2. The first release returns 1, and the
        // second returns 0 and frees one heap block.
        int* observer = (int*)Module1.@new(8);
        observer[1] = 2;
        Assert.Equal(1u, Module1.ReleaseObserver((pi*)observer));
        int blocks = Module1.HeapBlocks;
        Assert.Equal(0u, Module1.ReleaseObserver((pi*)observer));
        Assert.Equal(blocks - 1, Module1.HeapBlocks);
        // DestroySelectedInfo on an ID-shaped block must leave all 52 bytes equal to a freshly
        // zeroed CNIIM block.
        var info = (CmxuNotifyTarget.NotifySelectedInfo*)Id(5);
        Module1.DestroySelectedInfo(info);
        Assert.True(Module1.NiimEquals((CNIIM*)info, (CNIIM*)Block<CNIIM>(52)));
    }
}
