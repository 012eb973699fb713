/*
 * Builds the dispatches that carry one item event to a notify target, and the window path that
 * delivers them on another thread. Each Construct* call writes its kind's vtable, clears the
 * target word and the word after it, stores the item (as a copied ID or a pointer), then fills the
 * kind's own fields. DispatchWindow posts a clone, or the original when the kind has no Clone, as
 * WM_NOTIFYDISPATCH to a dispatch window. DispatchWndOnDispatch then supplies the window's notify
 * target if none was set, runs the kind's Dispatch, and deletes what it owns. The file also
 * allocates and sets up the 20-byte item bars and their managed tool strips.
 */
using System;
using NationalInstruments.SignalExpress.UI;

internal partial class Module1
{
    // Dispatches: +0 vtable (Dispatch, Clone, DispatchWindow), +4 the notify target, +12 the item
    // ID (52 bytes), then the fields of the kind from +64. A dispatch window keeps its notify
    // target at +128; a notify target's vtable holds the Notify* methods in their order.
    internal const uint WM_NOTIFYDISPATCH = 0x8001;
    /// <summary>
    /// Every dispatch vtable has three slots. A zero third argument puts the shared DispatchWindow
    /// in the last slot, and a zero Clone stays zero, which DispatchWindow reads as "post the
    /// original".
    /// </summary>
    unsafe static void** DispatchVtable(nint dispatch, nint clone, nint dispatchWindow)
    {
        return AfxMakeVtable(dispatch, clone, dispatchWindow != 0 ? dispatchWindow : (nint)(delegate*<CmxuNotifyTarget.BaseDispatch*, CmxuDispatchWnd*, void>)&DispatchWindow);
    }
    /// <summary>
    /// Most kinds pair their own Dispatch and Clone overloads with the shared DispatchWindow, as
    /// this one does.
    /// </summary>
    internal unsafe static readonly void** AddItemDispatchVtable = DispatchVtable((nint)(delegate*<CmxuNotifyTarget.NotifyAddItemDispatch*, void>)&Dispatch, (nint)(delegate*<CmxuNotifyTarget.NotifyAddItemDispatch*, CmxuNotifyTarget.BaseDispatch*>)&Clone, 0);
    internal unsafe static readonly void** AddItemInterfaceDispatchVtable = DispatchVtable((nint)(delegate*<CmxuNotifyTarget.NotifyAddItemInterfaceDispatch*, void>)&Dispatch, (nint)(delegate*<CmxuNotifyTarget.NotifyAddItemInterfaceDispatch*, CmxuNotifyTarget.BaseDispatch*>)&Clone, 0);
    internal unsafe static readonly void** RemoveItemDispatchVtable = DispatchVtable((nint)(delegate*<CmxuNotifyTarget.NotifyRemoveItemDispatch*, void>)&Dispatch, (nint)(delegate*<CmxuNotifyTarget.NotifyRemoveItemDispatch*, CmxuNotifyTarget.BaseDispatch*>)&Clone, 0);
    internal unsafe static readonly void** RemovingItemDispatchVtable = DispatchVtable((nint)(delegate*<CmxuNotifyTarget.NotifyRemovingItemDispatch*, void>)&Dispatch, (nint)(delegate*<CmxuNotifyTarget.NotifyRemovingItemDispatch*, CmxuNotifyTarget.BaseDispatch*>)&Clone, 0);
    internal unsafe static readonly void** ItemAttributeChangeDispatchVtable = DispatchVtable((nint)(delegate*<CmxuNotifyTarget.NotifyItemAttributeChangeDispatch*, void>)&Dispatch, (nint)(delegate*<CmxuNotifyTarget.NotifyItemAttributeChangeDispatch*, CmxuNotifyTarget.BaseDispatch*>)&Clone, 0);
    internal unsafe static readonly void** ItemSelectedDispatchVtable = DispatchVtable((nint)(delegate*<CmxuNotifyTarget.NotifyItemSelectedDispatch*, void>)&Dispatch, (nint)(delegate*<CmxuNotifyTarget.NotifyItemSelectedDispatch*, CmxuNotifyTarget.BaseDispatch*>)&Clone, 0);
    /// <summary>
    /// DelayedSelected is the one kind that supplies its own DispatchWindow overload for the third
    /// slot.
    /// </summary>
    internal unsafe static readonly void** DelayedSelectedDispatchVtable = DispatchVtable((nint)(delegate*<CmxuNotifyTarget.NotifyDelayedSelectedDispatch*, void>)&Dispatch, (nint)(delegate*<CmxuNotifyTarget.NotifyDelayedSelectedDispatch*, CmxuNotifyTarget.BaseDispatch*>)&Clone, (nint)(delegate*<CmxuNotifyTarget.NotifyDelayedSelectedDispatch*, CmxuDispatchWnd*, void>)&DispatchWindow);
    internal unsafe static readonly void** UpdateUIDispatchVtable = DispatchVtable((nint)(delegate*<CmxuNotifyTarget.NotifyUpdateUIDispatch*, void>)&Dispatch, (nint)(delegate*<CmxuNotifyTarget.NotifyUpdateUIDispatch*, CmxuNotifyTarget.BaseDispatch*>)&Clone, 0);
    internal unsafe static readonly void** UpdateItemViewsDispatchVtable = DispatchVtable((nint)(delegate*<CmxuNotifyTarget.NotifyUpdateItemViewsDispatch*, void>)&Dispatch, (nint)(delegate*<CmxuNotifyTarget.NotifyUpdateItemViewsDispatch*, CmxuNotifyTarget.BaseDispatch*>)&Clone, 0);
    internal unsafe static readonly void** SetActiveHelpDispatchVtable = DispatchVtable((nint)(delegate*<CmxuNotifyTarget.NotifySetActiveHelpDispatch*, void>)&Dispatch, (nint)(delegate*<CmxuNotifyTarget.NotifySetActiveHelpDispatch*, CmxuNotifyTarget.BaseDispatch*>)&Clone, 0);
    internal unsafe static readonly void** SetActiveViewHelpDispatchVtable = DispatchVtable((nint)(delegate*<CmxuNotifyTarget.NotifySetActiveViewHelpDispatch*, void>)&Dispatch, (nint)(delegate*<CmxuNotifyTarget.NotifySetActiveViewHelpDispatch*, CmxuNotifyTarget.BaseDispatch*>)&Clone, 0);
    /// <summary>
    /// The two BeginChanges kinds have no Clone. They are posted as they are with wParam 0, so
    /// DispatchWndOnDispatch does not delete them.
    /// </summary>
    internal unsafe static readonly void** BeginChangesMXSDispatchVtable = DispatchVtable((nint)(delegate*<CmxuNotifyTarget.NotifyBeginChangesMXSDispatch*, void>)&Dispatch, 0, 0);
    internal unsafe static readonly void** BeginChangesUIDispatchVtable = DispatchVtable((nint)(delegate*<CmxuNotifyTarget.NotifyBeginChangesUIDispatch*, void>)&Dispatch, 0, 0);
    /// <summary>
    /// Callers index the notify target's vtable by position. TargetBeginChanges uses slots 0 and 1,
    /// and TargetItemSelected uses slot 8, so the order must not change. NotifyAddItem appears
    /// twice: once taking an item ID and once taking an item interface.
    /// </summary>
    internal unsafe static readonly void** NotifyTargetVtable = AfxMakeVtable(
        (nint)(delegate*<CmxuNotifyTarget*, void>)&NotifyBeginBatch,
        (nint)(delegate*<CmxuNotifyTarget*, void>)&NotifyEndBatch,
        (nint)(delegate*<CmxuNotifyTarget*, __MIDL___MIDL_itf_niim_0000_0000_0001*, void>)&NotifyAddItem,
        (nint)(delegate*<CmxuNotifyTarget*, ImxItemUI*, void>)&NotifyAddItem,
        (nint)(delegate*<CmxuNotifyTarget*, __MIDL___MIDL_itf_niim_0000_0000_0001*, void>)&NotifyRemoveItem,
        (nint)(delegate*<CmxuNotifyTarget*, __MIDL___MIDL_itf_niim_0000_0000_0001*, void>)&NotifyRemovingItem,
        (nint)(delegate*<CmxuNotifyTarget*, __MIDL___MIDL_itf_niim_0000_0000_0001*, uint, uint*, void>)&NotifyItemAttributesChanged,
        (nint)(delegate*<CmxuNotifyTarget*, __MIDL___MIDL_itf_niim_0000_0000_0001*, uint, uint*, void>)&NotifyItemAttributesRemoved,
        (nint)(delegate*<CmxuNotifyTarget*, __MIDL___MIDL_itf_niim_0000_0000_0001*, HWND__*, bool, void>)&NotifyItemSelected,
        (nint)(delegate*<CmxuNotifyTarget*, __MIDL___MIDL_itf_niim_0000_0000_0001*, HWND__*, void>)&NotifyDelayedSelected,
        (nint)(delegate*<CmxuNotifyTarget*, HWND__*, gz*, ik*, gz*, ik*, void>)&NotifySelectionChanged,
        (nint)(delegate*<CmxuNotifyTarget*, __MIDL___MIDL_itf_niim_0000_0000_0001*, HWND__*, void>)&NotifyItemActivated,
        (nint)(delegate*<CmxuNotifyTarget*, HWND__*, void>)&NotifyContextChanged,
        (nint)(delegate*<CmxuNotifyTarget*, __MIDL___MIDL_itf_niim_0000_0000_0001*, uint, _GUID*, uint, void>)&NotifyUpdateUI,
        (nint)(delegate*<CmxuNotifyTarget*, __MIDL___MIDL_itf_niim_0000_0000_0001*, HWND__*, HWND__*, uint, uint, uint, void>)&NotifyUpdateItemViews,
        (nint)(delegate*<CmxuNotifyTarget*, __MIDL___MIDL_itf_niim_0000_0000_0001*, HWND__*, __MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016, std.wstring*, uint, void>)&NotifySetActiveHelp,
        (nint)(delegate*<CmxuNotifyTarget*, __MIDL___MIDL_itf_niim_0000_0000_0001*, _mxViewID, HWND__*, __MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016, std.wstring*, uint, void>)&NotifySetActiveViewHelp);

