/*
 * Declares the COM interface through which managed code drives an unmanaged PDF viewing and
 * sealing control. The runtime wraps the native object in a runtime callable wrapper and forwards
 * each call to it, marshaling strings as BSTRs and objects as IDispatch pointers. Properties
 * appear either as C# properties or as get_/set_ method pairs that share one DispId, and many
 * setters and methods take their arguments by reference. The interface keeps no state of its own;
 * all of it lives in the COM object.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace BCPdfControlLib
{
    /// <summary>
    /// With ComImport and no InterfaceType attribute, the interface is treated as dual, so
    /// early-bound calls go through vtable slots in declaration order. Inserting, removing or
    /// reordering members here would send calls to the wrong native method. The Guid must equal the
    /// native interface's IID, or the cast to this interface fails.
    /// </summary>
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [Guid("53ECA8DD-3EFE-49D0-801A-41BD5528C3E5")]
    public interface BCPdfControl___v0
    {
        /// <summary>
        /// Both accessors marshal the value as an IDispatch pointer, so a value assigned here must
        /// be a COM-visible object, and the getter hands back a runtime callable wrapper typed only
        /// as object.
        /// </summary>
        [DispId(1073938762)]
        object pdfFile
        {
            // InternalCall with no body means the runtime supplies the call through the COM
            // wrapper; the same applies to every member below.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            [DispId(1073938762)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1073938762)]
            [param: MarshalAs(UnmanagedType.IDispatch)]
            [param: In]
            set;
        }

        /// <summary>
        /// Same IDispatch read/write shape as pdfFile; the getter's result must be cast or used
        /// late-bound.
        /// </summary>
        [DispId(1073938777)]
        object m_params
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            [DispId(1073938777)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1073938777)]
            [param: MarshalAs(UnmanagedType.IDispatch)]
            [param: In]
            set;
        }

        [DispId(1073938778)]
        object m_Seal
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            [DispId(1073938778)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1073938778)]
            [param: MarshalAs(UnmanagedType.IDispatch)]
            [param: In]
            set;
        }

        /// <summary>
        /// Returns an IDispatch wrapper typed as object, so callers need a cast or dynamic to use
        /// it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        [DispId(1610809684)]
        object GoOnSign();

        /// <summary>
        /// SpecialName get_/set_ pairs sharing one DispId appear as a single property to late-bound
        /// callers, but C# calls them as methods. The setter takes the bool by reference, so the
        /// caller must pass a variable, and the native side may change it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(1745027411)]
        void set_StatusBarVisible([In][Out] ref bool p0);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(1745027411)]
        bool get_StatusBarVisible();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(1745027410)]
        void set_PrintBarVisible([In][Out] ref bool p0);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(1745027410)]
        bool get_PrintBarVisible();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(1745027409)]
        void set_FileBarVisible([In][Out] ref bool p0);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(1745027409)]
        bool get_FileBarVisible();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(1745027408)]
        void set_SignSealBarVisible([In][Out] ref bool p0);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(1745027408)]
        bool get_SignSealBarVisible();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(1745027407)]
        void set_ZoomBarVisible([In][Out] ref bool p0);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(1745027407)]
        bool get_ZoomBarVisible();

        /// <summary>
        /// Here the getter comes before the setter, unlike the neighbouring pairs; this order
        /// follows the vtable and must be kept.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(1745027406)]
        bool get_BookmarkVisible();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(1745027406)]
        void set_BookmarkVisible([In][Out] ref bool p0);

        /// <summary>
        /// Read-only; the BSTR result arrives as a new managed string.
        /// </summary>
        [DispId(1745027405)]
        string version
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(1745027405)]
            get;
        }

        /// <summary>
        /// Read-only IDispatch object, returned as an untyped wrapper.
        /// </summary>
        [DispId(1745027404)]
        object PDFWnd
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            [DispId(1745027404)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(1745027403)]
        void set_ToolBarVisible([In][Out] ref bool p0);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(1745027403)]
        bool get_ToolBarVisible();

        /// <summary>
        /// The getter returns a BSTR. The matching setter passes the string by reference, so the
        /// caller's variable may be replaced when the call returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(1745027402)]
        string get_EncodeData();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(1745027402)]
        void set_EncodeData([In][Out][MarshalAs(UnmanagedType.BStr)] ref string p0);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809693)]
        void BatchMovableSeal([In][Out] ref bool isSeal);

        /// <summary>
        /// KeyStr is marshaled in and out as a BSTR, so the search text variable can come back
        /// changed.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809694)]
        void Search([In][Out][MarshalAs(UnmanagedType.BStr)] ref string KeyStr);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809695)]
        void PrintFile();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809696)]
        void Verify();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809697)]
        void SignQFSeal([In][Out] ref bool isSeal);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809698)]
        void SignSeal([In][Out] ref bool isSeal);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809699)]
        void DownLoad();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809700)]
        void CloseFile();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809701)]
        void Save();

        /// <summary>
        /// Both strings travel in and out as BSTRs. FileName is marked Optional, and the bool
        /// result comes from the native call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809702)]
        bool SaveToURL([In][Out][MarshalAs(UnmanagedType.BStr)] ref string ServerUrl, [In][Out][Optional][MarshalAs(UnmanagedType.BStr)] ref string FileName);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809703)]
        void OpenFile();

        /// <summary>
        /// The page number is passed by reference as a 32-bit int and may be written back.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809715)]
        void LocalToPage([In][Out] ref int PageNum);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809724)]
        void LocalBookmark([In][Out][MarshalAs(UnmanagedType.BStr)] ref string BookMarkName);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809725)]
        void ViewBookmark();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809728)]
        void Rotate([In][Out] ref bool direction);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809731)]
        void Zoom([In][Out] ref bool bSize);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809739)]
        void MovableSeal([In][Out] ref bool isSeal);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809740)]
        int GetSealsCount();

        /// <summary>
        /// Unlike the ref-based methods, FileName is passed by value with [In] only, so changes
        /// made by the native side never reach the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809741)]
        void OpenDocument([In][MarshalAs(UnmanagedType.BStr)] string FileName);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(1610809742)]
        string GetFileName();

        /// <summary>
        /// OverlapKeyWord and the following RecoverKeyWord both report their outcome as a bool.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809743)]
        bool OverlapKeyWord([In][MarshalAs(UnmanagedType.BStr)] string KeyWord);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809744)]
        bool RecoverKeyWord();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809745)]
        int GetFirstPageNum();

        /// <summary>
        /// As with BookmarkVisible, get comes before set in this pair; the vtable order must not be
        /// tidied.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(1745027474)]
        bool get_BookmarkExVisible();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(1745027474)]
        void set_BookmarkExVisible([In][Out] ref bool p0);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809779)]
        void LocalBookmarkEx([In][MarshalAs(UnmanagedType.BStr)] string Sp);

        /// <summary>
        /// Both arguments go by value: the button name as a BSTR and the mode as a 32-bit int.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809780)]
        void EnableButton([In][MarshalAs(UnmanagedType.BStr)] string BtnName, [In] int BtnMode);

        /// <summary>
        /// A plain bool property whose setter takes its value by value, unlike the visibility flags
        /// above, which use ref setters.
        /// </summary>
        [DispId(1745027509)]
        bool Removable
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1745027509)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1745027509)]
            [param: In]
            set;
        }

        /// <summary>
        /// The url is passed by value as a BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809792)]
        void DownLoadEx([In][MarshalAs(UnmanagedType.BStr)] string url);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809803)]
        void KeySearch();

        /// <summary>
        /// This method and bnt_AddBookmark below each take the bookmark name by reference as a
        /// BSTR, so the variable may be updated.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809812)]
        void bnt_DeleteBookmark([In][Out][MarshalAs(UnmanagedType.BStr)] ref string BookMarkName);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809813)]
        void bnt_AddBookmark([In][Out][MarshalAs(UnmanagedType.BStr)] ref string BookMarkName);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809822)]
        void ReSearch();

        /// <summary>
        /// All five arguments go by reference. Page, X, Y and Times are 16-bit shorts, so values
        /// outside -32768 to 32767 cannot be passed, and each may come back changed.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809829)]
        void bnt_2DCode([In][Out][MarshalAs(UnmanagedType.BStr)] ref string StrEncodeData, [In][Out] ref short Page, [In][Out] ref short X, [In][Out] ref short Y, [In][Out] ref short Times);

        /// <summary>
        /// Takes no arguments and is the last declared member, so it occupies the final vtable slot
        /// of this interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809836)]
        void bnt_Add2DCode();
    }
}
