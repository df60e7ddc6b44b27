/*
 * Wraps a COM security component, created from a fixed CLSID, behind the CFCAImp interface,
 * calling each of its SOF_ methods by late-bound reflection on the CAIS object. CAInit must run
 * first, because every other member dereferences CAIS, and CAClose drops it. Signing, decryption,
 * PIN checks and certificate export first call get_cert_id to pick a container name from the user
 * list. CertInit or GetCertConext caches the exported signing certificate in Signcer, and the
 * certificate-info getters read that cache without refreshing it. Most failures are logged and
 * turned into "", "0", 0 or 2. EpClientJS and EpClientObj emit page script and object tags that
 * repeat the same calls in the browser.
 */
using System;
using System.Text;
using System.IO;
using NorvoBex.CFCA;

namespace NorvoBex.OldYNCA
{
    /// <summary>
    /// Holds one COM instance and the last container name and certificates read from it, so one
    /// instance serves one key at a time and its cached fields change on every export call.
    /// </summary>
    class OldYNCAImp : CFCAImp
    {
        #region 变量
      
        /// <summary>
        /// Base64 signing certificate as returned by SOF_ExportUserCert. It stays "" until CertInit
        /// or GetCertConext succeeds, and GetCertSN, GetCertUnitName, GetCertValidDate and
        /// GetCertDN read it as it stands.
        /// </summary>
        String Signcer = "";/* 签名证书 */
        /// <summary>
        /// Encryption certificate from SOF_ExportExChangeUserCert. GetEncryptSK passes it to
        /// SOF_EncryptData when no certificate file is given.
        /// </summary>
        String Encer = "";/* 加密证书 */
        /// <summary>
        /// Late-bound COM object; it is null before CAInit and after CAClose, and every reflective
        /// call goes through it.
        /// </summary>
        Object CAIS ; /* OBJECT */ 
        /// <summary>
        /// Container name handed to SOF_SignData, SOF_DecryptData, SOF_Login and the export calls.
        /// It keeps its previous value when get_cert_id finds no non-empty container, including
        /// when the user list is empty.
        /// </summary>
        string cur_cert_id = "";//证书容器名
        #endregion

        #region 接口
        public override int CAType()
        {
            return 191;
        }
        /// <summary>
        /// Returns the ProgIDS array instance itself, so a caller that writes into it changes what
        /// later callers see.
        /// </summary>
        public override String[] GetProgID()
        {
            return ProgIDS;
        } 

        #endregion

