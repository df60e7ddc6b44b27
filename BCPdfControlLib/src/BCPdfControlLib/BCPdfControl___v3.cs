/*
 * Declares, for managed code, the COM interface of an external object whose implementation lives
 * entirely on the COM side, so every member here is a runtime-supplied stub with no managed body.
 * A caller gets an object from COM and casts it to this interface, and the runtime matches the
 * object by the GUID below. No InterfaceType attribute is given, so the CLR treats the interface
 * as dual. Early-bound calls therefore go through vtable slots in declaration order, while the
 * DispId values serve late-bound IDispatch callers. Strings cross as BSTR, object-typed members as
 * IDispatch pointers, and most arguments pass by reference in both directions.
 */
namespace BCPdfControlLib {
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// The runtime uses this GUID as the interface ID when it queries the COM object. If the object
    /// does not answer to exactly this value, the cast fails with InvalidCastException, so changing
    /// it breaks every cast to this type.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("EBB4CD77-1A2F-4DB9-BD74-823004EAAA68")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(0x0010)]
    [System.Runtime.InteropServices.ComImportAttribute()]
    public interface BCPdfControl___v3 {
        
        /// <summary>
        /// This is a real C# property whose getter and setter share one DispId. Over IDispatch the
        /// two accessors are told apart by the invoke kind (property get versus put), not by
        /// separate ids. The value is typed object because it travels as an IDispatch pointer, so
        /// its own members can be reached only by late binding, for example through dynamic.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1073938762)]
        object pdfFile {
            [System.Runtime.InteropServices.DispId(1073938762)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            // The assigned value is marshaled as an IDispatch pointer, so it must be a COM object
            // or a managed object that can be exposed through IDispatch; assigning null passes a
            // null pointer.
            [System.Runtime.InteropServices.DispId(1073938762)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: System.Runtime.InteropServices.In()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
            set;
        }
        
        /// <summary>
        /// Same shape as pdfFile: one DispId for get and put, with the value carried as IDispatch
        /// both ways.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1073938777)]
        object m_params {
            [System.Runtime.InteropServices.DispId(1073938777)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            [System.Runtime.InteropServices.DispId(1073938777)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: System.Runtime.InteropServices.In()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
            set;
        }
        
        /// <summary>
        /// Same IDispatch get/put pattern as the two properties above, under its own DispId.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1073938778)]
        object m_Seal {
            [System.Runtime.InteropServices.DispId(1073938778)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            [System.Runtime.InteropServices.DispId(1073938778)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: System.Runtime.InteropServices.In()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
            set;
        }
        
        /// <summary>
        /// The result is marshaled from an IDispatch pointer into an object wrapper, or null when
        /// the COM side returns a null pointer; any use of it has to be late-bound.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1610809684)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
        object GoOnSign();
        
        /// <summary>
        /// Visibility settings are declared as plain get_/set_ methods rather than C# properties,
        /// and each pair shares one DispId. The setter's bool is passed by reference with In and
        /// Out, so it is marshaled to the COM object and copied back into the caller's variable
        /// after the call. In COM interop a bool crosses as VARIANT_BOOL, where true is -1 and
        /// false is 0.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1745027411)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void set_StatusBarVisible(
                        [System.Runtime.InteropServices.In()]
                        [System.Runtime.InteropServices.Out()]
                        ref bool p0);
        
        /// <summary>
        /// Getter half of the same DispId; it sits after its setter, and that slot order has to be
        /// kept.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1745027411)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool get_StatusBarVisible();
        
        /// <summary>
        /// Same set-then-get layout as the status bar pair, with a DispId one lower.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1745027410)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void set_PrintBarVisible(
                        [System.Runtime.InteropServices.In()]
                        [System.Runtime.InteropServices.Out()]
                        ref bool p0);
        
        [System.Runtime.InteropServices.DispIdAttribute(1745027410)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool get_PrintBarVisible();
        
        /// <summary>
        /// Same by-reference bool setter pattern, with a DispId one lower again.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1745027409)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void set_FileBarVisible(
                        [System.Runtime.InteropServices.In()]
                        [System.Runtime.InteropServices.Out()]
                        ref bool p0);
        
        [System.Runtime.InteropServices.DispIdAttribute(1745027409)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool get_FileBarVisible();
        
        /// <summary>
        /// Same setter-before-getter arrangement; the value written back by the COM object replaces
        /// the caller's variable.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1745027408)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void set_SignSealBarVisible(
                        [System.Runtime.InteropServices.In()]
                        [System.Runtime.InteropServices.Out()]
                        ref bool p0);
        
        [System.Runtime.InteropServices.DispIdAttribute(1745027408)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool get_SignSealBarVisible();
        
        /// <summary>
        /// Same pattern, and the last visibility pair in this descending DispId run.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1745027407)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void set_ZoomBarVisible(
                        [System.Runtime.InteropServices.In()]
                        [System.Runtime.InteropServices.Out()]
                        ref bool p0);
        
        [System.Runtime.InteropServices.DispIdAttribute(1745027407)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool get_ZoomBarVisible();
        
        /// <summary>
        /// Here the getter comes before the setter, the reverse of the pairs above. Slots follow
        /// declaration order, so swapping these two to match the others would route each call to
        /// the other accessor.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1745027406)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool get_BookmarkVisible();
        
        [System.Runtime.InteropServices.DispIdAttribute(1745027406)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void set_BookmarkVisible(
                        [System.Runtime.InteropServices.In()]
                        [System.Runtime.InteropServices.Out()]
                        ref bool p0);
        
        /// <summary>
        /// Read-only: only a getter is declared. The BSTR returned by the COM object is copied into
        /// a managed string and then freed by the marshaler.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1745027405)]
        string version {
            [System.Runtime.InteropServices.DispId(1745027405)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// Read-only object handed back as an IDispatch pointer; it is typed object and can be used
        /// only through late binding.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1745027404)]
        object PDFWnd {
            [System.Runtime.InteropServices.DispId(1745027404)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// Setter half of another visibility pair, with the same by-reference VARIANT_BOOL behavior
        /// as the earlier setters.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1745027403)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void set_ToolBarVisible(
                        [System.Runtime.InteropServices.In()]
                        [System.Runtime.InteropServices.Out()]
                        ref bool p0);
        
        [System.Runtime.InteropServices.DispIdAttribute(1745027403)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool get_ToolBarVisible();
        
        /// <summary>
        /// Getter returning a BSTR. Unlike most visibility pairs, it is declared ahead of its
        /// setter.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1745027402)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string get_EncodeData();
        
        /// <summary>
        /// The string travels by reference as a BSTR both ways. A new BSTR is built from the
        /// caller's string, and whatever the COM object leaves in the parameter replaces the
        /// caller's variable on return; a null string goes over as a null BSTR.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1745027402)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void set_EncodeData(
                        [System.Runtime.InteropServices.In()]
                        [System.Runtime.InteropServices.Out()]
                        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
                        ref string p0);
        
        /// <summary>
        /// Ordinary methods start here, numbered in a separate DispId range from the property
        /// accessors. As with the setters, the bool is by reference, so the COM object may write a
        /// different value back.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1610809693)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void BatchMovableSeal(
                        [System.Runtime.InteropServices.In()]
                        [System.Runtime.InteropServices.Out()]
                        ref bool isSeal);
        
        /// <summary>
        /// The key goes across as a by-reference BSTR, so after the call the caller's string may
        /// have been replaced with what the COM object wrote back.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1610809694)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Search(
                        [System.Runtime.InteropServices.In()]
                        [System.Runtime.InteropServices.Out()]
                        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
                        ref string KeyStr);
        
        /// <summary>
        /// Takes and returns nothing. The signature does not preserve the HRESULT, so a failure
        /// code from the COM object is raised as an exception in the caller.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1610809695)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void PrintFile();
        
        /// <summary>
        /// Same no-argument, no-result shape: success is silent and a failing HRESULT surfaces as
        /// an exception.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1610809696)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Verify();
        
        /// <summary>
        /// By-reference bool in and out, like the other methods in this group that take isSeal.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1610809697)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SignQFSeal(
                        [System.Runtime.InteropServices.In()]
                        [System.Runtime.InteropServices.Out()]
                        ref bool isSeal);
        
        /// <summary>
        /// Same isSeal by-reference pattern: the caller's variable holds whatever value the COM
        /// object leaves in it.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1610809698)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SignSeal(
                        [System.Runtime.InteropServices.In()]
                        [System.Runtime.InteropServices.Out()]
                        ref bool isSeal);
        
        [System.Runtime.InteropServices.DispIdAttribute(1610809699)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void DownLoad();
        
        /// <summary>
        /// No arguments. Any failure shows up only as an exception, since nothing is returned.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1610809700)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void CloseFile();
        
        [System.Runtime.InteropServices.DispIdAttribute(1610809701)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Save();
        
        /// <summary>
        /// Returns the COM object's bool result, and both strings travel by reference as BSTR. Only
        /// FileName carries OptionalAttribute, so ServerUrl must always be supplied.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1610809702)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool SaveToURL(
                        [System.Runtime.InteropServices.In()]
                        [System.Runtime.InteropServices.Out()]
                        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
                        ref string ServerUrl, 
                        [System.Runtime.InteropServices.In()]
                        [System.Runtime.InteropServices.Out()]
                        [System.Runtime.InteropServices.Optional()]
                        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
                        ref string FileName);
        
        [System.Runtime.InteropServices.DispIdAttribute(1610809703)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OpenFile();
        
        /// <summary>
        /// PageNum is a 32-bit int passed by reference, so the COM object may write a different
        /// number back into the caller's variable; no range is checked on this side.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1610809715)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void LocalToPage(
                        [System.Runtime.InteropServices.In()]
                        [System.Runtime.InteropServices.Out()]
                        ref int PageNum);
        
        /// <summary>
        /// The bookmark name is a by-reference BSTR and may come back changed.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1610809724)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void LocalBookmark(
                        [System.Runtime.InteropServices.In()]
                        [System.Runtime.InteropServices.Out()]
                        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
                        ref string BookMarkName);
        
        [System.Runtime.InteropServices.DispIdAttribute(1610809725)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void ViewBookmark();
        
        /// <summary>
        /// The bool goes in and may come back rewritten; its meaning is decided by the COM object.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1610809728)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Rotate(
                        [System.Runtime.InteropServices.In()]
                        [System.Runtime.InteropServices.Out()]
                        ref bool direction);
        
        /// <summary>
        /// Same by-reference bool shape as Rotate.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1610809731)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Zoom(
                        [System.Runtime.InteropServices.In()]
                        [System.Runtime.InteropServices.Out()]
                        ref bool bSize);
        
        [System.Runtime.InteropServices.DispIdAttribute(1610809739)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void MovableSeal(
                        [System.Runtime.InteropServices.In()]
                        [System.Runtime.InteropServices.Out()]
                        ref bool isSeal);
        
        /// <summary>
        /// Returns a 32-bit int exactly as reported by the COM object; nothing here limits its
        /// range.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1610809740)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int GetSealsCount();
        
        /// <summary>
        /// Unlike the by-reference string methods, FileName is In only and passed by value, so the
        /// caller's string is never changed by the call.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1610809741)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OpenDocument(
                        [System.Runtime.InteropServices.In()]
                        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
                        string FileName);
        
        /// <summary>
        /// The returned BSTR is copied into a managed string; a null BSTR arrives as null.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1610809742)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetFileName();
        
        /// <summary>
        /// The key word is passed in only, and the bool result comes straight from the COM object.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1610809743)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool OverlapKeyWord(
                        [System.Runtime.InteropServices.In()]
                        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
                        string KeyWord);
        
        /// <summary>
        /// No arguments; the bool result is the COM object's own report.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1610809744)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool RecoverKeyWord();
        
        [System.Runtime.InteropServices.DispIdAttribute(1610809745)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int GetFirstPageNum();
        
        /// <summary>
        /// Getter placed before its setter, like the BookmarkVisible pair, and both share one
        /// DispId.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1745027474)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool get_BookmarkExVisible();
        
        /// <summary>
        /// By-reference bool setter for the same DispId as the getter above.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1745027474)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void set_BookmarkExVisible(
                        [System.Runtime.InteropServices.In()]
                        [System.Runtime.InteropServices.Out()]
                        ref bool p0);
        
        /// <summary>
        /// Sp is an In-only BSTR, so the caller's string is untouched.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1610809779)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void LocalBookmarkEx(
                        [System.Runtime.InteropServices.In()]
                        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
                        string Sp);
        
        /// <summary>
        /// Both arguments are In only: the name as a BSTR and BtnMode as a 32-bit int passed
        /// through unchanged. Which modes are accepted is decided by the COM object.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1610809780)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void EnableButton(
                        [System.Runtime.InteropServices.In()]
                        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
                        string BtnName, 
                        [System.Runtime.InteropServices.In()]
                        int BtnMode);

