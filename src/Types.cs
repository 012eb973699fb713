// Layouts of the DLL's own C++ types (32-bit): each is reached through pointers at the offsets
// the code reads; a size is given where an object is allocated or copied by value.
using System.Runtime.InteropServices;

namespace std
{
    internal unsafe struct ChannelIdIterator { }
    /// <summary>
    /// A three-pointer vector: first element at +0, last at +4 and end of capacity at +8.
    /// TidyVector frees it as 4-byte elements; for example, first at 1000 and end at 1016 give
    /// (1016 - 1000) / 4 = 4 slots, then all three pointers are zeroed. A zero first pointer means
    /// nothing is allocated, and tidying then does nothing.
    /// </summary>
    internal unsafe struct ChannelIdVector { }
    internal unsafe struct CharAllocator { }
    internal unsafe struct GuidTree { }
    internal unsafe struct GuidTreeIterator { }
    internal unsafe struct GuidTreeNode { }
    internal unsafe struct GuidTreeNodeHolder { }
    /// <summary>
    /// Sixteen bytes of GUID, then the TreeItemVector at +16. Destroying the value tidies only that
    /// vector.
    /// </summary>
    internal unsafe struct GuidTreeValue { }
    internal unsafe struct ListNodeHolder { }
    internal unsafe struct StringValue { internal unsafe struct _Bxty { } }
    internal unsafe struct TreeItemIterator { }
    internal unsafe struct TreeItemVector { }
    internal unsafe struct UIntPairIterator { }
    internal unsafe struct UIntPairVector { }
    internal unsafe struct WideCharAllocator { }
    internal unsafe struct WideCharAllocatorImpl { }
    internal unsafe struct WideStringValue { internal unsafe struct _Bxty { } }
    internal unsafe struct _Container_base12 { }
    internal unsafe struct _Iterator_base12 { }
    internal unsafe struct kb { }
    internal unsafe struct kg { }
    internal unsafe struct kh { }
    internal unsafe struct ki { }
    internal unsafe struct kk { }
    internal unsafe struct HelpInfoIterator { }
    internal unsafe struct kn { }
    internal unsafe struct ko { }
    internal unsafe struct KeyVectorMap { }
    internal unsafe struct KeyVectorIterator { }
    internal unsafe struct ks { }
    /// <summary>
    /// A three-pointer vector of 76-byte HelpInfo elements. Growing takes the larger of 1.5 times
    /// the capacity and size plus the request: capacity 4, size 4, one more gives 6. Elements move
    /// as raw bytes before the old block is freed, so a HelpInfo must stay valid when relocated
    /// without its copy routine.
    /// </summary>
    internal unsafe struct HelpInfoVector { }
    internal unsafe struct ku { }
    internal unsafe struct kv { }
    internal unsafe struct KeyVectorNode { }
    internal unsafe struct la { }
    internal unsafe struct lb { }
    internal unsafe struct lc { }
    internal unsafe struct lf { }
    /// <summary>
    /// A 4-byte key, then a three-pointer vector of 4-byte elements at +4. Destroying the pair
    /// tidies only that vector.
    /// </summary>
    internal unsafe struct KeyVectorPair { }
    internal unsafe struct lh { }
    internal unsafe struct li { }
    internal unsafe struct lj { }
    internal unsafe struct lk { }
    internal unsafe struct ll { }
    internal unsafe struct ln { }
    internal unsafe struct lo { }
    internal unsafe struct lr { }
    internal unsafe struct mc { }
    internal unsafe struct CookieRecipeIterator { }
    internal unsafe struct me { }
    internal unsafe struct mi { }
    internal unsafe struct mk { }
    internal unsafe struct my { }
    internal unsafe struct ItemCommandPair { }
    internal unsafe struct ItemCommandIterator { }
    internal unsafe struct ItemCommandMap { }
    internal unsafe struct ne { }
    internal unsafe struct ItemCommandNode { }
    internal unsafe struct ItemCommandAllocator { }
    internal unsafe struct ItemCommandNodeHolder { }
    internal unsafe struct nk { }
    internal unsafe struct nm { }
    internal unsafe struct nv { }
    internal unsafe struct nw { }
    internal unsafe struct nx { }
    internal unsafe struct of { }
    internal unsafe struct oo { }
    internal unsafe struct oq { }
    internal unsafe struct os { }
    internal unsafe struct ot { }
    internal unsafe struct ou { }
    internal unsafe struct ow { }
    internal unsafe struct ox { }
    internal unsafe struct pt { }
    internal unsafe struct qc { }
    internal unsafe struct qd { }
    internal unsafe struct qe { }
    internal unsafe struct qg { }
    internal unsafe struct qh { }
    internal unsafe struct qi { }
    internal unsafe struct ItemIdIterator { }
    internal unsafe struct ItemIdPair { }
    internal unsafe struct ItemIdMap { }
    internal unsafe struct SelectedInfoIterator { }
    internal unsafe struct SelectedInfoPair { }
    internal unsafe struct SelectedInfoMap { }
    internal unsafe struct qq { }
    internal unsafe struct qr { }
    internal unsafe struct qs { }
    internal unsafe struct qt { }
    internal unsafe struct qw { }
    internal unsafe struct qx { }
    internal unsafe struct qy { }
    internal unsafe struct qz { }
    internal unsafe struct ItemIdNode { }
    internal unsafe struct rd { }
    internal unsafe struct SelectedInfoNode { }
    internal unsafe struct rf { }
    internal unsafe struct rg { }
    internal unsafe struct WindowReference { }
    internal unsafe struct rv { }
    internal unsafe struct sf { }
    internal unsafe struct sg { }
    internal unsafe struct sl { }
    internal unsafe struct sm { }
    internal unsafe struct sq { }
    internal unsafe struct su { }
    internal unsafe struct sw { }
    internal unsafe struct sx { }
    internal unsafe struct sz { }
    internal unsafe struct ta { }
    internal unsafe struct tc { }
    internal unsafe struct td { }
    internal unsafe struct tf { }
    internal unsafe struct th { }
    internal unsafe struct tj { }
    internal unsafe struct tk { }
    internal unsafe struct tl { }
    internal unsafe struct tm { }
    internal unsafe struct tn { }
    internal unsafe struct tq { }
    internal unsafe struct tr { }
    internal unsafe struct ue { }
    internal unsafe struct uf { }
    internal unsafe struct uh { }
    internal unsafe struct uj { }
    internal unsafe struct uk { }
    internal unsafe struct um { }
    internal unsafe struct uo { }
    internal unsafe struct uq { }
    internal unsafe struct ut { }
    internal unsafe struct uv { }
    /// <summary>
    /// Twenty-four bytes: eight wide chars inline at +0 or a heap pointer there, size at +16,
    /// capacity at +20. Capacity 7 marks the inline form. A larger capacity comes from _Count | 7,
    /// so assigning 10 chars to an inline string gives capacity 15 with 16 slots allocated.
    /// </summary>
    internal unsafe struct wstring { }
}

