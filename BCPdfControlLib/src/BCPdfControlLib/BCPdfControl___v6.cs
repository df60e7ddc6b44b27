/*
 * Declares the managed view of a COM interface exposed by a native component, so .NET code can
 * call into it through interop without any managed implementation. The runtime routes each call to
 * the native object behind a runtime-callable wrapper, and each member also carries a dispatch
 * identifier for late-bound callers. Toggles and some other COM properties appear as separate
 * get_/set_ methods that share one identifier, object-valued members travel as IDispatch pointers
 * and strings as BSTRs. Many parameters are by-reference in/out, so the native side may write
 * values back to the caller. The interface holds no state; any state lives in the COM object.
 */
namespace BCPdfControlLib
{
    /// <summary>
    /// The Guid is the interface identifier the runtime asks the COM object for when a wrapper is
    /// cast to this type, so changing it makes that cast throw InvalidCastException. With no
    /// InterfaceType attribute a ComImport interface is treated as dual, so members map to vtable
    /// slots in declaration order and must not be reordered, inserted or removed. FHidden only
    /// hides the interface in type-library browsers.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.Guid("EA902B8D-2225-4DB7-8093-DE8799768EF7")]
    [System.Runtime.InteropServices.ComImport()]
    public interface BCPdfControl___v6
    {
        /// <summary>
        /// The getter hands back whatever the component stores, as a runtime-callable wrapper or
        /// null; because it is typed object, its members are reachable only through late binding
        /// such as dynamic or reflection.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1073938762)]
        object pdfFile
        {
            // Each accessor repeats the property's dispatch identifier so both halves resolve to
            // the same COM property.
            [System.Runtime.InteropServices.DispId(1073938762)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)] [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get;
            // The value is marshaled one way, in, as an IDispatch pointer; a managed object passed
            // here is exposed to the native side through a COM-callable wrapper.
            [System.Runtime.InteropServices.DispId(1073938762)] [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)] [param: System.Runtime.InteropServices.In()] [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set;
        }

        /// <summary>
        /// Same IDispatch-typed get/set shape as pdfFile, under its own dispatch identifier.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1073938777)]
        object m_params
        {
            [System.Runtime.InteropServices.DispId(1073938777)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)] [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get;
            [System.Runtime.InteropServices.DispId(1073938777)] [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)] [param: System.Runtime.InteropServices.In()] [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set;
        }

        /// <summary>
        /// Same IDispatch-typed get/set shape as m_params, again with a distinct identifier.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1073938778)]
        object m_Seal
        {
            [System.Runtime.InteropServices.DispId(1073938778)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)] [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get;
            [System.Runtime.InteropServices.DispId(1073938778)] [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)] [param: System.Runtime.InteropServices.In()] [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set;
        }

        /// <summary>
        /// Takes no arguments and returns an IDispatch-typed object, which the caller receives as a
        /// wrapper or null and must use late-bound.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809684)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)] [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] object GoOnSign();

        /// <summary>
        /// A property setter written as a plain method because its value goes by reference, which a
        /// C# property cannot declare, so callers write set_StatusBarVisible(ref flag) rather than
        /// an assignment. In COM interfaces a bool is marshaled as VARIANT_BOOL by default.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialName]
        [System.Runtime.InteropServices.DispId(1745027411)]
        void set_StatusBarVisible([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Out()] ref bool p0);

        /// <summary>
        /// Reader half of the same COM property; sharing the identifier with the setter above is
        /// what ties the two together.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialName]
        [System.Runtime.InteropServices.DispId(1745027411)]
        bool get_StatusBarVisible();

        /// <summary>
        /// Same by-reference setter pattern as set_StatusBarVisible, under the next identifier in
        /// the series.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialName]
        [System.Runtime.InteropServices.DispId(1745027410)]
        void set_PrintBarVisible([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Out()] ref bool p0);

        /// <summary>
        /// Getter paired with set_PrintBarVisible through the shared identifier.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialName]
        [System.Runtime.InteropServices.DispId(1745027410)]
        bool get_PrintBarVisible();

        /// <summary>
        /// By-reference setter, same pattern; C# passes a bool variable with ref, or may omit ref
        /// on COM interop calls and let the compiler use a temporary, in which case any value
        /// written back is lost.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialName]
        [System.Runtime.InteropServices.DispId(1745027409)]
        void set_FileBarVisible([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Out()] ref bool p0);

        /// <summary>
        /// Getter paired with set_FileBarVisible.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialName]
        [System.Runtime.InteropServices.DispId(1745027409)]
        bool get_FileBarVisible();

