/*
 * Declares a COM interface, identified by a fixed GUID, that managed code uses to call an
 * unmanaged control whose members are named for opening, saving, printing, signing, sealing,
 * searching and bookmarking PDF documents. The interface has no managed bodies, so each call
 * passes through the runtime's COM wrapper to whatever object implements this GUID. Any state the
 * members share, such as the open document or bar visibility, lives in that object.
 */
namespace BCPdfControlLib
{
    using System;
    using System.Drawing.Design;
    using System.Windows.Forms.Design;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.Expando;
    using System.Security.Permissions;
    using System.Runtime.Versioning;
    using System.Runtime.CompilerServices;
    using Microsoft.CSharp;

    /// <summary>
    /// ComImport with no ComInterfaceType attribute makes this a dual interface, so declaration
    /// order sets the vtable slots: reordering, inserting or removing members makes calls land on
    /// the wrong native method. FHidden only hides the type from type library browsers.
    /// </summary>
    [ComImport, Guid("D93E8C19-C77A-4C9E-B423-F6A1BDF32EF4"), TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface BCPdfControl___v2
    {
        /// <summary>
        /// Marshaled as IDispatch both ways, so any value assigned must be a COM-visible object;
        /// late-bound callers find it by this DispId.
        /// </summary>
        [DispId(0x4003014A)]
        object pdfFile { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x4003014A)][return: MarshalAs(UnmanagedType.IDispatch)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x4003014A)][param: In, MarshalAs(UnmanagedType.IDispatch)] set; }
        [DispId(0x40030159)]
        object m_params { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x40030159)][return: MarshalAs(UnmanagedType.IDispatch)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x40030159)][param: In, MarshalAs(UnmanagedType.IDispatch)] set; }
        [DispId(0x4003015A)]
        object m_Seal { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x4003015A)][return: MarshalAs(UnmanagedType.IDispatch)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x4003015A)][param: In, MarshalAs(UnmanagedType.IDispatch)] set; }
        /// <summary>
        /// Returns an IDispatch pointer typed as object; callers must cast it or use late binding
        /// to reach its members.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60030154)][return: MarshalAs(UnmanagedType.IDispatch)]
        object GoOnSign();
        /// <summary>
        /// SpecialName get_/set_ pairs stand in for a property whose setter takes its value by
        /// reference, so C# sees two methods and callers must pass a variable, not a literal. Both
        /// halves of a pair share one DispId, here and in the pairs below.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x68030153)]
        void set_StatusBarVisible([In, Out] ref bool p0);
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x68030153)]
        bool get_StatusBarVisible();
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x68030152)]
        void set_PrintBarVisible([In, Out] ref bool p0);
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x68030152)]
        bool get_PrintBarVisible();
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x68030151)]
        void set_FileBarVisible([In, Out] ref bool p0);
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x68030151)]
        bool get_FileBarVisible();
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x68030150)]
        void set_SignSealBarVisible([In, Out] ref bool p0);
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x68030150)]
        bool get_SignSealBarVisible();
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x6803014F)]
        void set_ZoomBarVisible([In, Out] ref bool p0);
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x6803014F)]
        bool get_ZoomBarVisible();
        /// <summary>
        /// This pair lists the getter before the setter, unlike the pairs above it, and that order
        /// has to stay because it fixes the vtable slots.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x6803014E)]
        bool get_BookmarkVisible();
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x6803014E)]
        void set_BookmarkVisible([In, Out] ref bool p0);
        /// <summary>
        /// Read-only, and returned as a BSTR that the marshaler turns into a managed string.
        /// </summary>
        [DispId(0x6803014D)]
        string version { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6803014D)][return: MarshalAs(UnmanagedType.BStr)] get; }
        /// <summary>
        /// A get-only IDispatch handle, so there is no setter slot and callers cannot replace it.
        /// </summary>
        [DispId(0x6803014C)]
        object PDFWnd { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6803014C)][return: MarshalAs(UnmanagedType.IDispatch)] get; }
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x6803014B)]
        void set_ToolBarVisible([In, Out] ref bool p0);
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x6803014B)]
        bool get_ToolBarVisible();
        /// <summary>
        /// Strings in this pair travel as BSTR. Because the setter's argument is In, Out by ref,
        /// the control can overwrite the caller's variable.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x6803014A)][return: MarshalAs(UnmanagedType.BStr)]
        string get_EncodeData();
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x6803014A)]
        void set_EncodeData([In, Out, MarshalAs(UnmanagedType.BStr)] ref string p0);
        /// <summary>
        /// Like most methods here, this takes its flag by ref with In, Out, so the caller's bool
        /// may differ after the call if the control writes back.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6003015D)]
        void BatchMovableSeal([In, Out] ref bool isSeal);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6003015E)]
        void Search([In, Out, MarshalAs(UnmanagedType.BStr)] ref string KeyStr);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6003015F)]
        void PrintFile();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60030160)]
        void Verify();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60030161)]
        void SignQFSeal([In, Out] ref bool isSeal);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60030162)]
        void SignSeal([In, Out] ref bool isSeal);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60030163)]
        void DownLoad();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60030164)]
        void CloseFile();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60030165)]
        void Save();
        /// <summary>
        /// The bool result is marshaled as a 32-bit Win32 BOOL, the default, so any nonzero value
        /// reads as true. FileName carries OptionalAttribute, which marks it optional in the
        /// interface metadata.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60030166)]
        bool SaveToURL([In, Out, MarshalAs(UnmanagedType.BStr)] ref string ServerUrl, [In, Out, MarshalAs(UnmanagedType.BStr), Optional] ref string FileName);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60030167)]
        void OpenFile();
        /// <summary>
        /// The page number is a 32-bit int passed both ways. Nothing here checks its range, so
        /// bounds handling is left to the control.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60030173)]
        void LocalToPage([In, Out] ref int PageNum);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6003017C)]
        void LocalBookmark([In, Out, MarshalAs(UnmanagedType.BStr)] ref string BookMarkName);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6003017D)]
        void ViewBookmark();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60030180)]
        void Rotate([In, Out] ref bool direction);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60030183)]
        void Zoom([In, Out] ref bool bSize);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6003018B)]
        void MovableSeal([In, Out] ref bool isSeal);
        /// <summary>
        /// Returns a plain int. Together with GetFirstPageNum and GetFileName, this is one of the
        /// few members that hands a value back as a result rather than through a ref argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6003018C)]
        int GetSealsCount();
        /// <summary>
        /// Unlike the ref string methods, FileName is In only and passed by value, so nothing is
        /// written back to the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6003018D)]
        void OpenDocument([In, MarshalAs(UnmanagedType.BStr)] string FileName);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6003018E)][return: MarshalAs(UnmanagedType.BStr)]
        string GetFileName();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6003018F)]
        bool OverlapKeyWord([In, MarshalAs(UnmanagedType.BStr)] string KeyWord);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60030190)]
        bool RecoverKeyWord();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60030191)]
        int GetFirstPageNum();
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x68030192)]
        bool get_BookmarkExVisible();
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x68030192)]
        void set_BookmarkExVisible([In, Out] ref bool p0);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x600301B3)]
        void LocalBookmarkEx([In, MarshalAs(UnmanagedType.BStr)] string Sp);
        /// <summary>
        /// Both arguments are in-only; BtnMode is a plain int whose accepted values are defined by
        /// the control.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x600301B4)]
        void EnableButton([In, MarshalAs(UnmanagedType.BStr)] string BtnName, [In] int BtnMode);
        /// <summary>
        /// This is an ordinary property rather than a get_/set_ method pair, and its setter value
        /// is In only. The getter and setter share one DispId.
        /// </summary>
        [DispId(0x680301B5)]
        bool Removable { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x680301B5)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x680301B5)][param: In] set; }
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x600301C0)]
        void DownLoadEx([In, MarshalAs(UnmanagedType.BStr)] string url);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x600301CB)]
        void KeySearch();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x600301D4)]
        void bnt_DeleteBookmark([In, Out, MarshalAs(UnmanagedType.BStr)] ref string BookMarkName);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x600301D5)]
        void bnt_AddBookmark([In, Out, MarshalAs(UnmanagedType.BStr)] ref string BookMarkName);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x600301DE)]
        void ReSearch();
        /// <summary>
        /// Page, X, Y and Times are 16-bit shorts, so each must fit in -32768 to 32767; a larger
        /// int must be narrowed by the caller first. All five are In, Out, so the control may
        /// change them.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x600301E5)]
        void bnt_2DCode([In, Out, MarshalAs(UnmanagedType.BStr)] ref string StrEncodeData, [In, Out] ref short Page, [In, Out] ref short X, [In, Out] ref short Y, [In, Out] ref short Times);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x600301EC)]
        void bnt_Add2DCode();
    }

}
