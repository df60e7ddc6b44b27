/*
 * Declares a COM interface that the runtime binds to an existing COM object by its GUID, so
 * managed code can call that object's properties and methods through a runtime-callable wrapper.
 * The COM object implements every member; none has a body here. Each member carries a dispatch ID,
 * and because no interface type is given, the interface is dual, so calls go through vtable slots
 * laid out in declaration order. Several properties are split into separate get_ and set_ methods
 * that share one dispatch ID, and their setters take the value by reference.
 */
namespace BCPdfControlLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// ComImport with this Guid makes a cast to this interface query the COM object for that
    /// interface ID, and FHidden only hides it from type-library browsers. Reordering, adding or
    /// removing members shifts the later vtable slots, so calls would land on the wrong native
    /// method.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FHidden), Guid("42e8eca7-05a1-4767-bbc3-b8f150212039")]
    public interface BCPdfControl___v9
    {
        /// <summary>
        /// The getter and setter share one dispatch ID, and values cross as IDispatch pointers, so
        /// the getter hands back a COM wrapper object rather than a typed managed object.
        /// </summary>
        [DispId(0x4003014a)]
        object pdfFile { [return: MarshalAs(UnmanagedType.IDispatch)] [DispId(0x4003014a), MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0x4003014a)] [param: MarshalAs(UnmanagedType.IDispatch), In] set; }

        /// <summary>
        /// Marshaled as an IDispatch pointer in both directions, like pdfFile, under its own
        /// dispatch ID.
        /// </summary>
        [DispId(0x40030159)]
        object m_params { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.IDispatch)] [DispId(0x40030159)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: MarshalAs(UnmanagedType.IDispatch), In] [DispId(0x40030159)] set; }

        [DispId(0x4003015a)]
        object m_Seal { [return: MarshalAs(UnmanagedType.IDispatch)] [MethodImpl(MethodImplOptions.InternalCall), DispId(0x4003015a)] get; [param: MarshalAs(UnmanagedType.IDispatch), In] [MethodImpl(MethodImplOptions.InternalCall), DispId(0x4003015a)] set; }

        /// <summary>
        /// Without PreserveSig, the runtime checks the native HRESULT: a failure code is thrown as
        /// an exception, and the declared return value is the method's retval output.
        /// </summary>
        [DispId(0x60030154), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GoOnSign();
        /// <summary>
        /// The setter and getter share a dispatch ID and are told apart by invoke kind. The bool is
        /// marshaled by reference as a COM VARIANT_BOOL, so the native side can also write back
        /// into the caller's variable.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x68030153)]
        void set_StatusBarVisible([In, Out] ref bool p0);
        [SpecialName, DispId(0x68030153), MethodImpl(MethodImplOptions.InternalCall)]
        bool get_StatusBarVisible();
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x68030152)]
        void set_PrintBarVisible([In, Out] ref bool p0);
        [SpecialName, MethodImpl(MethodImplOptions.InternalCall), DispId(0x68030152)]
        bool get_PrintBarVisible();
        [SpecialName, MethodImpl(MethodImplOptions.InternalCall), DispId(0x68030151)]
        void set_FileBarVisible([In, Out] ref bool p0);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x68030151), SpecialName]
        bool get_FileBarVisible();
        [DispId(0x68030150), MethodImpl(MethodImplOptions.InternalCall), SpecialName]
        void set_SignSealBarVisible([In, Out] ref bool p0);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x68030150), SpecialName]
        bool get_SignSealBarVisible();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6803014f), SpecialName]
        void set_ZoomBarVisible([In, Out] ref bool p0);
        [SpecialName, DispId(0x6803014f), MethodImpl(MethodImplOptions.InternalCall)]
        bool get_ZoomBarVisible();
        /// <summary>
        /// Unlike the pairs above, the getter is declared before the setter here, and that order
        /// fixes which vtable slot each one takes.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6803014e), SpecialName]
        bool get_BookmarkVisible();
        [DispId(0x6803014e), MethodImpl(MethodImplOptions.InternalCall), SpecialName]
        void set_BookmarkVisible([In, Out] ref bool p0);

        /// <summary>
        /// Read-only, because only a getter slot is declared; the BSTR result is converted to a
        /// managed string.
        /// </summary>
        [DispId(0x6803014d)]
        string version { [return: MarshalAs(UnmanagedType.BStr)] [DispId(0x6803014d), MethodImpl(MethodImplOptions.InternalCall)] get; }
        /// <summary>
        /// Also read-only, and it is returned as an IDispatch-backed object.
        /// </summary>
        [DispId(0x6803014c)]
        object PDFWnd { [DispId(0x6803014c), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.IDispatch)] get; }

        [DispId(0x6803014b), MethodImpl(MethodImplOptions.InternalCall), SpecialName]
        void set_ToolBarVisible([In, Out] ref bool p0);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6803014b), SpecialName]
        bool get_ToolBarVisible();
        /// <summary>
        /// Uses the same split accessor pattern, but with a BSTR. The setter passes the string by
        /// reference, so the call may replace the caller's value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6803014a), SpecialName]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_EncodeData();
        [DispId(0x6803014a), MethodImpl(MethodImplOptions.InternalCall), SpecialName]
        void set_EncodeData([In, Out, MarshalAs(UnmanagedType.BStr)] ref string p0);
        /// <summary>
        /// As with the other seal calls below, the flag is passed by reference as a VARIANT_BOOL
        /// and may be changed by the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6003015d)]
        void BatchMovableSeal([In, Out] ref bool isSeal);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6003015e)]
        void Search([In, Out, MarshalAs(UnmanagedType.BStr)] ref string KeyStr);
        [DispId(0x6003015f), MethodImpl(MethodImplOptions.InternalCall)]
        void PrintFile();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60030160)]
        void Verify();
        [DispId(0x60030161), MethodImpl(MethodImplOptions.InternalCall)]
        void SignQFSeal([In, Out] ref bool isSeal);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60030162)]
        void SignSeal([In, Out] ref bool isSeal);
        [DispId(0x60030163), MethodImpl(MethodImplOptions.InternalCall)]
        void DownLoad();
        [DispId(0x60030164), MethodImpl(MethodImplOptions.InternalCall)]
        void CloseFile();
        [DispId(0x60030165), MethodImpl(MethodImplOptions.InternalCall)]
        void Save();
        /// <summary>
        /// Both strings go by reference as BSTRs, and FileName is marked optional in metadata. The
        /// bool is the retval output, and a failing HRESULT becomes an exception instead of a false
        /// result.
        /// </summary>
        [DispId(0x60030166), MethodImpl(MethodImplOptions.InternalCall)]
        bool SaveToURL([In, Out, MarshalAs(UnmanagedType.BStr)] ref string ServerUrl, [Optional, In, Out, MarshalAs(UnmanagedType.BStr)] ref string FileName);
        [DispId(0x60030167), MethodImpl(MethodImplOptions.InternalCall)]
        void OpenFile();
        /// <summary>
        /// The page number travels by reference as a 32-bit int.
        /// </summary>
        [DispId(0x60030173), MethodImpl(MethodImplOptions.InternalCall)]
        void LocalToPage([In, Out] ref int PageNum);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6003017c)]
        void LocalBookmark([In, Out, MarshalAs(UnmanagedType.BStr)] ref string BookMarkName);
        [DispId(0x6003017d), MethodImpl(MethodImplOptions.InternalCall)]
        void ViewBookmark();
        [DispId(0x60030180), MethodImpl(MethodImplOptions.InternalCall)]
        void Rotate([In, Out] ref bool direction);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60030183)]
        void Zoom([In, Out] ref bool bSize);
        [DispId(0x6003018b), MethodImpl(MethodImplOptions.InternalCall)]
        void MovableSeal([In, Out] ref bool isSeal);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6003018c)]
        int GetSealsCount();
        /// <summary>
        /// Unlike most string arguments here, FileName is input-only and passed by value, so
        /// nothing is written back.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6003018d)]
        void OpenDocument([In, MarshalAs(UnmanagedType.BStr)] string FileName);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6003018e)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetFileName();
        /// <summary>
        /// Both this method and RecoverKeyWord return a bool retval, but only this one takes an
        /// input string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6003018f)]
        bool OverlapKeyWord([In, MarshalAs(UnmanagedType.BStr)] string KeyWord);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60030190)]
        bool RecoverKeyWord();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60030191)]
        int GetFirstPageNum();
        /// <summary>
        /// A getter-first pair like BookmarkVisible, under its own dispatch ID.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x68030192)]
        bool get_BookmarkExVisible();
        [SpecialName, DispId(0x68030192), MethodImpl(MethodImplOptions.InternalCall)]
        void set_BookmarkExVisible([In, Out] ref bool p0);
        [DispId(0x600301b3), MethodImpl(MethodImplOptions.InternalCall)]
        void LocalBookmarkEx([In, MarshalAs(UnmanagedType.BStr)] string Sp);
        /// <summary>
        /// BtnName is an input-only BSTR, and BtnMode is an int passed by value.
        /// </summary>
        [DispId(0x600301b4), MethodImpl(MethodImplOptions.InternalCall)]
        void EnableButton([MarshalAs(UnmanagedType.BStr), In] string BtnName, [In] int BtnMode);

        /// <summary>
        /// Unlike the split visibility accessors, this bool property receives its setter value by
        /// value rather than by reference, though it is still marshaled as a VARIANT_BOOL.
        /// </summary>
        [DispId(0x680301b5)]
        bool Removable { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x680301b5)] get; [param: In] [DispId(0x680301b5), MethodImpl(MethodImplOptions.InternalCall)] set; }

        /// <summary>
        /// The url is input-only, unlike the by-reference strings used elsewhere.
        /// </summary>
        [DispId(0x600301c0), MethodImpl(MethodImplOptions.InternalCall)]
        void DownLoadEx([In, MarshalAs(UnmanagedType.BStr)] string url);
        [DispId(0x600301cb), MethodImpl(MethodImplOptions.InternalCall)]
        void KeySearch();
        /// <summary>
        /// BookMarkName goes by reference, so the native call may replace the caller's string; the
        /// same holds for bnt_AddBookmark.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x600301d4)]
        void bnt_DeleteBookmark([In, Out, MarshalAs(UnmanagedType.BStr)] ref string BookMarkName);
        [DispId(0x600301d5), MethodImpl(MethodImplOptions.InternalCall)]
        void bnt_AddBookmark([In, Out, MarshalAs(UnmanagedType.BStr)] ref string BookMarkName);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x600301de)]
        void ReSearch();
        /// <summary>
        /// Page, X, Y and Times are 16-bit shorts passed by reference, so any value outside -32768
        /// to 32767 must be narrowed by the caller first, and each may be rewritten by the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x600301e5)]
        void bnt_2DCode([In, Out, MarshalAs(UnmanagedType.BStr)] ref string StrEncodeData, [In, Out] ref short Page, [In, Out] ref short X, [In, Out] ref short Y, [In, Out] ref short Times);
        /// <summary>
        /// This is the last declared member, so it occupies the final vtable slot. New members
        /// placed after it keep all earlier slots stable.
        /// </summary>
        [DispId(0x600301ec), MethodImpl(MethodImplOptions.InternalCall)]
        void bnt_Add2DCode();
    }
}
