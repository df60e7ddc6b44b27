/*
 * Declares the managed interop class for a COM coclass, so code can create the object and call it
 * through the runtime's COM bridge. None of its methods has a body: each is extern with
 * InternalCall and MethodCodeType.Runtime, so calls are forwarded to the COM object. Each DispId
 * ties a method to its dispatch member number. Strings going in and out are marshalled as BSTR.
 */
namespace VALLEMEX_FUN_GTLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// ComImport with the Guid makes new on this class create the registered COM object.
    /// ClassInterfaceType.None means no class interface is generated, so members come from the
    /// implemented interfaces. ComSourceInterfaces names the event interface, and the trailing \0
    /// ends that list.
    /// </summary>
    [ComImport, Guid("01419D2B-9ED5-4FB7-803F-27CC07F35384"), TypeLibType(2), ClassInterface(ClassInterfaceType.None), ComSourceInterfaces("VALLEMEX_FUN_GTLib._DFJCA_FUN_GTEvents\0")]
    public class VALLEMEX_FUN_GTClass : VALLEMEX_FUN_GT, _DFJCA_FUN_GT, _DFJCA_FUN_GTEvents_Event
    {
        /// <summary>
        /// Members are listed here in name order, not by id; dispatch uses the DispId values 1 to
        /// 17, so the order of declarations does not matter.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
        public virtual extern void VALLEMEX_CloseKey();
        /// <summary>
        /// BStr on the return value and the parameter makes the runtime convert between .NET
        /// strings and COM BSTRs in both directions.
        /// </summary>
        [DispId(14)] [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern string VALLEMEX_DecryptDataByPrivateKey([MarshalAs(UnmanagedType.BStr)] string encdata);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(13)] [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string VALLEMEX_EncryptByPubkey([MarshalAs(UnmanagedType.BStr)] string cert, [MarshalAs(UnmanagedType.BStr)] string orgData);
        /// <summary>
        /// certid is a short, so it is passed as a 16-bit integer, and values outside -32768 to
        /// 32767 cannot be given.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(5)] [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string VALLEMEX_ExportUserCert(short certid);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(7)] [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string VALLEMEX_GetCertKeyID();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(6)] [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string VALLEMEX_GetCertNotAfter();
        [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(9)]
        public virtual extern string VALLEMEX_GetIssuerDN();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)] [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string VALLEMEX_GetKeyCN();
        [return: MarshalAs(UnmanagedType.BStr)] [DispId(8), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern string VALLEMEX_GetKeyDevID();
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string VALLEMEX_GetKeySerial();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)]
        public virtual extern bool VALLEMEX_OpenKey();
        /// <summary>
        /// 0x10 is 16, between 15 for VALLEMEX_SetRememberPin and 0x11, or 17, for initKey; each id
        /// must match the COM type library, or calls reach a different member.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x10)]
        public virtual extern bool VALLEMEX_OpenKeyWithPsw([MarshalAs(UnmanagedType.BStr)] string psw);
        /// <summary>
        /// time is also a short, limited to the 16-bit range.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(15)]
        public virtual extern void VALLEMEX_SetRememberPin(short time);
        [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(10)]
        public virtual extern string VALLEMEX_XSignData([MarshalAs(UnmanagedType.BStr)] string orgtxt);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(12)] [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string VALLEMEX_XSignFile([MarshalAs(UnmanagedType.BStr)] string filePath);
        [DispId(11), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool VALLEMEX_XVerifySign([MarshalAs(UnmanagedType.BStr)] string signdata, [MarshalAs(UnmanagedType.BStr)] string signcert);
        [DispId(0x11), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool initKey();
    }
}
