using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
  unsafe internal static CmxuHelpInfo* ebl(CmxuHelpInfo* d, CmxuHelpInfo* source)
  {
    // The help info holds six text slots, each followed by an int context ID, and some followed by
    // flag bytes. Each slot goes through ffw, while the plain fields are copied directly. Offsets
    // 24/28 go with slot 0, 56/60/61 with slot 32, 88/92 with slot 64, 120 with slot 96, 148 with
    // slot 124, and 176 with slot 152.
    StringCopyAssign((std.bd*)d, (std.bd*)source);
    *(int*)((IntPtr)d + 24) = *(int*)((IntPtr)source + 24);
    *(byte*)((IntPtr)d + 28) = *(byte*)((IntPtr)source + 28);
    StringCopyAssign((std.bd*)((IntPtr)d + 32), (std.bd*)((IntPtr)source + 32));
    *(int*)((IntPtr)d + 56) = *(int*)((IntPtr)source + 56);
    *(byte*)((IntPtr)d + 60) = *(byte*)((IntPtr)source + 60);
    *(byte*)((IntPtr)d + 61) = *(byte*)((IntPtr)source + 61);
    StringCopyAssign((std.bd*)((IntPtr)d + 64), (std.bd*)((IntPtr)source + 64));
    *(int*)((IntPtr)d + 88) = *(int*)((IntPtr)source + 88);
    *(byte*)((IntPtr)d + 92) = *(byte*)((IntPtr)source + 92);
    StringCopyAssign((std.bd*)((IntPtr)d + 96), (std.bd*)((IntPtr)source + 96));
    *(int*)((IntPtr)d + 120) = *(int*)((IntPtr)source + 120);
    StringCopyAssign((std.bd*)((IntPtr)d + 124), (std.bd*)((IntPtr)source + 124));
    *(int*)((IntPtr)d + 148) = *(int*)((IntPtr)source + 148);
    StringCopyAssign((std.bd*)((IntPtr)d + 152), (std.bd*)((IntPtr)source + 152));
    *(int*)((IntPtr)d + 176) = *(int*)((IntPtr)source + 176);
    return d;
  }

  /// <summary>
  /// Nested defer calls are counted at offset 360. Only the call that brings the count back to zero
  /// runs the refresh. Each true call must be matched by exactly one false call, or the refresh
  /// never runs.
  /// </summary>
  unsafe internal static void ebn(CmxuItemHelpWnd* d, [MarshalAs(UnmanagedType.U1)] bool defer)
  {
    if (defer)
    {
      ++*(int*)((IntPtr)d + 360);
      return;
    }
    --*(int*)((IntPtr)d + 360);
    // This is reached only when the count has dropped to zero. If there are more false calls than
    // true calls, the count goes negative and later refreshes are skipped.
    if (*(int*)((IntPtr)d + 360) != 0)
      return;
    // The refresh runs in the same order as in ejs (ecf, then ecg), and ebw follows.
    ecf(d);
    ecg(d);
    ebw(d);
  }

  unsafe internal static void ebo(CmxuItemHelpWnd* d, gz* item)
  {
    // If czo matches the item's first int against the field at offset 164, the help info is left
    // as it is.
    if (czo((gz*)((nint)d + 164), *(int*)item))
      return;
    ect((CmxuHelpInfo*)((nint)d + 180));
  }

  [return: MarshalAs(UnmanagedType.U1)]
  unsafe internal static bool ebq(CmxuItemHelpWnd* d)
  {
    int bothPresent;
    CmxuItemHelpWnd* helpInfo = (CmxuItemHelpWnd*)((IntPtr)d + 180);
    // The result is true only when both the current ecr slot and the current ecs slot have a
    // nonzero int at offset 16.
    if (*(int*)((IntPtr)ecr((CmxuHelpInfo*)helpInfo) + 16) != 0 && *(int*)((IntPtr)ecs((CmxuHelpInfo*)helpInfo) + 16) != 0)
    {
      bothPresent = 1;
    }
    else
    {
      bothPresent = 0;
    }
    return (byte)bothPresent != 0;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  unsafe internal static bool ebr(CmxuItemHelpWnd* d)
  {
    // When fcj() reports false, the method returns false whatever the tab flags at offsets 141 and
    // 157 hold.
    if (!fcj())
    {
      return false;
    }
    int anyTabbed;
    if (*(byte*)((IntPtr)d + 141) == 0 && *(byte*)((IntPtr)d + 157) == 0)
    {
      anyTabbed = 0;
    }
    else
    {
      anyTabbed = 1;
    }
    return (byte)anyTabbed != 0;
  }

  unsafe internal static void ebx(CmxuItemHelpWnd* d, UInt32 nType, int cx, int cy)
  {
    eza((CWnd*)d);
    ebw(d);
  }

  unsafe internal static int ecb(CmxuItemHelpWnd *d, CDC *pDC)
  {
    return 1;
  }

  unsafe internal static void ece(CmxuItemHelpWnd* d, int bShow, uint nStatus)
  {
    eza((CWnd*)d);
  }

  /// <summary>
  /// This method acts only when neither pane is tabbed (bytes 141 and 157 are zero) and ebq reports
  /// both help texts present.
  /// </summary>
  unsafe internal static void ech(CmxuItemHelpWnd* d, CmxuItemHelpPane* pane)
  {
    if (*(byte*)((IntPtr)d + 141) == 0 && *(byte*)((IntPtr)d + 157) == 0 && (byte)(ebq(d) ? 1 : 0) != 0)
    {
      // When neither pane is expanded yet, the split ratio at offset 168 is read from the layout
      // before either flag changes. This keeps the ratio for restoring the side-by-side layout
      // later.
      if (*(byte*)((IntPtr)d + 156) == 0 && *(byte*)((IntPtr)d + 140) == 0)
      {
        *(double*)((IntPtr)d + 168) = fcz(*(int*)((IntPtr)d + 160), 0);
      }
      bool tabbed;
      HWND__* nextHandle;
      CWnd* nextWnd;
      HWND__* nowHandle;
      CWnd* nowWnd;
      int anyTab;
      uint nextHelpWnd = (uint)(*(int*)((IntPtr)d + 148));
      // The pane passed in is compared with the window pointer stored at offset 148. A match
      // toggles flag 156; any other pane toggles flag 140.
      if ((nint)pane == (nint)nextHelpWnd)
      {
        byte toggled = (byte)(*(byte*)((IntPtr)d + 156) == 0 ? 1 : 0);
        *(byte*)((IntPtr)d + 156) = toggled;
        // Turning one flag on clears the other, so at most one of the two panes is expanded at a
        // time.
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
      ebe(nextHelpWnd, *(byte*)((IntPtr)d + 156) != 0, true);
      byte showNow = (byte)(*(byte*)((IntPtr)d + 140) != 0 ? 1 : 0);
      // These set the panes' toggle states: the pane at offset 132 gets flag 140, the pane at
      // offset 148 gets flag 156. The layout calls below show the panes.
      ebe(*(int*)((IntPtr)d + 132), showNow != 0, true);
      byte useNow = *(byte*)((IntPtr)d + 140);
      if (useNow == 0 && *(byte*)((IntPtr)d + 156) == 0)
      {
        anyTab = 0;
      }
      else
      {
        anyTab = 1;
      }
      tabbed = (byte)anyTab != 0;
      fdf(*(int*)((IntPtr)d + 160), 0, useNow != 0, tabbed, false);
      fdf(*(int*)((IntPtr)d + 160), 1, *(byte*)((IntPtr)d + 156) != 0, tabbed, false);
      // When neither flag is set, both panes are sized from the saved ratio, and the two shares
      // sum to 1. For example, a ratio of 0.3 gives the first pane 0.3 and the second 0.7.
      if (!tabbed)
      {
        nowWnd = *(CWnd**)((IntPtr)d + 132);
        if (nowWnd == null)
        {
          nowHandle = null;
        }
        else
        {
          // The window handle is read at offset 32 of the CWnd. A null pane passes a null handle.
          nowHandle = *(HWND__**)((IntPtr)nowWnd + 32);
        }
        fcy(*(int*)((IntPtr)d + 160), nowHandle, 100d, *(double*)((IntPtr)d + 168), false);
        nextWnd = *(CWnd**)((IntPtr)d + 148);
        if (nextWnd == null)
        {
          nextHandle = null;
        }
        else
        {
          nextHandle = *(HWND__**)((IntPtr)nextWnd + 32);
        }
        fcy(*(int*)((IntPtr)d + 160), nextHandle, 100d, 1d - *(double*)((IntPtr)d + 168), true);
      }
      else
      {
        int tabIndex;
        if (*(byte*)((IntPtr)d + 156) == 0)
        {
          tabIndex = 0;
        }
        else
        {
          tabIndex = 1;
        }
        // When one pane is expanded, layout index 1 is selected if flag 156 is set, and index 0
        // otherwise.
        fdc(*(int*)((IntPtr)d + 160), tabIndex, 27, true);
      }
    }
  }

  /// <summary>
  /// The flag is stored first, then the help window pointer at offset 4 and the two ints after it
  /// are zeroed. The int at offset 16 starts at 180.
  /// </summary>
  unsafe internal static CmxuViewWithHelp* eci(CmxuViewWithHelp* d, [MarshalAs(UnmanagedType.U1)] bool showHelp)
  {
    *(bool*)d = showHelp;
    *(int*)((IntPtr)d + 4) = 0;
    *(int*)((IntPtr)d + 8) = 0;
    *(int*)((IntPtr)d + 8 + 4) = 0;
    *(int*)((IntPtr)d + 16) = 180;
    return d;
  }

  unsafe internal static void ecj(CmxuViewWithHelp* d)
  {
  }

  unsafe internal static void eck(CmxuViewWithHelp* d, CWnd* wnd)
  {
    CmxuItemHelpWnd* helpWnd;
    // 368 bytes are allocated for the help window. If ebi throws, the finally block frees that
    // memory through ceq, so a half-built window never leaks. If the allocation fails, ebv
    // receives null.
    CmxuItemHelpWnd* memory = (CmxuItemHelpWnd*)@new(368u);
    bool constructed = false;
    try
    {
      if (memory != null)
      {
        helpWnd = ebi(memory, d, 0, false);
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
        ___CxxCallUnwindDelDtor((delegate* <void*,void>)(&ceq), (void*)memory);
      }
    }
    *(CmxuItemHelpWnd**)((IntPtr)d + 4) = helpWnd;
    ebv(helpWnd, wnd);
  }

  /// <summary>
  /// This writes the slot at offset 96 (type 1) or offset 0 (other types), along with its context
  /// ID. It returns false only when the new text is nonempty, differs from the text currently
  /// shown, and the shown context ID equals helpContextID. The write happens in every case.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  unsafe internal static bool eco(CmxuHelpInfo* d,
      __MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016 helpType, std.bd* help, UInt32 helpContextID)
  {
    UInt32 current;
    bool changed = true;
    if (helpType == (__MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016)1)
    {
      if ((uint)*(int*)((IntPtr)help + 16) != 0 && (byte)(col(ecs(d), help) == 0 ? 1 : 0) != 0)
      {
        // The shown context ID comes from the first nonempty slot, checked in this order: slot 124
        // (ID 148), slot 152 (ID 176), then slot 96 (ID 120).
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
      StringCopyAssign((std.bd*)((IntPtr)d + 96), help);
      *(int*)((IntPtr)d + 120) = (int)helpContextID;
    }
    else
    {
      if ((uint)(*(int*)((IntPtr)help + 16)) != 0 && (byte)(col(ecr(d), help) == 0 ? 1 : 0) != 0)
      {
        // The same precedence applies on this side: slot 32 (ID 56), then slot 64 (ID 88), then
        // slot 0 (ID 24).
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
      StringCopyAssign((std.bd*)d, help);
      *(int*)((IntPtr)d + 24) = (int)helpContextID;
      // Byte 28 is set only when helpType is 0.
      int isDefault = helpType == (__MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016)0 ? 1 : 0;
      *(sbyte*)((IntPtr)d + 28) = (sbyte)isDefault;
    }
    return changed;
  }

  /// <summary>
  /// This has the same comparison as eco, but it writes slots 152/176 or 64/88/92. An empty text
  /// string does not skip the comparison here.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  unsafe internal static bool ecp(CmxuHelpInfo* d, __MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016 helpType, std.bd* help, UInt32 helpContextID)
  {
    UInt32 current;
    bool changed = true;
    if (helpType == (__MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016)1)
    {
      if ((byte)(col(ecs(d), help) == 0 ? 1 : 0) != 0)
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
      StringCopyAssign((std.bd*)((IntPtr)d + 152), help);
      *(int*)((IntPtr)d + 176) = (int)helpContextID;
    }
    else
    {
      if ((byte)(col(ecr(d), help) == 0 ? 1 : 0) != 0)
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
      StringCopyAssign((std.bd*)((IntPtr)d + 64), help);
      *(int*)((IntPtr)d + 88) = (int)helpContextID;
      int isDefault = helpType == (__MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016)0 ? 1 : 0;
      *(sbyte*)((IntPtr)d + 92) = (sbyte)isDefault;
    }
    return changed;
  }

  /// <summary>
  /// This has the same comparison as ecp, but it writes slots 124/148 or 32/56/60.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  unsafe internal static bool ecq(CmxuHelpInfo* d, __MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016 helpType, std.bd* help, UInt32 helpContextID)
  {
    UInt32 current;
    bool changed = true;
    if (helpType == (__MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016)1)
    {
      if ((byte)(col(ecs(d), help) == 0 ? 1 : 0) != 0)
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
      StringCopyAssign((std.bd*)((IntPtr)d + 124), help);
      *(int*)((IntPtr)d + 148) = (int)helpContextID;
    }
    else
    {
      if ((byte)(col(ecr(d), help) == 0 ? 1 : 0) != 0)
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
      StringCopyAssign((std.bd*)((IntPtr)d + 32), help);
      *(int*)((IntPtr)d + 56) = (int)helpContextID;
      int isDefault = helpType == (__MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016)0 ? 1 : 0;
      *(sbyte*)((IntPtr)d + 60) = (sbyte)isDefault;
    }
    return changed;
  }

  /// <summary>
  /// Slot 32 wins when byte 61 is set or slot 32 is nonempty. Slot 64 comes next, and slot 0 is
  /// used last.
  /// </summary>
  unsafe internal static std.bd* ecr(CmxuHelpInfo* d)
  {
    if (*(byte*)((IntPtr)d + 61) == 0 && *(int*)((IntPtr)d + 48) == 0)
    {
      if (*(int*)((IntPtr)d + 80) != 0)
      {
        return (std.bd*)((IntPtr)d + 64);
      }
      return (std.bd*)d;
    }
    return (std.bd*)((IntPtr)d + 32);
  }

  /// <summary>
  /// Byte 61 also forces slot 124. Otherwise slot 124 is used if nonempty, then slot 152, then slot
  /// 96.
  /// </summary>
  unsafe internal static std.bd* ecs(CmxuHelpInfo* d)
  {
    if (*(byte*)((IntPtr)d + 61) == 0 && *(int*)((IntPtr)d + 140) == 0)
    {
      if (*(int*)((IntPtr)d + 168) != 0)
      {
        return (std.bd*)((IntPtr)d + 152);
      }
      return (std.bd*)((IntPtr)d + 96);
    }
    return (std.bd*)((IntPtr)d + 124);
  }

  unsafe internal static void ecu(CWnd* d, tagPOINT* lpPoint)
  {
    ScreenToClient(*(int*)((IntPtr)d + 32), lpPoint);
  }

  unsafe internal static UInt32 ecw(CniBStr* d)
  {
    // A zero BSTR gives length 0 without calling SysStringLen.
    UInt32 bstr = (UInt32)(*(int*)d);
    if (bstr != 0U)
      return (UInt32)SysStringLen(bstr);
    return 0U;
  }

  /// <summary>
  /// Both corners move by the same offset. For example, the rectangle (1,2,5,6) moved by (3,4)
  /// becomes (4,6,8,10).
  /// </summary>
  unsafe internal static void ecx(CniRect* d, CniSize* offset)
  {
    int dx;
    int dy = *(int*)((IntPtr)offset + 4);
    dx = *(int*)offset;
    *(int*)d = *(int*)d + dx;
    *(int*)((IntPtr)d + 4) = *(int*)((IntPtr)d + 4) + dy;
    *(int*)((IntPtr)d + 8) = *(int*)((IntPtr)d + 8) + dx;
    *(int*)((IntPtr)d + 12) = *(int*)((IntPtr)d + 12) + dy;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  unsafe internal static bool ecy(CniRect* d, CniRect* rhs)
  {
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
    int equal;
    if (*(int*)((IntPtr)d + 12) == *(int*)((IntPtr)rhs + 12))
    {
      equal = 1;
    }
    else
    {
      equal = 0;
    }
    return (byte)equal != 0;
  }

  unsafe internal static void edj()
  {
    _atexit_m((delegate* <void>)(&edk));
  }

  unsafe internal static AFX_MSGMAP* eej(CmxuExplorerFrame* d)
  {
    return eek();
  }

  unsafe internal static void efa()
  {
    HWND__* frameWnd = efx();
    if (frameWnd != null)
      PostMessageW(frameWnd, 1134U, 0U, 0);
  }

  unsafe internal static void efk(ImxItemUI** activeItem)
  {
    HWND__* frameWnd = efx();
    if (frameWnd != null)
      SendMessageW(frameWnd, 1130u, 0U, activeItem);
  }

  unsafe internal static void efr(CmxuExplorerFrame.ItemViewInfo* d)
  {
    NIIMCleanup((__MIDL___MIDL_itf_niim_0000_0000_0001*)d);
  }

  /// <summary>
  /// Busy calls are counted with interlocked updates, so nested work keeps the cursor busy until
  /// every increment has its matching decrement. The decrement does not reset the cursor itself.
  /// </summary>
  unsafe internal static void ega([MarshalAs(UnmanagedType.U1)] bool isBusy)
  {
    if (isBusy)
    {
      System.Threading.Interlocked.Increment(ref bwm);
      SetCursor(LoadCursorW(0, 32514));
    }
    else
    {
      System.Threading.Interlocked.Decrement(ref bwm);
    }
  }

  unsafe internal static int egh(CmxuExplorerFrame* d, UInt32 wParam, int lParam)
  {
    return 0;
  }

  unsafe internal static int egi(CmxuExplorerFrame* d, UInt32 wParam, int lParam)
  {
    return 1;
  }

  unsafe internal static void egj(CmxuExplorerFrame* d, object sender, EventArgs args)
  {
    HWND__* handle = *(HWND__**)((IntPtr)d + 32);
    fdy((CWnd*)d);
    fbd((CWnd*)d, handle);
  }

  /// <summary>
  /// A window on this thread gets the message synchronously. A window on another thread gets it
  /// posted, so this thread never blocks on the other one. The return value of 1 continues any
  /// enumeration that calls this.
  /// </summary>
  unsafe internal static int egr(HWND__* wnd, int lParam)
  {
    if (GetWindowThreadProcessId(wnd, 0) == GetCurrentThreadId())
    {
      SendMessageW(wnd, buk, (uint)lParam, 0);
    }
    else
    {
      PostMessageW(wnd, buk, (uint)lParam, 0);
    }
    return 1;
  }

  unsafe internal static int egt(CmxuExplorerFrame* d, CWnd* pDesktopWnd, UInt32 nHitTest, UInt32 message)
  {
    // The window handle is recorded in btx before default handling, and open menus are closed
    // afterward.
    btx = *(int*)((IntPtr)d + 32);
    int result = eza((CWnd*)d);
    egk(d).CloseMenus();
    return result;
  }

  unsafe internal static void egu(CmxuExplorerFrame* d, UInt32 nType, int cx, int cy)
  {
    eza((CWnd*)d);
  }

  unsafe internal static HWND__* egv(CmxuExplorerFrame* d)
  {
    // When byte 352 is set, no handle is returned.
    if (*(byte*)((IntPtr)d + 352) != 0)
    {
      return null;
    }
    return *(HWND__**)((IntPtr)d - 96);
  }

  unsafe internal static void egw(CmxuExplorerFrame* d)
  {
    *(sbyte*)((IntPtr)d + 355) = 0;
    *(sbyte*)((IntPtr)d + 557) = 0;
  }

  /// <summary>
  /// The result is a failure HRESULT when there is no frame window. Otherwise it returns 1 when the
  /// message returns 0, and 0 when the message returns anything else.
  /// </summary>
  unsafe internal static int ehi()
  {
    HWND__* frameWnd = efx();
    if (frameWnd == null)
      return unchecked((int)0x80004005);
    int result;
    if (SendMessageW(frameWnd, 1141u, 0, 0) == 0)
    {
      result = 1;
    }
    else
    {
      result = 0;
    }
    return result;
  }

  unsafe internal static int ehj(CmxuExplorerFrame* d, UInt32 wParam, int lParam)
  {
    return egk(d).IsMenuShown() ? 1 : 0;
  }

  unsafe internal static int ehq(CmxuExplorerFrame* d, CDC* pDC)
  {
    return 0;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  unsafe internal static bool eii(CmxuExplorerFrame *d, tagMSG *msg, [MarshalAs(UnmanagedType.U1)] bool onlyThisThread)
  {
    if (egk(d) != null && egk(d).IsMenuShown())
      return false;
    return eij(d, msg, onlyThisThread);
  }

  unsafe internal static void eio(CmxuExplorerFrame *d, tagWINDOWPOS *lpwndpos)
  {
    // Default handling runs first. Bit 0x100 of the flags field is cleared afterward, so only
    // later handlers see the changed flags.
    eza((CWnd*)d);
    *(int*)((IntPtr)lpwndpos + 24) = (*(int*)((IntPtr)lpwndpos + 24) & unchecked((int)0xFFFFFEFF));
  }

  unsafe internal static uint eis(CmxuExplorerFrame* d)
  {
    return 4U;
  }

  unsafe internal static int eit(CmxuExplorerFrame* d, CWnd* pWnd, UInt32 nHitTest, UInt32 message)
  {
    // The busy cursor is kept while bwm is positive. It is also kept while buu is positive, unless
    // this window's handle equals bwx.
    if (bwm <= 0)
    {
      if (buu <= 0 || new IntPtr((int)(*(int*)((IntPtr)d + 32))) == bwx)
        return eza((CWnd*)d);
    }
    SetCursor(LoadCursorW(0, 32514));
    return 1;
  }

  unsafe internal static int eiu(CmxuExplorerFrame* d, UInt32 wParam, int lParam)
  {
    return cvb(*(int*)((IntPtr)d + 336), lParam) ? 1 : 0;
  }

  unsafe internal static int eix(CmxuExplorerFrame* d, UInt32 wParam, int lParam)
  {
    void* process = GetCurrentProcess();
    // Duplicates the current thread pseudo-handle into a real handle, which is written to the
    // address given in lParam.
    DuplicateHandle(process, GetCurrentThread(), process, lParam, 0U, 0, /*DUPLICATE_SAME_ACCESS*/2U);
    return 1;
  }

  unsafe internal static int eiy(CmxuExplorerFrame* d)
  {
    return ehn(d) ? 1 : 0;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  unsafe internal static bool eiz()
  {
    int busy;
    if (bwm <= 0 && buu <= 0)
    {
      busy = 0;
    }
    else
    {
      busy = 1;
    }
    return (byte)busy != 0;
  }

  unsafe internal static void ejb(CmxuExplorerFrame* d, object sender, EventArgs args)
  {
  }

  unsafe internal static void ejc(CmxuExplorerFrame* d, object sender, EventArgs args)
  {
  }

  unsafe internal static void ejf(CmxuExplorerFrame* d, object sender, EventArgs args)
  {
    NationalInstruments.SignalExpress.UI.ToolInfo toolInfo = (NationalInstruments.SignalExpress.UI.ToolInfo)sender;
    ddg(*(int*)((IntPtr)d + 32), toolInfo);
  }

  unsafe internal static void ejg(CmxuExplorerFrame* d)
  {
    fed((CWnd*)d);
    eka(d);
  }

  unsafe internal static void ejj(CmxuExplorerFrame *d, object sender, NationalInstruments.SignalExpress.UI.EventArgsWithView args)
  {
    ejm(d, (NationalInstruments.SignalExpress.UI.ViewInfo)args.View);
  }

  unsafe internal static void ejp(CmxuExplorerFrame* d, object sender, EventArgs args)
  {
    eka(d);
  }

  unsafe internal static void ejq(CmxuExplorerFrame* d, object sender, NationalInstruments.SignalExpress.UI.EventArgsWithView args)
  {
    ejr(d, (NationalInstruments.SignalExpress.UI.ViewInfo)args.View);
  }

  unsafe internal static void ejs(CmxuExplorerFrame* d, [MarshalAs(UnmanagedType.U1)] bool displayed)
  {
    // Nothing happens unless the displayed state actually changes. Help is refreshed when the
    // state becomes displayed, or when it becomes hidden while a help pane is tabbed.
    if (*(byte*)((IntPtr)d + 308) != (displayed ? 1 : 0))
    {
      *(bool*)((IntPtr)d + 308) = displayed;
      if (displayed || ebr(*(CmxuItemHelpWnd**)((IntPtr)d + 312)))
      {
        ecf(*(CmxuItemHelpWnd**)((IntPtr)d + 312));
        ecg(*(CmxuItemHelpWnd**)((IntPtr)d + 312));
      }
    }
  }

  unsafe internal static void eka(CmxuExplorerFrame* d)
  {
    int hasProject;
    if (*(int*)((IntPtr)d + 476) == 0)
    {
      hasProject = 0;
    }
    else
    {
      hasProject = 1;
    }
    // This runs only with a nonzero project field at offset 476 and byte 687 set. The three
    // updates are batched between BeginChanges and EndChanges of the same type.
    if ((byte)hasProject != 0 && *(byte*)((IntPtr)d + 687) != 0)
    {
      egk(d).BeginChanges((NationalInstruments.SignalExpress.UI.BeginChangeType)2);
      ekb(d);
      ekc(d);
      ejv(d);
      egk(d).EndChanges((NationalInstruments.SignalExpress.UI.BeginChangeType)2);
    }
  }

  internal static int ekj(int show, _mxViewID viewID)
  {
    return unchecked((int)0x80004001);
  }

  unsafe internal static int ekk(int canClose)
  {
    int result;
    CmxuExplorerFrame* d;

    HWND__* frameWnd = efx();
    // Only the frame's own thread may change pane closing. Other threads get a failure HRESULT.
    if (GetWindowThreadProcessId(frameWnd, 0) == GetCurrentThreadId())
    {
      d = (CmxuExplorerFrame*)eyx(frameWnd);
      if (d != null)
      {
        byte closable;
        if (canClose == 0)
        {
          closable = 0;
        }
        else
        {
          closable = 1;
        }
        byte canClosePanes = closable;
        egk(d).CanClosePanes = (canClosePanes != 0);
        result = 0;
      }
      else
      {
        result = -2147467259;
      }
    }
    else
    {
      result = -2147467259;
    }
    return result;
  }

  unsafe internal static int ekl(__MIDL___MIDL_itf_niim_0000_0000_0001* itemID, _mxViewID viewID)
  {
    CmxuExplorerFrame* d;
    NationalInstruments.SignalExpress.UI.ViewInfo view;

    d = efy();
    if (d != null)
    {
      view = null;
      if (egk(d).FindView(ToNETmxViewID(viewID), out view))
        egk(d).HideView(view);
    }
    return 0;
  }

  unsafe internal static int ekm(__MIDL___MIDL_itf_niim_0000_0000_0001* itemID, _mxViewID viewID, int pin)
  {
    CmxuExplorerFrame* d;
    NationalInstruments.SignalExpress.UI.ViewInfo view;

    d = efy();
    if (d != null)
    {
      view = null;
      if (egk(d).FindView(ToNETmxViewID(viewID), out view))
      {
        if (pin != 0)
        {
          egk(d).PinView(view);
        }
        else
        {
          egk(d).AutoHideView(view);
        }
      }
    }
    return 0;
  }

  unsafe internal static int eko(int show, int x, int y, char* title, char* text, __MIDL___MIDL_itf_MxProviderInterface_0000_0000_0031 type, HICON__* icon)
  {
    CmxuExplorerFrame* d = efy();
    if (d != null)
    {
      if (show != 0)
      {
        int imageIndex = -1;
        // Only type 4 adds the icon to the image list. Every other type passes -1 as the image
        // index.
        if (type == (__MIDL___MIDL_itf_MxProviderInterface_0000_0000_0031)4)
        {
          IntPtr iconHandle = new IntPtr(icon);
          imageIndex = NationalInstruments.SignalExpress.Shared.SharedImageList.AddIcon(
            egk(d).ImageList, iconHandle);
        }
        egk(d).ShowToolTip(x, y, ToNETString(title), ToNETString(text), ImageTypeConvert(type), imageIndex);
      }
      else
      {
        egk(d).HideToolTip();
      }
    }
    return 0;
  }
  
  unsafe internal static int ekp(_mxViewID viewID, int canClose, int canFloat, int canPin)
  {
    int result;
    CmxuExplorerFrame* d;
    NationalInstruments.SignalExpress.UI.ViewInfo view;

    d = efy();
    if (d != null)
    {
      byte closable, floatable, pinnable;
      NationalInstruments.SignalExpress.UI.mxTypes.mxViewID netViewID;

      netViewID = ToNETmxViewID(viewID);
      view = null;
      // An unknown view ID fails before any option is changed.
      if (!egk(d).FindView(netViewID, out view))
        return unchecked((int)0x80004005);
      byte pinFlag;
      if (canPin == 0)
      {
        pinFlag = 0;
      }
      else
      {
        pinFlag = 1;
      }
      pinnable = pinFlag;
      byte floatFlag;
      if (canFloat == 0)
      {
        floatFlag = 0;
      }
      else
      {
        floatFlag = 1;
      }
      floatable = floatFlag;
      byte closeFlag;
      if (canClose == 0)
      {
        closeFlag = 0;
      }
      else
      {
        closeFlag = 1;
      }
      closable = closeFlag;
      egk(d).UpdateViewOptions(view, closable != 0, floatable != 0, pinnable != 0);
      result = 0;
    }
    else
    {
      result = -2147467259;
    }
    return result;
  }

  unsafe internal static void ekr(CmxuExplorerFrame.StatusBarTextInfo* d)
  {
    NIIMCleanup((__MIDL___MIDL_itf_niim_0000_0000_0001*)d);
  }

  unsafe internal static std.su* ekx(std.sw* d, std.su *result)
  {
    *(int*)result = *(int*)d;
    return result;
  }

  unsafe internal static std.sx* ela(std.sz* d, std.sx* result)
  {
    *(int*)result = *(int*)d;
    return result;
  }

  unsafe internal static std.ta* eld(std.tc* d, std.ta* result)
  {
    *(int*)result = *(int*)d;
    return result;
  }

  unsafe internal static std.td* elg(std.tf* d, std.td* result)
  {
    *(int*)result = *(int*)d;
    return result;
  }

  unsafe internal static std.th* eli(std.tj* d, std.th* result)
  {
    *(int*)result = *(int*)d;
    return result;
  }

  unsafe internal static std.tk* ell(std.tl* d, std.tk* result)
  {
    *(int*)result = *(int*)d;
    return result;
  }

  unsafe internal static void eln(std.tm* d)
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

  unsafe internal static std.tn* els(std.sg* d, std.tn* result)
  {
    *(int*)result = *(int*)d;
    return result;
  }

  [System.Security.SecuritySafeCritical]
  unsafe internal static byte[] elu(tp* d)
  {
    IntPtr handle = new IntPtr(*(int*)d);
    GCHandle gcHandle = GCHandle.FromIntPtr(handle);
    return (byte[])gcHandle.Target;
  }

  [System.Diagnostics.DebuggerStepThrough]
  [System.Security.SecurityCritical]
  unsafe internal static tp* elv(tp* d, byte[] t)
  {
    IntPtr handle = new IntPtr(*(int*)d);
    GCHandle gcHandle = GCHandle.FromIntPtr(handle);
    gcHandle.Target = t;
    return d;
  }

  [System.Diagnostics.DebuggerStepThrough]
  [System.Security.SecurityCritical]
  unsafe internal static void elw(tp* d)
  {
    IntPtr handle = new IntPtr(*(int*)d);
    GCHandle gcHandle = GCHandle.FromIntPtr(handle);
    // The handle is freed, and then the stored int is zeroed, so a later read does not reuse a
    // freed handle.
    gcHandle.Free();
    *(int*)d = 0;
  }

  [System.Diagnostics.DebuggerStepThrough]
  [System.Security.SecuritySafeCritical]
  unsafe internal static tp* elx(tp* d)
  {
    // The handle is allocated with no target, which elv sets later. It is stored as a 32-bit int,
    // so it assumes a 32-bit process.
    IntPtr handle = GCHandle.ToIntPtr(GCHandle.Alloc(null));
    *(int*)d = handle.ToInt32();
    return d;
  }

  unsafe internal static std.sf* elz(std.tq* d, std.sf* result)
  {
    *(int*)result = *(int*)d;
    return result;
  }

  unsafe internal static std.sl* emb(std.sl* d)
  {
    *(int*)d = 0;
    *(int*)((IntPtr)d + 4) = 0;
    *(int*)d = eqd((std.uv*)d);
    return d;
  }

  unsafe internal static std.sm* emc(std.sm* d)
  {
    *(int*)d = 0;
    *(int*)((IntPtr)d + 4) = 0;
    *(int*)d = eqb((std.ut*)d);
    return d;
  }

  unsafe internal static std.rv* eme(std.sq* d, std.rv* result)
  {
    *(int*)result = *(int*)((IntPtr)d + 4);
    return result;
  }

  unsafe internal static std.rv* emf(std.sq* d, std.rv* result)
  {
    *(int*)result = *(int*)d;
    return result;
  }

  unsafe internal static void emh(std.sq* d)
  {
    ens(d);
  }

  unsafe internal static CmxuExplorerFrame.delegate_proxy_type emi(msclr.delegate_map.@internal.hs* d, CmxuExplorerFrame* pNativeTarget)
  {
    msclr.delegate_map.@internal.hs* proxyHolder = (msclr.delegate_map.@internal.hs*)((IntPtr)d + 4);
    // The proxy is created once, on first request, and the same one is returned from then on.
    if (enx((ic*)proxyHolder) == null)
      eny((ic*)proxyHolder, new CmxuExplorerFrame.delegate_proxy_type(pNativeTarget));
    return enx((ic*)proxyHolder);
  }

  unsafe internal static void eml(std.tr* d)
  {
  }

  unsafe internal static void emn(std.ue* d)
  {
    DeallocateElements((void*)*(int*)d, 1U, 24U);
  }

  unsafe internal static void emq(std.uf* d)
  {
    DeallocateElements((void*)*(int*)d, 1U, 24U);
  }

  unsafe internal static void emr(std.uh* d)
  {
    DeallocateElements((void*)*(int*)d, 1U, 24U);
  }

  unsafe internal static void emu(std.uj* d)
  {
    DeallocateElements((void*)*(int*)d, 1U, 24U);
  }

  unsafe internal static void emx(std.uk* d)
  {
  }

  unsafe internal static void emy(std.um* d)
  {
    DeallocateElements((void*)*(int*)d, 1U, 20U);
  }

  unsafe internal static void ena(std.uo* d)
  {
    DeallocateElements((void*)*(int*)d, 1U, 24U);
  }

  unsafe internal static void ene(std.uq* d)
  {
    DeallocateElements((void*)*(int*)d, 1U, 28U);
  }
}
