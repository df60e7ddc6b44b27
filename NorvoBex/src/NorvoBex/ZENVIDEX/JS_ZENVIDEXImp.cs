/*
 * Builds the browser-side script and markup for one USB-key certificate driver, plus fixed answers
 * for the other hooks of the base class. EpClientJS reads appSettings, turns the issuer list into
 * a Base64 XML certificate requirement, and emits JavaScript helper functions and EpCaObj
 * prototype methods. Most of those methods branch on a shared script variable, device, set by
 * deviceNum() in InitClientCert or CheckPin. Value 1 runs scripts built on the SignCer/EncCer
 * certificate objects from CertificateCollectionX, and value 2 runs scripts built on the CAx
 * control. EpClientObj must also be on the page, because it emits the object tags whose ids the
 * script looks up through $$. EpClientJS4JS adds the cookie plugin that iWebNet.Init needs.
 */
using NorvoBex.TELVALIO;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Text;
using System.Web;
using System.Xml;

namespace NorvoBex.ZENVIDEX
{
    /// <summary>
    /// Has no fields, so every call rebuilds its output from appSettings and fixed text; nothing is
    /// cached between requests.
    /// </summary>
    class JS_ZENVIDEXImp : JS_TELVALIOImp
    {
        /// <summary>
        /// Reports the fixed type code 415 to callers of the base class.
        /// </summary>
        public override int CAType()
        {
            return 415;
        }

        /// <summary>
        /// Ignores its argument and reports 1 without doing any setup.
        /// </summary>
        public override int CAInit(int CAType)
        {
            return 1;
        }

        /// <summary>
        /// Both certificate strings are ignored; the result is always 1.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            return 1;
        }

        /// <summary>
        /// Falls back to the built-in DN when ZJSCerDN is missing or empty. EpClientJS splits this
        /// value on ';', so several issuers can be configured as one semicolon-joined string, and
        /// each becomes one requirement element.
        /// </summary>
        public override string GetIssuer()
        {
            string sRichDN = ConfigurationManager.AppSettings["ZJSCerDN"];
            if (string.IsNullOrEmpty(sRichDN))
                sRichDN = "C=CN, O=Zhejiang Digital Certificate Authority, CN=ZJCA OCA3";
            return sRichDN;
        }

        /// <summary>
        /// Unlike GetIssuer, this value is not split: the whole string, including its semicolons,
        /// is inserted as the CF_Issuer_Contains filter in InitSignCer and InitEncCer. The default
        /// joins two DNs with ';' and ends with ';'.
        /// </summary>
        public string GetIssuer_Ep()
        {
            string sRichDN = ConfigurationManager.AppSettings["ZJSCerDN_Ep"];
            if (string.IsNullOrEmpty(sRichDN))
            {
                sRichDN = "C=CN, O=Zhejiang Digital Certificate Authority, CN=ZJCA OCA3;C=CN,O=eSign Digital Certificate Authority,OU=eSignCA,CN=eSign Generic SM2 CA;";
            }

            return sRichDN;
        }

