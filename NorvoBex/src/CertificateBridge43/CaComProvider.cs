/*
 * Wraps a set of COM objects that are created by class id and driven through late-bound reflection
 * calls, and uses them to serve the NorvoBex.CommonCA operations: choosing a signing certificate,
 * reading its fields, signing, verifying, and encrypting or decrypting keys. CAInit must run first
 * to create FileObj, StoreObj and EnvelopedDataObj. CertInit then calls SelectCert, which lists
 * certificates through FileObj and keeps the chosen one in SignCert, and the certificate getters
 * and SignData depend on it. Before a certificate is chosen, or after CAClose clears the objects,
 * those calls throw inside their try blocks and return an empty string or 0 after logging. PIN
 * checks and device serials use ActiveX controls that are hosted on a new Form for one call and
 * then disposed, and the remaining overrides return fixed values or text built from StringTable
 * entries.
 */
using System;

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Runtime.InteropServices;

using ThoughtWorks.QRCode.Codec;

using System.Windows.Forms;
using System.Diagnostics;
using NorvoBex;
using CaContracts;

namespace CertificateBridge43
{
    /// <summary>
    /// 警无忧
    /// </summary>
    class CaComProvider : NorvoBex.CommonCA
    {
        #region  private parameters

        /// <summary>
        /// Certificate source created in CAInit, or on demand in DataVerifyOnServer. GetCertList
        /// enumerates certificates through it, and the verify and decrypt calls go through it.
        /// </summary>
        private object FileObj;
        /// <summary>
        /// Set only by SelectCert. Every certificate getter, SignData and GetCertEncrypt read it,
        /// so until CertInit succeeds they fall into their catch blocks.
        /// </summary>
        private object SignCert;//选中的证书
        /// <summary>
        /// Created in CAInit, then replaced by a fresh instance each time SelectCert runs.
        /// GetEncryptSK uses it when no P7 file is present.
        /// </summary>
        private object StoreObj;
        /// <summary>
        /// Created in CAInit, then recreated and set back to null by the file branch of
        /// GetEncryptSK.
        /// </summary>
        private object EnvelopedDataObj;
        /// <summary>
        /// Returned as-is by GetProgID, so callers get this same array instance.
        /// </summary>
        private string[] JJSD;
        /// <summary>
        /// Only the first entry is read, by GetCertDN.
        /// </summary>
        private string[] ZS;

        #endregion

        /// <summary>
        /// Fills both string arrays from the string table once per instance. GetProgID and
        /// GetCertDN return these entries without further lookup.
        /// </summary>
        public CaComProvider()
        {
            JJSD = new string[] { StringTable.StringTable.GetString2(113970), StringTable.StringTable.GetString2(543604) };
            ZS = new string[] { StringTable.StringTable.GetString2(820886), StringTable.StringTable.GetString2(821096), StringTable.StringTable.GetString2(821306) };
        }

        /// <summary>
        /// 返回CA类型
        /// </summary>
        /// <returns>
        /// 7，警无忧手持盾CA
        /// </returns>
        public override int CAType()
        {
            // A fixed type code with no dependency on any COM state, so it is valid even before
            // CAInit.
            return 7;
        }
        /// <summary>
        /// 返回控件对象名称
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            return JJSD;
        }