namespace ATL
{
    internal unsafe struct CAtlModule { }
    internal unsafe struct CComCriticalSection { }
    internal unsafe struct CComModule { }
    /// <summary>
    /// Key pointers at +0, value pointers at +4 and the count at +8. ClearExpansionVector frees the
    /// key and value at each index, then treats the same object as a CSimpleMap to empty it, so the
    /// two layouts must agree.
    /// </summary>
    internal unsafe struct CExpansionVector { }
    internal unsafe struct CRegKey { }
    internal unsafe struct CRegObject { }
    internal unsafe struct CRegParser { internal unsafe struct CParseBuffer { } }
    internal unsafe struct CW2WEX { }
    internal unsafe struct _ATL_MODULE70 { }
    internal unsafe struct _ATL_REGMAP_ENTRY { }
    internal unsafe struct CString { }
    internal unsafe struct bf { }
    internal unsafe struct bg { }
    internal unsafe struct bh { }
    internal unsafe struct CAutoVectorPtr { }
    internal unsafe struct CSimpleMap { }
    internal unsafe struct CA2WEX { }
}

internal unsafe struct CDib { }
/// <summary>
/// 256 bytes, calloc'd zeroed during Module1's static initialization. It is constructed as a
/// CWinApp and destroyed by the atexit handler registered right after, so the size must cover
/// everything the CWinApp constructor writes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 256)] internal unsafe struct CNImswUIApp { }
internal unsafe struct CmxCmdID { }
internal unsafe struct CmxMaxApp { }
internal unsafe struct CmxuActionStack { }
/// <summary>
/// A 20-byte command ID, then wstrings at +20, +44 and +68. The destroy loop stops at 92, so the
/// object spans at least 92 bytes.
/// </summary>
internal unsafe struct CmxuItemCommand { }
/// <summary>
/// 24 bytes: the COM vtable at +0 and the wrapped start page at +20. ConstructPageWrapper zeroes
/// everything first, so the other bytes start as zero.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 24)] internal unsafe struct CmxuCreateNewPageWrapper { }
/// <summary>
/// Zeroed over all 344 bytes before its vtable is set. StartPageOnActivate reads its window handle
/// at +32.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 344)] internal unsafe struct CmxuCreateNewStartPage { }
internal unsafe struct CmxuCreateNewTreeItem { }
/// <summary>
/// Embedded in the wizard at +324 with its COM vtable first. Its +12 holds the wizard, which
/// ConstructWizard writes at wizard +336, and each site call reaches the wizard through it.
/// </summary>
internal unsafe struct CmxuCreateNewWizardSite { }
internal unsafe struct CmxuDispatchWnd { }
internal unsafe struct CmxuHelpInfo { }
internal unsafe struct CmxuItemHelpBase { }
internal unsafe struct CmxuItemHelpFloatingFrame { }
internal unsafe struct CmxuItemHelpPane { }
internal unsafe struct CmxuItemHelpWnd { }
internal unsafe struct CmxuItemMenuBar { }
internal unsafe struct CmxuItemPopupMenuBar { }
internal unsafe struct CmxuItemToolBar { }
/// <summary>
/// Reference count at +4, decremented atomically. The call that brings it to zero deletes the
/// object, so nothing may touch it after that return.
/// </summary>
internal unsafe struct CmxuMaxObserver { }
/// <summary>
/// 304 bytes. ConstructRenameDialog keeps its _wcsdup copy of the name at +168.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 304)] internal unsafe struct CmxuRenameItemDlg { }
/// <summary>
/// 128 bytes. Only the vtable at +0 is set after zeroing.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 128)] internal unsafe struct CmxuSizeBox { }
internal unsafe struct CmxuStringProvider { }
internal unsafe struct CmxuStringProvider2 { }
internal unsafe struct CmxuViewWithHelp { }
/// <summary>
/// 128 bytes. Only the vtable at +0 is set after zeroing, and PreCreateWindow is the extra fifth
/// vtable slot.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 128)] internal unsafe struct CmxuWnd { }
internal unsafe struct CniBStr { }
internal unsafe struct CniBitmap { }
/// <summary>
/// DC handle at +4 and an owned-flag byte at +9. DeleteDC runs only when both are nonzero, and the
/// handle is cleared either way, so a second destroy does nothing.
/// </summary>
internal unsafe struct CniDC { }
internal unsafe struct CniGuidWrapper { }
internal unsafe struct CniHResult { }
internal unsafe struct CniMemoryDC { }
internal unsafe struct CniRect { }
internal unsafe struct CniScreenDC { }
internal unsafe struct CniSize { }
/// <summary>
/// Allocated zeroed at load. InitializeTiming runs on it before its cleanup is registered.
/// </summary>
internal unsafe struct CniTiming { }
/// <summary>
/// The same +4 handle and +9 flag as CniDC, plus the window at +12 that ReleaseDC returns an owned
/// DC to.
/// </summary>
internal unsafe struct CniWindowDC { }
internal unsafe struct CniGDIObj { }
internal unsafe struct CmxuContext { }
/// <summary>
/// Just a heap wide-string pointer. Assigning reads the source text, frees the old text and stores
/// a _wcsdup copy. The self-assignment check matters because the free would otherwise release the
/// text before it is copied.
/// </summary>
internal unsafe struct PageInfoTitle { }
internal unsafe struct gz { }
internal unsafe struct ViewInfoGcRoot { }
internal unsafe struct ik { }
internal unsafe struct ProxyGcRoot { }
internal unsafe struct ma { }
internal unsafe struct nr { }
internal unsafe struct ns { }
internal unsafe struct ToolStripGcRoot { }
internal unsafe struct oa { }
internal unsafe struct ob { }
internal unsafe struct oc { }
internal unsafe struct pg { }
internal unsafe struct ph { }
internal unsafe struct pi { }
internal unsafe struct BytesGcRoot { }
/// <summary>
/// The five 128-byte controls from +368 end at 368 + 5 × 128 = 1008, the full size. The history of
/// 12-byte PageInfo entries starts at 4 slots and doubles when full, so pushing a fifth page copies
/// 4 entries into 8 zeroed slots.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 1008)] internal unsafe struct CmxuCreateNewWizard { [StructLayout(LayoutKind.Sequential, Size = 12)] internal unsafe struct PageInfo { } }
/// <summary>
/// A HelpInfo is 76 bytes: wstrings at +0, +24 and +48 and a help context ID at +72. Copying resets
/// each target string to inline and empty before assigning, so the target must be raw storage, not
/// a constructed HelpInfo.
/// </summary>
internal unsafe struct CmxuViewCache { internal unsafe struct HelpInfo { } internal unsafe struct CookieRecipe { } internal unsafe struct ViewInfo { } }
internal unsafe struct CmxuNotifyTarget
{
    internal unsafe struct BaseDispatch { }
    internal unsafe struct NotifyAddItemDispatch { }
    internal unsafe struct NotifyAddItemInterfaceDispatch { }
    internal unsafe struct NotifyBeginChangesMXSDispatch { }
    internal unsafe struct NotifyBeginChangesUIDispatch { }
    internal unsafe struct NotifyDelayedSelectedDispatch { }
    internal unsafe struct NotifyItemAttributeChangeDispatch { }
    internal unsafe struct NotifyItemSelectedDispatch { }
    internal unsafe struct NotifyRemoveItemDispatch { }
    internal unsafe struct NotifyRemovingItemDispatch { }
    internal unsafe struct NotifySelectedInfo { }
    internal unsafe struct NotifySetActiveHelpDispatch { }
    internal unsafe struct NotifySetActiveViewHelpDispatch { }
    internal unsafe struct NotifyUpdateItemViewsDispatch { }
    internal unsafe struct NotifyUpdateUIDispatch { }
}
internal unsafe struct CmxuExplorerFrame
{
    internal unsafe struct ItemViewInfo { }
    internal unsafe struct StatusBarTextInfo { }
    /// <summary>Forwards the managed frame's events to the native frame's handlers.</summary>
    internal unsafe class delegate_proxy_type
    {
        /// <summary>
        /// The native frame each handler passes on. The proxy neither owns nor frees it, so the
        /// frame must outlive the subscriptions.
        /// </summary>
        readonly CmxuExplorerFrame* target;
        internal delegate_proxy_type(CmxuExplorerFrame* target) { this.target = target; }
        internal void FrameOnHandleCreated(object sender, System.EventArgs args) { Module1.FrameOnHandleCreated(target, sender, args); }
        internal void FrameOnToolRun(object sender, System.EventArgs args) { Module1.FrameOnToolRun(target, sender, args); }
        internal void FrameOnUpdateRequested(object sender, System.EventArgs args) { Module1.FrameOnUpdateRequested(target, sender, args); }
        internal void FrameOnViewShown(object sender, NationalInstruments.SignalExpress.UI.EventArgsWithView args) { Module1.FrameOnViewShown(target, sender, args); }
        internal void FrameOnViewClosed(object sender, NationalInstruments.SignalExpress.UI.EventArgsWithView args) { Module1.FrameOnViewClosed(target, sender, args); }
        /// <summary>
        /// Unlike the other handlers, this one gets only the new display state, with no sender or
        /// args.
        /// </summary>
        internal void FrameOnHelpDisplayChanged(bool displayed) { Module1.FrameOnHelpDisplayChanged(target, displayed); }
    }
}
namespace msclr.delegate_map.@internal
{
    internal unsafe struct delegate_proxy_factory { }
}
