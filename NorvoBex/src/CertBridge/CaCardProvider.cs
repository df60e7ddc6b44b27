/*
 * Wraps a late-bound COM certificate component so that the NorvoBex.CommonCA overrides can sign,
 * verify, encrypt and decrypt through it. CAInit or CheckUserPin creates the factory object.
 * OpenCertObject and OpenCryptoObject then run up to three property configurations on that factory
 * to get a signing certificate object and an encryption certificate object. Most other methods
 * cache these objects in instance fields and reopen them when they are missing. SignData and
 * GetDecryptSK share static state across instances: a cached PIN, cached serial numbers used to
 * notice a different certificate, and status flags. Verification runs either on the signing
 * certificate object or through an HTTP POST to a URL taken from application settings, and every
 * member name used on the component is looked up in ResourceStrings.StringTable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Configuration;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Web;
using System.Security.Cryptography.X509Certificates;
using System.Reflection;
using System.Windows.Forms;
using System.Net;
using System.Diagnostics;
using System.Runtime.InteropServices;
using CertSelectionForm = PinDialogs.PinDialog;
namespace CertBridge
{
    /// <summary>
    /// Every override reaches the component by name through Type.InvokeMember, so a wrong member
    /// name shows up only at run time as an exception. Most methods catch that exception, log it
    /// and turn it into an empty string or a status code.
    /// </summary>
    class CaCardProvider : NorvoBex.CommonCA
    { //自定义证书组件
        /// <summary>
        /// Three vendor names, read from the string table once in the constructor; GetProgID hands
        /// out this same array.
        /// </summary>
        private string[] progIds;
        /// <summary>
        /// Late-bound component created from the CLSID in the string table by CAInit and
        /// CheckUserPin, and for a while by GetDeviceNum. The Open methods and GetEncryptSK call
        /// members on it without a null check, so it must exist before they run; CAClose sets it
        /// back to null.
        /// </summary>
        private object cryptoFactory;
        /// <summary>
        /// Certificate object fetched with index 0 after a successful signing search. It stays null
        /// until OpenCertObject succeeds, and CAClose and a failed signature in SignData reset it
        /// to null, which makes the next caller search again.
        /// </summary>
        private object signCert;
        /// <summary>
        /// Encryption counterpart of signCert, filled by OpenCryptoObject and by the retry path in
        /// GetDecryptSK, and cleared by CAClose and by an empty decryption result.
        /// </summary>
        private object encryptCert;
        /// <summary>
        /// Static, so every instance shares one PIN and it outlives CAClose. When it is empty or
        /// null, SignData and GetDecryptSK show the PIN dialog. It is cleared when the certificate
        /// serial changes or an operation fails, and CheckUserPin stores the PIN it tests here.
        /// </summary>
        public static string UserPin;
        /// <summary>
        /// Serial of the signing certificate last used by SignData. Null means no serial has been
        /// recorded yet; a different serial on a later call clears UserPin so the PIN is asked for
        /// again.
        /// </summary>
        public static string CachedCertSerial;
        /// <summary>
        /// Same role as CachedCertSerial, but for the encryption certificate in GetDecryptSK.
        /// </summary>
        public static string CachedEncryptSerial;
        /// <summary>
        /// This class only ever sets it to false, after a signature fails.
        /// </summary>
        public static bool SignReady;
        /// <summary>
        /// This class only ever sets it to false, when an exception is thrown during decryption in
        /// GetDecryptSK.
        /// </summary>
        public static bool DecryptReady;
        /// <summary>
        /// SignData or GetDecryptSK sets it to true when the certificate's two media properties
        /// match table values. Nothing in this class sets it back to false, so it stays true for
        /// the rest of the process.
        /// </summary>
        public static bool IsTrialCert;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CaCardProvider()
        {
            // Only the vendor names are prepared here; the component itself is not created until
            // CAInit runs.
            progIds = new string[] { ResourceStrings.StringTable.GetString(278854), ResourceStrings.StringTable.GetString(53744), ResourceStrings.StringTable.GetString(278930) };
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Constant returned as this provider's type code; nothing in this class reads it.
            return 158;
        }


        /// <summary>
        /// 获取证书软件厂商信息
        /// 用于显示在签名客户端证书厂商列表中
        /// </summary>
        /// <returns>厂商名称数组</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetProgID()//获得厂商名称
        {
            // Returns the array built in the constructor, not a copy.
            return progIds;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAInit(int d)
        {
            // Resolves the CLSID held in the string table to a COM type and creates an instance of
            // it. Returns 1 on success. If the type cannot be resolved or created, the error is
            // logged and 0 is returned.
            try
            {
                Type type = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.GetString(262874)));
                this.cryptoFactory = Activator.CreateInstance(type);
                return 1;
            }
            catch (Exception e)
            {
                // The log text is two table prefixes plus the exception message and stack trace;
                // the other catch blocks repeat the same pattern.
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringTable.GetString(262950) + e.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(262982) + e.StackTrace);
                return 0;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Drops only the three instance references. The static PIN, cached serials and flags
            // are kept, so a later session on a new instance reuses them.
            this.cryptoFactory = null;
            this.encryptCert = null;
            this.signCert = null;
        }


        //证书客户端的授权检测方法
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string CheckKey()
        {
            // Returns null on every call, whatever the client state.
            return null;
        }

        /// <summary>
        /// 创建CryptoService组件，获取加密证书
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void OpenCryptoObject()
        {
            //UKEY信息
            cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263010), BindingFlags.SetProperty, null, cryptoFactory, new object[] { 1 });
            // The setter just above and these two prepare the first of up to three searches: first
            // property 1, second property 16, third property table string 263094. The second
            // property is 16 in every search here and 32 in OpenCertObject, and that value is what
            // separates the encryption search from the signing one.
            cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263044), BindingFlags.SetProperty, null, cryptoFactory, new object[] { 16 });
            cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263070), BindingFlags.SetProperty, null, cryptoFactory, new object[] { ResourceStrings.StringTable.GetString(263094) });
            //Execute
            cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263104), BindingFlags.InvokeMethod, null, cryptoFactory, null);
            // Reads the status after the execute call. Convert.ToInt32 turns a null property value
            // into 0, so a missing status counts as nothing found and falls through to the next
            // search.
            var errorCode = Convert.ToInt32(cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263116), BindingFlags.GetProperty, null, cryptoFactory, new object[] { }));
            // Status 1 means the certificate at index 0 is taken and searching stops.
            if (errorCode == 1)
            {
                this.encryptCert = this.cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263128), BindingFlags.InvokeMethod, null, cryptoFactory, new object[] { 0 });
                return;
            }
            else if (errorCode > 1)
            {
                // A status above 1 shows the table message and returns without touching
                // encryptCert, so the field keeps whatever it held before, possibly null.
                ShowLog(ResourceStrings.StringTable.GetString(263142));
                return;
            }

            // Second search: the first and second values stay the same as in the first search, but
            // the third property switches to table string 263166.
            cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263010), BindingFlags.SetProperty, null, cryptoFactory, new object[] { 1 });
            cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263044), BindingFlags.SetProperty, null, cryptoFactory, new object[] { 16 });
            cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263070), BindingFlags.SetProperty, null, cryptoFactory, new object[] { ResourceStrings.StringTable.GetString(263166) });
            //Execute
            cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263104), BindingFlags.InvokeMethod, null, cryptoFactory, null);
            errorCode = Convert.ToInt32(cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263116), BindingFlags.GetProperty, null, cryptoFactory, new object[] { }));
            if (errorCode == 1)
            {
                this.encryptCert = this.cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263128), BindingFlags.InvokeMethod, null, cryptoFactory, new object[] { 0 });
                return;
            }
            else if (errorCode > 1)
            {
                ShowLog(ResourceStrings.StringTable.GetString(263142));
                return;
            }

            // Third search: the first property changes to 2 and the third stays at table string
            // 263166. If all three searches give 0 or below, control reaches the message and the
            // null assignment at the end.
            cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263010), BindingFlags.SetProperty, null, cryptoFactory, new object[] { 2 });
            cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263044), BindingFlags.SetProperty, null, cryptoFactory, new object[] { 16 });
            cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263070), BindingFlags.SetProperty, null, cryptoFactory, new object[] { ResourceStrings.StringTable.GetString(263166) });
            //Execute
            cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263104), BindingFlags.InvokeMethod, null, cryptoFactory, null);
            errorCode = Convert.ToInt32(cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263116), BindingFlags.GetProperty, null, cryptoFactory, new object[] { }));
            if (errorCode == 1)
            {
                this.encryptCert = this.cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263128), BindingFlags.InvokeMethod, null, cryptoFactory, new object[] { 0 });
                return;
            }
            else if (errorCode > 1)
            {
                ShowLog(ResourceStrings.StringTable.GetString(263142));
                return;
            }

            // None of the three searches returned 1 or above. A caller that then uses encryptCert
            // gets a NullReferenceException from GetType, and that caller's own catch block logs
            // it.
            ShowLog(ResourceStrings.StringTable.GetString(263176));
            this.encryptCert = null;
        }


        /// <summary>
        /// 创建CryptoService组件，获取签名证书
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void OpenCertObject()
        {
            // Same three-step search as OpenCryptoObject, but the second property is 32 instead of
            // 16 and the result goes into signCert. Status handling matches: 1 fetches index 0 and
            // returns, above 1 shows a message and returns, and anything else moves on to the next
            // search.
            cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263010), BindingFlags.SetProperty, null, cryptoFactory, new object[] { 1 });
            cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263044), BindingFlags.SetProperty, null, cryptoFactory, new object[] { 32 });
            cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263070), BindingFlags.SetProperty, null, cryptoFactory, new object[] { ResourceStrings.StringTable.GetString(263094) });
            cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263104), BindingFlags.InvokeMethod, null, cryptoFactory, null);//执行
            // A null status converts to 0 here and the code goes on to the second search.
            var errorCode = Convert.ToInt32(cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263116), BindingFlags.GetProperty, null, cryptoFactory, new object[] { }));
            if (errorCode == 1)
            {
                this.signCert = this.cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263128), BindingFlags.InvokeMethod, null, cryptoFactory, new object[] { 0 });
                return;
            }
            else if (errorCode > 1)
            {
                ShowLog(ResourceStrings.StringTable.GetString(263142));
                return;
            }

            cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263010), BindingFlags.SetProperty, null, cryptoFactory, new object[] { 1 });
            cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263044), BindingFlags.SetProperty, null, cryptoFactory, new object[] { 32 });
            cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263070), BindingFlags.SetProperty, null, cryptoFactory, new object[] { ResourceStrings.StringTable.GetString(263166) });
            //Execute
            cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263104), BindingFlags.InvokeMethod, null, cryptoFactory, null);

            errorCode = Convert.ToInt32(cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263116), BindingFlags.GetProperty, null, cryptoFactory, new object[] { }));
            if (errorCode == 1)
            {
                this.signCert = this.cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263128), BindingFlags.InvokeMethod, null, cryptoFactory, new object[] { 0 });
                return;
            }
            else if (errorCode > 1)
            {
                ShowLog(ResourceStrings.StringTable.GetString(263142));
                return;
            }

            // Last signing search, with the first property switched to 2.
            cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263010), BindingFlags.SetProperty, null, cryptoFactory, new object[] { 2 });
            cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263044), BindingFlags.SetProperty, null, cryptoFactory, new object[] { 32 });
            cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263070), BindingFlags.SetProperty, null, cryptoFactory, new object[] { ResourceStrings.StringTable.GetString(263166) });
            //Execute
            cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263104), BindingFlags.InvokeMethod, null, cryptoFactory, null);

            errorCode = Convert.ToInt32(cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263116), BindingFlags.GetProperty, null, cryptoFactory, new object[] { }));
            if (errorCode == 1)
            {
                this.signCert = this.cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263128), BindingFlags.InvokeMethod, null, cryptoFactory, new object[] { 0 });
                return;
            }
            else if (errorCode > 1)
            {
                ShowLog(ResourceStrings.StringTable.GetString(263142));
                return;
            }

            // Reached only when every search gave 0 or below; signCert is cleared so the next
            // caller tries again.
            ShowLog(ResourceStrings.StringTable.GetString(263176));
            this.signCert = null;
        }



        //证书初始化操作方法(此方法只用于CAS的信任列表，工行CA等非CAS模式请返回成功)
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CertInit(int type, string Password, string PassSign)
        {
            try
            {
                // Opens only the objects not already cached. The Open methods report a missing
                // certificate with ShowLog rather than an exception, so this returns 1 even when
                // no certificate was found. It returns 0 only after an exception, such as a null
                // cryptoFactory when CAInit has not run.
                if (this.signCert == null)
                {
                    this.OpenCertObject();
                }
                if (this.encryptCert == null)
                {
                    this.OpenCryptoObject();
                }
                return 1;
            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringTable.GetString(262950) + e.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(262982) + e.StackTrace);
                return 0;

            }
        }
        /// <summary>
        /// 获取当前证书的序列号=签名证书的SN
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // Opens the signing certificate if needed, then reads its serial property, table
                // string 178. When no certificate can be opened, the null dereference is caught
                // and an empty string is returned.
                if (this.signCert == null)
                {
                    this.OpenCertObject();
                }
                return this.signCert.GetType().InvokeMember(ResourceStrings.StringTable.GetString(178), BindingFlags.GetProperty, null, this.signCert, null).ToString();
            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringTable.GetString(262950) + e.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(262982) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取当前证书的签发者
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                if (this.signCert == null)
                {
                    this.OpenCertObject();
                }

                // DN string of the signing certificate, read from the same property that GetCertDN
                // returns.
                String DN = this.signCert.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263206), BindingFlags.GetProperty, null, this.signCert, null).ToString();
                // Takes the first comma-separated component and the value after its first '='. For
                // a DN that begins "CN=x,O=y", "x" is compared with the table string. A first
                // component without '=' makes index 1 go out of range, and the catch turns that
                // into an empty result.
                if (DN.Split(',')[0].Split('=')[1] == ResourceStrings.StringTable.GetString(263222))
                {
                    var ST = this.signCert.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263262), BindingFlags.GetProperty, null, this.signCert, null);
                    // Returns the second '@'-separated segment of the other property: for a value
                    // "a@b@c" this is "b".
                    return ST.ToString().Split('@')[1];
                }
                else if (DN.Split(',')[0] == ResourceStrings.StringTable.GetString(263290))
                {
                    // This branch compares the whole first component, '=' included, with a table
                    // string, and for "a@b@c" it returns "c". A value with fewer than three
                    // segments throws, which yields an empty string.
                    var issuerOrg = this.signCert.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263262), BindingFlags.GetProperty, null, this.signCert, null);
                    return issuerOrg.ToString().Split('@')[2];
                }
                else
                {
                    // When neither case matches, the property is returned whole.
                    var ST = this.signCert.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263262), BindingFlags.GetProperty, null, this.signCert, null);
                    return ST.ToString();
                }
            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringTable.GetString(262950) + e.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(262982) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取当前证书的有效截至日期
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                if (this.signCert == null)
                {
                    this.OpenCertObject();
                }
                // Validity property of the signing certificate, returned in the component's string
                // form without any parsing.
                return this.signCert.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263316), BindingFlags.GetProperty, null, this.signCert, null).ToString();
            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringTable.GetString(262950) + e.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(262982) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取签名证书的DN项
        /// </summary>
        /// <param name="n"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertDN(string n)
        {
            try
            {
                if (this.signCert == null)
                {
                    this.OpenCertObject();
                }
                // Returns the whole DN property string of the signing certificate.
                return this.signCert.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263206), BindingFlags.GetProperty, null, this.signCert, null).ToString();
            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringTable.GetString(262950) + e.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(262982) + e.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 获得当前签名证书的全部内容
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                if (this.signCert == null)
                {
                    this.OpenCertObject();
                }
                // Content property, table string 133568, of the signing certificate;
                // GetCertEncrypt reads the same property from the encryption certificate.
                return this.signCert.GetType().InvokeMember(ResourceStrings.StringTable.GetString(133568), BindingFlags.GetProperty, null, this.signCert, null).ToString();
            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringTable.GetString(262950) + e.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(262982) + e.StackTrace);
                return "";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SignData(string dataHash, short type)
        {
            try
            {
                if (this.signCert == null)
                {
                    this.OpenCertObject();
                }
                #region
                // On the first signature in the process, the serial is recorded and the
                // certificate reopened, so the check below compares the freshly opened object with
                // the recorded serial.
                if (CachedCertSerial == null)
                {
                    CachedCertSerial = signCert.GetType().InvokeMember(ResourceStrings.StringTable.GetString(178), BindingFlags.GetProperty, null, signCert, null).ToString();
                    this.OpenCertObject();
                }
                #endregion
                #region
                // A serial that differs from the recorded one means another certificate is now
                // found. The PIN is cleared so the dialog asks again, the object is reopened and
                // the new serial is recorded. Example: recorded A and current B lead to UserPin ""
                // and CachedCertSerial B.
                if (!string.Equals(CachedCertSerial, signCert.GetType().InvokeMember(ResourceStrings.StringTable.GetString(178), BindingFlags.GetProperty, null, signCert, null).ToString()))
                {
                    UserPin = "";
                    this.OpenCertObject();
                    CachedCertSerial = signCert.GetType().InvokeMember(ResourceStrings.StringTable.GetString(178), BindingFlags.GetProperty, null, signCert, null).ToString();
                }
                #endregion
                #region
                // Two certificate properties decide the trial flag: the media value, lowercased,
                // must equal table string 263166, and the flag value must equal table string
                // 263384 with case taken into account.
                string mediaType = signCert.GetType().InvokeMember(ResourceStrings.StringTable.GetString(133362), BindingFlags.GetProperty, null, signCert, null).ToString();
                string mediaFlag = signCert.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263356), BindingFlags.GetProperty, null, signCert, null).ToString();
                if (mediaType.ToLower().Equals(ResourceStrings.StringTable.GetString(263166)) && mediaFlag.Equals(ResourceStrings.StringTable.GetString(263384)))
                {
                    IsTrialCert = true;
                }
                // The modal PIN dialog appears only when no PIN is cached. Whatever GetPassword
                // returns is stored, even an empty string, and an empty string makes the dialog
                // appear again on the next call.
                if (UserPin == "" || UserPin == null)
                {

                    CertSelectionForm passwordForm = new CertSelectionForm();
                    passwordForm.ShowDialog();
                    UserPin = passwordForm.GetPassword();
                }
                if (signCert != null)
                {
                    // The cached PIN is set on the certificate object before every signature here,
                    // including after a reopen.
                    this.signCert.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263424), BindingFlags.SetProperty, null, this.signCert, new object[] { UserPin }); //设置用户口令
                }
                #endregion 
                #region
                try
                {
                    // Signs the caller's dataHash exactly as given, with no hashing here. Any
                    // non-empty string from the component counts as success.
                    object signInfo = this.signCert.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263442), BindingFlags.InvokeMethod, null, this.signCert, new object[] { dataHash });
                    if (signInfo != null && signInfo.ToString() != "")
                    {//签名通过
                        return signInfo.ToString();
                    }
                    else
                    { //签名失败
                        // On an empty result the certificate object and the PIN are discarded, so
                        // the next call reopens the certificate and asks for the PIN again.
                        this.signCert = null;//清空签名证书的对象证书
                        UserPin = "";
                        SignReady = false;
                        return "";
                    }
                }
                catch (Exception)
                { //签名失败
                    // An exception from the signing call is handled the same way as an empty
                    // result.
                    this.signCert = null;//清空签名证书的对象证书
                    UserPin = "";
                    SignReady = false;
                    return "";
                }
                #endregion
            }
            catch (Exception e)
            {
                // Reached for failures before signing, such as a missing factory or certificate.
                // Unlike the inner handler, this one does not reset the cached PIN or certificate.
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringTable.GetString(262950) + e.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(262982) + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 验证签名结果是否正确 此方法不可访问数据库
        /// </summary>
        /// <param name="data">原始明文数据的摘要</param>
        /// <param name="signData">签名结果数据</param>
        /// <param name="serial">签名证书的序列号</param>
        /// <param name="type">预留参数</param>
        /// <param name="CertSignData"></param>
        /// <param name="CertSignDataType"></param>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerify(string data, string signData, string serial, short type, string CertSignData, short CertSignDataType, short errorCode)
        {
            try
            {
                // Calls a verification member on the cached signing certificate with serial and
                // data. The certificate is not opened here, so when signCert is not cached the
                // call throws and the catch returns table string 4504.
                string xmlStr = signCert.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263468), BindingFlags.InvokeMethod, null, signCert, new object[] { serial, data }).ToString();
                // The result is mapped: when it equals table string 4504 the method returns table
                // string 4400, and any other result returns 4504.
                if (xmlStr == ResourceStrings.StringTable.GetString(4504))
                { return ResourceStrings.StringTable.GetString(4400); }
                return ResourceStrings.StringTable.GetString(4504);
            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringTable.GetString(262950) + e.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(262982) + e.StackTrace);
                return ResourceStrings.StringTable.GetString(4504);
            }
        }

        /// <summary>
        /// 验证签名结果是否正确 此方法可访问服务器与(内部厂商)后台交互签名
        /// </summary>
        /// <param name="data">原始明文数据的摘要</param>
        /// <param name="signData">签名结果数据</param>
        /// <param name="serial">签名证书的序列号</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string data, string signData, string serial)
        {
            try
            {
                string url = "";
                // The service URL is read from application settings by a table key. A missing key
                // gives null, WebRequest.Create then throws, and the catch turns that into table
                // string 4400.
                url = System.Configuration.ConfigurationManager.AppSettings[ResourceStrings.StringTable.GetString(53892)];

                // data, signData and serial each get the same two string replacements before they
                // go into the body. A null argument throws here and ends in the catch.
                data = data.Replace(ResourceStrings.StringTable.GetString(263494), ResourceStrings.StringTable.GetString(263500)).Replace(ResourceStrings.StringTable.GetString(263510), ResourceStrings.StringTable.GetString(263516));
                signData = signData.Replace(ResourceStrings.StringTable.GetString(263494), ResourceStrings.StringTable.GetString(263500)).Replace(ResourceStrings.StringTable.GetString(263510), ResourceStrings.StringTable.GetString(263516));
                serial = serial.Replace(ResourceStrings.StringTable.GetString(263494), ResourceStrings.StringTable.GetString(263500)).Replace(ResourceStrings.StringTable.GetString(263510), ResourceStrings.StringTable.GetString(263516));
                // The request body is four table fragments with data, serial and signData between
                // them, in that order.
                string content = ResourceStrings.StringTable.GetString(263526) + data + ResourceStrings.StringTable.GetString(263586) + serial + ResourceStrings.StringTable.GetString(263608) + signData + ResourceStrings.StringTable.GetString(263624) + "";
                var xmlStr = PostHttpRequest(url, content);

                // A response containing table string 263644 returns table string 4504; any other
                // response, and any exception, returns 4400.
                if (xmlStr.Contains(ResourceStrings.StringTable.GetString(263644)))
                {
                    return ResourceStrings.StringTable.GetString(4504);
                }
                return ResourceStrings.StringTable.GetString(4400);
            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringTable.GetString(262950) + e.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(262982) + e.StackTrace);
                return ResourceStrings.StringTable.GetString(4400);
            }
        }
        /// <summary>
        /// 通过http POST请求的服务器端签名验证接口
        /// [POST请求参数]:{ "data":数据摘要,"signData":签名数据,"serial":签名证书SN }
        /// </summary>
        /// <param name="posturl"></param>
        /// <param name="Parameters"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string PostHttpRequest(string posturl, string Parameters)
        {
            // The catch block rethrows unchanged, so callers such as DataVerifyOnServer decide the
            // result when the request fails.
            string result = "";
            try
            {
                // Builds the request for posturl with a method name and content type from the
                // table. Timeout is 5000 milliseconds, so a server slower than five seconds raises
                // a WebException to the caller.
                WebRequest myRequest = WebRequest.Create(posturl);
                myRequest.Method = ResourceStrings.StringTable.GetString(156126);
                myRequest.Timeout = 5000;
                myRequest.ContentType = ResourceStrings.StringTable.GetString(263704);
                byte[] data = Encoding.UTF8.GetBytes(Parameters);
                Stream newStream = null;
                // The body is written only when Parameters is non-empty. With an empty string, no
                // request stream is opened and the request goes out without a body.
                if (!string.IsNullOrEmpty(Parameters))
                {
                    newStream = myRequest.GetRequestStream();
                    newStream.Write(data, 0, data.Length);
                    newStream.Close();
                }
                // The response is read in full as UTF-8 text and returned without parsing.
                WebResponse myResponse = myRequest.GetResponse();
                Stream resStream = myResponse.GetResponseStream();
                StreamReader lsmyStreamReader = new StreamReader(resStream, Encoding.UTF8);
                result = lsmyStreamReader.ReadToEnd();
                lsmyStreamReader.Close();
                lsmyStreamReader.Dispose();
                //关闭所有连接
                if (newStream != null)
                {
                    newStream.Dispose();
                }
                resStream.Close();
                resStream.Dispose();
            }
            catch (Exception)
            {
                //错误异常，访问指定地址出错
                throw;
            }
            return result;
        }

        /// <summary>
        /// 获取加密证书的内容
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // Opens the encryption certificate on demand and returns its content property, the
                // same property GetCertConext reads for signing.
                if (encryptCert == null)
                {
                    OpenCryptoObject();
                }
                return this.encryptCert.GetType().InvokeMember(ResourceStrings.StringTable.GetString(133568), BindingFlags.GetProperty, null, this.encryptCert, new object[] { }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringTable.GetString(262950) + e.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(262982) + e.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 使用加密证书加密对称密钥
        /// </summary>
        /// <param name="symmetricKey"></param>
        /// <param name="path">对方加密证书所在的文件路径</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string symmetricKey, string path)
        {
            // Two modes. If a file exists at path, the key is encrypted to the certificate stored
            // in that file; otherwise it is encrypted to this client's own encryption certificate.
            // File.Exists is false for a null or empty path, so those take the second mode.
            if (File.Exists(path))
            {
                try
                {
                    //读取对方加密证书
                    if (encryptCert == null)
                    {
                        OpenCryptoObject();
                    }
                    // Four table strings are removed from the file text, and the remaining text is
                    // what the factory receives.
                    string PartnerCert = File.ReadAllText(path).Replace(ResourceStrings.StringTable.GetString(752), "").Replace(ResourceStrings.StringTable.GetString(810), "");
                    PartnerCert = PartnerCert.Replace(ResourceStrings.StringTable.GetString(864), "");
                    PartnerCert = PartnerCert.Replace(ResourceStrings.StringTable.GetString(870), "");
                    // When stripping leaves nothing, the file is read again with only the first
                    // two removals applied. File.ReadAllText does not return null, so only the
                    // empty case can occur.
                    if (PartnerCert == "" || PartnerCert == null)
                    { OpenCryptoObject(); PartnerCert = File.ReadAllText(path).Replace(ResourceStrings.StringTable.GetString(752), "").Replace(ResourceStrings.StringTable.GetString(810), "");}
                    //初始化操作
                    cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263010), BindingFlags.SetProperty, null, cryptoFactory, new object[] { 1 });
                    // The setter just above and these two give the factory the configuration of
                    // OpenCryptoObject's second search (1, 16, table string 263166), but no
                    // execute call follows. Instead the factory builds a certificate object
                    // straight from the partner text, that object encrypts symmetricKey, and the
                    // result is returned in the component's string form.
                    cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263044), BindingFlags.SetProperty, null, cryptoFactory, new object[] { 16 });
                    cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263070), BindingFlags.SetProperty, null, cryptoFactory, new object[] { ResourceStrings.StringTable.GetString(263166) });
                    //初始化
                    object partnerCertObject = this.cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263802), BindingFlags.InvokeMethod, null, this.cryptoFactory, new object[] { PartnerCert });
                    //加密密钥
                    string encryptedKey = partnerCertObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263852), BindingFlags.InvokeMethod, null, partnerCertObject, new object[] { symmetricKey }).ToString();
                    return encryptedKey;
                }
                catch (Exception e)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringTable.GetString(262950) + e.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(262982) + e.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    // Own-certificate mode: encryptCert is opened first if it is not cached.
                    if (encryptCert == null)
                    {
                        OpenCryptoObject();
                    }
                    //证号
                    this.encryptCert.GetType().InvokeMember(ResourceStrings.StringTable.GetString(178), BindingFlags.GetProperty, null, this.encryptCert, new object[] { }).ToString();
                    // Encrypts symmetricKey with this client's own encryption certificate, using
                    // the same member as the partner path.
                    object encryptedKey = this.encryptCert.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263852), BindingFlags.InvokeMethod, null, this.encryptCert, new object[] { symmetricKey });
                    return encryptedKey.ToString();
                }
                catch (Exception e)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringTable.GetString(262950) + e.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(262982) + e.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// 使用加密证书解密密文
        /// </summary>
        /// <param name="cryptoSk"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string cryptoSk)
        {
            try
            {
                if (encryptCert == null)
                {
                    OpenCryptoObject();
                }
                #region
                // Mirrors SignData for the encryption certificate. The first call records the
                // serial and reopens; a later call with a different serial clears the PIN, reopens
                // and records the new serial.
                if (CachedEncryptSerial == null)
                {
                    CachedEncryptSerial = encryptCert.GetType().InvokeMember(ResourceStrings.StringTable.GetString(178), BindingFlags.GetProperty, null, encryptCert, null).ToString();
                    this.OpenCryptoObject();
                }
                #endregion
                #region
                // UserPin is shared with SignData, so a serial change here also makes the next
                // signature ask for the PIN.
                if (!string.Equals(CachedEncryptSerial, encryptCert.GetType().InvokeMember(ResourceStrings.StringTable.GetString(178), BindingFlags.GetProperty, null, encryptCert, null).ToString()))
                {
                    UserPin = "";
                    this.OpenCryptoObject();
                    CachedEncryptSerial = encryptCert.GetType().InvokeMember(ResourceStrings.StringTable.GetString(178), BindingFlags.GetProperty, null, encryptCert, null).ToString();
                }
                #endregion
                #region
                string mediaType = encryptCert.GetType().InvokeMember(ResourceStrings.StringTable.GetString(133362), BindingFlags.GetProperty, null, encryptCert, null).ToString();
                string mediaFlag = encryptCert.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263356), BindingFlags.GetProperty, null, encryptCert, null).ToString();
                // Same trial-certificate test as in SignData, applied to the encryption
                // certificate.
                if (mediaType.ToLower().Equals(ResourceStrings.StringTable.GetString(263166)) && mediaFlag.Equals(ResourceStrings.StringTable.GetString(263384)))
                {
                    IsTrialCert = true;
                }
                // Shows the PIN dialog when no PIN is cached; a PIN entered here is then also used
                // by SignData.
                if (UserPin == "" || UserPin == null)
                {
                    CertSelectionForm passwordForm = new CertSelectionForm();
                    passwordForm.ShowDialog();
                    UserPin = passwordForm.GetPassword();
                }
                #endregion
                if (encryptCert == null)
                {
                    GetCertEncrypt();
                }
                if (encryptCert != null)
                {
                    this.encryptCert.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263424), BindingFlags.SetProperty, null, this.encryptCert, new object[] { UserPin }); //设置用户口令
                }

                #region
                try
                {
                    string serialNumber = encryptCert.GetType().InvokeMember(ResourceStrings.StringTable.GetString(178), BindingFlags.GetProperty, null, encryptCert, new object[] { }).ToString();
                    // Sets a property to 1 before decrypting. CheckUserPin sets the same property
                    // on the signing certificate, and GetDeviceNum sets it on the factory.
                    encryptCert.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263870), BindingFlags.SetProperty, null, encryptCert, new object[] { 1 });
                    // Decrypts the caller's cryptoSk; a non-empty result is returned as it is.
                    object sm4Info = this.encryptCert.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263884), BindingFlags.InvokeMethod, null, encryptCert, new object[] { cryptoSk }); //解密出SM4密钥
                    if (sm4Info != null && sm4Info.ToString() != "")
                    {//解密成功
                        return sm4Info.ToString();
                    }
                    else
                    { //解密失败
                        // On an empty result the method retries once with a newly fetched
                        // certificate. The factory is set up as in OpenCryptoObject's second
                        // search and executed, the status is not read, and index 0 is fetched
                        // directly.
                        encryptCert = null;
                        UserPin = "";
                        cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263010), BindingFlags.SetProperty, null, cryptoFactory, new object[] { 1 });
                        cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263044), BindingFlags.SetProperty, null, cryptoFactory, new object[] { 16 });
                        cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263070), BindingFlags.SetProperty, null, cryptoFactory, new object[] { ResourceStrings.StringTable.GetString(263166) });
                        cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263104), BindingFlags.InvokeMethod, null, cryptoFactory, null);//执行
                        this.encryptCert = this.cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263128), BindingFlags.InvokeMethod, null, cryptoFactory, new object[] { 0 });

                        // The retry runs after UserPin has just been cleared, and its result is
                        // returned whatever it is. A null result throws on ToString and lands in
                        // the catch below, which returns an empty string.
                        object sm4InfoN = this.encryptCert.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263884), BindingFlags.InvokeMethod, null, encryptCert, new object[] { cryptoSk }); //解密出SM4密钥
                        return sm4InfoN.ToString();
                    }
                }
                catch (Exception)
                { //解密失败
                    // For any exception during decryption, UserPin is cleared and DecryptReady is
                    // set to false, so the next call shows the PIN dialog.
                    this.signCert = null;//清空签名证书的对象证书
                    UserPin = "";
                    DecryptReady = false;
                    return "";
                }
                #endregion
            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringTable.GetString(262950) + e.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(262982) + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取客户端交互JS内容
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder sbJS = new StringBuilder();
            // The returned builder holds 19 table strings, each on its own line in this fixed
            // order; EpClientObj does the same with two strings.
            sbJS.AppendLine(ResourceStrings.StringTable.GetString(263902));
            sbJS.AppendLine(ResourceStrings.StringTable.GetString(42150));
            sbJS.AppendLine(ResourceStrings.StringTable.GetString(264020));
            sbJS.AppendLine(ResourceStrings.StringTable.GetString(265694));
            sbJS.AppendLine(ResourceStrings.StringTable.GetString(267360));
            sbJS.AppendLine(ResourceStrings.StringTable.GetString(268546));
            sbJS.AppendLine(ResourceStrings.StringTable.GetString(268960));
            sbJS.AppendLine(ResourceStrings.StringTable.GetString(269834));
            sbJS.AppendLine(ResourceStrings.StringTable.GetString(270234));
            sbJS.AppendLine(ResourceStrings.StringTable.GetString(270632));
            sbJS.AppendLine(ResourceStrings.StringTable.GetString(271062));
            sbJS.AppendLine(ResourceStrings.StringTable.GetString(271502));
            sbJS.AppendLine(ResourceStrings.StringTable.GetString(271922));
            sbJS.AppendLine(ResourceStrings.StringTable.GetString(272266));
            sbJS.AppendLine(ResourceStrings.StringTable.GetString(272974));
            sbJS.AppendLine(ResourceStrings.StringTable.GetString(273302));
            sbJS.AppendLine(ResourceStrings.StringTable.GetString(273634));
            sbJS.AppendLine(ResourceStrings.StringTable.GetString(274742));
            sbJS.AppendLine(ResourceStrings.StringTable.GetString(275512));
            return sbJS;
        }

        /// <summary>
        /// 获取客户端交互插件的object对象 加载签章证书
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder sbObj = new StringBuilder();
            sbObj.AppendLine(ResourceStrings.StringTable.GetString(275814));
            sbObj.AppendLine(ResourceStrings.StringTable.GetString(276036));
            return sbObj;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // No script is produced for this variant, so callers get an empty builder rather than
            // null.
            StringBuilder sbJS = new StringBuilder();
            return sbJS;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string EpClientAxdName() //获取客户端AXD文件的名字
        {
            // Returns an empty string rather than null.
            return "";
        }
        //证书类型
        //用于在签名登录界面显示
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // The display text comes from the string table and does not depend on the inserted
            // certificate.
            return ResourceStrings.StringTable.GetString(20854);
        }




        //验证用户的Pin码是否正确
        //用于在签名登录界面显示
        //返回0验证失败 1验证通过 2出现异常
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string userPin)//通用的用户PIN码检测方法
        {
            // A new factory is created on every call, outside the try block, so a CLSID that
            // cannot be resolved throws to the caller instead of returning 2. The new instance
            // replaces the one CAInit created.
            Type factoryType = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.GetString(262874)));
            cryptoFactory = Activator.CreateInstance(factoryType);
            try
            {
                // The PIN is cached before anyone knows it is right. If it is wrong, this method
                // leaves it in UserPin until a failed SignData or GetDecryptSK clears it.
                UserPin = userPin; //缓存签名口令
                // Both searches run again every time, so the objects come from the new factory
                // even if older ones were cached.
                this.OpenCertObject();
                OpenCryptoObject();

                // The PIN is set on both certificate objects. If the encryption certificate is
                // missing, setting it throws and the method returns 2.
                signCert.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263424), BindingFlags.SetProperty, null, signCert, new object[] { userPin }); //设置用户口令
                signCert.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263870), BindingFlags.SetProperty, null, signCert, new object[] { 1 });
                this.encryptCert.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263424), BindingFlags.SetProperty, null, this.encryptCert, new object[] { userPin }); //设置用户口令

                // Test signature over a fixed table string: a non-empty result returns 1, and an
                // empty or null result returns 0.
                object simpleSign = signCert.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263442), BindingFlags.InvokeMethod, null, signCert, new object[] { ResourceStrings.StringTable.GetString(276254) }); //伪签名
                if (simpleSign == null || simpleSign.ToString() == "")
                {//签名失败
                    return 0;
                }
                else
                {
                    return 1;
                }

            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringTable.GetString(262950) + e.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(262982) + e.StackTrace);
            }
            // Reached only after an exception in the try block, which has already been logged.
            return 2;
        }



        //证书类型 1单证书 2双证书 
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }



        //获得UKEY的序列号
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            // Uses its own new factory for the device query. The finally block then puts back
            // the factory made earlier, so the Open methods can still use it.
            object previous = cryptoFactory;
            Type factoryType = null;
            string deviceNum = null;
            try
            {
                // The new factory is stored in the field, so OpenCertObject below searches with
                // it. The finally block restores previous on every exit, including the early
                // returns.
                factoryType = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.GetString(262874)));
                cryptoFactory = Activator.CreateInstance(factoryType);
                // The factory gets the same property set to 1 that GetDecryptSK and CheckUserPin
                // set on certificate objects.
                cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263870), BindingFlags.SetProperty, null, cryptoFactory, new object[] { 1 });

                // signCert is opened only if it is not cached. An object found here stays in
                // signCert after the old factory is restored.
                if (this.signCert == null)
                {
                    this.OpenCertObject();
                }
                // Device number query on the factory. A null result throws on ToString and is
                // caught, which returns an empty string, so the check below mostly guards against
                // an empty string.
                deviceNum = cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(276264), BindingFlags.InvokeMethod, null, cryptoFactory, null).ToString();
                if (deviceNum == null || deviceNum.ToString() == "")
                {
                    this.OpenCertObject();
                    // Retry after reopening the certificate: the first property is set to 1 and
                    // the query is repeated. A second empty result is logged and returned as an
                    // empty string.
                    cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(263010), BindingFlags.SetProperty, null, cryptoFactory, new object[] { 1 });
                    deviceNum = cryptoFactory.GetType().InvokeMember(ResourceStrings.StringTable.GetString(276264), BindingFlags.InvokeMethod, null, cryptoFactory, null).ToString();
                    if (deviceNum == null || deviceNum.ToString() == "")
                    {
                        WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringTable.GetString(276284));
                        return "";
                    }
                    else
                    {
                        return deviceNum;
                    }

                }
                else
                {
                    return deviceNum;
                }


            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringTable.GetString(276306) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(262982) + ex.StackTrace);
                return "";
            }
            finally
            {
                cryptoFactory = previous;
            }
        }


        //返回检测是否安装证书的一个URL路径
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string CheckCert()
        {
            // Returns the same table string that DataVerify returns for a matching result.
            return ResourceStrings.StringTable.GetString(4400);
        }
        //主要用于电子签章
        //1-验证签章口令是否正确(不验证密钥锁)
        //2-验证签章口令以及密钥锁(签章前验证)
        //3-验证签章口令以及密钥锁(签章的时候填写或者弹窗验证)
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckPinLevel()
        {
            return 1;
        }


        //集合T_SignInfo为必需信息字段 是PDF手写签名的信息集合 字典Dictionary用于记录信息
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary is built on every call, so callers may change it freely. Add throws
            // on a duplicate key, so the three table keys must all differ.
            Dictionary<string, string> myDic = new Dictionary<string, string>();
            myDic.Add(ResourceStrings.StringTable.GetString(21008), ResourceStrings.StringTable.GetString(21020));
            myDic.Add(ResourceStrings.StringTable.GetString(21032), ResourceStrings.StringTable.GetString(276342));
            myDic.Add(ResourceStrings.StringTable.GetString(23024), ResourceStrings.StringTable.GetString(278658));
            return myDic;
        }
    }
}