    /// <summary>
    /// Leaving the target at +4 zero is what lets DispatchWndOnDispatch aim the dispatch at its
    /// window's own notify target later. The word at +8 is cleared as well.
    /// </summary>
    unsafe static T* InitDispatch<T>(T* d, void** vtable, __MIDL___MIDL_itf_niim_0000_0000_0001* id) where T : unmanaged
    {
        *(void***)d = vtable;
        *(int*)((long)d + 4) = 0;
        *(int*)((long)d + 8) = 0;
        // The ID bytes are copied into the dispatch, so the dispatch keeps its own copy after the
        // caller's ID changes or goes away.
        memmove((void*)((long)d + 12), id, ItemIdSize);
        return d;
    }
    /// <summary>
    /// Prepares the embedded std.wstring at d as empty before copying helpPath into it. The word at
    /// +20 gets 7 and the length is set to 0. ShowHelpText uses the same word, treating 8 or more
    /// as a pointer to the text and less as the text held in place.
    /// </summary>
    unsafe static void InitHelpPath(void* d, std.wstring* helpPath)
    {
        *(int*)((long)d + 20) = 7;
        SetStringLength((std.wstring*)d, 0U);
        StringCopyAssign((std.wstring*)d, helpPath);
    }
    internal unsafe static CmxuNotifyTarget.NotifyAddItemDispatch* ConstructAddItemDispatch(CmxuNotifyTarget.NotifyAddItemDispatch* d, __MIDL___MIDL_itf_niim_0000_0000_0001* id)
    {
        return InitDispatch(d, AddItemDispatchVtable, id);
    }
    /// <summary>
    /// This kind stores the item itself at +12 instead of a copied ID, so it skips InitDispatch. It
    /// still clears the target and the word at +8 the same way.
    /// </summary>
    internal unsafe static CmxuNotifyTarget.NotifyAddItemInterfaceDispatch* ConstructAddItemInterfaceDispatch(CmxuNotifyTarget.NotifyAddItemInterfaceDispatch* d, int item)
    {
        *(void***)d = AddItemInterfaceDispatchVtable;
        *(int*)((long)d + 4) = 0;
        *(int*)((long)d + 8) = 0;
        *(int*)((long)d + 12) = item;
        return d;
    }
    internal unsafe static CmxuNotifyTarget.NotifyRemoveItemDispatch* ConstructRemoveItemDispatch(CmxuNotifyTarget.NotifyRemoveItemDispatch* d, __MIDL___MIDL_itf_niim_0000_0000_0001* id)
    {
        return InitDispatch(d, RemoveItemDispatchVtable, id);
    }
    internal unsafe static CmxuNotifyTarget.NotifyRemovingItemDispatch* ConstructRemovingItemDispatch(CmxuNotifyTarget.NotifyRemovingItemDispatch* d, __MIDL___MIDL_itf_niim_0000_0000_0001* id)
    {
        return InitDispatch(d, RemovingItemDispatchVtable, id);
    }
    /// <summary>
    /// The count goes at +64 and the attributes at +68, in parameter order.
    /// </summary>
    internal unsafe static CmxuNotifyTarget.NotifyItemAttributeChangeDispatch* ConstructItemAttributeChangeDispatch(CmxuNotifyTarget.NotifyItemAttributeChangeDispatch* d, __MIDL___MIDL_itf_niim_0000_0000_0001* id, uint count, int attributes)
    {
        InitDispatch(d, ItemAttributeChangeDispatchVtable, id);
        *(uint*)((long)d + 64) = count;
        *(int*)((long)d + 68) = attributes;
        return d;
    }
    /// <summary>
    /// The bool is stored as one byte at +68: 1 for true, 0 for false.
    /// </summary>
    internal unsafe static CmxuNotifyTarget.NotifyItemSelectedDispatch* ConstructItemSelectedDispatch(CmxuNotifyTarget.NotifyItemSelectedDispatch* d, __MIDL___MIDL_itf_niim_0000_0000_0001* id, int context, bool immediateDelay)
    {
        InitDispatch(d, ItemSelectedDispatchVtable, id);
        *(int*)((long)d + 64) = context;
        *(byte*)((long)d + 68) = (byte)(immediateDelay ? 1 : 0);
        return d;
    }
    internal unsafe static CmxuNotifyTarget.NotifyDelayedSelectedDispatch* ConstructDelayedSelectedDispatch(CmxuNotifyTarget.NotifyDelayedSelectedDispatch* d, __MIDL___MIDL_itf_niim_0000_0000_0001* id, int context)
    {
        InitDispatch(d, DelayedSelectedDispatchVtable, id);
        *(int*)((long)d + 64) = context;
        return d;
    }
    /// <summary>
    /// Fields are not stored in parameter order: data lands at +68 before extraData at +72. For
    /// example, action 3, extraData 5 and data 9 lay out from +64 as 3, 9, 5.
    /// </summary>
    internal unsafe static CmxuNotifyTarget.NotifyUpdateUIDispatch* ConstructUpdateUIDispatch(CmxuNotifyTarget.NotifyUpdateUIDispatch* d, __MIDL___MIDL_itf_niim_0000_0000_0001* id, uint action, int extraData, uint data)
    {
        InitDispatch(d, UpdateUIDispatchVtable, id);
        *(uint*)((long)d + 64) = action;
        *(uint*)((long)d + 68) = data;
        *(int*)((long)d + 72) = extraData;
        return d;
    }
    /// <summary>
    /// The five ints follow the ID in parameter order from +64 to +80, so this kind's fields end at
    /// +84.
    /// </summary>
    internal unsafe static CmxuNotifyTarget.NotifyUpdateItemViewsDispatch* ConstructUpdateItemViewsDispatch(CmxuNotifyTarget.NotifyUpdateItemViewsDispatch* d, __MIDL___MIDL_itf_niim_0000_0000_0001* id, int context, int sibling, uint msg, uint param1, uint param2)
    {
        InitDispatch(d, UpdateItemViewsDispatchVtable, id);
        *(int*)((long)d + 64) = context;
        *(int*)((long)d + 68) = sibling;
        *(uint*)((long)d + 72) = msg;
        *(uint*)((long)d + 76) = param1;
        *(uint*)((long)d + 80) = param2;
        return d;
    }
    /// <summary>
    /// Context goes at +64 and the help type as an int at +68. The embedded wstring runs from +72
    /// for 24 bytes, so the help context ID lands right after it at +96.
    /// </summary>
    internal unsafe static CmxuNotifyTarget.NotifySetActiveHelpDispatch* ConstructSetActiveHelpDispatch(CmxuNotifyTarget.NotifySetActiveHelpDispatch* d, __MIDL___MIDL_itf_niim_0000_0000_0001* id, int context, __MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016 type, std.wstring* helpPath, uint helpContextID)
    {
        InitDispatch(d, SetActiveHelpDispatchVtable, id);
        *(int*)((long)d + 64) = context;
        *(int*)((long)d + 68) = (int)type;
        InitHelpPath((void*)((long)d + 72), helpPath);
        *(uint*)((long)d + 96) = helpContextID;
        return d;
    }
    /// <summary>
    /// The view ID comes first and takes 20 bytes (a 16-byte GUID plus an int index). Context
    /// therefore starts at +84, the type at +88, the wstring at +92, and the help ID at 92 + 24 =
    /// +116.
    /// </summary>
    internal unsafe static CmxuNotifyTarget.NotifySetActiveViewHelpDispatch* ConstructSetActiveViewHelpDispatch(CmxuNotifyTarget.NotifySetActiveViewHelpDispatch* d, __MIDL___MIDL_itf_niim_0000_0000_0001* id, _mxViewID viewID, int context, __MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016 type, std.wstring* helpPath, uint helpContextID)
    {
        InitDispatch(d, SetActiveViewHelpDispatchVtable, id);
        *(_mxViewID*)((long)d + 64) = viewID;
        *(int*)((long)d + 84) = context;
        *(int*)((long)d + 88) = (int)type;
        InitHelpPath((void*)((long)d + 92), helpPath);
        *(uint*)((long)d + 116) = helpContextID;
        return d;
    }
    /// <summary>BeginChanges: a nonzero kind begins a batch on the target, zero ends it.</summary>
    internal unsafe static void TargetBeginChanges(int target, uint begin)
    {
        ((delegate*<int, void>)(*(void***)target)[begin != 0 ? 0 : 1])(target);
    }
    /// <summary>
    /// Calls slot 8 of the target's vtable, which is NotifyItemSelected's position in
    /// NotifyTargetVtable. The int target is read as the address of its vtable pointer.
    /// </summary>
    internal unsafe static void TargetItemSelected(int target, __MIDL___MIDL_itf_niim_0000_0000_0001* currentItem, int context, bool immediateDelay)
    {
        ((delegate*<int, __MIDL___MIDL_itf_niim_0000_0000_0001*, int, bool, void>)(*(void***)target)[8])(target, currentItem, context, immediateDelay);
    }
    /// <summary>Posts a copy of the dispatch to the dispatch window, whose thread dispatches it.</summary>
    internal unsafe static void DispatchWindow(CmxuNotifyTarget.BaseDispatch* dispatch, CmxuDispatchWnd* wnd)
    {
        // Slot 1 holds the kind's Clone. When it is zero the original pointer is posted, and the
        // receiver must not free it.
        void* clone = (*(void***)dispatch)[1];
        CmxuNotifyTarget.BaseDispatch* copy = clone == null ? dispatch : ((delegate*<CmxuNotifyTarget.BaseDispatch*, CmxuNotifyTarget.BaseDispatch*>)clone)(dispatch);
        // The handle is read at +32 of the dispatch window. wParam tells the receiver whether it
        // owns the pointer: 1 for a clone, 0 for the original.
        PostMessageW(*(int*)((long)wnd + 32), WM_NOTIFYDISPATCH, clone == null ? 0U : 1U, (int)copy);
    }
    /// <summary>A dispatch reaches the window's notify target; a posted copy (wParam 1) is freed after.</summary>
    internal unsafe static int DispatchWndOnDispatch(CmxuDispatchWnd* wnd, uint owned, int lParam)
    {
        CmxuNotifyTarget.BaseDispatch* dispatch = (CmxuNotifyTarget.BaseDispatch*)lParam;
        // A dispatch built with a zero target is given the window's notify target from +128. One
        // whose target is already set keeps it.
        if (*(int*)((long)dispatch + 4) == 0)
            *(int*)((long)dispatch + 4) = *(int*)((long)wnd + 128);
        // Slot 0 is the kind's Dispatch. A zero slot is skipped, but an owned copy is still
        // deleted afterward.
        void* handler = (*(void***)dispatch)[0];
        if (handler != null)
            ((delegate*<CmxuNotifyTarget.BaseDispatch*, void>)handler)(dispatch);
        // Deletion comes after the handler returns, so the handler may use the dispatch during the
        // call but must not keep it.
        if (owned != 0)
            delete(dispatch);
        return 0;
    }
    /// <summary>
    /// Null until DispatchWndMessageMap first runs. After that, every call returns the same map.
    /// </summary>
    unsafe static AFX_MSGMAP* dispatchWndMap;
    internal unsafe static AFX_MSGMAP* DispatchWndMessageMap()
    {
        // Routes WM_NOTIFYDISPATCH to DispatchWndOnDispatch, which receives wParam as its owned
        // flag and lParam as the dispatch.
        return dispatchWndMap != null ? dispatchWndMap : dispatchWndMap = AfxMakeMessageMap(null,
            (nint)WM_NOTIFYDISPATCH, 0, Sig_lwl, (nint)(delegate*<CmxuDispatchWnd*, uint, int, int>)&DispatchWndOnDispatch);
    }

