/*
 * Declares a managed wrapper for a COM object that offers SM2-named calls for signing, verifying,
 * envelope encryption and decryption, certificate selection, a PIN check and error reporting, with
 * no managed logic of its own. Creating HNPRTClass with new asks COM for the class under the GUID
 * on it. Each extern member has its body supplied by the runtime, which forwards the call to that
 * live object. The _DHNPRT interface is dispatch-only, so each call is bound by DispId, and every
 * class member carries the same DispId as the interface member of the same name. Strings cross as
 * BSTRs both ways, results come back as the object returns them, and these declarations impose no
 * order of calls.
 */
namespace HNPRTLib
{
    /// <summary>
    /// ComImport with this Guid makes new HNPRTClass() return a runtime callable wrapper around an
    /// instance of the COM class with that GUID rather than an ordinary managed object. FCanCreate
    /// marks the class as creatable. ClassInterfaceType.None means no extra class interface is
    /// generated, so calls reach the object through the interfaces listed on the class.
    /// ComSourceInterfaces names the outgoing event interface as a list of fully qualified names,
    /// each ended by a null character.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImport()]
    [global::System.Runtime.InteropServices.Guid("9D005C93-5748-41DB-97D9-0985374BDE51")]
    [global::System.Runtime.InteropServices.TypeLibType(global::System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.ComSourceInterfaces("HNPRTLib._DHNPRTEvents\0")]
    public class HNPRTClass : HNPRT, _DHNPRT, _DHNPRTEvents_Event
    {
        /// <summary>
        /// AboutBox takes and returns nothing, and -552 is the standard OLE dispatch ID for an
        /// about box, so a host that invokes that ID reaches this member. The MethodImpl flags say
        /// the runtime supplies the body and keeps the signature as declared, which is why no
        /// managed code follows.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(-552)]
        public virtual extern void AboutBox();

        /// <summary>
        /// FreeLib (DispId 19) takes no arguments and hands back the object's int unchanged. The
        /// wrapper does not inspect it, so any success test belongs to the caller.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(19)]
        public virtual extern int FreeLib();

        /// <summary>
        /// GetErrorCode (DispId 17) takes no arguments, so whatever it reports comes from the
        /// object itself and not from anything passed in this call.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(17)]
        public virtual extern int GetErrorCode();

        /// <summary>
        /// The return attribute converts the BSTR result into a managed string and lets the
        /// marshaler free the native BSTR. A null BSTR comes back as null rather than as an empty
        /// string.
        /// </summary>
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(18)]
        public virtual extern string GetErrorMessage();

        /// <summary>
        /// GetSM2CertInfo (DispId 4) passes nInfoType as a plain 32-bit int and strOID as a BSTR.
        /// nInfoType is not range-checked on the managed side, so any number reaches the object as
        /// given.
        /// </summary>
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(4)]
        public virtual extern string GetSM2CertInfo(int nInfoType, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strOID);

        /// <summary>
        /// SetSM2CertChooseType (DispId 2) forwards nType without validation and returns an int.
        /// This class has no fields, so any setting the call leaves behind can exist only inside
        /// the COM instance.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(2)]
        public virtual extern int SetSM2CertChooseType(int nType);

