/*
 * Declares the managed view of an existing COM dispatch interface so .NET code can drive an
 * unmanaged control. Every member is InternalCall, so no body runs in .NET and each call passes
 * through the runtime's COM wrapper to the native object. No InterfaceType attribute is given, so
 * the runtime treats the interface as dual and binds calls through the vtable in declaration
 * order; members must not be reordered, inserted or removed. Objects cross as IDispatch pointers,
 * strings as BSTRs, and most parameters are passed by reference in both directions.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace BCPdfControlLib
{
    /// <summary>
    /// ComImport together with the Guid identifies an interface that already exists in COM. Casting
    /// a COM object to this type makes the runtime query it for that IID, and the cast throws
    /// InvalidCastException if the object does not support it.
    /// </summary>
    [ComImport]
    [TypeLibType(16)]
    [Guid("2E297359-7925-4D5E-A6A1-0FD5228B1A8B")]
    public interface BCPdfControl___v12
    {
        /// <summary>
        /// Declared as a normal C# property because its setter takes the value by value. The object
        /// crosses as an IDispatch pointer, so a read gives back a late-bound object that can only
        /// be used through dynamic or reflection.
        /// </summary>
        [DispId(1073938762)]
        object pdfFile
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1073938762)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
            // The setter shares the getter's DispId because, in IDispatch terms, they are one
            // member invoked either as property-get or as property-put.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1073938762)]
            [param: In]
            [param: MarshalAs(UnmanagedType.IDispatch)]
            set;
        }

        [DispId(1073938777)]
        object m_params
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1073938777)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1073938777)]
            [param: In]
            [param: MarshalAs(UnmanagedType.IDispatch)]
            set;
        }

        [DispId(1073938778)]
        object m_Seal
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1073938778)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1073938778)]
            [param: In]
            [param: MarshalAs(UnmanagedType.IDispatch)]
            set;
        }
        /// <summary>
        /// Returns an untyped IDispatch object rather than a declared interface, so its members can
        /// only be reached late-bound.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809684)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GoOnSign();
        /// <summary>
        /// Accessors that take their value by reference are declared as separate SpecialName
        /// methods, because a C# property setter cannot take a ref parameter. Callers pass a
        /// variable, for example bool show = false; set_StatusBarVisible(ref show). Because the
        /// parameter is marked In and Out, whatever the control leaves in it is copied back into
        /// show.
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
        /// Here the getter comes before the setter, unlike the neighbouring pairs. This order is
        /// part of the vtable layout and must stay as it is.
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
        /// Read-only, since only a getter is declared. The BSTR is converted to a managed string on
        /// return.
        /// </summary>
        [DispId(1745027405)]
        string version
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1745027405)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Read-only IDispatch property, so the result is a late-bound object like pdfFile's.
        /// </summary>
        [DispId(1745027404)]
        object PDFWnd
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1745027404)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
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
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(1745027402)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_EncodeData();
        /// <summary>
        /// Follows the same pattern as the bool setters. The string is converted to a BSTR on the
        /// way in, and the possibly changed BSTR is converted back into the caller's variable
        /// afterwards.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(1745027402)]
        void set_EncodeData([In][Out][MarshalAs(UnmanagedType.BStr)] ref string p0);
        /// <summary>
        /// Like the other ref bool methods, this method can overwrite the caller's isSeal with the
        /// value the control leaves behind.
        /// </summary>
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
        /// FileName carries the Optional flag in metadata for COM callers. Both strings are passed
        /// by reference, so any change the control makes is copied back. The bool is the method's
        /// own result after HRESULT translation.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809702)]
        bool SaveToURL([In][Out][MarshalAs(UnmanagedType.BStr)] ref string ServerUrl, [Optional][In][Out][MarshalAs(UnmanagedType.BStr)] ref string FileName);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809703)]
        void OpenFile();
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
        /// Because the call is not PreserveSig, the count arrives as the method's return value. A
        /// failing HRESULT throws an exception instead of yielding a count.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809740)]
        int GetSealsCount();
        /// <summary>
        /// Unlike Search or LocalBookmark, the file name is marshalled in only, so the caller can
        /// pass a literal and sees no write-back.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809741)]
        void OpenDocument([In][MarshalAs(UnmanagedType.BStr)] string FileName);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809742)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetFileName();
        /// <summary>
        /// Takes the keyword in only and returns a bool.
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
        /// Getter and setter share one DispId, and the setter again takes its bool by reference.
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
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809780)]
        void EnableButton([In][MarshalAs(UnmanagedType.BStr)] string BtnName, [In] int BtnMode);
        /// <summary>
        /// An ordinary property with a by-value setter, so plain assignment syntax works here. This
        /// differs from the ref-based visibility accessors above.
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
        /// The URL is passed in only, whereas DownLoad takes no arguments.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809792)]
        void DownLoadEx([In][MarshalAs(UnmanagedType.BStr)] string url);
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
        /// Page, X, Y and Times are 16-bit shorts, so each must fit in -32768 to 32767. A caller
        /// holding an int of 40000 has to narrow it first; an unchecked cast would turn it into
        /// -25536 (40000 minus 65536). All five arguments are passed by reference and may be
        /// changed on return.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809829)]
        void bnt_2DCode([In][Out][MarshalAs(UnmanagedType.BStr)] ref string StrEncodeData, [In][Out] ref short Page, [In][Out] ref short X, [In][Out] ref short Y, [In][Out] ref short Times);
        /// <summary>
        /// Takes no arguments and returns nothing, so a failure on the native side shows up only as
        /// an exception thrown by the wrapper from the returned HRESULT.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809836)]
        void bnt_Add2DCode();
    }
}
