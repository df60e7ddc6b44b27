/*
 * Declares a COM interface imported under a fixed GUID, so managed code can drive an unmanaged
 * control through a runtime callable wrapper. No member has a managed body: each is marked
 * InternalCall, and the runtime routes the call to the COM object. A ComImport interface with no
 * InterfaceType attribute is treated as dual. Early-bound calls therefore go through the vtable in
 * declaration order, so reordering or inserting members would call the wrong slot, while the
 * DispId values serve late-bound IDispatch calls. Several properties appear as paired get_/set_
 * methods that share one DispId, and their setters take a bool by reference.
 */
namespace BCPdfControlLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    ///[规范输出]请勿修改:自动生成接口定义
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FHidden), Guid("C2926A20-04A8-4BF2-83AD-E9AEBBE47475")]
    public interface BCPdfControl___v10
    {
        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [DispId(1073938762)]
        object pdfFile
        {
            // The interface pointer the control returns is wrapped in an IDispatch runtime
            // callable wrapper typed as object. Callers must reach its members through late
            // binding, for example with dynamic, because no typed interface is declared for it.
            [return: MarshalAs(UnmanagedType.IDispatch)]
            [MethodImpl(MethodImplOptions.InternalCall), DispId(1073938762)]
            get;
            // The assigned value is marshalled as an IDispatch pointer, so it must be a COM object
            // or a COM-visible managed object that can expose IDispatch; assigning null passes a
            // null pointer. Getter and setter share DispId 1073938762, and late-bound callers tell
            // them apart by the property-get versus property-put invoke kind.
            [param: In, MarshalAs(UnmanagedType.IDispatch)]
            [MethodImpl(MethodImplOptions.InternalCall), DispId(1073938762)]
            set;
        }
        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [DispId(1073938777)]
        object m_params
        {
            // Same shape as pdfFile under DispId 1073938777: the getter returns a late-bound
            // IDispatch wrapper. The declaration does not say which COM type comes back, so
            // callers must know which members to expect on it.
            [return: MarshalAs(UnmanagedType.IDispatch)]
            [MethodImpl(MethodImplOptions.InternalCall), DispId(1073938777)]
            get;
            // The In attribute makes this a one-way transfer: the marshaller passes the IDispatch
            // pointer to the control and writes nothing back into the managed argument.
            [param: In, MarshalAs(UnmanagedType.IDispatch)]
            [MethodImpl(MethodImplOptions.InternalCall), DispId(1073938777)]
            set;
        }
        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [DispId(1073938778)]
        object m_Seal
        {
            // Getter under DispId 1078938778's neighbour numbering is irrelevant here; what
            // matters is that, like the other object-typed properties, it yields an IDispatch
            // wrapper that callers use only through late binding.
            [return: MarshalAs(UnmanagedType.IDispatch)]
            [MethodImpl(MethodImplOptions.InternalCall), DispId(1073938778)]
            get;
            // Setter for the same DispId as the getter above; it is marshalled exactly like the
            // pdfFile and m_params setters, passing one IDispatch pointer in and reading nothing
            // back.
            [param: In, MarshalAs(UnmanagedType.IDispatch)]
            [MethodImpl(MethodImplOptions.InternalCall), DispId(1073938778)]
            set;
        }
        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [return: MarshalAs(UnmanagedType.IDispatch)]
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809684)]
        object GoOnSign();

        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(1745027411)]
        void set_StatusBarVisible([In, Out] ref bool p0);
        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(1745027411)]
        bool get_StatusBarVisible();
        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(1745027410)]
        void set_PrintBarVisible([In, Out] ref bool p0);
        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(1745027410)]
        bool get_PrintBarVisible();
        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(1745027409)]
        void set_FileBarVisible([In, Out] ref bool p0);
        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(1745027409)]
        bool get_FileBarVisible();
        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(1745027408)]
        void set_SignSealBarVisible([In, Out] ref bool p0);
        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(1745027408)]
        bool get_SignSealBarVisible();
        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(1745027407)]
        void set_ZoomBarVisible([In, Out] ref bool p0);
        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(1745027407)]
        bool get_ZoomBarVisible();
        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(1745027406)]
        bool get_BookmarkVisible();
        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(1745027406)]
        void set_BookmarkVisible([In, Out] ref bool p0);

        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [DispId(1745027405)]
        string version
        {
            // Read-only: only a getter is declared, so assigning version from managed code does
            // not compile. The marshaller converts the returned BSTR to a managed string and frees
            // the native BSTR; a null BSTR comes back as null.
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall), DispId(1745027405)]
            get;
        }
        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [DispId(1745027404)]
        object PDFWnd
        {
            // Read-only IDispatch property under DispId 1745027404, with no setter declared. The
            // returned wrapper holds a COM reference to the underlying object until it is released
            // or collected; Marshal.ReleaseComObject releases it sooner.
            [return: MarshalAs(UnmanagedType.IDispatch)]
            [MethodImpl(MethodImplOptions.InternalCall), DispId(1745027404)]
            get;
        }

        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(1745027403)]
        void set_ToolBarVisible([In, Out] ref bool p0);
        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(1745027403)]
        bool get_ToolBarVisible();
        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(1745027402)]
        string get_EncodeData();
        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(1745027402)]
        void set_EncodeData([In, Out, MarshalAs(UnmanagedType.BStr)] ref string p0);

        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809693)]
        void BatchMovableSeal([In, Out] ref bool isSeal);
        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809694)]
        void Search([In, Out, MarshalAs(UnmanagedType.BStr)] ref string KeyStr);

        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809695)]
        void PrintFile();

        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809696)]
        void Verify();

        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809697)]
        void SignQFSeal([In, Out] ref bool isSeal);

        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809698)]
        void SignSeal([In, Out] ref bool isSeal);

        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809699)]
        void DownLoad();

        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809700)]
        void CloseFile();

        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809701)]
        void Save();

        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809702)]
        bool SaveToURL([In, Out, MarshalAs(UnmanagedType.BStr)] ref string ServerUrl, [Optional, In, Out, MarshalAs(UnmanagedType.BStr)] ref string FileName);

        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809703)]
        void OpenFile();

        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809715)]
        void LocalToPage([In, Out] ref int PageNum);

        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809724)]
        void LocalBookmark([In, Out, MarshalAs(UnmanagedType.BStr)] ref string BookMarkName);

        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809725)]
        void ViewBookmark();

        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809728)]
        void Rotate([In, Out] ref bool direction);

        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809731)]
        void Zoom([In, Out] ref bool bSize);

        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809739)]
        void MovableSeal([In, Out] ref bool isSeal);

        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809740)]
        int GetSealsCount();

        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809741)]
        void OpenDocument([In, MarshalAs(UnmanagedType.BStr)] string FileName);

        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809742)]
        string GetFileName();

        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809743)]
        bool OverlapKeyWord([In, MarshalAs(UnmanagedType.BStr)] string KeyWord);

        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809744)]
        bool RecoverKeyWord();

        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809745)]
        int GetFirstPageNum();

        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(1745027474)]
        bool get_BookmarkExVisible();
        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(1745027474)]
        void set_BookmarkExVisible([In, Out] ref bool p0);
        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809779)]
        void LocalBookmarkEx([In, MarshalAs(UnmanagedType.BStr)] string Sp);
        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809780)]
        void EnableButton([In, MarshalAs(UnmanagedType.BStr)] string BtnName, [In] int BtnMode);

        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [DispId(1745027509)]
        bool Removable
        {
            // Unlike the get_/set_ visibility pairs, Removable is declared as a true property. Its
            // bool carries no MarshalAs, so the default interop marshalling for COM interface
            // members applies: VARIANT_BOOL, a 2-byte value where true is -1 and false is 0.
            [MethodImpl(MethodImplOptions.InternalCall), DispId(1745027509)]
            get;
            // The setter takes its bool by value with In, whereas set_StatusBarVisible and its
            // siblings take ref bool. Callers of those methods must pass a variable, while callers
            // of this setter can pass a literal.
            [param: In]
            [MethodImpl(MethodImplOptions.InternalCall), DispId(1745027509)]
            set;
        }
        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809792)]
        void DownLoadEx([In, MarshalAs(UnmanagedType.BStr)] string url);
        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809803)]
        void KeySearch();
        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809812)]
        void bnt_DeleteBookmark([In, Out, MarshalAs(UnmanagedType.BStr)] ref string BookMarkName);
        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809813)]
        void bnt_AddBookmark([In, Out, MarshalAs(UnmanagedType.BStr)] ref string BookMarkName);
        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809822)]
        void ReSearch();
        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809829)]
        void bnt_2DCode([In, Out, MarshalAs(UnmanagedType.BStr)] ref string StrEncodeData, [In, Out] ref short Page, [In, Out] ref short X, [In, Out] ref short Y, [In, Out] ref short Times);
        /// <summary>
        ///[规范输出]请勿修改:自动生成接口定义
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1610809836)]
        void bnt_Add2DCode();
    }
}