        /// <summary>
        /// SM2Config (DispId 1) sends strDevName as a BSTR. A null managed string goes across as a
        /// null BSTR, not an empty one, and the object sees the difference.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(1)]
        public virtual extern int SM2Config([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strDevName);

        /// <summary>
        /// SM2DecryptEnvelop (DispId 15) is the string form. strEnvelop goes in as a BSTR and the
        /// result comes back as a managed string, so both the whole input and the whole output are
        /// held in memory during the call.
        /// </summary>
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(15)]
        public virtual extern string SM2DecryptEnvelop([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strEnvelop);

        /// <summary>
        /// SM2DecryptEnvelopEx (DispId 16) passes only the two names strFileNameIn and
        /// strFileNameOut and reports through an int. No file contents travel through this call's
        /// arguments or result.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(16)]
        public virtual extern int SM2DecryptEnvelopEx([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strFileNameIn, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strFileNameOut);

        /// <summary>
        /// SM2DecryptFinal (DispId 14) takes nothing and returns an int. Nothing in these
        /// declarations links it to SM2DecryptInit or to the envelope calls, so any pairing is left
        /// to callers.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(14)]
        public virtual extern int SM2DecryptFinal();

        /// <summary>
        /// Class members appear in name order while the interface lists them by rising DispId. The
        /// order has no effect on calls, because a dispatch call is matched to the object's member
        /// by DispId and not by position.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(13)]
        public virtual extern int SM2DecryptInit();

        /// <summary>
        /// SM2EncryptEnvelop (DispId 11) takes strSrcData and strCertBase64 as BSTRs and returns a
        /// string. strCertBase64 is not checked as Base64 on the managed side, so any text is
        /// forwarded as given.
        /// </summary>
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(11)]
        public virtual extern string SM2EncryptEnvelop([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strSrcData, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strCertBase64);

        /// <summary>
        /// SM2EncryptEnvelopEx (DispId 12) mixes the two forms: input and output are file names,
        /// while the certificate is inline text. Unlike the decrypt file variant, it returns a
        /// string rather than an int.
        /// </summary>
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(12)]
        public virtual extern string SM2EncryptEnvelopEx([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strFileName, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strCertBase64, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strFileNameOut);

        /// <summary>
        /// SM2EncryptFinal (DispId 10) takes no arguments and returns the object's int unchanged,
        /// like SM2DecryptFinal.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(10)]
        public virtual extern int SM2EncryptFinal();

        /// <summary>
        /// SM2EncryptInit (DispId 9) takes no arguments and returns an int. Its lower DispId than
        /// the envelope calls reflects only numbering and enforces no calling order.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(9)]
        public virtual extern int SM2EncryptInit();

        /// <summary>
        /// SM2SetCert (DispId 3) sends six BSTRs in this order: strCertType, strDN, strSN,
        /// strEmail, strDNIssuer, strCertBase64. Because every parameter is a string, swapping two
        /// arguments still compiles, so named arguments at call sites make mistakes visible.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(3)]
        public virtual extern int SM2SetCert([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strCertType, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strDN, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strSN, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strEmail, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strDNIssuer, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strCertBase64);

        /// <summary>
        /// SM2Sign (DispId 5) takes strDN and strSrcData and returns the object's string. After
        /// marshaling, a null result and an empty result stay distinct.
        /// </summary>
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(5)]
        public virtual extern string SM2Sign([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strDN, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strSrcData);

        /// <summary>
        /// SM2SignEx (DispId 6) keeps strDN as its first argument but replaces the in-memory data
        /// with strFileName and strFileNameOut. It still returns a string rather than an int.
        /// </summary>
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(6)]
        public virtual extern string SM2SignEx([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strDN, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strFileName, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strFileNameOut);

        /// <summary>
        /// SM2VerifySign (DispId 7) returns an int, not a bool. The meaning of each value is set by
        /// the object, so treating nonzero as true is an assumption these declarations do not
        /// support.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(7)]
        public virtual extern int SM2VerifySign([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strSignedData, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strSrcData, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strCertBase64);

        /// <summary>
        /// SM2VerifySignEx (DispId 8) takes four BSTRs: strSignedData, strFileNameSigned,
        /// strFileName and strCertBase64. Compared with SM2VerifySign, it replaces strSrcData with
        /// a pair of file names placed between the signature and the certificate.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(8)]
        public virtual extern int SM2VerifySignEx([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strSignedData, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strFileNameSigned, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strFileName, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strCertBase64);

        /// <summary>
        /// VerifyPin (DispId 20) sends m_strPin as a BSTR and returns an int. It holds the highest
        /// DispId, so a new member needs an unused ID declared identically on both the class and
        /// the interface.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(20)]
        public virtual extern int VerifyPin([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string m_strPin);
    }
    
    /// <summary>
    /// InterfaceType(2) is ComInterfaceType.InterfaceIsIDispatch and TypeLibType(4096) is
    /// TypeLibTypeFlags.FDispatchable, so calls through this interface go through IDispatch::Invoke
    /// using each member's DispId. The Guid is the interface identity the runtime asks the object
    /// for when a wrapper is used as _DHNPRT.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImport()]
    [global::System.Runtime.InteropServices.TypeLibType(4096)]
    [global::System.Runtime.InteropServices.Guid("89A10992-7B82-4A8C-BF07-04C4C4FF2C99")]
    [global::System.Runtime.InteropServices.InterfaceType(2)]
    public interface _DHNPRT
    {
        
        /// <summary>
        /// AboutBox repeats the class member's signature and its DispId of -552. A host can invoke
        /// it by that ID without knowing the member's name.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(-552)]
        void AboutBox();
        
        /// <summary>
        /// Interface members run in rising DispId order from 1 to 20. The class mirrors each
        /// signature, so a changed parameter list has to change in both declarations to keep them
        /// consistent.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(1)]
        int SM2Config([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strDevName);
        
        /// <summary>
        /// nType needs no MarshalAs attribute because a 32-bit int has the same layout on both
        /// sides and is passed by value.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(2)]
        int SetSM2CertChooseType(int nType);
        
        /// <summary>
        /// Each of the six string parameters carries its own MarshalAs BStr attribute. The
        /// attribute applies to one parameter at a time, so an added string parameter would match
        /// the rest only if it carries one too.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(3)]
        int SM2SetCert([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strCertType, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strDN, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strSN, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strEmail, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strDNIssuer, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strCertBase64);
        
        /// <summary>
        /// Here, two separate attributes convert data in opposite directions: the return attribute
        /// converts the result, and the one on strOID converts the outgoing argument.
        /// </summary>
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(4)]
        string GetSM2CertInfo(int nInfoType, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strOID);
        
        /// <summary>
        /// SM2Sign returns a BSTR holding whatever the object produces from strDN and strSrcData.
        /// The wrapper neither decodes nor validates it.
        /// </summary>
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(5)]
        string SM2Sign([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strDN, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strSrcData);
        
        /// <summary>
        /// SM2SignEx shares strDN with SM2Sign and swaps strSrcData for two file names. What its
        /// returned string contains is decided by the object alone.
        /// </summary>
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(6)]
        string SM2SignEx([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strDN, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strFileName, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strFileNameOut);
        
        /// <summary>
        /// SM2VerifySign's argument order is signed data, then source data, then certificate. All
        /// three are strings, so the compiler cannot catch a misordered call.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(7)]
        int SM2VerifySign([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strSignedData, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strSrcData, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strCertBase64);
        
        /// <summary>
        /// SM2VerifySignEx takes its four strings in the order signed data, signed-file name, file
        /// name, certificate. That order has to match the class declaration, which has the same
        /// DispId.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(8)]
        int SM2VerifySignEx([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strSignedData, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strFileNameSigned, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strFileName, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strCertBase64);
        
        /// <summary>
        /// SM2EncryptInit takes no arguments, so whatever it prepares can exist only inside the
        /// object. Nothing here records whether it was called.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(9)]
        int SM2EncryptInit();
        
        /// <summary>
        /// SM2EncryptFinal mirrors SM2EncryptInit's shape, with no arguments and an int result. The
        /// interface does not enforce calling the two as a pair.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(10)]
        int SM2EncryptFinal();
        
        /// <summary>
        /// SM2EncryptEnvelop's two inputs and its result all cross as BSTRs. For large data, each
        /// conversion copies the full text between the managed and native sides.
        /// </summary>
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(11)]
        string SM2EncryptEnvelop([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strSrcData, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strCertBase64);
        
        /// <summary>
        /// SM2EncryptEnvelopEx keeps the certificate as its middle argument, between the input and
        /// output file names. Its string result is separate from the output file it names.
        /// </summary>
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(12)]
        string SM2EncryptEnvelopEx([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strFileName, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strCertBase64, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strFileNameOut);
        
        /// <summary>
        /// SM2DecryptInit matches SM2EncryptInit's shape, with no arguments and an int result, on
        /// the decrypt side at DispId 13.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(13)]
        int SM2DecryptInit();
        
        /// <summary>
        /// SM2DecryptFinal (DispId 14) completes the decrypt-side pair of argument-free calls. Each
        /// returns an int for the caller to interpret.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(14)]
        int SM2DecryptFinal();
        
        /// <summary>
        /// SM2DecryptEnvelop accepts a single BSTR and returns a BSTR. A null strEnvelop is sent as
        /// a null BSTR rather than being rejected in managed code.
        /// </summary>
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(15)]
        string SM2DecryptEnvelop([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strEnvelop);
        
        /// <summary>
        /// SM2DecryptEnvelopEx returns an int where the matching encrypt file call returns a
        /// string, so callers of the two file forms must handle different result types.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(16)]
        int SM2DecryptEnvelopEx([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strFileNameIn, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strFileNameOut);
        
        /// <summary>
        /// GetErrorCode returns a plain int. The declaration gives no mapping from codes to
        /// meanings.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(17)]
        int GetErrorCode();
        
        /// <summary>
        /// GetErrorMessage pairs with GetErrorCode at the next DispId and returns text, freed on
        /// return the same way as every other BSTR result here.
        /// </summary>
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(18)]
        string GetErrorMessage();
        
        /// <summary>
        /// FreeLib takes no arguments and returns an int. Nothing in this interface prevents other
        /// calls on the same wrapper after it.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(19)]
        int FreeLib();
        
        /// <summary>
        /// VerifyPin closes the interface at DispId 20, with m_strPin as its only parameter,
        /// marshaled as a BSTR like every other string argument.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [global::System.Runtime.InteropServices.DispId(20)]
        int VerifyPin([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string m_strPin);
    }
}