        /// <summary>
        /// Setter in the same series, again passing its bool by reference.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialName]
        [System.Runtime.InteropServices.DispId(1745027408)]
        void set_SignSealBarVisible([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Out()] ref bool p0);

        /// <summary>
        /// Getter paired with set_SignSealBarVisible.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialName]
        [System.Runtime.InteropServices.DispId(1745027408)]
        bool get_SignSealBarVisible();

        /// <summary>
        /// Setter in the same series.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialName]
        [System.Runtime.InteropServices.DispId(1745027407)]
        void set_ZoomBarVisible([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Out()] ref bool p0);

        /// <summary>
        /// Getter paired with set_ZoomBarVisible.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialName]
        [System.Runtime.InteropServices.DispId(1745027407)]
        bool get_ZoomBarVisible();

        /// <summary>
        /// Here the getter precedes its setter, the reverse of the pairs above; since vtable slots
        /// follow declaration order, this order has to stay as written.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialName]
        [System.Runtime.InteropServices.DispId(1745027406)]
        bool get_BookmarkVisible();

        /// <summary>
        /// Setter half of the BookmarkVisible property, taking its value by reference like the
        /// other toggles.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialName]
        [System.Runtime.InteropServices.DispId(1745027406)]
        void set_BookmarkVisible([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Out()] ref bool p0);