        /// <summary>
        /// Unlike the earlier visibility pairs, this is declared as a C# property, and its setter
        /// takes the value by value. Callers can assign it directly, and nothing is copied back.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1745027509)]
        bool Removable {
            [System.Runtime.InteropServices.DispIdAttribute(1745027509)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(1745027509)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: System.Runtime.InteropServices.In()]
            set;
        }
        
        /// <summary>
        /// The url is passed In only as a BSTR and is not written back.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1610809792)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void DownLoadEx(
                        [System.Runtime.InteropServices.In()]
                        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
                        string url);
        
        [System.Runtime.InteropServices.DispIdAttribute(1610809803)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void KeySearch();
        
        /// <summary>
        /// By-reference BSTR, so the caller's name may be replaced on return.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1610809812)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void bnt_DeleteBookmark(
                        [System.Runtime.InteropServices.In()]
                        [System.Runtime.InteropServices.Out()]
                        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
                        ref string BookMarkName);
        
        /// <summary>
        /// Same by-reference BSTR shape as bnt_DeleteBookmark.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1610809813)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void bnt_AddBookmark(
                        [System.Runtime.InteropServices.In()]
                        [System.Runtime.InteropServices.Out()]
                        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
                        ref string BookMarkName);
        
        [System.Runtime.InteropServices.DispIdAttribute(1610809822)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void ReSearch();
        
        /// <summary>
        /// Page, X, Y and Times are 16-bit shorts passed by reference, so each must fit in
        /// -32768..32767. An int cast down in unchecked code wraps; for example (short)40000
        /// becomes -25536 before it is sent. Every argument, including StrEncodeData as a BSTR, can
        /// be rewritten by the COM object.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1610809829)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void bnt_2DCode(
                        [System.Runtime.InteropServices.In()]
                        [System.Runtime.InteropServices.Out()]
                        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
                        ref string StrEncodeData, 
                        [System.Runtime.InteropServices.In()]
                        [System.Runtime.InteropServices.Out()]
                        ref short Page, 
                        [System.Runtime.InteropServices.In()]
                        [System.Runtime.InteropServices.Out()]
                        ref short X, 
                        [System.Runtime.InteropServices.In()]
                        [System.Runtime.InteropServices.Out()]
                        ref short Y, 
                        [System.Runtime.InteropServices.In()]
                        [System.Runtime.InteropServices.Out()]
                        ref short Times);
        
        /// <summary>
        /// Last slot in the vtable. New members can only be appended after it without shifting any
        /// earlier call.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1610809836)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void bnt_Add2DCode();
    }
}
