/*
 * Provides the low-level helpers behind a notification and observer layer that uses 32-bit pointer
 * fields at fixed byte offsets. A notification record holds its target object at +4 and an item
 * identifier embedded from +12. Clone copies a record into a new heap block through the matching
 * Construct call, and Dispatch reads the fields back and calls one slot of the target's vtable.
 * Other helpers free vector, tree and deque storage, build and release _bstr_t data, keep a tool
 * strip reachable from native memory through a GCHandle slot, and handle messages for the item
 * help windows. Many observer and Notify entry points return a fixed value or do nothing.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using NationalInstruments.SignalExpress.UI;

internal partial class Module1
{
    /// <summary>
    /// Negative, as every COM failure HRESULT is. The observer methods below return it without
    /// reading any of their arguments.
    /// </summary>
    private const int HResultNotImplemented = -2147467263;
    /// <summary>
    /// Generic failure HRESULT. SetNotifyList, SetQueueableJobEnumerator and GetDockableFrame
    /// return it.
    /// </summary>
    private const int HResultFail = -2147467259;
    /// <summary>
    /// Raised through _com_issue_error when ConstructBstr cannot allocate its 12-byte data block.
    /// </summary>
    private const int HResultOutOfMemory = -2147024882;

    /// <summary>
    /// Iterators here are a single 32-bit node pointer. Converting one copies that word into target
    /// and returns target so calls can be chained. Every ToConstIterator overload below follows the
    /// same pattern.
    /// </summary>
    internal static unsafe std.nv* ToConstIterator(std.nw* source, std.nv* target)
    {
        *(int*)target = *(int*)source;
        return target;
    }

    /// <summary>
    /// Only the element storage is released, and first, last and end are zeroed. The vector
    /// structure itself is not freed.
    /// </summary>
    internal static unsafe void DestroyVector(std.nw* vector)
    {
        TidyVector(vector);
    }

    /// <summary>
    /// Same as the overload above. The TidyVector overload is chosen by the pointer type.
    /// </summary>
    internal static unsafe void DestroyVector(std.nx* vector)
    {
        TidyVector(vector);
    }

    [SecuritySafeCritical]
    internal static unsafe mswToolStrip GetToolStrip(ToolStripGcRoot* handleSlot)
    {
        // The slot holds the GCHandle as a 4-byte int, and FromIntPtr rebuilds the handle from it
        // without allocating. Target is null until SetToolStrip stores an object. The cast throws
        // InvalidCastException if the handle holds some other type.
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)handleSlot));
        return (mswToolStrip)handle.Target;
    }

    /// <summary>
    /// Its body is identical to GetToolStrip.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe mswToolStrip ReadToolStrip(ToolStripGcRoot* handleSlot)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)handleSlot));
        return (mswToolStrip)handle.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe ToolStripGcRoot* SetToolStrip(ToolStripGcRoot* handleSlot, mswToolStrip toolStrip)
    {
        // The existing handle is retargeted, so the slot value stays the same and no free or
        // reallocation is needed. The slot must already hold a live handle from
        // AllocToolStripHandle.
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)handleSlot));
        handle.Target = toolStrip;
        return handleSlot;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeToolStripHandle(ToolStripGcRoot* handleSlot)
    {
        // Freeing the handle lets the tool strip be collected. Zeroing the slot afterwards means
        // the freed handle value is not left behind. A later FromIntPtr on the zeroed slot throws
        // InvalidOperationException, so allocate again before any further use.
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)handleSlot));
        handle.Free();
        *(int*)handleSlot = 0;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe ToolStripGcRoot* AllocToolStripHandle(ToolStripGcRoot* handleSlot)
    {
        // The handle is allocated with no target; SetToolStrip supplies the object later. ToInt32
        // packs it into the 4-byte slot that the other methods read back.
        IntPtr handle = GCHandle.ToIntPtr(GCHandle.Alloc(null));
        *(int*)handleSlot = handle.ToInt32();
        return handleSlot;
    }

    internal static unsafe void TidyVector(std.nw* vector)
    {
        // Vector layout is first at +0, last at +4 and end of capacity at +8. A vector with no
        // storage has first zero and is skipped.
        uint first = (uint)(*(int*)vector);
        if (first != 0u)
        {
            // The count is the capacity in 20-byte elements, not the number in use. For example, a
            // first of 0x1000 and an end of 0x103C gives 60 / 20 = 3. Zeroing all three fields
            // afterwards turns a second call into a no-op.
            DeallocateElements((void*)first, (uint)((*(int*)((byte*)vector + 8) - (int)first) / 20), 20u);
            *(int*)vector = 0;
            *(int*)((byte*)vector + 4) = 0;
            *(int*)((byte*)vector + 8) = 0;
        }
    }

    /// <summary>
    /// Returns 0 for any count, names or ids without reading them. Every InvokeCallback overload in
    /// this file does the same.
    /// </summary>
    internal static unsafe int InvokeCallback(oa* callback, uint count, char** names, uint* ids)
    {
        return 0;
    }

    internal static unsafe int InvokeCallback(ob* callback, uint count, char** names, uint* ids)
    {
        return 0;
    }

    internal static unsafe int InvokeCallback(oc* callback, uint count, char** names, uint* ids)
    {
        return 0;
    }

    internal static unsafe _mxCmdID* CopyRange(_mxCmdID* first, _mxCmdID* last, _mxCmdID* dest)
    {
        // The byte distance between the pointers is used directly, so elements are copied bitwise
        // with no per-element copy logic.
        uint byteCount = (uint)((byte*)last - (byte*)first);
        // memmove tolerates overlapping source and destination ranges.
        memmove((void*)dest, (void*)first, byteCount);
        // Returns one past the last byte written. For example, 24 bytes copied returns dest + 24.
        return (_mxCmdID*)((byte*)dest + byteCount);
    }

    internal static unsafe _bstr_t* ConstructBstr(_bstr_t* target, sbyte* text)
    {
        // The data block is 12 bytes: the wide BSTR at +0, a cached narrow copy at +4 that starts
        // null, and a reference count at +8 that starts at 1.
        _bstr_t.Data_t* data = (_bstr_t.Data_t*)@new(12u);
        bool constructed = false;
        _bstr_t.Data_t* result = null;
        // If ConvertStringToBSTR throws, constructed stays false and finally frees the block
        // before the exception leaves. In that case target is never written.
        try
        {
            if (data != null)
            {
                *(int*)((byte*)data + 4) = 0;
                *(int*)((byte*)data + 8) = 1;
                *(int*)data = ConvertStringToBSTR(text);
                result = data;
            }
            // This is set even when @new returned null. The finally then skips delete, and result
            // stays null for the check below.
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*)data, 12u);
            }
        }
        *(int*)target = (int)result;
        // target has already been set to null by this point. So when the out-of-memory error is
        // raised, the caller's wrapper holds no dangling block.
        if (result == null)
        {
            _com_issue_error(HResultOutOfMemory);
        }
        return target;
    }

    internal static unsafe void DestroyBstr(_bstr_t* target)
    {
        // The data block is shared through its count, so it is released through BstrDataRelease
        // rather than freed directly. Clearing the pointer makes a repeated destroy do nothing.
        uint data = (uint)(*(int*)target);
        if (data != 0u)
        {
            BstrDataRelease(data);
            *(int*)target = 0;
        }
    }

    internal static unsafe void FreeBstrData(_bstr_t.Data_t* data)
    {
        // The wide string at +0 is freed with SysFreeString. The narrow copy at +4 is freed with
        // DeleteArray.
        uint wideText = (uint)(*(int*)data);
        if (wideText != 0u)
        {
            SysFreeString(wideText);
            *(int*)data = 0;
        }
        // Each pointer is zeroed after freeing and null ones are skipped, so a second call is
        // harmless. The block itself and its count at +8 are left untouched.
        uint narrowText = (uint)(*(int*)((byte*)data + 4));
        if (narrowText != 0u)
        {
            DeleteArray(narrowText);
            *(int*)((byte*)data + 4) = 0;
        }
    }

    /// <summary>
    /// Its body is empty, so no timing fields are set here.
    /// </summary>
    internal static unsafe void InitializeTiming(CniTiming* timing)
    {
    }

    internal static unsafe int ObserverLaunchWizard(CmxuMaxObserver* observer, __MIDL___MIDL_itf_MxProviderInterface_0000_0000_0032 wizard, char* systemContext, char* miscParams)
    {
        // The wizard is not started, and callers get a COM failure code.
        return HResultNotImplemented;
    }

    internal static unsafe int ObserverExecuteQueueableJob(CmxuMaxObserver* observer, ImxQueueableJob* job)
    {
        // The job is not run or queued.
        return HResultNotImplemented;
    }

    internal static unsafe int ObserverSendMessage(CmxuMaxObserver* observer, __MIDL___MIDL_itf_niim_0000_0000_0001* objectID, int activeViewsOnly, int asynchronous, uint msg, uint param1, uint param2)
    {
        // No message is sent, whether synchronous or asynchronous.
        return HResultNotImplemented;
    }

    internal static unsafe void RegisterTimingCleanup()
    {
        // CleanupTiming is registered with _atexit_m so that it runs at exit. Its body is empty,
        // so nothing beyond the registration happens.
        _atexit_m((delegate*<void>)&CleanupTiming);
    }

    internal static void CleanupTiming()
    {
    }

    internal static unsafe int ObserverSetObjectText(CmxuMaxObserver* observer, _GUID id, uint index, char* text)
    {
        // The object text is not stored.
        return HResultNotImplemented;
    }

    internal static unsafe int ObserverGetObjectStatusBar(CmxuMaxObserver* observer, _GUID id, ImxStatusbarSite** statusBar)
    {
        // The statusBar out-parameter is not written, so it keeps whatever the caller put there.
        return HResultNotImplemented;
    }

    internal static unsafe int ObserverSetNotifyList(CmxuMaxObserver* observer, _GUID* objectIDs, uint numIDs)
    {
        // The objectIDs array is not read, so no notify list is recorded.
        return HResultFail;
    }

    internal static unsafe int ObserverSetQueueableJobEnumerator(CmxuMaxObserver* observer, IEnumNIIM* enumerator)
    {
        // The enumerator is ignored.
        return HResultFail;
    }

    internal static unsafe int EnsureIconLoaded()
    {
        // The icon is loaded once and reused from CachedIcon. If LoadImageW returns null, the
        // cache stays null and the next call tries again.
        if (CachedIcon == null)
        {
            // The 16 by 16 icon is looked up with the same resource id in the module found by
            // AfxFindResourceHandle.
            CachedIcon = (HICON__*)LoadImageW(AfxFindResourceHandle(11000, 3), 11000, 1u, 16, 16, 32768u);
        }
        // Returns 1 whether or not the load succeeded.
        return 1;
    }

    internal static unsafe int ObserverGetDockableFrame(CmxuMaxObserver* observer, ImxToolbar* toolbar, HWND__** wnd)
    {
        // The wnd out-parameter is not written.
        return HResultFail;
    }

    internal static unsafe std.oo* ToConstIterator(std.oq* source, std.oo* target)
    {
        *(int*)target = *(int*)source;
        return target;
    }

    internal static unsafe std.os* ToConstIterator(std.ot* source, std.os* target)
    {
        *(int*)target = *(int*)source;
        return target;
    }

    internal static unsafe void FreeHeadNode(std.ou* tree)
    {
        // Only the head node, whose pointer is stored at +0, is released, with a node size of 12
        // bytes.
        DeallocateElements((void*)*(int*)tree, 1u, 12u);
    }

    internal static unsafe void FreeHeadNode(std.ox* tree)
    {
        // Same as above, with 28-byte nodes.
        DeallocateElements((void*)*(int*)tree, 1u, 28u);
    }

    internal static unsafe std.of* ToConstIterator(std.ot* source, std.of* target)
    {
        *(int*)target = *(int*)source;
        return target;
    }

    internal static unsafe void EraseSubtree(std.oq* tree, std.ow* rootNode)
    {
        std.ow* node = rootNode;
        // In the node layout, the left child is at +0, the right child at +8, and a flag byte at
        // +13 is nonzero for the head sentinel. The loop stops when it reaches the sentinel, so
        // starting on it frees nothing.
        while (*((sbyte*)node + 13) == 0)
        {
            // The right subtree is handled by recursion and the left spine by the loop. Recursion
            // depth therefore grows only with the number of right links on a path.
            EraseSubtree(tree, *(std.ow**)((byte*)node + 8));
            // The left link is read before the node is freed on the next line, so the walk never
            // touches freed memory.
            node = *(std.ow**)node;
            // rootNode still points at the current node here, because node has already moved on to
            // the left child.
            DeallocateElements((void*)rootNode, 1u, 28u);
            rootNode = node;
        }
    }

    internal static unsafe int InvokeCallback(pg* callback, uint count, char** names, uint* ids)
    {
        return 0;
    }

    internal static unsafe int InvokeCallback(ph* callback, uint count, char** names, uint* ids)
    {
        return 0;
    }

    internal static unsafe int InvokeCallback(pi* callback, uint count, char** names, uint* ids)
    {
        return 0;
    }

    internal static unsafe uint ReleaseObserver(pi* observer)
    {
        // Forwards to ObserverRelease and returns the count it reports.
        return ObserverRelease((CmxuMaxObserver*)observer);
    }

    internal static unsafe void DestroyMaxApp(CmxMaxApp* app)
    {
        // Destruction is delegated to DestroyCmxApp through a cast to the base type.
        DestroyCmxApp((CmxApp*)app);
    }

    internal static unsafe AFX_MSGMAP* GetMessageMap(CmxuDispatchWnd* window)
    {
        // Returns the static MFC message map that routes messages for the dispatch window.
        return DispatchWndMessageMap();
    }

    /// <summary>
    /// Nothing runs after the window's final nonclient message.
    /// </summary>
    internal static unsafe void PostNcDestroy(CmxuDispatchWnd* window)
    {
    }

    internal static unsafe void DestroySelectedInfo(CmxuNotifyTarget.NotifySelectedInfo* info)
    {
        // Only the identifier at the start of the info block is released; the block itself is not
        // freed.
        NIIMCleanup((__MIDL___MIDL_itf_niim_0000_0000_0001*)info);
    }

    /// <summary>
    /// This method and every Notify method through NotifySetActiveViewHelp have empty bodies. A
    /// target that uses them ignores each notification.
    /// </summary>
    internal static unsafe void NotifyBeginBatch(CmxuNotifyTarget* target)
    {
    }

    internal static unsafe void NotifyEndBatch(CmxuNotifyTarget* target)
    {
    }

    internal static unsafe void NotifyAddItem(CmxuNotifyTarget* target, __MIDL___MIDL_itf_niim_0000_0000_0001* id)
    {
    }

    internal static unsafe void NotifyAddItem(CmxuNotifyTarget* target, ImxItemUI* item)
    {
    }

    internal static unsafe void NotifyRemoveItem(CmxuNotifyTarget* target, __MIDL___MIDL_itf_niim_0000_0000_0001* id)
    {
    }

    internal static unsafe void NotifyRemovingItem(CmxuNotifyTarget* target, __MIDL___MIDL_itf_niim_0000_0000_0001* id)
    {
    }

    internal static unsafe void NotifyItemAttributesChanged(CmxuNotifyTarget* target, __MIDL___MIDL_itf_niim_0000_0000_0001* id, uint attrCount, uint* attributes)
    {
    }

    internal static unsafe void NotifyItemAttributesRemoved(CmxuNotifyTarget* target, __MIDL___MIDL_itf_niim_0000_0000_0001* id, uint numAttributes, uint* attributeIDs)
    {
    }

    internal static unsafe void NotifyItemSelected(CmxuNotifyTarget* target, __MIDL___MIDL_itf_niim_0000_0000_0001* currentItem, HWND__* context, [MarshalAs(UnmanagedType.U1)] bool immediateDelay)
    {
    }

    internal static unsafe void NotifyDelayedSelected(CmxuNotifyTarget* target, __MIDL___MIDL_itf_niim_0000_0000_0001* currentItem, HWND__* context)
    {
    }

    internal static unsafe void NotifySelectionChanged(CmxuNotifyTarget* target, HWND__* context, gz* prevSelectedItem, ik* prevSelected, gz* newlySelectedItem, ik* newlySelected)
    {
    }

    internal static unsafe void NotifyItemActivated(CmxuNotifyTarget* target, __MIDL___MIDL_itf_niim_0000_0000_0001* item, HWND__* context)
    {
    }

    internal static unsafe void NotifyContextChanged(CmxuNotifyTarget* target, HWND__* context)
    {
    }

    internal static unsafe void NotifyUpdateUI(CmxuNotifyTarget* target, __MIDL___MIDL_itf_niim_0000_0000_0001* id, uint action, _GUID* extraData, uint data)
    {
    }

    internal static unsafe void NotifyUpdateItemViews(CmxuNotifyTarget* target, __MIDL___MIDL_itf_niim_0000_0000_0001* id, HWND__* context, HWND__* sibling, uint msg, uint param1, uint param2)
    {
    }

    internal static unsafe void NotifySetActiveHelp(CmxuNotifyTarget* target, __MIDL___MIDL_itf_niim_0000_0000_0001* id, HWND__* context, __MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016 type, std.wstring* helpPath, uint helpContextID)
    {
    }

    internal static unsafe void NotifySetActiveViewHelp(CmxuNotifyTarget* target, __MIDL___MIDL_itf_niim_0000_0000_0001* id, _mxViewID viewID, HWND__* context, __MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016 type, std.wstring* helpPath, uint helpContextID)
    {
    }

    internal static unsafe void Dispatch(CmxuNotifyTarget.NotifyBeginChangesMXSDispatch* dispatch)
    {
        // Both begin-changes records pass the target at +4 and the 32-bit value at +12 to
        // TargetBeginChanges. In these records +12 is read as an integer, not as an embedded
        // identifier.
        TargetBeginChanges(*(int*)((byte*)dispatch + 4), (uint)(*(int*)((byte*)dispatch + 12)));
    }

    internal static unsafe void Dispatch(CmxuNotifyTarget.NotifyBeginChangesUIDispatch* dispatch)
    {
        TargetBeginChanges(*(int*)((byte*)dispatch + 4), (uint)(*(int*)((byte*)dispatch + 12)));
    }

    internal static unsafe void Dispatch(CmxuNotifyTarget.NotifyAddItemDispatch* dispatch)
    {
        // The first word of the target is its vtable, and slot 2 is called with the target and the
        // address of the identifier inside the record. The record must stay alive for the call.
        // The slots used by the Dispatch methods here (2, 3, 4, 5, 6, 9, 13 to 16) match the
        // zero-based positions of the Notify methods declared above, counting NotifyBeginBatch as
        // 0.
        int target = *(int*)((byte*)dispatch + 4);
        ((delegate*<int, __MIDL___MIDL_itf_niim_0000_0000_0001*, void>)(*(void***)target)[2])(target, (__MIDL___MIDL_itf_niim_0000_0000_0001*)((byte*)dispatch + 12));
    }

    internal static unsafe CmxuNotifyTarget.BaseDispatch* Clone(CmxuNotifyTarget.NotifyAddItemDispatch* source)
    {
        // The 64-byte size covers the 12-byte header plus the identifier that runs up to +64.
        CmxuNotifyTarget.NotifyAddItemDispatch* copy = (CmxuNotifyTarget.NotifyAddItemDispatch*)@new(64u);
        bool constructed = false;
        CmxuNotifyTarget.NotifyAddItemDispatch* result = null;
        try
        {
            // If @new returns null, null is returned without throwing, so callers must check for
            // it.
            if (copy != null)
            {
                result = ConstructAddItemDispatch(copy, (__MIDL___MIDL_itf_niim_0000_0000_0001*)((byte*)source + 12));
            }
            // constructed stays false only if ConstructAddItemDispatch throws. In that case
            // finally frees the raw block, and the exception continues.
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*)copy, 64u);
            }
        }
        return (CmxuNotifyTarget.BaseDispatch*)result;
    }

    internal static unsafe void Dispatch(CmxuNotifyTarget.NotifyAddItemInterfaceDispatch* dispatch)
    {
        // In this record +12 holds an ImxItemUI pointer instead of an embedded identifier, which
        // is why the record is only 16 bytes. Slot 3 is called.
        int target = *(int*)((byte*)dispatch + 4);
        ((delegate*<int, ImxItemUI*, void>)(*(void***)target)[3])(target, (ImxItemUI*)(*(int*)((byte*)dispatch + 12)));
    }

    internal static unsafe CmxuNotifyTarget.BaseDispatch* Clone(CmxuNotifyTarget.NotifyAddItemInterfaceDispatch* source)
    {
        CmxuNotifyTarget.NotifyAddItemInterfaceDispatch* copy = (CmxuNotifyTarget.NotifyAddItemInterfaceDispatch*)@new(16u);
        bool constructed = false;
        CmxuNotifyTarget.NotifyAddItemInterfaceDispatch* result = null;
        try
        {
            if (copy != null)
            {
                // The stored pointer is passed on as a 32-bit value.
                result = ConstructAddItemInterfaceDispatch(copy, *(int*)((byte*)source + 12));
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*)copy, 16u);
            }
        }
        return (CmxuNotifyTarget.BaseDispatch*)result;
    }

    internal static unsafe void Dispatch(CmxuNotifyTarget.NotifyRemoveItemDispatch* dispatch)
    {
        // Slot 4 is called with the embedded identifier.
        int target = *(int*)((byte*)dispatch + 4);
        ((delegate*<int, __MIDL___MIDL_itf_niim_0000_0000_0001*, void>)(*(void***)target)[4])(target, (__MIDL___MIDL_itf_niim_0000_0000_0001*)((byte*)dispatch + 12));
    }

    internal static unsafe CmxuNotifyTarget.BaseDispatch* Clone(CmxuNotifyTarget.NotifyRemoveItemDispatch* source)
    {
        // Same allocation and cleanup pattern as the add-item clone, with a 64-byte record.
        CmxuNotifyTarget.NotifyRemoveItemDispatch* copy = (CmxuNotifyTarget.NotifyRemoveItemDispatch*)@new(64u);
        bool constructed = false;
        CmxuNotifyTarget.NotifyRemoveItemDispatch* result = null;
        try
        {
            if (copy != null)
            {
                result = ConstructRemoveItemDispatch(copy, (__MIDL___MIDL_itf_niim_0000_0000_0001*)((byte*)source + 12));
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*)copy, 64u);
            }
        }
        return (CmxuNotifyTarget.BaseDispatch*)result;
    }

    internal static unsafe void Dispatch(CmxuNotifyTarget.NotifyRemovingItemDispatch* dispatch)
    {
        // Slot 5 is called.
        int target = *(int*)((byte*)dispatch + 4);
        ((delegate*<int, __MIDL___MIDL_itf_niim_0000_0000_0001*, void>)(*(void***)target)[5])(target, (__MIDL___MIDL_itf_niim_0000_0000_0001*)((byte*)dispatch + 12));
    }

    internal static unsafe CmxuNotifyTarget.BaseDispatch* Clone(CmxuNotifyTarget.NotifyRemovingItemDispatch* source)
    {
        // Same 64-byte layout as the remove record.
        CmxuNotifyTarget.NotifyRemovingItemDispatch* copy = (CmxuNotifyTarget.NotifyRemovingItemDispatch*)@new(64u);
        bool constructed = false;
        CmxuNotifyTarget.NotifyRemovingItemDispatch* result = null;
        try
        {
            if (copy != null)
            {
                result = ConstructRemovingItemDispatch(copy, (__MIDL___MIDL_itf_niim_0000_0000_0001*)((byte*)source + 12));
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*)copy, 64u);
            }
        }
        return (CmxuNotifyTarget.BaseDispatch*)result;
    }

    internal static unsafe void Dispatch(CmxuNotifyTarget.NotifyItemAttributeChangeDispatch* dispatch)
    {
        // Slot 6 is called. The attribute count at +64 and the array pointer at +68 are passed as
        // read from the record.
        int target = *(int*)((byte*)dispatch + 4);
        ((delegate*<int, __MIDL___MIDL_itf_niim_0000_0000_0001*, uint, uint*, void>)(*(void***)target)[6])(target, (__MIDL___MIDL_itf_niim_0000_0000_0001*)((byte*)dispatch + 12), (uint)(*(int*)((byte*)dispatch + 64)), (uint*)(*(int*)((byte*)dispatch + 68)));
    }

    internal static unsafe CmxuNotifyTarget.BaseDispatch* Clone(CmxuNotifyTarget.NotifyItemAttributeChangeDispatch* source)
    {
        // 72 bytes: the identifier up to +64, then the count and the pointer.
        CmxuNotifyTarget.NotifyItemAttributeChangeDispatch* copy = (CmxuNotifyTarget.NotifyItemAttributeChangeDispatch*)@new(72u);
        bool constructed = false;
        CmxuNotifyTarget.NotifyItemAttributeChangeDispatch* result = null;
        try
        {
            if (copy != null)
            {
                result = ConstructItemAttributeChangeDispatch(copy, (__MIDL___MIDL_itf_niim_0000_0000_0001*)((byte*)source + 12), (uint)(*(int*)((byte*)source + 64)), *(int*)((byte*)source + 68));
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*)copy, 72u);
            }
        }
        return (CmxuNotifyTarget.BaseDispatch*)result;
    }

    internal static unsafe void Dispatch(CmxuNotifyTarget.NotifyItemSelectedDispatch* dispatch)
    {
        // This record goes through TargetItemSelected rather than a vtable slot. The context
        // window is at +64, and the byte at +68 becomes true when nonzero.
        TargetItemSelected(*(int*)((byte*)dispatch + 4), (__MIDL___MIDL_itf_niim_0000_0000_0001*)((byte*)dispatch + 12), *(int*)((byte*)dispatch + 64), *((byte*)dispatch + 68) != 0);
    }

    internal static unsafe CmxuNotifyTarget.BaseDispatch* Clone(CmxuNotifyTarget.NotifyItemSelectedDispatch* source)
    {
        // 72 bytes: the identifier, the window handle, and a flag byte padded to 4.
        CmxuNotifyTarget.NotifyItemSelectedDispatch* copy = (CmxuNotifyTarget.NotifyItemSelectedDispatch*)@new(72u);
        bool constructed = false;
        CmxuNotifyTarget.NotifyItemSelectedDispatch* result = null;
        try
        {
            if (copy != null)
            {
                result = ConstructItemSelectedDispatch(copy, (__MIDL___MIDL_itf_niim_0000_0000_0001*)((byte*)source + 12), *(int*)((byte*)source + 64), *((byte*)source + 68) != 0);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*)copy, 72u);
            }
        }
        return (CmxuNotifyTarget.BaseDispatch*)result;
    }

    internal static unsafe void Dispatch(CmxuNotifyTarget.NotifyDelayedSelectedDispatch* dispatch)
    {
        // Slot 9 is called with the context window stored at +64.
        int target = *(int*)((byte*)dispatch + 4);
        ((delegate*<int, __MIDL___MIDL_itf_niim_0000_0000_0001*, HWND__*, void>)(*(void***)target)[9])(target, (__MIDL___MIDL_itf_niim_0000_0000_0001*)((byte*)dispatch + 12), (HWND__*)(*(int*)((byte*)dispatch + 64)));
    }

    internal static unsafe void DispatchWindow(CmxuNotifyTarget.NotifyDelayedSelectedDispatch* dispatch, CmxuDispatchWnd* targetWnd)
    {
        // The record is forwarded only when the dispatch window (handle at +32 of targetWnd) and
        // the context window are owned by the same thread; otherwise it is dropped.
        // GetWindowThreadProcessId returns 0 for an invalid handle, so two invalid handles compare
        // equal and the record is still forwarded.
        if (GetWindowThreadProcessId(*(int*)((byte*)targetWnd + 32), 0) == GetWindowThreadProcessId(*(int*)((byte*)dispatch + 64), 0))
        {
            DispatchWindow((CmxuNotifyTarget.BaseDispatch*)dispatch, targetWnd);
        }
    }

    internal static unsafe CmxuNotifyTarget.BaseDispatch* Clone(CmxuNotifyTarget.NotifyDelayedSelectedDispatch* source)
    {
        // 68 bytes: the identifier plus one window handle.
        CmxuNotifyTarget.NotifyDelayedSelectedDispatch* copy = (CmxuNotifyTarget.NotifyDelayedSelectedDispatch*)@new(68u);
        bool constructed = false;
        CmxuNotifyTarget.NotifyDelayedSelectedDispatch* result = null;
        try
        {
            if (copy != null)
            {
                result = ConstructDelayedSelectedDispatch(copy, (__MIDL___MIDL_itf_niim_0000_0000_0001*)((byte*)source + 12), *(int*)((byte*)source + 64));
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*)copy, 68u);
            }
        }
        return (CmxuNotifyTarget.BaseDispatch*)result;
    }

    internal static unsafe void Dispatch(CmxuNotifyTarget.NotifyUpdateUIDispatch* dispatch)
    {
        // Field order differs from argument order. The action at +64 is passed first, then the
        // GUID pointer at +72, then the data at +68.
        int target = *(int*)((byte*)dispatch + 4);
        ((delegate*<int, __MIDL___MIDL_itf_niim_0000_0000_0001*, uint, _GUID*, uint, void>)(*(void***)target)[13])(target, (__MIDL___MIDL_itf_niim_0000_0000_0001*)((byte*)dispatch + 12), (uint)(*(int*)((byte*)dispatch + 64)), (_GUID*)(*(int*)((byte*)dispatch + 72)), (uint)(*(int*)((byte*)dispatch + 68)));
    }

    internal static unsafe CmxuNotifyTarget.BaseDispatch* Clone(CmxuNotifyTarget.NotifyUpdateUIDispatch* source)
    {
        // 76 bytes. The constructor receives the fields in the same action, GUID, data order that
        // the dispatch passes them.
        CmxuNotifyTarget.NotifyUpdateUIDispatch* copy = (CmxuNotifyTarget.NotifyUpdateUIDispatch*)@new(76u);
        bool constructed = false;
        CmxuNotifyTarget.NotifyUpdateUIDispatch* result = null;
        try
        {
            if (copy != null)
            {
                result = ConstructUpdateUIDispatch(copy, (__MIDL___MIDL_itf_niim_0000_0000_0001*)((byte*)source + 12), (uint)(*(int*)((byte*)source + 64)), *(int*)((byte*)source + 72), (uint)(*(int*)((byte*)source + 68)));
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*)copy, 76u);
            }
        }
        return (CmxuNotifyTarget.BaseDispatch*)result;
    }

    internal static unsafe void Dispatch(CmxuNotifyTarget.NotifyUpdateItemViewsDispatch* dispatch)
    {
        // Slot 14 is called with two window handles at +64 and +68, a message at +72, and two
        // parameters at +76 and +80.
        int target = *(int*)((byte*)dispatch + 4);
        ((delegate*<int, __MIDL___MIDL_itf_niim_0000_0000_0001*, HWND__*, HWND__*, uint, uint, uint, void>)(*(void***)target)[14])(target, (__MIDL___MIDL_itf_niim_0000_0000_0001*)((byte*)dispatch + 12), (HWND__*)(*(int*)((byte*)dispatch + 64)), (HWND__*)(*(int*)((byte*)dispatch + 68)), (uint)(*(int*)((byte*)dispatch + 72)), (uint)(*(int*)((byte*)dispatch + 76)), (uint)(*(int*)((byte*)dispatch + 80)));
    }

    internal static unsafe CmxuNotifyTarget.BaseDispatch* Clone(CmxuNotifyTarget.NotifyUpdateItemViewsDispatch* source)
    {
        // 84 bytes, ending just after the second parameter at +80.
        CmxuNotifyTarget.NotifyUpdateItemViewsDispatch* copy = (CmxuNotifyTarget.NotifyUpdateItemViewsDispatch*)@new(84u);
        bool constructed = false;
        CmxuNotifyTarget.NotifyUpdateItemViewsDispatch* result = null;
        try
        {
            if (copy != null)
            {
                result = ConstructUpdateItemViewsDispatch(copy, (__MIDL___MIDL_itf_niim_0000_0000_0001*)((byte*)source + 12), *(int*)((byte*)source + 64), *(int*)((byte*)source + 68), (uint)(*(int*)((byte*)source + 72)), (uint)(*(int*)((byte*)source + 76)), (uint)(*(int*)((byte*)source + 80)));
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*)copy, 84u);
            }
        }
        return (CmxuNotifyTarget.BaseDispatch*)result;
    }

    internal static unsafe void Dispatch(CmxuNotifyTarget.NotifySetActiveHelpDispatch* dispatch)
    {
        // The help path is a std.wstring embedded at +72 and passed by address. The help context
        // id follows it at +96, and slot 15 is called.
        int target = *(int*)((byte*)dispatch + 4);
        ((delegate*<int, __MIDL___MIDL_itf_niim_0000_0000_0001*, HWND__*, __MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016, std.wstring*, uint, void>)(*(void***)target)[15])(target, (__MIDL___MIDL_itf_niim_0000_0000_0001*)((byte*)dispatch + 12), (HWND__*)(*(int*)((byte*)dispatch + 64)), (__MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016)(*(int*)((byte*)dispatch + 68)), (std.wstring*)((byte*)dispatch + 72), (uint)(*(int*)((byte*)dispatch + 96)));
    }

    internal static unsafe CmxuNotifyTarget.BaseDispatch* Clone(CmxuNotifyTarget.NotifySetActiveHelpDispatch* source)
    {
        // 100 bytes, ending after the context id at +96.
        CmxuNotifyTarget.NotifySetActiveHelpDispatch* copy = (CmxuNotifyTarget.NotifySetActiveHelpDispatch*)@new(100u);
        bool constructed = false;
        CmxuNotifyTarget.NotifySetActiveHelpDispatch* result = null;
        try
        {
            if (copy != null)
            {
                result = ConstructSetActiveHelpDispatch(copy, (__MIDL___MIDL_itf_niim_0000_0000_0001*)((byte*)source + 12), *(int*)((byte*)source + 64), (__MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016)(*(int*)((byte*)source + 68)), (std.wstring*)((byte*)source + 72), (uint)(*(int*)((byte*)source + 96)));
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*)copy, 100u);
            }
        }
        return (CmxuNotifyTarget.BaseDispatch*)result;
    }

    internal static unsafe void Dispatch(CmxuNotifyTarget.NotifySetActiveViewHelpDispatch* dispatch)
    {
        // The view id is copied by value from +64 through +84. It is followed by the window at
        // +84, the type at +88, the wstring at +92 and the context id at +116, and slot 16 is
        // called.
        int target = *(int*)((byte*)dispatch + 4);
        ((delegate*<int, __MIDL___MIDL_itf_niim_0000_0000_0001*, _mxViewID, HWND__*, __MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016, std.wstring*, uint, void>)(*(void***)target)[16])(target, (__MIDL___MIDL_itf_niim_0000_0000_0001*)((byte*)dispatch + 12), *(_mxViewID*)((byte*)dispatch + 64), (HWND__*)(*(int*)((byte*)dispatch + 84)), (__MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016)(*(int*)((byte*)dispatch + 88)), (std.wstring*)((byte*)dispatch + 92), (uint)(*(int*)((byte*)dispatch + 116)));
    }

    internal static unsafe CmxuNotifyTarget.BaseDispatch* Clone(CmxuNotifyTarget.NotifySetActiveViewHelpDispatch* source)
    {
        // 120 bytes, ending after the context id at +116.
        CmxuNotifyTarget.NotifySetActiveViewHelpDispatch* copy = (CmxuNotifyTarget.NotifySetActiveViewHelpDispatch*)@new(120u);
        bool constructed = false;
        CmxuNotifyTarget.NotifySetActiveViewHelpDispatch* result = null;
        try
        {
            if (copy != null)
            {
                result = ConstructSetActiveViewHelpDispatch(copy, (__MIDL___MIDL_itf_niim_0000_0000_0001*)((byte*)source + 12), *(_mxViewID*)((byte*)source + 64), *(int*)((byte*)source + 84), (__MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016)(*(int*)((byte*)source + 88)), (std.wstring*)((byte*)source + 92), (uint)(*(int*)((byte*)source + 116)));
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*)copy, 120u);
            }
        }
        return (CmxuNotifyTarget.BaseDispatch*)result;
    }

    internal static unsafe std.qe* ToConstIterator(std.qg* source, std.qe* target)
    {
        *(int*)target = *(int*)source;
        return target;
    }

    internal static unsafe std.pt* ToConstIterator(std.qh* source, std.pt* target)
    {
        *(int*)target = *(int*)source;
        return target;
    }

    internal static unsafe void DequePopFront(std.qi* deque)
    {
        // Deque layout: the start offset of the first element is at +12 and the element count is
        // at +16.
        int* size = (int*)((byte*)deque + 16);
        int* offset = (int*)((byte*)deque + 12);
        *size = *size - 1;
        // For example, offset 5 with count 3 becomes offset 6 with count 2, while offset 5 with
        // count 1 becomes offset 0 with count 0, so an emptied deque starts again from offset 0.
        if (*size == 0)
        {
            *offset = 0;
        }
        else
        {
            *offset = *offset + 1;
        }
    }

    internal static unsafe std.ItemIdIterator* ToConstIterator(std.ItemIdMap* source, std.ItemIdIterator* target)
    {
        *(int*)target = *(int*)source;
        return target;
    }

    internal static unsafe std.SelectedInfoIterator* ToConstIterator(std.SelectedInfoMap* source, std.SelectedInfoIterator* target)
    {
        *(int*)target = *(int*)source;
        return target;
    }

    /// <summary>
    /// The head pointer at +0 and the size at +4 are cleared before AllocateHeadNode runs with the
    /// tree viewed through the head-allocation overload's type. The new head then replaces the zero
    /// at +0.
    /// </summary>
    internal static unsafe std.qd* InitializeTree(std.qd* tree)
    {
        *(int*)tree = 0;
        *(int*)((byte*)tree + 4) = 0;
        *(int*)tree = AllocateHeadNode((std.rd*)tree);
        return tree;
    }

    /// <summary>
    /// Same as above; this tree type uses a different head-allocation overload.
    /// </summary>
    internal static unsafe std.qc* InitializeTree(std.qc* tree)
    {
        *(int*)tree = 0;
        *(int*)((byte*)tree + 4) = 0;
        *(int*)tree = AllocateHeadNode((std.rf*)tree);
        return tree;
    }

    /// <summary>
    /// End is the last pointer at +4, while VectorBegin below reads first at +0.
    /// </summary>
    internal static unsafe std.qq* VectorEnd(std.qr* vector, std.qq* target)
    {
        *(int*)target = *(int*)((byte*)vector + 4);
        return target;
    }

    internal static unsafe std.qq* VectorBegin(std.qr* vector, std.qq* target)
    {
        *(int*)target = *(int*)vector;
        return target;
    }

    /// <summary>
    /// Releases the storage of a vector with 4-byte elements.
    /// </summary>
    internal static unsafe void DestroyVector(std.qr* vector)
    {
        TidyVector(vector);
    }

    internal static unsafe void FreeHeadNode(std.qs* tree)
    {
        DeallocateElements((void*)*(int*)tree, 1u, 12u);
    }

    /// <summary>
    /// The type has nothing to release, so the body is empty. DestroyEmpty below is the same.
    /// </summary>
    internal static unsafe void DestroyEmpty(std.qt* value)
    {
    }

    internal static unsafe void FreeHeadNode(std.qy* tree)
    {
        DeallocateElements((void*)*(int*)tree, 1u, 28u);
    }

    internal static unsafe void FreeHeadNode(std.rd* tree)
    {
        // 72 bytes, the same node size that the ItemIdMap EraseSubtree and FreeNode release.
        DeallocateElements((void*)*(int*)tree, 1u, 72u);
    }

    internal static unsafe void EraseSubtree(std.ItemIdMap* tree, std.ItemIdNode* rootNode)
    {
        std.ItemIdNode* node = rootNode;
        // Same walk as the EraseSubtree above.
        while (*((sbyte*)node + 13) == 0)
        {
            EraseSubtree(tree, *(std.ItemIdNode**)((byte*)node + 8));
            node = *(std.ItemIdNode**)node;
            std.ItemIdPair* value = (std.ItemIdPair*)((byte*)rootNode + 16);
            // Before the node is freed, the identifier in its stored pair is released. The pair is
            // at node + 16, and the identifier at pair + 4, which is node + 20.
            NIIMCleanup((__MIDL___MIDL_itf_niim_0000_0000_0001*)((byte*)value + 4));
            DeallocateElements((void*)rootNode, 1u, 72u);
            rootNode = node;
        }
    }

    internal static unsafe void FreeHeadNode(std.rf* tree)
    {
        // 76 bytes, matching the SelectedInfo nodes freed below.
        DeallocateElements((void*)*(int*)tree, 1u, 76u);
    }

    internal static unsafe void EraseSubtree(std.SelectedInfoMap* tree, std.SelectedInfoNode* rootNode)
    {
        std.SelectedInfoNode* node = rootNode;
        // Same walk as the other EraseSubtree methods, with 76-byte nodes.
        while (*((sbyte*)node + 13) == 0)
        {
            EraseSubtree(tree, *(std.SelectedInfoNode**)((byte*)node + 8));
            node = *(std.SelectedInfoNode**)node;
            std.SelectedInfoPair* value = (std.SelectedInfoPair*)((byte*)rootNode + 16);
            CmxuNotifyTarget.NotifySelectedInfo* info = (CmxuNotifyTarget.NotifySelectedInfo*)((byte*)value + 4);
            // This releases the same part of the info that DestroySelectedInfo releases.
            NIIMCleanup((__MIDL___MIDL_itf_niim_0000_0000_0001*)info);
            DeallocateElements((void*)rootNode, 1u, 76u);
            rootNode = node;
        }
    }

    internal static unsafe void TidyVector(std.qr* vector)
    {
        uint first = (uint)(*(int*)vector);
        if (first != 0u)
        {
            // Shifting right by 2 turns the byte capacity into a count of 4-byte elements. For
            // example, 32 bytes gives 8.
            DeallocateElements((void*)first, (uint)((int)((uint)(*(int*)((byte*)vector + 8)) - first) >> 2), 4u);
            *(int*)vector = 0;
            *(int*)((byte*)vector + 4) = 0;
            *(int*)((byte*)vector + 8) = 0;
        }
    }

    internal static unsafe void DestroyEmpty(std.rg* value)
    {
    }

    internal static unsafe void FreeContainerProxy(std.qz* container)
    {
        // Frees the 8-byte proxy at +0, then clears the pointer.
        DeallocateElements((void*)*(int*)container, 1u, 8u);
        *(int*)container = 0;
    }

    /// <summary>
    /// Like DequePopFront, but the start offset is only reset when the deque empties, never advanced.
    /// </summary>
    internal static unsafe void DequePopBack(std.qi* deque)
    {
        int* size = (int*)((byte*)deque + 16);
        *size = *size - 1;
        if (*size == 0)
        {
            *(int*)((byte*)deque + 12) = 0;
        }
    }

    internal static unsafe void EraseSubtree(std.qg* tree, std.qw* rootNode)
    {
        std.qw* node = rootNode;
        // Same walk as the other EraseSubtree methods, with 28-byte nodes.
        while (*((sbyte*)node + 13) == 0)
        {
            EraseSubtree(tree, *(std.qw**)((byte*)node + 8));
            node = *(std.qw**)node;
            DeallocateElements((void*)rootNode, 1u, 28u);
            rootNode = node;
        }
    }

    /// <summary>
    /// Nothing is released here.
    /// </summary>
    internal static unsafe void DestroyNodePointer(std.qx* allocator, std.qw** pointer)
    {
    }

    /// <summary>
    /// Stores the address of the caller's handle variable, not the handle value, so that variable
    /// must outlive the reference.
    /// </summary>
    internal static unsafe std.WindowReference* InitializeWindowReference(std.WindowReference* reference, HWND__** windowHandle)
    {
        *(int*)reference = (int)windowHandle;
        return reference;
    }

    /// <summary>
    /// Same bitwise memmove copy as the other CopyRange methods. For example, three 4-byte pointers
    /// copy 12 bytes and return dest + 12.
    /// </summary>
    internal static unsafe CmxuNotifyTarget.BaseDispatch*** CopyRange(CmxuNotifyTarget.BaseDispatch*** first, CmxuNotifyTarget.BaseDispatch*** last, CmxuNotifyTarget.BaseDispatch*** dest)
    {
        uint byteCount = (uint)((byte*)last - (byte*)first);
        memmove((void*)dest, (void*)first, byteCount);
        return (CmxuNotifyTarget.BaseDispatch***)((byte*)dest + byteCount);
    }

    internal static unsafe void FreeNode(std.ItemIdMap* tree, std.ItemIdNode* newNode)
    {
        // Releases one node the way EraseSubtree releases each node: the identifier at node + 20
        // first, then the 72-byte block.
        std.ItemIdPair* value = (std.ItemIdPair*)((byte*)newNode + 16);
        NIIMCleanup((__MIDL___MIDL_itf_niim_0000_0000_0001*)((byte*)value + 4));
        DeallocateElements((void*)newNode, 1u, 72u);
    }

    internal static unsafe void FreeNode(std.SelectedInfoMap* tree, std.SelectedInfoNode* newNode)
    {
        // The info at node + 20 is cleaned before the 76-byte block is freed.
        std.SelectedInfoPair* value = (std.SelectedInfoPair*)((byte*)newNode + 16);
        CmxuNotifyTarget.NotifySelectedInfo* info = (CmxuNotifyTarget.NotifySelectedInfo*)((byte*)value + 4);
        NIIMCleanup((__MIDL___MIDL_itf_niim_0000_0000_0001*)info);
        DeallocateElements((void*)newNode, 1u, 76u);
    }

    /// <summary>
    /// Copies pointer-sized elements the same way as the overload above.
    /// </summary>
    internal static unsafe CmxuNotifyTarget.BaseDispatch** CopyRange(CmxuNotifyTarget.BaseDispatch** first, CmxuNotifyTarget.BaseDispatch** last, CmxuNotifyTarget.BaseDispatch** dest)
    {
        uint byteCount = (uint)((byte*)last - (byte*)first);
        memmove((void*)dest, (void*)first, byteCount);
        return (CmxuNotifyTarget.BaseDispatch**)((byte*)dest + byteCount);
    }

    internal static unsafe AFX_MSGMAP* GetMessageMap(CmxuItemHelpBase* window)
    {
        // Returns the static MFC message map for the help base window.
        return HelpBaseMessageMap();
    }

    internal static unsafe int OnEraseBkgnd(CmxuItemHelpBase* window, CDC* pDC)
    {
        // Returns zero without painting, which tells Windows the background was not erased.
        return 0;
    }

    internal static unsafe void OnHelpNotify(CmxuItemHelpBase* window, tagNMHDR* header, int* result)
    {
        // The view at +132 takes priority. The view at +136 is notified only when +132 is zero,
        // and if both are zero nothing is sent. The header and result arguments are not used.
        uint primaryView = (uint)(*(int*)((byte*)window + 132));
        if (primaryView != 0u)
        {
            SendHelpNotify(primaryView);
        }
        else
        {
            uint secondaryView = (uint)(*(int*)((byte*)window + 136));
            if (secondaryView != 0u)
            {
                SendSecondaryHelpNotify(secondaryView);
            }
        }
    }

    internal static unsafe void OnShowWindow(CmxuItemHelpBase* window, int bShow, uint nStatus)
    {
        // Default hands the current message to the window's default handling.
        Default((CWnd*)window);
    }

    internal static unsafe void OnSetFocus(CmxuItemHelpBase* window, CWnd* pOldWnd)
    {
        // Focus is passed to the child window stored at +128. If there is none, focus stays where
        // Windows put it.
        uint child = (uint)(*(int*)((byte*)window + 128));
        if (child != 0u)
        {
            SetFocus(child);
        }
    }

    internal static unsafe AFX_MSGMAP* GetMessageMap(CmxuItemHelpFloatingFrame* frame)
    {
        // Returns the message map for the floating help frame.
        return HelpFrameMessageMap();
    }

    internal static unsafe void PostNcDestroy(CmxuItemHelpFloatingFrame* frame)
    {
        // Forwards to the help-base PostNcDestroy through a base-type cast.
        PostNcDestroy((CmxuItemHelpBase*)frame);
    }

    internal static unsafe void OnActivateApp(CmxuItemHelpFloatingFrame* frame, int bActive, uint dwThreadID)
    {
        // Only the default handling runs.
        Default((CWnd*)frame);
    }

    internal static unsafe AFX_MSGMAP* GetMessageMap(CmxuItemHelpPane* pane)
    {
        // Returns the message map for the help pane.
        return HelpPaneMessageMap();
    }

    internal static unsafe void OnHelpNotify(CmxuItemHelpPane* pane, tagNMHDR* header, int* result)
    {
        // Toggles the pane using the value at +148 together with the pane itself. The header
        // argument is ignored.
        TogglePane(*(int*)((byte*)pane + 148), pane);
    }

    internal static unsafe AFX_MSGMAP* GetMessageMap(CmxuItemHelpWnd* window)
    {
        // Returns the message map for the help window.
        return HelpWndMessageMap();
    }
}
