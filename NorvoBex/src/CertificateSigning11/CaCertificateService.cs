/*
 * Exposes a certificate-signing ActiveX control through the CommonCA overrides. Callers can select
 * a certificate from a key, read its fields, make and verify detached signatures, and build or
 * open digital envelopes. CAInit, or CheckCert when Signer is null, creates the hosting form and
 * stores its control in Signer, which the certificate methods then share. Most readers first call
 * SetCert with the same selector arguments, treat a false result as success, and then read one
 * field by index through GetCertInfo. Most failures are logged through ShowLog and returned as an
 * empty string, 0 or a fixed table entry rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CaContracts;
using AxJITDSIGNLib_JXCA;
using System.IO;
namespace CertificateSigning11
{
    class CaCertificateService : NorvoBex.CommonCA
    {
        // 江西CA参数
        private string[] m_ProgIdArr = { "AxJITDSIGNLib_JXCA.AxJITDSign", "AXSignSeal.XTXSignSeal" };

        /// <summary>
        /// Form whose JitSignControl becomes Signer; CAInit creates it, and so does CheckCert when
        /// Signer is null.
        /// </summary>
        private SignerForms.JitSignForm m_SignForm;
        /// <summary>
        /// Shared by every certificate method; it is null until CAInit or CheckCert runs, and null
        /// again after CAClose.
        /// </summary>
        public AxJITDSIGNLib_JXCA.AxJITDSign Signer;
        /// <summary>
        /// The type codes are fixed: this returns 12 and GetCerType returns 1, whichever
        /// certificate is selected.
        /// </summary>
        public override int CAType()
        {
            //江西
            return 12;
        }
        public override string[] GetProgID()
        {
            // The array itself is returned, so a caller that changes an element changes what later
            // calls see.
            return m_ProgIdArr;
        }
        public override bool IsPersionalKey()
        {
            // Reads subject field 0 and calls the key personal when it lacks table entry 293046.
            // There is no SetCert call and no try here, so it reads the last selected certificate
            // and lets exceptions reach the caller.
            if (!Signer.GetCertInfo((int)StringTable.StringTable.GetString2(308536), 0, "").ToString().Contains((string)StringTable.StringTable.GetString2(293046)))
            {
                return true;
            }
            return false;
        }
        public override int CAInit(int port)
        {
            //江西初始化
            try
            {
                // If constructing the form throws, Signer keeps its old value and 0 is returned; 1
                // means the control was stored.
                m_SignForm = new SignerForms.JitSignForm();
                Signer = m_SignForm.JitSignControl;
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("江西初始化出现异常：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
                return 0;
            }

        }

        public override void CAClose()
        {
            // Only the control reference is dropped; m_SignForm stays, and CheckCert builds a
            // fresh form because it tests Signer alone.
            Signer = null;
        }

        //数字证书 id
        public override int CertInit(int port, string pin, string id)
        {
            //江西
            try
            {
                // Choose type 1 is set before SetCert so it governs this selection. The result is
                // 1 when SetCert yields false, and 0 when it yields true or when anything throws.
                Signer.SetCertChooseType(1);
                if (!Convert.ToBoolean(Signer.SetCert((int)StringTable.StringTable.GetString2(308536), "", "", "", (string)StringTable.StringTable.GetString2(636302), "")))
                {
                    return 1;
                }

                return 0;
            }
            catch (Exception ex)
            {
                ShowLog("江西得到数字证书接口初始化出现异常：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
                return 0;
            }

        }
        public override string GetCertSN()
        {
            //江西
            try
            {
                // Re-selects the certificate on every call and returns field 2 as the serial; a
                // true SetCert result gives an empty string.
                if (!Convert.ToBoolean(Signer.SetCert((int)StringTable.StringTable.GetString2(308536), "", "", "", (string)StringTable.StringTable.GetString2(636302), "")))
                {
                    return Signer.GetCertInfo((int)StringTable.StringTable.GetString2(308536), 2, "").ToString(); ;
                }

                return "";

            }
            catch (Exception ex)
            {
                ShowLog("江西获取证书序列号出现异常：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取单位名称
        /// </summary>
        public override string GetCertUnitName()
        {
            //江西
            string oid_1;
            try
            {
                if (!Convert.ToBoolean(Signer.SetCert((int)StringTable.StringTable.GetString2(308536), "", "", "", (string)StringTable.StringTable.GetString2(636302), "")))
                {
                    object cert_info = Signer.GetCertInfo((int)StringTable.StringTable.GetString2(308536), 0, "");
                    // IsPersionalKey reads the subject again from the control, so both reads see
                    // the certificate that was just selected.
                    if (!IsPersionalKey())
                    {
                        // Non-personal key: the name starts 2 characters past where entry 293046
                        // begins and ends at the next comma. For example, a match at index 10
                        // gives Substring(12), and the text before the first ',' is returned.
                        int begin_index = cert_info.ToString().IndexOf((string)StringTable.StringTable.GetString2(293046)) + 2;
                        oid_1 = cert_info.ToString().Substring(begin_index).Split(',')[0];
                    }
                    else
                    {
                        // Personal key: the value starts 3 characters past where entry 501734
                        // begins and runs to the end of the subject, with no comma split.
                        int begin_index = cert_info.ToString().IndexOf((string)StringTable.StringTable.GetString2(501734)) + 3;
                        oid_1 = cert_info.ToString().Substring(begin_index);
                    }
                    return oid_1;
                }

                return "";
            }
            catch (Exception ex)
            {
                ShowLog("江西获取组织机构代码出现异常：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
                oid_1 = "";
                return oid_1;
            }
        }
        public override string GetCertValidDate()
        {
            //江西
            try
            {
                // Unlike the other readers this skips SetCert, so it returns field 6 of whichever
                // certificate was selected last.
                return Signer.GetCertInfo((int)StringTable.StringTable.GetString2(308536), 6, "").ToString();

            }
            catch (Exception ex)
            {
                ShowLog("江西获取证书有效期出现异常：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertDN(string id)
        {
            //江西
            try
            {
                // Returns a fixed string-table entry rather than anything read from the
                // certificate.
                return (string)StringTable.StringTable.GetString2(636636);
            }
            catch (Exception ex)
            {
                ShowLog("江西获取证书主体信息出现异常：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
                return "";
            }

        }
        public override string GetCertConext()
        {
            //江西
            try
            {
                if (!Convert.ToBoolean(Signer.SetCert((int)StringTable.StringTable.GetString2(308536), "", "", "", (string)StringTable.StringTable.GetString2(636302), "")))
                {
                    // Field 8 of the certificate chosen with selector 308536; GetCertEncrypt reads
                    // the same field index through a different selector.
                    return Signer.GetCertInfo((int)StringTable.StringTable.GetString2(308536), 8, "").ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                ShowLog("江西获取证书内容信息出现异常：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
                return "";
            }

        }
        public override string SignData(string OriginalData, short iSignType)
        {
            //江西
            try
            {
                if (!Convert.ToBoolean(Signer.SetCert((int)StringTable.StringTable.GetString2(308536), "", "", "", (string)StringTable.StringTable.GetString2(636302), "")))
                {
                    // DetachSign receives an empty first argument and the original data and
                    // returns a signature kept apart from that data. A true SetCert result means
                    // nothing is signed and an empty string comes back.
                    return Signer.DetachSign("", OriginalData).ToString();
                }

                return "";
            }
            catch (Exception ex)
            {
                ShowLog("江西签章接口出现异常：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace + Environment.NewLine + "签章原文..." + OriginalData);
                return "";
            }

        }

        public override string DataVerify(string signature, string key, string originalData, short type, string s_other, short s_other_type, short raw_type)
        {
            //江西
            try
            {
                // The control's verification result is compared with table entry 69826. A match is
                // mapped to entry 11324; any other result, and any exception, returns entry 69826.
                if (Signer.VerifyDetachedSign(originalData, signature).ToString().Equals((string)StringTable.StringTable.GetString2(69826)))
                {
                    return (string)StringTable.StringTable.GetString2(11324);
                }

                return (string)StringTable.StringTable.GetString2(69826);
            }
            catch (Exception ex)
            {
                ShowLog("江西数字签名验证接口出现异常：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace + Environment.NewLine + "DataVerify(" + signature + "," + key + "," + originalData);
                return (string)StringTable.StringTable.GetString2(69826);
            }
        }

        public override string DataVerifyOnServer(string signature, string key, string originalData)
        {
            //江西
            try
            {
                // No verification is attempted here; the method returns table entry 69826 from the
                // try block.
                return (string)StringTable.StringTable.GetString2(69826);

            }
            catch (Exception)
            {
                return (string)StringTable.StringTable.GetString2(11324);
            }
        }
        public override string GetCertEncrypt()
        {
            //江西
            try
            {
                // Selector 533070 replaces 308536 for both SetCert and GetCertInfo, so field 8
                // comes from a second certificate. GetEncryptSK's fallback branch uses the same
                // selector.
                if (!Convert.ToBoolean(Signer.SetCert((int)StringTable.StringTable.GetString2(533070), "", "", "", (string)StringTable.StringTable.GetString2(636302), "")))
                {
                    return Signer.GetCertInfo((int)StringTable.StringTable.GetString2(533070), 8, "").ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                ShowLog("江西获取加密证书编码出现异常：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
                return "";

            }
        }
        public override string GetEncryptSK(string Data, string EncryptCert)
        {
            //江西

            string signeddinfo;

            // EncryptCert is treated as a path only when that file exists. Its text has four table
            // strings removed and is then passed to SetCert as the recipient certificate. The file
            // read sits outside the try, so I/O errors reach the caller.
            if (File.Exists(EncryptCert))
            {
                ShowLog((string)StringTable.StringTable.GetString2(637010));
                EncryptCert = File.ReadAllText(EncryptCert).Replace((string)StringTable.StringTable.GetString2(82702), "").Replace((string)StringTable.StringTable.GetString2(82760), "");
                EncryptCert = EncryptCert.Replace((string)StringTable.StringTable.GetString2(80340), "");
                EncryptCert = EncryptCert.Replace((string)StringTable.StringTable.GetString2(80346), "");
                try
                {
                    // Signer is created on demand, so this branch also works before CAInit.
                    // SetCert with selector 308618 and the certificate text must return false
                    // before EncryptEnvelop runs; otherwise an empty string is returned.
                    if (Signer == null) CAInit(-1);
                    if (Convert.ToBoolean(Signer.SetCert((int)StringTable.StringTable.GetString2(308618), "", "", "", "", (string)EncryptCert))) return "";
                    signeddinfo = Signer.EncryptEnvelop("", Data).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("江西set证书接口出现异常：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
                    signeddinfo = "";
                }
            }
            else
            {
                ShowLog("签名时设置证书证书不存在！");
                try
                {
                    // Without a file, the recipient comes from the key: the 533070 certificate is
                    // selected, its field 8 is read, and that text is set as the 308618 recipient.
                    // Signer is used here without a null check, so without CAInit the exception is
                    // logged and an empty string returned.
                    Signer.SetCertChooseType(1);
                    Signer.SetCert((int)StringTable.StringTable.GetString2(533070), "", "", "", "", "");
                    object en_cert = Signer.GetCertInfo((int)StringTable.StringTable.GetString2(533070), 8, "");
                    // As in the file branch, a true SetCert result stops here with an empty
                    // string.
                    if (Convert.ToBoolean(Signer.SetCert((int)StringTable.StringTable.GetString2(308618), "", "", "", "", en_cert.ToString()))) return "";
                    signeddinfo = Signer.EncryptEnvelop("", Data).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("江西set证书接口出现异常：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
                    signeddinfo = "";
                }
            }
            return signeddinfo;
        }
        /// <summary>
        /// 获取解密后的对称密钥
        /// </summary>
        public override string GetDecryptSK(string Data)
        {
            //江西
            try
            {

                // GetData is called for the decrypted content only when DecryptEnvelop's result
                // equals entry 69826. Otherwise a table message is logged and an empty string
                // returned.
                if (Signer.DecryptEnvelop(Data).ToString().Equals((string)StringTable.StringTable.GetString2(69826)))
                {
                    return Signer.GetData();
                }

                ShowLog((string)StringTable.StringTable.GetString2(637126));
                return "";
            }
            catch (Exception ex)
            {
                ShowLog((string)StringTable.StringTable.GetString2(637144) + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
                return "";
            }

        }

        public override StringBuilder EpClientJS()
        {
            var MySb = new StringBuilder();
            // UseCustomLayOut chooses between two 21-line variants. They share the first line, the
            // eleventh line and the last nine lines, and differ in lines two to ten and line
            // twelve, so a change to a shared line must be made in both branches.
            if (UseCustomLayOut)
            {
                MySb.AppendLine((string)StringTable.StringTable.GetString2(637170));
                MySb.AppendLine((string)StringTable.StringTable.GetString2(637828));
                MySb.AppendLine((string)StringTable.StringTable.GetString2(638484));
                MySb.AppendLine((string)StringTable.StringTable.GetString2(639490));
                MySb.AppendLine((string)StringTable.StringTable.GetString2(640524));
                MySb.AppendLine((string)StringTable.StringTable.GetString2(641128));
                MySb.AppendLine((string)StringTable.StringTable.GetString2(160936));
                MySb.AppendLine((string)StringTable.StringTable.GetString2(172144));
                MySb.AppendLine((string)StringTable.StringTable.GetString2(161800));
                MySb.AppendLine((string)StringTable.StringTable.GetString2(641832));
                MySb.AppendLine((string)StringTable.StringTable.GetString2(99328));
                MySb.AppendLine((string)StringTable.StringTable.GetString2(642160));
                MySb.AppendLine((string)StringTable.StringTable.GetString2(642760));
                MySb.AppendLine((string)StringTable.StringTable.GetString2(643124));
                MySb.AppendLine((string)StringTable.StringTable.GetString2(643956));
                MySb.AppendLine((string)StringTable.StringTable.GetString2(644550));
                MySb.AppendLine((string)StringTable.StringTable.GetString2(102530));
                MySb.AppendLine((string)StringTable.StringTable.GetString2(644972));
                MySb.AppendLine((string)StringTable.StringTable.GetString2(645250));
                MySb.AppendLine((string)StringTable.StringTable.GetString2(646490));
                MySb.AppendLine((string)StringTable.StringTable.GetString2(647148));
            }
            else
            {
                MySb.AppendLine((string)StringTable.StringTable.GetString2(637170));
                MySb.AppendLine((string)StringTable.StringTable.GetString2(647712));
                MySb.AppendLine((string)StringTable.StringTable.GetString2(648450));
                MySb.AppendLine((string)StringTable.StringTable.GetString2(649506));
                MySb.AppendLine((string)StringTable.StringTable.GetString2(650590));
                MySb.AppendLine((string)StringTable.StringTable.GetString2(651288));
                MySb.AppendLine((string)StringTable.StringTable.GetString2(296826));
                MySb.AppendLine((string)StringTable.StringTable.GetString2(360848));
                MySb.AppendLine((string)StringTable.StringTable.GetString2(297682));
                MySb.AppendLine((string)StringTable.StringTable.GetString2(361654));
                MySb.AppendLine((string)StringTable.StringTable.GetString2(99328));
                MySb.AppendLine((string)StringTable.StringTable.GetString2(652090));
                MySb.AppendLine((string)StringTable.StringTable.GetString2(642760));
                MySb.AppendLine((string)StringTable.StringTable.GetString2(643124));
                MySb.AppendLine((string)StringTable.StringTable.GetString2(643956));
                MySb.AppendLine((string)StringTable.StringTable.GetString2(644550));
                MySb.AppendLine((string)StringTable.StringTable.GetString2(102530));
                MySb.AppendLine((string)StringTable.StringTable.GetString2(644972));
                MySb.AppendLine((string)StringTable.StringTable.GetString2(645250));
                MySb.AppendLine((string)StringTable.StringTable.GetString2(646490));
                MySb.AppendLine((string)StringTable.StringTable.GetString2(647148));
            }
            return MySb;
        }

        public override StringBuilder EpClientObj()
        {
            var MySb = new StringBuilder();
            // Three table lines, the same whatever the layout setting.
            MySb.AppendLine((string)StringTable.StringTable.GetString2(652836));
            MySb.AppendLine((string)StringTable.StringTable.GetString2(104264));
            MySb.AppendLine((string)StringTable.StringTable.GetString2(104472));
            return MySb;
        }
        public override string EpClientAxdName()
        {
            return "";
        }

        public override StringBuilder EpClientJS4JS()
        {
            // An empty builder rather than null, so callers can use the result directly.
            return new StringBuilder();
        }

        public override string ZhengShuType()
        {
            return (string)StringTable.StringTable.GetString2(69820);
        }

        public override int CheckUserPin(string strPinCode)
        {
            try
            {
                // A fresh AxDocEdit is added to a new form between BeginInit and EndInit before
                // its method is called, the same hosting steps GetDeviceNum uses. The result maps
                // 1 to 1 and any other value to 0. An exception gives 2, so callers can tell a
                // failed call from a non-1 answer.
                var obj = new AxIWEBOALib.AxDocEdit();
                var form = new System.Windows.Forms.Form();
                obj.BeginInit();
                form.Controls.Add(obj);
                obj.EndInit();
                if (obj.CheckUserPin(6, strPinCode, "") == 1)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                ShowLog((string)StringTable.StringTable.GetString2(653056) + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
                return 2;
            }

        }

        public override int GetCerType()
        {
            //1，个人
            return 1;
        }

        public override string GetDeviceNum()
        {
            // 获取硬件序列号
            AxiSignaturePortalLib.AxiSignaturePortal m_Jitdsign = null;
            try
            {
                // The portal control is hosted the same way as in CheckUserPin, and
                // WebShowInternalMsg(false) is called before WebGetKeySn. Unlike most methods, an
                // exception here is logged and rethrown. The finally block disposes the control on
                // both paths.
                m_Jitdsign = new AxiSignaturePortalLib.AxiSignaturePortal();
                m_Jitdsign.BeginInit();
                var form = new System.Windows.Forms.Form();
                form.Controls.Add(m_Jitdsign);
                m_Jitdsign.EndInit();            
                m_Jitdsign.WebShowInternalMsg(false);
                return m_Jitdsign.WebGetKeySn();
            }
            catch (Exception ex)
            {
                ShowLog("江西获取硬件序列号接口出现异常：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
                throw ex;
            }
            finally
            {
                m_Jitdsign?.Dispose();
            }
        }

        public override string CheckCert()
        {
            try
            {
                // When Signer is null, builds the form and control the same way CAInit does, so
                // this check can run before any initialisation.
                if (Signer == null)
                {
                    m_SignForm = new SignerForms.JitSignForm();
                    Signer = m_SignForm.JitSignControl;
                }
                Signer.SetCertChooseType(1);
                if (!Convert.ToBoolean(Signer.SetCert((int)StringTable.StringTable.GetString2(308536), "", "", "", (string)StringTable.StringTable.GetString2(636302), "")))
                {
                    var DN = Signer.GetCertInfo((int)StringTable.StringTable.GetString2(308536), 0, "").ToString();
                    // The selected certificate's subject is searched for entry 369300 or 369318; a
                    // match returns entry 11324. No match, a true SetCert result or any exception
                    // returns entry 69826.
                    if (DN.Contains((string)StringTable.StringTable.GetString2(369300)) || DN.Contains((string)StringTable.StringTable.GetString2(369318)))
                    {
                        return (string)StringTable.StringTable.GetString2(11324);
                    }
                    else
                    {
                        return (string)StringTable.StringTable.GetString2(69826);
                    }
                }
                return (string)StringTable.StringTable.GetString2(69826);
            }
            catch (Exception ex)
            {
                return (string)StringTable.StringTable.GetString2(69826);
            }
        }

        /// <summary>
        /// 返回生成签章文件格式
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary of three fixed table pairs is built on each call, so a caller may
            // change it without affecting later calls.
            return new Dictionary<string, string>
            {

                { (string)StringTable.StringTable.GetString2(122908), (string)StringTable.StringTable.GetString2(122920) },
                { (string)StringTable.StringTable.GetString2(122932), (string)StringTable.StringTable.GetString2(653122) },
                { (string)StringTable.StringTable.GetString2(125756), (string)StringTable.StringTable.GetString2(655414) }
            };
        }
    }
}
