// Stands in for the managed UI library that the explorer frame is built on (the namespace that
// Module1.NotifyAndObserver.cs imports): the frame with its views, menus, tooltip, image list and
// events.
using System;
using System.Collections.Generic;

namespace NationalInstruments.SignalExpress.UI
{
    internal class mswToolStrip
    {
        internal bool DialogMode;
        internal IntPtr Context;
    }
    internal class ViewInfo
    {
        internal mxTypes.mxViewID ID;
        internal bool Visible = true, Pinned = true, CanClose = true, CanFloat = true, CanPin = true;
    }
    internal class ToolInfo
    {
        internal string Name;
        internal Action<IntPtr> Run;
    }
    internal class EventArgsWithView : EventArgs
    {
        internal EventArgsWithView(ViewInfo view) { View = view; }
        public ViewInfo View { get; }
    }
    internal enum BeginChangeType { Layout = 1, Update = 2 }
    internal static class mxTypes
    {
        internal struct mxViewID
        {
            internal Guid Type;
            internal uint Index;
            internal mxViewID(Guid type, uint index) { Type = type; Index = index; }
        }
    }
    /// <summary>The explorer frame's managed side: its views, menus, tooltip and batched changes.</summary>
    internal class mswExplorerFrame
    {
        internal readonly Dictionary<mxTypes.mxViewID, ViewInfo> Views = new Dictionary<mxTypes.mxViewID, ViewInfo>();
        internal readonly List<IntPtr> ImageList = new List<IntPtr>();
        internal readonly Dictionary<BeginChangeType, int> Changes = new Dictionary<BeginChangeType, int>();
        internal readonly List<string> Refreshed = new List<string>();
        internal bool CanClosePanes = true, MenuShown;
        internal object[] ToolTip;
        internal event EventHandler HandleCreated, ToolRun, UpdateRequested;
        internal event EventHandler<EventArgsWithView> ViewShown, ViewClosed;
        internal event Action<bool> HelpDisplayChanged;

        internal void CloseMenus() { MenuShown = false; }
        internal bool IsMenuShown() { return MenuShown; }
        internal bool FindView(mxTypes.mxViewID id, out ViewInfo view) { return Views.TryGetValue(id, out view); }
        internal ViewInfo ShowView(mxTypes.mxViewID id)
        {
            if (!Views.TryGetValue(id, out ViewInfo view))
                Views[id] = view = new ViewInfo { ID = id };
            view.Visible = true;
            ViewShown?.Invoke(this, new EventArgsWithView(view));
            return view;
        }
        internal void HideView(ViewInfo view)
        {
            view.Visible = false;
            ViewClosed?.Invoke(this, new EventArgsWithView(view));
        }
        internal void PinView(ViewInfo view) { view.Pinned = true; }
        internal void AutoHideView(ViewInfo view) { view.Pinned = false; }
        internal void UpdateViewOptions(ViewInfo view, bool canClose, bool canFloat, bool canPin)
        {
            view.CanClose = canClose;
            view.CanFloat = canFloat;
            view.CanPin = canPin;
        }
        internal void ShowToolTip(int x, int y, string title, string text, int type, int image) { ToolTip = new object[] { x, y, title, text, type, image }; }
        internal void HideToolTip() { ToolTip = null; }
        internal void BeginChanges(BeginChangeType type) { Changes[type] = (Changes.TryGetValue(type, out int n) ? n : 0) + 1; }
        internal void EndChanges(BeginChangeType type) { Changes[type]--; }
        internal void Refresh(string part) { Refreshed.Add(part + (Changes.TryGetValue(BeginChangeType.Update, out int n) && n > 0 ? " batched" : "")); }
        internal void RecreateHandle() { HandleCreated?.Invoke(this, EventArgs.Empty); }
        internal void RunTool(ToolInfo tool) { ToolRun?.Invoke(tool, EventArgs.Empty); }
        internal void RequestUpdate() { UpdateRequested?.Invoke(this, EventArgs.Empty); }
        internal void SetHelpDisplayed(bool displayed) { HelpDisplayChanged?.Invoke(displayed); }
    }
}
namespace NationalInstruments.SignalExpress.Shared
{
    internal static class SharedImageList
    {
        internal static int AddIcon(List<IntPtr> list, IntPtr icon)
        {
            list.Add(icon);
            return list.Count - 1;
        }
    }
}