        /// <summary>
        /// Returns "0" for any input, because the arguments are never examined.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                return "0";
            }
            catch (Exception ex)
            {
                return "1";
            }
        }

        #region 客户端部分实现

        /// <summary>
        /// Everything is assembled into one StringBuilder in this order: the requirement XML,
        /// global variables and helper functions, the device-2 and device-1 fragments, the iWebNet
        /// object, the EpCaObj prototypes, and finally the compatibility functions. The fragments
        /// are plain strings spliced into function bodies, so each must stay valid JavaScript on
        /// its own. A missing TGOpenApiServer aborts the call with AlvorioCAException before
        /// anything is returned.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            string SignCerIssuer = GetIssuer_Ep();
            // When the key is absent, C# concatenation of null gives an empty literal, so the
            // script calls AddLicense('').
            string StrLicense = ConfigurationManager.AppSettings["ZJSLicenseKey"];

           
            StringBuilder result = new StringBuilder();
            // Starts with four empty strings so the cloud-stamp script can always index 0 to 3.
            // The array is replaced again when TGOpenApiServer is read below.
            string[] tgZZJG = new string[] { "", "", "", "" };
            string StrQZVerifyURL = ConfigurationManager.AppSettings["ZJSQZVerifyURL"];
            if (!string.IsNullOrEmpty(StrQZVerifyURL))
                tgZZJG = StrQZVerifyURL.Split('@');
            // StrLsOpenApiServer and StrIWebNetQZInfo are only tested for being non-empty;
            // together they decide which seal-info script QianZhangInfo gets.
            string StrLsOpenApiServer = "";
            StrLsOpenApiServer = ConfigurationManager.AppSettings["LsOpenApiServer"];
            string StrIWebNetQZInfo = "";
            StrIWebNetQZInfo = ConfigurationManager.AppSettings["IWebNetQianZhangInfo"];
            string StrXEQZInfo = ConfigurationManager.AppSettings["XEpara"];

            string StrXETGCQPlatFormInfo = ConfigurationManager.AppSettings["ZJSXETGCQPlatFormInfo"];
            string[] tgClientID = new string[] { "", "" };
            if (!string.IsNullOrEmpty(StrXETGCQPlatFormInfo))
                tgClientID = StrXETGCQPlatFormInfo.Split('@');

            // Each issuer becomes one requirement element with a detail and a type of "2". For
            // example, "A;B" yields two requirement elements, and a trailing ';' yields an extra
            // one with an empty detail.
            string[] signers = GetIssuer().Split(';');
            XmlDocument reqXMLDoc = new XmlDocument();
            XmlElement root = reqXMLDoc.CreateElement("requirements");
            reqXMLDoc.AppendChild(root);
            for (int i = 0; i < signers.Length; i++)
            {
                XmlElement requirementNode = reqXMLDoc.CreateElement("requirement");
                root.AppendChild(requirementNode);

                XmlElement detailNode = reqXMLDoc.CreateElement("detail");
                detailNode.InnerText = signers[i];
                requirementNode.AppendChild(detailNode);

                XmlElement typeNode = reqXMLDoc.CreateElement("type");
                typeNode.InnerText = "2";
                requirementNode.AppendChild(typeNode);
            }
            // InnerXml carries no XML declaration. The text is encoded as GB2312 before Base64, so
            // a non-ASCII DN reaches the control as GB2312 bytes. The Base64 alphabet holds no
            // quotes, so the result can sit inside single-quoted JS literals.
            Byte[] bytes = Encoding.GetEncoding("GB2312").GetBytes(reqXMLDoc.InnerXml.ToString());
            string securityReqXML = Convert.ToBase64String(bytes, 0, bytes.Length);

            // The raw string, not a split array, reaches the script: CheckCert embeds it as
            // allowIdstr, and checkId splits it on '@' into the allowed project ids.
            string StrTGOpenApiServerZJCL = ConfigurationManager.AppSettings["ZJSTGCQPlatFormInfo"];
            string[] tgClientIDZJCL = new string[] { "", "" };
            if (!string.IsNullOrEmpty(StrTGOpenApiServerZJCL))
                tgClientIDZJCL = StrTGOpenApiServerZJCL.Split('@');
            // CheckCert appends the signing-certificate serial number directly to this value, so
            // the value must end where the query value begins.
            string StrTGUrl = ConfigurationManager.AppSettings["TGurl1"];
            if (string.IsNullOrEmpty(StrTGUrl))
                StrTGUrl = "https://tseal.cn/tcloud/rest/info!projectByCertSn?certSn=";
            // This setting is required. Without it the else branch throws and no script is
            // produced.
            string StrTGOpenApiServer = ConfigurationManager.AppSettings["TGOpenApiServer"];
            if (!string.IsNullOrEmpty(StrTGOpenApiServer))

            {
                // This overwrites tgZZJG, so the four values given to Ep_InitCloudStamp come from
                // TGOpenApiServer. The next statement needs at least three '@' parts, and the
                // stamp script needs four, or indexing throws.
                tgZZJG = StrTGOpenApiServer.Split('@');
                string jkurl = "http://" + tgZZJG[2] + "/tgmonitor";
            }
            else
            {
                throw new AlvorioCAException(0, "配置文件中TGOpenApiServer未做配置，请仔细查阅驱动发布邮件!");
            }
            string StrTGOpenidUrl = ConfigurationManager.AppSettings["TGurlID"];

            // Certid caches the U-Key certificate handle chosen by getCertid, so DecryptZJCA asks
            // for it only once per page. isZJCA becomes true when the CAx issuer matches /zjca/i.
            result.AppendLine("var Certid='';var isZJCA = '';");

            // Math.floor(Math.random() * 10000000000) gives an integer from 0 to 9999999999.
            result.AppendLine("function generateRandomNumber() {" +
        "return Math.floor(Math.random() * 10000000000);" +
    "}");

            // Adds at runtime a zero-size object with id ZJAx and the same class id that
            // EpClientObj writes as a tag.
            result.AppendLine("function TGPDFPlugInInit(){" +
            "var obj = document.createElement(\"object\");" +
            " obj.setAttribute(\"id\", \"ZJAx\");" +
            " obj.setAttribute(\"height\", \"0\");" +
            " obj.setAttribute(\"width\", \"0\");" +
            " obj.setAttribute(\"classid\", \"clsid:11B8AF4D-B07A-47CC-9566-9D551B2C677F\");" +
            "document.body.appendChild(obj);" +
            "}");


            // The CAx control is licensed here. deviceNum and the device-2 init call this before
            // SetCertRequirement, which keeps the order license, requirement, issuer query.
            result.AppendLine("function AddLicense(){$$('CAx').AddLicense('" + StrLicense + "');}");

            result.AppendLine("var nowState = 0; ");

            // SignCer and EncCer are filled by InitSignCer and InitEncCer. Device-1 fragments read
            // them directly, so they stay null until InitClientCert or a decrypt/encrypt call has
            // run.
            result.AppendLine("var SignCer=null; var EncCer=null;var Encrycrtx='';var OldEncCer=null;");

            //base64解码
            result.AppendLine("function decode64(input){" +
            " var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\";" +
            " var output = '';" +
            " var chr1, chr2, chr3 = '';" +
            " var enc1, enc2, enc3, enc4 = '';" +
            " var i = 0;" +
            " if (input.length % 4 != 0) { return ''; }" +
            " var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';}" +
            " do { enc1 = keyStr.indexOf(input.charAt(i++));" +
            " enc2 = keyStr.indexOf(input.charAt(i++));" +
            " enc3 = keyStr.indexOf(input.charAt(i++));" +
            " enc4 = keyStr.indexOf(input.charAt(i++));" +
            " chr1 = (enc1 << 2) | (enc2 >> 4);" +
            " chr2 = ((enc2 & 15) << 4) | (enc3 >> 2);" +
            " chr3 = ((enc3 & 3) << 6) | enc4;" +
            "  output = output + String.fromCharCode(chr1);" +
            "  if (enc3 != 64) { output += String.fromCharCode(chr2); }" +
            " if (enc4 != 64) { output += String.fromCharCode(chr3); }" +
            " chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = '';" +
            " } while (i < input.length);" +
            " return output;}");

            //初始化签名证书选择模式
            result.AppendLine(@"function InitSignCer(){ try{ " +
                @"$$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; " +
                @"$$('CertificateCollectionX').CF_KeyUsage = '32';$$('CertificateCollectionX').CF_Issuer_Contains = '" + SignCerIssuer + "';" +
                @"$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll';" +
                @" var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}" +
                @"if(SignCer!=null)SignCer.Quiet = 1;" +
                @"}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");


            //初始化加密证书选择模式
            result.AppendLine(@"function InitEncCer(){ try{ " +
                @"$$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; " +
                @"$$('CertificateCollectionX').CF_KeyUsage = '16';$$('CertificateCollectionX').CF_Issuer_Contains = '" + SignCerIssuer + "';" +
                @"$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll';" +
                @" var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}" +
                @"if(EncCer!=null)EncCer.Quiet = 1;" +
                @"}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");

            // device holds '' until InitClientCert, CheckPin or VerifyData assigns it. While it is
            // neither 1 nor 2, every branching prototype method falls through and returns
            // undefined.
            result.AppendLine("var oldca_dev=''; var huixinca_dev = ''; var device = '';");
            // deviceNum returns 1 when the device serial starts with 'HX', without licensing CAx.
            // For example, 'HX0012' gives 1 at once. Otherwise it asks CAx for the issuer. If CAx
            // returns '', it falls back to the SignCer issuer, and a null SignCer throws into the
            // caller's catch. Only an exact match with one of the two listed DNs gives 1; anything
            // else gives 2.
            result.AppendLine("function deviceNum() {" +
            "huixinca_dev = $$('DeviceAx').Alvorio_GetDevSN(0); " +
            "var Nhuixinca_dev = huixinca_dev.substring(0,2); " +
            "if (Nhuixinca_dev=='HX'){ return 1;}" +
            " else" +
            "{ var dn = '';AddLicense();" +
            "$$('CAx').SetCertRequirement('" + securityReqXML + "',0);" +
            "  dn = $$('CAx').ESSGetCertIssuer(); if (dn == ''){InitSignCer(); dn = SignCer.Issuer;} if(dn == 'C=CN,O=北京天威诚信电子商务服务有限公司,OU=SM2证书系统,CN=天威诚信数字认证中心CA'||dn == 'C=CN,O=eSign Digital Certificate Authority,OU=eSignCA,CN=eSign Generic SM2 CA') return 1; return 2;}}");

            //初始化CA控件
            string ESSClientInitJS = "AddLicense();" +
            "$$('CAx').SetCertRequirement('" + securityReqXML + "',0); var Issuer = $$('CAx').ESSGetCertIssuer();" +
            "if (Issuer.match(/zjca/i)){isZJCA = true;}" +
             "return true;";

            #region ESSClientSignCertSN...
            // Each device-2 fragment becomes the body of an EpCaObj method. It writes its result
            // into the element looked up by $$ with the literal [PID] id text, then returns the
            // result.
            string ESSClientSignCertSN_HR = @"var rtn = $$('CAx').ESSClientSignCertSN();$$('[PID]SN').value=rtn; return rtn;";

            // The CN is picked by issuer. A CFCA issuer takes the third '@' part. A ZJCA issuer
            // other than OCA3 takes the text after the last 'G=' in certificate item 2, up to the
            // first comma, and passes it through formate. A ZJCA OCA3 issuer keeps the CN as is.
            // Any other issuer takes the first comma part. Because lastIndexOf(...)>0 is used, a
            // name found at position 0 does not count. Example: 'G=Acme Ltd123456,...' becomes
            // 'Acme Ltd123456', and formate then turns it into 'AcmeLtd'.
            string ESSClientSignCertCN_IWebNet = @"var rtn = $$('CAx').ESSClientSignCertCN();var dn = $$('CAx').ESSGetCertIssuer(); var rtn1 = ''; if(dn.toUpperCase().lastIndexOf('CFCA')>0) rtn1 = rtn.split('@')[2];else if(dn.toUpperCase().lastIndexOf('ZJCA')>0&&dn.toUpperCase().lastIndexOf('ZJCA OCA3')<0) {rtn =$$('CAx').ESSGetCertItemInfo($$('CAx').ESSSignCert(), 2);rtn = rtn.substring(rtn.lastIndexOf('G='),rtn.length);rtn1 = rtn.split(',')[0].substring(2,rtn.length);rtn1 = formate(dn.toUpperCase(),rtn1);}else if(dn.toUpperCase().lastIndexOf('ZJCA')>0&&dn.toUpperCase().lastIndexOf('ZJCA OCA3')>0) {rtn1 =rtn;}else rtn1 = rtn.split(',')[0];$$('[PID]CN').value=rtn1; return rtn1;";

            string ESSSignCert_HR = @"var rtn = $$('CAx').ESSSignCert(); $$('[PID]PublicKey').value=rtn; return rtn;";

            string ESSEncCert_HR = @"var rtn = $$('CAx').ESSEncCert(); $$('[PID]EPublicKey').value=rtn; return rtn; ";

            string ESSDeviceSN_HR = @"var rtn = $$('DeviceAx').Alvorio_GetDevSN(0); $$('[PID]DeviceNum').value=rtn; return rtn;";

            string ESSCertSubjectKeyID_HR = @"var rtn = $$('CAx').ESSCertSubjectKeyID();$$('[PID]CK').value=rtn; return rtn;";

            string ESSCertDeadline_HR = @"var rtn = $$('CAx').ESSGetCertDeadline();$$('[PID]YXQ').value=rtn; return rtn;";

            #region 云印章根据不同方式调用
            // All three variants store the result in the [PID]QZ field. The two stamp variants try
            // the two fixed operator accounts first, then the four configured values together with
            // the signing-certificate serial. A result counts only if '@@@' appears after index 0;
            // otherwise the stored value is ''. The first variant differs only by calling
            // InitOpenApiServer first.
            string ESSClientQZInfo;
            if (!string.IsNullOrEmpty(StrLsOpenApiServer))
            {
                result.AppendLine("function InitOpenApiServer(){ $$('ZJAx').EP_InitOpenApiServer('{\"TGMonitor\":\"http://ztbtgsign.esign.cn/tgmonitor\",\"ProjectID\":\"YOUR_PROJECT_ID\",\"ProjectSecret\":\"YOUR_PROJECT_SECRET\"}');}");
                ESSClientQZInfo = @"InitOpenApiServer();var rtn = $$('ZJAx').Ep_InitCloudStamp('XSKeyOperator', 'XSKeyOperator_Psw','','',''); if(rtn.lastIndexOf('@@@')<0){rtn = $$('ZJAx').Ep_InitCloudStamp('TWKeyOperator', 'TWKeyOperator_Psw','','','');} if(rtn.lastIndexOf('@@@')<0){var signsn = $$('CAx').ESSClientSignCertSN(); rtn = $$('ZJAx').Ep_InitCloudStamp('" + tgZZJG[0] + "','" + tgZZJG[1] + "','" + tgZZJG[2] + "','" + tgZZJG[3] + "',signsn);}if(rtn.lastIndexOf('@@@')>0){}else rtn = '';$$('[PID]QZ').value=rtn;return rtn;";
            }
            else if (!string.IsNullOrEmpty(StrIWebNetQZInfo))
            {
                // This variant goes through the local iWebNet service instead of the ZJAx control.
                // Init('107') selects the type and port, and PostMsg sends the request
                // synchronously. An empty reply leaves rtn as ''; otherwise the Image field of
                // body.qrinfo.ext is used.
                ESSClientQZInfo = @"iWebNet.Init('107'); var CPData={ 'body':{'qrinfo':{'ext':{'PDFType':'141', 'LicenseKey':''},'qrcodetype': 'QianZhangInfo'}}}; var rtnQZInfo=iWebNet.PostMsg(CPData);var rtn=''; if(rtnQZInfo!='') rtn=rtnQZInfo.body.qrinfo.ext['Image'];$$('[PID]QZ').value=rtn;return rtn;";
            }
            else
            {
                ESSClientQZInfo = @"var rtn = $$('ZJAx').Ep_InitCloudStamp('XSKeyOperator', 'XSKeyOperator_Psw', '', '', ''); if (rtn.lastIndexOf('@@@') < 0) { rtn = $$('ZJAx').Ep_InitCloudStamp('TWKeyOperator', 'TWKeyOperator_Psw', '', '', ''); }if (rtn.lastIndexOf('@@@') < 0) { var signsn = $$('CAx').ESSClientSignCertSN(); rtn = $$('ZJAx').Ep_InitCloudStamp('" + tgZZJG[0] + "', '" + tgZZJG[1] + "', '" + tgZZJG[2] + "', '" + tgZZJG[3] + "', signsn); }if (rtn.lastIndexOf('@@@') > 0) { } else rtn = '';$$('[PID]QZ').value = rtn; return rtn;";
            }

            #endregion 云印章根据不同方式调用

            #endregion ESSClientSignCertSN...

            #region 数据操作...

            // The original text is stored in [PID]OrgData before signing, so the page keeps both
            // it and the signature from [PID]DS.
            string ESSSignDataEx_IWebNet = @"$$('[PID]OrgData').value=OrgData; var rtn = $$('CAx').ESSSignDataEx(OrgData, $$('CAx').ESSSignCert(), 0, 1);$$('[PID]DS').value=rtn; return rtn; ";

            // CAx reports success as 0. When that check fails, VerifyDataZJCA is tried through the
            // U-Key API; note that it takes the certificate before the signature.
            string ESSVerifyDataEx_IWebNet = @"var rtn = $$('CAx').ESSVerifyDataEx(OrgData, SinInfo,SingCerInfo, 0) == 0; if(!rtn){rtn = VerifyDataZJCA(OrgData, SingCerInfo, SinInfo)}return rtn;";

            string ESSEncryptData_IWebNet = @"return $$('CAx').ESSEnvelopEncData(OrgData, $$('CAx').ESSEncCert(), 0);";

            // Decryption is tried in three steps, each only when the previous one returned '': the
            // CAx envelope first, then the U-Key private key, then the CFCA control. The license
            // is re-added first, so Decrypt works even if InitClientCert took the other branch.
            string ESSDecryptData_IWebNet = @"$$('CAx').AddLicense('" + StrLicense + @"');  var rtn = $$('CAx').ESSEnvelopDecData(JiaMiData, 0);if(rtn==''){ rtn = DecryptZJCA(JiaMiData);}  if(rtn==''){ rtn = DecryptCFCA(JiaMiData);}return rtn;";

            // Device 2 passes 28 as the first argument to CheckUserPin, while device 1 passes 100.
            string ESSCheckPin_IWebNet = @"return $$('iWebOA').CheckUserPin(28, pwd, '');";

            string ESSGetCertIssuer_IWebNet = @"return $$('CAx').ESSGetCertIssuer();";
            #endregion

            #region 华睿客户端部分



            // This init loads both certificates. When CertificateCollectionX.Load() returns 1, the
            // first certificate is taken without prompting; any other value opens a selection
            // dialog.
            string ESSClientInitJS_HR = @"InitSignCer();InitEncCer(); return true;";

            #region ESSClientSignCertSN...
            string ESSClientSignCertSN_HR_HR = @"var rtn = SignCer.SerialNumber; $$('[PID]SN').value=rtn; return rtn;";

            // An issuer containing HNCA takes the second '@' part of the friendly name. var
            // hoisting makes rtn function-scoped, so the else branch can assign the same variable.
            string ESSClientSignCertCN_HR_HR = @"var cn = SignCer.FriendlyName; var dn = SignCer.Issuer; if(dn.indexOf('HNCA') != -1){var rtn = cn.split('@')[1]; } else{ rtn = cn;} $$('[PID]CN').value=rtn;return rtn;";

            string ESSSignCert_HR_HR = @"var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;";

            string ESSEncCert_HR_HR = @"var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn;";

            string ESSDeviceSN_HR_HR = @"var rtn = $$('DeviceAx').Alvorio_GetDevSN(0); $$('[PID]DeviceNum').value=rtn; return rtn;";

            string ESSCertSubjectKeyID_HR_HR = @"var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn;";

            string ESSCertDeadline_HR_HR = @"var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn;";

            // Signs with SignCer, so InitClientCert must have filled it first, or the null
            // reference is caught as a signing error.
            string ESSSignDataEx_HR_HR = @"$$('[PID]OrgData').value=OrgData; var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;";

            // An empty certificate or signature gives false without touching any control.
            // Otherwise a certificate object is built from the Base64 text, and PKCS1Verify
            // returning 0 means the signature is valid.
            string ESSVerifyDataEx_HR_HR = @"if(SingCerInfo==''||SinInfo=='') return false;var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo);if(VerCer == null) return false; return VerCer.PKCS1Verify(SinInfo, OrgData)== 0; ";

            // Empty input returns '' before any certificate work. Otherwise InitEncCer runs again,
            // so EncCer is reloaded before every decrypt.
            string ESSDecryptData_HR_HR = @"if (JiaMiData == '')return '';InitEncCer(); var rtn = EncCer.PrivateDecrypt(JiaMiData); return rtn; ";

            // EncCer is reloaded before encrypting as well, so Encrypt does not depend on an
            // earlier init.
            string ESSEncryptData_HR_HR = @"InitEncCer(); return EncCer.PublicEncrypt(OrgData); ";

            string ESSCheckPin_HR_HR = @"return $$('iWebOA').CheckUserPin(100, pwd, '');";

            string ESSGetCertIssuer_HR_HR = @"return SignCer.Issuer;";
            #endregion
            #endregion

            #region


            // iWebNet talks to a local HTTP service at rootUrl:port. Init stores catype and
            // prefers a port cached in the '<catype>_port' cookie, which needs the plugin from
            // EpClientJS4JS. connect is a synchronous GET with a 150 ms timeout. PostMsg is a
            // synchronous JSON POST with a 6000 ms timeout; it returns the parsed reply and
            // rethrows the error on failure.
            result.AppendLine("var iWebNet={config:{rootUrl:\"https://localsign.example\",catype:-1,def_port:'21345' ,port:'21345'},Init:function(catype,port){if(!catype)return;iWebNet.config.catype=catype;csp=$.cookie(catype+'_port');if(csp){iWebNet.config.port=csp}if(port){iWebNet.config.def_port=port}iWebNet.connect(iWebNet.config).done(function(data){if(data.CAType==iWebNet.config.catype){$.cookie(catype+\"_port\",port)}else{iWebNet.recon(catype)}}).fail(function(data){iWebNet.recon(catype)})},recon:function(catype){var i=iWebNet.config.def_port;for(;i<iWebNet.config.def_port+1;i++){iWebNet.config.port=i;iWebNet.connect(iWebNet.config).done(function(data){i=999999;$.cookie(catype+\"_port\",i)})}if(i==1000000){}else{iWebNet.showMsg('程序启动失败，请重装驱动后重启电脑尝试。')}},connect:function(cfg){$.support.cors=true;return $.ajax({type:'get',dataType:'json',async:false,beforeSend: function(){},url:cfg.rootUrl+\":\"+cfg.port,timeout:150})},showMsg:function(s){if(!window.alvorio){alert(s)}else{alert(s)}},PostMsg:function(data){var rtn='';$.ajax({type:'post',dataType:'json',async:false,beforeSend: function(){},data:JSON.stringify(data),url:iWebNet.config.rootUrl+\":\"+iWebNet.config.port,timeout:6000}).done(function(d){rtn=d}).fail(function(jqXHR,textStatus,errorThrown){throw errorThrown;});return rtn},Prepare:function(qrtype){return{'body':{'qrinfo':{'qrcodetype':qrtype}}}}};");


            //是否安装控件  true/false
            result.AppendLine("EpCaObj.prototype.InitClientCert = function () {try{device = deviceNum();if(device == 1){" + ESSClientInitJS_HR + "}else if(device == 2){" + ESSClientInitJS + "} return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");


            // InitClientCert, declared just before, sets device by calling deviceNum. This and the
            // following methods only read device and wrap their errors in ThrowEx with their own
            // message.
            result.AppendLine("EpCaObj.prototype.ClientSignCertSN = function (){ try{if(device == 1){" + ESSClientSignCertSN_HR_HR + "}else if(device == 2){" + ESSClientSignCertSN_HR + "}}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');} }");

            result.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ if(device == 1){" + ESSClientSignCertCN_HR_HR + "}else if(device == 2){" + ESSClientSignCertCN_IWebNet + "}}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');} }");

            result.AppendLine("EpCaObj.prototype.SignCert = function () { try{ if(device == 1){" + ESSSignCert_HR_HR + "}else if(device == 2){" + ESSSignCert_HR + "}}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');} }");

            result.AppendLine("EpCaObj.prototype.EncCert = function (){ try{ if(device == 1){" + ESSEncCert_HR_HR + "}else if(device == 2){" + ESSEncCert_HR + "}}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}  }");

            result.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ if(device == 1){" + ESSDeviceSN_HR_HR + "}else if(device == 2){" + ESSDeviceSN_HR + "}}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');} }");

            result.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ if(device == 1){" + ESSCertSubjectKeyID_HR_HR + "}else if(device == 2){" + ESSCertSubjectKeyID_HR + "}} catch (ex) {ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!'); } }");

            // This method is the only one here that does not branch on device. It runs the
            // seal-info variant chosen on the server, whatever the key type.
            result.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{" + ESSClientQZInfo + "}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

            result.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ if(device == 1){" + ESSCertDeadline_HR_HR + "}else if(device == 2){" + ESSCertDeadline_HR + "}}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

            result.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ if(device == 1){" + ESSSignDataEx_HR_HR + "}else if(device == 2){" + ESSSignDataEx_IWebNet + "}}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');} }");

            // device is chosen from the issuer of the supplied certificate, not from the inserted
            // key. The choice is written to the shared variable, so later calls such as SignData
            // follow it until InitClientCert or CheckPin recompute it.
            result.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{  var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo);  var dn = VerCer.Issuer; if(dn.lastIndexOf('HNCA') > 0 ||( dn.lastIndexOf('天威诚信数字认证中心CA') > 0 && dn.lastIndexOf('SM2证书系统') > 0) || dn.lastIndexOf('eSign Generic SM2 CA') > 0) { device = 1; }else { device = 2; } if(device == 1){" + ESSVerifyDataEx_HR_HR + "}else if(device == 2){" + ESSVerifyDataEx_IWebNet + "}}catch(ex){ ThrowEx('数据验签出现异常!'); } }");

            result.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ if(device == 1){" + ESSEncryptData_HR_HR + "}else if(device == 2){" + ESSEncryptData_IWebNet + "}} catch (ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); } }");

            // The error text appends ex.description, the error property that IE script errors
            // carry.
            result.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ if(device == 1){" + ESSDecryptData_HR_HR + "}else if(device == 2){" + ESSDecryptData_IWebNet + "}} catch (ex) { ThrowEx('解密过程出现异常，可能的原因：' + ex.description); } }");

            result.AppendLine("EpCaObj.prototype.Bfjg = function () {try{ if(device == 1){" + ESSGetCertIssuer_HR_HR + "}else if(device == 2){" + ESSGetCertIssuer_IWebNet + "}} catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

            // CheckPin recomputes device before checking the PIN, so it can run without
            // InitClientCert.
            result.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {try{ device = deviceNum();if(device == 1){" + ESSCheckPin_HR_HR + "}else if(device == 2){" + ESSCheckPin_IWebNet + "}}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            #endregion
            #region//兼容浙江CA.js
            //格式化
            result.AppendLine(@"function formate(dn,orgdate) {" +
            @"orgdate =orgdate.replace(/\s+/g,'');" +
                    @"if(!(dn.toUpperCase().lastIndexOf('OCA3')>0||dn.toUpperCase().lastIndexOf('OCA1')>0)){" +
            @"var numEndWithReg = /^.*\d{6}$/;" +
            @"var value = orgdate;" +
            @"if (numEndWithReg.test(value)){" +
            @"value = value.substr(0, (value.length - 6));}" +
            @"var bracketEndWithReg =/[(（]{1}[^集团优限合伙][)）]{1}$/;" +
            @"if (bracketEndWithReg.test(value)){var matchValue = value.match(bracketEndWithReg)[0];value = value.substr(0, (value.length - matchValue.length));}" +
            @"return value;" +
            @"}else{return orgdate;}}");
            //U-Key型出具的证书
            result.AppendLine(@"function getCertid() {" +
                @"$$('USBKeyApi').SOF_SetSignWayAndDll(2,'SKFAPI20066.dll;ZJCAePass3000gm.dll');" +
                @"$$('USBKeyApi').SOF_SetConfig('3', 3);$$('USBKeyApi').SOF_SetConfig('0', 5);" +
                @"return $$('USBKeyApi').SOF_SelectCert('', 1, 0, '');" +
                @"}");

            //验签
            result.AppendLine(@"function VerifyDataZJCA (OrgData, SingCerInfo, SinInfo) {try{var Len = OrgData.length;" +
                @"var res = $$('USBKeyApi').SOF_VerifySignedData(SingCerInfo, OrgData, Len, SinInfo);" +
                @"if (res == 1) {return 'true';}else{return 'false';}}catch(ex){ThrowEx('数据验签出现异常!');}}");

            //解密
            result.AppendLine(@"function DecryptZJCA (JiaMiData) {" +
                @"try{" +
                @"if(Certid=='') Certid = getCertid();" +
                @"var Res = $$('USBKeyApi').SOF_PriKeyDecrypt(Certid, JiaMiData);" +
                @"return Res;" +
                @"}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}" +
                @"}");
            //CFCA
            result.AppendLine(@"function DecryptCFCA(JiaMiData) {try{ return $$('DeCryptOCX').GetDeCryptSK(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            //获取系列号
            result.AppendLine(@"function ClientSignCertSN(){ try{if(device == 1){" + ESSClientSignCertSN_HR_HR + "}else if(device == 2){" + ESSClientSignCertSN_HR + "}}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');} }");

            // This script fetches the base URL plus the signing serial synchronously. It returns
            // code '0' only when the reply has data.projectId and that id is not in the allowed
            // list; every other case returns code '1', including a failed send, a non-200 status
            // and a missing data field. Example: with allowed 'P1@P2', a projectId of 'P3' gives
            // '0' and 'P2' gives '1'. When data is absent, reading its projectId throws, and
            // CheckCert's catch returns '1'.
            string ESSClientSignCertCK_zj = " if(true){var signsn = ClientSignCertSN();var allowIdstr = '"+ StrTGOpenApiServerZJCL +"';var tgurl = '" + StrTGUrl + "'" + " + signsn; var xhr = new XMLHttpRequest(); try {xhr.open(\"GET\", tgurl, false);xhr.send();} catch (ex) { console.log(\"请求发送失败：\", ex.message);return JSON.stringify({ code: '1', errormsg: '' });} if (xhr.status == 200) { var response = JSON.parse(xhr.responseText); if (response && response.data && checkId(allowIdstr,response.data.projectId)) { console.log(\"访问地址信息：\", response.data); return JSON.stringify({ code: '1', errormsg: '' }); } else if (response && response.data.projectId) { console.log(\"访问地址信息：\", response.data.projectId); return JSON.stringify({ code: '0', errormsg: '您当前使用的锁非示例单位物管协同平台使用，请您致电天谷锁服务电话：400-0878-198进行咨询。' }); } else { console.log(\"访问地址信息失败：\", response.msg); return JSON.stringify({ code: '1', errormsg: '' }); } } else { console.log(\"请求失败：\", xhr.statusText); return JSON.stringify({ code: '1', errormsg: '' }); } } else { return JSON.stringify({ code: '1', errormsg: '' }); } ";

            // Matching is a whole-value comparison against each '@' part. An empty allow string
            // yields one empty id.
            result.AppendLine("function checkId(idstr,pId){var allowIds = idstr.split('@');var isFound = false; for (var i = 0; i < allowIds.length; i++) {if (allowIds[i] == pId) { isFound = true;break; }}return isFound};");

            // Any error thrown in the body is turned into code '1' with a short message, never
            // code '0'.
            result.AppendLine("EpCaObj.prototype.CheckCert = function () { try{" + ESSClientSignCertCK_zj + "}catch(ex){ return JSON.stringify({ code: '1', errormsg: '异常了' }); }}");


            #endregion
            // The caller receives the whole builder; nothing here writes it to the response.
            return result;
        }

        /// <summary>
        /// These tags supply the ids the script looks up with $$: CAx, ZJAx, DeviceAx, USBKeyApi,
        /// DeCryptOCX, CertificateCollectionX and EpAx. Each object has zero size, so it is
        /// invisible on the page.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder result = new StringBuilder();
            result.AppendLine("<object classid='CLSID:42C168BC-7070-4734-8877-DA5C3447E7E2' width='0' height='0' id='CAx'></object>");
            result.AppendLine("<object classid='clsid:11B8AF4D-B07A-47CC-9566-9D551B2C677F' height='0' width='0' id='ZJAx' ></object>");
            result.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            result.AppendLine("<object classid='clsid:1246FA8B-41FD-4B45-90B8-47ED9772A1CD' height='0' width='0' id='USBKeyApi'  ></object>");
                result.AppendLine("<object classid='clsid:701E42AC-2274-4703-8CE4-68D74C61315C' height='0' width='0' id='DeCryptOCX'  ></object>");

                result.AppendLine("<object classid='CLSID:CC2C2666-0F13-4B0D-A24C-CD1BD96163EB' width='0' height='0' id='CertificateCollectionX'></object>");
                result.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
                result.AppendLine("<object classid='clsid:F32F809F-EFD4-4AE2-962F-758F775D9FA3' height='0' width='0' id='EpAx' ></object>");
            return result;
        }

        /// <summary>
        /// TrimEnd('/') plus "/" leaves exactly one slash. An application path of "/" gives
        /// "/UI/jquery.cookie.js", and "/app" gives "/app/UI/jquery.cookie.js". HttpContext.Current
        /// is used, so this works only while a request is being handled.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder result = new StringBuilder();
            string IsoRoot = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            result.AppendLine("<script type=\"text/javascript\" src=\"" + IsoRoot + "UI/jquery.cookie.js\"></script>");
            return result;
        }

        /// <summary>
        /// Returns an empty name.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Returns the fixed value "2".
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// strPwd is not examined; the result is always 2.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            return 2;
        }

        /// <summary>
        /// Returns the fixed value 1.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Each call builds a new dictionary of three fixed Base64 strings, labeled as original
        /// data, certificate and signature value.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>() { { "数据原文", "MQ==" }, { "数据公钥", "MIIFXzCCBEegAwIBAgIQA/8AAAAmVG2RUoU57Qo2KzANBgkqhkiG9w0BAQUFADBcMQswCQYDVQQGEwJDTjEPMA0GA1UECAwGZnVqaWFuMS0wKwYDVQQKDCRGdWppYW4gRGlnaXRhbCBDZXJ0aWZpY2F0ZSBBdXRob3JpdHkxDTALBgNVBAMMBEZKQ0EwHhcNMjAwMzE4MTYwMDAwWhcNMjAwOTE1MTU1OTU5WjCBxTELMAkGA1UEBhMCQ04xEjAQBgNVBAgMCeaxn+iLj+ecgTEVMBMGA1UEBwwM5byg5a625riv5biCMRswGQYDVQQLDBI5MTMyMDU4MjcwNDA2ODc0MFkxJDAiBgNVBAsMG+atpOivgeS5puS7hemAgueUqOS6jua1i+ivlTFIMEYGA1UEAww/5rGf6IuP5Zu95rOw5paw54K56L2v5Lu25pyJ6ZmQ5YWs5Y+477yI5rWL6K+V5LiT55So5LqM5Zub5YWt77yJMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQC5W9R/YVZnwUw2O9Bam2a5DnHNaNiH1TRSw0dyXKNhVnpmXI+vioEI0rKNgEVLWwiyWW6HooUEmJZZRCzHuIBKWHn+ZUI2qqQvmXCmkhKsl/H+rC9b0nh/u4T/xl9dt/8S6jyg/idQRK/+ppdNMmVJ92NP4qUv//nIg1vnHk2phwIDAQABo4ICNTCCAjEwDAYDVR0TBAUwAwEBADATBgNVHSUEDDAKBggrBgEFBQcDAjALBgNVHQ8EBAMCAOgwIgYHKoEchu9CAQQXNjAxNkAxMDU5QDAwMDAwMDk5Nzg4ODYwHwYDVR0jBBgwFoAU+zBVFXwtgR+F1qdDcLDTGLR0qKowgckGA1UdHwSBwTCBvjCBu6CBuKCBtYaBiGxkYXA6Ly8yMDIuMTA5LjE5NC4yMjk6Mzg5L0NOPUZKQ0EsQ049RkpDQSwgT1U9Q1JMRGlzdHJpYnV0ZVBvaW50cywgYz1jbj9jZXJ0aWZpY2F0ZVJldm9jYXRpb25MaXN0P2Jhc2U/b2JqZWN0Y2xhc3M9Y1JMRGlzdHJpYnV0aW9uUG9pbnSGKGh0dHA6Ly8yMDIuMTA5LjE5NC4yMjkvZG93bmxvYWQvRkpDQS5jcmwwgc4GCCsGAQUFBwEBBIHBMIG+MIGFBggrBgEFBQcwAoZ5bGRhcDovLzIwMi4xMDkuMTk0LjIyOTozODkvQ049RkpDQSxDTj1GSkNBLCBPVT1jQUNlcnRpZmljYXRlcywgYz1jbj9jQUNlcnRpZmljYXRlP2Jhc2U/b2JqZWN0Q2xhc3M9Y2VydGlmaWNhdGlvbkF1dGhvcml0eTA0BggrBgEFBQcwAoYoaHR0cDovLzIwMi4xMDkuMTk0LjIyOS9kb3dubG9hZC9GSkNBLmNlcjAdBgNVHQ4EFgQU7FFhLdZyHx78oduQNE2NoPn6sUYwDQYJKoZIhvcNAQEFBQADggEBAASQd3brlV96cJvkY7KAD09Sd7CDvfoEdo/f0N8sRvqxztMbxwVvx91JJoMmyAXFVq4J5aRu+UxgLMkevJFbD5Z+nz60mWeeHjq9yUw/frVgYoCok8EtxqnIp6b4Y+hjw5k57trwY8tmBWHqCyjN4bQs9dDB08cZTgOUlNrKdvtjV12SlnDw7JBakfPmDlhKcopop9nSVVAXNBGt1s6OJV0VDd8QOPrt4PrxpEQ/DfK74/qnAW9sjv13diPsSRYuGbn2/L3ljcv+o1YCXUVHMG5vlnksf9+PplgSHjrHk8b5fx+FO7pL5gKctpAYACHjwpeRKRjJ6FZVBqqOkVmDf6k=" }, { "数据签名值", "uSAU+ytlCBjCL8nA+UeGd79fjO9xQBfeCe7hDP6bw1EWTfwwYm2EIYQNmNrRkRVX382YHXl4ESrTuXGSALtfp4yQ/QXcHa0qD2ytYpc09GU4hrX2lnEGLDNzvJdHE4yJrBbAjeWry/3mxgy/FkslyQWqRFRpyzwhyKrLAx2gFhk=" } };
        }

        #endregion

    }
}