        /// <summary>
        /// Read-only string marshaled from a BSTR; a null BSTR arrives as a null string, so callers
        /// should allow for null.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1745027405)]
        string version
        {
            [System.Runtime.InteropServices.DispId(1745027405)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get;
        }

        /// <summary>
        /// Read-only IDispatch-typed object, returned as a wrapper or null and usable only
        /// late-bound.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1745027404)]
        object PDFWnd
        {
            [System.Runtime.InteropServices.DispId(1745027404)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)] [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get;
        }

        /// <summary>
        /// Another by-reference setter in the toggle pattern.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialName]
        [System.Runtime.InteropServices.DispId(1745027403)]
        void set_ToolBarVisible([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Out()] ref bool p0);

        /// <summary>
        /// Getter paired with set_ToolBarVisible.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialName]
        [System.Runtime.InteropServices.DispId(1745027403)]
        bool get_ToolBarVisible();

        /// <summary>
        /// String-valued COM property split into get_/set_ methods; the getter returns a BSTR
        /// converted to a managed string.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1745027402)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialName]
        string get_EncodeData();

        /// <summary>
        /// The setter takes the string by reference as a BSTR, so after the call the caller's
        /// variable may hold a replacement written by the component.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1745027402)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialName]
        void set_EncodeData([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Out()] ref string p0);

        /// <summary>
        /// Passes a bool by reference in and out; the component can change the caller's value.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809693)] [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] void BatchMovableSeal([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Out()] ref bool isSeal);

        /// <summary>
        /// KeyStr goes in and out as a BSTR; read the variable again after the call if the
        /// written-back value matters.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809694)] [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] void Search([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Out()] ref string KeyStr);

        /// <summary>
        /// Parameterless calls like this have no PreserveSig, so a failing HRESULT from the
        /// component surfaces as a COMException instead of a return code.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809695)] [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] void PrintFile();

        /// <summary>
        /// Parameterless call; failures throw as described for PrintFile.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809696)] [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] void Verify();

        /// <summary>
        /// By-reference bool, in and out, same shape as BatchMovableSeal.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809697)] [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] void SignQFSeal([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Out()] ref bool isSeal);

        /// <summary>
        /// By-reference bool, in and out.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809698)] [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] void SignSeal([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Out()] ref bool isSeal);

        /// <summary>
        /// Parameterless call with no result beyond success or a thrown COMException.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809699)] [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] void DownLoad();

        /// <summary>
        /// Parameterless call.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809700)] [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] void CloseFile();

        /// <summary>
        /// Parameterless call.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809701)] [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] void Save();

        /// <summary>
        /// Returns a bool as the method result, separate from failure, which throws. Both strings
        /// travel by reference as BSTRs, and FileName carries the Optional flag in its COM
        /// signature.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809702)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool SaveToURL([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Out()] ref string ServerUrl, [System.Runtime.InteropServices.Optional()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Out()] ref string FileName);

        /// <summary>
        /// Parameterless call.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809703)] [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] void OpenFile();

        /// <summary>
        /// PageNum is a 32-bit int passed by reference, so the component may write a different
        /// number back.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809715)] [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] void LocalToPage([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Out()] ref int PageNum);

        /// <summary>
        /// BookMarkName travels by reference as a BSTR.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809724)] [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] void LocalBookmark([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Out()] ref string BookMarkName);

        /// <summary>
        /// Parameterless call.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809725)] [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] void ViewBookmark();

        /// <summary>
        /// The bool direction is passed by reference in and out.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809728)] [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] void Rotate([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Out()] ref bool direction);

        /// <summary>
        /// The bool bSize is passed by reference in and out.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809731)] [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] void Zoom([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Out()] ref bool bSize);

        /// <summary>
        /// By-reference bool, same shape as the other methods taking isSeal.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809739)] [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] void MovableSeal([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Out()] ref bool isSeal);

        /// <summary>
        /// The COM out-value is surfaced as the int return value, so no by-reference argument is
        /// needed.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809740)] [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] int GetSealsCount();

        /// <summary>
        /// Unlike most string members, FileName goes by value and one way, so a literal or
        /// expression can be passed and nothing comes back through it.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809741)] [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] void OpenDocument([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] [System.Runtime.InteropServices.In()] string FileName);

        /// <summary>
        /// Returns a BSTR converted to a managed string, null if the component returns a null BSTR.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809742)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        string GetFileName();

        /// <summary>
        /// KeyWord goes by value, one way; the bool result comes back as the return value.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809743)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool OverlapKeyWord([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] [System.Runtime.InteropServices.In()] string KeyWord);

        /// <summary>
        /// No arguments; the bool result is the return value.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809744)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool RecoverKeyWord();

        /// <summary>
        /// Returns a 32-bit int directly.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809745)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int GetFirstPageNum();

        /// <summary>
        /// As with BookmarkVisible, the getter precedes the setter, and that order must be kept.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialName]
        [System.Runtime.InteropServices.DispId(1745027474)]
        bool get_BookmarkExVisible();

        /// <summary>
        /// Setter half of BookmarkExVisible, by reference like the other toggles.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialName]
        [System.Runtime.InteropServices.DispId(1745027474)]
        void set_BookmarkExVisible([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Out()] ref bool p0);

        /// <summary>
        /// Sp is a by-value, one-way BSTR.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809779)] [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] void LocalBookmarkEx([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] [System.Runtime.InteropServices.In()] string Sp);

        /// <summary>
        /// Both arguments go by value: BtnName as a BSTR and BtnMode as a 32-bit int, so neither is
        /// written back.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809780)] [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] void EnableButton([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] [System.Runtime.InteropServices.In()] string BtnName, [System.Runtime.InteropServices.In()] int BtnMode);

        /// <summary>
        /// Unlike the other bool members, this is a real C# property because its value passes by
        /// value, so plain assignment and reading work.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1745027509)]
        bool Removable
        {
            // Getter; the bool is marshaled as VARIANT_BOOL.
            [System.Runtime.InteropServices.DispId(1745027509)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get;

            // Setter value is in-only, so nothing is returned to the caller.
            [System.Runtime.InteropServices.DispId(1745027509)]
            [param: System.Runtime.InteropServices.In()]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set;
        }

        /// <summary>
        /// url is a by-value, one-way BSTR.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809792)] [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] void DownLoadEx([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] [System.Runtime.InteropServices.In()] string url);

        /// <summary>
        /// Parameterless call.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809803)] [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] void KeySearch();

        /// <summary>
        /// BookMarkName travels in and out as a BSTR, like LocalBookmark.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809812)] [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] void bnt_DeleteBookmark([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Out()] ref string BookMarkName);

        /// <summary>
        /// Same by-reference BSTR shape as bnt_DeleteBookmark.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809813)] [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] void bnt_AddBookmark([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Out()] ref string BookMarkName);

        /// <summary>
        /// Parameterless call.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809822)] [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] void ReSearch();

        /// <summary>
        /// Takes one in/out BSTR and four in/out 16-bit shorts, each limited to -32768..32767, so
        /// int values need a cast. For example 1200 fits, but an unchecked cast of 40000 wraps to
        /// 40000 - 65536 = -25536, and a checked cast throws OverflowException. The component may
        /// write new values back into all five variables.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809829)] [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] void bnt_2DCode([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Out()] ref string StrEncodeData, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Out()] ref short Page, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Out()] ref short X, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Out()] ref short Y, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Out()] ref short Times);

        /// <summary>
        /// Parameterless call; as the last declared member it occupies the final vtable slot.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1610809836)] [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] void bnt_Add2DCode();
    }
}