    // Item bars (20 bytes): +4 the toolbar, +8 the dialog-mode byte, +12 the context window, +16
    // the tool strip's handle.
    internal unsafe static CmxuItemToolBar* AllocItemToolBar()
    {
        // calloc zeroes all 20 bytes. SetUpBar writes only from +4 onward, so +0 stays zero.
        return (CmxuItemToolBar*)calloc(1U, 20U);
    }
    internal unsafe static CmxuItemMenuBar* AllocItemMenuBar()
    {
        return (CmxuItemMenuBar*)calloc(1U, 20U);
    }
    internal unsafe static CmxuItemPopupMenuBar* AllocItemPopupMenuBar()
    {
        return (CmxuItemPopupMenuBar*)calloc(1U, 20U);
    }
    /// <summary>
    /// Shared by the three bar kinds, which differ only in the toolbar's type. The toolbar and
    /// context pointers are stored as 32-bit ints, and the managed tool strip also gets the dialog
    /// mode and context.
    /// </summary>
    unsafe static void SetUpBar(void* bar, void* toolbar, bool dlgMode, HWND__* context, mswToolStrip strip)
    {
        *(int*)((long)bar + 4) = (int)toolbar;
        *(byte*)((long)bar + 8) = (byte)(dlgMode ? 1 : 0);
        *(int*)((long)bar + 12) = (int)context;
        // The bar reaches the tool strip through a handle allocated at +16, which SetToolStrip
        // points at the strip.
        SetToolStrip(AllocToolStripHandle((ToolStripGcRoot*)((long)bar + 16)), strip);
        strip.DialogMode = dlgMode;
        strip.Context = (IntPtr)context;
    }
    internal unsafe static void ConstructItemToolBar(CmxuItemToolBar* bar, nr* toolbar, bool dlgMode, HWND__* context, mswToolStrip strip)
    {
        SetUpBar(bar, toolbar, dlgMode, context, strip);
    }
    internal unsafe static void ConstructItemMenuBar(CmxuItemMenuBar* bar, ns* toolbar, bool dlgMode, HWND__* context, mswToolStrip strip)
    {
        SetUpBar(bar, toolbar, dlgMode, context, strip);
    }
    internal unsafe static void ConstructItemPopupMenuBar(CmxuItemPopupMenuBar* bar, ImxPopupMenu* toolbar, bool dlgMode, HWND__* context, mswToolStrip strip)
    {
        SetUpBar(bar, toolbar, dlgMode, context, strip);
    }
}
