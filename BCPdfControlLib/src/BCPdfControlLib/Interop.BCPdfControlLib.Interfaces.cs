/*
 * Declares the managed view of a COM PDF control: a dual interface through which callers drive the
 * control, an IDispatch-only source interface carrying two notifications, and delegates shaped
 * like those notifications. No member has a managed body; ComImport with InternalCall makes the
 * runtime forward each call to the native object, matched by DispId for late binding and by
 * declaration order for vtable calls. Property accessors come in get_/set_ pairs that share one
 * DispId. Many parameters are passed by reference, so the native side may write back into the
 * caller's variable.
 */
namespace BCPdfControlLib {
	using System.Runtime.InteropServices;
	using System.Runtime.CompilerServices;
	
	
	/// <summary>
	/// Without an InterfaceTypeAttribute a ComImport interface defaults to dual, which agrees with
	/// FDual here. The CLR therefore calls through the vtable, and member order must match the
	/// native layout: moving, removing or inserting a member shifts every later slot.
	/// </summary>
	[TypeLibTypeAttribute(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
	[GuidAttribute("73D061CB-BDDA-448B-93A7-1676087ED4B5")]
	[ComImportAttribute()]
	public interface _BCPdfControl {
		
		/// <summary>
		/// The result is marshalled as IDispatch, so the caller gets an untyped COM object or null,
		/// not a typed interface. Its members can only be reached late-bound, for example through
		/// dynamic.
		/// </summary>
		[DispIdAttribute(1610809684)]
		[return: MarshalAsAttribute(UnmanagedType.IDispatch)]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		object GoOnSign();
		
		/// <summary>
		/// A setter and getter with the same DispId and SpecialName form one COM property. The
		/// setter takes its value by ref with In and Out, so the argument is marshalled both ways
		/// and must be a variable. The same pattern repeats for each Visible property below.
		/// </summary>
		[DispIdAttribute(1745027411)]
		[SpecialNameAttribute()]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		void set_StatusBarVisible([InAttribute()] [OutAttribute()] ref bool p0);
		
		[DispIdAttribute(1745027411)]
		[SpecialNameAttribute()]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		bool get_StatusBarVisible();
		
		[DispIdAttribute(1745027410)]
		[SpecialNameAttribute()]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		void set_PrintBarVisible([InAttribute()] [OutAttribute()] ref bool p0);
		
		[DispIdAttribute(1745027410)]
		[SpecialNameAttribute()]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		bool get_PrintBarVisible();
		
		[DispIdAttribute(1745027409)]
		[SpecialNameAttribute()]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		void set_FileBarVisible([InAttribute()] [OutAttribute()] ref bool p0);
		
		[DispIdAttribute(1745027409)]
		[SpecialNameAttribute()]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		bool get_FileBarVisible();
		
		[DispIdAttribute(1745027408)]
		[SpecialNameAttribute()]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		void set_SignSealBarVisible([InAttribute()] [OutAttribute()] ref bool p0);
		
		[DispIdAttribute(1745027408)]
		[SpecialNameAttribute()]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		bool get_SignSealBarVisible();
		
		[DispIdAttribute(1745027407)]
		[SpecialNameAttribute()]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		void set_ZoomBarVisible([InAttribute()] [OutAttribute()] ref bool p0);
		
		[DispIdAttribute(1745027407)]
		[SpecialNameAttribute()]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		bool get_ZoomBarVisible();
		
		/// <summary>
		/// This getter is declared before its setter, the reverse of the neighbouring pairs. Since
		/// vtable slots follow declaration order, keep it this way.
		/// </summary>
		[DispIdAttribute(1745027406)]
		[SpecialNameAttribute()]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		bool get_BookmarkVisible();
		
		[DispIdAttribute(1745027406)]
		[SpecialNameAttribute()]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		void set_BookmarkVisible([InAttribute()] [OutAttribute()] ref bool p0);
		
		[DispIdAttribute(1745027403)]
		[SpecialNameAttribute()]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		void set_ToolBarVisible([InAttribute()] [OutAttribute()] ref bool p0);
		
		[DispIdAttribute(1745027403)]
		[SpecialNameAttribute()]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		bool get_ToolBarVisible();
		
		/// <summary>
		/// The value is marshalled as a BSTR in both directions. The setter takes it by ref, so the
		/// caller's string may be replaced after the call.
		/// </summary>
		[DispIdAttribute(1745027402)]
		[SpecialNameAttribute()]
		[return: MarshalAsAttribute(UnmanagedType.BStr)]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		string get_EncodeData();
		
		[DispIdAttribute(1745027402)]
		[SpecialNameAttribute()]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		void set_EncodeData([InAttribute()] [OutAttribute()] [MarshalAsAttribute(UnmanagedType.BStr)] ref string p0);
		
		/// <summary>
		/// From here on, methods have DispIds of their own. Flags such as isSeal travel by ref with
		/// In and Out, so pass a variable rather than a literal and expect its value may differ
		/// afterwards.
		/// </summary>
		[DispIdAttribute(1610809693)]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		void BatchMovableSeal([InAttribute()] [OutAttribute()] ref bool isSeal);
		
		[DispIdAttribute(1610809694)]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		void Search([InAttribute()] [OutAttribute()] [MarshalAsAttribute(UnmanagedType.BStr)] ref string KeyStr);
		
		[DispIdAttribute(1610809695)]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		void PrintFile();
		
		[DispIdAttribute(1610809696)]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		void Verify();
		
		[DispIdAttribute(1610809697)]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		void SignQFSeal([InAttribute()] [OutAttribute()] ref bool isSeal);
		
		[DispIdAttribute(1610809698)]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		void SignSeal([InAttribute()] [OutAttribute()] ref bool isSeal);
		
		[DispIdAttribute(1610809699)]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		void DownLoad();
		
		[DispIdAttribute(1610809700)]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		void CloseFile();
		
		[DispIdAttribute(1610809701)]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		void Save();
		
		/// <summary>
		/// The native call's success flag comes back as a bool. Both strings are BSTRs passed by
		/// ref. FileName carries OptionalAttribute, marking it optional in the COM signature, while
		/// ServerUrl does not.
		/// </summary>
		[DispIdAttribute(1610809702)]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		bool SaveToURL([InAttribute()] [OutAttribute()] [MarshalAsAttribute(UnmanagedType.BStr)] ref string ServerUrl, [InAttribute()] [OutAttribute()] [OptionalAttribute()] [MarshalAsAttribute(UnmanagedType.BStr)] ref string FileName);
		
		[DispIdAttribute(1610809703)]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		void OpenFile();
		
		/// <summary>
		/// The page number is a 32-bit int passed by ref, so the control may write a value back
		/// into it.
		/// </summary>
		[DispIdAttribute(1610809715)]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		void LocalToPage([InAttribute()] [OutAttribute()] ref int PageNum);
		
		[DispIdAttribute(1610809724)]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		void LocalBookmark([InAttribute()] [OutAttribute()] [MarshalAsAttribute(UnmanagedType.BStr)] ref string BookMarkName);
		
		[DispIdAttribute(1610809725)]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		void ViewBookmark();
		
		[DispIdAttribute(1610809728)]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		void Rotate([InAttribute()] [OutAttribute()] ref bool direction);
		
		[DispIdAttribute(1610809731)]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		void Zoom([InAttribute()] [OutAttribute()] ref bool bSize);
		
		[DispIdAttribute(1610809739)]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		void MovableSeal([InAttribute()] [OutAttribute()] ref bool isSeal);
		
		/// <summary>
		/// The count is returned directly as an int from the native object, with no managed
		/// bookkeeping.
		/// </summary>
		[DispIdAttribute(1610809740)]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		int GetSealsCount();
		
		/// <summary>
		/// Unlike the ref string methods above, FileName is In only and passed by value, so nothing
		/// is written back to the caller.
		/// </summary>
		[DispIdAttribute(1610809741)]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		void OpenDocument([InAttribute()] [MarshalAsAttribute(UnmanagedType.BStr)] string FileName);
		
		[DispIdAttribute(1610809742)]
		[return: MarshalAsAttribute(UnmanagedType.BStr)]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		string GetFileName();
		
		/// <summary>
		/// The keyword goes in by value, and this method and RecoverKeyWord each return a bool from
		/// the native side.
		/// </summary>
		[DispIdAttribute(1610809743)]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		bool OverlapKeyWord([InAttribute()] [MarshalAsAttribute(UnmanagedType.BStr)] string KeyWord);
		
		[DispIdAttribute(1610809744)]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		bool RecoverKeyWord();
		
		[DispIdAttribute(1610809745)]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		int GetFirstPageNum();
		
		/// <summary>
		/// Like BookmarkVisible, this pair lists the getter before the setter, and vtable order
		/// depends on that.
		/// </summary>
		[DispIdAttribute(1745027474)]
		[SpecialNameAttribute()]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		bool get_BookmarkExVisible();
		
		[DispIdAttribute(1745027474)]
		[SpecialNameAttribute()]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		void set_BookmarkExVisible([InAttribute()] [OutAttribute()] ref bool p0);
		
		[DispIdAttribute(1610809779)]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		void LocalBookmarkEx([InAttribute()] [MarshalAsAttribute(UnmanagedType.BStr)] string Sp);
		
		/// <summary>
		/// Both arguments are In only: the name as a BSTR and the mode as a plain int.
		/// </summary>
		[DispIdAttribute(1610809780)]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		void EnableButton([InAttribute()] [MarshalAsAttribute(UnmanagedType.BStr)] string BtnName, [InAttribute()] int BtnMode);
		
		/// <summary>
		/// The url is a BSTR passed by value, unlike DownLoad, which takes no arguments.
		/// </summary>
		[DispIdAttribute(1610809792)]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		void DownLoadEx([InAttribute()] [MarshalAsAttribute(UnmanagedType.BStr)] string url);
		
		[DispIdAttribute(1610809803)]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		void KeySearch();
		
		[DispIdAttribute(1610809812)]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		void bnt_DeleteBookmark([InAttribute()] [OutAttribute()] [MarshalAsAttribute(UnmanagedType.BStr)] ref string BookMarkName);
		
		[DispIdAttribute(1610809813)]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		void bnt_AddBookmark([InAttribute()] [OutAttribute()] [MarshalAsAttribute(UnmanagedType.BStr)] ref string BookMarkName);
		
		[DispIdAttribute(1610809822)]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		void ReSearch();
		
		/// <summary>
		/// All five parameters are by ref. Page, X, Y and Times are 16-bit shorts, so values must
		/// fit in -32768 to 32767, and each may be rewritten by the control along with the string.
		/// </summary>
		[DispIdAttribute(1610809829)]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		void bnt_2DCode([InAttribute()] [OutAttribute()] [MarshalAsAttribute(UnmanagedType.BStr)] ref string StrEncodeData, [InAttribute()] [OutAttribute()] ref short Page, [InAttribute()] [OutAttribute()] ref short X, [InAttribute()] [OutAttribute()] ref short Y, [InAttribute()] [OutAttribute()] ref short Times);
		
		[DispIdAttribute(1610809836)]
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		void bnt_Add2DCode();
	}
	
	/// <summary>
	/// Event source interface, dispatch-only. The control raises these notifications through
	/// IDispatch::Invoke with DispIds 1 and 2, so a sink is matched by DispId rather than vtable
	/// position.
	/// </summary>
	[TypeLibTypeAttribute(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
	[InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
	[GuidAttribute("2603C136-6154-4EFF-AF0C-0636D543382A")]
	[ComImportAttribute()]
	public interface __BCPdfControl {
		
		/// <summary>
		/// PreserveSig stops the runtime from turning a failing HRESULT into an exception. The
		/// method takes no arguments and returns nothing.
		/// </summary>
		[DispIdAttribute(1)]
		[MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void AfterSign();
		
		[DispIdAttribute(2)]
		[MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void AfterDelete();
	}
	
	/// <summary>
	/// Both delegates are parameterless, matching AfterSign and AfterDelete so managed handlers can
	/// mirror the two notifications. ComVisible(false) keeps them out of any type library exported
	/// from this assembly.
	/// </summary>
	[ComVisibleAttribute(false)]
	public delegate void __BCPdfControl_AfterSignEventHandler();
	
	[ComVisibleAttribute(false)]
	public delegate void __BCPdfControl_AfterDeleteEventHandler();
}
