/*
 * Declares a managed view of a native COM interface so .NET code can call an existing COM object,
 * with the runtime routing each member through the interface GUID and the dispatch ID on each
 * member. Object values cross as IDispatch pointers, so callers get late-bound COM objects, and
 * strings cross as BSTRs that the runtime converts. Most settings are pairs of get_/set_ methods
 * sharing one dispatch ID, and their setters take bool by reference, so callers pass a variable
 * rather than a literal. Nothing is stored on the managed side; each call goes straight to the
 * native object.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace BCPdfControlLib
{
    /// <summary>
    /// With ComImport the runtime supplies no implementation: a COM object obtained elsewhere is
    /// cast to this interface, and the cast succeeds only if that object answers QueryInterface for
    /// this GUID. With no InterfaceType attribute the interface is treated as dual, so direct calls
    /// go through vtable slots in declaration order, and reordering or inserting members would call
    /// the wrong native method.
    /// </summary>
    [ComImport()]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [Guid("7E3ADD09-480D-4E30-BE76-5D9DAF8F1F6C")]
    public interface BCPdfControl___v11
    {
        /// <summary>
        /// The getter and setter share one dispatch ID, and the setter's value is In only, so
        /// nothing the callee changes is copied back.
        /// </summary>
        [DispId(1073938762)]
        object pdfFile { [MethodImpl(MethodImplOptions.InternalCall)][DispId(1073938762)][return: MarshalAs(UnmanagedType.IDispatch)] get; [MethodImpl(MethodImplOptions.InternalCall)][DispId(1073938762)][param: In][param: MarshalAs(UnmanagedType.IDispatch)] set; }
        /// <summary>
        /// Uses the same IDispatch get/set pattern as pdfFile, under its own dispatch ID.
        /// </summary>
        [DispId(1073938777)]
        object m_params { [MethodImpl(MethodImplOptions.InternalCall)][DispId(1073938777)][return: MarshalAs(UnmanagedType.IDispatch)] get; [MethodImpl(MethodImplOptions.InternalCall)][DispId(1073938777)][param: In][param: MarshalAs(UnmanagedType.IDispatch)] set; }
        [DispId(1073938778)]
        object m_Seal { [MethodImpl(MethodImplOptions.InternalCall)][DispId(1073938778)][return: MarshalAs(UnmanagedType.IDispatch)] get; [MethodImpl(MethodImplOptions.InternalCall)][DispId(1073938778)][param: In][param: MarshalAs(UnmanagedType.IDispatch)] set; }
        /// <summary>
        /// The result comes back as an IDispatch pointer, so callers read it late-bound, for
        /// example through dynamic, not as a typed object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809684)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GoOnSign();
        /// <summary>
        /// SpecialName plus the get_/set_ names and a shared dispatch ID give this pair the shape
        /// of a property, but C# sees two plain methods; the In/Out bool means the callee may write
        /// a new value into the caller's variable.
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
        /// This pair lists the getter before the setter, unlike its neighbours; because slot order
        /// matters, it must stay in this order.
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
        /// Only a getter is declared, so the value is read-only from managed code; the returned
        /// BSTR becomes a managed string.
        /// </summary>
        [DispId(1745027405)]
        string version { [MethodImpl(MethodImplOptions.InternalCall)][DispId(1745027405)][return: MarshalAs(UnmanagedType.BStr)] get; }
        /// <summary>
        /// Read-only and returned as IDispatch, so it is used late-bound like the other object
        /// members.
        /// </summary>
        [DispId(1745027404)]
        object PDFWnd { [MethodImpl(MethodImplOptions.InternalCall)][DispId(1745027404)][return: MarshalAs(UnmanagedType.IDispatch)] get; }
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(1745027403)]
        void set_ToolBarVisible([In][Out] ref bool p0);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(1745027403)]
        bool get_ToolBarVisible();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(1745027402)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_EncodeData();
        /// <summary>
        /// The string goes in by reference, so after the call the caller's variable may hold a
        /// string the callee replaced.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(1745027402)]
        void set_EncodeData([In][Out][MarshalAs(UnmanagedType.BStr)] ref string p0);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809693)]
        void BatchMovableSeal([In][Out] ref bool isSeal);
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
        /// Both strings are In/Out by reference and may be overwritten; FileName carries the
        /// Optional flag, while the bool result comes back as the return value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809702)]
        bool SaveToURL([In][Out][MarshalAs(UnmanagedType.BStr)] ref string ServerUrl, [In][Out][MarshalAs(UnmanagedType.BStr)][Optional] ref string FileName);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809703)]
        void OpenFile();
        /// <summary>
        /// The page number is passed by reference, so the callee may change the caller's int.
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
        /// <summary>
        /// Unlike the ref-based setters, the count is returned directly as an int.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809740)]
        int GetSealsCount();
        /// <summary>
        /// The name is passed In only and by value, so a literal or expression works here, unlike
        /// the ref string members.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809741)]
        void OpenDocument([MarshalAs(UnmanagedType.BStr)][In] string FileName);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809742)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetFileName();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809743)]
        bool OverlapKeyWord([MarshalAs(UnmanagedType.BStr)][In] string KeyWord);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809744)]
        bool RecoverKeyWord();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809745)]
        int GetFirstPageNum();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(1745027474)]
        bool get_BookmarkExVisible();
        /// <summary>
        /// Same ref bool setter pattern as the other visibility pairs, with a separate dispatch ID.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(1745027474)]
        void set_BookmarkExVisible([In][Out] ref bool p0);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809779)]
        void LocalBookmarkEx([MarshalAs(UnmanagedType.BStr)][In] string Sp);
        /// <summary>
        /// Both arguments are passed by value, and nothing is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809780)]
        void EnableButton([MarshalAs(UnmanagedType.BStr)][In] string BtnName, [In] int BtnMode);
        /// <summary>
        /// Declared as a real property with a plain bool setter, so unlike the get_/set_ pairs it
        /// works with C# property syntax and needs no variable.
        /// </summary>
        [DispId(1745027509)]
        bool Removable { [MethodImpl(MethodImplOptions.InternalCall)][DispId(1745027509)] get; [MethodImpl(MethodImplOptions.InternalCall)][DispId(1745027509)][param: In] set; }
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809792)]
        void DownLoadEx([MarshalAs(UnmanagedType.BStr)][In] string url);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809803)]
        void KeySearch();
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
        /// All five arguments are In/Out by reference and may be rewritten; the 16-bit short type
        /// limits Page, X, Y and Times to -32768 through 32767, so wider ints must be narrowed
        /// before the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809829)]
        void bnt_2DCode([In][Out][MarshalAs(UnmanagedType.BStr)] ref string StrEncodeData, [In][Out] ref short Page, [In][Out] ref short X, [In][Out] ref short Y, [In][Out] ref short Times);
        /// <summary>
        /// Takes no arguments and returns nothing; any input must come from state the native object
        /// already holds.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809836)]
        void bnt_Add2DCode();
    }
}
