/*
 * Checks the module's native-layout containers by building their memory by hand: vectors, range
 * copies over overlapping memory, trees of hand-made nodes, deques popped from both ends, and
 * handles that hold managed objects. Each test lays out blocks with Block, writes pointers and
 * sizes at fixed offsets, calls a Module1 routine and reads those offsets back. Pointers are cast
 * to int, so the offsets follow a 32-bit layout. The tree tests give Heap.Freed a setup that
 * builds nodes and returns the erase to run, and compare its result with the number of blocks that
 * setup allocated.
 */
using System;
using Xunit;
using static Native;

public unsafe class ContainerTests
{
    /// <summary>
    /// Builds a 76-byte help record with three strings at offsets 0, 24 and 48, each reset to empty
    /// by StringTidy before use. The first string then gets the text, and the id goes at offset 72.
    /// </summary>
    static CmxuViewCache.HelpInfo* Help(string a, int id)
    {
        byte* info = Block<byte>(76);
        for (int i = 0; i < 3; i++)
            Module1.StringTidy((std.wstring*)(info + 24 * i), false, 0);
        Module1.StringAssign((std.wstring*)info, W(a));
        *(int*)(info + 72) = id;
        return (CmxuViewCache.HelpInfo*)info;
    }
    /// <summary>
    /// Elements sit 76 bytes apart, starting from the vector's first pointer at its offset 0; this
    /// reads the first string of element i.
    /// </summary>
    static string HelpText(std.HelpInfoVector* vector, int i) => Text((std.wstring*)(*(byte**)vector + 76 * i));

    [Fact]
    public void HelpInfoVectorGrowsAndTidies()
    {
        std.HelpInfoVector* vector = Block<std.HelpInfoVector>(12);
        Module1.HelpInfoVectorPushBack(vector, Help("outside value", 1));
        // This push and the next pass an element that lives in the vector's own storage. The
        // checks pass only if each push copies the value correctly even though its source is
        // inside the vector it changes.
        Module1.HelpInfoVectorPushBack(vector, (CmxuViewCache.HelpInfo*)*(byte**)vector);
        Module1.HelpInfoVectorPushBack(vector, (CmxuViewCache.HelpInfo*)(*(byte**)vector + 76));
        Assert.Equal(new[] { "outside value", "outside value", "outside value" }, new[] { HelpText(vector, 0), HelpText(vector, 1), HelpText(vector, 2) });
        // The third element was copied from the second, which came from the first, so its id is
        // still 1.
        Assert.Equal(1, *(int*)(*(byte**)vector + 76 * 2 + 72));
        std.HelpInfoIterator* it = Block<std.HelpInfoIterator>(4);
        // End minus begin is 3 × 76 = 228 bytes: exactly three elements.
        Assert.Equal(*(int*)vector + 3 * 76, *(int*)Module1.VectorEnd(vector, it));
        Assert.Equal(*(int*)vector, *(int*)Module1.VectorBegin(vector, it));
        Module1.HelpInfoVectorTidy(vector);
        Assert.Equal(0, *(int*)vector);

        // A vector of 300 records of 20 bytes: the first pointer, and at offset 8 a storage end
        // 300 × 20 = 6000 bytes later. The tree-item vector below holds 2000 pointers of 4 bytes,
        // 8000 bytes.
        std.nw* records = Block<std.nw>(12);
        *(void**)records = Module1.AllocateElements(300, 20, true);
        *(int*)((byte*)records + 8) = *(int*)records + 6000;
        Module1.TidyVector(records);
        std.TreeItemVector* items = Block<std.TreeItemVector>(12);
        *(void**)items = Module1.AllocateElements(2000, 4, true);
        *(int*)((byte*)items + 8) = *(int*)items + 8000;
        Module1.TidyTreeItemVector(items);
        // The sum is 0 when both tidies leave their first pointers null.
        Assert.Equal(0, *(int*)items + *(int*)records);
    }

