/*
 * Adapts a certificate-collection COM component to the CommonCA contract. It finds a signing
 * certificate and an encryption certificate on the local device by key usage and configured
 * issuer. Those certificates are then used to sign, verify, wrap and unwrap session keys and
 * report certificate details. A single collection object is created in CAInit (or lazily in
 * DataVerify) and reconfigured on every load, so CAInit must run before any load method. Detail
 * getters load the signing certificate only when the cached field is null, while signing, content
 * and key calls reload every time. The remaining members return fixed values or browser markup,
 * and device and PIN queries go through separate COM components.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using log4net;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Configuration;
using CaContracts;
using NorvoBex;
using HSICCERTXLib;
using EpCertToolLib;
using System.Diagnostics;

namespace CertificateBridge38
{
    class CertificateProvider13 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Cached signing certificate chosen by LoadSignCertificate. It is null until a load
        /// succeeds and again after CAClose, which is the condition the lazy getters test.
        /// </summary>
        CertificateX m_pCertSign = null;
        /// <summary>
        /// Cached encryption certificate chosen by LoadEncryptCertificate. It is cleared by CAClose
        /// in the same way.
        /// </summary>
        CertificateX m_pCertEnc = null;
        /// <summary>
        /// One collection shared by both certificate searches. Each load overwrites its filter
        /// properties, so the last load's filters stay on it. It is null before CAInit and after
        /// CAClose, and then the load methods throw inside their try blocks and return false.
        /// </summary>
        CertificateCollectionX m_pCertColX = null;
        /// <summary>
        /// GetProgID hands out this same array instance, so a caller that writes into it changes
        /// what later callers see.
        /// </summary>
        string[] ProgID = {"", ""};

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 296;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int p_nCAType)
        {
            try
            {
                // If creating the COM collection throws, the error is logged and 0 is returned.
                // p_nCAType is not read.
                this.m_pCertColX = new CertificateCollectionX();
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("CAInit:" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return ProgID;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // After this, both load methods fail (their exceptions are caught) until CAInit
            // creates a new collection. DataVerify is the exception because it recreates the
            // collection itself.
            this.m_pCertColX = null;
            this.m_pCertSign = null;
            this.m_pCertEnc = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetIssuer()
        {
            // A missing or empty SignIssuer setting falls back to the built-in name. Both
            // certificate loads and the generated browser script use this value as their issuer
            // filter.
            string strIssuer = ConfigurationManager.AppSettings["SignIssuer"];
            if (string.IsNullOrEmpty(strIssuer))
            {
                strIssuer = "XSST CA";
            }

            return strIssuer;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Boolean LoadSignCertificate()
        {
            CertificateX pActiveCert = null;
            int nContent = -1;
            try
            {
                // Every filter is set again before Load so the search uses the signing criteria,
                // not whatever an earlier encryption load left on the shared collection.
                this.m_pCertColX.Quiet = 1;
                this.m_pCertColX.CryptoInterface = 3; //BCL_DIRECTCSP
                this.m_pCertColX.ProviderModuleName = "3002";
                this.m_pCertColX.CF_KeyUsage = 32; //签名，CF_KU_NonRepudiation
                this.m_pCertColX.CF_Issuer_Contains = this.GetIssuer();
                // The result is treated as a match count. A value of 0 fails, 1 takes the only
                // certificate without prompting, and any other value, negatives included, opens
                // the selection dialog.
                nContent = this.m_pCertColX.Load();

                if (nContent == 0)
                {
                    return false;
                }
                else if (nContent == 1)
                {
                    pActiveCert = this.m_pCertColX.GetAt(0);
                    pActiveCert.Quiet = 1;
                    this.m_pCertSign = pActiveCert;
                    return true;
                }
                else
                {
                    // If the dialog yields no certificate, the next line throws and the catch
                    // returns false. In that case the previously cached m_pCertSign is left in
                    // place.
                    pActiveCert = this.m_pCertColX.SelectCertificateDialog();
                    pActiveCert.Quiet = 1;
                    this.m_pCertSign = pActiveCert;
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Boolean LoadEncryptCertificate()
        {
            CertificateX pActiveCert = null;
            int nContent = -1;
            try
            {
                this.m_pCertColX.Quiet = 1; ;
                this.m_pCertColX.CryptoInterface = 3; //BCL_DIRECTCSP
                this.m_pCertColX.ProviderModuleName = "3002";
                this.m_pCertColX.CF_KeyUsage = 16; //加密，CF_KU_KeyEncipherment
                this.m_pCertColX.CF_Issuer_Contains = this.GetIssuer();
                // Same sequence as LoadSignCertificate, differing only in the key-usage filter and
                // in storing the result in m_pCertEnc.
                nContent = this.m_pCertColX.Load();

                if (nContent == 0)
                {
                    return false;
                }
                else if (nContent == 1)
                {
                    pActiveCert = this.m_pCertColX.GetAt(0);
                    pActiveCert.Quiet = 1;
                    this.m_pCertEnc = pActiveCert;
                    return true;
                }
                else
                {
                    pActiveCert = this.m_pCertColX.SelectCertificateDialog();
                    pActiveCert.Quiet = 1;
                    this.m_pCertEnc = pActiveCert;
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int istrusted, string certBase64, string certpin)
        {
            try
            {
                // The && short-circuits, so a failed signing load skips the encryption load. If
                // signing succeeds but encryption fails, 0 is returned while m_pCertSign stays
                // set. None of the three parameters are read.
                if (LoadSignCertificate() && LoadEncryptCertificate())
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
                ShowLog("CertInit:" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // The load runs only when nothing is cached. If it fails, the field stays null,
                // the next line throws, and the caller gets an empty string after logging.
                if (this.m_pCertSign == null)
                {
                    this.LoadSignCertificate();
                }

                return this.m_pCertSign.SerialNumber;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertSN:" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                if (this.m_pCertSign == null)
                {
                    this.LoadSignCertificate();
                }

                // Uses the same lazy pattern, but errors are written through WriteLog at error
                // level instead of ShowLog.
                return this.m_pCertSign.FriendlyName;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "GetCertUnitName:" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                if (this.m_pCertSign == null)
                {
                    this.LoadSignCertificate();
                }

                // Returns the expiry exactly as the component formats it; no date parsing happens
                // here.
                return this.m_pCertSign.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertValidDate:" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string strSubject)
        {
            try
            {
                if (this.m_pCertSign == null)
                {
                    this.LoadSignCertificate();
                }

                // Returns the Issuer property of the signing certificate; strSubject is not read.
                return this.m_pCertSign.Issuer;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertValidDate:" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                // Unlike the getters above, this reloads on every call, so several matching
                // certificates bring up the dialog each time. If the reload fails, its false
                // result is ignored and any earlier cached certificate is still used.
                this.LoadSignCertificate();
                return this.m_pCertSign.Content;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertConext:" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                return "";

            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string strPlainText, short nAlgID)
        {
            try
            {
                // Reloads the same way as GetCertConext. nAlgID is not read, and the component's
                // PKCS1String result is returned unchanged. On failure the plaintext is appended
                // to the log entry.
                this.LoadSignCertificate();
                return this.m_pCertSign.PKCS1String(strPlainText);
            }
            catch (Exception ex)
            {
                ShowLog("SignData:" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace + "\r\n" + strPlainText);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string strPlainText, string strCert, string strSign, short nAlgID, string strMac, short nOItem, short nRItem)
        {
            try
            {
                // Recreating the collection lets verification run even without CAInit or after
                // CAClose. The collection is only needed to build a certificate object from
                // strCert.
                if (m_pCertColX == null)
                    m_pCertColX = new CertificateCollectionX();
                CertificateX pVerifyCert = this.m_pCertColX.CreateCertificateBase64(strCert);
                // The verify result is compared as text. Only "1" yields "T"; every other result,
                // and any exception, yields "1". nAlgID, strMac, nOItem and nRItem are not read.
                if (pVerifyCert.PKCS1Verify(strSign, strPlainText).ToString() == "1")
                {
                    return "T";
                }
                else
                {
                    return "1";
                }
            }
            catch (Exception ex)
            {
                ShowLog("DataVerify:" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace + "\r\n" + strPlainText + "\r\n" + strCert + "\r\n" + strSign);
                return "1";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string strPlainText, string strCert, string strSign)
        {
            // Returns "1" without examining any argument.
            return "1";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // Lazy load of the encryption certificate. If loading fails, the null dereference
                // is caught and an empty string is returned.
                if (this.m_pCertEnc == null)
                {
                    this.LoadEncryptCertificate();
                }

                return this.m_pCertEnc.Content;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertEncrypt:" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string strReaSK, string strCertPath)
        {
            string strEnpKey;
            // An existing file at strCertPath selects that file's certificate as the key
            // recipient. Otherwise the local encryption certificate is used. A null or empty path
            // makes File.Exists return false, so it takes the local path.
            if (System.IO.File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("Sec指定证书加密:");
                    // Strips the PEM header and footer and all line breaks to leave bare Base64
                    // for CreateCertificateBase64. For example, a file with a header, 64-character
                    // lines and a footer becomes one continuous string. The later \r and \n passes
                    // catch Unix or mixed line endings that the \r\n pass missed.
                    string strCert = System.IO.File.ReadAllText(strCertPath).Replace(@"-----BEGIN CERTIFICATE-----", "").Replace(@"-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    strCert = strCert.Replace("\r", "");
                    strCert = strCert.Replace("\n", "");
                    // m_pCertColX is used without a null check, so calling this before CAInit ends
                    // in the catch and returns an empty string.
                    CertificateX pFileCert = m_pCertColX.CreateCertificateBase64(strCert);
                    strEnpKey = pFileCert.PublicEncrypt(strReaSK);
                }
                catch (Exception ex)
                {
                    ShowLog("签章获取保护口令异常：" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                    strEnpKey = "";
                }
            }
            else
            {
                try
                {
                    ShowLog("Sec加密证书加密:");
                    // Reloads on each call. If the load fails, the earlier m_pCertEnc is used, or
                    // the null dereference is caught when nothing was cached.
                    this.LoadEncryptCertificate();
                    strEnpKey = this.m_pCertEnc.PublicEncrypt(strReaSK);
                }
                catch (Exception ex)
                {
                    ShowLog("签章获取保护口令异常：" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                    strEnpKey = "";
                }
            }

            // An empty string is the failure signal on both paths.
            return strEnpKey;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string strEncSk)
        {
            try
            {
                // Reloads the encryption certificate before decrypting with its private key. Any
                // failure is logged and returned as an empty string.
                this.LoadEncryptCertificate();
                return this.m_pCertEnc.PrivateDecrypt(strEncSk);
            }
            catch (Exception ex)
            {
                ShowLog("GetDecryptSK:" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                return "";
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder sbJs = new StringBuilder();

            // The issuer is inserted verbatim into the IssuerContain parameter of both VBScript
            // functions, so the browser control filters by the same issuer as the server-side
            // loads.
            string strIssuer = this.GetIssuer();

            {
                // ActiveSign reads epSignData, signs it with a newly created control, and writes
                // the signature, serial, subject and certificate text into epSignature, epCertSN,
                // epCertDN and epCertText. Encrypt wraps epPwd into epEncText and writes an empty
                // value there if any error was raised. The page must contain elements with these
                // IDs.
                sbJs.AppendLine(@"<script language='VBScript'>
Dim signOCX,encOCX

Function ActiveSign()
    Dim sbb

    sbb=document.getElementById(""epSignData"").value
    On Error Resume Next
    Set signOCX = CreateObject(""CEnvelopedData.CertCtrlX.1"")
    signOCX.CertXServerSignParameter = ""IssuerContain = " + strIssuer + @"""
    msgbox sbb
    call signOCX.PKCS1String(sbb)
    document.getElementById(""epSignature"").value=signOCX.SignData
    document.getElementById(""epCertSN"").value=signOCX.CertSN
    document.getElementById(""epCertDN"").value=signOCX.CertSubject
    document.getElementById(""epCertText"").value=signOCX.CertContext

    Set signOCX = Nothing
End Function

Function Encrypt()
    Dim sbb,ret1,ret2

    sbb=document.getElementById(""epPwd"").value
    
    On Error Resume Next
    Set encOCX = CreateObject(""CEnvelopedData.CertCtrlX.1"")
    encOCX.CertXServerSignParameter = ""IssuerContain = " + strIssuer + @"""
    ret1=encOCX.CertContext
    ret2=encOCX.PublicEncrypt(sbb)
    if Err.Number<>0 then
        document.getElementById(""epEncText"").value=""""
    else
        document.getElementById(""epEncText"").value=ret2
    end if
    Set encOCX = Nothing
End Function
</script>

<script event='OnOK' for='DialogCancel'>
    window_onunload()
</script>

");
            }

            return sbJs;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder sbOC = new StringBuilder();
            // Both tags share one class ID and codebase and are zero-sized, so they add no visible
            // UI. Their IDs match the global names declared in the EpClientJS script.
            sbOC.AppendLine(@"      <OBJECT ID='signOCX' CLASSID='CLSID:8348EAF0-A581-43D6-8FE5-8DC26CFA3123' codebase='cab/vbepointca_8_0_0_0.cab#version=8,0,0,0' width='0' height='0'></OBJECT>
      <OBJECT ID='encOCX' CLASSID='CLSID:8348EAF0-A581-43D6-8FE5-8DC26CFA3123' codebase='cab/vbepointca_8_0_0_0.cab#version=8,0,0,0' width='0' height='0'></OBJECT>
");

            return sbOC;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // No JavaScript variant is produced; callers receive an empty builder.
            StringBuilder sbJs = new StringBuilder();

            return sbJs;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return "CertX_BASE64";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string userPin)
        {
            AxIWEBOALib.AxDocEdit axIWebOffice2 = null;
            Form formOffice = null;
            try
            {
                // The control is placed on a Form between BeginInit and EndInit so it is sited and
                // initialised before CheckUserPin is called; the form is never shown.
                axIWebOffice2 = new AxIWEBOALib.AxDocEdit();
                formOffice = new Form();
                ((System.ComponentModel.ISupportInitialize)(axIWebOffice2)).BeginInit();
                formOffice.Controls.Add(axIWebOffice2);
                ((System.ComponentModel.ISupportInitialize)(axIWebOffice2)).EndInit();
                // The first argument is passed as is. A result of 1 is returned as 1, any other
                // result is returned unchanged, and an exception maps to 2.
                int iRet = axIWebOffice2.CheckUserPin(28, userPin, "");
                if(iRet == 1)
                {
                    return 1;
                }
                else
                {
                    return iRet;
                }

            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "CheckUserPin:" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                return 2;
            }
            finally
            {
                // Runs after every return and after the catch, closing the hidden form before
                // disposing the control. This releases the COM objects whatever the check
                // returned.
                if (formOffice != null)
                {
                    formOffice.Close();
                }
                if (axIWebOffice2 != null)
                {
                    axIWebOffice2.Dispose();
                }
            }
            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            CertXClass pcert = null;
            try
            {
                pcert = new CertXClass();
                // Creates a new component on each call and returns its device serial as text, or
                // an empty string after logging if the call throws.
                return pcert.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "CheckUserPin:" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                return "";
            }
            finally
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNumWithLic(string license)
        {
            CertXClass pcert = null;
            try
            {
                // license is not read, so this behaves exactly like GetDeviceNum.
                pcert = new CertXClass();
                return pcert.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "CheckUserPin:" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                return "";
            }
            finally
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDevCompany()
        {
            CertXClass pcert = null;
            try
            {
                pcert = new CertXClass();
                // Same pattern as GetDeviceNum, returning the Alvorio_GetDevCompany result as
                // text.
                return pcert.Alvorio_GetDevCompany(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "GetDevCompany:" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                return "";
            }
            finally
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            return false;
        }


        /// <summary>
        /// 获取抽象的电子印章信息
        /// 印章证书对象中必须包含以下键值
        /// 拥有者-OP_Unit
        /// 部门－OP_Dept
        /// 印章编号－SealID
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // Maps each generic key from the summary to the field name this provider uses for it;
            // for example, a lookup of SealID yields BARCODE. A new dictionary is built on every
            // call, so callers can change it without affecting later calls.
            const string Gove_OP_Unit = "SEALOPUNIT";
            const string Gove_OP_Dept = "SEALOPDEPT";
            const string Gove_SealID = "BARCODE";
            Dictionary<string, string> opinfo = new Dictionary<string, string> {{"OP_Unit", Gove_OP_Unit}, {"OP_Dept", Gove_OP_Dept}, {"SealID", Gove_SealID}};
            return opinfo;
        }
    }
}
