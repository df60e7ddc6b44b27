/*
 * Wraps a late-bound COM certificate client behind the CommonCA contract, so callers can read the
 * current certificate, sign, verify, encrypt and decrypt through one object. CAInit must run
 * first: it creates the client object in iTrusPTA and the collections, and filterCerts reads
 * certificates through that object. CertInit then picks the current certificate into CurCert.
 * Every certificate getter, SignData and the key-based branch of GetEncryptSK read that shared
 * CurCert. The class also emits HTML object tags and a JavaScript mirror of the same selection and
 * signing logic for a browser page. Separate helpers host ActiveX controls in a throwaway Form to
 * check a PIN and read a device serial.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.IO;
using System.Collections;

namespace NorvoBex.GXCA
{
    /// <summary>
    /// Most overrides catch every exception, log it with ShowLog and return a neutral value ("" or
    /// 0), so callers must treat an empty result as failure rather than expect an exception.
    /// </summary>
    internal class GXCAImp : CommonCA
    {
        string[] ProgIDS = new string[] { "Foxit.FoxitReaderSDKCtrl.3", "PTA.iTrusPTA.1" };//最后一个参数 VerifySignature 接口使用

        //发行者
        string[] ZtbDN = new string[] {
        "O=GuangXi Certificate Authority Ltd., OU=Technical and Service Dept., CN=GuangXi Enterprise Identity CA",
        "O=GuangXi Certificate Authority Ltd., OU=Technical and Service Dept., CN=GuangXi Individual Identity CA",
        "O=GuangXi Certificate Authority Ltd., OU=For Intranet Using, CN=Guangxi Individual CA for Intranet"
         };
        //CA公司
        object iTrusPTA;
        //当前可用证书
        object CurCert;
        /// <summary>
        /// Collection of recipient certificates used by the key-based encryption path;
        /// InitClientCert replaces it with a fresh collection holding only CurCert.
        /// </summary>
        object RecvCerts;
        /// <summary>
        /// Second collection; GetEncryptSK replaces it for the file-certificate path and sets it
        /// back to null afterwards.
        /// </summary>
        object RecvCerts2;

        public override int CAType()
        {
            return 7;
        }
        /// <summary>
        /// Returns the field array itself, so a caller that writes into it changes it for this
        /// instance.
        /// </summary>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        //取出当前机器上使用广西CA证书的证书列表
        private object[] filterCerts(string dateFlag)
        {

            // Collects the matching certificates into an untyped list; the caller receives
            // object[] and must keep using reflection on each element.
            ArrayList certs = new ArrayList();

            // MyCertificates is read from iTrusPTA, so this throws if CAInit has not created that
            // object yet.
            object myCerts = iTrusPTA.GetType().InvokeMember("MyCertificates", System.Reflection.BindingFlags.GetProperty, null, iTrusPTA, null);
            int count = System.Convert.ToInt32(myCerts.GetType().InvokeMember("Count", System.Reflection.BindingFlags.GetProperty, null, myCerts, null));

            DateTime now = DateTime.Now;
            if (count > 0)
            {
                // The COM collection is indexed from 1 to Count inclusive, not from 0.
                for (int i = 1; i <= count; i++)
                {
                    object cert = myCerts.GetType().InvokeMember("Item", System.Reflection.BindingFlags.GetProperty, null, myCerts, new object[] { i });
                    // The issuer is lowercased before the substring search, so the match ignores
                    // letter case in the issuer text.
                    if (cert.GetType().InvokeMember("Issuer", System.Reflection.BindingFlags.GetProperty, null, cert, null).ToString().ToLower().IndexOf("guangxi") > 0)
                    {

                        object tempVF = cert.GetType().InvokeMember("ValidFrom", System.Reflection.BindingFlags.GetProperty, null, cert, null);
                        object tempVT = cert.GetType().InvokeMember("ValidTo", System.Reflection.BindingFlags.GetProperty, null, cert, null);
                        // Convert.ToDateTime throws if the COM property returns something it
                        // cannot parse; the exception propagates to the caller of filterCerts.
                        DateTime validFrom = System.Convert.ToDateTime(tempVF);
                        DateTime validTo = System.Convert.ToDateTime(tempVT);
                        // The flag is a string: "0" keeps every matching issuer, "1" keeps
                        // certificates valid now, "2" keeps those valid now and within 30 days of
                        // expiry, "3" keeps those not yet valid or already expired, and any other
                        // value keeps everything.
                        switch (dateFlag)
                        {
                            case "0":
                                certs.Add(cert);
                                // continue moves to the next certificate once one is added, so no
                                // case adds the same certificate twice.
                                continue;
                            case "1":
                                if (validFrom < now && now < validTo)
                                {
                                    certs.Add(cert);
                                    continue;
                                }
                                break;
                            case "2":
                                // Example: a certificate expiring in 10 days passes, since its
                                // expiry minus 30 days lies in the past; one expiring in 40 days
                                // fails.
                                if (validTo.AddDays(-30) < now && now < validTo)
                                {
                                    certs.Add(cert);
                                    continue;
                                }
                                break;
                            case "3":
                                // The comparisons are strict, so a certificate whose start or end
                                // equals the current instant counts as neither valid under "1" nor
                                // out of range under "3".
                                if (now < validFrom || validTo < now)
                                {
                                    certs.Add(cert);
                                    continue;
                                }
                                break;
                            default:
                                certs.Add(cert);
                                break;
                        }
                    }
                }
            }
            return certs.ToArray();
        }

        //初始化设备证书
        private Boolean InitClientCert()
        {
            // A new collection is created on every call, so the recipient set always ends up
            // holding at most the one certificate chosen here.
            RecvCerts = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("66F50F46-70A0-4A05-BD5E-FBCC0F9641EC")));
            // Flag "0" applies no date filter, so an expired certificate can still be chosen.
            object[] AllCerts = filterCerts("0");
            // More than two matching certificates is treated as failure, leaving CurCert as it
            // was.
            if (AllCerts.Length > 2)
            {
                return false;
            }
            if (AllCerts.Length == 2)
            {
                //两把锁，取有效期较长的
                DateTime d0 = System.Convert.ToDateTime(AllCerts[0].GetType().InvokeMember("ValidTo", System.Reflection.BindingFlags.GetProperty, null, AllCerts[0], null));
                DateTime d1 = System.Convert.ToDateTime(AllCerts[1].GetType().InvokeMember("ValidTo", System.Reflection.BindingFlags.GetProperty, null, AllCerts[1], null));
                // Ties go to the second certificate, since d0 > d1 is false when both expiry times
                // are equal.
                if (d0 > d1) CurCert = AllCerts[0];
                else CurCert = AllCerts[1];
                // The chosen certificate becomes the only recipient used later by GetEncryptSK's
                // key branch.
                RecvCerts.GetType().InvokeMember("add", System.Reflection.BindingFlags.InvokeMethod, null, RecvCerts, new object[] { CurCert });
                return true;
            }
            else if (AllCerts.Length == 1)
            {
                CurCert = AllCerts[0];
                RecvCerts.GetType().InvokeMember("add", System.Reflection.BindingFlags.InvokeMethod, null, RecvCerts, new object[] { CurCert });
                return true;
            }
            // With no matching certificate the method returns false without touching CurCert, so
            // an earlier selection stays in place.
            return false;
        }

        /// <summary>
        /// The CAType argument is not read; this only creates the COM objects and reports 1 on
        /// success or 0 if either class cannot be created.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                Type clientType = Type.GetTypeFromCLSID(new Guid("1E0DFFCF-27FF-4574-849B-55007349FEDA"));
                // Both recipient collections are created from the same class identifier that
                // InitClientCert and GetEncryptSK use.
                Type certType = Type.GetTypeFromCLSID(new Guid("66F50F46-70A0-4A05-BD5E-FBCC0F9641EC"));
                iTrusPTA = Activator.CreateInstance(clientType);//读证书信息
                RecvCerts = Activator.CreateInstance(certType);//签名、验证、加密
                RecvCerts2 = Activator.CreateInstance(certType);//解密
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("GXCA驱动初始化异常：" + ex.Message + Environment.NewLine + "GXCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override void CAClose()
        {
            // Dropping the references makes every later call that uses iTrusPTA or the collections
            // fail until CAInit runs again; CurCert is not cleared.
            iTrusPTA = null; RecvCerts = null; RecvCerts2 = null;
        }

        /// <summary>
        /// Both certificate arguments and CertType are ignored; success depends only on
        /// InitClientCert finding one or two matching certificates.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                if (InitClientCert())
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
                ShowLog("GXCA证书初始化异常：" + ex.Message + Environment.NewLine + "GXCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                // Before a successful CertInit, CurCert is null, so the getters in this block
                // throw, log and return "".
                return CurCert.GetType().InvokeMember("SerialNumber", System.Reflection.BindingFlags.GetProperty, null, CurCert, null).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("GXCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "GXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                return CurCert.GetType().InvokeMember("CommonName", System.Reflection.BindingFlags.GetProperty, null, CurCert, null).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("GXCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "GXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }

        public override string GetCertValidDate()
        {

            try
            {
                // The date goes through a round trip through DateTime and is formatted with the
                // current culture's default pattern.
                DateTime d = System.Convert.ToDateTime(CurCert.GetType().InvokeMember("ValidTo", System.Reflection.BindingFlags.GetProperty, null, CurCert, null));
                return d.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("GXCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "GXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// WhichDN is not read; the first entry of ZtbDN is returned for every argument, and the
        /// catch can only fire if that array access fails.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                return ZtbDN[0];
            }
            catch (Exception ex)
            {
                ShowLog("GXCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "GXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                // Returns the same encoded certificate as GetCertEncrypt, because both call
                // GetEncodedCert with argument 2 on CurCert.
                return CurCert.GetType().InvokeMember("GetEncodedCert", System.Reflection.BindingFlags.InvokeMethod, null, CurCert, new object[] { 2 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("GXCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "GXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// nDigest is ignored; the signing call always passes 0x04 to SignMessage on CurCert.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                return CurCert.GetType().InvokeMember("SignMessage", System.Reflection.BindingFlags.InvokeMethod, null, CurCert, new Object[] { strData, 0x04 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("GXCA签名异常：" + ex.Message + Environment.NewLine + "GXCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Only strOrgData, strCer and StrDs are used; the digest, address, port and server flags
        /// have no effect.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // VerifySignature is called on iTrusPTA, so this needs CAInit but not CertInit.
                object signer = iTrusPTA.GetType().InvokeMember("VerifySignature", System.Reflection.BindingFlags.InvokeMethod, null, iTrusPTA, new Object[] { strOrgData, StrDs, 0x01 });
                // CR and LF are stripped from both sides, so a certificate wrapped over several
                // lines still compares equal to its single-line form.
                if (signer != null && signer.GetType().InvokeMember("GetEncodedCert", System.Reflection.BindingFlags.InvokeMethod, null, signer, new object[] { 2 }).ToString().Replace("\r", "").Replace("\n", "") == strCer.Replace("\r", "").Replace("\n", ""))
                {
                    return "1";
                }
                else
                {
                    // "0" covers both a null signer and a certificate mismatch; the catch also
                    // returns "0", so callers cannot tell a bad signature from an error.
                    return "0";
                }
            }
            catch (Exception ex)
            {
                ShowLog("GXCA验签异常：" + ex.Message + Environment.NewLine + "GXCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// Returns the opposite codes to DataVerify: "0" when the signer matches Cer and "1" on
        /// mismatch or error.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Creates the client lazily, so this method can run without CAInit; the created
                // object stays in iTrusPTA for later calls.
                if (iTrusPTA == null)
                {
                    Type clientType = Type.GetTypeFromCLSID(new Guid("1E0DFFCF-27FF-4574-849B-55007349FEDA"));
                    iTrusPTA = Activator.CreateInstance(clientType);//读证书信息
                }
                object signer = iTrusPTA.GetType().InvokeMember("VerifySignature", System.Reflection.BindingFlags.InvokeMethod, null, iTrusPTA, new Object[] { OrgDate, Ds, 0x01 });
                if (signer != null && signer.GetType().InvokeMember("GetEncodedCert", System.Reflection.BindingFlags.InvokeMethod, null, signer, new object[] { 2 }).ToString().Replace("\r", "").Replace("\n", "") == Cer.Replace("\r", "").Replace("\n", ""))
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            catch (Exception ex)
            {
                // Logs through WriteLog at error level instead of ShowLog used by the other
                // methods.
                WriteLog(CABase.LogLevel.Error, "GXCA服务器验签异常：" + ex.Message + Environment.NewLine + "GXCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }

        }

        /// <summary>
        /// Shares its result with GetCertConext; only the log message on failure differs.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                return CurCert.GetType().InvokeMember("GetEncodedCert", System.Reflection.BindingFlags.InvokeMethod, null, CurCert, new object[] { 2 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("GXCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "GXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// Chooses the recipient by whether strCertPath names an existing file: a file certificate
        /// wins, otherwise the certificate on the key selected by InitClientCert is used.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {

            if (File.Exists(strCertPath))
            {
                this.ShowLog("\tGXCA使用软证书加密");
                // Only the PEM header and footer lines are removed; the remaining line breaks are
                // passed on unchanged to CreateFromStream.
                string certBase64 = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                try
                {
                    Type certType = Type.GetTypeFromCLSID(new Guid("66F50F46-70A0-4A05-BD5E-FBCC0F9641EC"));
                    // A fresh collection is built per call, so earlier recipients never leak into
                    // this encryption.
                    RecvCerts2 = Activator.CreateInstance(certType);

                    //BEGIN加密
                    object oCert = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("D8E0863D-7643-4553-89AD-A4EBCCDAA710")));

                    // The certificate object is loaded from the base64 text before it can be added
                    // as a recipient.
                    oCert.GetType().InvokeMember("CreateFromStream", System.Reflection.BindingFlags.InvokeMethod, null, oCert, new Object[] { certBase64 });
                    RecvCerts2.GetType().InvokeMember("Add", System.Reflection.BindingFlags.InvokeMethod, null, RecvCerts2, new Object[] { oCert });
                    return RecvCerts2.GetType().InvokeMember("EncryptMessage", System.Reflection.BindingFlags.InvokeMethod, null, RecvCerts2, new object[] { strData, 0x04 }).ToString();
                    //END加密
                }
                catch (Exception ex)
                {
                    ShowLog("GXCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "GXCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
                finally
                {
                    // Runs after the return value has been computed, so the collection is released
                    // on both success and failure.
                    RecvCerts2 = null;
                }
            }
            else
            {
                this.ShowLog("\tGXCA使用CA锁加密");
                try
                {
                    // The boolean result is ignored; if no certificate is found, RecvCerts is
                    // still the fresh collection this call created, and any failure from
                    // EncryptMessage is caught below.
                    InitClientCert();
                    // Encrypts for exactly the one recipient InitClientCert added to RecvCerts.
                    return RecvCerts.GetType().InvokeMember("EncryptMessage", System.Reflection.BindingFlags.InvokeMethod, null, RecvCerts, new Object[] { strData, 0x04 }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("GXCA读Key加密异常：" + ex.Message + Environment.NewLine + "GXCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
        }

        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Decryption goes through iTrusPTA with flag 0x01, not through either recipient
                // collection.
                return iTrusPTA.GetType().InvokeMember("DecryptMessage", System.Reflection.BindingFlags.InvokeMethod, null, iTrusPTA, new Object[] { strData, 0x01 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("GXCA数据解密异常：" + ex.Message + Environment.NewLine + "GXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        //客户端动态加载活动
        public override StringBuilder EpClientObj()
        {
            // The object ids iTrusPTA and Ax are the names the script from EpClientJS looks up
            // with $$.
            StringBuilder html = new StringBuilder();
            // Uses the same class identifier as the client object CAInit creates.
            html.AppendLine("<object classid='clsid:1E0DFFCF-27FF-4574-849B-55007349FEDA' width='0' height='0' id='iTrusPTA'></object>");
            html.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' width='0' height='0' id='Ax'></object>");
            return html;
        }

        public override StringBuilder EpClientJS()
        {
            StringBuilder html = new StringBuilder();
            // Writes the three issuer names into a script array and declares page-level CurCert
            // and RecvCerts, which the script methods below share.
            html.AppendLine("var ZtbDN= new Array('" + ZtbDN[0] + "','" + ZtbDN[1] + "','" + ZtbDN[2] + "');"
                + "var CurCert;var RecvCerts;");
            // Mirrors the C# filterCerts, but the switch compares numeric flags and uses break
            // rather than continue; cases 1 to 3 still add a certificate at most once.
            html.AppendLine("function filterCerts(dateFlag){var m_certs=new Array();var iTrusPTA=$$('iTrusPTA');var t_Certs=iTrusPTA.MyCertificates;var now=new Date();if(parseInt(t_Certs.Count)>0){for(var j=1;j<=parseInt(t_Certs.Count);j++){var t_Issuer=t_Certs(j).Issuer;t_Issuer=t_Issuer.toLowerCase();if(t_Issuer.indexOf('guangxi')>0){var validFrom=new Date(t_Certs(j).validFrom);var validTo=new Date(t_Certs(j).validTo);switch(dateFlag){case 0:m_certs.push(t_Certs(j));break;case 1:if(validFrom<now&&now<validTo){m_certs.push(t_Certs(j))}break;case 2:if(JSDateAdd(validTo,-30)<now&&now<validTo){m_certs.push(t_Certs(j))}break;case 3:if(now<validFrom||validTo<now){m_certs.push(t_Certs(j))}break;default:m_certs.push(t_Certs(j));break}}}}return m_certs}");

            // Keeps the same selection rules as InitClientCert, but reports more than two or zero
            // certificates by calling ThrowEx instead of returning false.
            html.AppendLine("EpCaObj.prototype.InitClientCert=function(){RecvCerts=new ActiveXObject('PTA.Certificates');try{AllCerts=filterCerts(0)}catch(ex){ThrowEx('证书读取异常，请检查设备是否插好!')}if(AllCerts.length>2){ThrowEx('系统检测到您有多把锁，请只插入一把！')}else if(AllCerts.length==2){var d0=new Date(AllCerts[0].ValidTo);var d1=new Date(AllCerts[1].ValidTo);if(d0>d1)CurCert=AllCerts[0];else CurCert=AllCerts[1];RecvCerts.add(CurCert);return true}else if(AllCerts.length==1){CurCert=AllCerts[0];RecvCerts.add(CurCert);return true}else if(AllCerts.length<1){ThrowEx('证书读取异常，找不到可用的证书!')}}");
            // Each reader below copies its result into a page element whose id contains the
            // literal text [PID], then returns the same value.
            html.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = CurCert.SerialNumber; $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            html.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = CurCert.CommonName; $$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            html.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = CurCert.GetEncodedCert(2); $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            // EncCert, SignCert and CertSubjectKeyID all return CurCert.GetEncodedCert(2),
            // matching the C# certificate getters.
            html.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn = CurCert.GetEncodedCert(2); $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // Reads the serial with argument 4, the same call GetDeviceNum makes on its hosted
            // control.
            html.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('Ax').ReadSerial(4); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            html.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var rtn = CurCert.GetEncodedCert(2); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            html.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = $$('Ax').ReadSealInfo(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            // Date parts are joined without zero padding, so minute 7 appears as 7, not 07, unlike
            // the C# GetCertValidDate.
            html.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var d= new Date(CurCert.ValidTo); var rtn = d.getFullYear() + '-' + (d.getMonth() + 1) + '-' + d.getDate() + ' ' + d.getHours() + ':' + d.getMinutes() + ':' + d.getSeconds(); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            html.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ $$('Ax').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // Stores the original text in one element before signing and the signature in another,
            // using flag 0x04 as SignData does.
            html.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData; var rtn = CurCert.SignMessage(OrgData, 0x04); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Returns true whenever VerifySignature yields a defined value; the certificate
            // argument is not used.
            html.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return ($$('iTrusPTA').VerifySignature(OrgData, SinInfo, 0x01) != undefined)  }catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Re-selects the certificate before each encryption, as the key branch of GetEncryptSK
            // does.
            html.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{this.InitClientCert(); return RecvCerts.EncryptMessage(OrgData,0x04);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            html.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('iTrusPTA').DecryptMessage(JiaMiData,0x01);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            html.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return ZtbDN[0];}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Follows the same two attempts as CheckUserPin: first with 5 and an empty provider
            // name, then with 15 and a named provider.
            html.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ var rtn =  $$('iWebOA').CheckUserPin(5, pwd, ''); if(rtn ==1)return 1;rtn = $$('iWebOA').CheckUserPin(15, pwd, 'EnterSafe ePass3003 CSP v1.0'); return rtn ;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            return html;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Both script hooks here return empty results, so there is no extra named control or
        /// script for a caller to load.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        public override string ZhengShuType()
        {
            return "1";
        }

        public override int CheckUserPin(string strPwd)
        {
            // Declared outside try so the finally block can dispose it even if construction or the
            // first check fails.
            AxIWEBOALib.AxDocEdit axDocEdit = null;
            try
            {
                axDocEdit = new AxIWEBOALib.AxDocEdit();
                // The control is added to a Form between BeginInit and EndInit, which lets the
                // ActiveX control finish initialising without the form being shown.
                Form form = new Form();
                ((ISupportInitialize)(axDocEdit)).BeginInit();
                form.Controls.Add(axDocEdit);
                ((ISupportInitialize)(axDocEdit)).EndInit();
                // A result of 1 from the first attempt is returned at once; otherwise the result
                // of the second attempt is returned as is, whatever its value.
                if (axDocEdit.CheckUserPin(5, strPwd, "") == 1)
                {
                    return 1;
                }
                else
                {
                    return axDocEdit.CheckUserPin(15, strPwd, "EnterSafe ePass3003 CSP v1.0");
                }
            }
            catch (Exception ex)
            {
                ShowLog("GXCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "GXCA错误堆栈为：" + ex.StackTrace);
                // Exceptions map to 0, so a caller cannot tell a wrong PIN from a missing control.
                return 0;
            }
            finally
            {
                if (axDocEdit != null)
                {
                    axDocEdit.Dispose();
                }
            }
        }

        public override int GetCerType()
        {
            return 1;
        }

        //获取设备号
        public override string GetDeviceNum()
        {
            // Hosts the serial-reading control the same way CheckUserPin hosts its control, then
            // reads the serial with argument 4.
            AxOCXTOCHENLib.AxOcxToChen axOcxToChen = null;
            try
            {
                axOcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
                ((ISupportInitialize)(axOcxToChen)).BeginInit();
                Form form = new Form();
                form.Controls.Add(axOcxToChen);
                ((ISupportInitialize)(axOcxToChen)).EndInit();
                string code = axOcxToChen.ReadSerial(4);
                axOcxToChen.Dispose();
                // A null serial is normalised to "", so callers only need to test for an empty
                // string.
                if (string.IsNullOrEmpty(code))
                {
                    return "";
                }
                return code;
            }
            catch (Exception ex)
            {
                ShowLog("GXCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "GXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
                if (axOcxToChen != null)
                {
                    axOcxToChen.Dispose();
                }
            }
        }

        /// <summary>
        /// The licence argument is not read; the serial is read exactly as in GetDeviceNum.
        /// </summary>
        public override string GetDeviceNumWithLic(string licence)
        {
            AxOCXTOCHENLib.AxOcxToChen axOcxToChen = null;
            try
            {
                axOcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
                ((ISupportInitialize)(axOcxToChen)).BeginInit();
                Form form = new Form();
                form.Controls.Add(axOcxToChen);
                ((ISupportInitialize)(axOcxToChen)).EndInit();
                string code = axOcxToChen.ReadSerial(4);
                if (string.IsNullOrEmpty(code))
                {
                    return "";
                }
                return code;
            }
            catch (Exception ex)
            {
                // Unlike GetDeviceNum, errors are not logged here but passed on to the caller.
                throw ex;
            }
            finally
            {
                if (axOcxToChen != null)
                {
                    axOcxToChen.Dispose();
                }
            }
        }

        public override bool IsNeedCheckCertEncrypt()
        {
            return false;
        }
        /// <summary>
        /// Returns fixed sample values, keyed by the labels shown, for the original text, the
        /// certificate and the signature; they are not read from the key or CurCert.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            // Each Add throws on a duplicate key, so the three labels must stay distinct.
            d.Add("数据原文", "MQ==");
            d.Add("数据公钥", "MIID9zCCAt+gAwIBAgIKQAAAAAAAAAg57TANBgkqhkiG9w0BAQUFADBkMQswCQYDVQQGEwJDTjEQMA4GA1UECAwHR3Vhbmd4aTEQMA4GA1UEBwwHTmFubmluZzENMAsGA1UECgwER1hDQTENMAsGA1UECwwER1hDQTETMBEGA1UEAwwKR3Vhbmd4aSBDQTAeFw0xNzA3MDkxNjAwMDBaFw0xODA3MTAxNTU5NTlaMGAxCzAJBgNVBAYTAkNOMQ8wDQYDVQQIDAblub/opb8xDzANBgNVBAcMBuWNl+WugTESMBAGA1UEAwwJcnNh5rWL6K+VMRswGQYDVQQEDBIyMzAxMjExOTQxMDEyNzI3NDEwgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBAJzESd1Kw5Ap5UJ8mtvb44HMd8a4GR+zhxHpL9483OmBh6L0CBDF8WqIJUAUcjf9eYcQtSgGueIs2CzmSEGUcfgkVwL1rorZom0tRDNAcyWLiq+9ZOA8JCaiOlWRLgsj//NIZWOk0UmKHTbX7YuTlvjG2a3FpaxU6UHPyRk/D4HHAgMBAAGjggExMIIBLTAfBgNVHSMEGDAWgBQ6Q0GJWIucWPPL9889dhecX4ItTjAdBgNVHQ4EFgQUBErQfeHagf78g+1KLmghT/L6CZMwCwYDVR0PBAQDAgbAMIG7BgNVHR8EgbMwgbAwf6B9oHukeTB3MQswCQYDVQQGDAJDTjEQMA4GA1UECAwHR3Vhbmd4aTEQMA4GA1UEBwwHTmFubmluZzENMAsGA1UECgwER1hDQTENMAsGA1UECwwER1hDQTETMBEGA1UEAwwKR3Vhbmd4aSBDQTERMA8GA1UEAxMIY2EyMWNybDMwLaAroCmGJ2h0dHA6Ly9yc2EuZ3hjYS5jb20uY24vY3JsL2NhMjFjcmwzLmNybDAgBghghkgBhvhEAgQUU0YyMzAxMjExOTQxMDEyNzI3NDEwDQYJKoZIhvcNAQEFBQADggEBAGuy2OjdL+/sEco/l79/eH/0MKXKz0doygXSVv6F/U3p8/yGKE0mxDFkhhQW5aLPJZ9moU2xtB0F9ELHP6RImJDNqAx6YjclHRRSGxXTdBVcn2S1LtORmz6LN8AxiuuKxDEOwvi2fDa+IGLYtGxfMkrvd0jCA9duP+lUpeS8lCqnn9bLv6msZN6I5TvG8MEw2Z+n1yWj0kSskjv9MK2QYaOSzonrND8bg+wNoDl5wAM2lnOV4FqSNwFH8+tW5etnwoSbEq4kMjDhQUeKXdpHiUC+s9Trmwbcq4oryPf5pnuWCaF6DRxadXlgS65cFjtu9g22Hks68krKd+5Bvu1Sc38=");
            d.Add("数据签名值", "MIIJowYJKoZIhvcNAQcCoIIJlDCCCZACAQExDjAMBggqhkiG9w0CBQUAMAsGCSqGSIb3DQEHAaCCCE0wggP3MIIC36ADAgECAgpAAAAAAAAACDntMA0GCSqGSIb3DQEBBQUAMGQxCzAJBgNVBAYTAkNOMRAwDgYDVQQIDAdHdWFuZ3hpMRAwDgYDVQQHDAdOYW5uaW5nMQ0wCwYDVQQKDARHWENBMQ0wCwYDVQQLDARHWENBMRMwEQYDVQQDDApHdWFuZ3hpIENBMB4XDTE3MDcwOTE2MDAwMFoXDTE4MDcxMDE1NTk1OVowYDELMAkGA1UEBhMCQ04xDzANBgNVBAgMBuW5v+ilvzEPMA0GA1UEBwwG5Y2X5a6BMRIwEAYDVQQDDAlyc2HmtYvor5UxGzAZBgNVBAQMEjIzMDEyMTE5NDEwMTI3Mjc0MTCBnzANBgkqhkiG9w0BAQEFAAOBjQAwgYkCgYEAnMRJ3UrDkCnlQnya29vjgcx3xrgZH7OHEekv3jzc6YGHovQIEMXxaoglQBRyN/15hxC1KAa54izYLOZIQZRx+CRXAvWuitmibS1EM0BzJYuKr71k4DwkJqI6VZEuCyP/80hlY6TRSYodNtfti5OW+MbZrcWlrFTpQc/JGT8PgccCAwEAAaOCATEwggEtMB8GA1UdIwQYMBaAFDpDQYlYi5xY88v3zz12F5xfgi1OMB0GA1UdDgQWBBQEStB94dqB/vyD7UouaCFP8voJkzALBgNVHQ8EBAMCBsAwgbsGA1UdHwSBszCBsDB/oH2ge6R5MHcxCzAJBgNVBAYMAkNOMRAwDgYDVQQIDAdHdWFuZ3hpMRAwDgYDVQQHDAdOYW5uaW5nMQ0wCwYDVQQKDARHWENBMQ0wCwYDVQQLDARHWENBMRMwEQYDVQQDDApHdWFuZ3hpIENBMREwDwYDVQQDEwhjYTIxY3JsMzAtoCugKYYnaHR0cDovL3JzYS5neGNhLmNvbS5jbi9jcmwvY2EyMWNybDMuY3JsMCAGCGCGSAGG+EQCBBRTRjIzMDEyMTE5NDEwMTI3Mjc0MTANBgkqhkiG9w0BAQUFAAOCAQEAa7LY6N0v7+wRyj+Xv394f/QwpcrPR2jKBdJW/oX9Tenz/IYoTSbEMWSGFBblos8ln2ahTbG0HQX0Qsc/pEiYkM2oDHpiNyUdFFIbFdN0FVyfZLUu05GbPos3wDGK64rEMQ7C+LZ8Nr4gYti0bF8ySu93SMID124/6VSl5LyUKqef1su/qaxk3ojlO8bwwTDZn6fXJaPSRKySO/0wrZBho5LOies0PxuD7A2gOXnAAzaWc5XgWpI3AUfz61bl62fChJsSriQyMOFBR4pd2keJQL6z1OubBtyriivI9/mme5YJoXoNHFp1eWBLrlwWO272DbYeSzrySsp37kG+7VJzfzCCBE4wggM2oAMCAQICCiAAAAAAAAAAAAIwDQYJKoZIhvcNAQEFBQAwdDELMAkGA1UEBhMCQ04xEDAOBgNVBAgMB0d1YW5neGkxEDAOBgNVBAcMB05hbm5pbmcxDTALBgNVBAoMBEdYQ0ExGDAWBgNVBAsMD0d1YW5neGkgUk9PVCBDQTEYMBYGA1UEAwwPR3Vhbmd4aSBST09UIENBMB4XDTEyMDEwNTE2MDAwMFoXDTM1MDEwNTE1NTk1OVowZDELMAkGA1UEBhMCQ04xEDAOBgNVBAgMB0d1YW5neGkxEDAOBgNVBAcMB05hbm5pbmcxDTALBgNVBAoMBEdYQ0ExDTALBgNVBAsMBEdYQ0ExEzARBgNVBAMMCkd1YW5neGkgQ0EwggEiMA0GCSqGSIb3DQEBAQUAA4IBDwAwggEKAoIBAQCRmr3EpkEg0Z/biPx4zKbeO0Jk65nz+l3TxFzPfe/lkVCwLltimDhxv/oHIzj6fIUB1u8qJmSPCWuoDpRJKVOqyy11lAAIYF5B6qUhYayr/79/hLszq/UgoN3cLLrLpfqN2Sy3d7acWMsdHgCuGbJKYA9jUM4AqnYs/QPKMimvm7LAmTfkLWs1GCUCS1Cp3G7jWcaO7Dpg4Vq0BV/Ug/jNyqXOXfWcpjQpmIln5ro8N9sxGsmWXiRcii6QZE+CEK8cYmAnK7HBVKENnNYT9gWsM9BgWRleqSsFS4+gOGUsoY84eo73yn/gDDoIEcpaLCYTlFgifr09GWtcrm61FgGnAgMBAAGjgfEwge4wDAYDVR0TBAUwAwEBATALBgNVHQ8EBAMCAQYwHQYDVR0OBBYEFDpDQYlYi5xY88v3zz12F5xfgi1OMB8GA1UdIwQYMBaAFIg6u/CQvbVy1yZW4Y6PkmO6oOgJMFgGA1UdIARRME8wTQYJKoEchu8yAQQBMEAwPgYIKwYBBQUHAgEWMmh0dHA6Ly93d3cuZ3hjYS5jb20uY24vc2l0ZXMvZGVmYXVsdC9maWxlcy9jcHMucGRmMDcGA1UdHwQwMC4wLKAqoCiGJmh0dHA6Ly9sZGFwLmd4Y2EuY29tLmNuL2FybC9neHJvb3QuY3JsMA0GCSqGSIb3DQEBBQUAA4IBAQCLYHDisTM1y5c5H95dQSmNn7+QbL6JXZRI7JVOU04/7O9IYdW+LN6L+687aRxjxkjxv9COwEYMctz9dXl0D5749lU2hum8fgO1EkmcemoGtQu2/C+T38Mq19HS9/6L7LugyTLm+g9ni8RjI6OklG1m3ZztzlnplMwNC3E7oaQto2C8yMA/ArpbVk927OsvaFvQXM2GVSbRSMsaPcky9VYPc5T/Ywf/jaZ/mXCE1Y2W+LMPKhBljzHir0pW4icw9eleGUnEFZYmPgtJb/lbgCEqiD/5lzp9p08q52/fccHWWevwJrFdUs/FwmxW/W5MhlvqJOtD7Fn0mvzn0xjpUuKfMYIBGzCCARcCAQEwcjBkMQswCQYDVQQGEwJDTjEQMA4GA1UECAwHR3Vhbmd4aTEQMA4GA1UEBwwHTmFubmluZzENMAsGA1UECgwER1hDQTENMAsGA1UECwwER1hDQTETMBEGA1UEAwwKR3Vhbmd4aSBDQQIKQAAAAAAAAAg57TAMBggqhkiG9w0CBQUAMA0GCSqGSIb3DQEBAQUABIGAIRdSgCR3TYCzAXNumvGEgjuZFpen0Jfqrc26sn38YBj4Rrt1h/olyvnI+pjRiaoLoRsFPCkZ59fFY3KjXgGKU/sXZh1uAwJm+q4tZAKgo03h3WTXUssSKo/gjMXJMRk4FTtJMDBeQbO9EDTgEODCH+wFVIWiwcy1PKYCu3NWh0g=");
            return d;
        }

    }
}
