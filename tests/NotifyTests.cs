using System.Collections.Generic;
using System.Threading;
using Xunit;
using static Native;

public unsafe class NotifyTests
{
    static readonly List<string> calls = new List<string>();
    static void Begin(void* target) { calls.Add("begin"); }
    static void End(void* target) { calls.Add("end"); }
    static void Selected(void* target, __MIDL___MIDL_itf_niim_0000_0000_0001* id, HWND__* context, bool immediate) { calls.Add("selected " + ((byte*)id)[0] + " " + (int)context + " " + immediate); }
    static void* Target()
    {
        void** vtable = (void**)Block<int>(17 * 4);
        for (int i = 0; i < 17; i++)
            vtable[i] = Module1.NotifyTargetVtable[i];
        vtable[0] = (delegate*<void*, void>)&Begin;
        vtable[1] = (delegate*<void*, void>)&End;
        vtable[8] = (delegate*<void*, __MIDL___MIDL_itf_niim_0000_0000_0001*, HWND__*, bool, void>)&Selected;
        void** target = (void**)Block<int>(8);
        *target = vtable;
        return target;
    }
    static __MIDL___MIDL_itf_niim_0000_0000_0001* Id(byte first)
    {
        var id = Block<__MIDL___MIDL_itf_niim_0000_0000_0001>(52);
        ((byte*)id)[0] = first;
        ((byte*)id)[51] = 9;
        return id;
    }
    static byte* Clone(void* dispatch) => (byte*)((delegate*<void*, void*>)(*(void***)dispatch)[1])(dispatch);

    [Fact]
    public void ClonesCarryEveryField()
    {
        var id = Id(4);
        std.bd* path = Str("c:\\help\\a long help path.chm");
        _mxViewID* view = Block<_mxViewID>(20);
        ((int*)view)[4] = 3;
        var kinds = new (int size, int dispatch, int[] fields)[]
        {
            (64, (int)Module1.dtc(Block<CmxuNotifyTarget.NotifyAddItemDispatch>(64), id), new int[0]),
            (64, (int)Module1.dto(Block<CmxuNotifyTarget.NotifyRemoveItemDispatch>(64), id), new int[0]),
            (64, (int)Module1.dtv(Block<CmxuNotifyTarget.NotifyRemovingItemDispatch>(64), id), new int[0]),
            (72, (int)Module1.duc(Block<CmxuNotifyTarget.NotifyItemAttributeChangeDispatch>(72), id, 2, 500), new[] { 2, 500 }),
            (72, (int)Module1.duj(Block<CmxuNotifyTarget.NotifyItemSelectedDispatch>(72), id, 300, true), new[] { 300 }),
            (68, (int)Module1.duo(Block<CmxuNotifyTarget.NotifyDelayedSelectedDispatch>(68), id, 301), new[] { 301 }),
            (76, (int)Module1.duu(Block<CmxuNotifyTarget.NotifyUpdateUIDispatch>(76), id, 5, 600, 7), new[] { 5, 7, 600 }),
            (84, (int)Module1.dva(Block<CmxuNotifyTarget.NotifyUpdateItemViewsDispatch>(84), id, 302, 303, 8, 9, 10), new[] { 302, 303, 8, 9, 10 }),
            (100, (int)Module1.dvf(Block<CmxuNotifyTarget.NotifySetActiveHelpDispatch>(100), id, 304, (__MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016)1, path, 11), new[] { 304, 1 }),
            (120, (int)Module1.dvk(Block<CmxuNotifyTarget.NotifySetActiveViewHelpDispatch>(120), id, *view, 305, (__MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016)2, path, 12), new[] { 0, 0, 0, 0, 3, 305, 2 }),
        };
        foreach (var (size, address, fields) in kinds)
        {
            byte* dispatch = (byte*)address, copy = Clone(dispatch);
            Assert.True(copy != dispatch);
            Assert.True(*(void**)copy == *(void**)dispatch);
            Assert.InRange((int)Module1.malloc_usable_size(copy), size, size + 16);
            Assert.True(Module1.NiimEquals((CNIIM*)(copy + 12), (CNIIM*)id));
            for (int i = 0; i < fields.Length; i++)
                Assert.Equal(fields[i], *(int*)(copy + 64 + 4 * i));
        }
        Assert.Equal(1, Clone((void*)kinds[4].dispatch)[68]);
        byte* help = Clone((void*)kinds[8].dispatch), viewHelp = Clone((void*)kinds[9].dispatch);
        Assert.Equal(new object[] { Text(path), 11, Text(path), 12 }, new object[] { Text((std.bd*)(help + 72)), *(int*)(help + 96), Text((std.bd*)(viewHelp + 92)), *(int*)(viewHelp + 116) });
        Assert.NotEqual(*(int*)(help + 72), *(int*)path);
        int* item = Block<int>(16);
        *(void***)item = Module1.AddItemInterfaceDispatchVtable;
        item[3] = 77;
        Assert.Equal(77, ((int*)Module1.Clone((CmxuNotifyTarget.NotifyAddItemInterfaceDispatch*)item))[3]);
    }