        /// <summary>
        /// 登陆有关树形菜单选择证书
        /// </summary>
        /// <param name="yaoqiu"></param>
        /// <returns></returns>
        private object[] GetCertList(string yaoqiu)
        {
            // Collects the certificates that pass the mode check and returns them as an object
            // array. An empty array means no match.
            ArrayList matches = new ArrayList();
            // Late-bound property read on FileObj. A null FileObj, meaning CAInit was never called
            // or CAClose ran, throws here, and the caller's catch handles it.
            object myCerts = FileObj.GetType().InvokeMember(StringTable.StringTable.GetString2(542302), System.Reflection.BindingFlags.GetProperty, null, FileObj, new object[] { });
            // The collection count is converted to int. The loop below is skipped when it is zero.
            int iCount = Convert.ToInt32(myCerts.GetType().InvokeMember(StringTable.StringTable.GetString2(385736), System.Reflection.BindingFlags.GetProperty, null, myCerts, new object[] { }));
            // Read once, so every certificate in one pass is judged against the same instant.
            DateTime curtime = DateTime.Now;
            if (iCount > 0)
            {
                // The collection is indexed from 1 to iCount inclusive, not from 0.
                for (int i = 1; i <= iCount; i++)
                {

                    object signCertItem = myCerts.GetType().InvokeMember(StringTable.StringTable.GetString2(385824), System.Reflection.BindingFlags.GetProperty, null, myCerts, new object[] { i });
                    // A certificate is considered only when the lowercased text of this property
                    // contains the table string. Certificates that fail this test never reach the
                    // mode checks below.
                    if (signCertItem.GetType().InvokeMember(StringTable.StringTable.GetString2(10094), System.Reflection.BindingFlags.GetProperty, null, signCertItem, null).ToString().ToLower().IndexOf(StringTable.StringTable.GetString2(802628)) > 0)
                    {
                        // Start and end of validity are read and converted to DateTime, and the
                        // mode branches below use them.
                        object datebeg = signCertItem.GetType().InvokeMember(StringTable.StringTable.GetString2(542334), System.Reflection.BindingFlags.GetProperty, null, signCertItem, null);
                        object dateend = signCertItem.GetType().InvokeMember(StringTable.StringTable.GetString2(320352), System.Reflection.BindingFlags.GetProperty, null, signCertItem, null);
                        DateTime begtime = Convert.ToDateTime(datebeg);
                        DateTime endtime = Convert.ToDateTime(dateend);
                        // yaoqiu selects the filter. This first mode and the final else both
                        // accept every certificate.
                        if (yaoqiu == StringTable.StringTable.GetString2(69826))
                        {
                            matches.Add(signCertItem);
                        }
                        else if (yaoqiu == StringTable.StringTable.GetString2(11324))
                        {
                            // Strict comparisons, so a certificate is excluded at the exact
                            // instants its validity starts or ends.
                            if (begtime < curtime && curtime < endtime)
                            {
                                matches.Add(signCertItem);
                            }
                        }
                        else if (yaoqiu == StringTable.StringTable.GetString2(69820))
                        {
                            // Keeps certificates that expire within the next 30 days. Example: a
                            // certificate ending in 10 days has endtime minus 30 about 20 days in
                            // the past, so it is kept. One ending in 45 days has endtime minus 30
                            // about 15 days ahead, so it is dropped. Already expired ones fail
                            // curtime < endtime.
                            if (endtime.AddDays(-30) < curtime && curtime < endtime)
                            {
                                matches.Add(signCertItem);
                            }
                        }
                        else if (yaoqiu == StringTable.StringTable.GetString2(144))
                        {
                            // Keeps certificates that are not yet valid or already expired, which
                            // is the complement of the strict validity check above, apart from the
                            // boundary instants.
                            if (curtime < begtime || endtime < curtime)
                            {
                                matches.Add(signCertItem);
                            }
                        }
                        else
                        {
                            // An unrecognised yaoqiu adds the certificate unconditionally.
                            matches.Add(signCertItem);
                        }
                    }


                }
            }
            // Matches keep the collection's iteration order. SelectCert relies only on the count
            // and the end dates.
            return matches.ToArray();
        }
        /// <summary>
        /// 登陆验证证书
        /// </summary>
        /// <returns>
        /// 1验证成功 0验证失败
        /// </returns>
        private bool SelectCert()
        {
            // StoreObj is rebuilt on every call, so whatever CAInit or an earlier SelectCert put
            // into it is discarded.
            StoreObj = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(802656))));
            // Uses the mode that accepts every certificate passing the property filter, with no
            // date check.
            var objArray = GetCertList(StringTable.StringTable.GetString2(69826));
            // Three or more candidates are treated as ambiguous and rejected, and SignCert keeps
            // its previous value.
            if (objArray.Length > 2)
            {
                return false;
            }
            // With two candidates, the later end date wins. Example: ends of 2 and 5 years from
            // now pick the 5-year one. On equal dates time0 > time1 is false, so objArray[1] is
            // chosen.
            if (objArray.Length == 2)
            {
                DateTime time0 = Convert.ToDateTime(objArray[0].GetType().InvokeMember(StringTable.StringTable.GetString2(320352), System.Reflection.BindingFlags.GetProperty, null, objArray[0], new object[] { }));
                DateTime time1 = Convert.ToDateTime(objArray[1].GetType().InvokeMember(StringTable.StringTable.GetString2(320352), System.Reflection.BindingFlags.GetProperty, null, objArray[1], new object[] { }));
                if (time0 > time1)
                {
                    this.SignCert = objArray[0];
                }
                else
                {
                    this.SignCert = objArray[1];
                }

                // Passes the chosen certificate to the new StoreObj. GetEncryptSK later uses
                // StoreObj in its fallback branch.
                StoreObj.GetType().InvokeMember(StringTable.StringTable.GetString2(802646), System.Reflection.BindingFlags.InvokeMethod, null, StoreObj, new object[] { this.SignCert });
                return true;
            }
            else if (objArray.Length == 1)
            {
                // A single candidate is used whatever its dates are.
                this.SignCert = objArray[0];
                StoreObj.GetType().InvokeMember(StringTable.StringTable.GetString2(802646), System.Reflection.BindingFlags.InvokeMethod, null, StoreObj, new object[] { this.SignCert });
                return true;
            }
            else
            {
                // No candidate leaves SignCert unchanged, so it is still null on a first run.
                return false;
            }
        }
        #region iCanAjaxUCA CAPosManager Support

        /// <summary>
        /// Creates the COM objects by class id. The return is 1 on success and 0 after logging the
        /// error. StoreObj and EnvelopedDataObj come from the same class id. SelectCert later
        /// replaces StoreObj with a new, empty one.
        /// </summary>
        public override int CAInit(int blockHasp)
        {
            // Any CLSID that is unregistered or fails to create lands in the catch, and fields
            // assigned before the failure stay set.
            try
            {
                Type curType1 = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(554420)));
                Type curType2 = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(802656)));
                // FileObj comes from a different class id than the other two objects.
                FileObj = Activator.CreateInstance(curType1);
                StoreObj = Activator.CreateInstance(curType2);
                EnvelopedDataObj = Activator.CreateInstance(curType2);
            }
            catch (System.Exception excep)
            {
                //显示错误信息.
                ShowLog(StringTable.StringTable.GetString2(802732) + excep.Message + Environment.NewLine + StringTable.StringTable.GetString2(802760) + excep.StackTrace);
                // Returns 0 after logging, so callers must check the result before calling
                // CertInit.
                return 0;
            }
            return 1;
        }
        public override void CAClose()
        {
            // Drops the COM references. Methods that need FileObj fail into their catch blocks
            // until CAInit runs again, except DataVerifyOnServer, which recreates FileObj itself.
            FileObj = null;
            StoreObj = null;
            EnvelopedDataObj = null;
        }
        public override int CertInit(int para, string sProvider, string sKeyType)
        {
            try
            {
                // The boolean from SelectCert becomes 1 or 0. Exceptions from the COM calls, such
                // as a null FileObj, are logged and also return 0.
                if (this.SelectCert())
                    return 1;
                else
                    return 0;
            }
            catch (System.Exception excep)
            {
                //显示错误信息.
                ShowLog(StringTable.StringTable.GetString2(802784) + excep.Message + Environment.NewLine + StringTable.StringTable.GetString2(802760) + excep.StackTrace);
                return 0;
            }
        }
        public override string GetCertSN()
        {
            try
            {
                // Late-bound property read on SignCert, with the result returned as its string
                // form. A null SignCert throws here and the caller gets "".
                return this.SignCert.GetType().InvokeMember(StringTable.StringTable.GetString2(81956), System.Reflection.BindingFlags.GetProperty, null, this.SignCert, new object[] { }).ToString();
            }
            catch (System.Exception excep)
            {
                //显示错误信息.
                ShowLog(StringTable.StringTable.GetString2(802812) + excep.Message + Environment.NewLine + StringTable.StringTable.GetString2(802760) + excep.StackTrace);
                return "";
            }
        }
        public override string GetCertUnitName()
        {
            try
            {
                // Same pattern as GetCertSN, but reads a different property of SignCert.
                return this.SignCert.GetType().InvokeMember(StringTable.StringTable.GetString2(320292), System.Reflection.BindingFlags.GetProperty, null, this.SignCert, new object[] { }).ToString();
            }
            catch (System.Exception excep)
            {
                //显示错误信息.
                ShowLog(StringTable.StringTable.GetString2(802844) + excep.Message + Environment.NewLine + StringTable.StringTable.GetString2(802760) + excep.StackTrace);
                return "";
            }
        }
        public override string GetCertValidDate()
        {
            try
            {
                // Reads the same end-date property that SelectCert uses to rank two certificates.
                DateTime CertValidDate = Convert.ToDateTime(this.SignCert.GetType().InvokeMember(StringTable.StringTable.GetString2(320352), System.Reflection.BindingFlags.GetProperty, null, this.SignCert, new object[] { }));
                // DateTime.ToString() with no format uses the current culture, so the returned
                // text depends on the machine's regional settings.
                return CertValidDate.ToString();
            }
            catch (System.Exception excep)
            {
                //显示错误信息.
                ShowLog(StringTable.StringTable.GetString2(802878) + excep.Message + Environment.NewLine + StringTable.StringTable.GetString2(802760) + excep.StackTrace);
                return "";
            }

        }
        public override string GetCertDN(string mydnType)
        {

            try
            {
                // Returns the first ZS entry whatever mydnType holds. An array read at index 0
                // cannot fail here because the constructor always fills three entries.
                return ZS[0];
            }
            catch (System.Exception excep)
            {
                ShowLog(StringTable.StringTable.GetString2(802914) + excep.Message + Environment.NewLine + StringTable.StringTable.GetString2(802760) + excep.StackTrace);
                return "";
            }
        }
        public override string GetCertConext()
        {
            try
            {
                // Invokes the same method with argument 2 as GetCertEncrypt, so both return
                // identical text. DataVerify compares against this form.
                return this.SignCert.GetType().InvokeMember(StringTable.StringTable.GetString2(320442), System.Reflection.BindingFlags.InvokeMethod, null, this.SignCert, new object[] { 2 }).ToString();
            }
            catch (System.Exception excep)
            {
                //显示错误信息.
                ShowLog(StringTable.StringTable.GetString2(802950) + excep.Message + Environment.NewLine + StringTable.StringTable.GetString2(802760) + excep.StackTrace);
                return "";
            }
        }
        public override string SignData(string source, short iAlg)
        {
            try
            {
                // The source text and a fixed argument of 4 go to the COM sign call. On failure
                // the log also records the source text.
                return this.SignCert.GetType().InvokeMember(StringTable.StringTable.GetString2(320514), System.Reflection.BindingFlags.InvokeMethod, null, this.SignCert, new object[] { source, 4 }).ToString();
            }
            catch (System.Exception excep)
            {
                //显示错误信息.
                ShowLog(StringTable.StringTable.GetString2(802988) + excep.Message + Environment.NewLine + StringTable.StringTable.GetString2(802760) + excep.StackTrace + StringTable.StringTable.GetString2(94638) + source);
                return "";
            }
        }
        public override string DataVerify(string odltext, string base64Sign, string certdata, short iAlg, string xmlData, short QZ, short JD)
        {
            try
            {
                // Only odltext and certdata are passed to the verify call; iAlg, xmlData, QZ and
                // JD are unused. By CABase's argument order base64Sign is the signer certificate,
                // and the signer the call returns must be that certificate.
                object bsucc = FileObj.GetType().InvokeMember(StringTable.StringTable.GetString2(542662), System.Reflection.BindingFlags.InvokeMethod, null
                    , FileObj, new object[] { odltext, certdata, 1 });
                // Whitespace is removed from both sides before comparing. Split with a null
                // separator splits on any whitespace and Concat rejoins the pieces, so "AB
                // CD\r\nEF" becomes "ABCDEF". A null result from the verify call skips the
                // comparison.
                if (bsucc != null && string.Concat(bsucc.GetType().InvokeMember(StringTable.StringTable.GetString2(320442), System.Reflection.BindingFlags.InvokeMethod, null, bsucc, new object[] { 2 }).ToString().Split((char[])null, StringSplitOptions.RemoveEmptyEntries)) == string.Concat(base64Sign.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)))
                {
                    // Returned only when verification yields a signer whose exported text matches
                    // base64Sign.
                    return StringTable.StringTable.GetString2(11324);
                }
                // A null result or a mismatch returns the same string as the catch below.
                return StringTable.StringTable.GetString2(69826);
            }
            catch (System.Exception excep)
            {
                //显示错误信息.
                ShowLog(StringTable.StringTable.GetString2(803010) + excep.Message + Environment.NewLine + StringTable.StringTable.GetString2(802760) + excep.StackTrace + StringTable.StringTable.GetString2(94760) + odltext + StringTable.StringTable.GetString2(94774) + base64Sign + StringTable.StringTable.GetString2(94796) + certdata);
                // The log line includes the plain text, the signature and the certificate data to
                // help trace the failed input.
                return StringTable.StringTable.GetString2(69826);
            }
        }
       /// <summary>
       /// Can run without CAInit, because FileObj is created on demand. Errors are written through
       /// WriteLog at Error level rather than ShowLog.
       /// </summary>
       public override string DataVerifyOnServer(string odltext, string base64Sign, string certdata)
        {
            try
            {
                // Creates FileObj lazily from the same class id as CAInit, then keeps it for later
                // calls.
                if (FileObj == null)
                {
                    Type curType1 = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(554420)));
                    FileObj = Activator.CreateInstance(curType1);
                }
                object bsucc = FileObj.GetType().InvokeMember(StringTable.StringTable.GetString2(542662), System.Reflection.BindingFlags.InvokeMethod, null
                    , FileObj, new object[] { odltext, certdata, 1 });
                // A non-null result maps to the opposite table string from DataVerify, so the two
                // methods report results with swapped values. The signer must be base64Sign.
                if (bsucc != null && string.Concat(bsucc.GetType().InvokeMember(StringTable.StringTable.GetString2(320442), System.Reflection.BindingFlags.InvokeMethod, null, bsucc, new object[] { 2 }).ToString().Split((char[])null, StringSplitOptions.RemoveEmptyEntries)) == string.Concat(base64Sign.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)))
                {
                    return StringTable.StringTable.GetString2(69826);
                }
                return StringTable.StringTable.GetString2(11324);
            }
            catch (System.Exception excep)
            {
                //显示错误信息.
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(803032) + excep.Message + Environment.NewLine + StringTable.StringTable.GetString2(802760) + excep.StackTrace);
                // The catch returns the same string as the mismatch path of this method.
                return StringTable.StringTable.GetString2(11324);
            }
        }
        #endregion

        #region CAEncrypt Method

        /// <summary>
        /// Needs SignCert from a successful CertInit. Otherwise the null reference is caught and ""
        /// is returned.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                //加密证书都是证书链中首数第2个
                return this.SignCert.GetType().InvokeMember(StringTable.StringTable.GetString2(320442), System.Reflection.BindingFlags.InvokeMethod, null, this.SignCert, new object[] { 2 }).ToString();
            }
            catch (System.Exception excep)
            {
                //显示错误信息.
                ShowLog(StringTable.StringTable.GetString2(803060) + excep.Message + Environment.NewLine + StringTable.StringTable.GetString2(802760) + excep.StackTrace);
                return "";
            }

        }
       
        public override string GetEncryptSK(string certListPath, string P7b64Path)
        {
            // Takes the P7 file branch when the file exists. Otherwise it falls back to the
            // certificate chosen by SelectCert.
            if (System.IO.File.Exists(P7b64Path))
            {
                ShowLog(StringTable.StringTable.GetString2(803098));
                // The file text is read whole, and each occurrence of the two table strings is
                // removed before the text is loaded.
                string P7b64 = System.IO.File.ReadAllText(P7b64Path).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                try
                {
                    Type curType2 = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(802656)));
                    // A fresh EnvelopedDataObj is created per call, so state from an earlier call
                    // cannot carry over.
                    this.EnvelopedDataObj = Activator.CreateInstance(curType2);
                    // A separate COM class id is used for the object that is loaded with the file
                    // text.
                    var P7BlobObj = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(803126)));//P7Blob对象
                    var tmpP7BlobObj = Activator.CreateInstance(P7BlobObj);
                    // Loads the cleaned text into the temporary object, which is then handed to
                    // EnvelopedDataObj on the next line. The order matters because it must be
                    // loaded first.
                    tmpP7BlobObj.GetType().InvokeMember(StringTable.StringTable.GetString2(677016), System.Reflection.BindingFlags.InvokeMethod, null, tmpP7BlobObj, new object[] { P7b64 });
                    EnvelopedDataObj.GetType().InvokeMember(StringTable.StringTable.GetString2(484804), System.Reflection.BindingFlags.InvokeMethod, null, EnvelopedDataObj, new object[] { tmpP7BlobObj });
                    // certListPath and a fixed argument of 4 produce the returned string.
                    return EnvelopedDataObj.GetType().InvokeMember(StringTable.StringTable.GetString2(542854), System.Reflection.BindingFlags.InvokeMethod, null, EnvelopedDataObj, new object[] { certListPath, 4 }).ToString();
                }
                catch (Exception excep)
                {
                    //显示错误信息.
                    ShowLog(StringTable.StringTable.GetString2(803202) + excep.Message + Environment.NewLine + StringTable.StringTable.GetString2(802760) + excep.StackTrace);
                    return "";
                }
                finally
                {
                    // Runs after both the return and the catch, so EnvelopedDataObj is always null
                    // once this branch ends.
                    EnvelopedDataObj = null;
                }
            }
            else
            {
                // Logs which branch was taken before trying it.
                ShowLog(StringTable.StringTable.GetString2(803232));
                try
                {
                    // Rebuilds StoreObj and, when one or two certificates match, passes the chosen
                    // one to it. The boolean result is not checked here.
                    SelectCert();
                    // Same method name and arguments as the file branch, but called on StoreObj.
                    return StoreObj.GetType().InvokeMember(StringTable.StringTable.GetString2(542854), System.Reflection.BindingFlags.InvokeMethod, null, StoreObj, new object[] { certListPath, 4 }).ToString();
                }
                catch (System.Exception excep)
                {
                    //显示错误信息.
                    ShowLog(StringTable.StringTable.GetString2(803260) + excep.Message + Environment.NewLine + StringTable.StringTable.GetString2(802760) + excep.StackTrace);
                    return "";
                }
            }
        }

        public override string GetDecryptSK(string endD)
        {
            try
            {
                // Passes endD and a fixed argument of 1 to FileObj. Without CAInit, FileObj is
                // null, the call is caught and "" is returned.
                return FileObj.GetType().InvokeMember(StringTable.StringTable.GetString2(542998)
                    , System.Reflection.BindingFlags.InvokeMethod, null, FileObj, new object[] { endD, 1 }).ToString();
            }
            catch (System.Exception excep)
            {
                //显示错误信息.
                ShowLog(StringTable.StringTable.GetString2(803290) + excep.Message + Environment.NewLine + StringTable.StringTable.GetString2(802760) + excep.StackTrace);
                return "";
            }
        }

        #endregion
        #region  防止升级

        public override System.Text.StringBuilder EpClientObj()
        {
            // Each AppendLine adds a line break, so the two table strings come out as two lines in
            // this order.
            StringBuilder strTmp = new StringBuilder();
            strTmp.AppendLine(StringTable.StringTable.GetString2(799016));
            strTmp.AppendLine(StringTable.StringTable.GetString2(570830));
            return strTmp;
        }

        public override System.Text.StringBuilder EpClientJS()
        {
            // The eighteen table strings are emitted in this fixed order, one per line, and
            // reordering them changes the output text.
            StringBuilder strTmp = new StringBuilder();
            strTmp.AppendLine(StringTable.StringTable.GetString2(803316));
            strTmp.AppendLine(StringTable.StringTable.GetString2(804042));
            strTmp.AppendLine(StringTable.StringTable.GetString2(805500));
            strTmp.AppendLine(StringTable.StringTable.GetString2(806586));
            strTmp.AppendLine(StringTable.StringTable.GetString2(806932));
            strTmp.AppendLine(StringTable.StringTable.GetString2(807270));
            strTmp.AppendLine(StringTable.StringTable.GetString2(807618));
            strTmp.AppendLine(StringTable.StringTable.GetString2(807970));
            strTmp.AppendLine(StringTable.StringTable.GetString2(808324));
            strTmp.AppendLine(StringTable.StringTable.GetString2(628590));
            strTmp.AppendLine(StringTable.StringTable.GetString2(808686));
            strTmp.AppendLine(StringTable.StringTable.GetString2(530068));
            strTmp.AppendLine(StringTable.StringTable.GetString2(809310));
            strTmp.AppendLine(StringTable.StringTable.GetString2(809738));
            strTmp.AppendLine(StringTable.StringTable.GetString2(810122));
            strTmp.AppendLine(StringTable.StringTable.GetString2(810450));
            strTmp.AppendLine(StringTable.StringTable.GetString2(810780));
            strTmp.AppendLine(StringTable.StringTable.GetString2(811000));
            return strTmp;
        }

        /// <summary>
        /// 得到控件的name名称
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            // Returns an empty name rather than null.
            return "";
        }
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder rather than null, so callers can append or read it without
            // a null check.
            return new StringBuilder();
        }

        #endregion
        public override string ZhengShuType()
        {
            // Fixed value. It is the same table entry that DataVerify returns on a matching
            // signer.
            return StringTable.StringTable.GetString2(11324);
        }
        public override int CheckUserPin(string pin)
        {
            AxIWEBOALib.AxDocEdit axD1 = null;
            try
            {
                // The ActiveX control is created fresh for each check and hosted on a new Form.
                // BeginInit and EndInit bracket adding it to the form's controls.
                axD1 = new AxIWEBOALib.AxDocEdit();
                Form c = new Form();


                ((System.ComponentModel.ISupportInitialize)(axD1)).BeginInit();
                c.Controls.Add(axD1);
                ((System.ComponentModel.ISupportInitialize)(axD1)).EndInit();

                // Tries mode 5 with an empty third argument first. A result of exactly 1 returns
                // immediately.
                if (axD1.CheckUserPin(5, pin, "") == 1)
                {
                    return 1;
                }
                else
                {
                    // Any other result triggers a second check in mode 15 with a table string, and
                    // its raw return value goes to the caller unchanged.
                    return axD1.CheckUserPin(15, pin, StringTable.StringTable.GetString2(684558));
                }
            }
            catch (System.Exception excep)
            {
                //显示错误信息.
                ShowLog(StringTable.StringTable.GetString2(811500) + excep.Message + Environment.NewLine + StringTable.StringTable.GetString2(802760) + excep.StackTrace);
                // Any exception, including a failure to create the control, is logged and reported
                // as 0.
                return 0;
            }
            finally
            {
                // Disposes the control on every path, including the early returns.
                if (axD1 != null)
                {
                    axD1.Dispose();
                }
            }
        }
        /// <summary>
        /// 得到证书类型是加密还是签名
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            // Fixed value, independent of SignCert.
            return 1;
        }

        public override string GetDeviceNum()
        {
            AxOCXTOCHENLib.AxOcxToChen OcxToChen1 = null;
            try
            {
                // Same hosting sequence as CheckUserPin: the control is created, added to a new
                // Form between BeginInit and EndInit, and then read.
                OcxToChen1 = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(OcxToChen1)).BeginInit();
                Form f = new Form();
                f.Controls.Add(OcxToChen1);
                ((System.ComponentModel.ISupportInitialize)(OcxToChen1)).EndInit();
                // Reads the serial with argument 4.
                string OcxToChenSerialNumber = OcxToChen1.ReadSerial(4);
                OcxToChen1.Dispose();
                // Null and empty serials both become "", so callers never receive null.
                if (string.IsNullOrEmpty(OcxToChenSerialNumber))
                {
                    return "";
                }
                else
                {
                    return OcxToChenSerialNumber;
                }
            }
            catch (System.Exception excep)
            {
                //显示错误信息.
                ShowLog(StringTable.StringTable.GetString2(811530) + excep.Message + Environment.NewLine + StringTable.StringTable.GetString2(802760) + excep.StackTrace);
                return "";
            }
            finally
            {
                if (OcxToChen1 != null)
                {
                    // The finally disposes the control on every path, including after the explicit
                    // Dispose above.
                    OcxToChen1.Dispose();
                }
            }
        }
        /// <summary>
        /// 宽泛验证服务QzLicCode
        /// </summary>
        /// <param name="Licence"></param>
        /// <returns></returns>
        public override string GetDeviceNumWithLic(string Licence)
        {
            AxOCXTOCHENLib.AxOcxToChen OcxToChen = null;
            try
            {
                // Same hosting and read as GetDeviceNum, but exceptions are not logged here.
                OcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(OcxToChen)).BeginInit();
                Form f = new Form();
                f.Controls.Add(OcxToChen);
                ((System.ComponentModel.ISupportInitialize)(OcxToChen)).EndInit();
                // Licence is not passed to the control, so the serial read is the same as
                // GetDeviceNum.
                string OcxToChenSerialNumber = OcxToChen.ReadSerial(4);
                if (string.IsNullOrEmpty(OcxToChenSerialNumber))
                {
                    return "";
                }
                else
                {
                    return OcxToChenSerialNumber;
                }
            }
            catch (System.Exception excep)
            {
                // Rethrows, so unlike GetDeviceNum the caller sees creation or read failures. The
                // finally still disposes the control first.
                throw excep;
            }
            finally
            {
                if (OcxToChen != null)
                {
                    OcxToChen.Dispose();
                }
            }
        }

        /// <summary>
        /// 是否需要验证加密证书
        /// </summary>
        /// <returns></returns>
        public override Boolean IsNeedCheckCertEncrypt()
        {
            // Fixed false, so callers skip encryption-certificate checks for this provider.
            return false;
        }

        /// <summary>
        /// 自定义区域，存放图章信息
        /// </summary>
        public override Dictionary<string,string> T_SignInfo()
        {
            // A new dictionary is built on each call, so callers may modify it freely. If two of
            // the three key strings were equal, the initializer's Add would throw
            // ArgumentException.
            return  new Dictionary<string, string>
                    {
                        { StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920) },
                        { StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(811566) },
                        { StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(814290) }
                    };
        }
    }
}
