/*
 * Maintains the layered help texts and panes of an item help window, and handles frame-window
 * messages for the surrounding explorer frame. A help info record keeps base, view and item copies
 * of a first and a second text, each with a context ID. SetBaseHelp, SetViewHelp and SetItemHelp
 * each write one copy and report whether the effective text or ID changed. FirstHelpText and
 * SecondHelpText pick that effective copy, with item ahead of view ahead of base. The help window
 * refreshes and lays out its panes through a nestable defer counter, and TogglePane expands one
 * pane at a time. Frame handlers pass work to default handling or the managed frame object, and
 * shared busy counters drive the cursor. Small helpers at the end cover rectangles, BSTRs, GC
 * handles and container iterators.
 */
using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
  /// <summary>
  /// Copies one help info record field by field into d and returns d, so chained assignments work.
  /// The strings go through StringCopyAssign rather than a raw byte copy, so each slot in d gets
  /// its own string value.
  /// </summary>
  unsafe internal static CmxuHelpInfo* AssignHelpInfo(CmxuHelpInfo* d, CmxuHelpInfo* source)
  {
    // The help info holds six text slots, each followed by an int context ID, and some followed by
    // flag bytes. Each slot goes through StringCopyAssign, while the plain fields are copied
    // directly. Offsets 24/28 go with slot 0, 56/60/61 with slot 32, 88/92 with slot 64, 120 with
    // slot 96, 148 with slot 124, and 176 with slot 152.
    StringCopyAssign((std.wstring*)d, (std.wstring*)source);
    *(int*)((IntPtr)d + 24) = *(int*)((IntPtr)source + 24);
    *(byte*)((IntPtr)d + 28) = *(byte*)((IntPtr)source + 28);
    StringCopyAssign((std.wstring*)((IntPtr)d + 32), (std.wstring*)((IntPtr)source + 32));
    *(int*)((IntPtr)d + 56) = *(int*)((IntPtr)source + 56);
    *(byte*)((IntPtr)d + 60) = *(byte*)((IntPtr)source + 60);
    *(byte*)((IntPtr)d + 61) = *(byte*)((IntPtr)source + 61);
    StringCopyAssign((std.wstring*)((IntPtr)d + 64), (std.wstring*)((IntPtr)source + 64));
    *(int*)((IntPtr)d + 88) = *(int*)((IntPtr)source + 88);
    *(byte*)((IntPtr)d + 92) = *(byte*)((IntPtr)source + 92);
    StringCopyAssign((std.wstring*)((IntPtr)d + 96), (std.wstring*)((IntPtr)source + 96));
    *(int*)((IntPtr)d + 120) = *(int*)((IntPtr)source + 120);
    StringCopyAssign((std.wstring*)((IntPtr)d + 124), (std.wstring*)((IntPtr)source + 124));
    *(int*)((IntPtr)d + 148) = *(int*)((IntPtr)source + 148);
    StringCopyAssign((std.wstring*)((IntPtr)d + 152), (std.wstring*)((IntPtr)source + 152));
    *(int*)((IntPtr)d + 176) = *(int*)((IntPtr)source + 176);
    return d;
  }

  /// <summary>
  /// Nested batching: each true call raises the counter at offset 360, and each false call lowers
  /// it. For example, true, true, false leaves 1 and nothing happens; a second false reaches 0 and
  /// the panes refresh. Calls must come in pairs, because the refresh runs only when the count
  /// comes back to exactly zero.
  /// </summary>
  unsafe internal static void DeferHelpRefresh(CmxuItemHelpWnd* d, [MarshalAs(UnmanagedType.U1)] bool defer)
  {
    if (defer)
    {
      ++*(int*)((IntPtr)d + 360);
      return;
    }
    --*(int*)((IntPtr)d + 360);
    // The early return keeps intermediate states from redrawing while an outer caller still
    // defers.
    if (*(int*)((IntPtr)d + 360) != 0)
      return;
    // The refresh runs in the same order as in FrameOnHelpDisplayChanged (UpdateFirstHelpPane, then
    // UpdateSecondHelpPane), and HelpWndRecalcLayout follows.
    UpdateFirstHelpPane(d);
    UpdateSecondHelpPane(d);
    HelpWndRecalcLayout(d);
  }

  /// <summary>
  /// Otherwise the whole help info at offset 180 is cleared. This method does not update the item
  /// field at offset 164.
  /// </summary>
  unsafe internal static void HelpWndSetItem(CmxuItemHelpWnd* d, gz* item)
  {
    // If IsSameItem matches the item's first int against the field at offset 164, the help info is
    // left as it is.
    if (IsSameItem((gz*)((nint)d + 164), *(int*)item))
      return;
    ClearHelpInfo((CmxuHelpInfo*)((nint)d + 180));
  }

  [return: MarshalAs(UnmanagedType.U1)]
  unsafe internal static bool HasBothHelpTexts(CmxuItemHelpWnd* d)
  {
    CmxuHelpInfo* helpInfo = (CmxuHelpInfo*)((IntPtr)d + 180);
    // The result is true only when both the current FirstHelpText slot and the current
    // SecondHelpText slot have a nonzero int at offset 16.
    return *(int*)((IntPtr)FirstHelpText(helpInfo) + 16) != 0 && *(int*)((IntPtr)SecondHelpText(helpInfo) + 16) != 0;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  unsafe internal static bool IsAnyPaneTabbed(CmxuItemHelpWnd* d)
  {
    // When TabsAllowed() reports false, the method returns false whatever the tab flags at offsets
    // 141 and 157 hold.
    if (!TabsAllowed())
    {
      return false;
    }
    // These are the same two bytes that TogglePane requires to be zero before it changes anything.
    return *(byte*)((IntPtr)d + 141) != 0 || *(byte*)((IntPtr)d + 157) != 0;
  }

  unsafe internal static void HelpWndOnSize(CmxuItemHelpWnd* d, UInt32 nType, int cx, int cy)
  {
    // Layout is recalculated after default handling on every size change, whatever nType is.
    Default((CWnd*)d);
    HelpWndRecalcLayout(d);
  }

  unsafe internal static int HelpWndOnEraseBkgnd(CmxuItemHelpWnd *d, CDC *pDC)
  {
    // A nonzero return tells Windows the background is already erased, so the default erase never
    // paints behind the panes.
    return 1;
  }

  unsafe internal static void HelpWndOnShowWindow(CmxuItemHelpWnd* d, int bShow, uint nStatus)
  {
    Default((CWnd*)d);
  }

  /// <summary>
  /// This method acts only when neither pane is tabbed (bytes 141 and 157 are zero) and
  /// HasBothHelpTexts reports both help texts present.
  /// </summary>
  unsafe internal static void TogglePane(CmxuItemHelpWnd* d, CmxuItemHelpPane* pane)
  {
    // Offsets 132 and 148 hold the two pane windows, and bytes 140 and 156 hold their expanded
    // flags. The code keeps those two flags from both being set, so at most one pane is expanded
    // at a time. The int at offset 160 identifies the pane layout that all the share and expand
    // calls work on.
    if (*(byte*)((IntPtr)d + 141) == 0 && *(byte*)((IntPtr)d + 157) == 0 && HasBothHelpTexts(d))
    {
      // The current share of pane 0 is saved at offset 168 only while neither pane is expanded, so
      // it can be restored when both flags return to zero.
      if (*(byte*)((IntPtr)d + 156) == 0 && *(byte*)((IntPtr)d + 140) == 0)
      {
        *(double*)((IntPtr)d + 168) = GetPaneShare(*(int*)((IntPtr)d + 160), 0);
      }
      uint nextHelpWnd = (uint)(*(int*)((IntPtr)d + 148));
      // The pane pointer is compared with the stored second pane. Any other pointer, not only the
      // first pane, toggles the first pane's flag.
      if ((nint)pane == (nint)nextHelpWnd)
      {
        byte toggled = (byte)(*(byte*)((IntPtr)d + 156) == 0 ? 1 : 0);
        *(byte*)((IntPtr)d + 156) = toggled;
        if (toggled != 0)
          *(sbyte*)((IntPtr)d + 140) = 0;
      }
      else
      {
        byte toggled = (byte)(*(byte*)((IntPtr)d + 140) == 0 ? 1 : 0);
        *(byte*)((IntPtr)d + 140) = toggled;
        if (toggled != 0)
          *(sbyte*)((IntPtr)d + 156) = 0;
      }
      SetPaneToggle(nextHelpWnd, *(byte*)((IntPtr)d + 156) != 0, true);
      // These set the panes' toggle states: the pane at offset 132 gets flag 140, the pane at
      // offset 148 gets flag 156. The layout calls below show the panes.
      SetPaneToggle(*(int*)((IntPtr)d + 132), *(byte*)((IntPtr)d + 140) != 0, true);
      byte useNow = *(byte*)((IntPtr)d + 140);
      // Example: with both flags 0, toggling the second pane sets 156 to 1, so tabbed is true and
      // SelectPane picks index 1. Toggling it again sets 156 back to 0, so tabbed is false and the
      // split returns. With a saved share of 0.4, the first pane gets 0.4 and the second 0.6.
      bool tabbed = useNow != 0 || *(byte*)((IntPtr)d + 156) != 0;
      SetPaneExpanded(*(int*)((IntPtr)d + 160), 0, useNow != 0, tabbed, false);
      SetPaneExpanded(*(int*)((IntPtr)d + 160), 1, *(byte*)((IntPtr)d + 156) != 0, tabbed, false);
      if (!tabbed)
      {
        CWnd* nowWnd = *(CWnd**)((IntPtr)d + 132);
        // The window handle is read from offset 32 of each pane's CWnd, and a missing pane passes
        // a null handle.
        HWND__* nowHandle = nowWnd == null ? null : *(HWND__**)((IntPtr)nowWnd + 32);
        SetPaneShare(*(int*)((IntPtr)d + 160), nowHandle, 100d, *(double*)((IntPtr)d + 168), false);
        CWnd* nextWnd = *(CWnd**)((IntPtr)d + 148);
        HWND__* nextHandle = nextWnd == null ? null : *(HWND__**)((IntPtr)nextWnd + 32);
        SetPaneShare(*(int*)((IntPtr)d + 160), nextHandle, 100d, 1d - *(double*)((IntPtr)d + 168), true);
      }
      else
      {
        SelectPane(*(int*)((IntPtr)d + 160), *(byte*)((IntPtr)d + 156) == 0 ? 0 : 1, 27, true);
      }
    }
  }

  /// <summary>
  /// Initialises the view-with-help record in place and returns d. The help window pointer at
  /// offset 4 starts null and stays null until CreateViewHelpWnd stores one.
  /// </summary>
  unsafe internal static CmxuViewWithHelp* ConstructViewWithHelp(CmxuViewWithHelp* d, [MarshalAs(UnmanagedType.U1)] bool showHelp)
  {
    *(bool*)d = showHelp;
    *(int*)((IntPtr)d + 4) = 0;
    *(int*)((IntPtr)d + 8) = 0;
    *(int*)((IntPtr)d + 8 + 4) = 0;
    *(int*)((IntPtr)d + 16) = 180;
    return d;
  }

  unsafe internal static void DestroyViewWithHelp(CmxuViewWithHelp* d)
  {
  }

  unsafe internal static void CreateViewHelpWnd(CmxuViewWithHelp* d, CWnd* wnd)
  {
    CmxuItemHelpWnd* helpWnd;
    // 368 bytes are allocated for the help window. If ConstructHelpWnd throws, the finally block
    // frees that memory through DeleteBlock, so a half-built window never leaks. If the allocation
    // fails, CreateHelpWnd receives null.
    CmxuItemHelpWnd* memory = (CmxuItemHelpWnd*)@new(368u);
    bool constructed = false;
    try
    {
      if (memory != null)
      {
        helpWnd = ConstructHelpWnd(memory, d, 0, false);
      }
      else
      {
        helpWnd = null;
      }
      constructed = true;
    }
    finally
    {
      if (!constructed)
      {
        ___CxxCallUnwindDelDtor((delegate* <void*,void>)(&DeleteBlock), (void*)memory);
      }
    }
    *(CmxuItemHelpWnd**)((IntPtr)d + 4) = helpWnd;
    // The pointer is already stored at offset 4 before CreateHelpWnd runs, even when it is null.
    CreateHelpWnd(helpWnd, wnd);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  unsafe internal static bool SetBaseHelp(CmxuHelpInfo* d,
      __MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016 helpType, std.wstring* help, UInt32 helpContextID)
  {
    UInt32 current;
    bool changed = true;
    // Only type 1 selects the second text. Type 0 and every other value go to the first text.
    if (helpType == (__MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016)1)
    {
      // A new text whose offset-16 field is zero skips the comparison, so setting an empty text
      // always reports a change.
      if (*(int*)((IntPtr)help + 16) != 0 && StringCompare(SecondHelpText(d), help) == 0)
      {
        if (*(int*)((IntPtr)d + 140) != 0)
        {
          current = (UInt32)(*(int*)((IntPtr)d + 148));
        }
        else if (*(int*)((IntPtr)d + 168) != 0)
        {
          current = (UInt32)(*(int*)((IntPtr)d + 176));
        }
        else
        {
          current = (UInt32)(*(int*)((IntPtr)d + 120));
        }
        // The context ID compared is the one from the slot chosen by the offset-16 fields alone.
        // Byte 61, which FirstHelpText and SecondHelpText also consult, plays no part here.
        if (current == helpContextID)
        {
          changed = false;
        }
      }
      // The base copy is overwritten even when nothing changed. The return value only tells the
      // caller whether a refresh is needed.
      StringCopyAssign((std.wstring*)((IntPtr)d + 96), help);
      *(int*)((IntPtr)d + 120) = (int)helpContextID;
    }
    else
    {
      if (*(int*)((IntPtr)help + 16) != 0 && StringCompare(FirstHelpText(d), help) == 0)
      {
        if (*(int*)((IntPtr)d + 48) != 0)
        {
          current = (UInt32)(*(int*)((IntPtr)d + 56));
        }
        else if (*(int*)((IntPtr)d + 80) != 0)
        {
          current = (UInt32)(*(int*)((IntPtr)d + 88));
        }
        else
        {
          current = (UInt32)(*(int*)((IntPtr)d + 24));
        }
        if (current == helpContextID)
        {
          changed = false;
        }
      }
      StringCopyAssign((std.wstring*)d, help);
      *(int*)((IntPtr)d + 24) = (int)helpContextID;
      *(sbyte*)((IntPtr)d + 28) = (sbyte)(helpType == (__MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016)0 ? 1 : 0);
    }
    return changed;
  }

  /// <summary>
  /// This has the same comparison as SetBaseHelp, but it writes slots 152/176 or 64/88/92. An empty
  /// text string does not skip the comparison here.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  unsafe internal static bool SetViewHelp(CmxuHelpInfo* d, __MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016 helpType, std.wstring* help, UInt32 helpContextID)
  {
    UInt32 current;
    bool changed = true;
    // Example: the first text currently comes from the base slot as "X" with ID 5, and the item
    // and view slots are empty. A call with type 0, "X" and 5 then returns false, while still
    // writing "X", 5 and flag 1 into slots 64, 88 and 92.
    if (helpType == (__MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016)1)
    {
      if (StringCompare(SecondHelpText(d), help) == 0)
      {
        if (*(int*)((IntPtr)d + 140) != 0)
        {
          current = (UInt32)(*(int*)((IntPtr)d + 148));
        }
        else if (*(int*)((IntPtr)d + 168) != 0)
        {
          current = (UInt32)(*(int*)((IntPtr)d + 176));
        }
        else
        {
          current = (UInt32)(*(int*)((IntPtr)d + 120));
        }
        if (current == helpContextID)
        {
          changed = false;
        }
      }
      StringCopyAssign((std.wstring*)((IntPtr)d + 152), help);
      *(int*)((IntPtr)d + 176) = (int)helpContextID;
    }
    else
    {
      if (StringCompare(FirstHelpText(d), help) == 0)
      {
        if (*(int*)((IntPtr)d + 48) != 0)
        {
          current = (UInt32)(*(int*)((IntPtr)d + 56));
        }
        else if (*(int*)((IntPtr)d + 80) != 0)
        {
          current = (UInt32)(*(int*)((IntPtr)d + 88));
        }
        else
        {
          current = (UInt32)(*(int*)((IntPtr)d + 24));
        }
        if (current == helpContextID)
        {
          changed = false;
        }
      }
      // The view copy is written whatever the comparison found, so a later FirstHelpText call may
      // now return this slot.
      StringCopyAssign((std.wstring*)((IntPtr)d + 64), help);
      *(int*)((IntPtr)d + 88) = (int)helpContextID;
      *(sbyte*)((IntPtr)d + 92) = (sbyte)(helpType == (__MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016)0 ? 1 : 0);
    }
    return changed;
  }

  /// <summary>
  /// This has the same comparison as SetViewHelp, but it writes slots 124/148 or 32/56/60.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  unsafe internal static bool SetItemHelp(CmxuHelpInfo* d, __MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016 helpType, std.wstring* help, UInt32 helpContextID)
  {
    UInt32 current;
    bool changed = true;
    // The comparison is against the effective text, not the old item copy. An item text equal to
    // what the view or base layer already shows, with the same ID, reports no change.
    if (helpType == (__MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016)1)
    {
      if (StringCompare(SecondHelpText(d), help) == 0)
      {
        if (*(int*)((IntPtr)d + 140) != 0)
        {
          current = (UInt32)(*(int*)((IntPtr)d + 148));
        }
        else if (*(int*)((IntPtr)d + 168) != 0)
        {
          current = (UInt32)(*(int*)((IntPtr)d + 176));
        }
        else
        {
          current = (UInt32)(*(int*)((IntPtr)d + 120));
        }
        if (current == helpContextID)
        {
          changed = false;
        }
      }
      StringCopyAssign((std.wstring*)((IntPtr)d + 124), help);
      *(int*)((IntPtr)d + 148) = (int)helpContextID;
    }
    else
    {
      if (StringCompare(FirstHelpText(d), help) == 0)
      {
        if (*(int*)((IntPtr)d + 48) != 0)
        {
          current = (UInt32)(*(int*)((IntPtr)d + 56));
        }
        else if (*(int*)((IntPtr)d + 80) != 0)
        {
          current = (UInt32)(*(int*)((IntPtr)d + 88));
        }
        else
        {
          current = (UInt32)(*(int*)((IntPtr)d + 24));
        }
        if (current == helpContextID)
        {
          changed = false;
        }
      }
      // Storing the item copy makes it take priority in FirstHelpText only once its offset-16
      // field is nonzero, or when byte 61 is set.
      StringCopyAssign((std.wstring*)((IntPtr)d + 32), help);
      *(int*)((IntPtr)d + 56) = (int)helpContextID;
      *(sbyte*)((IntPtr)d + 60) = (sbyte)(helpType == (__MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016)0 ? 1 : 0);
    }
    return changed;
  }

  /// <summary>
  /// Returns a pointer into d, not a copy, so the result stays valid only while d lives and is
  /// unchanged. For example, with the item slot empty and the view slot holding text, the view slot
  /// at offset 64 is returned.
  /// </summary>
  unsafe internal static std.wstring* FirstHelpText(CmxuHelpInfo* d)
  {
    // Byte 61 forces the item slot even when the item text is empty. Otherwise an empty item slot
    // falls through to the view slot, and an empty view slot falls through to the base slot.
    if (*(byte*)((IntPtr)d + 61) == 0 && *(int*)((IntPtr)d + 48) == 0)
    {
      if (*(int*)((IntPtr)d + 80) != 0)
      {
        return (std.wstring*)((IntPtr)d + 64);
      }
      return (std.wstring*)d;
    }
    return (std.wstring*)((IntPtr)d + 32);
  }

  unsafe internal static std.wstring* SecondHelpText(CmxuHelpInfo* d)
  {
    // Same priority as FirstHelpText over the second-text slots 124, 152 and 96, and the same byte
    // 61 also forces the item slot here.
    if (*(byte*)((IntPtr)d + 61) == 0 && *(int*)((IntPtr)d + 140) == 0)
    {
      if (*(int*)((IntPtr)d + 168) != 0)
      {
        return (std.wstring*)((IntPtr)d + 152);
      }
      return (std.wstring*)((IntPtr)d + 96);
    }
    return (std.wstring*)((IntPtr)d + 124);
  }

  unsafe internal static void ScreenToClient(CWnd* d, tagPOINT* lpPoint)
  {
    // Forwards the window handle stored at offset 32 to the ScreenToClient overload that takes an
    // int handle. The point is converted in place.
    ScreenToClient(*(int*)((IntPtr)d + 32), lpPoint);
  }

  unsafe internal static UInt32 BStrLength(CniBStr* d)
  {
    // The first int holds the BSTR pointer. Zero yields length 0 without calling SysStringLen.
    UInt32 bstr = (UInt32)(*(int*)d);
    if (bstr != 0U)
      return (UInt32)SysStringLen(bstr);
    return 0U;
  }

  unsafe internal static void RectOffset(CniRect* d, CniSize* offset)
  {
    int dx;
    // Both offset components are read before any write, so an offset that overlaps d still uses
    // its original values. Example: rect (1,2,5,6) with offset (3,-1) becomes (4,1,8,5).
    int dy = *(int*)((IntPtr)offset + 4);
    dx = *(int*)offset;
    *(int*)d = *(int*)d + dx;
    *(int*)((IntPtr)d + 4) = *(int*)((IntPtr)d + 4) + dy;
    *(int*)((IntPtr)d + 8) = *(int*)((IntPtr)d + 8) + dx;
    *(int*)((IntPtr)d + 12) = *(int*)((IntPtr)d + 12) + dy;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  unsafe internal static bool RectEquals(CniRect* d, CniRect* rhs)
  {
    // Left, top, right and bottom are compared in that order, and the first mismatch returns
    // false.
    if (*(int*)d != *(int*)rhs)
    {
      return false;
    }
    if (*(int*)((IntPtr)d + 4) != *(int*)((IntPtr)rhs + 4))
    {
      return false;
    }
    if (*(int*)((IntPtr)d + 8) != *(int*)((IntPtr)rhs + 8))
    {
      return false;
    }
    return *(int*)((IntPtr)d + 12) == *(int*)((IntPtr)rhs + 12);
  }

  unsafe internal static void RegisterIconCleanup()
  {
    // ReleaseCachedIcon is registered through _atexit_m, so it runs during shutdown. Each call
    // adds another registration.
    _atexit_m((delegate* <void>)(&ReleaseCachedIcon));
  }

  unsafe internal static AFX_MSGMAP* FrameGetMessageMap(CmxuExplorerFrame* d)
  {
    return FrameMessageMap();
  }

  unsafe internal static void RequestFrameUpdate()
  {
    HWND__* frameWnd = GetFrameWindow();
    // The request is posted, so it returns at once and the frame handles it later. Without a frame
    // window nothing is sent.
    if (frameWnd != null)
      PostMessageW(frameWnd, WM_UPDATEFRAME, 0U, 0);
  }

  unsafe internal static void GetActiveItem(ImxItemUI** activeItem)
  {
    HWND__* frameWnd = GetFrameWindow();
    // The send is synchronous, so activeItem is filled by FrameOnGetActiveItem before this
    // returns. Without a frame window, activeItem is left untouched.
    if (frameWnd != null)
      SendMessageW(frameWnd, WM_GETACTIVEITEM, 0U, activeItem);
  }

  unsafe internal static void DestroyItemViewInfo(CmxuExplorerFrame.ItemViewInfo* d)
  {
    NIIMCleanup((__MIDL___MIDL_itf_niim_0000_0000_0001*)d);
  }

  unsafe internal static void SetBusy([MarshalAs(UnmanagedType.U1)] bool isBusy)
  {
    if (isBusy)
    {
      // The interlocked updates let several threads nest busy periods. The cursor set here is the
      // same one FrameOnSetCursor keeps showing while BusyCount is positive.
      System.Threading.Interlocked.Increment(ref BusyCount);
      SetCursor(LoadCursorW(0, 32514));
    }
    else
    {
      System.Threading.Interlocked.Decrement(ref BusyCount);
    }
  }

  unsafe internal static int FrameOnUpdateFrame(CmxuExplorerFrame* d, UInt32 wParam, int lParam)
  {
    return 0;
  }

  unsafe internal static int FrameOnRegisteredMessage(CmxuExplorerFrame* d, UInt32 wParam, int lParam)
  {
    return 1;
  }

  unsafe internal static void FrameOnHandleCreated(CmxuExplorerFrame* d, object sender, EventArgs args)
  {
    // The handle is read before Detach, which clears the CWnd's stored handle. It is then
    // re-attached to the same CWnd.
    HWND__* handle = *(HWND__**)((IntPtr)d + 32);
    Detach((CWnd*)d);
    Attach((CWnd*)d, handle);
  }

  unsafe internal static int SendRegisteredMessage(HWND__* wnd, int lParam)
  {
    // A same-thread send runs the handler immediately. A post to another thread avoids blocking on
    // a cross-thread send, at the cost of running later. The lParam argument travels as wParam,
    // and the result is 1 either way.
    if (GetWindowThreadProcessId(wnd, 0) == GetCurrentThreadId())
    {
      SendMessageW(wnd, FrameRegisteredMessage, (uint)lParam, 0);
    }
    else
    {
      PostMessageW(wnd, FrameRegisteredMessage, (uint)lParam, 0);
    }
    return 1;
  }

  unsafe internal static int FrameOnMouseActivate(CmxuExplorerFrame* d, CWnd* pDesktopWnd, UInt32 nHitTest, UInt32 message)
  {
    // The window handle is recorded in MouseActivatedWindow before default handling, and open menus
    // are closed afterward.
    MouseActivatedWindow = *(int*)((IntPtr)d + 32);
    int result = Default((CWnd*)d);
    GetManagedFrame(d).CloseMenus();
    return result;
  }

  unsafe internal static void FrameOnSize(CmxuExplorerFrame* d, UInt32 nType, int cx, int cy)
  {
    Default((CWnd*)d);
  }

  unsafe internal static HWND__* GetSiteWindow(CmxuExplorerFrame* d)
  {
    if (*(byte*)((IntPtr)d + 352) != 0)
    {
      return null;
    }
    // Reads a handle stored 96 bytes before the frame pointer, so the frame must sit inside a
    // larger object that keeps it there. A nonzero byte at offset 352 returns null instead.
    return *(HWND__**)((IntPtr)d - 96);
  }

  unsafe internal static void ClearFrameFlags(CmxuExplorerFrame* d)
  {
    *(sbyte*)((IntPtr)d + 355) = 0;
    *(sbyte*)((IntPtr)d + 557) = 0;
  }

  unsafe internal static int IsMenuClosed()
  {
    HWND__* frameWnd = GetFrameWindow();
    if (frameWnd == null)
      return HResultFail;
    // Returns HResultFail with no frame window, 1 when the frame reports no menu shown, and 0
    // otherwise. Callers must tell the failure code apart from 0 and 1.
    return SendMessageW(frameWnd, WM_ISMENUSHOWN, 0, 0) == 0 ? 1 : 0;
  }

  unsafe internal static int FrameOnIsMenuShown(CmxuExplorerFrame* d, UInt32 wParam, int lParam)
  {
    return GetManagedFrame(d).IsMenuShown() ? 1 : 0;
  }

  unsafe internal static int FrameOnEraseBkgnd(CmxuExplorerFrame* d, CDC* pDC)
  {
    return 0;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  unsafe internal static bool FrameAcceptsMessage(CmxuExplorerFrame *d, tagMSG *msg, [MarshalAs(UnmanagedType.U1)] bool onlyThisThread)
  {
    // While a menu is shown every message is refused. The frame's own filtering applies only when
    // the managed frame exists and has no menu open.
    if (GetManagedFrame(d) != null && GetManagedFrame(d).IsMenuShown())
      return false;
    return IsFrameMessage(d, msg, onlyThisThread);
  }

  unsafe internal static void FrameOnWindowPosChanging(CmxuExplorerFrame *d, tagWINDOWPOS *lpwndpos)
  {
    // The bit with mask 0x100 in the WINDOWPOS flags at offset 24 is cleared after Default, so
    // whatever default handling leaves there is overridden before the move goes on.
    Default((CWnd*)d);
    *(int*)((IntPtr)lpwndpos + 24) = (*(int*)((IntPtr)lpwndpos + 24) & unchecked((int)0xFFFFFEFF));
  }

  unsafe internal static uint FrameOnGetDlgCode(CmxuExplorerFrame* d)
  {
    return 4U;
  }

  unsafe internal static int FrameOnSetCursor(CmxuExplorerFrame* d, CWnd* pWnd, UInt32 nHitTest, UInt32 message)
  {
    // The busy cursor is kept while BusyCount is positive. It is also kept while OtherBusyCount is
    // positive, unless this window's handle equals BusyExemptWindow.
    if (BusyCount <= 0)
    {
      // Example: BusyCount 0 and OtherBusyCount 2 with this window's handle equal to
      // BusyExemptWindow gives the default cursor. The same counts with any other handle keep the
      // busy cursor.
      if (OtherBusyCount <= 0 || new IntPtr((int)(*(int*)((IntPtr)d + 32))) == BusyExemptWindow)
        return Default((CWnd*)d);
    }
    SetCursor(LoadCursorW(0, 32514));
    return 1;
  }

  unsafe internal static int FrameOnGetActiveItem(CmxuExplorerFrame* d, UInt32 wParam, int lParam)
  {
    // lParam is the destination CopyActiveItem fills from the active item held at offset 336. The
    // result is 1 on success and 0 otherwise.
    return CopyActiveItem(*(int*)((IntPtr)d + 336), lParam) ? 1 : 0;
  }

  unsafe internal static int FrameOnGetUIThread(CmxuExplorerFrame* d, UInt32 wParam, int lParam)
  {
    // GetCurrentThread yields a pseudo-handle that is valid only inside the calling thread.
    // DuplicateHandle turns it into a real handle written to the address in lParam, which the
    // receiver must close.
    void* process = GetCurrentProcess();
    DuplicateHandle(process, GetCurrentThread(), process, lParam, 0U, 0, /*DUPLICATE_SAME_ACCESS*/2U);
    return 1;
  }

  unsafe internal static int FrameOnQueryEndSession(CmxuExplorerFrame* d)
  {
    // Returning 1 lets the session end, while 0 asks Windows to keep it running, depending on
    // CanCloseFrame.
    return CanCloseFrame(d) ? 1 : 0;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  unsafe internal static bool IsBusy()
  {
    // Unlike FrameOnSetCursor, this check ignores BusyExemptWindow.
    return BusyCount > 0 || OtherBusyCount > 0;
  }

  unsafe internal static void ejb(CmxuExplorerFrame* d, object sender, EventArgs args)
  {
  }

  unsafe internal static void ejc(CmxuExplorerFrame* d, object sender, EventArgs args)
  {
  }

  unsafe internal static void FrameOnToolRun(CmxuExplorerFrame* d, object sender, EventArgs args)
  {
    // The cast throws if the event was raised by anything other than a tool info object.
    NationalInstruments.SignalExpress.UI.ToolInfo toolInfo = (NationalInstruments.SignalExpress.UI.ToolInfo)sender;
    RunTool(*(int*)((IntPtr)d + 32), toolInfo);
  }

  unsafe internal static void FrameOnIdleUpdateCmdUI(CmxuExplorerFrame* d)
  {
    // Command UI state is refreshed before RefreshFrame, so menus and tools are rebuilt after it
    // is current.
    SendIdleUpdateCmdUI((CWnd*)d);
    RefreshFrame(d);
  }

  unsafe internal static void FrameOnViewShown(CmxuExplorerFrame *d, object sender, NationalInstruments.SignalExpress.UI.EventArgsWithView args)
  {
    SetActiveView(d, (NationalInstruments.SignalExpress.UI.ViewInfo)args.View);
  }

  unsafe internal static void FrameOnUpdateRequested(CmxuExplorerFrame* d, object sender, EventArgs args)
  {
    RefreshFrame(d);
  }

  unsafe internal static void FrameOnViewClosed(CmxuExplorerFrame* d, object sender, NationalInstruments.SignalExpress.UI.EventArgsWithView args)
  {
    ClearActiveView(d, (NationalInstruments.SignalExpress.UI.ViewInfo)args.View);
  }

  unsafe internal static void FrameOnHelpDisplayChanged(CmxuExplorerFrame* d, [MarshalAs(UnmanagedType.U1)] bool displayed)
  {
    // Only a real change is acted on, and the new state is stored at offset 308. On hiding, the
    // panes are refreshed only if a pane is tabbed; otherwise they are left as they are.
    if (*(byte*)((IntPtr)d + 308) != (displayed ? 1 : 0))
    {
      *(bool*)((IntPtr)d + 308) = displayed;
      if (displayed || IsAnyPaneTabbed(*(CmxuItemHelpWnd**)((IntPtr)d + 312)))
      {
        UpdateFirstHelpPane(*(CmxuItemHelpWnd**)((IntPtr)d + 312));
        UpdateSecondHelpPane(*(CmxuItemHelpWnd**)((IntPtr)d + 312));
      }
    }
  }

  unsafe internal static void RefreshFrame(CmxuExplorerFrame* d)
  {
    // Nothing is refreshed unless the int at offset 476 and the byte at offset 687 are both
    // nonzero. The BeginChanges and EndChanges calls with the same change type bracket the refresh
    // of tools, menus and views.
    if (*(int*)((IntPtr)d + 476) != 0 && *(byte*)((IntPtr)d + 687) != 0)
    {
      GetManagedFrame(d).BeginChanges((NationalInstruments.SignalExpress.UI.BeginChangeType)2);
      RefreshTools(d);
      RefreshMenus(d);
      RefreshViews(d);
      GetManagedFrame(d).EndChanges((NationalInstruments.SignalExpress.UI.BeginChangeType)2);
    }
  }

  internal static int ShowView(int show, _mxViewID viewID)
  {
    // Always reports not implemented, whatever the arguments are.
    return HResultNotImplemented;
  }

  unsafe internal static int SetCanClosePanes(int canClose)
  {
    int result;
    CmxuExplorerFrame* d;

    HWND__* frameWnd = GetFrameWindow();
    // The managed frame is changed only from the frame window's own thread. Calls from any other
    // thread, or with no CWnd mapped to the handle, return HResultFail.
    if (GetWindowThreadProcessId(frameWnd, 0) == GetCurrentThreadId())
    {
      d = (CmxuExplorerFrame*)FromHandle(frameWnd);
      if (d != null)
      {
        GetManagedFrame(d).CanClosePanes = canClose != 0;
        result = 0;
      }
      else
      {
        result = HResultFail;
      }
    }
    else
    {
      result = HResultFail;
    }
    return result;
  }

  unsafe internal static int HideView(__MIDL___MIDL_itf_niim_0000_0000_0001* itemID, _mxViewID viewID)
  {
    CmxuExplorerFrame* d;
    NationalInstruments.SignalExpress.UI.ViewInfo view;

    d = GetFrame();
    if (d != null)
    {
      view = null;
      // A missing frame or an unknown view ID is ignored, and the method still returns 0.
      if (GetManagedFrame(d).FindView(ToNETmxViewID(viewID), out view))
        GetManagedFrame(d).HideView(view);
    }
    return 0;
  }

  unsafe internal static int PinView(__MIDL___MIDL_itf_niim_0000_0000_0001* itemID, _mxViewID viewID, int pin)
  {
    CmxuExplorerFrame* d;
    NationalInstruments.SignalExpress.UI.ViewInfo view;

    d = GetFrame();
    if (d != null)
    {
      view = null;
      if (GetManagedFrame(d).FindView(ToNETmxViewID(viewID), out view))
      {
        // Nonzero pin pins the view. Zero switches it to auto-hide rather than leaving it
        // unchanged.
        if (pin != 0)
        {
          GetManagedFrame(d).PinView(view);
        }
        else
        {
          GetManagedFrame(d).AutoHideView(view);
        }
      }
    }
    return 0;
  }

  unsafe internal static int ShowToolTip(int show, int x, int y, char* title, char* text, __MIDL___MIDL_itf_MxProviderInterface_0000_0000_0031 type, HICON__* icon)
  {
    CmxuExplorerFrame* d = GetFrame();
    if (d != null)
    {
      if (show != 0)
      {
        // The image index stays -1 except for type 4, where the given icon is added to the frame's
        // image list first. Hiding ignores position, texts and icon.
        int imageIndex = -1;
        if (type == (__MIDL___MIDL_itf_MxProviderInterface_0000_0000_0031)4)
        {
          IntPtr iconHandle = new IntPtr(icon);
          imageIndex = NationalInstruments.SignalExpress.Shared.SharedImageList.AddIcon(
            GetManagedFrame(d).ImageList, iconHandle);
        }
        GetManagedFrame(d).ShowToolTip(x, y, ToNETString(title), ToNETString(text), ImageTypeConvert(type), imageIndex);
      }
      else
      {
        GetManagedFrame(d).HideToolTip();
      }
    }
    return 0;
  }
  
  unsafe internal static int SetViewOptions(_mxViewID viewID, int canClose, int canFloat, int canPin)
  {
    int result;
    CmxuExplorerFrame* d;
    NationalInstruments.SignalExpress.UI.ViewInfo view;

    d = GetFrame();
    if (d != null)
    {
      NationalInstruments.SignalExpress.UI.mxTypes.mxViewID netViewID;

      netViewID = ToNETmxViewID(viewID);
      view = null;
      // An unknown view returns HResultFail before any option changes. The three int flags become
      // booleans, so any nonzero value means true.
      if (!GetManagedFrame(d).FindView(netViewID, out view))
        return HResultFail;
      GetManagedFrame(d).UpdateViewOptions(view, canClose != 0, canFloat != 0, canPin != 0);
      result = 0;
    }
    else
    {
      result = HResultFail;
    }
    return result;
  }

  unsafe internal static void DestroyStatusBarTextInfo(CmxuExplorerFrame.StatusBarTextInfo* d)
  {
    NIIMCleanup((__MIDL___MIDL_itf_niim_0000_0000_0001*)d);
  }

  /// <summary>
  /// Each ToConstIterator overload copies the single 32-bit position word from the iterator into
  /// result and returns result, so both refer to the same element.
  /// </summary>
  unsafe internal static std.su* ToConstIterator(std.sw* d, std.su *result)
  {
    *(int*)result = *(int*)d;
    return result;
  }

  unsafe internal static std.sx* ToConstIterator(std.sz* d, std.sx* result)
  {
    *(int*)result = *(int*)d;
    return result;
  }

  unsafe internal static std.ta* ToConstIterator(std.tc* d, std.ta* result)
  {
    *(int*)result = *(int*)d;
    return result;
  }

  unsafe internal static std.td* ToConstIterator(std.tf* d, std.td* result)
  {
    *(int*)result = *(int*)d;
    return result;
  }

  unsafe internal static std.th* ToConstIterator(std.tj* d, std.th* result)
  {
    *(int*)result = *(int*)d;
    return result;
  }

  unsafe internal static std.tk* ToConstIterator(std.tl* d, std.tk* result)
  {
    *(int*)result = *(int*)d;
    return result;
  }

  unsafe internal static void DequePopFront(std.tm* d)
  {
    *(int*)((IntPtr)d + 16) = *(int*)((IntPtr)d + 16) + -1;
    if (*(int*)((IntPtr)d + 16) == 0)
    {
      *(int*)((IntPtr)d + 12) = 0;
    }
    else
    {
      *(int*)((IntPtr)d + 12) = *(int*)((IntPtr)d + 12) + 1;
    }
  }

  unsafe internal static std.tn* ToConstIterator(std.sg* d, std.tn* result)
  {
    *(int*)result = *(int*)d;
    return result;
  }

  [System.Security.SecuritySafeCritical]
  unsafe internal static byte[] GetGcRoot(BytesGcRoot* d)
  {
    // The stored int is turned back into a GCHandle. Its target is cast to byte[], so a different
    // target type throws.
    IntPtr handle = new IntPtr(*(int*)d);
    GCHandle gcHandle = GCHandle.FromIntPtr(handle);
    return (byte[])gcHandle.Target;
  }

  [System.Diagnostics.DebuggerStepThrough]
  [System.Security.SecurityCritical]
  unsafe internal static BytesGcRoot* SetGcRoot(BytesGcRoot* d, byte[] t)
  {
    IntPtr handle = new IntPtr(*(int*)d);
    GCHandle gcHandle = GCHandle.FromIntPtr(handle);
    // The target is replaced in the existing handle, so no new handle is allocated and the old
    // array becomes collectable.
    gcHandle.Target = t;
    return d;
  }

  [System.Diagnostics.DebuggerStepThrough]
  [System.Security.SecurityCritical]
  unsafe internal static void DestroyGcRoot(BytesGcRoot* d)
  {
    IntPtr handle = new IntPtr(*(int*)d);
    GCHandle gcHandle = GCHandle.FromIntPtr(handle);
    // The handle is freed and the stored value zeroed. Later Get or Set calls then pass a zero
    // handle to GCHandle.FromIntPtr, which throws.
    gcHandle.Free();
    *(int*)d = 0;
  }

  [System.Diagnostics.DebuggerStepThrough]
  [System.Security.SecuritySafeCritical]
  unsafe internal static BytesGcRoot* ConstructGcRoot(BytesGcRoot* d)
  {
    // The handle is allocated with no target, which SetGcRoot sets later. It is stored as a 32-bit
    // int, so it assumes a 32-bit process.
    IntPtr handle = GCHandle.ToIntPtr(GCHandle.Alloc(null));
    *(int*)d = handle.ToInt32();
    return d;
  }

  unsafe internal static std.sf* ToConstIterator(std.tq* d, std.sf* result)
  {
    *(int*)result = *(int*)d;
    return result;
  }

  unsafe internal static std.sl* InitializeTree(std.sl* d)
  {
    *(int*)d = 0;
    *(int*)((IntPtr)d + 4) = 0;
    *(int*)d = AllocateHeadNode((std.uv*)d);
    return d;
  }

  unsafe internal static std.sm* InitializeTree(std.sm* d)
  {
    *(int*)d = 0;
    *(int*)((IntPtr)d + 4) = 0;
    *(int*)d = AllocateHeadNode((std.ut*)d);
    return d;
  }

  unsafe internal static std.rv* VectorEnd(std.sq* d, std.rv* result)
  {
    *(int*)result = *(int*)((IntPtr)d + 4);
    return result;
  }

  unsafe internal static std.rv* VectorBegin(std.sq* d, std.rv* result)
  {
    *(int*)result = *(int*)d;
    return result;
  }

  unsafe internal static void DestroyVector(std.sq* d)
  {
    TidyVector(d);
  }

  unsafe internal static CmxuExplorerFrame.delegate_proxy_type GetDelegateProxy(msclr.delegate_map.@internal.delegate_proxy_factory* d, CmxuExplorerFrame* pNativeTarget)
  {
    msclr.delegate_map.@internal.delegate_proxy_factory* proxyHolder = (msclr.delegate_map.@internal.delegate_proxy_factory*)((IntPtr)d + 4);
    // The proxy is created on first use only. Later calls return the same proxy for this factory,
    // even if pNativeTarget differs.
    if (GetGcRoot((ProxyGcRoot*)proxyHolder) == null)
      SetGcRoot((ProxyGcRoot*)proxyHolder, new CmxuExplorerFrame.delegate_proxy_type(pNativeTarget));
    return GetGcRoot((ProxyGcRoot*)proxyHolder);
  }

  unsafe internal static void DestroyEmpty(std.tr* d)
  {
  }

  unsafe internal static void FreeHeadNode(std.ue* d)
  {
    // The FreeHeadNode overloads differ only in the element size passed, which must be the node
    // size of that tree type (20, 24 or 28 bytes).
    DeallocateElements((void*)*(int*)d, 1U, 24U);
  }

  unsafe internal static void FreeHeadNode(std.uf* d)
  {
    DeallocateElements((void*)*(int*)d, 1U, 24U);
  }

  unsafe internal static void FreeHeadNode(std.uh* d)
  {
    DeallocateElements((void*)*(int*)d, 1U, 24U);
  }

  unsafe internal static void FreeHeadNode(std.uj* d)
  {
    DeallocateElements((void*)*(int*)d, 1U, 24U);
  }

  unsafe internal static void DestroyEmpty(std.uk* d)
  {
  }

  unsafe internal static void FreeHeadNode(std.um* d)
  {
    DeallocateElements((void*)*(int*)d, 1U, 20U);
  }

  unsafe internal static void FreeHeadNode(std.uo* d)
  {
    DeallocateElements((void*)*(int*)d, 1U, 24U);
  }

  unsafe internal static void FreeHeadNode(std.uq* d)
  {
    DeallocateElements((void*)*(int*)d, 1U, 28U);
  }
}
