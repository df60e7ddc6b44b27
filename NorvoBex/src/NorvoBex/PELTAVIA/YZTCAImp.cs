/*
 * Implements a CommonCA driver on top of the NETCA PKI libraries for a cloud-key device. On the
 * server side it mounts keys for a project code, picks a signing certificate and a matching
 * encryption certificate, and uses them for certificate queries, signing, verification and
 * envelope encryption and decryption. On the client side it emits script and markup that do the
 * same work in the browser through the cryptoUtilObj object. The server methods share lazy state:
 * the certificate fields stay null until InitCer fills them, and most methods call InitCer first
 * when the field they read is null. GetProCode supplies the project code for every mount, and
 * CAClose clears the fields so that the next call selects the certificates again.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Configuration;
using NETCA;

namespace NorvoBex.PELTAVIA
{
    class YZTCAImp : CommonCA
    {
        /// <summary>
        /// Cached signing certificate as a NetcaPkiLib object, rebuilt in InitCer from the device
        /// handle in oSignCertTmp. Null means it has not been selected yet, and that is the
        /// condition the lazy checks in the getters test.
        /// </summary>
        private NetcaPkiLib.Certificate oSignCert = null;
        /// <summary>
        /// Cached encryption certificate, rebuilt the same way from encCertTmp. GetCertEncrypt and
        /// the device branch of GetEncryptSK test this field rather than oSignCert.
        /// </summary>
        private NetcaPkiLib.Certificate oEncCert = null;
        /// <summary>
        /// Device-side handles returned by SelectCert. They are read only inside InitCer to produce
        /// the NetcaPkiLib copies, and CAClose resets them.
        /// </summary>
        private Netca.Pki.Certificate oSignCertTmp = null;
        private Netca.Pki.Certificate encCertTmp = null;

        /// <summary>
        ///CA类型
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            return 289;
        }

        /// <summary>
        /// GetProgID returns this array object itself, so a caller that writes into it changes what
        /// later calls return.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };
        /// <summary>
        /// 获取控件ID列表
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Does no device work and reports success with 1. The certificate setup happens later and
        /// lazily, through CertInit or the first getter that finds oSignCert null.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                return 1;
            }
            catch (System.Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "YZTCA驱动初始化异常：" + ex.Message + System.Environment.NewLine + "YZTCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Drops all four certificate references so that the next getter finds its field null and
        /// runs InitCer again, which unmounts and remounts the cloud key. This method does not
        /// unmount the key itself.
        /// </summary>
        public override void CAClose()
        {
            oSignCert = null;
            oEncCert = null;
            oSignCertTmp = null;
            encCertTmp = null;
        }

        /// <summary>
        /// 初始化证书信息
        /// </summary>
        /// <param name="proCode"></param>
        public bool InitCer(string proCode)
        {
            // Returns true only when both a signing and an encryption certificate are found. If
            // the signing lookup succeeds but the encryption lookup fails, oSignCert stays set and
            // oEncCert keeps its earlier value. Later signing-side getters then skip InitCer,
            // while GetCertEncrypt, which tests oEncCert, retries it.
            try
            {
                // Unmounts whatever is mounted before mounting again, so repeated calls start from
                // a fresh mount. Each interop step is followed by a 10 ms pause before the next
                // one runs.
                NetcaYSTInterop.UnMountCloudKey();
                System.Threading.Thread.Sleep(10);

                // Mounts every cloud-key certificate for the project code. The SelectCert calls
                // that follow search the device store that this mount populates.
                NetcaYSTInterop.MountAllYSTCerts(proCode);
                System.Threading.Thread.Sleep(10);

                string deviceName = "Device";
                // Asks for a signature certificate that is currently valid and has DeviceType 71.
                // The client-side sigfilter also accepts DeviceType 59, but this server filter
                // does not.
                string SignFilter = "InValidity='True' && CertType='Signature'&&DeviceType='71'";
                oSignCertTmp = Netca.Pki.Certificate.SelectCert(deviceName, SignFilter);
                // No matching signing certificate means the encryption lookup is never attempted,
                // and the fields keep their previous values.
                if (oSignCertTmp == null)
                {
                    return false;
                }
                // Encodes the device certificate with Encode(3) and rebuilds it through
                // getX509Certificate. The result is the NetcaPkiLib type that every NetcaPKI
                // helper in this class takes.
                oSignCert = NetcaPKI.getX509Certificate(oSignCertTmp.Encode(3).ToString());

                // The encryption certificate must carry the same O value as the signing
                // certificate, where that value is read from info index 13. This ties the pair to
                // one subject when several certificates are mounted.
                string filter = "O='" + NetcaPKI.getX509CertificateInfo(oSignCert, 13) + "'&&InValidity='True' && CertType='Encrypt'&&DeviceType='71'";
                encCertTmp = Netca.Pki.Certificate.SelectCert(deviceName, filter);
                if (encCertTmp == null)
                {
                    return false;
                }
                oEncCert = NetcaPKI.getX509Certificate(encCertTmp.Encode(3).ToString());
                return true;
            }
            catch (Exception)
            {
                // Any exception from mounting, selection or parsing is swallowed here. Callers see
                // only false, and nothing is logged.
                return false;
            }
        }

        /// <summary>
        /// Reads the YZTproCode app setting. When the key is missing or empty, it falls back to
        /// YST_TEST_0001. Both the server mount in InitCer and the generated InitYSTEnv script use
        /// this value.
        /// </summary>
        public string GetProCode()
        {
            string proCode = ConfigurationManager.AppSettings["YZTproCode"];
            if (string.IsNullOrEmpty(proCode))
            {
                proCode = "YST_TEST_0001";
            }
            return proCode;
        }

        /// <summary>
        /// Its arguments are not read. It returns 1 when a signing certificate is already cached or
        /// InitCer succeeds, and 0 otherwise. Because only oSignCert is checked, a cached signing
        /// certificate yields 1 even if an earlier encryption lookup failed.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            string proCode = GetProCode();


            try
            {
                if (oSignCert == null)
                {
                    if (!InitCer(proCode))
                    {
                        return 0;
                    }
                }
                return 1;
            }
            catch (System.Exception ex)
            {
                // Only exceptions thrown outside InitCer reach this handler, because InitCer
                // catches its own exceptions and turns them into a false result.
                WriteLog(CABase.LogLevel.Error, "YZTCA证书初始化异常：" + ex.Message + System.Environment.NewLine + "YZTCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Follows the pattern shared by the getters: initialise lazily, then read one info index
        /// of the signing certificate, here index 2. The boolean from InitCer is not checked. Any
        /// exception is logged and becomes an empty string.
        /// </summary>
        public override string GetCertSN()
        {

            try
            {
                string proCode = GetProCode();
                if (oSignCert == null)
                {
                    InitCer(proCode);
                }
                return  NetcaPKI.getX509CertificateInfo(oSignCert, 2).ToString();
            }
            catch (System.Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "YZTCA证书获取序列号异常：" + ex.Message + System.Environment.NewLine + "YZTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns info index 11 of the signing certificate. It uses the same lazy initialisation
        /// and the same empty-string-on-exception handling as GetCertSN.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                string proCode = GetProCode();
                if (oSignCert == null)
                {
                    InitCer(proCode);
                }
                return  NetcaPKI.getX509CertificateInfo(oSignCert, 11).ToString();
            }
            catch (System.Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "YZTCA证书获取单位名称异常：" + ex.Message + System.Environment.NewLine + "YZTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns info index 6 of the signing certificate as a string. Failures are logged and
        /// return an empty string.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                string proCode = GetProCode();
                if (oSignCert == null)
                {
                    InitCer(proCode);
                }
                return  NetcaPKI.getX509CertificateInfo(oSignCert, 6).ToString();
            }
            catch (System.Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "YZTCA证书获取证书有效期异常：" + ex.Message + System.Environment.NewLine + "YZTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns info index 4 of the signing certificate. The lazy initialisation and error
        /// handling match the other getters.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                string proCode = GetProCode();
                if (oSignCert == null)
                {
                    InitCer(proCode);
                }
                return NetcaPKI.getX509CertificateInfo(oSignCert, 4).ToString();
            }
            catch (System.Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "YZTCA证书获取证书颁发者异常：" + ex.Message + System.Environment.NewLine + "YZTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书同源性随机数（证书公钥）
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            // Returns info index 0 of the signing certificate. DataVerify and DataVerifyOnServer
            // compare the verified signer against this same index. A value stored from here can
            // therefore be passed back later as strCer or Cer.
            try
            {
                string proCode = GetProCode();
                if (oSignCert == null)
                {
                    InitCer(proCode);
                }
                return  NetcaPKI.getX509CertificateInfo(oSignCert, 0).ToString();
            }
            catch (System.Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "YZTCA证书获取签名证书公钥异常：" + ex.Message + System.Environment.NewLine + "YZTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 数据签名（使用签名证书对 strData 进行签名）
        /// </summary>
        /// <param name="strData">待签名的数据</param>
        /// <param name="nDigest">摘要算法</param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            // Produces a signature over strData with the cached signing certificate. The false and
            // empty-string arguments are passed to signedDataByCertificate as given. On exception,
            // the log entry includes the data being signed and the method returns an empty string.
            try
            {
                string proCode = GetProCode();
                if (oSignCert == null)
                {
                    InitCer(proCode);
                }
                return  NetcaPKI.signedDataByCertificate(oSignCert, strData, false,"").ToString();
            }
            catch (System.Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "YZTCA签名异常：" + ex.Message + System.Environment.NewLine + "YZTCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 数据验证（验证原文串为 strOrgData，签名串为 StrDs 的验证结果）
        /// </summary>
        /// <param name="strOrgData">待验证原文</param>
        /// <param name="strCer">签名证书</param>
        /// <param name="StrDs">数字签名</param>
        /// <param name="nDigest">摘要算法</param>
        /// <param name="strAddress">验证服务地址</param>
        /// <param name="intPort">保留</param>
        /// <param name="intSerVerify">保留</param>
        /// <returns>
        /// 1：	验证通过；
        /// 0：	验证失败
        /// </returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            // Removes every CR and LF from both the original text and the signature before
            // verifying. For example, an original of "a\r\nb" is verified as "ab", so line-wrapped
            // Base64 still parses. The result is "1" only when verifySignedData returns an object
            // and its index-0 value equals strCer after both sides pass through NormalizeCer. Any
            // other outcome returns "0".
            try
            {
                strOrgData = strOrgData.Replace("\r", "");
                strOrgData = strOrgData.Replace("\n", "");
                StrDs = StrDs.Replace("\r", "");
                StrDs = StrDs.Replace("\n", "");
                var result = NetcaPKI.verifySignedData(strOrgData, StrDs);
                if (result != null && NormalizeCer(NetcaPKI.getX509CertificateInfo(result, 0)) == NormalizeCer(strCer))
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (System.Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "YZTCA验签异常：" + ex.Message + System.Environment.NewLine + "YZTCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                // An exception, including a null strOrgData or StrDs reaching Replace, is logged
                // with the inputs and counted as failure.
                return "0";
            }
        }

        /// <summary>
        /// Performs the same check as DataVerify, but the codes are the other way round: "0" when
        /// the signer's index-0 value matches Cer, and "1" for a mismatch, a null result or an
        /// exception.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                OrgDate = OrgDate.Replace("\r", "");
                OrgDate = OrgDate.Replace("\n", "");
                Ds = Ds.Replace("\r", "");
                Ds = Ds.Replace("\n", "");
                var result = NetcaPKI.verifySignedData(OrgDate, Ds);
                if (result != null && NormalizeCer(NetcaPKI.getX509CertificateInfo(result, 0)) == NormalizeCer(Cer))
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            catch (System.Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "YZTCA服务器验签异常：" + ex.Message + System.Environment.NewLine + "YZTCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// 获取使用者加密证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            // Tests oEncCert rather than oSignCert. After an InitCer that found only the signing
            // certificate, this call runs InitCer again and remounts the key.
            try
            {
                string proCode = GetProCode();
                if (oEncCert == null)
                {
                    this.InitCer(proCode);
                }
                return  NetcaPKI.getX509CertificateInfo(oEncCert, 0).ToString();
            }
            catch (System.Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "YZTCA证书获取加密证书公钥异常：" + ex.Message + System.Environment.NewLine + "YZTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Chooses the certificate by whether strCertPath names an existing file. If it does, the
        /// file is read as a PEM certificate; otherwise the cached device encryption certificate is
        /// used. In both branches strData is converted to bytes by convertByte and wrapped by
        /// envelopedData. Failures return an empty string, and the file branch logs through ShowLog
        /// while the device branch logs through WriteLog.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            var strResult = "";
            if (System.IO.File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("\tYTZCA使用软证书加密");
                    // Strips the BEGIN and END lines and every kind of line break, leaving only
                    // the Base64 body for getX509Certificate. A PEM file of one header line, two
                    // Base64 lines and one footer line becomes a single Base64 string.
                    NetcaPkiLib.Certificate _oEncCert = NetcaPKI.getX509Certificate(System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "").Replace("\r", "").Replace("\n", ""));
                    byte[] btOriData = NetcaPKI.convertByte(strData);
                    strResult = NetcaPKI.envelopedData(_oEncCert, btOriData);
                }
                catch (System.Exception ex)
                {
                    ShowLog("YTZCA证书公钥加密异常：" + ex.Message + System.Environment.NewLine + "YTZCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    ShowLog("\tYTZCA使用CA锁加密");
                    string proCode = GetProCode();
                    if (oEncCert == null)
                    {
                        // This call is reached only when no certificate file exists at strCertPath
                        // and the encryption certificate is still null.
                        this.InitCer(proCode);
                    }
                    byte[] btOriData = NetcaPKI.convertByte(strData);
                    strResult = NetcaPKI.envelopedData(oEncCert, btOriData);
                }
                catch (System.Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, "YZTCA读Key加密异常：" + ex.Message + System.Environment.NewLine + "YZTCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }



            return strResult;
        }

        /// <summary>
        /// 对称密钥解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            // Calls InitCer unconditionally, so every decryption unmounts and remounts the cloud
            // key and selects both certificates again. Only the input text is passed to
            // developedData, and its byte result is turned back into a string with convertString.
            string proCode = GetProCode();
            try
            {
                InitCer(proCode);
                return NetcaPKI.convertString(NetcaPKI.developedData(strData));
            }
            catch (System.Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "YZTCA数据解密异常：" + ex.Message + System.Environment.NewLine + "YZTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds the browser script as one text block. It contains shared variables and filters,
        /// the helper functions InitYSTEnv, InitSignCer and InitEncCer, and methods added to
        /// EpCaObj.prototype. Most prototype methods also write their result into an element whose
        /// id is the [PID] prefix plus a suffix such as SN, CN or DS. The project code is written
        /// into the script text, so a changed setting takes effect only in script generated
        /// afterwards.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder yztJs = new StringBuilder();
            string proCode = GetProCode();
            //公共变量
            yztJs.AppendLine("var signCert=null; var enCert=null;" +
                       "var sigfilter = \"InValidity='True'&&CertType='Signature'&& (DeviceType='71'||DeviceType='59')\";" +
                       "var encfilter = \"InValidity='True'&&CertType='Encrypt'&& DeviceType='71'\";" +
                                     "var requestIdIndex = 0;");

            // Mounts all cloud keys for the project only when YSTCheckCertConnectStatus reports
            // false, and otherwise returns true. The YST functions are not defined in this script;
            // EpClientJS4JS emits the script tags the page loads with it.
            yztJs.AppendLine("function InitYSTEnv() {" +
                                    "if(!YSTCheckCertConnectStatus()) {" +
                                        "return YSTMountAllCloudKey('" + proCode + "');" +
                                    "} else{" +
                                        "return true;" +
                                    "}" +
                                "}");

            // Picks the signing certificate through GetUserCert with sigfilter, at most once until
            // InitClientCert resets signCert to null. Every signing-side prototype method calls
            // this first, except Bfjg, which reads signCert directly.
            yztJs.AppendLine("function InitSignCer(){" +
                "try{" +
                "if(signCert==null)signCert = $$('cryptoUtilObj').GetUserCert(2, sigfilter);" +
                "}catch(ex){" +
                "ThrowEx('初始化签名证书选择模式失败！');" +
                "}" +
                "}");
            // Encryption-side counterpart that uses encfilter and caches the result in enCert. It
            // is used by EncCert, CertSubjectKeyID, Encrypt and Decrypt.
            yztJs.AppendLine("function InitEncCer(){" +
                "try{" +
                " if(enCert==null)enCert = $$('cryptoUtilObj').GetUserCert(1, encfilter);" +
                "}catch(ex){" +
                "ThrowEx('初始化加密证书选择模式失败！');" +
                "}" +
                "}");

            //InitClientCert
            yztJs.AppendLine("EpCaObj.prototype.InitClientCert = function () {" +
            "	try{InitYSTEnv();signCert = null;enCert = null;" +
            "		return true; " +
            "	}catch(ex){" +
            "		ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');" +
            "	}" +
            "}");

            //ClientSignCertSN
            yztJs.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {" +
            "	try{ " +
            "		InitSignCer();" +
            "		var rtn = signCert.SerialNumber; " +
            "		$$('[PID]SN').value=rtn; " +
            "		return rtn; " +
            "	}catch(ex){" +
            "		ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');" +
            "	}" +
            "}");

            //ClientCertCN
            yztJs.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {" +
            "	try{InitSignCer();" +
            "		var rtn = signCert.SubjectCN;  " +
            "		$$('[PID]CN').value=rtn; " +
            "		return rtn;" +
            "	}catch(ex){ " +
            "		ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');" +
            "	}" +
            "}");


            //SignCert
            //EncCert
            yztJs.AppendLine("EpCaObj.prototype.SignCert = function () {" +
                "	try{ " +
                "		InitSignCer();" +
                "		var rtn = signCert.Encode(3);" +
                "		$$('[PID]PublicKey').value=rtn; " +
                "		return rtn;" +
                "	}catch(ex){" +
                "		ThrowEx('读取签名证书出现异常，请检查锁是否插好!');" +
                "	}" +
            "}");
            yztJs.AppendLine("EpCaObj.prototype.EncCert = function () {" +
                "	try{ " +
                "		InitEncCer();" +
                "		var rtn =  enCert.Encode(3); " +
                "		$$('[PID]EPublicKey').value=rtn; " +
                "		return rtn; " +
                "	}catch(ex){" +
                "		ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');" +
                "	}" +
            "}");

            //DeviceNum
            yztJs.AppendLine("EpCaObj.prototype.DeviceNum = function () {" +
                "	try{ " +
                "		var rtn = '';" +
                "		$$('[PID]DeviceNum').value=rtn; " +
                "		return rtn;" +
                "	}catch(ex){" +
                "		ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');" +
                "	}" +
            "}");

            //CertSubjectKeyID


            yztJs.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {" +
                    "	try{" +
                    "InitEncCer();" +
                    "var oidValue = enCert.GetExtension('2.5.29.14');" +
                    "var rtn = $$('cryptoUtilObj').BinaryToHex(oidValue, false).substr(4);" +
                    "$$('[PID]CK').value=rtn;return rtn; " +
                    "}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}" +
                    "}");

            //CertYouXiaoQi
            yztJs.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {" +
                "	try{" +
                "InitSignCer();" +
                "var endTime = signCert.GetStringInfo(31);" +
                "var certInfo = endTime.substring(0, 4);" +
                "certInfo += ' - ';" +
                "certInfo += endTime.substring(4, 6);" +
                "certInfo += ' - ';" +
                "certInfo += endTime.substring(6, 8);" +
                "var rtn = certInfo; " +
                "$$('[PID]YXQ').value=rtn; " +
                "return rtn; " +
                "}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}" +
                "}");

            //QianZhang
            yztJs.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {" +
               "try{" +
               "var rtn = NetcaPDFReader.AX.GetAllSealData('');" +
               "$$('[PID]QZ').value=rtn;" +
               "return rtn;" +
               "}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}" +
               "}");


            //SignData
            yztJs.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {" +
                "	try{ " +
                "		InitSignCer();" +
                "		$$('[PID]OrgData').value=OrgData;" +
                "		var signDataObj = $$('cryptoUtilObj').CreateSignedDataObject();" +
                "		var publicAlgo = signCert.PublicKeyAlgorithm;" +
                "		var signAlgo = 0;" +
                "		if (publicAlgo == 1) {" +
                "			signAlgo = 4;" +
                "		} else {" +
                "			signAlgo = 25;" +
                "		}" +
                "		var utf8Content = $$('cryptoUtilObj').Encode(OrgData, 65001);" +
                "		var rv = signDataObj.SetSignCertificate(signCert,'', true);" +
                "		signDataObj.Detached = 0;" +
                "		rv =signDataObj.SetSignAlgorithm(1, signAlgo);" +
                "		var signContent = signDataObj.Sign(utf8Content, 1);" +
                "		var rtn = $$('cryptoUtilObj').Base64Encode(signContent, 0);" +
                "		$$('[PID]DS').value=rtn; " +
                "		return rtn;" +
                "	}catch(ex){" +
                "		ThrowEx('数据签名出现异常，请检查锁是否插好!');" +
                "	}" +
            "}");

            //VerifyData
            yztJs.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {" +
            "	try{ " +
            "		if(SingCerInfo==''||SinInfo=='') return false;" +
            "		SinInfo = SinInfo.replace('\\r', '').replace('\\n', '');" +
            "		var oData = $$('cryptoUtilObj').Encode(OrgData, 65001);" +
            "		var signValue= $$('cryptoUtilObj').Base64Decode(SinInfo, 0);" +
            "		var signDataObj=$$('cryptoUtilObj').CreateSignedDataObject();" +
            "		var rv =signDataObj.SetVerifyValidity(false);" +
            "		var isDetach =signDataObj.IsDetachedSign(signValue);" +
            "		var ret=false;" +
            "       if(isDetach==true){" +
            "			ret= signDataObj.DetachedVerify(oData,signValue,false);" +
            "		}else{" +
            "			var clear = signDataObj.Verify(signValue,false);" +
            "			ret=$$('cryptoUtilObj').ByteArrayCompare(oData,clear);" +
            "		}" +
            "		return ret " +
            "	}catch(ex){" +
            "		ThrowEx('数据验签出现异常!');" +
            "	}" +
        "}");

            //Encrypt
            yztJs.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {" +
										"try{" +
                                        "InitEncCer();" +
                                        "var oData = $$('cryptoUtilObj').Encode(OrgData, 65001);" +
                                        "var oEncryStr = $$('cryptoUtilObj').EnvelopedDataEncrypt(enCert, oData);" +
                                        "var result = $$('cryptoUtilObj').Base64Encode(oEncryStr, 1);" +
										"return result;" +
								"} catch(ex) {" +
										"ThrowEx('加密出现异常，请检查锁是否插好!');" +
								"}" +
						"}");
            //Decrypt
            yztJs.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData){" +
                                    "try{" +
                                            "InitEncCer(); " +
                                            "if (JiaMiData == '')return ''; " +
                                            "var oData = $$('cryptoUtilObj').Base64Decode(JiaMiData, 1);" +
                                            "var oStore = $$('cryptoUtilObj').CreateStoreObject ();" +
                                            "oStore.Open(0, 'device');" +
                                            "var envObj= $$('cryptoUtilObj').CreateEnvelopedDataObject();" +
                                            "envObj.SetStore(oStore);" +
                                            "var oContent = envObj.Decrypt(oData); " +
                                            "var strContent = $$('cryptoUtilObj').Decode(oContent, 65001);" +
                                            "return strContent;" +
                                    "}catch(ex) {" +
                                            "ThrowEx('解密过程出现异常');" +
                                    "}" +
                            "}");


            //CheckPin
            yztJs.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { " +
                "	try{ " +
                "	}catch(ex){" +
                "		ThrowEx('密码缓存异常，请检查锁是否插好!');" +
                "	}" +
            "}");

            //Bfjg
            yztJs.AppendLine("EpCaObj.prototype.Bfjg = function () {" +
                "	try{ " +
                "		var rtn = signCert.issuer;" +
                "		return rtn;" +
                "	}catch(ex){" +
                "		ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');" +
                "	}" +
            "}");

            // The client SignData encodes text as UTF-8 (code page 65001) and builds an attached
            // signature, since Detached is 0. It picks algorithm 4 when PublicKeyAlgorithm is 1
            // and 25 otherwise. VerifyData returns false for an empty certificate or signature. It
            // handles detached signatures with DetachedVerify, and for attached ones it compares
            // the recovered content byte by byte with the UTF-8 original. The client CheckPin does
            // nothing.
            return yztJs;
        }

        /// <summary>
        /// Emits the zero-size object element with id cryptoUtilObj. Every call to
        /// $$('cryptoUtilObj') in EpClientJS resolves to this element, so the page must include
        /// both outputs.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder yztObj = new StringBuilder();
            yztObj.AppendLine("<object classid='clsid:FD4D8357-45B2-4321-B4B9-E722E98549ED' width='0' height='0' id='cryptoUtilObj' ></object>");
            return yztObj;
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder yztJs = new StringBuilder();
            // Builds the application root with exactly one trailing slash. An ApplicationPath of
            // "/" gives "/" and "/app" gives "/app/". This needs a current HTTP request, because
            // HttpContext.Current is dereferenced directly.
            string appendStr = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            yztJs.AppendLine("<script type=\"text/javascript\" src=\"" + appendStr + "JavaScript/appYSTPackage.js\"></script>");
            yztJs.AppendLine("<script type=\"text/javascript\" src=\"" + appendStr + "JavaScript/NetcaPDFReader.js\"></script>");
            return yztJs;
        }

        /// <summary>
        /// 验证密码
        /// </summary>
        /// <param name="strPwd">验证密码</param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            // Returns 2 without looking at strPwd.
            return 2;
        }

        /// <summary>
        /// 获取设备唯一标识
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            // Returns info index 9 of the signing certificate through the same lazy
            // initialisation. Errors go to ShowLog rather than WriteLog. The client DeviceNum, by
            // contrast, always returns an empty string.
            try
            {
                string proCode = GetProCode();
                if (oSignCert == null)
                {
                    InitCer(proCode);
                }
                return  NetcaPKI.getX509CertificateInfo(oSignCert, 9).ToString();
            }
            catch (System.Exception ex)
            {
                ShowLog("YZTCA驱动获取唯一标识符异常：" + ex.Message + System.Environment.NewLine + "YZTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Returns three constant entries, keyed by the labels for original data, public-key
        /// certificate and signature value. None of them comes from the device or from the cached
        /// certificates.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>
            {
                {"数据原文", "MQ=="},
                {"数据公钥", "MIIDiDCCAvGgAwIBAgIQXZFGPClsiuGei4HdzJINoDANBgkqhkiG9w0BAQUFADAkMQswCQYDVQQGEwJDTjEVMBMGA1UEChMMQ0ZDQSBURVNUIENBMB4XDTExMDQxODAzMTgyNVoXDTEyMDQxODAzMTgyNVowgY4xCzAJBgNVBAYTAkNOMRUwEwYDVQQKEwxDRkNBIFRFU1QgQ0ExDTALBgNVBAsTBFlDQ0ExDjAMBgNVBAsTBVVuaXRzMUkwRwYDVQQDHkAAMAA0ADEAQAA3ADQAMgAwADEAMQAwADQAMQA4ADAAMQBAbUuL1VNVT01OAFP3AEAAMAAwADAAMAAwADAAMAAxMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQC7FVAh4EzK89OeXDma9fsA1WIZc4TvsINxjZJF6GmxNrUoD8vxBhs6TSyDU3YYP02Yy63geUZoGoxXg7RRgRM/qHDqO2JQtGaSXN8ugr6j5+7oQFckYpRIQYsBQHNiVK3Wv3r/Yfu8vq6ytQPIONzvuH7XV0uD+Fs+3Bqjmjyo9QIDAQABo4IBTjCCAUowHwYDVR0jBBgwFoAURnLcJXKfAk5Vg7WA+Qvb6ZOz9EUwHQYDVR0OBBYEFF+KY7taMD7hHpEGTpTKvK4FCowAMAsGA1UdDwQEAwIHgDAMBgNVHRMEBTADAQEAMIHsBgNVHR8EgeQwgeEwTaBLoEmkRzBFMQswCQYDVQQGEwJDTjEVMBMGA1UEChMMQ0ZDQSBURVNUIENBMQwwCgYDVQQLEwNDUkwxETAPBgNVBAMTCGNybDEyMV8xMIGPoIGMoIGJhoGGbGRhcDovL3Rlc3RsZGFwLmNmY2EuY29tLmNuOjM4OS9DTj1jcmwxMjFfMSxPVT1DUkwsTz1DRkNBIFRFU1QgQ0EsQz1DTj9jZXJ0aWZpY2F0ZVJldm9jYXRpb25MaXN0P2Jhc2U/b2JqZWN0Y2xhc3M9Y1JMRGlzdHJpYnV0aW9uUG9pbnQwDQYJKoZIhvcNAQEFBQADgYEAkGOVsu4O40rbjrgXx4VVidizGPyeD1PelV3WZczfYKwgdeLAEOmqj1jX1FNx3vrDBnCO66dqW5HQE58IJu2BImO6oflUy6Px37fvJ1cTPE2w/pf4K8wjxH5LchuwHS6/ToRIfST6aqGCut9koUVVQZjm9KQ3LfKpxx9XpDr475I="},
                {"数据签名值", "MIIEoAYJKoZIhvcNAQcCoIIEkTCCBI0CAQExCzAJBgUrDgMCGgUAMAsGCSqGSIb3DQEHAaCCA4wwggOIMIIC8aADAgECAhBdkUY8KWyK4Z6Lgd3Mkg2gMA0GCSqGSIb3DQEBBQUAMCQxCzAJBgNVBAYTAkNOMRUwEwYDVQQKEwxDRkNBIFRFU1QgQ0EwHhcNMTEwNDE4MDMxODI1WhcNMTIwNDE4MDMxODI1WjCBjjELMAkGA1UEBhMCQ04xFTATBgNVBAoTDENGQ0EgVEVTVCBDQTENMAsGA1UECxMEWUNDQTEOMAwGA1UECxMFVW5pdHMxSTBHBgNVBAMeQAAwADQAMQBAADcANAAyADAAMQAxADAANAAxADgAMAAxAEBtS4vVU1VPTU4AU/cAQAAwADAAMAAwADAAMAAwADEwgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBALsVUCHgTMrz055cOZr1+wDVYhlzhO+wg3GNkkXoabE2tSgPy/EGGzpNLINTdhg/TZjLreB5RmgajFeDtFGBEz+ocOo7YlC0ZpJc3y6CvqPn7uhAVyRilEhBiwFAc2JUrda/ev9h+7y+rrK1A8g43O+4ftdXS4P4Wz7cGqOaPKj1AgMBAAGjggFOMIIBSjAfBgNVHSMEGDAWgBRGctwlcp8CTlWDtYD5C9vpk7P0RTAdBgNVHQ4EFgQUX4pju1owPuEekQZOlMq8rgUKjAAwCwYDVR0PBAQDAgeAMAwGA1UdEwQFMAMBAQAwgewGA1UdHwSB5DCB4TBNoEugSaRHMEUxCzAJBgNVBAYTAkNOMRUwEwYDVQQKEwxDRkNBIFRFU1QgQ0ExDDAKBgNVBAsTA0NSTDERMA8GA1UEAxMIY3JsMTIxXzEwgY+ggYyggYmGgYZsZGFwOi8vdGVzdGxkYXAuY2ZjYS5jb20uY246Mzg5L0NOPWNybDEyMV8xLE9VPUNSTCxPPUNGQ0EgVEVTVCBDQSxDPUNOP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludDANBgkqhkiG9w0BAQUFAAOBgQCQY5Wy7g7jStuOuBfHhVWJ2LMY/J4PU96VXdZlzN9grCB14sAQ6aqPWNfUU3He+sMGcI7rp2pbkdATnwgm7YEiY7qh+VTLo/Hft+8nVxM8TbD+l/grzCPEfktyG7AdLr9OhEh9JPpqoYK632ShRVVBmOb0pDct8qnHH1ekOvjvkjGB3TCB2gIBATA4MCQxCzAJBgNVBAYTAkNOMRUwEwYDVQQKEwxDRkNBIFRFU1QgQ0ECEF2RRjwpbIrhnouB3cySDaAwCQYFKw4DAhoFADANBgkqhkiG9w0BAQEFAASBgEvdyNQz5q/y1STrkMYheFpmupFXv/7bzt3LDVQaf7+AERTUWRg3BnBY/uliF/wHwiaPoAhUo/v/oYZTZ+t4l9OgTYzXEASVo2KFcPjdP8CMxynw3N1OYN38E5GeU9dnE4xy3sHlTsT1h3ySM4M63qMbwYPldQ2xNn4HxCNulUuc"}
            };
        }
    }
}
