/*
 * Wraps a COM certificate component, created from its CLSID and driven through late-bound
 * InvokeMember calls, as a CommonCA driver that reports type 133. The driver supplies device,
 * certificate, signing, verification and envelope operations. CAInit or GetDeviceNum creates the
 * shared instance. CertInit clears the cached certificate data, and the certificate readers refill
 * it lazily through InitCert, so later readers reuse one BlicRead result. Most methods catch
 * failures, log them through ShowLog and return an empty string or 0. The class also emits the
 * browser object tag and the JavaScript that calls the same component methods on the client, plus
 * a server routine that builds its own instance and exchanges data with a web service.
 */
using NorvoBex.PHIDService;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Windows.Forms;

namespace NorvoBex.DZYYCA
{
    class DZYYCAImp : CommonCA
    {
        /// <summary>
        /// GetProgID returns this array itself rather than a copy, so a caller that edits it
        /// changes what later calls see.
        /// </summary>
        string[] ProgIDS = new string[] { "PkiAtv.pkiAtvNew.1" };
        /// <summary>
        /// Shared component instance. CAInit or GetDeviceNum sets it and CAClose clears it. Other
        /// methods never recreate it, so calling them while it is null throws a
        /// NullReferenceException. Inside a try block that exception is logged and mapped to the
        /// method's failure value.
        /// </summary>
        object blicAtvNew;
        /// <summary>
        /// Cached BlicRead text from InitCert; empty means not yet read. CertInit resets it so the
        /// next reader fetches it again. If BlicRead itself returns empty, every reader calls
        /// InitCert again.
        /// </summary>
        private string decodedata = "";
        public override int CAType()
        {
            return 133;
        }


        public override string[] GetProgID()
        {
            return this.ProgIDS;
        }