    static void RunMessages()
    {
        int* msg = stackalloc int[7];
        int quit = Module1.CreateWindowRow(0, 0, 0, 0, null);
        Module1.PostMessageW(quit, Module1.WM_QUIT, 0, 0);
        while (Module1.GetMessageW((tagMSG*)msg, null, 0, 0) != 0)
            Module1.DispatchMessageW((tagMSG*)msg);
    }

    [Fact]
    public void DispatchesReachTheTarget()
    {
        void* target = Target();
        int* mxs = Block<int>(16), ui = Block<int>(16);
        *(void***)mxs = Module1.BeginChangesMXSDispatchVtable;
        *(void***)ui = Module1.BeginChangesUIDispatchVtable;
        mxs[1] = ui[1] = (int)target;
        mxs[3] = 1;
        Module1.Dispatch((CmxuNotifyTarget.NotifyBeginChangesMXSDispatch*)mxs);
        Module1.Dispatch((CmxuNotifyTarget.NotifyBeginChangesUIDispatch*)ui);

        byte* wnd = Block<byte>(132);
        *(void***)wnd = Module1.DispatchWndVtable;
        *(void**)(wnd + 128) = target;
        Module1.AfxCreateWindow((CWnd*)wnd, 0, null, 0);
        var selected = Module1.duj(Block<CmxuNotifyTarget.NotifyItemSelectedDispatch>(72), Id(6), 33, true);
        Module1.dsf((CmxuNotifyTarget.BaseDispatch*)selected, (CmxuDispatchWnd*)wnd);
        Assert.Equal(2, calls.Count);
        RunMessages();
        Assert.Equal(new[] { "begin", "end", "selected 6 33 True" }, calls.ToArray());

        int blocks = Module1.HeapBlocks;
        int otherWindow = 0;
        var other = new Thread(() => otherWindow = Module1.CreateWindowRow(0, 0, 0, 0, null));
        other.Start();
        other.Join();
        var delayed = Module1.duo(Block<CmxuNotifyTarget.NotifyDelayedSelectedDispatch>(68), Id(7), otherWindow);
        Module1.DispatchWindow(delayed, (CmxuDispatchWnd*)wnd);
        Assert.Equal(blocks, Module1.HeapBlocks);
        *(int*)((byte*)delayed + 64) = *(int*)(wnd + 32);
        Module1.DispatchWindow(delayed, (CmxuDispatchWnd*)wnd);
        Assert.Equal(blocks + 1, Module1.HeapBlocks);
        RunMessages();
        Assert.Equal(blocks, Module1.HeapBlocks);
        Assert.Equal(3, calls.Count);

        *(void***)target = Module1.NotifyTargetVtable;
        *(void**)((byte*)selected + 4) = target;
        Module1.Dispatch((CmxuNotifyTarget.NotifyBeginChangesMXSDispatch*)mxs);
        Module1.Dispatch(selected);
        Assert.Equal(3, calls.Count);
    }

    [Fact]
    public void ObserversAndSelectionsAreReleased()
    {
        int* observer = (int*)Module1.@new(8);
        observer[1] = 2;
        Assert.Equal(1u, Module1.ReleaseObserver((pi*)observer));
        int blocks = Module1.HeapBlocks;
        Assert.Equal(0u, Module1.ReleaseObserver((pi*)observer));
        Assert.Equal(blocks - 1, Module1.HeapBlocks);
        var info = (CmxuNotifyTarget.NotifySelectedInfo*)Id(5);
        Module1.DestroySelectedInfo(info);
        Assert.True(Module1.NiimEquals((CNIIM*)info, (CNIIM*)Block<CNIIM>(52)));
    }
}
