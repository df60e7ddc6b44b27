/*
 * Declares a hidden COM interface that the runtime binds to an existing unmanaged PDF viewer
 * control, so managed code can call it without a managed implementation. Each member is an
 * InternalCall stub that the runtime routes through COM interop to the object's vtable. Document
 * objects and parameter bags cross the boundary as IDispatch. Strings cross as BSTRs. Most flags
 * and inputs are passed by reference, so the control can write back into the caller's variable.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace BCPdfControlLib
{
    /// <summary>
    /// ComImport plus this Guid binds the interface to the unmanaged one with the same IID, and a
    /// cast to it fails if the object does not expose that IID. No InterfaceType is given, so it
    /// defaults to dual, and vtable slots follow declaration order. Reordering, inserting or
    /// removing members shifts every later slot and breaks calls. FHidden only hides the type from
    /// type-library browsers.
    /// </summary>
    [Guid("A4CBAE9B-863B-47C6-BCB3-E6B28560D9B7"), TypeLibType(TypeLibTypeFlags.FHidden), ComImport]
    public interface BCPdfControl___v5
    {
        /// <summary>
        /// Typed as object because the value is an IDispatch pointer. Callers must use late binding
        /// or cast to another imported interface to reach its members.
        /// </summary>
        [DispId(1073938762)]
        object pdfFile
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(1073938762)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(1073938762)]
            [param: In, MarshalAs(UnmanagedType.IDispatch)]
            set;
        }

        /// <summary>
        /// Like pdfFile, each of this property and m_Seal has one DispId shared by its getter and
        /// setter, and both accessors marshal the value as IDispatch.
        /// </summary>
        [DispId(1073938777)]
        object m_params
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(1073938777)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(1073938777)]
            [param: In, MarshalAs(UnmanagedType.IDispatch)]
            set;
        }

        [DispId(1073938778)]
        object m_Seal
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(1073938778)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(1073938778)]
            [param: In, MarshalAs(UnmanagedType.IDispatch)]
            set;
        }

        /// <summary>
        /// Returns an IDispatch object or null. The caller releases the reference only through
        /// normal COM interop lifetime handling.
        /// </summary>
        [DispId(1610809684), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GoOnSign();
        /// <summary>
        /// These visibility flags are declared as separate get_/set_ methods marked SpecialName,
        /// not as C# properties, because each setter takes its bool by reference. Pass a local
        /// variable, since the control may overwrite it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1745027411), SpecialName]
        void set_StatusBarVisible([In, Out] ref bool p0);
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(1745027411)]
        bool get_StatusBarVisible();
        [SpecialName, DispId(1745027410), MethodImpl(MethodImplOptions.InternalCall)]
        void set_PrintBarVisible([In, Out] ref bool p0);
        [SpecialName, MethodImpl(MethodImplOptions.InternalCall), DispId(1745027410)]
        bool get_PrintBarVisible();
        [SpecialName, DispId(1745027409), MethodImpl(MethodImplOptions.InternalCall)]
        void set_FileBarVisible([In, Out] ref bool p0);
        [SpecialName, MethodImpl(MethodImplOptions.InternalCall), DispId(1745027409)]
        bool get_FileBarVisible();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1745027408), SpecialName]
        void set_SignSealBarVisible([In, Out] ref bool p0);
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(1745027408)]
        bool get_SignSealBarVisible();
        [SpecialName, DispId(1745027407), MethodImpl(MethodImplOptions.InternalCall)]
        void set_ZoomBarVisible([In, Out] ref bool p0);
        [DispId(1745027407), SpecialName, MethodImpl(MethodImplOptions.InternalCall)]
        bool get_ZoomBarVisible();
        /// <summary>
        /// The getter of this pair is declared before its setter, unlike the pairs above. That
        /// order fixes their vtable slots and must be kept.
        /// </summary>
        [SpecialName, MethodImpl(MethodImplOptions.InternalCall), DispId(1745027406)]
        bool get_BookmarkVisible();
        [SpecialName, DispId(1745027406), MethodImpl(MethodImplOptions.InternalCall)]
        void set_BookmarkVisible([In, Out] ref bool p0);
        /// <summary>
        /// Read-only: only a getter is declared, so assigning the value does not compile. The
        /// returned BSTR is copied into a managed string.
        /// </summary>
        [DispId(1745027405)]
        string version
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(1745027405)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Read-only IDispatch object, exposed without a setter.
        /// </summary>
        [DispId(1745027404)]
        object PDFWnd
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(1745027404)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }

        [DispId(1745027403), MethodImpl(MethodImplOptions.InternalCall), SpecialName]
        void set_ToolBarVisible([In, Out] ref bool p0);
        [DispId(1745027403), SpecialName, MethodImpl(MethodImplOptions.InternalCall)]
        bool get_ToolBarVisible();
        /// <summary>
        /// Getter and setter share one DispId. The setter takes the string by reference, so the
        /// caller's variable may be replaced on return.
        /// </summary>
        [DispId(1745027402), MethodImpl(MethodImplOptions.InternalCall), SpecialName]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_EncodeData();
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(1745027402)]
        void set_EncodeData([In, Out, MarshalAs(UnmanagedType.BStr)] ref string p0);
        /// <summary>
        /// The single bool is passed [In, Out] by reference, as in SignQFSeal, SignSeal and
        /// MovableSeal below. A literal cannot be passed; use a variable.
        /// </summary>
        [DispId(1610809693), MethodImpl(MethodImplOptions.InternalCall)]
        void BatchMovableSeal([In, Out] ref bool isSeal);
        [DispId(1610809694), MethodImpl(MethodImplOptions.InternalCall)]
        void Search([In, Out, MarshalAs(UnmanagedType.BStr)] ref string KeyStr);
        [DispId(1610809695), MethodImpl(MethodImplOptions.InternalCall)]
        void PrintFile();
        [DispId(1610809696), MethodImpl(MethodImplOptions.InternalCall)]
        void Verify();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809697)]
        void SignQFSeal([In, Out] ref bool isSeal);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809698)]
        void SignSeal([In, Out] ref bool isSeal);
        [DispId(1610809699), MethodImpl(MethodImplOptions.InternalCall)]
        void DownLoad();
        [DispId(1610809700), MethodImpl(MethodImplOptions.InternalCall)]
        void CloseFile();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809701)]
        void Save();
        /// <summary>
        /// FileName is marked Optional, so late-bound callers may omit it. Through this interface
        /// C# still requires a ref argument. The bool result is what the control returns.
        /// </summary>
        [DispId(1610809702), MethodImpl(MethodImplOptions.InternalCall)]
        bool SaveToURL([In, Out, MarshalAs(UnmanagedType.BStr)] ref string ServerUrl, [In, Out, Optional, MarshalAs(UnmanagedType.BStr)] ref string FileName);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809703)]
        void OpenFile();
        /// <summary>
        /// The page number is passed by reference as a 32-bit int, so the control may change the
        /// caller's variable.
        /// </summary>
        [DispId(1610809715), MethodImpl(MethodImplOptions.InternalCall)]
        void LocalToPage([In, Out] ref int PageNum);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809724)]
        void LocalBookmark([In, Out, MarshalAs(UnmanagedType.BStr)] ref string BookMarkName);
        [DispId(1610809725), MethodImpl(MethodImplOptions.InternalCall)]
        void ViewBookmark();
        [DispId(1610809728), MethodImpl(MethodImplOptions.InternalCall)]
        void Rotate([In, Out] ref bool direction);
        [DispId(1610809731), MethodImpl(MethodImplOptions.InternalCall)]
        void Zoom([In, Out] ref bool bSize);
        [DispId(1610809739), MethodImpl(MethodImplOptions.InternalCall)]
        void MovableSeal([In, Out] ref bool isSeal);
        [DispId(1610809740), MethodImpl(MethodImplOptions.InternalCall)]
        int GetSealsCount();
        /// <summary>
        /// Unlike the earlier ref string members, FileName is passed by value and in only, so the
        /// caller's string is never changed.
        /// </summary>
        [DispId(1610809741), MethodImpl(MethodImplOptions.InternalCall)]
        void OpenDocument([In, MarshalAs(UnmanagedType.BStr)] string FileName);
        [DispId(1610809742), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetFileName();
        /// <summary>
        /// The keyword is passed in only, and the bool result comes straight from the control.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809743)]
        bool OverlapKeyWord([In, MarshalAs(UnmanagedType.BStr)] string KeyWord);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809744)]
        bool RecoverKeyWord();
        [DispId(1610809745), MethodImpl(MethodImplOptions.InternalCall)]
        int GetFirstPageNum();
        /// <summary>
        /// Getter again precedes setter, and that order must be kept for the vtable layout.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(1745027474)]
        bool get_BookmarkExVisible();
        [SpecialName, DispId(1745027474), MethodImpl(MethodImplOptions.InternalCall)]
        void set_BookmarkExVisible([In, Out] ref bool p0);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809779)]
        void LocalBookmarkEx([In, MarshalAs(UnmanagedType.BStr)] string Sp);
        /// <summary>
        /// BtnMode is a plain 32-bit int. Valid values are defined by the control, not checked
        /// here.
        /// </summary>
        [DispId(1610809780), MethodImpl(MethodImplOptions.InternalCall)]
        void EnableButton([In, MarshalAs(UnmanagedType.BStr)] string BtnName, [In] int BtnMode);
        /// <summary>
        /// A true property with a by-value setter, unlike the ref-based flags above. The bool is
        /// marshaled with default COM interop rules as VARIANT_BOOL.
        /// </summary>
        [DispId(1745027509)]
        bool Removable
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(1745027509)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(1745027509)]
            [param: In]
            set;
        }

        /// <summary>
        /// The URL is passed by value as a BSTR, whereas DownLoad takes no arguments.
        /// </summary>
        [DispId(1610809792), MethodImpl(MethodImplOptions.InternalCall)]
        void DownLoadEx([In, MarshalAs(UnmanagedType.BStr)] string url);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809803)]
        void KeySearch();
        /// <summary>
        /// Bookmark names are passed by reference, so the control may rewrite the caller's string.
        /// </summary>
        [DispId(1610809812), MethodImpl(MethodImplOptions.InternalCall)]
        void bnt_DeleteBookmark([In, Out, MarshalAs(UnmanagedType.BStr)] ref string BookMarkName);
        [DispId(1610809813), MethodImpl(MethodImplOptions.InternalCall)]
        void bnt_AddBookmark([In, Out, MarshalAs(UnmanagedType.BStr)] ref string BookMarkName);
        [DispId(1610809822), MethodImpl(MethodImplOptions.InternalCall)]
        void ReSearch();
        /// <summary>
        /// Page, X, Y and Times are 16-bit shorts passed by reference. Values outside -32768..32767
        /// must be checked or narrowed by the caller before the call.
        /// </summary>
        [DispId(1610809829), MethodImpl(MethodImplOptions.InternalCall)]
        void bnt_2DCode([In, Out, MarshalAs(UnmanagedType.BStr)] ref string StrEncodeData, [In, Out] ref short Page, [In, Out] ref short X, [In, Out] ref short Y, [In, Out] ref short Times);
        /// <summary>
        /// Takes no arguments, so any input must already be held by the control.
        /// </summary>
        [DispId(1610809836), MethodImpl(MethodImplOptions.InternalCall)]
        void bnt_Add2DCode();
    }
}