    [Fact]
    public void PageInfosMoveByAssignmentAndRangesOverlap()
    {
        // Nine ints holding two 12-byte page records (a text pointer, then two ints) at ints 0 and
        // 3.
        int* infos = Block<int>(36);
        infos[0] = (int)Module1.CopyToHeap("first");
        infos[1] = 11; infos[2] = 12;
        infos[3] = (int)Module1.CopyToHeap("second");
        infos[4] = 21; infos[5] = 22;
        // Moves the one record at ints 3 to 5 onto ints 0 to 2 and returns the end of the written
        // range, infos + 3.
        var end = Module1.MovePageInfos((CmxuCreateNewWizard.PageInfo*)(infos + 3), (CmxuCreateNewWizard.PageInfo*)(infos + 6), (CmxuCreateNewWizard.PageInfo*)infos);
        Assert.True(end == (CmxuCreateNewWizard.PageInfo*)(infos + 3));
        // The source record keeps its values. The destination's text matches the source's but sits
        // at another pointer, so assignment copies the string rather than sharing it.
        Assert.Equal(new[] { 21, 22, 21, 22 }, new[] { infos[1], infos[2], infos[4], infos[5] });
        Assert.Equal("second", Module1.ToNETString((char*)infos[0]));
        Assert.NotEqual(infos[0], infos[3]);

        // Traced: the first copy moves the 12 bytes at values[0..2] one int later, as memmove
        // would, so {1,2,3,4,5} becomes {1,1,2,3,5}. Copying values[1..2] onto values[0..1] gives
        // {1,2,2,3,5}. Copying values[0] to values[4] gives {1,2,2,3,1}. Copying values[3] to
        // values[2] gives {1,2,3,3,1}.
        int* values = stackalloc int[] { 1, 2, 3, 4, 5 };
        Module1.CopyRange((_mxCmdID*)values, (_mxCmdID*)(values + 3), (_mxCmdID*)(values + 1));
        Module1.CopyTreeItemPointers((CmxuCreateNewTreeItem**)(values + 1), (CmxuCreateNewTreeItem**)(values + 3), (CmxuCreateNewTreeItem**)values);
        Module1.CopyViewInfoRange((CmxuViewCache.ViewInfo***)values, (CmxuViewCache.ViewInfo***)(values + 1), (CmxuViewCache.ViewInfo***)(values + 4));
        var last = Module1.CopyRange((CmxuNotifyTarget.BaseDispatch**)(values + 3), (CmxuNotifyTarget.BaseDispatch**)(values + 4), (CmxuNotifyTarget.BaseDispatch**)(values + 2));
        // A copy returns the end of its destination: one pointer written at values + 2 ends at
        // values + 3.
        Assert.True(last == (CmxuNotifyTarget.BaseDispatch**)(values + 3));
        Assert.Equal(new[] { 1, 2, 3, 3, 1 }, new[] { values[0], values[1], values[2], values[3], values[4] });
    }

    /// <summary>
    /// One zeroed node whose pointers at offsets 0, 4 and 8 all point at head.
    /// </summary>
    static int Node(int head, uint size)
    {
        int* node = (int*)Module1.AllocateElements(1, size, true);
        for (int i = 0; i < size / 4; i++)
            node[i] = 0;
        node[0] = node[1] = node[2] = head;
        return (int)node;
    }
    /// <summary>A left chain of nodes under the head, each with a right child.</summary>
    static int Chain(int head, uint size, int count)
    {
        int root = head;
        for (int i = 0; i < count; i++)
        {
            // Each new node's offset 0 takes the chain built so far, starting from the head, and
            // its offset 8 takes a fresh leaf. A chain of count nodes therefore makes 2 × count
            // allocations.
            int node = Node(head, size);
            *(int*)node = root;
            *(int*)(node + 8) = Node(head, size);
            root = node;
        }
        return root;
    }

