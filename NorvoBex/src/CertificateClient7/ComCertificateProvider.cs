/*
 * Wraps a COM component, created from a CLSID and driven only through late-bound InvokeMember
 * calls, as a CommonCA provider that reads certificate fields, signs, verifies, and encrypts or
 * decrypts session keys. CAInit creates the shared sealObject. CertInit then loads the library
 * into it once, selects a certificate with RegisterSignCertificate and then
 * RegisterCertificateAlt, and caches the fields that the getters later return. Most component
 * calls are followed by an error query, and the step fails unless that query's string equals one
 * shared success string. SignData and GetDecryptSK need a PIN, which EnsureUserKey fetches once
 * through LoadDeviceKey, either from a registry value decrypted by ComFunction.Decrypt3DES or from
 * a dialog, and caches until a PIN check fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;
using Newtonsoft.Json.Linq;
using NorvoBex;
using Microsoft.Win32;

namespace CertificateClient7
{
    class ComCertificateProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// GetProgID hands this array out as it is, with both entries empty, so a caller that
        /// writes into it changes what later calls see.
        /// </summary>
        private string[] progIds;

        /// <summary>
        /// Overwritten by LoadAdapterType on each call and read there right after loading.
        /// </summary>
        private System.Reflection.Assembly adapterAssembly;
        /// <summary>
        /// The COM instance that every certificate method drives; it is null until CAInit succeeds
        /// and null again after CAClose. Methods with a catch block log the resulting
        /// NullReferenceException and return their failure value, while CAClose, LoadCertDetails,
        /// the Register methods and InitializeDevice let it propagate.
        /// </summary>
        private object sealObject;
        private object certObject;
        /// <summary>
        /// Argument of the library-loading call made in CertInit, GetDecryptSK, GetDeviceNum and
        /// CheckUserPin.
        /// </summary>
        private string libraryPath;
        /// <summary>
        /// Holds the string from the component's most recent error query; each check compares it
        /// with the shared success string.
        /// </summary>
        private string errorCode;
        /// <summary>
        /// Cached PIN, filled by LoadDeviceKey when empty and reset to empty after a failed PIN
        /// check in SignData or GetDecryptSK, so the next call asks again.
        /// </summary>
        private string userPin;
        private string providerName;
        /// <summary>
        /// Usage selector shared between steps: RegisterSignCertificate and SignData set it to one
        /// table value and RegisterCertificateAlt to another. LoadCertDetails passes whatever is
        /// current into every field query, so the fields read after each Register call come from
        /// the certificate that call selected.
        /// </summary>
        private string certUsage;
        private string issuerFilter;
        private string subjectFilter;
        private string extraFilter;
        private string fieldOption;
        /// <summary>
        /// Serves both as the cached serial for GetCertSN and as the serial filter in
        /// RegisterSignCertificate; it is empty on the first CertInit, and on later ones the
        /// previously read serial narrows the selection.
        /// </summary>
        private string certSn;
        private string certSubject;
        private string certContent;
        /// <summary>
        /// Filled by LoadCertDetails from the RegisterCertificateAlt selection, using the same
        /// field selector 8 that fills certContent from the signing selection.
        /// </summary>
        private string encryptCertContent;
        /// <summary>
        /// Also read after RegisterCertificateAlt, with selector 6, so it belongs to that second
        /// selection rather than to the one certSn comes from.
        /// </summary>
        private string validDate;
        private string certDn;
        /// <summary>
        /// Makes CertInit load the library into sealObject only once per CAInit/CAClose cycle;
        /// CAClose resets it, and GetDecryptSK reloads the library itself without touching this
        /// flag.
        /// </summary>
        private bool libraryLoaded;


        /// <summary>
        /// Registry subkey under HKEY_CURRENT_USER that DecryptRegistryValue reads; the static
        /// constructor sets it once, and because it is public and writable it can be replaced
        /// before use.
        /// </summary>
        public static string RegistryKeyPath;

        /// <summary>
        /// Starts every string field except libraryPath and errorCode at empty, so the getters
        /// return "" rather than null before CertInit has run; those two take table values.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ComCertificateProvider()
        {
            progIds = new string[] { "", "" };
            libraryPath = StringTable.StringTable.GetString2(2879728);
            errorCode = StringTable.StringTable.GetString2(11324);
            userPin = "";
            providerName = "";
            certUsage = "";
            issuerFilter = "";
            subjectFilter = "";
            extraFilter = "";
            fieldOption = "";
            certSn = "";
            certSubject = "";
            certContent = "";
            encryptCertContent = "";
            validDate = "";
            certDn = "";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static ComCertificateProvider()
        {
            RegistryKeyPath = StringTable.StringTable.GetString2(370302);
        }

        /// <summary>
        /// Fixed type code reported to the CommonCA layer.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 322;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// Creates sealObject from the CLSID in the string table and returns 1; a malformed GUID
        /// string or a class that cannot be instantiated throws, and the catch logs it and returns
        /// 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAInit(int algType)
        {
            try
            {
                Type clsType = System.Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(353840)));
                sealObject = Activator.CreateInstance(clsType);

                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2275544) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2275576) + ex.StackTrace);
                return 0; //失败，未初始化;
            }
        }

        /// <summary>
        /// Calls the component's close method and drops every reference. There is no null check, so
        /// calling it without a successful CAInit, or calling it twice, throws
        /// NullReferenceException to the caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            sealObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1715202), System.Reflection.BindingFlags.InvokeMethod, null, sealObject, null);
            sealObject = null;
            certObject = null;
            libraryLoaded = false;
        }

        /// <summary>
        /// Returns 1 only when the library is loaded, the error query reports success, and
        /// LoadCertDetails finds both a signing and a second certificate; any failed step returns
        /// 0, and any exception is logged and returns 0. The flag is set right after the load call
        /// and before the error query, so a load that reports an error is not repeated on the next
        /// CertInit.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CertInit(int mode, string pin, string certSn)
        {
            try
            {
                if (!libraryLoaded)
                {
                    sealObject.GetType().InvokeMember(StringTable.StringTable.GetString2(353972), System.Reflection.BindingFlags.InvokeMethod, null, sealObject, new object[] { libraryPath });
                    libraryLoaded = true;
                }
                errorCode = sealObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10794), System.Reflection.BindingFlags.InvokeMethod, null, sealObject, null).ToString();
                if (errorCode != StringTable.StringTable.GetString2(69826))
                {
                    return 0;
                }

                // The same call with argument 1 that SignData and InitializeDevice make before
                // selecting a certificate; its result is not checked here.
                sealObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10944), System.Reflection.BindingFlags.InvokeMethod, null, sealObject, new object[] { 1 });
                if (LoadCertDetails())
                {
                    return 1; //成功证书初始化
                }
                else
                {
                    return 0; //失败
                }
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2275604) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2275576) + ex.StackTrace);
                return 0; //失败
            }
        }

        /// <summary>
        /// Runs the two selections in order and reads fields after each, returning true only when
        /// both succeed. The order matters because each Register call overwrites certUsage, which
        /// every field query passes. If the signing selection succeeds and the second fails, the
        /// signing fields are already updated while encryptCertContent and validDate keep their
        /// previous values.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool LoadCertDetails()
        {
            if (RegisterSignCertificate())
            {
                // The second argument picks the field: 2 goes to certSn, 0 to certSubject, 8 to
                // certContent and 1 to certDn, each with the current certUsage and fieldOption.
                certSn = sealObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10724), System.Reflection.BindingFlags.InvokeMethod, null, sealObject, new object[] { certUsage, 2, fieldOption }).ToString();
                certSubject = sealObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10724), System.Reflection.BindingFlags.InvokeMethod, null, sealObject, new object[] { certUsage, 0, fieldOption }).ToString();
                certContent = sealObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10724), System.Reflection.BindingFlags.InvokeMethod, null, sealObject, new object[] { certUsage, 8, fieldOption }).ToString();
                certDn = sealObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10724), System.Reflection.BindingFlags.InvokeMethod, null, sealObject, new object[] { certUsage, 1, fieldOption }).ToString();
            }
            else
            {
                return false;
            }

            if (RegisterCertificateAlt())
            {
                encryptCertContent = sealObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10724), System.Reflection.BindingFlags.InvokeMethod, null, sealObject, new object[] { certUsage, 8, fieldOption }).ToString();
                validDate = sealObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10724), System.Reflection.BindingFlags.InvokeMethod, null, sealObject, new object[] { certUsage, 6, fieldOption }).ToString();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets certUsage to the signing selector and passes it, with the filter fields and cached
        /// serial, to the component's selection call. It reports success only when the following
        /// error query returns the shared success string; the selection call's own return value is
        /// not used.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool RegisterSignCertificate()
        {
            certUsage = StringTable.StringTable.GetString2(308536);
            sealObject.GetType().InvokeMember(StringTable.StringTable.GetString2(74070), System.Reflection.BindingFlags.InvokeMethod, null, sealObject, new object[] { providerName, certUsage, issuerFilter, certSn, subjectFilter, StringTable.StringTable.GetString2(2275636), extraFilter });
            errorCode = sealObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10794), System.Reflection.BindingFlags.InvokeMethod, null, sealObject, null).ToString();
            if (errorCode != StringTable.StringTable.GetString2(69826))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same selection as RegisterSignCertificate but with the other usage selector and an empty
        /// serial filter, so the serial cached from the signing certificate does not narrow it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool RegisterCertificateAlt()
        {
            certUsage = StringTable.StringTable.GetString2(308618);
            sealObject.GetType().InvokeMember(StringTable.StringTable.GetString2(74070), System.Reflection.BindingFlags.InvokeMethod, null, sealObject, new object[] { providerName, certUsage, issuerFilter, "", subjectFilter, StringTable.StringTable.GetString2(2275636), extraFilter });
            errorCode = sealObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10794), System.Reflection.BindingFlags.InvokeMethod, null, sealObject, null).ToString();
            if (errorCode != StringTable.StringTable.GetString2(69826))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the serial cached by the last successful LoadCertDetails, or "" if none has run.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                return certSn;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2275702) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2275576) + ex.StackTrace);
                return ""; //失败，返回空;
            }
        }

        /// <summary>
        /// Takes the text between the first three characters of certSubject and its first comma:
        /// for "AB=unit,CD=x", IndexOf gives 7 and Substring(3, 4) yields "unit". With no comma,
        /// IndexOf returns -1 and the negative length throws ArgumentOutOfRangeException, which is
        /// logged and turned into ""; an empty certSubject before CertInit ends the same way.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                int findEqual = certSubject.IndexOf(',');
                return certSubject.Substring(3, findEqual - 3);
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2275738) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2275576) + ex.StackTrace);
                return ""; //失败，返回空;
            }
        }

        /// <summary>
        /// Returns the value read with selector 6 after RegisterCertificateAlt, or "" before
        /// CertInit.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                return validDate;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2275776) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2275576) + ex.StackTrace);
                return ""; //失败，返回空;
            }
        }

        /// <summary>
        /// Returns the DN cached with selector 1 from the signing selection; dnType does not change
        /// the result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertDN(string dnType)
        {
            try
            {
                return certDn;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2275816) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2275576) + ex.StackTrace);
                return ""; //失败，返回空;
            }
        }

        /// <summary>
        /// Returns the selector-8 field of the signing certificate, whereas GetCertEncrypt returns
        /// the same field from the second selection.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                return certContent;
            }
            catch (Exception ex)
            {

                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2275856) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2275576) + ex.StackTrace);
                return ""; //失败，返回空;
            }
        }

        /// <summary>
        /// Signs strSrc with the signing certificate: it fixes certUsage, makes sure a PIN is
        /// cached, repeats the pre-selection call and a selection, then checks the PIN before the
        /// sign call, which gets an empty first argument. A PIN that fails the check is cleared and
        /// "" is returned, so the next call goes back through LoadDeviceKey. Any exception,
        /// including one from GetDeviceNum inside LoadDeviceKey, is logged together with strSrc and
        /// yields "".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SignData(string strSrc, short algType)
        {
            try
            {
                certUsage = StringTable.StringTable.GetString2(308536);
                if (EnsureUserKey())
                {
                    sealObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10944), System.Reflection.BindingFlags.InvokeMethod, null, sealObject, new object[] { 1 });
                    // A different selection call from the one RegisterSignCertificate makes, given
                    // only the signing selector and empty arguments; its outcome is not checked
                    // before the PIN step.
                    sealObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10926), System.Reflection.BindingFlags.InvokeMethod, null, sealObject, new object[] { StringTable.StringTable.GetString2(308536), "", "", "", StringTable.StringTable.GetString2(2275636), "" });
                    // Here the PIN call's own return value is compared with the success string,
                    // instead of a separate error query.
                    if (!sealObject.GetType().InvokeMember(StringTable.StringTable.GetString2(354562), System.Reflection.BindingFlags.InvokeMethod, null, sealObject, new object[] { userPin }).ToString().Equals(StringTable.StringTable.GetString2(69826)))
                    {
                        userPin = "";
                        return ""; //失败，返回空;
                    }
                    return sealObject.GetType().InvokeMember(StringTable.StringTable.GetString2(308828), System.Reflection.BindingFlags.InvokeMethod, null, sealObject, new object[] { "", strSrc }).ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2275898) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2275576) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + strSrc);
                return ""; //失败，返回空;
            }
        }

        /// <summary>
        /// Loads the PIN only when none is cached and returns true on every path; a failure inside
        /// LoadDeviceKey comes out as an exception, not as false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool EnsureUserKey()
        {
            if (userPin == "")
            {
                userPin = LoadDeviceKey();
            }
            return true;
        }

        /// <summary>
        /// Asks the component to verify strSign over strSrc. A result equal to the shared success
        /// string returns the table string marked as success, and any other result returns the
        /// success string itself. An exception is logged with strSrc, strCert and strSign, which is
        /// the only place strCert is used.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerify(string strSrc, string strCert, string strSign, short bCloseSealPic, string outSignResult, short certBase64, short sealBase64)
        {
            try
            {
                if (sealObject.GetType().InvokeMember(StringTable.StringTable.GetString2(308880), System.Reflection.BindingFlags.InvokeMethod, null, sealObject, new object[] { strSign, strSrc }).ToString() == StringTable.StringTable.GetString2(69826))
                {
                    return StringTable.StringTable.GetString2(11324); //验签成功
                }
                return StringTable.StringTable.GetString2(69826); //验签失败
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2275924) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2275576) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + strSrc + StringTable.StringTable.GetString2(94774) + strCert + StringTable.StringTable.GetString2(94796) + strSign);
                return StringTable.StringTable.GetString2(11324); //验签失败
            }
        }

        /// <summary>
        /// Takes the base directory from the current request's MapPath when running under ASP.NET,
        /// and from the WinForms startup path otherwise, then appends a fixed file name and loads
        /// that assembly. The path is a plain concatenation, so the table suffix must supply any
        /// separator. A load error becomes an AlvorioCAException without the original exception,
        /// and a missing type name throws the same exception type.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Type LoadAdapterType()
        {
            string strApplicationPath = "";
            if (HttpContext.Current != null)
            {
                strApplicationPath = HttpContext.Current.Server.MapPath(StringTable.StringTable.GetString2(195178)); // 站点目录。
            }
            else
            { strApplicationPath = System.Windows.Forms.Application.StartupPath; } // EXE目录

            try
            {
                adapterAssembly = System.Reflection.Assembly.LoadFile(strApplicationPath + StringTable.StringTable.GetString2(2275950)); //加載外部dll
            }
            catch
            {
                throw new AlvorioCAException(0, StringTable.StringTable.GetString2(2276016), null);
            }

            Type adapterType = adapterAssembly.GetType(StringTable.StringTable.GetString2(2276136));
            if (adapterType == null)
            {
                throw new AlvorioCAException(0, StringTable.StringTable.GetString2(195378), null);
            }
            return adapterType;
        }

        /// <summary>
        /// Verifies through the reflected adapter with three calls on one instance: the part of the
        /// app setting before the first ':' plus 8000, then the whole setting wrapped in two table
        /// strings, then strSign and strSrc. Each call returns an int in which 0 lets the sequence
        /// continue, and any nonzero step returns the string the inline comment marks as
        /// verification failure. Only the second step also calls the adapter's close method, when
        /// it exists; if all three calls return 0, the shared success string is returned.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string strSrc, string strCert, string strSign)
        {
            try
            {
                string res = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1210)];
                // Split keeps everything when there is no ':', so "a:b" gives res1[0] = "a" and
                // "ab" gives "ab". A missing setting leaves res null, and that
                // NullReferenceException is not among the exceptions caught below, so it reaches
                // the caller unchanged.
                String[] res1 = res.Split(new char[] { ':' });
                Type adapterType = LoadAdapterType();

                System.Reflection.MethodInfo md = adapterType.GetMethod(StringTable.StringTable.GetString2(2276214));
                if (md == null)
                {
                    throw new AlvorioCAException(0, StringTable.StringTable.GetString2(195378), null);
                }
                // The three adapter calls below all go to this one instance.
                Object p = Activator.CreateInstance(adapterType);

                Object[] arrayParams1 = new Object[2] { Convert.ToString(res1[0]), 8000 };

                Object ResultObj = md.Invoke(p, arrayParams1);
                if (Convert.ToInt32(ResultObj) != 0)
                {
                    return StringTable.StringTable.GetString2(11324);
                }

                md = adapterType.GetMethod(StringTable.StringTable.GetString2(2276256));
                if (md == null)
                {
                    throw new AlvorioCAException(0, StringTable.StringTable.GetString2(195378), null);
                }
                // The whole setting, including any text after ':', goes into this call between two
                // table strings.
                Object[] arrayParams = new Object[1] { StringTable.StringTable.GetString2(2276288) + res + StringTable.StringTable.GetString2(2276306) };

                ResultObj = md.Invoke(p, arrayParams);
                if (Convert.ToInt32(ResultObj) != 0)
                {
                    System.Reflection.MethodInfo mdClose = adapterType.GetMethod(StringTable.StringTable.GetString2(2276356));
                    if (mdClose != null)
                    {
                        mdClose.Invoke(p, null);
                    }
                    return StringTable.StringTable.GetString2(11324);
                }


                if (Convert.ToInt32(ResultObj) == 0)
                {
                    md = adapterType.GetMethod(StringTable.StringTable.GetString2(11098));
                    if (md == null)
                    {
                        throw new AlvorioCAException(0, StringTable.StringTable.GetString2(195378), null);
                    }
                    Object[] arrayParams6 = new Object[2] { strSign, strSrc };

                    ResultObj = md.Invoke(p, arrayParams6);
                    if (Convert.ToInt32(ResultObj) != 0)
                    {
                        return StringTable.StringTable.GetString2(11324); //验签失败
                    }
                    return StringTable.StringTable.GetString2(69826);
                }
                return StringTable.StringTable.GetString2(11324);
            }
            catch (System.Reflection.TargetInvocationException ex)
            {
                throw new AlvorioCAException(0, StringTable.StringTable.GetString2(276132) + ex.InnerException.Message, null); //服务端方法调用错误
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                throw new AlvorioCAException(0, StringTable.StringTable.GetString2(276132) + ex.Message, null); //服务端方法调用错误
            }
        }

        /// <summary>
        /// Returns the selector-8 field cached from the RegisterCertificateAlt selection.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                return encryptCertContent;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2276406) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2275576) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Encrypts plain for a recipient certificate. When CertSN names an existing file, four
        /// table strings are removed from its text and the result is handed to the component before
        /// encrypting; otherwise the certificate chosen by InitializeDevice is used. Both branches
        /// log different messages, check the error string after every component call, and return ""
        /// on any failure or exception.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string plain, string CertSN)
        {
            string result = "";
            if (System.IO.File.Exists(CertSN))
            {
                try
                {
                    ShowLog(StringTable.StringTable.GetString2(2276448));

                    string content = File.ReadAllText(CertSN);
                    content = content.Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                    content = content.Replace(StringTable.StringTable.GetString2(80340), "");
                    content = content.Replace(StringTable.StringTable.GetString2(80346), "");

                    if (InitializeDevice())
                    {
                        // Runs only after InitializeDevice has succeeded; its own return value is
                        // discarded, and the following error query decides.
                        sealObject.GetType().InvokeMember(StringTable.StringTable.GetString2(354704), System.Reflection.BindingFlags.InvokeMethod, null, sealObject, new object[] { content }).ToString();
                        errorCode = sealObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10794), System.Reflection.BindingFlags.InvokeMethod, null, sealObject, null).ToString();
                        if (errorCode != StringTable.StringTable.GetString2(69826))
                        {
                            return ""; //失败，返回空;
                        }
                        // Encrypts with an empty first argument; the returned string is kept only
                        // if the follow-up error query reports success.
                        result = sealObject.GetType().InvokeMember(StringTable.StringTable.GetString2(309042), System.Reflection.BindingFlags.InvokeMethod, null, sealObject, new object[] { "", plain }).ToString();
                        errorCode = sealObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10794), System.Reflection.BindingFlags.InvokeMethod, null, sealObject, null).ToString();
                        if (errorCode != StringTable.StringTable.GetString2(69826))
                        {
                            return ""; //失败，返回空;
                        }
                        else
                        {
                            return result;
                        }
                    }
                    else
                    {
                        return ""; //失败，返回空;
                    }
                }
                catch (Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2276480) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2275576) + ex.StackTrace);
                    return ""; //失败，返回空;
                }
            }
            else
            {
                try
                {
                    ShowLog(StringTable.StringTable.GetString2(2276514));

                    if (InitializeDevice())
                    {
                        // Same encrypt call as the file branch, but without first handing a
                        // certificate text to the component.
                        result = sealObject.GetType().InvokeMember(StringTable.StringTable.GetString2(309042), System.Reflection.BindingFlags.InvokeMethod, null, sealObject, new object[] { "", plain }).ToString();
                        errorCode = sealObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10794), System.Reflection.BindingFlags.InvokeMethod, null, sealObject, null).ToString();
                        if (errorCode != StringTable.StringTable.GetString2(69826))
                        {
                            return ""; //失败，返回空;
                        }
                        else
                        {
                            return result;
                        }
                    }
                    else
                    {
                        return ""; //失败，返回空;
                    }
                }
                catch (Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2276546) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2275576) + ex.StackTrace);
                    return ""; //失败，返回空;
                }
            }
        }

        /// <summary>
        /// Runs the pre-selection call with argument 1, then a selection with the same usage
        /// selector that RegisterCertificateAlt uses, checking the error string after each and
        /// returning false on the first mismatch. Unlike the Register methods, it leaves certUsage
        /// unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool InitializeDevice()
        {
            sealObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10944), System.Reflection.BindingFlags.InvokeMethod, null, sealObject, new object[] { 1 });
            errorCode = sealObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10794), System.Reflection.BindingFlags.InvokeMethod, null, sealObject, null).ToString();
            if (errorCode != StringTable.StringTable.GetString2(69826))
            {
                return false;
            }
            sealObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10926), System.Reflection.BindingFlags.InvokeMethod, null, sealObject, new object[] { StringTable.StringTable.GetString2(308618), "", "", "", StringTable.StringTable.GetString2(2275636), "" });
            errorCode = sealObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10794), System.Reflection.BindingFlags.InvokeMethod, null, sealObject, null).ToString();
            if (errorCode != StringTable.StringTable.GetString2(69826))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Decrypts encSessionKey: after making sure a PIN is cached, it closes and reloads the
        /// library on sealObject, verifies the PIN, makes a setting call with a table value,
        /// submits the encrypted key, and returns the result of a final read call. The reload
        /// happens whatever libraryLoaded says, and that flag stays as it was. A failed PIN check
        /// clears userPin so the next call asks again, while any other failed step returns "" and
        /// keeps the PIN.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string encSessionKey)
        {
            try
            {
                if (EnsureUserKey())
                {
                    sealObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1715202), System.Reflection.BindingFlags.InvokeMethod, null, sealObject, null);
                    sealObject.GetType().InvokeMember(StringTable.StringTable.GetString2(353972), System.Reflection.BindingFlags.InvokeMethod, null, sealObject, new object[] { libraryPath });
                    errorCode = sealObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10794), System.Reflection.BindingFlags.InvokeMethod, null, sealObject, null).ToString();
                    if (errorCode != StringTable.StringTable.GetString2(69826))
                    {
                        return ""; //失败，返回空;
                    }
                    sealObject.GetType().InvokeMember(StringTable.StringTable.GetString2(354562), System.Reflection.BindingFlags.InvokeMethod, null, sealObject, new object[] { userPin });
                    errorCode = sealObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10794), System.Reflection.BindingFlags.InvokeMethod, null, sealObject, null).ToString();
                    if (errorCode != StringTable.StringTable.GetString2(69826))
                    {
                        userPin = "";
                        return ""; //失败，返回空;
                    }
                    // The result of this setting call is not checked; only the error query after
                    // the next call is.
                    sealObject.GetType().InvokeMember(StringTable.StringTable.GetString2(2276580), System.Reflection.BindingFlags.InvokeMethod, null, sealObject, new object[] { StringTable.StringTable.GetString2(11324) });
                    sealObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10426), System.Reflection.BindingFlags.InvokeMethod, null, sealObject, new object[] { encSessionKey });
                    errorCode = sealObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10794), System.Reflection.BindingFlags.InvokeMethod, null, sealObject, null).ToString();
                    if (errorCode != StringTable.StringTable.GetString2(69826))
                    {
                        return ""; //失败，返回空;
                    }
                    // Read without an error check; whatever the component returns is converted
                    // with ToString.
                    return sealObject.GetType().InvokeMember(StringTable.StringTable.GetString2(309168), System.Reflection.BindingFlags.InvokeMethod, null, sealObject, null).ToString();
                }
                else
                {
                    return ""; //失败，返回空;
                }
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2276606) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2275576) + ex.StackTrace);
                return ""; //失败，返回空;
            }
        }

        /// <summary>
        /// Builds a fixed block of client-side lines from table strings, one AppendLine each in
        /// this order. Nothing here depends on instance state, and each call returns a new builder.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(StringTable.StringTable.GetString2(2869766));
            sb.AppendLine(StringTable.StringTable.GetString2(2870308));
            sb.AppendLine(StringTable.StringTable.GetString2(2871084));
            sb.AppendLine(StringTable.StringTable.GetString2(2871804));
            sb.AppendLine(StringTable.StringTable.GetString2(2872964));
            sb.AppendLine(StringTable.StringTable.GetString2(2873386));
            sb.AppendLine(StringTable.StringTable.GetString2(2281206));
            sb.AppendLine(StringTable.StringTable.GetString2(2281498));
            sb.AppendLine(StringTable.StringTable.GetString2(2281906));
            sb.AppendLine(StringTable.StringTable.GetString2(2282198));
            sb.AppendLine(StringTable.StringTable.GetString2(2873806));
            sb.AppendLine(StringTable.StringTable.GetString2(2282478));
            sb.AppendLine(StringTable.StringTable.GetString2(2874262));
            sb.AppendLine(StringTable.StringTable.GetString2(2283210));
            sb.AppendLine(StringTable.StringTable.GetString2(2874844));
            sb.AppendLine(StringTable.StringTable.GetString2(2875656));
            sb.AppendLine(StringTable.StringTable.GetString2(2876176));
            sb.AppendLine(StringTable.StringTable.GetString2(2876856));
            sb.AppendLine(StringTable.StringTable.GetString2(2286778));
            sb.AppendLine(StringTable.StringTable.GetString2(2877824));
            sb.AppendLine(StringTable.StringTable.GetString2(2878494));

            return sb;
        }

        /// <summary>
        /// Two fixed table lines, returned in a new builder on each call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(StringTable.StringTable.GetString2(2291354));
            sb.AppendLine(StringTable.StringTable.GetString2(332520));

            return sb;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Fixed table string, independent of the loaded certificate.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }

        /// <summary>
        /// Builds each of eight lines from a table prefix, the application's virtual path plus a
        /// table segment, and a table suffix. HttpContext.Current is read without a null check, so
        /// outside an ASP.NET request this throws NullReferenceException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            string strPath = System.Web.HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(188912);
            sb.AppendLine(StringTable.StringTable.GetString2(188918) + strPath + StringTable.StringTable.GetString2(2879160));
            sb.AppendLine(StringTable.StringTable.GetString2(188918) + strPath + StringTable.StringTable.GetString2(2879238));
            sb.AppendLine(StringTable.StringTable.GetString2(188918) + strPath + StringTable.StringTable.GetString2(2879300));
            sb.AppendLine(StringTable.StringTable.GetString2(188918) + strPath + StringTable.StringTable.GetString2(2879362));
            sb.AppendLine(StringTable.StringTable.GetString2(188918) + strPath + StringTable.StringTable.GetString2(2879436));
            sb.AppendLine(StringTable.StringTable.GetString2(188918) + strPath + StringTable.StringTable.GetString2(2879494));
            sb.AppendLine(StringTable.StringTable.GetString2(188918) + strPath + StringTable.StringTable.GetString2(2879560));
            sb.AppendLine(StringTable.StringTable.GetString2(188918) + strPath + StringTable.StringTable.GetString2(2879618));
            return sb;
        }

        /// <summary>
        /// Uses a fresh COM instance rather than sealObject, so it works without CAInit. It loads
        /// the library, parses the listing call's result as a JSON array, and reads one property
        /// from the first element before closing the instance. An empty array, a missing property
        /// or a component error throws; the exception is logged and rethrown, so LoadDeviceKey and
        /// its callers see it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            try
            {
                Object p = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(353840))));
                p.GetType().InvokeMember(StringTable.StringTable.GetString2(353972), System.Reflection.BindingFlags.InvokeMethod, null, p, new object[] { libraryPath });

                JArray jsonArray = JArray.Parse(p.GetType().InvokeMember(StringTable.StringTable.GetString2(2204320), System.Reflection.BindingFlags.InvokeMethod, null, p, null).ToString());
                string strSN = JObject.Parse(jsonArray[0].ToString())[StringTable.StringTable.GetString2(81956)].ToString();

                p.GetType().InvokeMember(StringTable.StringTable.GetString2(1715202), System.Reflection.BindingFlags.InvokeMethod, null, p, null);
                return strSN;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2030892) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2030932) + ex.StackTrace);
                throw ex;
            }
        }

        /// <summary>
        /// Checks the given PIN on a fresh COM instance and returns 1 for a match; an empty PIN, a
        /// failed library load or a mismatch returns 0. Any exception shows a message box, is
        /// logged and returns 2. The parameter shadows the userPin field, so the cached PIN is
        /// neither read nor changed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string userPin)
        {
            try
            {
                // Checked before any COM work, so a null or empty PIN returns 0 without creating
                // the component.
                if (string.IsNullOrEmpty(userPin))
                {
                    return 0; //失败
                }
                Object p = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(353840))));

                // Close is called on the new instance before the library is loaded, the same
                // close-then-load order GetDecryptSK uses on sealObject.
                p.GetType().InvokeMember(StringTable.StringTable.GetString2(1715202), System.Reflection.BindingFlags.InvokeMethod, null, p, null);

                p.GetType().InvokeMember(StringTable.StringTable.GetString2(353972), System.Reflection.BindingFlags.InvokeMethod, null, p, new object[] { libraryPath });
                if (p.GetType().InvokeMember(StringTable.StringTable.GetString2(10794), System.Reflection.BindingFlags.InvokeMethod, null, p, null).ToString() != StringTable.StringTable.GetString2(69826))//检查函数返回值	
                {
                    return 0; //失败
                }

                p.GetType().InvokeMember(StringTable.StringTable.GetString2(10944), System.Reflection.BindingFlags.InvokeMethod, null, p, new object[] { 1 });
                // A different PIN method from the one SignData and GetDecryptSK call; its return
                // value is compared directly with the success string.
                Object p2 = p.GetType().InvokeMember(StringTable.StringTable.GetString2(2879692), System.Reflection.BindingFlags.InvokeMethod, null, p, new object[] { userPin });
                if (p2.ToString().Equals(StringTable.StringTable.GetString2(69826)))
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2291882) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2275576) + ex.StackTrace);
                return 2;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Each call builds a new dictionary with three fixed table pairs, so a caller may modify
        /// it without affecting later calls.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override System.Collections.Generic.Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>
            {
                { StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920)},
                { StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(2292048)},
                { StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(2294116)}
            };
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// Reads the value named SN under RegistryKeyPath in HKEY_CURRENT_USER and decrypts it with
        /// Decrypt3DES, using a key derived from SN itself. A missing value gives "", and any
        /// exception, including one from a null SN or a failed decrypt, also yields "".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string DecryptRegistryValue(string SN)
        {
            try
            {
                //从注册表中读取
                string msg = ReadRegistryValue(Registry.CurrentUser, RegistryKeyPath, SN);
                if (msg != "")
                {
                    // The key is SN padded with '0' to at least eight characters and then cut to
                    // eight: "12345" becomes "12345000" and "ABCDEFGHIJ" becomes "ABCDEFGH".
                    return ComFunction.Decrypt3DES(msg, SN.PadRight(8, '0').Substring(0, 8));
                }
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Opens the subkey with write access and returns the named value as a string. A missing
        /// subkey leaves "", and a missing value makes GetValue return null, so ToString throws and
        /// the empty catch leaves "". Exceptions from OpenSubKey itself, such as denied write
        /// access, occur outside the try and reach the caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string ReadRegistryValue(RegistryKey root, string Path, string key)
        {
            string registryValue = "";
            RegistryKey rk = root.OpenSubKey(Path, true);
            if (rk != null)
            {
                try
                {
                    registryValue = rk.GetValue(key).ToString();
                }
                catch (Exception)
                {

                }
            }

            return registryValue;
        }

        /// <summary>
        /// When a file named by a table string exists in the startup directory, the PIN is looked
        /// up in the registry under the device number from GetDeviceNum. If that gives "" or the
        /// file is absent, a modal PinDialog asks for it. The result, whatever the dialog returns,
        /// is cached in userPin and returned. A GetDeviceNum failure propagates instead of falling
        /// back to the dialog.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string LoadDeviceKey()
        {
            string strPassword = "";
            if (System.IO.File.Exists(System.Windows.Forms.Application.StartupPath + StringTable.StringTable.GetString2(210056)))
            {
                strPassword = DecryptRegistryValue(GetDeviceNum());
            }
            if (strPassword == "")
            {
                PinDialogs.PinDialog frm = new PinDialogs.PinDialog();
                frm.ShowDialog();
                strPassword = frm.GetPin();
            }

            userPin = strPassword;
            return userPin;
        }
    }
}
