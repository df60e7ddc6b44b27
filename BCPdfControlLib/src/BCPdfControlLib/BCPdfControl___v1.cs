/*
 * Declares the managed view of a COM PDF viewer control's interface, through which .NET code
 * opens, views, searches, prints, signs and seals documents and toggles toolbars. Each member is
 * an InternalCall stub, so the runtime forwards every call to the underlying COM object and no
 * managed logic runs here. Visibility flags appear as separate get_/set_ methods that share one
 * DispId. Object-valued members travel as IDispatch pointers.
 */
namespace BCPdfControlLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// ComImport with this Guid makes a cast of a COM object to this type query for that interface
    /// ID, and the cast throws InvalidCastException if the object lacks it. TypeLibType 0x10 is
    /// TypeLibTypeFlags.FHidden. No ComInterfaceType is given, so the interface is treated as dual
    /// and its slot order follows declaration order; reordering, inserting or removing members
    /// would send calls to the wrong native methods.
    /// </summary>
    [ComImport, Guid("CDDB3B2F-970A-421A-B007-B71D8837C534"), TypeLibType((short) 0x10)]
    public interface BCPdfControl___v1
    {
        /// <summary>
        /// These three object properties are marshaled as IDispatch both ways, so values are
        /// late-bound COM objects whose members must be reached through dynamic or reflection.
        /// </summary>
        [DispId(0x4003014a)]
        object pdfFile { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x4003014a)] [return: MarshalAs(UnmanagedType.IDispatch)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x4003014a)] [param: In, MarshalAs(UnmanagedType.IDispatch)] set; }

        [DispId(0x40030159)]
        object m_params { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x40030159)] [return: MarshalAs(UnmanagedType.IDispatch)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x40030159)] [param: In, MarshalAs(UnmanagedType.IDispatch)] set; }

        [DispId(0x4003015a)]
        object m_Seal { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x4003015a)] [return: MarshalAs(UnmanagedType.IDispatch)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x4003015a)] [param: In, MarshalAs(UnmanagedType.IDispatch)] set; }

        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60030154)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GoOnSign();
        /// <summary>
        /// Because the setter takes the flag by In/Out reference, any change the control makes is
        /// copied back into the caller's variable. That is also why these pairs cannot be a C#
        /// property setter, and callers must write set_StatusBarVisible(ref flag). In COM interop a
        /// bool marshals as VARIANT_BOOL by default.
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
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x6803014f)]
        void set_ZoomBarVisible([In, Out] ref bool p0);
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x6803014f)]
        bool get_ZoomBarVisible();
        /// <summary>
        /// Here the getter is declared before the setter, unlike the other pairs; since slot order
        /// follows declaration order, keep this order.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x6803014e)]
        bool get_BookmarkVisible();
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x6803014e)]
        void set_BookmarkVisible([In, Out] ref bool p0);
        /// <summary>
        /// The returned BSTR is copied into a managed string and freed by the marshaler.
        /// </summary>
        [DispId(0x6803014d)]
        string version { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6803014d)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(0x6803014c)]
        object PDFWnd { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6803014c)] [return: MarshalAs(UnmanagedType.IDispatch)] get; }

        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x6803014b)]
        void set_ToolBarVisible([In, Out] ref bool p0);
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x6803014b)]
        bool get_ToolBarVisible();
        /// <summary>
        /// EncodeData is the one string-valued get_/set_ pair, and its setter passes the BSTR by
        /// reference, so the control may replace it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x6803014a)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_EncodeData();
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x6803014a)]
        void set_EncodeData([In, Out, MarshalAs(UnmanagedType.BStr)] ref string p0);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6003015d)]
        void BatchMovableSeal([In, Out] ref bool isSeal);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6003015e)]
        void Search([In, Out, MarshalAs(UnmanagedType.BStr)] ref string KeyStr);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6003015f)]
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
        /// Both arguments are In/Out BSTR references. Optional marks FileName as omittable in the
        /// COM signature. The bool return is the control's own result.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60030166)]
        bool SaveToURL([In, Out, MarshalAs(UnmanagedType.BStr)] ref string ServerUrl, [In, Out, Optional, MarshalAs(UnmanagedType.BStr)] ref string FileName);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60030167)]
        void OpenFile();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60030173)]
        void LocalToPage([In, Out] ref int PageNum);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6003017c)]
        void LocalBookmark([In, Out, MarshalAs(UnmanagedType.BStr)] ref string BookMarkName);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6003017d)]
        void ViewBookmark();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60030180)]
        void Rotate([In, Out] ref bool direction);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60030183)]
        void Zoom([In, Out] ref bool bSize);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6003018b)]
        void MovableSeal([In, Out] ref bool isSeal);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6003018c)]
        int GetSealsCount();
        /// <summary>
        /// Unlike the ref-string members, OpenDocument takes its BSTR in only, so changes made by
        /// the control never reach the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6003018d)]
        void OpenDocument([In, MarshalAs(UnmanagedType.BStr)] string FileName);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6003018e)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetFileName();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6003018f)]
        bool OverlapKeyWord([In, MarshalAs(UnmanagedType.BStr)] string KeyWord);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60030190)]
        bool RecoverKeyWord();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60030191)]
        int GetFirstPageNum();
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x68030192)]
        bool get_BookmarkExVisible();
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x68030192)]
        void set_BookmarkExVisible([In, Out] ref bool p0);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x600301b3)]
        void LocalBookmarkEx([In, MarshalAs(UnmanagedType.BStr)] string Sp);
        /// <summary>
        /// Both arguments go in by value. The control alone defines which BtnMode values are
        /// accepted.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x600301b4)]
        void EnableButton([In, MarshalAs(UnmanagedType.BStr)] string BtnName, [In] int BtnMode);
        /// <summary>
        /// Removable is an ordinary property with a by-value setter, unlike the ref-based *Visible
        /// pairs, so it can be used with normal property syntax.
        /// </summary>
        [DispId(0x680301b5)]
        bool Removable { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x680301b5)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x680301b5)] [param: In] set; }

        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x600301c0)]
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
        /// Page, X, Y and Times are 16-bit shorts passed by reference, so an int must be narrowed
        /// first. A value such as 40000 overflows the -32768..32767 range, and an unchecked cast
        /// would wrap it to -25536.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x600301e5)]
        void bnt_2DCode([In, Out, MarshalAs(UnmanagedType.BStr)] ref string StrEncodeData, [In, Out] ref short Page, [In, Out] ref short X, [In, Out] ref short Y, [In, Out] ref short Times);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x600301ec)]
        void bnt_Add2DCode();
    }
}