    [Fact]
    public void TreesFreeEveryNodeAndValue()
    {
        std.lb* holder = Block<std.lb>(8);
        Module1.ConstructWithHead(holder, null);
        int head = *(int*)holder;
        // A fresh head points at itself from offsets 0, 4 and 8, and the short 0x101 at offset 12
        // sets bytes 12 and 13 to 1.
        Assert.Equal(new[] { head, head, head, 0x101 }, new[] { *(int*)head, *(int*)(head + 4), *(int*)(head + 8), *(short*)(head + 12) });
        // 2000 is the 1000 chain nodes plus their 1000 leaves, so the head is not freed, and its
        // byte 13 still reads 1.
        Assert.Equal(2000, Heap.Freed(() => { int root = Chain(head, 20, 1000); return () => Module1.EraseSubtree((std.kn*)holder, (std.la*)root); }));
        Assert.Equal(1, *(byte*)(head + 13));
        Module1.ReleaseNodeHolder(holder);

        // Each chain node, but not the leaves, gets a vector at offsets 32 (first) and 40 (storage
        // end) holding 1500 × 4 = 6000 bytes.
        std.GuidTree* guids = Block<std.GuidTree>(8);
        *(int*)guids = head = Node(0, 44);
        *(byte*)(head + 13) = 1;
        // 30 is 10 chain nodes, 10 leaves and 10 vector buffers; the leaves' zeroed vector fields
        // add nothing.
        Assert.Equal(30, Heap.Freed(() =>
        {
            int root = Chain(head, 44, 10);
            // Follows offset 0 down from the root until it meets the head, which the first chain
            // node points to.
            for (int node = root; node != head; node = *(int*)node)
            {
                *(void**)(node + 32) = Module1.AllocateElements(1500, 4, true);
                *(int*)(node + 40) = *(int*)(node + 32) + 6000;
            }
            return () => Module1.EraseGuidTreeNodes(guids, (std.GuidTreeNode*)root);
        }));

        std.qc* tree = Module1.InitializeTree(Block<std.qc>(8));
        // 500 nodes of 76 bytes plus their leaves: 1000 blocks.
        Assert.Equal(1000, Heap.Freed(() => { int root = Chain(*(int*)tree, 76, 500); return () => Module1.EraseSubtree((std.SelectedInfoMap*)tree, (std.SelectedInfoNode*)root); }));
        std.qd* other = Module1.InitializeTree(Block<std.qd>(8));
        // These frees of a single node and of several head nodes are checked only for completing.
        int single = Node(*(int*)other, 72);
        Module1.FreeNode((std.ItemIdMap*)other, (std.ItemIdNode*)single);
        Module1.FreeHeadNode((std.rd*)other);
        Module1.FreeHeadNode((std.rf*)tree);
        Module1.FreeHeadNode((std.ue*)Module1.InitializeTree(Block<std.sl>(8)));
        Module1.FreeHeadNode((std.ue*)Module1.InitializeTree(Block<std.sm>(8)));
    }

    [Fact]
    public void DequesPopFromEitherEnd()
    {
        // Only ints 3 and 4 change. A front pop raises int 3 by one and lowers int 4 by one, and a
        // back pop lowers int 4.
        int* deque = stackalloc int[] { 0, 0, 0, 4, 2 };
        Module1.DequePopFront((std.ku*)deque);
        Assert.Equal(new[] { 5, 1 }, new[] { deque[3], deque[4] });
        Module1.DequePopBack((std.ku*)deque);
        // Emptying the deque resets both ints to 0, not to 5 and 0.
        Assert.Equal(new[] { 0, 0 }, new[] { deque[3], deque[4] });
        deque[3] = 4; deque[4] = 2;
        Module1.DequePopFront((std.qi*)deque);
        Module1.DequePopFront((std.tm*)deque);
        // The first pop gives 5 and 1, and the second empties the deque, so both read 0.
        Assert.Equal(new[] { 0, 0 }, new[] { deque[3], deque[4] });
        deque[3] = 4; deque[4] = 2;
        Module1.DequePopBack((std.qi*)deque);
        // From 4 and 2, a back pop only lowers int 4.
        Assert.Equal(new[] { 4, 1 }, new[] { deque[3], deque[4] });
    }

    [Fact]
    public void ManagedRootsHoldTheirTargets()
    {
        // A fresh root has no target. Each free or destroy routine leaves the handle's int at 0.
        ViewInfoGcRoot* root = Module1.AllocViewInfoRoot(Block<ViewInfoGcRoot>(4));
        Assert.Null(Module1.GetViewInfoTarget(root));
        var view = new NationalInstruments.SignalExpress.UI.ViewInfo();
        Module1.SetViewInfoTarget(root, view);
        Assert.Same(view, Module1.GetViewInfoPointer(root));
        Module1.FreeViewInfoRoot(root);
        Assert.Equal(0, *(int*)root);
        ToolStripGcRoot* strip = Module1.AllocToolStripHandle(Block<ToolStripGcRoot>(4));
        var toolStrip = new NationalInstruments.SignalExpress.UI.mswToolStrip();
        Module1.SetToolStrip(strip, toolStrip);
        Assert.Same(toolStrip, Module1.GetToolStrip(strip));
        Assert.Same(toolStrip, Module1.ReadToolStrip(strip));
        Module1.FreeToolStripHandle(strip);
        BytesGcRoot* bytes = Module1.ConstructGcRoot(Block<BytesGcRoot>(4));
        byte[] data = { 1, 2 };
        Module1.SetGcRoot(bytes, data);
        Assert.Same(data, Module1.GetGcRoot(bytes));
        Module1.DestroyGcRoot(bytes);
        Assert.Equal(0, *(int*)bytes);
        var map = Block<msclr.delegate_map.@internal.delegate_proxy_factory>(8);
        var frame = Block<CmxuExplorerFrame>(720);
        var proxy = Module1.GetDelegateProxy(map, frame);
        // The same map and frame give the same proxy object on a second call.
        Assert.Same(proxy, Module1.GetDelegateProxy(map, frame));
    }
}
