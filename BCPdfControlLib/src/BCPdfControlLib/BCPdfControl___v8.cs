/*
 * Declares the managed view of a COM interface, identified by its GUID, through which .NET code
 * calls an external component whose members are named for documents, seals, bookmarks, searches
 * and toolbars. The runtime supplies every body through COM interop, so no managed logic runs
 * here. A caller casts a COM object that implements this interface and each call is routed by the
 * slot order and DispIds declared below. Object-valued properties travel as IDispatch pointers and
 * strings as BSTRs.
 */
namespace BCPdfControlLib
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// TypeLibType 0x10 is the hidden flag. No InterfaceType is given, so the interface is treated
    /// as dual and calls bind by vtable slot in declaration order. Reordering, inserting or
    /// removing members shifts every later slot and calls the wrong native method.
    /// </summary>
    [TypeLibType((short) 0x10), ComImport, Guid("19F51F60-1473-4037-B99C-E6EC1A4D68AD")]
    public interface BCPdfControl___v8
    {
        /// <summary>
        /// The getter returns and the setter accepts an IDispatch pointer, exposed here as object.
        /// A value set from .NET must therefore be a COM dispatch object. The setter is In-only, so
        /// nothing is copied back to the caller.
        /// </summary>
        [DispId(0x4003014a)]
        object pdfFile { [DispId(0x4003014a), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.IDispatch)] get; [DispId(0x4003014a), MethodImpl(MethodImplOptions.InternalCall)] [param: In, MarshalAs(UnmanagedType.IDispatch)] set; }
        [DispId(0x40030159)]
        object m_params { [DispId(0x40030159), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.IDispatch)] get; [DispId(0x40030159), MethodImpl(MethodImplOptions.InternalCall)] [param: In, MarshalAs(UnmanagedType.IDispatch)] set; }
        [DispId(0x4003015a)]
        object m_Seal { [DispId(0x4003015a), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.IDispatch)] get; [DispId(0x4003015a), MethodImpl(MethodImplOptions.InternalCall)] [param: In, MarshalAs(UnmanagedType.IDispatch)] set; }
        /// <summary>
        /// The result arrives as an IDispatch exposed as object. Callers need late binding or a
        /// cast to a known interface to use it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60030154)] [return: MarshalAs(UnmanagedType.IDispatch)]
        object GoOnSign();
        /// <summary>
        /// Each visibility flag is declared as a get_/set_ method pair with SpecialName and a
        /// shared DispId instead of a C# property, because the setter takes the bool by ref. A
        /// caller must pass a variable, and the component may overwrite it on return.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x68030153), SpecialName]
        void set_StatusBarVisible([In, Out] ref bool p0);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x68030153), SpecialName]
        bool get_StatusBarVisible();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x68030152), SpecialName]
        void set_PrintBarVisible([In, Out] ref bool p0);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x68030152), SpecialName]
        bool get_PrintBarVisible();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x68030151), SpecialName]
        void set_FileBarVisible([In, Out] ref bool p0);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x68030151), SpecialName]
        bool get_FileBarVisible();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x68030150), SpecialName]
        void set_SignSealBarVisible([In, Out] ref bool p0);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x68030150), SpecialName]
        bool get_SignSealBarVisible();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6803014f), SpecialName]
        void set_ZoomBarVisible([In, Out] ref bool p0);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6803014f), SpecialName]
        bool get_ZoomBarVisible();
        /// <summary>
        /// The getter precedes the setter here, unlike the other pairs. That order is the vtable
        /// slot order and must be kept.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6803014e), SpecialName]
        bool get_BookmarkVisible();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6803014e), SpecialName]
        void set_BookmarkVisible([In, Out] ref bool p0);
        /// <summary>
        /// Read-only property; the component returns a BSTR that is marshaled to a managed string.
        /// </summary>
        [DispId(0x6803014d)]
        string version { [DispId(0x6803014d), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(0x6803014c)]
        object PDFWnd { [DispId(0x6803014c), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.IDispatch)] get; }
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6803014b), SpecialName]
        void set_ToolBarVisible([In, Out] ref bool p0);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6803014b), SpecialName]
        bool get_ToolBarVisible();
        /// <summary>
        /// Same get/set pattern as the bool flags, but the value is a BSTR passed by ref in the
        /// setter.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6803014a), SpecialName] [return: MarshalAs(UnmanagedType.BStr)]
        string get_EncodeData();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6803014a), SpecialName]
        void set_EncodeData([In, Out, MarshalAs(UnmanagedType.BStr)] ref string p0);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6003015d)]
        void BatchMovableSeal([In, Out] ref bool isSeal);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6003015e)]
        void Search([In, Out, MarshalAs(UnmanagedType.BStr)] ref string KeyStr);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6003015f)]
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
        /// Both strings are passed by ref as BSTRs, and the bool result is returned directly.
        /// FileName carries Optional so COM-aware callers may leave it out.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60030166)]
        bool SaveToURL([In, Out, MarshalAs(UnmanagedType.BStr)] ref string ServerUrl, [Optional, In, Out, MarshalAs(UnmanagedType.BStr)] ref string FileName);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60030167)]
        void OpenFile();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60030173)]
        void LocalToPage([In, Out] ref int PageNum);
        [DispId(0x6003017c), MethodImpl(MethodImplOptions.InternalCall)]
        void LocalBookmark([In, Out, MarshalAs(UnmanagedType.BStr)] ref string BookMarkName);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6003017d)]
        void ViewBookmark();
        [DispId(0x60030180), MethodImpl(MethodImplOptions.InternalCall)]
        void Rotate([In, Out] ref bool direction);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60030183)]
        void Zoom([In, Out] ref bool bSize);
        [DispId(0x6003018b), MethodImpl(MethodImplOptions.InternalCall)]
        void MovableSeal([In, Out] ref bool isSeal);
        [DispId(0x6003018c), MethodImpl(MethodImplOptions.InternalCall)]
        int GetSealsCount();
        /// <summary>
        /// Unlike most methods above, this string is In-only by value, so the component cannot
        /// change the caller's variable.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6003018d)]
        void OpenDocument([In, MarshalAs(UnmanagedType.BStr)] string FileName);
        [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6003018e)]
        string GetFileName();
        [DispId(0x6003018f), MethodImpl(MethodImplOptions.InternalCall)]
        bool OverlapKeyWord([In, MarshalAs(UnmanagedType.BStr)] string KeyWord);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60030190)]
        bool RecoverKeyWord();
        [DispId(0x60030191), MethodImpl(MethodImplOptions.InternalCall)]
        int GetFirstPageNum();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x68030192), SpecialName]
        bool get_BookmarkExVisible();
        [DispId(0x68030192), SpecialName, MethodImpl(MethodImplOptions.InternalCall)]
        void set_BookmarkExVisible([In, Out] ref bool p0);
        [DispId(0x600301b3), MethodImpl(MethodImplOptions.InternalCall)]
        void LocalBookmarkEx([In, MarshalAs(UnmanagedType.BStr)] string Sp);
        /// <summary>
        /// The button name is a BSTR and the mode a 32-bit int, both passed by value. The meaning
        /// of each mode value rests with the component.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x600301b4)]
        void EnableButton([In, MarshalAs(UnmanagedType.BStr)] string BtnName, [In] int BtnMode);
        /// <summary>
        /// An ordinary property whose setter takes the bool by value, in contrast to the ref-based
        /// visibility setters.
        /// </summary>
        [DispId(0x680301b5)]
        bool Removable { [DispId(0x680301b5), MethodImpl(MethodImplOptions.InternalCall)] get; [DispId(0x680301b5), MethodImpl(MethodImplOptions.InternalCall)] [param: In] set; }
        [DispId(0x600301c0), MethodImpl(MethodImplOptions.InternalCall)]
        void DownLoadEx([In, MarshalAs(UnmanagedType.BStr)] string url);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x600301cb)]
        void KeySearch();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x600301d4)]
        void bnt_DeleteBookmark([In, Out, MarshalAs(UnmanagedType.BStr)] ref string BookMarkName);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x600301d5)]
        void bnt_AddBookmark([In, Out, MarshalAs(UnmanagedType.BStr)] ref string BookMarkName);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x600301de)]
        void ReSearch();
        /// <summary>
        /// The four numeric arguments are 16-bit shorts passed by ref. Values must fit in -32768 to
        /// 32767, and all five arguments may be rewritten by the component on return.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x600301e5)]
        void bnt_2DCode([In, Out, MarshalAs(UnmanagedType.BStr)] ref string StrEncodeData, [In, Out] ref short Page, [In, Out] ref short X, [In, Out] ref short Y, [In, Out] ref short Times);
        /// <summary>
        /// This is the last vtable slot declared. A member added after it only works if the
        /// component's interface defines a method at that same position.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x600301ec)]
        void bnt_Add2DCode();
    }
}