        /// <summary>
        /// Returns 1 once the component is created from its CLSID. Returns 0 after logging the
        /// message and stack trace when the class cannot be resolved or instantiated. The CAType
        /// argument plays no part in the call.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                Guid BlicAtvNew_IID = new Guid("0DC9CA0C-ED42-4C87-A335-1B0BD043FC71");
                Type blicAtvNew1 = Type.GetTypeFromCLSID(BlicAtvNew_IID);
                blicAtvNew = Activator.CreateInstance(blicAtvNew1);
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("DZYYCA驱动初始化异常：" + ex.Message + Environment.NewLine + "DZYYCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }


        /// <summary>
        /// Only drops the reference. Afterwards, every method except GetDeviceNum fails until
        /// CAInit runs again.
        /// </summary>
        public override void CAClose()
        {
            blicAtvNew = null;
        }

        public override String GetDeviceNum()
        {
            String Output;
            try
            {
                // Lazy creation lets the serial number be read without a prior CAInit. The new
                // instance stays in the field for later calls.
                if (blicAtvNew == null)
                {
                    Guid BlicAtvNew_IID = new Guid("0DC9CA0C-ED42-4C87-A335-1B0BD043FC71");
                    Type blicAtvNew1 = Type.GetTypeFromCLSID(BlicAtvNew_IID);
                    blicAtvNew = Activator.CreateInstance(blicAtvNew1);
                }
                // Any failure here, including a null return whose ToString throws, is swallowed
                // and turned into an empty string without logging.
                Output = blicAtvNew.GetType().InvokeMember("BLicGetDevSerialNum", BindingFlags.InvokeMethod, null, blicAtvNew, new object[] { }).ToString();
                return Output;
            }
            catch
            {
                return "";
            }
        }


        /// <summary>
        /// Unlike the other readers this has no try block, so a null instance or a component error
        /// propagates to the caller.
        /// </summary>
        public override String CheckKey()
        {
            String Output;
            Output = blicAtvNew.GetType().InvokeMember("BLicCheckKey", BindingFlags.InvokeMethod, null, blicAtvNew, new object[] { }).ToString();
            return Output;
        }

        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                this.decodedata = "";
                // The component is asked to initialise with argument 1. A result of exactly "0"
                // maps to success (1); any other text leads to a CurStatus call and a return of 0.
                String Output = blicAtvNew.GetType().InvokeMember("BLicSoftInit", BindingFlags.InvokeMethod, null, blicAtvNew, new object[] { 1 }).ToString().ToString();
                if(Output == "0")
                {
                    return 1;
                }
                // CurStatus is invoked only for its effect on the component; its return value is
                // discarded.
                blicAtvNew.GetType().InvokeMember("CurStatus", BindingFlags.InvokeMethod, null, blicAtvNew, new object[] { });
                return 0;
            }
            catch (Exception ex)
            {
                ShowLog("DZYYCA证书初始化异常：" + ex.Message + Environment.NewLine + "DZYYCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Runs BLicInit and ignores its result, then returns BlicRead's text. Callers store that
        /// text in decodedata and pass it to item and OID queries. Nothing is caught here, so
        /// errors surface in the caller's handler or propagate.
        /// </summary>
        public String InitCert()
        {
            blicAtvNew.GetType().InvokeMember("BLicInit", BindingFlags.InvokeMethod, null, blicAtvNew, new object[] { });
            String will = blicAtvNew.GetType().InvokeMember("BlicRead", BindingFlags.InvokeMethod, null, blicAtvNew, new object[] { }).ToString();
            return will;
        }


        public override String GetCertSN()
        {
            String Output;
            try
            {
                // Lazy fill of the cached certificate data. The same check appears in each
                // certificate reader and in GetEncryptSK, so one read serves them all until
                // CertInit clears it.
                if (string.IsNullOrEmpty(this.decodedata))
                {
                    this.decodedata = this.InitCert();
                }
                // Item index 2 is the same index the generated ClientSignCertSN script passes, so
                // server and browser read the same field.
                Output = blicAtvNew.GetType().InvokeMember("GetBLicItemInfo", BindingFlags.InvokeMethod, null, blicAtvNew, new object[] { this.decodedata, 2 }).ToString();
                return Output;
            }
            catch (Exception ex)
            {
                ShowLog("DZYYCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "DZYYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

 
        public override String GetCertUnitName()
        {
            // Here the lazy fill sits before the try block, so a failure inside InitCert
            // propagates instead of being logged and mapped to an empty string.
            if (string.IsNullOrEmpty(this.decodedata))
            {
                this.decodedata = this.InitCert();
            }
            String Output;
            try
            {
                // The OID string matches the one in the generated ClientSignCertCN script.
                Output = blicAtvNew.GetType().InvokeMember("BLicReadInfoByOID", BindingFlags.InvokeMethod, null, blicAtvNew, new object[] { this.decodedata, "0.6.3.1040.18" }).ToString();
                return Output;
            }
            catch (Exception ex)
            {
                ShowLog("DZYYCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "DZYYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override String GetCertValidDate()
        {
            String Output;
            try
            {
                if (string.IsNullOrEmpty(this.decodedata))
                {
                    this.decodedata = this.InitCert();
                }
                // The OID string matches the one in the generated CertYouXiaoQi script.
                Output = blicAtvNew.GetType().InvokeMember("BLicReadInfoByOID", BindingFlags.InvokeMethod, null, blicAtvNew, new object[] { this.decodedata, "0.6.3.1040.38" }).ToString();
                return Output;
            }
            catch (Exception ex)
            {
                ShowLog("DZYYCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "DZYYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override String GetCertDN(string WhichDN)
        {
            String Output;
            try
            {
                if (string.IsNullOrEmpty(this.decodedata))
                {
                    this.decodedata = this.InitCert();
                }
                // Item index 7 matches the generated Bfjg script. The WhichDN argument does not
                // influence which item is read.
                Output = blicAtvNew.GetType().InvokeMember("GetBLicItemInfo", BindingFlags.InvokeMethod, null, blicAtvNew, new object[] { this.decodedata, 7 }).ToString();
                return Output;
            }
            catch (Exception ex)
            {
                ShowLog("DZYYCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "DZYYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override String GetCertConext()
        {
            String Output;
            try
            {
                // Reads straight from the component without decodedata, so no InitCert is needed
                // first.
                Output = blicAtvNew.GetType().InvokeMember("BLicGetSignPubKey", BindingFlags.InvokeMethod, null, blicAtvNew, new object[] { }).ToString();
                return Output;
            }
            catch (Exception ex)
            {
                ShowLog("DZYYCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "DZYYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override String SignData(String strData, Int16 nDigest)
        {
            String Output;
            try
            {
                // The nDigest argument is not forwarded. The constant 33772 is passed here and
                // also in DataVerify, DecryptDataOnServer and the script's SignData and
                // VerifyData, keeping every sign and verify call on the same setting.
                Output = blicAtvNew.GetType().InvokeMember("BLicSign", BindingFlags.InvokeMethod, null, blicAtvNew, new object[] { strData, 33772 }).ToString();

                return Output;
            }
            catch (Exception ex)
            {
                // The log entry includes the original data being signed.
                ShowLog("DZYYCA签名异常：" + ex.Message + Environment.NewLine + "DZYYCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // The component takes certificate, original data, signature and then the constant,
                // which is not this method's parameter order. Digest, address, port and
                // server-verify arguments are not forwarded.
                object verifyResult = blicAtvNew.GetType().InvokeMember("BLicVerifySign", BindingFlags.InvokeMethod, null, this.blicAtvNew, new object[]
                {
                    strCer,
                    strOrgData,
                    StrDs,
                    (int)(33772)
                });
                // Only a result that converts to exactly 1 counts as verified, so 0, negative and
                // other codes all give "0". A null result converts to 0, and a non-numeric one
                // throws and is caught, so both also give "0".
                bool fl = Convert.ToInt32(verifyResult) == 1;
                if (fl)
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception ex)
            {
                ShowLog("DZYYCA验签异常：" + ex.Message + Environment.NewLine + "DZYYCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// Returns "0" without contacting any server or touching the component.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                return "0";
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "DZYYCA服务器验签异常：" + ex.Message + Environment.NewLine + "DZYYCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }
        public override String GetCertEncrypt()
        {
            string value;
            try
            {
                value = blicAtvNew.GetType().InvokeMember("BLicGetEncKey", BindingFlags.InvokeMethod, null, blicAtvNew, new object[] { }).ToString();
                // The encryption public key is written to the log before it is returned.
                ShowLog("IC卡内加密证书公钥：" + value.ToString());
                return value.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("DZYYCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "DZYYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Chooses between a certificate file and the key device. When strCertPath names an
        /// existing file, that file's certificate is used and an empty string replaces the cached
        /// certificate data. Otherwise the device's encryption key and decodedata are used. Either
        /// path returns an empty string on failure.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string str = "";
            if (File.Exists(strCertPath))
            {
                ShowLog("\tDZYYCA使用软证书加密");
                // Example: a file holding the BEGIN line, two base64 lines and the END line
                // becomes one unbroken base64 string after this Replace chain and the two
                // line-break removals.
                string strSigningCert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                strSigningCert = strSigningCert.Replace("\r", "");
                strSigningCert = strSigningCert.Replace("\n", "");
                try
                {
                    String Output = blicAtvNew.GetType().InvokeMember("BLicSoftInit", BindingFlags.InvokeMethod, null, blicAtvNew, new object[] { 1 }).ToString().ToString();
                    // The last two values are passed as strings here, while the generated Encrypt
                    // script passes them as numbers.
                    str = blicAtvNew.GetType().InvokeMember("BLicEnvelop", BindingFlags.InvokeMethod, null, blicAtvNew, new object[] { strData, strSigningCert, "", "131328", "1025" }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("DZYYCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "DZYYCA错误堆栈为：" + ex.StackTrace);
                    str = "";
                }
            }
            else
            {
                ShowLog("\tDZYYCA使用CA锁加密");
                try
                {
                    // GetCertEncrypt catches its own errors and may return an empty key. That key
                    // is then passed to BLicEnvelop unchanged.
                    string strSigningCert = this.GetCertEncrypt();
                    if (string.IsNullOrEmpty(this.decodedata))
                    {
                        this.decodedata = this.InitCert();
                    }
                    str = this.blicAtvNew.GetType().InvokeMember("BLicEnvelop", BindingFlags.InvokeMethod, null, this.blicAtvNew, new object[]
                    {
                            strData,
                            strSigningCert,
                            this.decodedata,
                            "131328",
                            "1025"
                    }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("DZYYCA读Key加密异常：" + ex.Message + Environment.NewLine + "DZYYCA错误堆栈为：" + ex.StackTrace);
                    str = "";
                }
            }
            return str;
        }





        /// <summary>
        /// Returns an empty string for any input without calling the component.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            string str = "";
            try
            {
                return str;
            }
            catch (Exception ex)
            {
                ShowLog("DZYYCA数据解密异常：" + ex.Message + Environment.NewLine + "DZYYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds browser script that adds methods to EpCaObj.prototype. Each method reaches the
        /// element with id blicAtvNew through $$ and mirrors a server method. A script-level
        /// decodedata variable caches BlicRead just as the field does here.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder js = new StringBuilder();
            js.AppendLine("var decodedata ='';");

            // These are interpolated strings, so each doubled brace emits a single brace in the
            // script. InitClientCert returns true only when BLicInit returns 0; otherwise it
            // returns undefined.
            js.AppendLine($"EpCaObj.prototype.InitClientCert = function () {{ try{{ var rtn = $$('blicAtvNew').BLicInit();if(rtn == 0){{return true;}} }}catch(ex){{ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}}}");

            js.AppendLine($"EpCaObj.prototype.InitCert = function () {{ decodedata = $$('blicAtvNew').BlicRead();}}");

            // Each reader writes its result into a page field named by the literal [PID] marker
            // plus a suffix such as SN or CN, then also returns it.
            js.AppendLine($"EpCaObj.prototype.ClientSignCertSN = function () {{try{{ if(decodedata == '')this.InitCert();var rtn = $$('blicAtvNew').GetBLicItemInfo(decodedata,2);$$('[PID]SN').value=rtn; return rtn;}}catch(ex){{ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}}}");

            js.AppendLine($"EpCaObj.prototype.ClientSignCertCN = function () {{try{{if(decodedata == '')this.InitCert(); var rtn = $$('blicAtvNew').BLicReadInfoByOID(decodedata,'0.6.3.1040.18');$$('[PID]CN').value=rtn; return rtn;}}catch(ex){{ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}}}");

            js.AppendLine($"EpCaObj.prototype.SignCert = function () {{try{{ var rtn = $$('blicAtvNew').BLicGetSignPubKey();$$('[PID]PublicKey').value=rtn; return rtn;}}catch(ex){{ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}}}");

            js.AppendLine($"EpCaObj.prototype.EncCert = function () {{try{{ var rtn = $$('blicAtvNew').BLicGetEncKey();$$('[PID]EPublicKey').value=rtn; return rtn;}}catch(ex){{ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}}}");

            js.AppendLine($"EpCaObj.prototype.DeviceNum = function () {{try{{   var rtn = $$('blicAtvNew').BLicGetDevSerialNum();$$('[PID]DeviceNum').value=rtn; return rtn;}}catch(ex){{ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}}}");

            // CertSubjectKeyID and QianZhangInfo always store and return an empty string.
            js.AppendLine($"EpCaObj.prototype.CertSubjectKeyID = function () {{try{{ var rtn = '';$$('[PID]CK').value=rtn; return rtn;}}catch(ex){{ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}}}");

            js.AppendLine($"EpCaObj.prototype.QianZhangInfo = function () {{ var rtn = '';$$('[PID]QZ').value=rtn; return rtn;}}");

            js.AppendLine($"EpCaObj.prototype.CertYouXiaoQi = function () {{try{{if(decodedata == '')this.InitCert(); var rtn = $$('blicAtvNew').BLicReadInfoByOID(decodedata,'0.6.3.1040.38');$$('[PID]YXQ').value=rtn; return rtn;}}catch(ex){{ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}}}");

            js.AppendLine($"EpCaObj.prototype.SignData = function (OrgData) {{try{{$$('[PID]OrgData').value=OrgData;var rtn = $$('blicAtvNew').BLicSign(OrgData,33772);$$('[PID]DS').value=rtn; return rtn;}}catch(ex){{ThrowEx('数据签名出现异常，请检查锁是否插好!');}}}}");

            // Returns true only for a result of 1, matching the rule DataVerify applies on the
            // server.
            js.AppendLine($"EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {{try{{ var rtn = $$('blicAtvNew').BLicVerifySign(SingCerInfo,OrgData, SinInfo, 33772);if(rtn == 1){{return true;}}else{{return false;}}}}catch(ex){{ThrowEx('数据验签出现异常!');}}}}");

            // Calls EncCert, which also writes the key into the EPublicKey field, then envelopes
            // with the cached decodedata, as the device path of GetEncryptSK does.
            js.AppendLine($"EpCaObj.prototype.Encrypt = function (OrgData) {{try{{if(decodedata == '')this.InitCert();var cert = this.EncCert();return $$('blicAtvNew').BLicEnvelop(OrgData,cert,decodedata,131328,1025);}}catch(ex){{ThrowEx('加密出现异常，请检查锁是否插好!');}}}}");

            js.AppendLine($"EpCaObj.prototype.Decrypt = function (JiaMiData) {{try{{ return $$('blicAtvNew').BusinessLicenceUnenvelop(lience, enValue, envData);}}catch(ex){{ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}}}");

            js.AppendLine($"EpCaObj.prototype.Bfjg = function () {{ try{{ if(decodedata == '')this.InitCert();var rtn = $$('blicAtvNew').GetBLicItemInfo(decodedata,7);return rtn;}}catch(ex){{ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}}}");

            // CheckPin returns 1 whatever pwd holds, as CheckUserPin does on the server.
            js.AppendLine($"EpCaObj.prototype.CheckPin = function (pwd) {{ try{{ return 1;}}catch(ex){{ThrowEx('密码缓存异常，请检查锁是否插好!');}}}}");

            return js;
        }


        public override StringBuilder EpClientObj()
        {
            StringBuilder html = new StringBuilder();
            // The class id matches the CLSID used in CAInit, and the element id is the name every
            // generated script function looks up. Changing either breaks those calls.
            html.AppendLine("<object classid='clsid:0DC9CA0C-ED42-4C87-A335-1B0BD043FC71' height='0' width='0' id='" + "blicAtvNew" + "'></object>");
            return html;
        }


        /// <summary>
        /// The driver names no separate client package, so this returns an empty string.
        /// </summary>
        public override String EpClientAxdName()
        {
            return "";
        }

        public override String ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// Returns a new, empty builder, so this driver contributes no script here.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder js = new StringBuilder();
            return js;
        }

        public override String DecryptDataOnServer(string strdata)
        {
            //读取证书包数据，获取原文并签名
            Object BlicAtvNew = Activator.CreateInstance(System.Type.GetTypeFromCLSID(new Guid("0DC9CA0C-ED42-4C87-A335-1B0BD043FC71")));
            // Uses a local instance rather than the field, so this path needs no CAInit and leaves
            // the shared instance untouched. Nothing in the method is caught, so any component or
            // service error propagates.
            string SignCert1 = BlicAtvNew.GetType().InvokeMember("BlicRead", BindingFlags.InvokeMethod, null, BlicAtvNew, new object[] { }).ToString();
            String SignInfo1 = BlicAtvNew.GetType().InvokeMember("BLicReadInfoByOID", BindingFlags.InvokeMethod, null, BlicAtvNew, new object[] { SignCert1, "0.6.3.1040.13" }).ToString();
            // An OID value is read from the certificate data and signed with the same constant
            // used elsewhere. Certificate, value and signature then go to the envelope service.
            String SignValue1 = BlicAtvNew.GetType().InvokeMember("BLicSign", BindingFlags.InvokeMethod, null, BlicAtvNew, new object[] { SignInfo1, 33772 }).ToString();
            PHIDService.BusinesslicEnvelopeService BusinesslicEnvelopeService1 = new PHIDService.BusinesslicEnvelopeService();
            //调用服务获取加密密钥
            string keydata = BusinesslicEnvelopeService1.BusinessLicenceUnenvelop(SignCert1, SignInfo1, SignValue1);
            // The key returned by registration is the one imported into the device on the next
            // call.
            keydata = BusinesslicEnvelopeService1.BusinessLicenceRegisterandGetPubkey(SignCert1, SignValue1);

            //将加密公钥更新到加密芯片，再加密并解密
            BlicAtvNew.GetType().InvokeMember("BLicImportEncKey", BindingFlags.InvokeMethod, null, BlicAtvNew, new object[] { keydata });
            string enc = BlicAtvNew.GetType().InvokeMember("BLicGetEncKey", BindingFlags.InvokeMethod, null, BlicAtvNew, new object[] { }).ToString();
            // The enveloped input is this fixed integer, encrypted with the device's encryption
            // key. The method's result is the service's unenvelope output for it and does not
            // depend on strdata.
            int inData = 12345;
            string outValue = BlicAtvNew.GetType().InvokeMember("BLicEnvelop", BindingFlags.InvokeMethod, null, BlicAtvNew, new object[] { inData, enc, SignCert1, 131328, 1025 }).ToString();
            return BusinesslicEnvelopeService1.BusinessLicenceUnenvelop(SignCert1, SignValue1, outValue);
        }
        /// <summary>
        /// Accepts any PIN, including null or empty, by returning 1.
        /// </summary>
        public override int CheckUserPin(String strPwd)
        {
            return 1;
        }
        public override int GetCerType()
        {
            return 1;
        }
        /// <summary>
        /// Returning false tells the host that this driver needs no root certificate check.
        /// </summary>
        public override bool NeedRootCheck()
        {
            return false;
        }


        /// <summary>
        /// Returns three fixed base64 entries keyed by labels for original data, public key and
        /// signature value. A new dictionary is built on each call, so a caller may modify it
        /// freely.
        /// </summary>
        public override System.Collections.Generic.Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>() {
                {"数据原文","MQ=="},
                {"数据公钥","MFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEZtqKhCclingTjoXAoZtV1cTzxHRxyZOFYjvpmFhDRMaRmmk1IdxLBaatHTYwVghwbqJP1k9DIbXWLqZmXQ50dw=="},
                {"数据签名值","MEQCIAcH+4rAbgKSb1/cM26lSpw4P6Wc7bYx3lyvI7VAAALJAiBdejWr+L4Fv6Mt9113/rVacolEHmZI0aiwQ9GRphQo2A=="}
            };
        }
    }
}
