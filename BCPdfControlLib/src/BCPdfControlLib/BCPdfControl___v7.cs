/*
 * Declares a hidden COM interface, identified by its GUID, through which .NET code drives an
 * unmanaged PDF control. Every member is an InternalCall stub with no managed body, so the runtime
 * marshals each call to the native object. Object values cross as IDispatch and strings as BSTR.
 * Many setters and actions take their argument by ref with In/Out marshalling, so the control can
 * write back into the caller's variable. Callers reach the interface by casting the control's COM
 * object to it, which makes the runtime query the object for this GUID.
 */
namespace BCPdfControlLib
{
    using System;
    using System.CodeDom.Compiler;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;
    using System.Windows.Forms;
    using AxHost = System.Windows.Forms.AxHost;

    /// <summary>
    /// No InterfaceType attribute is given, so the runtime treats this as a dual interface and
    /// binds calls by vtable slot in declaration order. Inserting, removing or reordering members
    /// shifts every later slot and sends calls to the wrong native method. FHidden only hides the
    /// type from type-library browsers.
    /// </summary>
    [ComImport, Guid("C1414AE7-1AB0-40D1-9BDC-4493CBDFB2BF"), TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface BCPdfControl___v7
    {
        /// <summary>
        /// The getter and setter share one DispId, forming a single dispatch property. The value
        /// crosses as an IDispatch pointer, so callers reach its members late-bound, through
        /// dynamic or reflection.
        /// </summary>
        [DispId(0x4003014A)]
        object pdfFile { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x4003014A)] [return: MarshalAs(UnmanagedType.IDispatch)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x4003014A)] [param: In, MarshalAs(UnmanagedType.IDispatch)] set; }

        [DispId(0x40030159)]
        object m_params { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x40030159)] [return: MarshalAs(UnmanagedType.IDispatch)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x40030159)] [param: In, MarshalAs(UnmanagedType.IDispatch)] set; }

        [DispId(0x4003015A)]
        object m_Seal { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x4003015A)] [return: MarshalAs(UnmanagedType.IDispatch)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x4003015A)] [param: In, MarshalAs(UnmanagedType.IDispatch)] set; }

        /// <summary>
        /// The result is typed as object because it is marshalled as IDispatch, so its members are
        /// likewise reached late-bound.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60030154)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GoOnSign();
        /// <summary>
        /// Visibility flags are SpecialName get_/set_ pairs sharing one DispId, not C# properties,
        /// because each setter takes its value by ref. Callers must pass an assignable variable, as
        /// in var on = true; x.set_StatusBarVisible(ref on); and on may hold a different value
        /// after the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x68030153)]
        void set_StatusBarVisible([In, Out] ref bool p0);
        [SpecialName, DispId(0x68030153), MethodImpl(MethodImplOptions.InternalCall)]
        bool get_StatusBarVisible();
        [SpecialName, DispId(0x68030152), MethodImpl(MethodImplOptions.InternalCall)]
        void set_PrintBarVisible([In, Out] ref bool p0);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x68030152), SpecialName]
        bool get_PrintBarVisible();
        [DispId(0x68030151), SpecialName, MethodImpl(MethodImplOptions.InternalCall)]
        void set_FileBarVisible([In, Out] ref bool p0);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x68030151), SpecialName]
        bool get_FileBarVisible();
        [SpecialName, DispId(0x68030150), MethodImpl(MethodImplOptions.InternalCall)]
        void set_SignSealBarVisible([In, Out] ref bool p0);
        [DispId(0x68030150), SpecialName, MethodImpl(MethodImplOptions.InternalCall)]
        bool get_SignSealBarVisible();
        [DispId(0x6803014F), MethodImpl(MethodImplOptions.InternalCall), SpecialName]
        void set_ZoomBarVisible([In, Out] ref bool p0);
        [DispId(0x6803014F), SpecialName, MethodImpl(MethodImplOptions.InternalCall)]
        bool get_ZoomBarVisible();
        /// <summary>
        /// In this pair the getter precedes the setter, unlike the pairs above. That order is part
        /// of the vtable layout and must stay as written.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x6803014E)]
        bool get_BookmarkVisible();
        [DispId(0x6803014E), MethodImpl(MethodImplOptions.InternalCall), SpecialName]
        void set_BookmarkVisible([In, Out] ref bool p0);
        /// <summary>
        /// Read-only, since only a getter is declared. The BSTR is converted to a managed string on
        /// return.
        /// </summary>
        [DispId(0x6803014D)]
        string version { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6803014D)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        /// <summary>
        /// Read-only IDispatch object, typed as object, so its members are reached late-bound.
        /// </summary>
        [DispId(0x6803014C)]
        object PDFWnd { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6803014C)] [return: MarshalAs(UnmanagedType.IDispatch)] get; }

        [SpecialName, MethodImpl(MethodImplOptions.InternalCall), DispId(0x6803014B)]
        void set_ToolBarVisible([In, Out] ref bool p0);
        [DispId(0x6803014B), MethodImpl(MethodImplOptions.InternalCall), SpecialName]
        bool get_ToolBarVisible();
        /// <summary>
        /// Reading returns a BSTR. Setting goes through ref string, so a string variable is needed
        /// rather than a literal.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x6803014A)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_EncodeData();
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x6803014A)]
        void set_EncodeData([In, Out, MarshalAs(UnmanagedType.BStr)] ref string p0);
        /// <summary>
        /// As with the other bool actions here, the flag is passed by ref with In/Out marshalling,
        /// so the control can overwrite the caller's variable on return.
        /// </summary>
        [DispId(0x6003015D), MethodImpl(MethodImplOptions.InternalCall)]
        void BatchMovableSeal([In, Out] ref bool isSeal);
        [DispId(0x6003015E), MethodImpl(MethodImplOptions.InternalCall)]
        void Search([In, Out, MarshalAs(UnmanagedType.BStr)] ref string KeyStr);
        [DispId(0x6003015F), MethodImpl(MethodImplOptions.InternalCall)]
        void PrintFile();
        [DispId(0x60030160), MethodImpl(MethodImplOptions.InternalCall)]
        void Verify();
        [DispId(0x60030161), MethodImpl(MethodImplOptions.InternalCall)]
        void SignQFSeal([In, Out] ref bool isSeal);
        [DispId(0x60030162), MethodImpl(MethodImplOptions.InternalCall)]
        void SignSeal([In, Out] ref bool isSeal);
        [DispId(0x60030163), MethodImpl(MethodImplOptions.InternalCall)]
        void DownLoad();
        [DispId(0x60030164), MethodImpl(MethodImplOptions.InternalCall)]
        void CloseFile();
        [DispId(0x60030165), MethodImpl(MethodImplOptions.InternalCall)]
        void Save();
        /// <summary>
        /// Both strings are passed by ref. FileName carries Optional, so COM-aware callers may
        /// leave it out. The bool result comes straight from the control.
        /// </summary>
        [DispId(0x60030166), MethodImpl(MethodImplOptions.InternalCall)]
        bool SaveToURL([In, Out, MarshalAs(UnmanagedType.BStr)] ref string ServerUrl, [In, Out, MarshalAs(UnmanagedType.BStr), Optional] ref string FileName);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60030167)]
        void OpenFile();
        /// <summary>
        /// The page number is an int passed by ref, so a variable is required and may be rewritten.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60030173)]
        void LocalToPage([In, Out] ref int PageNum);
        [DispId(0x6003017C), MethodImpl(MethodImplOptions.InternalCall)]
        void LocalBookmark([In, Out, MarshalAs(UnmanagedType.BStr)] ref string BookMarkName);
        [DispId(0x6003017D), MethodImpl(MethodImplOptions.InternalCall)]
        void ViewBookmark();
        [DispId(0x60030180), MethodImpl(MethodImplOptions.InternalCall)]
        void Rotate([In, Out] ref bool direction);
        [DispId(0x60030183), MethodImpl(MethodImplOptions.InternalCall)]
        void Zoom([In, Out] ref bool bSize);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6003018B)]
        void MovableSeal([In, Out] ref bool isSeal);
        [DispId(0x6003018C), MethodImpl(MethodImplOptions.InternalCall)]
        int GetSealsCount();
        /// <summary>
        /// Unlike the ref-based members above, this and several later methods take strings by value
        /// with In only. Literals can be passed directly and nothing is copied back.
        /// </summary>
        [DispId(0x6003018D), MethodImpl(MethodImplOptions.InternalCall)]
        void OpenDocument([In, MarshalAs(UnmanagedType.BStr)] string FileName);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6003018E)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetFileName();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6003018F)]
        bool OverlapKeyWord([In, MarshalAs(UnmanagedType.BStr)] string KeyWord);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60030190)]
        bool RecoverKeyWord();
        [DispId(0x60030191), MethodImpl(MethodImplOptions.InternalCall)]
        int GetFirstPageNum();
        [SpecialName, DispId(0x68030192), MethodImpl(MethodImplOptions.InternalCall)]
        bool get_BookmarkExVisible();
        [DispId(0x68030192), SpecialName, MethodImpl(MethodImplOptions.InternalCall)]
        void set_BookmarkExVisible([In, Out] ref bool p0);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x600301B3)]
        void LocalBookmarkEx([In, MarshalAs(UnmanagedType.BStr)] string Sp);
        /// <summary>
        /// The name is a by-value BSTR and the mode a by-value 32-bit int. The interface defines no
        /// valid range for BtnMode.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x600301B4)]
        void EnableButton([In, MarshalAs(UnmanagedType.BStr)] string BtnName, [In] int BtnMode);

        /// <summary>
        /// Unlike the visibility flags, this is a true C# property with a plain In setter, so it
        /// can be assigned directly without a ref variable.
        /// </summary>
        [DispId(0x680301B5)]
        bool Removable { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x680301B5)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x680301B5)] [param: In] set; }

        /// <summary>
        /// The url is passed by value as a BSTR, where DownLoad above takes no argument at all.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x600301C0)]
        void DownLoadEx([In, MarshalAs(UnmanagedType.BStr)] string url);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x600301CB)]
        void KeySearch();
        /// <summary>
        /// The bookmark name is passed by ref here, as in bnt_AddBookmark, while LocalBookmarkEx
        /// takes its string by value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x600301D4)]
        void bnt_DeleteBookmark([In, Out, MarshalAs(UnmanagedType.BStr)] ref string BookMarkName);
        [DispId(0x600301D5), MethodImpl(MethodImplOptions.InternalCall)]
        void bnt_AddBookmark([In, Out, MarshalAs(UnmanagedType.BStr)] ref string BookMarkName);
        [DispId(0x600301DE), MethodImpl(MethodImplOptions.InternalCall)]
        void ReSearch();
        /// <summary>
        /// The string and four shorts are all In/Out by ref, so every argument must be a variable
        /// and any of them may change on return. Page, X, Y and Times are 16-bit, so values above
        /// 32767 cannot be expressed.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x600301E5)]
        void bnt_2DCode([In, Out, MarshalAs(UnmanagedType.BStr)] ref string StrEncodeData, [In, Out] ref short Page, [In, Out] ref short X, [In, Out] ref short Y, [In, Out] ref short Times);
        /// <summary>
        /// This is the last member and so the last vtable slot. Any member added must follow the
        /// native interface's order so that existing slots keep their positions.
        /// </summary>
        [DispId(0x600301EC), MethodImpl(MethodImplOptions.InternalCall)]
        void bnt_Add2DCode();
    }
}
