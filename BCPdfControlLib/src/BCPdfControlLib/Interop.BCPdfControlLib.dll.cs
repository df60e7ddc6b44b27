/*
 * Exposes a COM control class to managed code as a ComImport type. Every member is an extern
 * InternalCall declaration with no managed body, so each call is forwarded by the runtime to the
 * underlying COM object. Properties appear as get_/set_ method pairs that share one DispId, and
 * the setters take their value by ref. Strings cross the boundary as BSTRs through MarshalAs.
 * Events come from the __BCPdfControl source interface. The class also carries the two
 * IObjectSafety methods, which a host can call to read or set option bitmasks.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace BCPdfControlLib {
    /// <summary>
    /// Because of ComImport and the Guid, new BCPdfControlClass() asks COM to create the object
    /// registered under that class id. ClassInterface None exposes no class interface for this type
    /// to COM, and FControl flags it as a control in its type library.
    /// </summary>
    [ComImport]
    [Guid("A7018BBC-35EA-49DE-9E97-988099D4E80C")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces("BCPdfControlLib.__BCPdfControl\0")]
    [TypeLibType(TypeLibTypeFlags.FControl)]
    public class BCPdfControlClass : _BCPdfControl, BCPdfControl, __BCPdfControl_Event, IObjectSafetyTLB.IObjectSafety {
        /// <summary>
        /// The result is marshaled as an IDispatch pointer and arrives as a plain object, so its
        /// members are reached by late binding or by casting to a COM interface it supports.
        /// </summary>
        [DispId(1610809684)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern object GoOnSign();
        
        /// <summary>
        /// StatusBarVisible, like each visibility flag below, is one COM property split into set_
        /// and get_ methods that share a DispId (1745027411 here). Because the setter's bool is
        /// [In, Out] ref, the caller must pass a variable rather than a literal, and the value may
        /// be written back into it.
        /// </summary>
        [DispId(1745027411)]
        [SpecialName]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void set_StatusBarVisible([In, Out] ref bool p0);
        [DispId(1745027411)]
        [SpecialName]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool get_StatusBarVisible();
        [DispId(1745027410)]
        [SpecialName]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void set_PrintBarVisible([In, Out] ref bool p0);
        [DispId(1745027410)]
        [SpecialName]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool get_PrintBarVisible();
        [DispId(1745027409)]
        [SpecialName]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void set_FileBarVisible([In, Out] ref bool p0);
        [DispId(1745027409)]
        [SpecialName]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool get_FileBarVisible();
        [DispId(1745027408)]
        [SpecialName]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void set_SignSealBarVisible([In, Out] ref bool p0);
        [DispId(1745027408)]
        [SpecialName]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool get_SignSealBarVisible();
        [DispId(1745027407)]
        [SpecialName]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void set_ZoomBarVisible([In, Out] ref bool p0);
        [DispId(1745027407)]
        [SpecialName]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool get_ZoomBarVisible();
        [DispId(1745027406)]
        [SpecialName]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool get_BookmarkVisible();
        [DispId(1745027406)]
        [SpecialName]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void set_BookmarkVisible([In, Out] ref bool p0);
        [DispId(1745027403)]
        [SpecialName]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void set_ToolBarVisible([In, Out] ref bool p0);
        [DispId(1745027403)]
        [SpecialName]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool get_ToolBarVisible();
        /// <summary>
        /// EncodeData is the only string property. The getter returns a BSTR converted to a managed
        /// string, and the setter passes its string by ref as a BSTR; both use DispId 1745027402.
        /// </summary>
        [DispId(1745027402)]
        [SpecialName]
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern string get_EncodeData();
        [DispId(1745027402)]
        [SpecialName]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void set_EncodeData([MarshalAs(UnmanagedType.BStr), In, Out] ref string p0);
        /// <summary>
        /// BatchMovableSeal, SignQFSeal, SignSeal and MovableSeal each take a single isSeal flag by
        /// ref, so each needs a bool variable that the call may overwrite.
        /// </summary>
        [DispId(1610809693)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void BatchMovableSeal([In, Out] ref bool isSeal);
        /// <summary>
        /// KeyStr is a by-ref BSTR, unlike the [In] strings of OpenDocument or OverlapKeyWord, so a
        /// string variable is needed at the call site.
        /// </summary>
        [DispId(1610809694)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Search([MarshalAs(UnmanagedType.BStr), In, Out] ref string KeyStr);
        /// <summary>
        /// PrintFile and the parameterless commands that follow report nothing back. Without
        /// PreserveSig, a failing HRESULT from the control surfaces as an exception raised by the
        /// runtime.
        /// </summary>
        [DispId(1610809695)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void PrintFile();
        [DispId(1610809696)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Verify();
        [DispId(1610809697)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SignQFSeal([In, Out] ref bool isSeal);
        [DispId(1610809698)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SignSeal([In, Out] ref bool isSeal);
        [DispId(1610809699)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void DownLoad();
        [DispId(1610809700)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void CloseFile();
        [DispId(1610809701)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Save();
        /// <summary>
        /// The bool is the only outcome the signature returns. ServerUrl and FileName are both
        /// by-ref BSTRs, and FileName is marked Optional.
        /// </summary>
        [DispId(1610809702)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool SaveToURL([MarshalAs(UnmanagedType.BStr), In, Out] ref string ServerUrl, [MarshalAs(UnmanagedType.BStr), In, Out, Optional] ref string FileName);
        [DispId(1610809703)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void OpenFile();
        /// <summary>
        /// PageNum is an int passed by ref, so the caller must hold it in a variable and the call
        /// may change it.
        /// </summary>
        [DispId(1610809715)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void LocalToPage([In, Out] ref int PageNum);
        [DispId(1610809724)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void LocalBookmark([MarshalAs(UnmanagedType.BStr), In, Out] ref string BookMarkName);
        [DispId(1610809725)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void ViewBookmark();
        /// <summary>
        /// Rotate and Zoom each take a single bool by ref; their argument is a two-way flag held in
        /// a variable.
        /// </summary>
        [DispId(1610809728)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Rotate([In, Out] ref bool direction);
        [DispId(1610809731)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Zoom([In, Out] ref bool bSize);
        [DispId(1610809739)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void MovableSeal([In, Out] ref bool isSeal);
        /// <summary>
        /// Returns an int directly from the control; no range is checked on the managed side.
        /// </summary>
        [DispId(1610809740)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int GetSealsCount();
        /// <summary>
        /// FileName is [In] only, so it accepts a literal, and nothing is copied back to the
        /// caller.
        /// </summary>
        [DispId(1610809741)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void OpenDocument([MarshalAs(UnmanagedType.BStr), In] string FileName);
        /// <summary>
        /// The returned BSTR is converted to a managed string.
        /// </summary>
        [DispId(1610809742)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern string GetFileName();
        /// <summary>
        /// The keyword goes in one way only, and the call answers with a bool; RecoverKeyWord below
        /// takes no argument and also returns a bool.
        /// </summary>
        [DispId(1610809743)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool OverlapKeyWord([MarshalAs(UnmanagedType.BStr), In] string KeyWord);
        [DispId(1610809744)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool RecoverKeyWord();
        [DispId(1610809745)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int GetFirstPageNum();
        /// <summary>
        /// BookmarkExVisible pairs its getter and setter on DispId 1745027474 in the same way as
        /// the earlier visibility flags.
        /// </summary>
        [DispId(1745027474)]
        [SpecialName]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool get_BookmarkExVisible();
        [DispId(1745027474)]
        [SpecialName]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void set_BookmarkExVisible([In, Out] ref bool p0);
        /// <summary>
        /// Sp is passed in only, unlike LocalBookmark's by-ref BookMarkName.
        /// </summary>
        [DispId(1610809779)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void LocalBookmarkEx([MarshalAs(UnmanagedType.BStr), In] string Sp);
        /// <summary>
        /// Both arguments are in-only, so a literal name and an int mode can be passed directly.
        /// </summary>
        [DispId(1610809780)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void EnableButton([MarshalAs(UnmanagedType.BStr), In] string BtnName, [In] int BtnMode);
        /// <summary>
        /// DownLoadEx takes its url string in-only, while DownLoad takes no argument.
        /// </summary>
        [DispId(1610809792)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void DownLoadEx([MarshalAs(UnmanagedType.BStr), In] string url);
        [DispId(1610809803)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void KeySearch();
        /// <summary>
        /// bnt_DeleteBookmark and bnt_AddBookmark take BookMarkName by ref, so each needs a string
        /// variable, which the call may replace.
        /// </summary>
        [DispId(1610809812)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void bnt_DeleteBookmark([MarshalAs(UnmanagedType.BStr), In, Out] ref string BookMarkName);
        [DispId(1610809813)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void bnt_AddBookmark([MarshalAs(UnmanagedType.BStr), In, Out] ref string BookMarkName);
        [DispId(1610809822)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void ReSearch();
        /// <summary>
        /// Page, X, Y and Times are 16-bit shorts passed by ref, so each must fit in -32768..32767
        /// and be held in a short variable. An int such as 40000 cannot be cast without wrapping,
        /// and all five arguments may be overwritten by the call.
        /// </summary>
        [DispId(1610809829)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void bnt_2DCode([MarshalAs(UnmanagedType.BStr), In, Out] ref string StrEncodeData, [In, Out] ref short Page, [In, Out] ref short X, [In, Out] ref short Y, [In, Out] ref short Times);
        [DispId(1610809836)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void bnt_Add2DCode();
        /// <summary>
        /// The two IObjectSafety members are the only ones here without a DispId. The getter
        /// receives its supported and enabled option bitmasks through by-ref ints.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void GetInterfaceSafetyOptions([In] int riid, [In] ref int pdwSupportedOptions, [In] ref int pdwEnabledOptions);
        /// <summary>
        /// Under IObjectSafety, dwOptionsSetMask selects which option bits change and
        /// dwEnabledOptions gives their new values; for example, mask 0x1 with enabled 0x0 clears
        /// only bit 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetInterfaceSafetyOptions([In] int riid, [In] int dwOptionsSetMask, [In] int dwEnabledOptions);
    }
}
