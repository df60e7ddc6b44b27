/*
 * Wraps a COM certificate component behind the CommonCA overrides so the rest of the program can
 * read certificates, sign, verify, encrypt and decrypt through one interface. The component is
 * created by CLSID. Each device call goes through late-bound InvokeMember and returns a JSON
 * string, which is parsed with JObject and read by member name. CAInit must run first to create
 * CerCom, and CertInit next to store the device serial in sserial, because the certificate, sign,
 * verify and decrypt calls pass that serial along with manufac. The PIN is asked for in a dialog
 * and kept in strPin until the component reports a PIN error. EpClientJS and EpClientObj emit the
 * browser-side version: object tags, plus script that makes the same calls against the same
 * control in the page.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using NorvoBex;

namespace NorvoBex.TALVIREX
{
    /// <summary>
    /// Keeps the COM object, the selected device serial, the cached PIN and the last certificate
    /// info per instance, so each instance needs its own CAInit and CertInit before use.
    /// </summary>
    class TALVIREXImp : CommonCA
    {
        /// <summary>
        /// The two ProgIDs handed out through GetProgID; they are separate from the CLSID that
        /// CAInit and EpClientObj use.
        /// </summary>
        private string[] ProgIDS = { "XSPDFCOMSDKEP.ActiveXCtrl.1", "CaLib.CACrypt.1" };

        /// <summary>
        /// Sent as the first argument of the GetCertInfo, DoSign, DoVerifySign and Decrypt calls;
        /// the generated script declares the same text in its own manufac variable, so a change
        /// here must be matched in EpClientJS.
        /// </summary>
        private string manufac = "Feitian Technologies Co., Ltd.";

        /// <summary>
        /// Device serial filled in by CertInit. It stays empty until then, so calls made before
        /// CertInit pass an empty serial to the component.
        /// </summary>
        private string sserial = "";

        /// <summary>
        /// Cached PIN shared by SignData and GetDecryptSK. While it is empty, the next of these
        /// calls opens the password dialog; each PIN error code clears it so the user is prompted
        /// again.
        /// </summary>
        private string strPin = "";

        /// <summary>
        /// Late-bound instance created in CAInit and set to null by CAClose. While it is null,
        /// calls through it throw a NullReferenceException; each override that uses it catches
        /// this, logs it and returns an empty string, 0 or "0".
        /// </summary>
        private Object CerCom = null;

        /// <summary>
        /// Parsed reply of the latest GetCertInfo call; each reader method refreshes it before
        /// reading, so it holds whichever certificate type was requested last.
        /// </summary>
        JObject cerinfo;

        /// <summary>
        /// Certificate type for the signing certificate; GetCertSN, GetCertUnitName,
        /// GetCertValidDate and GetCertConext pass it to GetCertInfo.
        /// </summary>
        public static int CER_SIGN = 1;

        /// <summary>
        /// Certificate type for the encryption certificate, used by GetCertEncrypt and the key
        /// branch of GetEncryptSK. The script uses the same values as 0x0001 and 0x0002. Both
        /// fields are static and not readonly, so assigning one changes it for every instance.
        /// </summary>
        public static int CER_CODE = 2;

        //获取CA类型
        public override int CAType()
        {
            return 149;
        }

        //获取ProgID，在Web生成控件时调用
        //控件Clsid可以从注册表中获取
        public override string[] GetProgID()
        {
            // Returns the field's array itself, so a caller that writes into it changes what later
            // calls return.
            return ProgIDS;
        }

        //CA驱动初始化
        public override int CAInit(int CAType)
        {

            // Returns 1 when CerCom is ready. If the CLSID cannot be created, CreateInstance
            // throws, and the method logs the error and returns 0.
            try
            {
                {
                    // Same CLSID as the CerCom object tag written by EpClientObj, so server-side
                    // and page-side code drive the same component.
                    Type cerComType = Type.GetTypeFromCLSID(new Guid("80E05AD8-46F6-4A45-942E-667010B2E10B"));

                    CerCom = Activator.CreateInstance(cerComType);
                    return 1;
                }

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "QQHECA驱动初始化异常：" + ex.Message + Environment.NewLine + "QQHECA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        //CA结束化
        public override void CAClose()
        {
            // Only drops the reference; the COM object goes away when its runtime wrapper is
            // collected, and calls made before the next CAInit fail with a null reference.
            CerCom = null;
        }

        //证书初始化
        public override int CertInit(int CertType, String szSignCert, String szEncCert)
        {//Catype 1：单证书，2：双证书
            try
            {
                // EnumAllDevice takes no arguments and returns JSON whose devices member is an
                // array of device objects.
                var deviceJSON = CerCom.GetType().InvokeMember("EnumAllDevice", BindingFlags.InvokeMethod, null, CerCom, null);
                JObject deviceInfo = JObject.Parse(deviceJSON.ToString());
                // Removing the brackets turns a one-element devices array into its lone object:
                // {"devices":[{"serialnumber":"A1"}]} yields {"serialnumber":"A1"}. An empty array
                // leaves an empty string that JObject.Parse rejects, so the method logs and
                // returns 0. Brackets inside values are removed as well.
                deviceInfo = JObject.Parse(deviceInfo["devices"].ToString().Replace("[", "").Replace("]", ""));
                // If serialnumber is missing, the indexer yields null and ToString throws; the
                // catch reports this as 0.
                sserial = deviceInfo["serialnumber"].ToString();
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "QQHECA证书初始化异常：" + ex.Message + Environment.NewLine + "QQHECA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Reads one certificate from the device by manufacturer, serial and type, and stores the
        /// parsed reply in cerinfo. It has no catch of its own: a null CerCom, a failed call or
        /// unparsable JSON propagates to the calling override, which logs it and returns an empty
        /// string.
        /// </summary>
        public void GetCertInfo(int certtype)
        {
            // certtype is boxed as an int argument and should be CER_SIGN or CER_CODE.
            var certInfo = CerCom.GetType().InvokeMember("GetCertInfo", BindingFlags.InvokeMethod, null, CerCom, new object[] { manufac, sserial, certtype });
            cerinfo = JObject.Parse(certInfo.ToString());
        }

        //获取证书序列号
        public override string GetCertSN()
        {
            // Returns the snumber member of the signing certificate; any exception is logged and
            // becomes an empty string.
            try
            {
                //获取证书信息
                GetCertInfo(CER_SIGN);

                //截取证书序列号
                return cerinfo["snumber"].ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "QQHECA证书获取序列号异常：" + ex.Message + Environment.NewLine + "QQHECA错误堆栈为：" + ex.StackTrace);

                return "";
            }
        }

        //获取证书中的单位名称
        public override string GetCertUnitName()
        {
            // usrname is a list of name=value pairs separated by '&', and the unit name is the
            // value of the fifth pair. For "a=1&b=2&c=3&d=4&O=Acme", splitting on '&' gives index
            // 4 "O=Acme", and splitting that on '=' gives "Acme". Fewer than five pairs, or a
            // fifth pair without '=', throws IndexOutOfRangeException, which is logged and turned
            // into "". Unlike the script's ClientSignCertCN, whitespace is kept.
            try
            {
                //获取证书信息
                GetCertInfo(CER_SIGN);

                //截取单位证书名称
                return cerinfo["usrname"].ToString().Split('&')[4].Split('=')[1].ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "QQHECA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "QQHECA错误堆栈为：" + ex.StackTrace);

                return "";
            }
        }

        //获取证书有效期
        public override string GetCertValidDate()
        {
            try
            {
                //获取证书信息
                GetCertInfo(CER_SIGN);

                // notafter is returned as the component's text without parsing, so its format is
                // whatever the device reports.
                return cerinfo["notafter"].ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "QQHECA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "QQHECA错误堆栈为：" + ex.StackTrace);

                return "";
            }
        }

        //获取证书中的颁发者
        public override string GetCertDN(String WhichDN)
        {
            try
            {
                // The same issuer text is returned for every WhichDN without a device call; the
                // script's Bfjg returns the identical string, so the two must change together.
                return "C = CN,S = HeiLongJiang,L = HaErBin,O = HeiLongJiang Provincial Certificate Authority co.Ltd,OU = HeiLongJiang Provincial Certificate Authority co.Ltd,CN = HeiLongJiang security CA";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "QQHECA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "QQHECA错误堆栈为：" + ex.StackTrace);

                return "";
            }
        }

        //获取签名证书
        public override string GetCertConext()
        {

            try
            {
                //获取证书信息
                GetCertInfo(CER_SIGN);

                // content is the same member GetCertEncrypt reads, here for the signing
                // certificate.
                return cerinfo["content"].ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "QQHECA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "QQHECA错误堆栈为：" + ex.StackTrace);

                return "";
            }
        }

        //签名数据
        public override String SignData(String strData, short nDigest)  // 数字签名（原文，签名算法：1–SHA1, 2–SHA256,3-sha3-256,4-SM3）
        {
            String SingData;
            try
            {
                JObject json;

                // The dialog opens only when no PIN is cached; after one accepted entry, later
                // signatures and decryptions reuse strPin without asking.
                if (strPin == "")
                {
                    frmPassWord PassForm = new frmPassWord();
                    PassForm.ShowDialog();
                    strPin = PassForm.passText;
                }

                // DoSign receives manufacturer, serial, PIN and the original text, and replies
                // with JSON carrying errcode and either pinrtry or signdst.
                var signData = CerCom.GetType().InvokeMember("DoSign", BindingFlags.InvokeMethod, null, CerCom, new object[] { manufac, sserial, strPin, strData });
                json = JObject.Parse(signData.ToString());

                // Both codes are treated as a wrong PIN, and the remaining tries are shown from
                // pinrtry. Each error branch clears strPin and returns "" without throwing. A
                // reply without errcode makes this comparison throw, which the catch turns into
                // "".
                if (json["errcode"].ToString() == "0x0a000024" || json["errcode"].ToString() == "0x0a000026")
                {
                    MessageBox.Show("您当前密码输入错误！！还剩余" + json["pinrtry"].ToString() + "次尝试机会！！");
                    strPin = "";
                    return "";
                }
                if (json["errcode"].ToString() == "0x0a000027")
                {
                    MessageBox.Show("您当前密码输入长度无效！！");
                    strPin = "";
                    return "";
                }
                if (json["errcode"].ToString() == "0x0a000025")
                {
                    MessageBox.Show("您的UKey已经锁死！！");
                    strPin = "";
                    return "";
                }
                // Any other errcode falls through to here; if signdst is missing, ToString on null
                // throws and the catch returns "".
                SingData = json["signdst"].ToString();
                return SingData;
            }

            catch (Exception ex)
            {
                // The log entry includes the full original text that was to be signed.
                WriteLog(LogLevel.Error, "QQHECA签名异常：" + ex.Message + Environment.NewLine + "QQHECA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);

                return "";
            }
        }

        //验证数据签名
        public override String DataVerify(String strOrgData, String strCer, String StrDs, short nDigest, String strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Only the original text and the signature value go to the component, together
                // with manufac and the serial set by CertInit.
                var verifyData = CerCom.GetType().InvokeMember("DoVerifySign", BindingFlags.InvokeMethod, null, CerCom, new object[] { manufac, sserial, strOrgData, StrDs });
                JObject json = JObject.Parse(verifyData.ToString());
                // The result is a string: "1" only when errcode is exactly "0", and "0" for any
                // other code (for example "0x0a000001") or any exception.
                if (!(json["errcode"].ToString() == "0"))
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
                WriteLog(LogLevel.Error, "QQHECA验签异常：" + ex.Message + Environment.NewLine + "QQHECA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);

                return "0";
            }
        }

        public override String DataVerifyOnServer(String OrgDate, String Cer, String Ds)
        {
            // Returns "0" for every input, the same value DataVerify uses for a failed check.
            return "0";
        }

        //获取加密证书
        public override String GetCertEncrypt()
        {
            try
            {
                // Returns the content member of the encryption certificate; any failure is logged
                // and gives "".
                GetCertInfo(CER_CODE);

                {
                    return cerinfo["content"].ToString();
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "QQHECA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "QQHECA错误堆栈为：" + ex.StackTrace);

                return "";
            }
        }

        //对称密钥加密
        public override String GetEncryptSK(String strData, String strCertPath)
        {
            //此加密方式为公钥加密
            string ReCer;
            // Chooses where the public key comes from: a certificate file at strCertPath when it
            // exists, otherwise the encryption certificate on the key. File.Exists returns false
            // for a null or empty path, so those go to the key branch.
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tQQHECA使用软证书加密");
                // Turns PEM text into plain base64 by removing the BEGIN and END lines and every
                // CR and LF. This read is outside the try, so an IO error here reaches the caller.
                var Cer = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                Cer = Cer.Replace("\r", "");
                Cer = Cer.Replace("\n", "");

                try
                {
                    // Decoding yields the DER bytes of the certificate; text that is not valid
                    // base64 throws FormatException, caught below with "" as result.
                    var bpublickey = Convert.FromBase64String(Cer);
                    // Writes the bytes to enc.cer relative to the process's current directory,
                    // replacing any earlier file of that name; GetCertInfoEx is then given this
                    // file name, not the bytes.
                    System.IO.FileStream fs = new System.IO.FileStream("enc.cer", System.IO.FileMode.Create);
                    fs.Write(bpublickey, 0, bpublickey.Length);
                    fs.Flush();
                    fs.Close();

                        // GetCertInfoEx reads the written file and returns JSON whose pubkey
                        // member is the key passed to EncryptEx.
                        var rtn1 = CerCom.GetType().InvokeMember("GetCertInfoEx", BindingFlags.InvokeMethod, null, CerCom, new object[] { "enc.cer" });
                        JObject bToObj1 = JObject.Parse(rtn1.ToString());
                        var enpubkey = bToObj1["pubkey"].ToString();

                        // EncryptEx needs only the public key and the data, not the device serial;
                        // the ciphertext comes back in the signdst member.
                        var endata = CerCom.GetType().InvokeMember("EncryptEx", BindingFlags.InvokeMethod, null, CerCom, new object[] { enpubkey, strData });
                        JObject bToObj = JObject.Parse(endata.ToString());
                        ReCer = bToObj["signdst"].ToString();

                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "QQHECA证书公钥加密异常：" + ex.Message + Environment.NewLine + "QQHECA错误堆栈为：" + ex.StackTrace);
                    ReCer = "";
                }
            }
            else
            {
                ShowLog("\tQQHECA使用CA锁加密");
                try
                {
                    // Key branch: same encryption, but the public key comes from the CER_CODE
                    // certificate of the device, so sserial must already be set by CertInit.
                    GetCertInfo(CER_CODE);
                    var pubkey = cerinfo["pubkey"].ToString();
                    var datas = CerCom.GetType().InvokeMember("EncryptEx", BindingFlags.InvokeMethod, null, CerCom, new object[] { pubkey,strData });
                    JObject bToObj = JObject.Parse(datas.ToString());
                    ReCer = bToObj["signdst"].ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "QQHECA读Key加密异常：" + ex.Message + Environment.NewLine + "QQHECA错误堆栈为：" + ex.StackTrace);

                    ReCer = "";
                }

            }
            // Ciphertext from either branch, or "" when that branch failed.
            return ReCer;
        }

        //数据解密时需要检查密码
        public override String GetDecryptSK(String strData)
        {
            try
            {
                // strPin is shared with SignData, so a PIN entered for signing is reused here, and
                // the reverse.
                if (strPin == "")
                {
                    frmPassWord PassForm = new frmPassWord();
                    PassForm.ShowDialog();
                    strPin = PassForm.passText;
                }
                // Argument order differs from DoSign: the data comes before the PIN.
                var dedata = CerCom.GetType().InvokeMember("Decrypt", BindingFlags.InvokeMethod, null, CerCom, new object[] { manufac, sserial, strData,strPin });
                JObject bToObj = JObject.Parse(dedata.ToString());
                // Same PIN error handling as SignData: wrong PIN with retry count, invalid length
                // and locked key each show a message, clear strPin and return "".
                if (bToObj["errcode"].ToString() == "0x0a000024" || bToObj["errcode"].ToString() == "0x0a000026")
                {
                    MessageBox.Show("您当前密码输入错误！！还剩余" + bToObj["pinrtry"].ToString() + "次尝试机会！！");
                    strPin = "";
                    return "";
                }
                if (bToObj["errcode"].ToString() == "0x0a000027")
                {
                    MessageBox.Show("您当前密码输入长度无效！！");
                    strPin = "";
                    return "";
                }
                if (bToObj["errcode"].ToString() == "0x0a000025")
                {
                    MessageBox.Show("您的UKey已经锁死！！");
                    strPin = "";
                    return "";
                }

                // The decrypted text is read from the signsrc member.
                return bToObj["signsrc"].ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "QQHECA数据解密异常：" + ex.Message + Environment.NewLine + "QQHECA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds the client script as text; each line becomes a global or a prototype override on
        /// EpCaObj. Both branches call the CerCom control in the same way. The branch used when
        /// UseCustomLayOut is false also writes each result into a page element whose id contains
        /// the [PID] token.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            String strPath = "";

            //读取路径，拼接出弹出URL
            if (System.Web.HttpContext.Current != null)
            {
                // With ApplicationPath "/app/", the trim gives "/app" and the URL starts
                // "/app/pages/pwd.htm?id=537"; for the root "/" it starts "/pages/pwd.htm". The id
                // is the current millisecond, 0 to 999. Without an HttpContext the path stays
                // empty, and the script's url is ''.
                strPath = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + System.DateTime.Now.Millisecond + "&Title=输入口令&Info=请输入设备的用户口令:";
            }

            StringBuilder sb = new StringBuilder();
            // In both branches the script keeps its own manufac, sserial, cerinfo and strPin
            // globals, mirroring this class's fields, and GetCertID re-enumerates devices and
            // takes devices[0] on every call.
            if (UseCustomLayOut)
            {
                //1.定义全局变量
                sb.AppendLine("var manufac = 'Feitian Technologies Co., Ltd.'; var sserial=''; var CER_SIGN = 0x0001; var CER_CODE = 0x0002; var cerinfo ='';var strPin='';");
                //2.自定义方法
                sb.AppendLine("function GetCertID(certtype){var rtn = $$('CerCom').EnumAllDevice(); var bToObj= JSON.parse(rtn); sserial = bToObj.devices[0].serialnumber; var sresult = $$('CerCom').GetCertInfo(manufac ,sserial, certtype); cerinfo = JSON.parse(sresult); }");
                //3.重写BASE方法
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { var rtn = $$('CerCom').EnumAllDevice(); if(rtn=='') return false; else { var bToObj= JSON.parse(rtn); sserial = bToObj.devices[0].serialnumber; return true;}}");
                // Each getter calls GetCertID first, so the serial and certificate info are read
                // again from the first device each time; any script error becomes a ThrowEx
                // message asking the user to check the key.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ GetCertID(CER_SIGN); return cerinfo.snumber; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // Same fifth-pair parsing as GetCertUnitName, then all whitespace is removed with
                // /\s+/g; the backslash is doubled because the regex sits inside a C# string
                // literal.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{var rtn1; GetCertID(CER_SIGN); var rtn = cerinfo.usrname; rtn1 = rtn.split('&')[4].split('=')[1];rtn1=rtn1.replace(/\\s+/g,'');return rtn1;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ GetCertID(CER_SIGN); return cerinfo.content;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function(){try{ GetCertID(CER_CODE); return cerinfo.content;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
                // Returns whatever sserial holds, which is set only by InitClientCert, GetCertID
                // or Decrypt having run earlier in the page.
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return sserial; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ GetCertID(CER_CODE); return cerinfo.pubkeyid;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');} }");
                // Reads from the KG_HADR_FACE object declared in EpClientObj, not from CerCom.
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return $$('KG_HADR_FACE').ReadSignature(); }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ GetCertID(CER_SIGN); return cerinfo.notafter; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // The PIN is asked for through showModalDialog at the URL built above and kept in
                // the script's strPin. The same three error groups clear it and return '', as in
                // the C# SignData. DoSign uses sserial as a previous call left it.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ var url='" + strPath + "';if(strPin ==''||strPin == undefined){ strPin=window.showModalDialog(url,null,'dialogHeight=60px;dialogWidth=80px;resizable:yes');} var signdata = $$('CerCom').DoSign(manufac, sserial, strPin, OrgData); var bToObj= JSON.parse(signdata); if(bToObj.errcode=='0x0a000024'||bToObj.errcode=='0x0a000026') { var tryrtn = bToObj.pinrtry; alert('您当前密码输入错误！！还剩余'+ tryrtn +'次尝试机会！！'); strPin=''; return ''; } else if(bToObj.errcode=='0x0a000027'){ alert('您当前密码输入长度无效！！'); strPin=''; return '';  } else if(bToObj.errcode=='0x0a000025'){ alert('您的UKey已经锁死！！'); strPin=''; return '';} return bToObj.signdst; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                // errcode == 0 is a loose comparison, so the string '0' returned by the component
                // counts as success.
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ var rtn = $$('CerCom').DoVerifySign(manufac, sserial, OrgData, SinInfo); var bToObj= JSON.parse(rtn); return bToObj.errcode == 0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ GetCertID(CER_CODE); var enpubkey = cerinfo.pubkey;   var endata = $$('CerCom').EncryptEx(enpubkey,OrgData);  bToObj= JSON.parse(endata); return bToObj.signdst;}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // Decrypt enumerates devices itself and sets sserial, so it does not depend on an
                // earlier GetCertID.
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ var url='" + strPath + "';if(strPin ==''||strPin == undefined){ strPin=window.showModalDialog(url,null,'dialogHeight=60px;dialogWidth=80px;resizable:yes');} var rtn = $$('CerCom').EnumAllDevice(); var bToObj= JSON.parse(rtn); sserial = bToObj.devices[0].serialnumber; var dedata = $$('CerCom').Decrypt(manufac, sserial, JiaMiData, strPin); bToObj= JSON.parse(dedata); if(bToObj.errcode=='0x0a000024'||bToObj.errcode=='0x0a000026') { var tryrtn = bToObj.pinrtry; alert('您当前密码输入错误！！还剩余'+ tryrtn +'次尝试机会！！'); strPin=''; return ''; } else if(bToObj.errcode=='0x0a000027'){ alert('您当前密码输入长度无效！！'); strPin=''; return '';  } else if(bToObj.errcode=='0x0a000025'){ alert('您的UKey已经锁死！！'); strPin=''; return '';} bToObj= JSON.parse(dedata); return bToObj.signsrc; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                // Decrypt1 takes the PIN as a parameter that shadows the global strPin, so the
                // resets to '' in its error branches touch only the local copy and the cached PIN
                // stays.
                sb.AppendLine("EpCaObj.prototype.Decrypt1 = function (JiaMiData,strPin) {try{ var rtn = $$('CerCom').EnumAllDevice(); var bToObj= JSON.parse(rtn); sserial = bToObj.devices[0].serialnumber; var dedata = $$('CerCom').Decrypt(manufac, sserial, JiaMiData, strPin); bToObj= JSON.parse(dedata); if(bToObj.errcode=='0x0a000024'||bToObj.errcode=='0x0a000026') { var tryrtn = bToObj.pinrtry; alert('您当前密码输入错误！！还剩余'+ tryrtn +'次尝试机会！！'); strPin=''; return ''; } else if(bToObj.errcode=='0x0a000027'){ alert('您当前密码输入长度无效！！'); strPin=''; return '';  } else if(bToObj.errcode=='0x0a000025'){ alert('您的UKey已经锁死！！'); strPin=''; return '';} bToObj= JSON.parse(dedata); return bToObj.signsrc; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                // Must match the string returned by GetCertDN.
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { return 'C = CN,S = HeiLongJiang,L = HaErBin,O = HeiLongJiang Provincial Certificate Authority co.Ltd,OU = HeiLongJiang Provincial Certificate Authority co.Ltd,CN = HeiLongJiang security CA';}");
                // Accepts every PIN, as CheckUserPin does on the server side.
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { return 1; }");
            }
            else
            {
                //1.定义全局变量
                sb.AppendLine("var manufac = 'Feitian Technologies Co., Ltd.'; var sserial=''; var CER_SIGN = 0x0001; var CER_CODE = 0x0002; var cerinfo ='';var strPin='';");
                //2.自定义方法
                sb.AppendLine("function GetCertID(certtype){var rtn = $$('CerCom').EnumAllDevice(); var bToObj= JSON.parse(rtn); sserial = bToObj.devices[0].serialnumber; var sresult = $$('CerCom').GetCertInfo(manufac ,sserial, certtype); cerinfo = JSON.parse(sresult); }");
                //3.重写BASE方法
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ var rtn = $$('CerCom').EnumAllDevice();var bToObj= JSON.parse(rtn); if(bToObj.devices==null) return false; else return true;}catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                // From here, each getter also stores its result in the matching [PID] element (SN,
                // CN, PublicKey, EPublicKey, DeviceNum, CK, QZ, YXQ) before returning it.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ GetCertID(CER_SIGN); var rtn = cerinfo.snumber; $$('[PID]SN').value = rtn ;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ GetCertID(CER_SIGN); var rtn = cerinfo.usrname; var rtn1 = rtn.split('&')[4].split('=')[1];rtn1=rtn1.replace(/\\s+/g,'');$$('[PID]CN').value=rtn1; return rtn1;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ GetCertID(CER_SIGN); var rtn = cerinfo.content; $$('[PID]PublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function(){try{ GetCertID(CER_CODE); var rtn = cerinfo.content; $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = sserial; $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ GetCertID(CER_CODE); var rtn = cerinfo.pubkeyid; $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');} }");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = $$('KG_HADR_FACE').ReadSignature();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ GetCertID(CER_SIGN); var rtn = cerinfo.notafter; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // This SignData also copies the original text into [PID]OrgData before signing,
                // and the signature into [PID]DS afterwards.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var url='" + strPath + "';if(strPin ==''||strPin == undefined){ strPin=window.showModalDialog(url,null,'dialogHeight=60px;dialogWidth=80px;resizable:yes');} var signdata = $$('CerCom').DoSign(manufac, sserial, strPin, OrgData); var bToObj= JSON.parse(signdata); if(bToObj.errcode=='0x0a000024'||bToObj.errcode=='0x0a000026') { var tryrtn = bToObj.pinrtry; alert('您当前密码输入错误！！还剩余'+ tryrtn +'次尝试机会！！'); strPin=''; return ''; } else if(bToObj.errcode=='0x0a000027'){ alert('您当前密码输入长度无效！！'); strPin=''; return '';  } else if(bToObj.errcode=='0x0a000025'){ alert('您的UKey已经锁死！！'); strPin=''; return '';} var rtn = bToObj.signdst; $$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ var rtn = $$('CerCom').DoVerifySign(manufac, sserial, OrgData, SinInfo); var bToObj= JSON.parse(rtn); return bToObj.errcode == 0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ GetCertID(CER_CODE); var enpubkey = cerinfo.pubkey;   var endata = $$('CerCom').EncryptEx(enpubkey,OrgData);  bToObj= JSON.parse(endata); return bToObj.signdst;}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ var url='" + strPath + "';if(strPin ==''||strPin == undefined){ strPin=window.showModalDialog(url,null,'dialogHeight=60px;dialogWidth=80px;resizable:yes');} var rtn = $$('CerCom').EnumAllDevice(); var bToObj= JSON.parse(rtn); sserial = bToObj.devices[0].serialnumber; var dedata = $$('CerCom').Decrypt(manufac, sserial, JiaMiData, strPin); bToObj= JSON.parse(dedata); if(bToObj.errcode=='0x0a000024'||bToObj.errcode=='0x0a000026') { var tryrtn = bToObj.pinrtry; alert('您当前密码输入错误！！还剩余'+ tryrtn +'次尝试机会！！'); strPin=''; return ''; } else if(bToObj.errcode=='0x0a000027'){ alert('您当前密码输入长度无效！！'); strPin=''; return '';  } else if(bToObj.errcode=='0x0a000025'){ alert('您的UKey已经锁死！！'); strPin=''; return '';} bToObj= JSON.parse(dedata); return bToObj.signsrc; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                sb.AppendLine("EpCaObj.prototype.Decrypt1 = function (JiaMiData,strPin) {try{ var rtn = $$('CerCom').EnumAllDevice(); var bToObj= JSON.parse(rtn); sserial = bToObj.devices[0].serialnumber; var dedata = $$('CerCom').Decrypt(manufac, sserial, JiaMiData, strPin); bToObj= JSON.parse(dedata); if(bToObj.errcode=='0x0a000024'||bToObj.errcode=='0x0a000026') { var tryrtn = bToObj.pinrtry; alert('您当前密码输入错误！！还剩余'+ tryrtn +'次尝试机会！！'); strPin=''; return ''; } else if(bToObj.errcode=='0x0a000027'){ alert('您当前密码输入长度无效！！'); strPin=''; return '';  } else if(bToObj.errcode=='0x0a000025'){ alert('您的UKey已经锁死！！'); strPin=''; return '';} bToObj= JSON.parse(dedata); return bToObj.signsrc; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { return 'C = CN,S = HeiLongJiang,L = HaErBin,O = HeiLongJiang Provincial Certificate Authority co.Ltd,OU = HeiLongJiang Provincial Certificate Authority co.Ltd,CN = HeiLongJiang security CA';}");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { return 1; }");
            }
            return sb;
        }

        /// <summary>
        /// Emits two zero-size object tags. Their ids, CerCom and KG_HADR_FACE, are the names the
        /// EpClientJS script looks up, and the first classid is the one CAInit creates on the
        /// server.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<object classid='clsid:80E05AD8-46F6-4A45-942E-667010B2E10B' height='0' width='0' id='CerCom' ></object>");
            sb.AppendLine("<object classid='clsid:101718EA-1CBC-41F4-9198-3E365FF77EA8' width='0' height='0' id='KG_HADR_FACE'></object>");
            return sb;
        }

        public override String EpClientAxdName()
        {
            return "";
        }
        public override String ZhengShuType()
        {
            return "2";
        }

        //解密时检查密码
        public override StringBuilder EpClientJS4JS()
        {
            // No extra script is emitted for this CA.
            return new StringBuilder();
        }

        //检查密码
        public override int CheckUserPin(String strPwd)
        {
            return 1;
        }

        /// <summary>
        /// Reads the key serial through the AxiSignaturePortal control rather than CerCom, so it
        /// does not need CAInit or CertInit.
        /// </summary>
        public override string GetDeviceNum()
        {
            AxiSignaturePortalLib.AxiSignaturePortal portal = null;
            try
            {
                // Adding the control to a Form between BeginInit and EndInit, as designer code
                // does, gives the ActiveX control a container before its methods are called; the
                // Form is never shown.
                portal = new AxiSignaturePortalLib.AxiSignaturePortal();
                ((System.ComponentModel.ISupportInitialize)(portal)).BeginInit();
                System.Windows.Forms.Form form = new System.Windows.Forms.Form();
                form.Controls.Add(portal);
                ((System.ComponentModel.ISupportInitialize)(portal)).EndInit();
                portal.WebShowInternalMsg(false);
                return portal.WebGetKeySn();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "QQHECA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "QQHECA错误堆栈为：" + ex.StackTrace);
                // Logs and rethrows, so unlike the other overrides, a failure here reaches the
                // caller instead of becoming an empty string.
                throw ex;
            }
            finally
            {
                // The control is disposed whether the serial was read or an exception was thrown.
                if (portal != null)
                    portal.Dispose();
            }
        }

        public override int GetCerType()
        {
            return 2;
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary of fixed base64 sample values on each call: original data, a
            // certificate and a signature value, under Chinese labels.
            Dictionary<string, string> temp = new Dictionary<string, string>();
            temp["数据原文"] = "MQ==";
            temp["数据公钥"] = "MIICmTCCAj+gAwIBAgIIIBcJFQAAExQwCgYIKoEcz1UBg3UwgdcxITAfBgNVBAMMGEhlaUxvbmdKaWFuZyBzZWN1cml0eSBDQTE9MDsGA1UECww0SGVpTG9uZ0ppYW5nIFByb3ZpbmNpYWwgQ2VydGlmaWNhdGUgQXV0aG9yaXR5IGNvLkx0ZDE9MDsGA1UECgw0SGVpTG9uZ0ppYW5nIFByb3ZpbmNpYWwgQ2VydGlmaWNhdGUgQXV0aG9yaXR5IGNvLkx0ZDEQMA4GA1UEBwwHSGFFckJpbjEVMBMGA1UECAwMSGVpTG9uZ0ppYW5nMQswCQYDVQQGEwJDTjAeFw0xNzA5MTUwNjU0NTZaFw0xODA5MTUwNjU0NTZaMHsxDzANBgNVBAMMBuW8oOWbmzEtMCsGA1UECgwk5YWs5YWx6LWE5rqQ5Lqk5piT5a+G6ZKl55uW56ug5rWL6K+VMRUwEwYDVQQHDAzlk4jlsJTmu6jluIIxFTATBgNVBAgMDOm7kem+meaxn+ecgTELMAkGA1UEBhMCQ04wWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAAQyDpNaj/Ack3ALTQEkg85PEfi9OVjluCkm7rEIdwdazOtoaeaaPdgIl8wu/VhxcmuDy96eYCVK+d7hsK9AEi5io1AwTjAMBgNVHQ8EBQMDB/+AMB8GA1UdIwQYMBaAFGrUTbBgeJpyt5Xj5WtfCOXMXRMDMB0GA1UdDgQWBBTZwfktgJUimys5Y9VfEPAMoSvPazAKBggqgRzPVQGDdQNIADBFAiEA7wggDijk5nT9d47I4mOmadwb+84VV+qPQKJbI2GeRwYCIBS2wO4RVxAcCSkLc/bnD4saXol1sLTvwGk+PoPJ0Gqy";
            temp["数据签名值"] = "MEQaIAlpbj5o+Y50I9+mc7T+yDZCKC0mGq59N7qYmmmC4CS1GiDbTqCi8odUAumKo7SBe7XaSg1I9BMfYLcdo8aKbdYb9A==";

            return temp;
        }

        public override bool IsCheckOverdue()
        {
            return true;
        }

        public override bool NeedRootCheck()
        {
            return false;
        }
    }
}
