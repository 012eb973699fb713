// Windows, MFC, COM and host-framework types that this DLL imports: layouts only.
using System.Runtime.InteropServices;
internal unsafe struct HWND__ { }
internal unsafe struct HDC__ { }
internal unsafe struct HICON__ { }
internal unsafe struct HINSTANCE__ { }
/// <summary>
/// Declared with no fields or size, so sizeof gives 1, unlike the Windows POINT, which holds two
/// 32-bit coordinates.
/// </summary>
internal unsafe struct tagPOINT { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal unsafe struct tagRECT { }
internal unsafe struct tagNMHDR { }
internal unsafe struct tagMSG { }
internal unsafe struct tagWINDOWPOS { }
internal unsafe struct tagCREATESTRUCTW { }
internal unsafe struct _RTL_CRITICAL_SECTION { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal unsafe struct _GUID { }
internal unsafe struct AFX_MSGMAP { }
internal unsafe struct AFX_MODULE_STATE { }
internal unsafe struct CObject { }
internal unsafe struct CWnd { }
internal unsafe struct CDialog { }
internal unsafe struct CDC { }
internal unsafe struct CDataExchange { }
internal unsafe struct CWinApp { }
internal unsafe struct CSingleLock { }
internal unsafe struct CCriticalSection { }
internal unsafe struct CmxApp { }
internal unsafe struct ImxApp { }
internal unsafe struct ImxCreateNewPage { }
internal unsafe struct ImxCreateNewWizard2 { }
internal unsafe struct ImxEnumActions { }
internal unsafe struct ImxItemUI { }
internal unsafe struct ImxPopupMenu { }
internal unsafe struct ImxQueueableJob { }
internal unsafe struct ImxStatusbarSite { }
internal unsafe struct ImxToolbar { }
internal unsafe struct IEnumNIIM { }
internal unsafe struct CNIIM { }
internal unsafe struct __MIDL___MIDL_itf_niim_0000_0000_0001 { }
[StructLayout(LayoutKind.Sequential, Size = 20)] internal unsafe struct _mxCmdID { }
internal unsafe struct _mxCreateCookie { }
[StructLayout(LayoutKind.Sequential, Size = 20)] internal unsafe struct _mxViewID { }
internal unsafe struct _bstr_t { internal unsafe struct Data_t { } }
internal enum __MIDL___MIDL_itf_MxProviderInterface_0000_0000_0016 { }
internal enum __MIDL___MIDL_itf_MxProviderInterface_0000_0000_0031 { }
internal enum __MIDL___MIDL_itf_MxProviderInterface_0000_0000_0032 { }
