/*
 * Adapts a COM key-information component to the CommonCA contract. Certificate fields come from
 * keyInfo.GGZY_ParseCert with a numeric selector, and signing runs GGZY_PKCS1 before the signing
 * certificate and signature are read back. Encrypting the symmetric key writes a file next to the
 * application, which ReadCertificateBase64 turns into Base64. CertInit must run before any method
 * that touches keyInfo, because only it creates the COM object and CAClose drops it.
 * CreateLastTBFile_NJSL combines these steps: it checks its inputs and the certificate serial
 * number, gets the encrypted key for the requested sign-value type, and writes a TB file of tagged
 * sections and hashes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Configuration;

using NorvoBex;
using Localization;

namespace CertificateBridge
{
    using StringTable = global::Localization.StringTable;
    /// <summary>
    /// Every reply value that is not a number, boolean or file content is a string-table entry, so
    /// callers compare results against those entries. Success is reported as 1 and failure as 0 by
    /// the int-returning initialisers.
    /// </summary>
    internal class CertificateBridgeProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Holds the COM object created by CertInit and cleared by CAClose. While it is null, each
        /// GGZY_ call throws NullReferenceException. Most methods catch this and return an empty
        /// string, but GetEncryptSK lets it reach the caller.
        /// </summary>
        GXCA_gKeyInfoLib.GXCA_gKeyInfo keyInfo;
        /// <summary>
        /// Filled once in the constructor with two string-table entries. GetProgID returns this
        /// same array instance, so a caller that changes an element changes what later callers see.
        /// </summary>
        private string[] progIDArr;
        public CertificateBridgeProvider()
        {
            progIDArr = new string[] { StringTable.YmrNjh9vkR9(740136), StringTable.YmrNjh9vkR9(457336) };
        }

        public override int CAType()
        {
            // Fixed type code reported for this provider, whatever state the instance is in.
            return 293;
        }

        public override string[] GetProgID()
        {
            return this.progIDArr;
        }

        /// <summary>
        /// Returns 1 for every nType. The catch block only logs the message and stack trace and
        /// returns 0.
        /// </summary>
        public override int CAInit(int nType)
        {
            try
            {

                return 1;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.YmrNjh9vkR9(3396456) + ex.Message + Environment.NewLine + StringTable.YmrNjh9vkR9(3396488) + ex.StackTrace);
                return 0;
            }

        }

        public override void CAClose()
        {
            // Only drops the reference. Any certificate or signing call made afterwards fails
            // until CertInit runs again.
            keyInfo = null;
        }

        /// <summary>
        /// nType, strCertPerm and strPinOrPwd are not read. Each call creates a fresh COM instance
        /// and replaces any earlier one. If the COM class cannot be created, for example because it
        /// is not registered, the error is logged and 0 is returned.
        /// </summary>
        public override int CertInit(int nType, string strCertPerm, string strPinOrPwd)
        {
            try
            {
                keyInfo = new GXCA_gKeyInfoLib.GXCA_gKeyInfoClass();

                return 1;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.YmrNjh9vkR9(3396616) + ex.Message + Environment.NewLine + StringTable.YmrNjh9vkR9(3396488) + ex.StackTrace);
                return 0;
            }

        }

        public override string GetCertSN()
        {
            try
            {
                // Selector 5, with an empty first argument, picks the field returned as the serial
                // number. If the call throws, the error is logged and an empty string is returned.
                string cert = keyInfo.GGZY_ParseCert("", 5);
                return cert;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.YmrNjh9vkR9(3396648) + ex.Message + Environment.NewLine + StringTable.YmrNjh9vkR9(3396488) + ex.StackTrace);
                return "";
            }


        }

        public override string GetCertUnitName()
        {
            try
            {
                // Selector 1 picks the unit-name field. CreateLastTBFile_NJSL writes this value
                // into the TB file and also folds it into the encrypted hash-info string.
                string cert = keyInfo.GGZY_ParseCert("", 1);
                return cert;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.YmrNjh9vkR9(3396684) + ex.Message + Environment.NewLine + StringTable.YmrNjh9vkR9(3396488) + ex.StackTrace);
                return "";
            }


        }

        public override string GetCertValidDate()
        {
            try
            {
                // Selector 4 picks the validity field. On failure the caller gets an empty string,
                // not a date.
                string cert = keyInfo.GGZY_ParseCert("", 4);
                return cert;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.YmrNjh9vkR9(3396722) + ex.Message + Environment.NewLine + StringTable.YmrNjh9vkR9(3396488) + ex.StackTrace);
                return "";
            }


        }

        public override string GetCertDN(string caName)
        {
            try
            {
                // caName is not used. Selector 2 is the same field that GetCertSKID classifies.
                string cert = keyInfo.GGZY_ParseCert("", 2);
                return cert;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.YmrNjh9vkR9(3396762) + ex.Message + Environment.NewLine + StringTable.YmrNjh9vkR9(3396488) + ex.StackTrace);
                return "";
            }

        }

        public override string GetCertSKID()
        {
            try
            {
                // Reads the selector-2 field, upper-cases it, and tests three substrings in a
                // fixed order; the first match decides the result. If the text contains both the
                // first and second substrings, the first branch's entry is returned. If none
                // match, the fourth entry is returned.
                string certContext = keyInfo.GGZY_ParseCert("", 2);
                if (certContext.ToUpper().Contains(StringTable.YmrNjh9vkR9(3216190)))
                {
                    return StringTable.YmrNjh9vkR9(70514);
                }
                else if (certContext.ToUpper().Contains(StringTable.YmrNjh9vkR9(84410)))
                {
                    return StringTable.YmrNjh9vkR9(764);
                }
                else if (certContext.ToUpper().Contains(StringTable.YmrNjh9vkR9(3391578)))
                {
                    return StringTable.YmrNjh9vkR9(11968);
                }
                else
                {
                    return StringTable.YmrNjh9vkR9(70508);
                }

            }
            catch (Exception ex)
            {
                // Unlike the other readers, this one logs only a fixed message at Error level
                // through WriteLog, without exception details, and returns a fifth string-table
                // entry.
                WriteLog(CABase.LogLevel.Error, StringTable.YmrNjh9vkR9(3396802));

                return StringTable.YmrNjh9vkR9(87016);
            }


        }

        public override string GetCertConext()
        {
            try
            {
                // Signs a fixed string-table message only so that GGZY_GetSignCert can then return
                // the signing certificate.
                bool bool_result = keyInfo.GGZY_PKCS1(StringTable.YmrNjh9vkR9(2186792));

                int m_iError = 0;
                string sErrMsg = string.Empty;
                string cert = null;
                string strSignPkcs1 = null;
                // When signing fails, the last error code is read and handed to GGZY_FormatError,
                // and cert stays null. Callers therefore get null on a signing failure and an
                // empty string when an exception is thrown.
                if (bool_result)
                {
                    cert = keyInfo.GGZY_GetSignCert();
                    strSignPkcs1 = keyInfo.GGZY_GetSignData();
                }
                else
                {
                    m_iError = keyInfo.GGZY_GetLastError();
                    keyInfo.GGZY_FormatError(m_iError);
                }
                return cert;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.YmrNjh9vkR9(3396822) + ex.Message + Environment.NewLine + StringTable.YmrNjh9vkR9(3396488) + ex.StackTrace);
                return "";
            }


        }

        public override string SignData(String szSignMessage, short useHashFlag)
        {
            try
            {
                // Same three-step sequence as GetCertConext, but on the caller's message.
                // useHashFlag is not consulted here.
                bool bool_result = keyInfo.GGZY_PKCS1(szSignMessage);

                int m_iError = 0;
                string sErrMsg = string.Empty;
                string cert = null;
                string strSignPkcs1 = null;
                if (bool_result)
                {
                    cert = keyInfo.GGZY_GetSignCert();
                    strSignPkcs1 = keyInfo.GGZY_GetSignData();
                }
                else
                {
                    m_iError = keyInfo.GGZY_GetLastError();
                    keyInfo.GGZY_FormatError(m_iError);
                }


                // Returns the signature from GGZY_GetSignData, null when GGZY_PKCS1 reports
                // failure, or an empty string after an exception. The exception log also records
                // the message that was being signed.
                return strSignPkcs1;

            }
            catch (Exception ex)
            {
                ShowLog(StringTable.YmrNjh9vkR9(3396938) + ex.Message + Environment.NewLine + StringTable.YmrNjh9vkR9(3396488) + ex.StackTrace + StringTable.YmrNjh9vkR9(266572) + szSignMessage);


                return "";
            }

        }

        public override string DataVerify(string szSignMessage, string strJzbCert, string szSignData,
            short nAuthenticOrgan, string strAttachSign, short useHashFlag, short useAttachHashFlag)
        {
            try
            {
                return StringTable.YmrNjh9vkR9(11968);
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.YmrNjh9vkR9(3396964) + ex.Message + Environment.NewLine + StringTable.YmrNjh9vkR9(3396488) + ex.StackTrace + StringTable.YmrNjh9vkR9(266572) + szSignMessage + StringTable.YmrNjh9vkR9(266586) + strJzbCert + StringTable.YmrNjh9vkR9(266608) + szSignData);
                return StringTable.YmrNjh9vkR9(70514);
            }

        }

        /// <summary>
        /// 服务器端验签
        /// </summary>
        /// <param name="SignMessage">原文</param>
        /// <param name="Cert">证书</param>
        /// <param name="SignData">签名结果</param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string SignMessage, string Cert, string SignData)
        {
            try
            {

                return StringTable.YmrNjh9vkR9(70514);



            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.YmrNjh9vkR9(3396990) + ex.Message + Environment.NewLine + StringTable.YmrNjh9vkR9(3396488) + ex.StackTrace);
                return StringTable.YmrNjh9vkR9(11968);
            }
        }

        public override string GetCertEncrypt()
        {
            try
            {

                return "";
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.YmrNjh9vkR9(3397022) + ex.Message + Environment.NewLine + StringTable.YmrNjh9vkR9(3396488) + ex.StackTrace);
                return "";
            }

        }

        public override string GetEncryptSK(string szCertDN, String szServerSignCert)
        {
            // The output path sits in the application base directory. CreateLastTBFile_NJSL
            // rebuilds the same path from the same string-table entry and reads this file again
            // after this method returns.
            String fileName = AppDomain.CurrentDomain.BaseDirectory + StringTable.YmrNjh9vkR9(3404946);
            // Any earlier output is deleted first, so a file found after the call was written by
            // this encryption and not left over from an earlier one.
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }

            // There is no try/catch. Exceptions from the file system or from keyInfo reach the
            // caller, and CreateLastTBFile_NJSL's outer catch turns them into its generic failure
            // result. The first argument of GGZY_EncryptFile is whatever the caller passes as
            // szCertDN.
            if (keyInfo.GGZY_EncryptFile(szCertDN, fileName))
            {
                if (File.Exists(fileName))
                {
                    // Returns only the payload after the 8-byte header. If encryption reports
                    // failure or leaves no file, an empty string is returned.
                    return ReadCertificateBase64(fileName);
                }
            }
            return "";
        }

        /// <summary>
        /// Encodes the whole file, header included, unlike ReadCertificateBase64, which skips the
        /// marker and length. For example, a file with an 8-byte header and a 256-byte payload
        /// gives 352 Base64 characters here and 344 there.
        /// </summary>
        private string FileToBase64String(string path)
        {
            FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
            byte[] bytes = new byte[fs.Length];
            fs.Read(bytes, 0, bytes.Length);
            string base64String = System.Convert.ToBase64String(bytes);
            fs.Close();
            return base64String;
        }

        public override string GetDecryptSK(string szEncData)
        {
            try
            {

                // Passes the encrypted text straight to the COM object. Any exception, including a
                // null keyInfo, is logged and an empty string is returned.
                return keyInfo.GGZY_DecryptStr(szEncData);
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.YmrNjh9vkR9(3397244) + ex.Message + Environment.NewLine + StringTable.YmrNjh9vkR9(3396488) + ex.StackTrace);
                return "";
            }

        }

        public override StringBuilder EpClientJS()
        {
            // The policy server address comes from appSettings. A missing or empty value is
            // replaced by a string-table default before being spliced into the script.
            string policyServerUrl = ConfigurationManager.AppSettings[StringTable.YmrNjh9vkR9(3418538)];
            if (string.IsNullOrEmpty(policyServerUrl))
            {
                policyServerUrl = StringTable.YmrNjh9vkR9(3418576);
            }

            // The script lines are appended in a fixed order, each ending with a newline. Only the
            // line built from a prefix, the policy server URL and a suffix varies between calls.
            StringBuilder sbJavaScript = new StringBuilder();
            sbJavaScript.AppendLine(StringTable.YmrNjh9vkR9(3422986));
            sbJavaScript.AppendLine(StringTable.YmrNjh9vkR9(3423016));
            sbJavaScript.AppendLine(StringTable.YmrNjh9vkR9(3423268));
            sbJavaScript.AppendLine(StringTable.YmrNjh9vkR9(3423668));
            sbJavaScript.AppendLine(StringTable.YmrNjh9vkR9(3424064));
            sbJavaScript.AppendLine(StringTable.YmrNjh9vkR9(3424544));
            sbJavaScript.AppendLine(StringTable.YmrNjh9vkR9(3425074));
            sbJavaScript.AppendLine(StringTable.YmrNjh9vkR9(3130018));
            sbJavaScript.AppendLine(StringTable.YmrNjh9vkR9(3399756));
            sbJavaScript.AppendLine(StringTable.YmrNjh9vkR9(3425432));
            sbJavaScript.AppendLine(StringTable.YmrNjh9vkR9(620438));
            sbJavaScript.AppendLine(StringTable.YmrNjh9vkR9(3425826));
            sbJavaScript.AppendLine(StringTable.YmrNjh9vkR9(3401594));

            sbJavaScript.AppendLine(StringTable.YmrNjh9vkR9(3426356) + policyServerUrl + StringTable.YmrNjh9vkR9(3426592));


            sbJavaScript.AppendLine(StringTable.YmrNjh9vkR9(3427456));


            sbJavaScript.AppendLine(StringTable.YmrNjh9vkR9(3427880));
            sbJavaScript.AppendLine(StringTable.YmrNjh9vkR9(290690));

            sbJavaScript.AppendLine(StringTable.YmrNjh9vkR9(3428208));
            sbJavaScript.AppendLine(StringTable.YmrNjh9vkR9(3428630));

            sbJavaScript.AppendLine(StringTable.YmrNjh9vkR9(3428958));
            return sbJavaScript;
        }

        public override StringBuilder EpClientObj()
        {
            // Returns the same two lines on every call, with no configuration read.
            StringBuilder sbJavaScript = new StringBuilder();
            sbJavaScript.AppendLine(StringTable.YmrNjh9vkR9(3429182));
            sbJavaScript.AppendLine(StringTable.YmrNjh9vkR9(3404676));

            return sbJavaScript;
        }

        public override string EpClientAxdName()
        {
            return StringTable.YmrNjh9vkR9(3125946);
        }
        public override string ZhengShuType()
        {
            return StringTable.YmrNjh9vkR9(70508);
        }

        private void AppendStartupLog(string strMessage)
        {
            // Picks a log folder under Application.StartupPath and creates it if needed. If that
            // throws, it falls back to a folder mapped through the current HTTP request. The
            // fallback itself throws when there is no HttpContext.Current, and that exception
            // leaves this method.
            string pathLog = "";
            try
            {
                pathLog = Application.StartupPath + StringTable.YmrNjh9vkR9(85794);
                if (!Directory.Exists(pathLog))
                {
                    Directory.CreateDirectory(pathLog);
                }
            }
            catch (Exception)
            {
                pathLog = System.Web.HttpContext.Current.Server.MapPath(StringTable.YmrNjh9vkR9(12694));
                if (!Directory.Exists(pathLog))
                {
                    Directory.CreateDirectory(pathLog);

                }
            }


            string pathFile = pathLog + StringTable.YmrNjh9vkR9(437680);

            try
            {
                // The existing file is deleted before the Append open, so each call leaves only
                // the latest message in the file.
                if (File.Exists(pathFile))
                {
                    File.Delete(pathFile);
                }
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.YmrNjh9vkR9(91540));

            }
            FileStream fs = File.Open(pathFile, FileMode.Append, FileAccess.Write);
            // Passing true to UTF8Encoding affects only GetPreamble. GetBytes writes no byte-order
            // mark, so the file holds just the message bytes.
            Byte[] info = new UTF8Encoding(true).GetBytes(strMessage);
            fs.Write(info, 0, info.Length);
            fs.Close();
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sbJavaScript = new StringBuilder();

            // Needs an active HTTP request, because the URL is built from the request's
            // application virtual path plus a string-table suffix. Without a request,
            // HttpContext.Current is null and this line throws.
            string greenURL = System.Web.HttpContext.Current.Request.ApplicationPath + StringTable.YmrNjh9vkR9(265538);
            sbJavaScript.AppendLine(StringTable.YmrNjh9vkR9(265544) + greenURL + StringTable.YmrNjh9vkR9(3429398));

            return sbJavaScript;
        }

        public override string GetDeviceNum()
        {

            object axObject = null;
            try
            {
                // Creates a COM object from a CLSID held in the string table and calls one of its
                // methods by name through late binding, with no arguments.
                axObject = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.YmrNjh9vkR9(3396380))));
                return axObject.GetType().InvokeMember(StringTable.YmrNjh9vkR9(3404900), System.Reflection.BindingFlags.InvokeMethod, null, axObject, null).ToString();
            }
            catch (Exception ex)
            {
                // Any failure returns an empty string: an unregistered class, a missing member, or
                // a null result whose ToString throws.
                return "";
            }
            finally
            {
                axObject = null;
            }

        }

        public override int CheckUserPin(string strPin)
        {
            return 1;
        }

        public override int GetCerType()
        {
            return 0;

        }

        public override bool IsNeedCheckCertEncrypt()
        {
            return false;
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary on each call with three fixed pairs. Dictionary.Add throws
            // on a repeated key, so the three key entries must stay distinct.
            Dictionary<string, string> dicSignInfo = new Dictionary<string, string>();
            dicSignInfo.Add(StringTable.YmrNjh9vkR9(294708), StringTable.YmrNjh9vkR9(294720));
            dicSignInfo.Add(StringTable.YmrNjh9vkR9(294732), StringTable.YmrNjh9vkR9(3133500));
            dicSignInfo.Add(StringTable.YmrNjh9vkR9(297556), StringTable.YmrNjh9vkR9(3137432));

            return dicSignInfo;

        }


        #region 证书文件

        /// <summary>
        /// Compared with the first four bytes of a file, read with BitConverter.ToInt32, to accept
        /// only these two formats in ReadCertificateBase64.
        /// </summary>
        const int PFX = 827606834;//pfx文件
        const int GXE = 827606833;//gxe文件

        /// <summary>
        /// 将签名值放在文件中读取研判返回值
        /// </summary>
        /// <param name="_str"></param>
        /// <returns></returns>
        public static string ReadCertificateBase64(string _str)
        {
            string result = "";
            // A null or empty path returns an empty string without touching the file system.
            if (String.IsNullOrEmpty(_str))
            {
                return result;
            }

            FileStream fs = null;
            BinaryReader reader = null;
            try
            {
                // Expected layout: a 4-byte marker, a 4-byte payload length, then the payload. For
                // example, a GXE marker followed by a length of 256 reads 256 bytes and returns
                // 344 Base64 characters.
                fs = File.OpenRead(_str);
                reader = new BinaryReader(fs);
                int intsize = 4;
                int flag;
                byte[] flagBytes = new byte[intsize];
                reader.Read(flagBytes, 0, intsize);
                flag = BitConverter.ToInt32(flagBytes, 0);
                // An unknown marker returns an empty string and reads nothing further.
                if (flag != GXE && flag != PFX)
                {
                    return result;
                }

                reader.Read(flagBytes, 0, intsize);
                int lenValue = BitConverter.ToInt32(flagBytes, 0);
                // A negative length makes the array allocation throw OverflowException. The catch
                // below turns that, and any I/O error, into an empty string.
                byte[] value = new byte[lenValue];
                reader.Read(value, 0, lenValue);
                result = Convert.ToBase64String(value);
                return result;
            }
            catch (Exception ex)
            {
                return result;
            }
            finally
            {
                if (reader != null)
                {
                    // Closing the reader also closes fs, so the later Close on fs has no further
                    // effect.
                    reader.Close();
                    reader = null;
                }
                if (fs != null)
                {
                    fs.Close();
                    fs = null;
                }
            }
        }


        #endregion

        /// <summary>
        /// Writes a TB file at zipFileTbFile. It splits origFileList into an attachment and a real
        /// file, validates the inputs, hashes both files, checks the certificate serial number, and
        /// gets an encrypted key from GetEncryptSK according to signValueType. It then streams
        /// tagged sections, hashes and two Base64 copies of the encryption output file. Each early
        /// failure returns its own string-table entry, success returns the shared success entry,
        /// and any exception is logged and yields a generic failure entry.
        /// </summary>
        public override string CreateLastTBFile_NJSL(string origFileList, string zipFileTbFile, string signDN, Int32 signValueType, short useHashFlag, string uLoginName, string PCMacAddr,
            string OrgName, string UnifiedCode, string owner, string owner_no, string unifiedcode_no, string posername)
        {


            try
            {
                string StrRetErr;

                string attachFiles = "";
                string realFile = "";
                // For a list of two paths joined by the separator, the first becomes attachFiles
                // and the second realFile; any further paths are ignored. Without the separator
                // both stay empty, and the validation below returns early.
                if (origFileList.Contains(StringTable.YmrNjh9vkR9(636012)))
                {
                    attachFiles = origFileList.Split(new string[] { StringTable.YmrNjh9vkR9(636012) }, StringSplitOptions.None)[0];
                    realFile = origFileList.Split(new string[] { StringTable.YmrNjh9vkR9(636012) }, StringSplitOptions.None)[1];
                }

                ShowLog(StringTable.YmrNjh9vkR9(3429496));
                ShowLog(StringTable.YmrNjh9vkR9(91152));
                ShowLog(StringTable.YmrNjh9vkR9(3405136) + attachFiles);
                ShowLog(StringTable.YmrNjh9vkR9(3429530) + realFile);


                string strCertContext = "";

                if (string.IsNullOrEmpty(attachFiles) || string.IsNullOrEmpty(zipFileTbFile) || string.IsNullOrEmpty(realFile))
                {
                    return StringTable.YmrNjh9vkR9(91194);
                }
                ShowLog(StringTable.YmrNjh9vkR9(91210));

                // Only 0 and 1 are accepted. useHashFlag is later passed to SignFileWithSha1 and,
                // on the NoEncrypt path, to CreateLastTBFileNoEnCryt.
                if (useHashFlag < 0 || useHashFlag > 1)
                {
                    return StringTable.YmrNjh9vkR9(91244);
                }
                ShowLog(StringTable.YmrNjh9vkR9(91328));


                //生成随机数HASH数量
                string totalHash = Guid.NewGuid().ToString().Replace(StringTable.YmrNjh9vkR9(69476), "") + Guid.NewGuid().ToString().Replace(StringTable.YmrNjh9vkR9(69476), "") +
                                      Guid.NewGuid().ToString().Replace(StringTable.YmrNjh9vkR9(69476), "") + Guid.NewGuid().ToString().Replace(StringTable.YmrNjh9vkR9(69476), "");


                ShowLog(StringTable.YmrNjh9vkR9(91348));
                ComFunction.HashStringNew(totalHash);

                ShowLog(StringTable.YmrNjh9vkR9(91372));

                //压缩文件摘要
                FileStream fileStream = new FileStream(attachFiles, FileMode.Open, FileAccess.Read);
                // This SHA1 digest of the attachment is joined later with the SHA1 digest of
                // realFile to form the combined file digest section.
                string zipfileHash = ComFunction.Hash(fileStream, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                fileStream.Close();

                CABase.UpdateProgressBar(StringTable.YmrNjh9vkR9(91406), 5);

                ShowLog(StringTable.YmrNjh9vkR9(91426));


                //加密对称密钥
                string encSyncSymKey = "";

                // Narrows to Int16 and back. A value outside the Int16 range throws
                // OverflowException here, and the outer catch turns it into the generic failure
                // result.
                signValueType = Convert.ToInt16(signValueType);
                ShowLog(StringTable.YmrNjh9vkR9(91448) + signValueType.ToString());

                string fullPath = Application.StartupPath + StringTable.YmrNjh9vkR9(91474);
                // If the file under the startup path cannot be deleted, the whole operation stops
                // with a dedicated result.
                try
                {
                    if (File.Exists(fullPath))
                    {
                        File.Delete(fullPath);
                    }
                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.YmrNjh9vkR9(91540));
                    return StringTable.YmrNjh9vkR9(91600);
                }



                // The certificate text comes from a fresh signing operation. Its parsed serial
                // number is compared with GetCertSN only when IsNeedCheckGetCertSN says so, after
                // removing a string-table substring from both values and upper-casing them.
                strCertContext = GetCertConext();
                ShowLog(StringTable.YmrNjh9vkR9(91616) + strCertContext);

                //验证证书序列号是否正确
                string strCertSerialNumber = GetCertContent(strCertContext, NorvoBex.AlvorioCAType.X509Struct.SERIALNUMBER);
                string strUseCertSerialNumber = GetCertSN();
                if (IsNeedCheckGetCertSN())
                {
                    if (strCertSerialNumber.Replace(StringTable.YmrNjh9vkR9(86252), "").ToUpper() != strUseCertSerialNumber.Replace(StringTable.YmrNjh9vkR9(86252), "").ToUpper())
                    {
                        ShowLog(StringTable.YmrNjh9vkR9(91640) + strCertSerialNumber + StringTable.YmrNjh9vkR9(91680) + strUseCertSerialNumber);
                        return StringTable.YmrNjh9vkR9(91726);
                    }
                }


                // Unknow and the two unsupported types return errors, and NoEncrypt hands the
                // whole job to CreateLastTBFileNoEnCryt. Encrypt encrypts against attachFiles and
                // needs a non-empty key. Any other value falls through with encSyncSymKey left
                // empty.
                if (signValueType == Convert.ToInt16(NorvoBex.AlvorioCAType.EpFileSignValueType.Unknow))
                {
                    ShowLog(StringTable.YmrNjh9vkR9(3429552));
                    return StringTable.YmrNjh9vkR9(92068);
                }
                else if (signValueType == Convert.ToInt16(NorvoBex.AlvorioCAType.EpFileSignValueType.NoEncrypt))
                {
                    return CreateLastTBFileNoEnCryt(attachFiles, zipFileTbFile, signDN, useHashFlag, uLoginName, PCMacAddr, OrgName, UnifiedCode, owner, unifiedcode_no, owner_no);
                }
                else if (signValueType == Convert.ToInt16(NorvoBex.AlvorioCAType.EpFileSignValueType.Encrypt))
                {
                    ShowLog(StringTable.YmrNjh9vkR9(92084));

                    encSyncSymKey = GetEncryptSK(attachFiles, signDN);
                    if (string.IsNullOrEmpty(encSyncSymKey))
                    {
                        ShowLog(StringTable.YmrNjh9vkR9(3429580));
                        return StringTable.YmrNjh9vkR9(92172);
                    }
                }
                else if (signValueType == Convert.ToInt16(NorvoBex.AlvorioCAType.EpFileSignValueType.SignNotEncrypt))
                {
                    ShowLog(StringTable.YmrNjh9vkR9(92292));
                    ShowLog(StringTable.YmrNjh9vkR9(3429598));
                    return StringTable.YmrNjh9vkR9(92172);

                }
                else if (signValueType == Convert.ToInt16(NorvoBex.AlvorioCAType.EpFileSignValueType.NoSignEncrypt))
                {
                    ShowLog(StringTable.YmrNjh9vkR9(92384));
                    ShowLog(StringTable.YmrNjh9vkR9(3429598));
                    return StringTable.YmrNjh9vkR9(92172);

                }

                // Progress values rise as the file is built: 5 after hashing, 10 here, then 90,
                // 92, 94, 95 and 100.
                CABase.UpdateProgressBar(StringTable.YmrNjh9vkR9(92562), 10);


                StrRetErr = string.Format(StringTable.YmrNjh9vkR9(92596));
                ShowLog(StrRetErr);

                // An existing TB file is removed first. If removal fails, an error entry is
                // returned before anything is written, and FileMode.Create below then starts from
                // an empty file.
                if (File.Exists(zipFileTbFile))
                {
                    ShowLog(StringTable.YmrNjh9vkR9(92624));
                    try
                    {
                        File.Delete(zipFileTbFile);
                    }
                    catch (Exception ex)
                    {
                        ShowLog(StringTable.YmrNjh9vkR9(92650));
                        ShowLog(StringTable.YmrNjh9vkR9(92662) + ex.Message + StringTable.YmrNjh9vkR9(81380) + ex.StackTrace);
                        return StringTable.YmrNjh9vkR9(92682);
                    }
                }
                // The stream stays open across all section writes and is flushed and closed only
                // after the last one.
                FileStream tbFileStream = File.Open(zipFileTbFile, FileMode.Create, FileAccess.Write);
                ShowLog(StringTable.YmrNjh9vkR9(92710));


                #region 写入内容到TB文件


                WriteUtf8(tbFileStream, StringTable.YmrNjh9vkR9(92726));//专用TB格式头
                WriteUtf8(tbFileStream, StringTable.YmrNjh9vkR9(92810));//专用TB格式头
                WriteXmlSection(tbFileStream, StringTable.YmrNjh9vkR9(92942), uLoginName);//登录用户名
                WriteXmlSection(tbFileStream, StringTable.YmrNjh9vkR9(92972), PCMacAddr);//此台计算机的主机标识符
                ShowLog(StringTable.YmrNjh9vkR9(92996));

                // The serial-number section holds the value from GetCertSN, not the one parsed
                // from the certificate text.
                WriteXmlSection(tbFileStream, StringTable.YmrNjh9vkR9(93032), strUseCertSerialNumber);
                StrRetErr = string.Format(StringTable.YmrNjh9vkR9(93064));
                ShowLog(StrRetErr);



                WriteUtf8(tbFileStream, StringTable.YmrNjh9vkR9(93118));

                // Same path that GetEncryptSK writes. If the Encrypt branch was not taken, this
                // reads whatever an earlier call left there, or throws when no file exists; the
                // outer catch then returns the generic failure result.
                string gxePath = System.AppDomain.CurrentDomain.BaseDirectory + StringTable.YmrNjh9vkR9(3404946);
                string gxeBase64 = FileToBase64String(gxePath);

                // The raw Base64 text sits between the two WriteUtf8 markers and is not wrapped in
                // its own section.
                tbFileStream.Write(System.Text.Encoding.UTF8.GetBytes(gxeBase64), 0, System.Text.Encoding.UTF8.GetByteCount(gxeBase64));// gxe


                WriteUtf8(tbFileStream, StringTable.YmrNjh9vkR9(93276));



                CABase.UpdateProgressBar(StringTable.YmrNjh9vkR9(93312), 90);

                StrRetErr = string.Format(StringTable.YmrNjh9vkR9(93356));
                ShowLog(StrRetErr);





                CABase.UpdateProgressBar(StringTable.YmrNjh9vkR9(93426), 92);
                ShowLog(StringTable.YmrNjh9vkR9(93472) + attachFiles);
                // Both the SignFileWithSha1 result and a HashString digest of it are written, so a
                // reader can check one against the other.
                string attachFilesMD5 = SignFileWithSha1(attachFiles, useHashFlag);
                WriteXmlSection(tbFileStream, StringTable.YmrNjh9vkR9(93494), attachFilesMD5);//附加文件的摘要
                string hashValueNew = ComFunction.HashString(attachFilesMD5);
                WriteXmlSection(tbFileStream, StringTable.YmrNjh9vkR9(93536), hashValueNew);

                WriteXmlSection(tbFileStream, StringTable.YmrNjh9vkR9(93588), "");//区块链保存的交易标识
                WriteXmlSection(tbFileStream, StringTable.YmrNjh9vkR9(93630), "");//区块链保存的交易标识
                WriteXmlSection(tbFileStream, StringTable.YmrNjh9vkR9(93672), strCertContext);
                // An empty key is still written, and its hash is then the HashString of an empty
                // string.
                WriteXmlSection(tbFileStream, StringTable.YmrNjh9vkR9(93700), encSyncSymKey);//对称密钥
                hashValueNew = ComFunction.HashString(encSyncSymKey);
                WriteXmlSection(tbFileStream, StringTable.YmrNjh9vkR9(93734), hashValueNew);//对称密钥

                WriteXmlSection(tbFileStream, StringTable.YmrNjh9vkR9(93778), OrgName);

                WriteXmlSection(tbFileStream, StringTable.YmrNjh9vkR9(93802), UnifiedCode);



                string ouiName = GetCertUnitName();
                WriteXmlSection(tbFileStream, StringTable.YmrNjh9vkR9(93830), ouiName);

                // The same formatted time string is reused in three hash sections. Anyone
                // recomputing them must use the exact text written in the time section.
                string strLocalTime = System.DateTime.Now.ToString(StringTable.YmrNjh9vkR9(93850));
                WriteXmlSection(tbFileStream, StringTable.YmrNjh9vkR9(93892), strLocalTime);//业务申请时间
                string machineKey = GetCurrentMachineKey();
                WriteXmlSection(tbFileStream, StringTable.YmrNjh9vkR9(93916), machineKey);

                //插入请求时间 时间签名



                string time_Sign = strLocalTime + machineKey;
                // Hashes the request time joined with the machine key, both of which are written
                // as plain sections above.
                time_Sign = ComFunction.HashString(time_Sign);
                WriteXmlSection(tbFileStream, StringTable.YmrNjh9vkR9(93940), time_Sign);//时间签名串（将业务申请时间与插入TAG中的机器标示再做签名，然后在业务表结构中保存）

                WriteXmlSection(tbFileStream, StringTable.YmrNjh9vkR9(93972), owner);



                string time_Sign_no = strLocalTime + owner;
                // Same scheme, but joining the request time with owner.
                time_Sign_no = ComFunction.HashString(time_Sign_no);
                WriteXmlSection(tbFileStream, StringTable.YmrNjh9vkR9(93990), time_Sign_no);


                string hashFile = ComFunction.HashFile(realFile, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                // The attachment digest and the real-file digest are joined with a separator into
                // one section.
                string fileMd5 = zipfileHash + StringTable.YmrNjh9vkR9(94016) + hashFile;
                WriteXmlSection(tbFileStream, StringTable.YmrNjh9vkR9(94026), fileMd5);//原始文件和附件文件的摘要


                CABase.UpdateProgressBar(StringTable.YmrNjh9vkR9(94044), 94);


                string gxeStrBase64MD5 = ComFunction.HashString(gxeBase64);
                WriteXmlSection(tbFileStream, StringTable.YmrNjh9vkR9(94094), gxeStrBase64MD5);


                WriteXmlSection(tbFileStream, StringTable.YmrNjh9vkR9(94108), StringTable.YmrNjh9vkR9(94128));


                // Joins the GXE Base64 hash, the attachment digest, the organisation name, the
                // unified code and the unit name with one separator and a trailing suffix. The
                // result is then encrypted with EncryptStr under a string-table key.
                string hashInfoHex = gxeStrBase64MD5 + StringTable.YmrNjh9vkR9(69482) + attachFilesMD5 + StringTable.YmrNjh9vkR9(69482) + OrgName + StringTable.YmrNjh9vkR9(69482) + UnifiedCode + StringTable.YmrNjh9vkR9(69482) + ouiName + StringTable.YmrNjh9vkR9(94136);


                string ecryHashInfo = EncryptStr(StringTable.YmrNjh9vkR9(88850), hashInfoHex);
                WriteXmlSection(tbFileStream, StringTable.YmrNjh9vkR9(94170), ecryHashInfo);
                WriteXmlSection(tbFileStream, StringTable.YmrNjh9vkR9(94188), unifiedcode_no);
                WriteXmlSection(tbFileStream, StringTable.YmrNjh9vkR9(94208), owner_no);
                string ht_sign = strLocalTime + unifiedcode_no + owner_no;
                // Hashes the request time, unifiedcode_no and owner_no concatenated in that order.
                ht_sign = ComFunction.HashString(ht_sign);
                WriteXmlSection(tbFileStream, StringTable.YmrNjh9vkR9(94234), ht_sign);
                #endregion

                // Creates or truncates an empty companion file next to the TB file and closes it
                // at once.
                File.Open(zipFileTbFile + StringTable.YmrNjh9vkR9(3429622), FileMode.Create, FileAccess.Write).Close();
                string totalHashTbSign = Guid.NewGuid().ToString().Replace(StringTable.YmrNjh9vkR9(69476), "") + Guid.NewGuid().ToString().Replace(StringTable.YmrNjh9vkR9(69476), "") +
                                      Guid.NewGuid().ToString().Replace(StringTable.YmrNjh9vkR9(69476), "") + Guid.NewGuid().ToString().Replace(StringTable.YmrNjh9vkR9(69476), "");


                ShowLog(StringTable.YmrNjh9vkR9(91348));
                ComFunction.HashString(totalHashTbSign);

                // Records the classification chosen by GetCertSKID from the certificate's
                // selector-2 field.
                WriteXmlSection(tbFileStream, StringTable.YmrNjh9vkR9(3429636), GetCertSKID());


                // Second dispatch on the same type. On Encrypt it calls GetEncryptSK again, now
                // with realFile. This deletes and rewrites the GXE file, so the second Base64
                // block below comes from this encryption, while the first block came from the
                // attachment encryption.
                if (signValueType == Convert.ToInt16(NorvoBex.AlvorioCAType.EpFileSignValueType.Unknow))
                {
                    ShowLog(StringTable.YmrNjh9vkR9(3429552));
                    return StringTable.YmrNjh9vkR9(92068);
                }
                else if (signValueType == Convert.ToInt16(NorvoBex.AlvorioCAType.EpFileSignValueType.NoEncrypt))
                {
                    return CreateLastTBFileNoEnCryt(attachFiles, zipFileTbFile, signDN, useHashFlag, uLoginName, PCMacAddr, OrgName, UnifiedCode, owner, unifiedcode_no, owner_no);
                }
                else if (signValueType == Convert.ToInt16(NorvoBex.AlvorioCAType.EpFileSignValueType.Encrypt))
                {
                    encSyncSymKey = GetEncryptSK(realFile, signDN);
                    if (string.IsNullOrEmpty(encSyncSymKey))
                    {
                        ShowLog(StringTable.YmrNjh9vkR9(3429656));
                        return StringTable.YmrNjh9vkR9(92172);
                    }

                }
                else if (signValueType == Convert.ToInt16(NorvoBex.AlvorioCAType.EpFileSignValueType.SignNotEncrypt))
                {
                    ShowLog(StringTable.YmrNjh9vkR9(92292));
                    ShowLog(StringTable.YmrNjh9vkR9(3429598));
                    return StringTable.YmrNjh9vkR9(92172);

                }
                else if (signValueType == Convert.ToInt16(NorvoBex.AlvorioCAType.EpFileSignValueType.NoSignEncrypt))
                {
                    ShowLog(StringTable.YmrNjh9vkR9(92384));
                    ShowLog(StringTable.YmrNjh9vkR9(3429598));
                    return StringTable.YmrNjh9vkR9(92172);

                }

                // The key from the second encryption goes in its own section. For a type that fell
                // through both dispatches, it is empty.
                WriteXmlSection(tbFileStream, StringTable.YmrNjh9vkR9(3429682), encSyncSymKey);

                WriteUtf8(tbFileStream, StringTable.YmrNjh9vkR9(3429708));

                // The Base64 text is written between two markers, and a HashString digest of the
                // same text follows in its own section.
                string gxeStrBase64 = FileToBase64String(gxePath);
                tbFileStream.Write(System.Text.Encoding.UTF8.GetBytes(gxeStrBase64), 0, System.Text.Encoding.UTF8.GetByteCount(gxeStrBase64));
                WriteUtf8(tbFileStream, StringTable.YmrNjh9vkR9(3429742));

                WriteXmlSection(tbFileStream, StringTable.YmrNjh9vkR9(3429782), ComFunction.HashString(gxeStrBase64));

                WriteUtf8(tbFileStream, StringTable.YmrNjh9vkR9(94268));




                // Flushing before Close makes sure all sections reach disk before the progress bar
                // reports completion.
                tbFileStream.Flush();
                tbFileStream.Close();

                ShowLog(StringTable.YmrNjh9vkR9(94290));

                CABase.UpdateProgressBar(StringTable.YmrNjh9vkR9(94326), 95);

                CABase.UpdateProgressBar(StringTable.YmrNjh9vkR9(3405306), 100);
                return StringTable.YmrNjh9vkR9(11968);

            }
            catch (Exception ex)
            {
                // Logs the stack trace and message. Control then reaches the final return, which
                // gives the generic failure entry.
                ShowLog(StringTable.YmrNjh9vkR9(94826) + ex.StackTrace + StringTable.YmrNjh9vkR9(81380) + ex.Message);
            }

            return StringTable.YmrNjh9vkR9(70514);
        }

    }

}