        #region 实现
        /// <summary>
        /// The CAType argument plays no part; success depends only on whether the COM class can be
        /// created.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                // Resolves the COM class by CLSID rather than ProgID; the same CLSID appears in
                // the CAIS object tag that EpClientObj emits for the page. If creation fails, the
                // catch returns 0 and CAIS stays null.
                System.Type t = System.Type.GetTypeFromCLSID(new Guid("A252C809-ACF9-4391-96D7-2C2195FDA660"));
                CAIS  = System.Activator.CreateInstance(t)  ;
                return 1;
            }
            catch (Exception e)
            {
                ShowLog("OldYNCA驱动初始化异常：" + e.Message + System.Environment.NewLine + "OldYNCA错误堆栈为：" + e.StackTrace);
				return 0;
            }
        }

        //获取用户代码 
        private void get_cert_id()
        {
            // Calls with no arguments; the result is treated as a string through ToString() for
            // every slice below.
            object usrlst = CAIS.GetType().InvokeMember("SOF_GetUserList", System.Reflection.BindingFlags.InvokeMethod, null, CAIS, null);
            // SOF_GetUserList returns records joined by "&&&", each as "name||container"; the loop
            // walks them until one has a non-empty container. A last record with no
            // trailing "&&&" makes IndexOf return -1 and Substring throw, so callers rely on their
            // own catch.
            while (usrlst.ToString() != "")
            {
                int i = usrlst.ToString().IndexOf("&&&");
                string left = usrlst.ToString().Substring(0, i);
                string right = usrlst.ToString().Substring(i + 3, usrlst.ToString().Length - (i + 3));

                // Splits one record at its first "||"; a record without "||" makes Substring
                // throw, which surfaces in the caller's catch.
                int j = left.IndexOf("||");
                string name = left.Substring(0, j);
                string container = left.Substring(j + 2, left.Length - (j + 2));

                // Picks the first non-empty container in the list, so successive calls keep the
                // same key instead of alternating when two containers are present.
                if (container != "")
                {
                    cur_cert_id = container;
                    break;
                }
                usrlst = right;
            }
        } 
        public override void CAClose()
        {
            // After this, any call that reaches a try block fails with a null dereference, is
            // logged, and returns its failure value.
            CAIS = null;
        }

        /// <summary>
        /// 读取签名证书和加密证书
        /// </summary>
        /// <param name="CertType"></param>
        /// <param name="szSignCert"></param>
        /// <param name="szEncCert"></param>
        /// <returns></returns>
        public override int CertInit(int CertType,String szSignCert ,String szEncCert)
        {
            try
            {
                // Refreshes cur_cert_id before both exports, so the two certificates come from the
                // same container. The szSignCert and szEncCert arguments are not read.
                get_cert_id();
                Signcer = CAIS.GetType().InvokeMember("SOF_ExportUserCert", System.Reflection.BindingFlags.InvokeMethod, null, CAIS, new object[] { cur_cert_id }).ToString();
                Encer = CAIS.GetType().InvokeMember("SOF_ExportExChangeUserCert", System.Reflection.BindingFlags.InvokeMethod, null, CAIS, new object[] { cur_cert_id }).ToString();
                return 1;
            }
            catch (Exception e)
            {
                ShowLog("OldYNCA证书初始化异常：" + e.Message + System.Environment.NewLine + "OldYNCA错误堆栈为：" + e.StackTrace);
				return 0;
            }

        }
        /// <summary>
        /// 获取序列号
        /// </summary>
        /// <returns></returns>
        public override String GetCertSN()
        {
            try
            {
                // Selector 2 is passed with the cached Signcer, so the result reflects whichever
                // certificate the last CertInit or GetCertConext loaded.
                var rtn = CAIS.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CAIS, new object[] { Signcer, 2 });
                return rtn.ToString();
            }
            catch (Exception e)
            {
                ShowLog("OldYNCA证书获取序列号异常：" + e.Message + System.Environment.NewLine + "OldYNCA错误堆栈为：" + e.StackTrace);
				return "";
            }
        }
        public override String GetCertUnitName()
        {
            try
            {
                var rtn = CAIS.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CAIS, new object[] { Signcer, 17 });
                return rtn.ToString();
            }
            catch (Exception e)
            {
                ShowLog("OldYNCA证书获取单位名称异常：" + e.Message + System.Environment.NewLine + "OldYNCA错误堆栈为：" + e.StackTrace);
				return "";
            }
        }
        public override String GetCertValidDate()
        {
            try
            {
                // Selector 12 is expected to yield a string that starts with eight digits. Any
                // shorter result makes Substring throw, and the method returns "".
                var rtnV = CAIS.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CAIS, new object[] { Signcer, 12 });
                // Reformats the first eight characters; for example "12345678…" becomes
                // "1234-56-78", and anything past the eighth character is dropped.
                String year = rtnV.ToString().Substring(0, 4);
                String month = rtnV.ToString().Substring(4, 2);
                String date = rtnV.ToString().Substring(6, 2);
                String rtn = year + "-" + month + "-" + date;
                return rtn;
            }
            catch (Exception e)
            {
                ShowLog("OldYNCA证书获取证书有效期异常：" + e.Message + System.Environment.NewLine + "OldYNCA错误堆栈为：" + e.StackTrace);
				return "";
            }
        }
        public override String GetCertDN(String WhichDN)
        {
            try
            {
                // Selector 34 is passed regardless of WhichDN.
                var rtn = CAIS.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CAIS, new object[] { Signcer, 34 });
                return rtn.ToString();
            }
            catch (Exception e)
            {
                ShowLog("OldYNCA证书获取证书颁发者异常：" + e.Message + System.Environment.NewLine + "OldYNCA错误堆栈为：" + e.StackTrace);
				return "";
            }
        }

        // 获取ASN.1的Base64编码的签名证书公钥
        public override String GetCertConext()
        {
            try
            {
                // Unlike the getters, this re-reads the user list and re-exports, so it both
                // returns and overwrites the cached Signcer.
                get_cert_id();
                Signcer = CAIS.GetType().InvokeMember("SOF_ExportUserCert", System.Reflection.BindingFlags.InvokeMethod, null, CAIS, new object[] { cur_cert_id }).ToString();
                return Signcer;
            }
            catch (Exception e)
            {
                ShowLog("OldYNCA证书获取签名证书公钥异常：" + e.Message + System.Environment.NewLine + "OldYNCA错误堆栈为：" + e.StackTrace);
				return "";
            }
        }
        public override String SignData(String strData, short nDigest)
        {

            /* 对数据进行数字签名明文
             * INPUT
             *	strData  明文字符串
             * OUTPUT
             *	签名值
             */

            try
            {
                get_cert_id();
                // The container name, not a certificate, selects the signing key; nDigest is not
                // forwarded.
                var rtn = CAIS.GetType().InvokeMember("SOF_SignData", System.Reflection.BindingFlags.InvokeMethod, null, CAIS, new object[] { cur_cert_id, strData });
                return rtn.ToString();
            }
            catch (Exception e)
            {
                ShowLog("OldYNCA签名异常：" + e.Message + System.Environment.NewLine + "OldYNCA错误堆栈为：" + e.StackTrace + "签名原文：" + strData);
				return "";
            }
        }

        /// <summary>
        /// 明文生成的签名值验证
        /// </summary>
        /// <param name="strOrgData"></param>
        /// <param name="strCer"></param>
        /// <param name="StrDs"></param>
        /// <param name="nDigest"></param>
        /// <param name="strAddress"></param>
        /// <param name="intPort"></param>
        /// <param name="intSerVerify"></param>
        /// <returns></returns>
        public override String DataVerify(String strOrgData, String strCer, String StrDs, short nDigest, String strAddress, short intPort, short intSerVerify)
        {

                        /*
             * INPUT
             *	strOrgData	原文
             *	strCer		签名者证书
             *	StrDs		签名值
             * OUTPUT
             	0 验签失败 1 成功

             */

            try
            {
                // Argument order for SOF_VerifySignedData is certificate, original data, then
                // signature, which differs from this method's parameter order.
                var rtn = CAIS.GetType().InvokeMember("SOF_VerifySignedData", System.Reflection.BindingFlags.InvokeMethod, null, CAIS, new object[] { strCer, strOrgData, StrDs });
                // Convert.ToBoolean accepts a bool or the strings "True"/"False". Any other return
                // value throws FormatException, which the catch maps to "0", the same result as a
                // failed verification.
                bool result = Convert.ToBoolean(rtn);
                if (result == true)
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception e)
            {
                ShowLog("OldYNCA验签异常：" + e.Message + System.Environment.NewLine + "OldYNCA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
				return "0";
            }
        }
        /// <summary>
        /// 服务器端验签，不支持，始终返回0
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override String DataVerifyOnServer(String OrgDate, String Cer, String Ds)
        {
            // Always "0"; callers cannot tell "unsupported" apart from "signature invalid".
            return "0";
        }


        /// <summary>
        /// 获取ASN.1的Base64编码的加密证书公钥
        /// </summary>
        /// <returns></returns>
        public override String GetCertEncrypt()
        {
            try
            {
                get_cert_id();
                Encer = CAIS.GetType().InvokeMember("SOF_ExportExChangeUserCert", System.Reflection.BindingFlags.InvokeMethod, null, CAIS, new object[] { cur_cert_id }).ToString();
                return Encer;
            }
            catch(Exception e)
            {
                ShowLog("OldYNCA证书获取加密证书公钥异常：" + e.Message + System.Environment.NewLine + "OldYNCA错误堆栈为：" + e.StackTrace);
				return "";
            }
        }
        /// <summary>
        /// 用证书文件或锁中加密证书加密数据
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override String GetEncryptSK(String strData, String strCertPath)
        {
            // These two steps sit outside both try blocks, so a missing CAIS or a malformed user
            // list throws to the caller even when a certificate file is supplied.
            get_cert_id();
            Encer = CAIS.GetType().InvokeMember("SOF_ExportExChangeUserCert", System.Reflection.BindingFlags.InvokeMethod, null, CAIS, new object[] { cur_cert_id }).ToString();
            // A path that does not exist, including an empty string, selects the key-held
            // certificate branch.
            if (File.Exists(strCertPath)) // 读取的是证书文件  
            {
                ShowLog("\tOldYNCA使用软证书加密");
                // Turns a PEM file into bare Base64 by stripping the BEGIN/END markers and then CR
                // and LF. DER files or other header styles are passed through unchanged.
                String PublicKey = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                PublicKey = PublicKey.Replace("\r", "");
                PublicKey = PublicKey.Replace("\n", "");
                try
                {
                    var rtn = CAIS.GetType().InvokeMember("SOF_EncryptData", System.Reflection.BindingFlags.InvokeMethod, null, CAIS, new object[] { PublicKey, strData });
                    return rtn.ToString();
                }
                catch (Exception e )
                {
                    ShowLog("OldYNCA证书公钥加密异常：" + e.Message + System.Environment.NewLine + "OldYNCA错误堆栈为：" + e.StackTrace);
					return "";
                }
            }
            else // 读取的是锁中证书
            {
                ShowLog("\tOldYNCA使用CA锁加密");
                try
                {
                    // Encrypts with the certificate exported a few lines above, not with a
                    // previously cached value.
                    var rtn = CAIS.GetType().InvokeMember("SOF_EncryptData", System.Reflection.BindingFlags.InvokeMethod, null, CAIS, new object[] { Encer, strData });
                    return rtn.ToString();
                }
                catch (Exception e)
                {
                    ShowLog("OldYNCA读Key加密异常：" + e.Message + System.Environment.NewLine + "OldYNCA错误堆栈为：" + e.StackTrace);
					return "";
                }
            }
        }
        /// <summary>
        /// 密钥解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override String GetDecryptSK(String strData)
        {

            /*
            * INPUT
             *	strData	由加密证书加密的字符串

            * OUTPUT
             解密后的密钥明文
             */
            try
            {
                get_cert_id();
	            // Decrypts with the private key in the selected container; the returned string is
	            // passed back as is, so an empty result is indistinguishable from the catch path.
	            var rtn = CAIS.GetType().InvokeMember("SOF_DecryptData", System.Reflection.BindingFlags.InvokeMethod, null, CAIS, new object[] { cur_cert_id, strData } );
			    String strReturn  = rtn.ToString(); 
                    return strReturn;
            }
            catch (Exception e)
            {
                ShowLog("OldYNCA数据解密异常：" + e.Message + System.Environment.NewLine + "OldYNCA错误堆栈为：" + e.StackTrace);
				return "";
            }
        }

        #endregion

        #region 标准接口
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // Declares page-level globals that mirror the C# fields. They start empty, so
            // InitClientCert must run before the methods that read Signcer.
            sb.AppendLine("var Signcer ='';var Encer='';var cur_cert_id = '';");
            // Browser copy of get_cert_id with the same record format and the same choice of the
            // first non-empty container; keep the two in step when the format changes.
            sb.AppendLine("function get_cert_id(){ var usrlst = $$('CAIS').SOF_GetUserList(); while (usrlst != '') { var i = usrlst.indexOf('&&&'); var left = usrlst.substring(0, i);var right = usrlst.substring(i + 3, usrlst.length);var j = left.indexOf('||');var name = left.substring(0, j);var container = left.substring(j + 2, left.length);if (container != '') {cur_cert_id = container;break;} usrlst = right;}};");
            // Loads both certificates from the first non-empty container and caches them in the
            // page globals; it always returns true, and errors propagate because there is no try.
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { get_cert_id();Signcer = $$('CAIS').SOF_ExportUserCert(cur_cert_id); Encer =$$('CAIS').SOF_ExportExChangeUserCert(cur_cert_id); return true;}");
            //获取序列号
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CAIS').SOF_GetCertInfo(Signcer, 2);$$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = $$('CAIS').SOF_GetCertInfo(Signcer, 17);$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            // Uses the cached Signcer when set and exports only when it is empty, unlike
            // GetCertConext, which always re-exports.
            sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn ='';if(Signcer=='') rtn = $$('CAIS').SOF_ExportUserCert(cur_cert_id); else rtn = Signcer;$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn ='';if(Encer=='') rtn =  $$('CAIS').SOF_ExportExChangeUserCert(cur_cert_id); else rtn = Encer; $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn = $$('SMObj').WebGetKeySn();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo =  function () {try{var rtn = $$('KG_HADR_FACE').ReadSignature();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var vardate = $$('CAIS').SOF_GetCertInfo(Signcer, 12);var year = vardate.substring(0,4);var month = vardate.substring(4,6);var date =vardate.substring(6,8);var rtn= year+'-'+month+'-'+date;$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('pObj').ReadSealInfo(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ get_cert_id();$$('[PID]OrgData').value=OrgData;var rtn = $$('CAIS').SOF_SignData(cur_cert_id, OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CAIS').SOF_VerifySignedData(SingCerInfo, OrgData, SinInfo);}catch(ex){ThrowEx('数据验签出现异常!');}}");
            sb.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ get_cert_id();var hashValue = $$('iWebOA').HashFile(FilePath);return $$('CAIS').SOF_SignData(cur_cert_id, hashValue);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SignInfo) {try{ var hashValue = $$('iWebOA').HashFile(FilePath);return $$('CAIS').SOF_VerifySignedData(SingCerInfo, hashValue, SignInfo); }catch(ex){ThrowEx('文件验签出现异常!');}}");
            // Like the key branch of GetEncryptSK, it re-exports the encryption certificate before
            // each encryption, and the page has no certificate-file option.
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ get_cert_id(); Encer =$$('CAIS').SOF_ExportExChangeUserCert(cur_cert_id);return $$('CAIS').SOF_EncryptData(Encer, OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            // An empty decryption result triggers an alert and returns ''; exceptions are reported
            // with ex.description.
            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ get_cert_id(); var rtn = $$('CAIS').SOF_DecryptData(cur_cert_id, JiaMiData); if(rtn=='') {alert('解密失败！'); return '';}else return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () {return $$('CAIS').SOF_GetCertInfo(Signcer, 34);}");
            // Compares strictly to boolean true and returns only 1 or 0, whereas CheckUserPin also
            // returns 2 on an exception.
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { get_cert_id(); var rtn = $$('CAIS').SOF_Login(cur_cert_id, pwd); if(rtn== true) return 1; else return 0; }");
            return sb;
        } 
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // Object ids here are the names the script looks up with $$, so an id change must be
            // matched in EpClientJS. Width and height 0 keep the controls invisible.
            sb.AppendLine("<object classid='clsid:A252C809-ACF9-4391-96D7-2C2195FDA660' width='0' height='0' id='CAIS' ></object>");
            sb.AppendLine("<object classid='clsid:47A4B7E2-F80D-4C7B-92DB-67E46E3C281F' width='0' height='0' id='YNCA_CAVendorAlgorithm' ></object>");
            sb.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1E' width='0' height='0' id='pObj' ></object>");
            sb.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E03' width='0' height='0' id='pExt'></object>");
            sb.AppendLine("<object classid='clsid:101718EA-1CBC-41F4-9198-3E365FF77EA8' width='0' height='0' id='KG_HADR_FACE'></object>");
            sb.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='SMObj'></object>");
            return sb;

        } 
        public override int CheckUserPin(String strPwd)
        {
            try
            {
                // Logs in against the currently selected container, so the PIN is checked for
                // whichever key get_cert_id picked.
                get_cert_id();
                var rtn = CAIS.GetType().InvokeMember("SOF_Login", System.Reflection.BindingFlags.InvokeMethod, null, CAIS, new object[] { cur_cert_id, strPwd });
                // Compares the text form of the result, so only a value whose ToString() is
                // exactly "True" counts as success.
                if (rtn.ToString().Equals("True"))
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception e)
            {
                ShowLog("OldYNCA-checkpin异常：" + e.Message + System.Environment.NewLine + "OldYNCA错误堆栈为：" + e.StackTrace);
				// Returns 2, keeping call failures (no COM object, bad user list) distinct from a
				// rejected PIN, which yields 0.
				return 2;
            }
        }
        public override String GetDeviceNum()
        {
            AxiSignaturePortalLib.AxiSignaturePortal axCas = null;
            try
            {
                // Uses a separate ActiveX wrapper rather than CAIS for the device number.
                axCas = new AxiSignaturePortalLib.AxiSignaturePortal();
                axCas.BeginInit();
                // The control is added to a hidden Form between BeginInit and EndInit, giving the
                // ActiveX wrapper a parent before its methods run; the Form is never shown.
                System.Windows.Forms.Form f = new System.Windows.Forms.Form();
                f.Controls.Add(axCas);
                axCas.EndInit();
                axCas.WebShowInternalMsg(false); //不弹出控件错误提示
                string strValue = axCas.WebGetKeySn();

                ShowLog("getdevicenum = " + strValue);
                return strValue;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "JXNNCA驱动获取硬件介质号异常：" + e.Message + System.Environment.NewLine + "JXNNCA错误堆栈为：" + e.StackTrace);
				// Unlike the other members, failures here are logged through WriteLog at error
				// level and rethrown, so callers must catch.
				throw e;

            }
            finally
            {
                if (axCas != null)
                {
                    // Disposes the control on both success and failure paths.
                    axCas.Dispose();
                }
            }
        }

        /// <summary>
        /// Always false for this provider.
        /// </summary>
        public override bool NeedRootCheck()
        {
            return false;
        } 
        #endregion

		/// <summary>
		/// Both entries are empty strings, and GetProgID returns this array.
		/// </summary>
		private String[] ProgIDS = new String[] { "", "" };

    }
}
