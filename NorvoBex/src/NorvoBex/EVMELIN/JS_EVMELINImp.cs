/*
 * Supplies a browser-side certificate client: most provider members return fixed values, two
 * issuer-list lookups read app settings with built-in fallbacks, and EpClientJS, EpClientObj and
 * EpClientJS4JS emit the JavaScript, the zero-size object tags and the cookie-plugin script tag
 * that a page combines. The generated script extends EpCaObj with methods that branch on a
 * page-global `device`. InitClientCert (and CheckPin) set `device` through deviceNum: 1 routes
 * calls to CertificateCollectionX certificate objects, 2 routes them to the CAx control with
 * fallbacks. So InitClientCert must run before the other methods, and the object ids emitted by
 * EpClientObj must match every `$$('...')` lookup.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Configuration;

namespace NorvoBex.EVMELIN
{
    /// <summary>
    /// 江苏ca实现
    /// </summary>
    internal class JS_EVMELINImp : NorvoBex.SELBEVEX.SELBEVEXImp
    {
        /// <summary>
        /// CATYPE
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            return 412;
        }
        /// <summary>
        /// Both init overrides ignore their arguments and report 1 without doing any work.
        /// </summary>
        public override int CAInit(int CAType)
        {
            return 1;
        }
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            return 1;
        }
        /// <summary>
        /// GetIssuer
        /// </summary>
        /// <returns></returns>
        public override string GetIssuer()
        {
            // A null or empty "ZJSCerDN" setting falls back to the built-in list. Entries are
            // separated by ';' because EpClientJS splits on ';' and turns each entry into one
            // certificate requirement. The fallback ends with ';', so splitting it yields a final
            // empty entry as well.
            string strIssuer = ConfigurationManager.AppSettings["ZJSCerDN"];
            if (string.IsNullOrEmpty(strIssuer))
            {
                // One entry joins its words with U+00A0 (no-break space) instead of an ordinary
                // space, so it is a different string from the same words typed with a normal
                // space.
                strIssuer = "CFCA Operation CA2;C=CN, O=CFCA Operation CA2;" +
                "CFCA OCA1;CFCA TEST OCA1;C=CN, O=CFCA TEST OCA1;CFCA TEST SM2 OCA1;C=CN, O=CFCA TEST SM2 OCA1;CFCA SM2 OCA1;C=CN," +
                " O=CFCA SM2 OCA1;C=CN, O=China Financial Certification Authority, CN=CFCA TEST OCA1;iTrusChina Class 2 Enterprise Subscriber CA - G3;" +
                "天威诚信数字认证中心CA;iTrusChina Class 2 Enterprise Subscriber CA - sha256;C=CN, S=JILIN, O=CHINAUNICOM, OU=CUCA, CN=CHINAUNICOM SM2 CA;" +
                "C=CN, S=jilin, L=changchun, O=CNC, OU=CNCCA, CN=CHINA NETCOM CLASS2 CA;C=CN, S=JILIN, L=CHANGCHUN, O=CU, OU=CUCA, CN=CHINA UNICOM CLASS2 CA;" +
                "C=CN, S=JILIN, L=CHANGCHUN, O=CU, OU=CUCA, CN=CHINA UNICOM CLASS1 CA;ZJCA;ZJCA OCA1;ZJCA OCA2;ZJCA OCA3;ZJCA OCA5;C=CN, O=Zhejiang Digital Certificate Authority, CN=ZJCA OCA3;" +
                "C=CN, O=iTrusChina, OU=China Trust Network, CN=iTrusChina Class 2 Enterprise Subscriber CA - G3;C=CN, S=浙江省, L=杭州市, O=浙江省数字认证中心, CN=ZJCA;C=CN, O=CFCA OCA1;" +
                "C=CN, O=Zhejiang Digital Certificate Authority, CN=ZJCA OCA2;ZJCA\u00A0OCA11;CN = ROOTCA,O = NRCAC,C = CN;CN = ROOTCA,O = OSCCA,C = CN;CN = ZJCARoot,O = Zhejiang Digital Certificate Authority,C = CN;" +
                "CN = ZJCASM2Root,O = Zhejiang Digital Certificate Authority,C = CN;CN = ZJRoot,O = 浙江省数字认证中心,L = 杭州市,S = 浙江省,C = CN;C = CN, O = CFCA OCA1;C=CN, S=Chongqing, O=East-Zhongxun Certificate Authority Center CO.LTD, CN=East-Zhongxun CA;";
            }

            return strIssuer;
        }

        /// <summary>
        /// Works the same way as GetIssuer but reads "ZJSCerDN_Ep", and its fallback has three more
        /// entries and no trailing ';'. EpClientJS injects the result verbatim into the
        /// CF_Issuer_Contains filter of InitSignCer and InitEncCer. Two of the added entries are
        /// exactly the issuer DNs that the generated deviceNum compares against to choose device 1.
        /// </summary>
        public string GetIssuer_Ep()
        {
            string strIssuer = ConfigurationManager.AppSettings["ZJSCerDN_Ep"];
            if (string.IsNullOrEmpty(strIssuer))
            {
                strIssuer = "CFCA Operation CA2;C=CN, O=CFCA Operation CA2;" +
                "CFCA OCA1;CFCA TEST OCA1;C=CN, O=CFCA TEST OCA1;CFCA TEST SM2 OCA1;C=CN, O=CFCA TEST SM2 OCA1;CFCA SM2 OCA1;C=CN," +
                " O=CFCA SM2 OCA1;C=CN, O=China Financial Certification Authority, CN=CFCA TEST OCA1;iTrusChina Class 2 Enterprise Subscriber CA - G3;" +
                "天威诚信数字认证中心CA;iTrusChina Class 2 Enterprise Subscriber CA - sha256;C=CN, S=JILIN, O=CHINAUNICOM, OU=CUCA, CN=CHINAUNICOM SM2 CA;" +
                "C=CN, S=jilin, L=changchun, O=CNC, OU=CNCCA, CN=CHINA NETCOM CLASS2 CA;C=CN, S=JILIN, L=CHANGCHUN, O=CU, OU=CUCA, CN=CHINA UNICOM CLASS2 CA;" +
                "C=CN, S=JILIN, L=CHANGCHUN, O=CU, OU=CUCA, CN=CHINA UNICOM CLASS1 CA;ZJCA;ZJCA OCA1;ZJCA OCA2;ZJCA OCA3;ZJCA OCA5;C=CN, O=Zhejiang Digital Certificate Authority, CN=ZJCA OCA3;" +
                "C=CN, O=iTrusChina, OU=China Trust Network, CN=iTrusChina Class 2 Enterprise Subscriber CA - G3;C=CN, S=浙江省, L=杭州市, O=浙江省数字认证中心, CN=ZJCA;C=CN, O=CFCA OCA1;" +
                "C=CN, O=Zhejiang Digital Certificate Authority, CN=ZJCA OCA2;ZJCA\u00A0OCA11;CN = ROOTCA,O = NRCAC,C = CN;CN = ROOTCA,O = OSCCA,C = CN;CN = ZJCARoot,O = Zhejiang Digital Certificate Authority,C = CN;" +
                "CN = ZJCASM2Root,O = Zhejiang Digital Certificate Authority,C = CN;CN = ZJRoot,O = 浙江省数字认证中心,L = 杭州市,S = 浙江省,C = CN;C = CN, O = CFCA OCA1;C=CN, S=Chongqing, O=East-Zhongxun Certificate Authority Center CO.LTD, CN=East-Zhongxun CA;C=CN, O = HeNan Certificate Authority, L = ZhengZhou, S = HeNan, CN=HNCA;C=CN,O=北京天威诚信电子商务服务有限公司,OU=SM2证书系统,CN=天威诚信数字认证中心CA;C=CN,O=eSign Digital Certificate Authority,OU=eSignCA,CN=eSign Generic SM2 CA";
            }

            return strIssuer;
        }
        /// <summary>
        /// DataVerifyOnServer
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // The three arguments are never examined. The result comes straight from the try block
            // as "0".
            try
            {
                return "0";
            }
            catch (Exception)
            {
                return "1";
            }
        }

        /// <summary>
        /// Builds one script as a sequence of AppendLine calls. Shared globals come first, then
        /// helper functions, then per-device code fragments held in C# strings, which are spliced
        /// into the EpCaObj prototype methods. Configuration values and the base64 certificate
        /// requirement are concatenated into JavaScript string literals at build time. A new
        /// StringBuilder is returned on each call.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            // The extended issuer list, used only as the certificate filter in InitSignCer and
            // InitEncCer. The requirement XML below uses GetIssuer instead.
            string gs = GetIssuer_Ep();
            // Embedded into AddLicense and into the device-2 Decrypt fragment.
            string JS_SOLTENIALicenseKey = ConfigurationManager.AppSettings["ZJSLicenseKey"];
            StringBuilder sbJs = new StringBuilder();
            // Starts with four empty strings so that indexes 0 to 3 exist when "ZJSQZVerifyURL" is
            // unset.
            string[] onLinePlatformInfo = new string[] { "", "", "", "" };

            string qzVerifyUrl = ConfigurationManager.AppSettings["ZJSQZVerifyURL"];
            if (!string.IsNullOrEmpty(qzVerifyUrl))
            {
                // The setting needs at least four '@'-separated fields, for example "a@b@c@d";
                // extra fields are ignored. With fewer fields the array is shorter than 4, and the
                // first and third Barcode branches index past its end.
                onLinePlatformInfo = qzVerifyUrl.Split('@');
            }
            // Only whether these two settings are non-empty matters: together they choose which
            // Barcode fragment QianZhangInfo runs.
            string IOpenApiServerVer = "";
            IOpenApiServerVer = ConfigurationManager.AppSettings["LsOpenApiServer"];
            string qzversion4 = "";//签章服务1.4版本
            qzversion4 = ConfigurationManager.AppSettings["IWebNetQianZhangInfo"];
            // Each ';'-separated issuer becomes one requirement element, so "A;B" gives two
            // elements and a trailing ';' adds one whose detail is empty.
            string[] volIssuer = GetIssuer().Split(';');
            // Builds
            // `<requirements><requirement><detail>issuer</detail><type>2</type></requirement>…</requirements>`
            // with no XML declaration. Element order follows the issuer order.
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            System.Xml.XmlElement reqs = xmlDoc.CreateElement("requirements");
            xmlDoc.AppendChild(reqs);
            for (int i = 0; i < volIssuer.Length; i++)
            {
                System.Xml.XmlElement req = xmlDoc.CreateElement("requirement");
                reqs.AppendChild(req);
                System.Xml.XmlElement detail = xmlDoc.CreateElement("detail");
                detail.InnerText = volIssuer[i];
                req.AppendChild(detail);
                System.Xml.XmlElement type = xmlDoc.CreateElement("type");
                type.InnerText = "2";
                req.AppendChild(type);
            }
            // The XML text is encoded as GB2312 and then base64, so the issuer names travel as
            // plain ASCII inside a JavaScript literal. deviceNum and loadCerDesJudge both pass the
            // result to CAx.SetCertRequirement.
            byte[] Data = System.Text.Encoding.GetEncoding("GB2312").GetBytes(xmlDoc.InnerXml.ToString());
            string strCertRequirement = Convert.ToBase64String(Data, 0, Data.Length);

            // Each of the three address parts used by CheckCert falls back to a built-in value
            // when its setting is null or empty. The first request address is tgurl1 + serial
            // number + tgurlid, and the second is tgurl2 + serial number.
            string tgurl1 = ConfigurationManager.AppSettings["TGurl1"];
            if (string.IsNullOrEmpty(tgurl1))
            {
                tgurl1 = "https://tseal.cn/tcloud/rest/info!checkInteroperate?certSn=";
            }
            string tgurlid = ConfigurationManager.AppSettings["TGurlID"];
            if (string.IsNullOrEmpty(tgurlid))
            {
                tgurlid = "&interoperateFlag=ZJSG";
            }
            string tgurl2 = ConfigurationManager.AppSettings["TGurl2"];
            if (string.IsNullOrEmpty(tgurl2))
            {
                tgurl2 = "https://tseal.cn/tcloud/rest/info!projectByCertSn?certSn=";
            }

            // Page-level state shared by the generated functions. DecryptZJCA fills and reuses
            // Certid; loadCerDesJudge sets isZJCA, and CheckCert reads it.
            sbJs.AppendLine("var Certid='';var isZJCA = '';var iseSign= '';");
            sbJs.AppendLine("function generateRandomNumber() {return Math.floor(Math.random() * 10000000000);}");

            // Creates a zero-size ZJAx object at run time and appends it to the body, as an
            // alternative to the static ZJAx tag emitted by EpClientObj.
            sbJs.AppendLine("function TGPDFPlugInInit(){" +
                "var obj = document.createElement(\"object\"); " +
                "obj.setAttribute(\"id\", \"ZJAx\"); obj.setAttribute(\"height\", \"0\"); obj.setAttribute(\"width\", \"0\"); " +
                "obj.setAttribute(\"classid\", \"clsid:11B8AF4D-B07A-47CC-9566-9D551B2C677F\");document.body.appendChild(obj);" +
                "}");
            sbJs.AppendLine("function AddLicense(){$$('CAx').AddLicense('" + JS_SOLTENIALicenseKey + "');}");

            // InitSignCer and InitEncCer fill SignCer and EncCer; the device-1 fragments read
            // them.
            sbJs.AppendLine("var nowState = 0; ");
            sbJs.AppendLine("var SignCer=null; var EncCer=null;var Encrycrtx='';var OldEncCer=null;");
            // A hand-written base64 decoder. Input whose length is not a multiple of 4, or which
            // has any character outside the alphabet, returns ''. Every four characters yield up
            // to three characters, and an index of 64 ('=') suppresses the trailing ones. Example
            // "TWE=": indexes 19,22,4,64 give chr1=(19<<2)|(22>>4)=77 'M' and
            // chr2=((22&15)<<4)|(4>>2)=97 'a'; enc4 is 64, so chr3 is dropped and the output is
            // "Ma". Output characters are raw byte values, not UTF-8 decoded text.
            sbJs.AppendLine("function decode64(input){" +
                " var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\";" +
                " var output = ''; var chr1, chr2, chr3 = '';var enc1, enc2, enc3, enc4 = ''; var i = 0;" +
                " if (input.length % 4 != 0) {return '';}" +
                " var base64test = /[^A-Za-z0-9\\+\\/\\=]/g;" +
                " if (base64test.exec(input)) { return '';} " +
                " do {" +
                " enc1 = keyStr.indexOf(input.charAt(i++));" +
                " enc2 = keyStr.indexOf(input.charAt(i++));" +
                " enc3 = keyStr.indexOf(input.charAt(i++));" +
                " enc4 = keyStr.indexOf(input.charAt(i++));" +
                " chr1 = (enc1 << 2) | (enc2 >> 4);" +
                " chr2 = ((enc2 & 15) << 4) | (enc3 >> 2);" +
                " chr3 = ((enc3 & 3) << 6) | enc4;" +
                " output = output + String.fromCharCode(chr1); " +
                " if (enc3 != 64) {output += String.fromCharCode(chr2); }" +
                " if (enc4 != 64) {output += String.fromCharCode(chr3); }" +
                " chr1 = chr2 = chr3 = '';" +
                " enc1 = enc2 = enc3 = enc4 = ''; " +
                " } while (i < input.length); " +
                " return output;" +
                "}");

            // Configures CertificateCollectionX to filter by key usage '32' and by the extended
            // issuer list, then loads. A Load result of 1 takes the first matching certificate;
            // any other result opens the selection dialog. SignCer can stay null, for example when
            // the dialog is dismissed. A later `SignCer.` access then throws inside the caller's
            // try and reaches that caller's ThrowEx.
            sbJs.AppendLine("function InitSignCer()" +
                "{" +
                " try" +
                "{" +
                " $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '32';$$('CertificateCollectionX').CF_Issuer_Contains = '" + gs + "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; " +
                " var rtn = $$('CertificateCollectionX').Load(); " +
                " if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}" +
                " if(SignCer!=null)SignCer.Quiet = 1;" +
                " }" +
                " catch(ex)" +
                " {" +
                " ThrowEx('初始化签名证书选择模式失败！');" +
                " }" +
                "}");

            // The same steps as InitSignCer, but with key usage '16', and it fills EncCer.
            sbJs.AppendLine("function InitEncCer()" +
                "{" +
                " try" +
                "{" +
                " $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '16';$$('CertificateCollectionX').CF_Issuer_Contains = '" + gs + "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; " +
                " var rtn = $$('CertificateCollectionX').Load(); " +
                " if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}" +
                " if(EncCer!=null)EncCer.Quiet = 1;" +
                " }" +
                " catch(ex)" +
                " {" +
                " ThrowEx('初始化加密证书选择模式失败！');" +
                " }" +
                "}");

            sbJs.AppendLine("var oldca_dev=''; var huixinca_dev = ''; var device = '';");
            // Returns 1 when the device serial starts with "HX", for example "HX0012". Otherwise
            // it licenses CAx, sets the base64 requirement, and reads the issuer from CAx. If that
            // issuer is empty it falls back to InitSignCer and SignCer.Issuer. It returns 1 only
            // for an exact match with one of the two listed DNs, and 2 for any other issuer.
            sbJs.AppendLine("function deviceNum() {" +
                "huixinca_dev = $$('DeviceAx').Alvorio_GetDevSN(0); " +
                "var Nhuixinca_dev = huixinca_dev.substring(0,2); " +
                "if (Nhuixinca_dev=='HX'){ return 1;}" +
                "else{ var dn = ''; AddLicense();$$('CAx').SetCertRequirement('"+ strCertRequirement + "',0);  dn = $$('CAx').ESSGetCertIssuer(); if (dn == ''){InitSignCer(); dn = SignCer.Issuer;} if(dn == 'C=CN,O=北京天威诚信电子商务服务有限公司,OU=SM2证书系统,CN=天威诚信数字认证中心CA'||dn == 'C=CN,O=eSign Digital Certificate Authority,OU=eSignCA,CN=eSign Generic SM2 CA') return 1; return 2;}" +
                "}");

            // Device-2 body of InitClientCert. isZJCA becomes true when the CAx issuer contains
            // "zjca" in any letter case. On device 1 this never runs, so isZJCA stays '' and
            // CheckCert skips its network checks.
            string loadCerDesJudge = "AddLicense();$$('CAx').SetCertRequirement('" + strCertRequirement + "',0); var Issuer = $$('CAx').ESSGetCertIssuer();if (Issuer.match(/zjca/i)){isZJCA = true;}else{ isZJCA = false;}return true;";

            // Each device-2 fragment reads one value from CAx, writes it into a `$$('[PID]…')`
            // element and returns it. The `[PID]` text is emitted as is.
            string SignCerSN = "var rtn = $$('CAx').ESSClientSignCertSN();$$('[PID]SN').value=rtn; return rtn;";

            // Chooses how to extract the name from the upper-cased issuer. lastIndexOf(...)>0
            // means a match at position 0 does not count. With a "CFCA" issuer it takes the third
            // '@' field of the CN, so "x@y@Name@z" gives "Name". With "ZJCA" but not "ZJCA OCA3",
            // it reads certificate item 2, takes the text from the last "G=" up to the first
            // comma, drops "G=" and passes the rest through formate. With "ZJCA OCA3" it keeps the
            // CN whole. In every other case it takes the first comma field.
            string SignCerCN = "var rtn = $$('CAx').ESSClientSignCertCN();var dn = $$('CAx').ESSGetCertIssuer(); var rtn1 = ''; if(dn.toUpperCase().lastIndexOf('CFCA')>0) rtn1 = rtn.split('@')[2];else if(dn.toUpperCase().lastIndexOf('ZJCA')>0&&dn.toUpperCase().lastIndexOf('ZJCA OCA3')<0) {rtn =$$('CAx').ESSGetCertItemInfo($$('CAx').ESSSignCert(), 2);rtn = rtn.substring(rtn.lastIndexOf('G='),rtn.length);rtn1 = rtn.split(',')[0].substring(2,rtn.length);rtn1 = formate(dn.toUpperCase(),rtn1);}else if(dn.toUpperCase().lastIndexOf('ZJCA')>0&&dn.toUpperCase().lastIndexOf('ZJCA OCA3')>0) {rtn1 =rtn;}else rtn1 = rtn.split(',')[0];$$('[PID]CN').value=rtn1; return rtn1;";
            string SignCert = "var rtn = $$('CAx').ESSSignCert(); $$('[PID]PublicKey').value=rtn; return rtn;";
            string EncCert = "var rtn = $$('CAx').ESSEncCert(); $$('[PID]EPublicKey').value=rtn; return rtn; ";
            string DeviceNum = "var rtn = $$('DeviceAx').Alvorio_GetDevSN(0); $$('[PID]DeviceNum').value=rtn; return rtn;";
            string CertSubjectKeyID = "var rtn = $$('CAx').ESSCertSubjectKeyID();$$('[PID]CK').value=rtn; return rtn;";
            string CertYouXiaoQi = "var rtn = $$('CAx').ESSGetCertDeadline();$$('[PID]YXQ').value=rtn; return rtn;";

            // Selection order: a non-empty "LsOpenApiServer" wins, then a non-empty
            // "IWebNetQianZhangInfo", and otherwise the plain cloud-stamp fragment is used.
            string Barcode;
            if (!string.IsNullOrEmpty(IOpenApiServerVer))
            {
                // Defined only in this branch; the first Barcode fragment calls it before any
                // stamp request.
                sbJs.AppendLine("function InitOpenApiServer(){ $$('ZJAx').EP_InitOpenApiServer('{\"TGMonitor\":\"http://ztbtgsign.esign.cn/tgmonitor\",\"ProjectID\":\"YOUR_PROJECT_ID\",\"ProjectSecret\":\"YOUR_PROJECT_SECRET\"}');}");
                
                // Tries up to three account sets in turn and stops at the first result containing
                // '@@@'. The last attempt uses the four configured fields plus the signing
                // certificate serial. The result is kept only when '@@@' occurs after position 0,
                // so a result that starts with '@@@' stops the retries but is then replaced by ''.
                Barcode = "InitOpenApiServer();var rtn = $$('ZJAx').Ep_InitCloudStamp('XSKeyOperator', 'XSKeyOperator_Psw','','',''); if(rtn.lastIndexOf('@@@')<0){rtn = $$('ZJAx').Ep_InitCloudStamp('TWKeyOperator', 'TWKeyOperator_Psw','','','');} if(rtn.lastIndexOf('@@@')<0){var signsn = $$('CAx').ESSClientSignCertSN(); rtn = $$('ZJAx').Ep_InitCloudStamp('" + onLinePlatformInfo[0] + "','" + onLinePlatformInfo[1] + "','" + onLinePlatformInfo[2] + "','" + onLinePlatformInfo[3] + "',signsn);}if(rtn.lastIndexOf('@@@')>0){}else rtn = '';$$('[PID]QZ').value=rtn;return rtn;";//LsOpenApiServer2.0签章插件
            }
            else if (!string.IsNullOrEmpty(qzversion4))//签章服务ZJSQZVerifyURL1.3转换1.4版本插件
            {
                // Sends a 'QianZhangInfo' request to the local service through iWebNet and returns
                // the Image field of the reply. An empty reply yields ''.
                Barcode = "iWebNet.Init('107'); var CPData={ 'body':{'qrinfo':{'ext':{'PDFType':'141', 'LicenseKey':''},'qrcodetype': 'QianZhangInfo'}}}; var rtnQZInfo=iWebNet.PostMsg(CPData);var rtn=''; if(rtnQZInfo!='') rtn=rtnQZInfo.body.qrinfo.ext['Image'];$$('[PID]QZ').value=rtn;return rtn;";
            }
            else
            {
                Barcode = "var rtn = $$('ZJAx').Ep_InitCloudStamp('XSKeyOperator', 'XSKeyOperator_Psw', '', '', ''); if (rtn.lastIndexOf('@@@') < 0) { rtn = $$('ZJAx').Ep_InitCloudStamp('TWKeyOperator', 'TWKeyOperator_Psw', '', '', ''); }if (rtn.lastIndexOf('@@@') < 0) { var signsn = $$('CAx').ESSClientSignCertSN(); rtn = $$('ZJAx').Ep_InitCloudStamp('" + onLinePlatformInfo[0] + "', '" + onLinePlatformInfo[1] + "', '" + onLinePlatformInfo[2] + "', '" + onLinePlatformInfo[3] + "', signsn); }if (rtn.lastIndexOf('@@@') > 0) { } else rtn = '';$$('[PID]QZ').value = rtn; return rtn;";
            }

            string SignData = "$$('[PID]OrgData').value=OrgData; var rtn = $$('CAx').ESSSignDataEx(OrgData, $$('CAx').ESSSignCert(), 0, 1);$$('[PID]DS').value=rtn; return rtn; ";
            // A CAx result of 0 counts as verified. Any other result retries the check through
            // VerifyDataZJCA with the same arguments, which are reordered to match that function's
            // signature.
            string VerifyData = "var rtn = $$('CAx').ESSVerifyDataEx(OrgData, SinInfo,SingCerInfo, 0) == 0; if(!rtn){rtn = VerifyDataZJCA(OrgData, SingCerInfo, SinInfo)}return rtn;";
            string Encrypt = "return $$('CAx').ESSEnvelopEncData(OrgData, $$('CAx').ESSEncCert(), 0);";
            // Tries three decryptors in order: CAx, then DecryptZJCA, then DecryptCFCA. Each one
            // runs only if the previous one returned ''.
            string Decrypt = "$$('CAx').AddLicense('"+JS_SOLTENIALicenseKey+"');  var rtn = $$('CAx').ESSEnvelopDecData(JiaMiData, 0);if(rtn==''){ rtn = DecryptZJCA(JiaMiData);}  if(rtn==''){ rtn = DecryptCFCA(JiaMiData);}return rtn;";
            string checkpin = "return $$('iWebOA').CheckUserPin(28, pwd, '');";
            String Bfjg = "return $$('CAx').ESSGetCertIssuer();";

            // Device-1 fragments. This first fragment is the device-1 body of InitClientCert and
            // loads both certificates up front; the later fragments read SignCer and EncCer
            // directly.
            string SignCerSNHX = "InitSignCer();InitEncCer(); return true;";
            string SignCerSNHX11 = "var rtn = SignCer.SerialNumber; $$('[PID]SN').value=rtn; return rtn;";
            // For issuers containing "HNCA", the name is the second '@' field of FriendlyName, so
            // "a@Name" gives "Name". For any other issuer the FriendlyName is used unchanged.
            string SignCerCNHX = "var cn = SignCer.FriendlyName; var dn = SignCer.Issuer; if(dn.indexOf('HNCA') != -1){var rtn = cn.split('@')[1]; } else{ rtn = cn;} $$('[PID]CN').value=rtn;return rtn;";
            string SignCertHX = "var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;";
            string EncCertHX = "var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn;";
            string DeviceNumHX = "var rtn = $$('DeviceAx').Alvorio_GetDevSN(0); $$('[PID]DeviceNum').value=rtn; return rtn;";
            string CertSubjectKeyIDHX = "var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn;";
            string CertYouXiaoQiHX = "var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn;";
            string SignDataHX = "$$('[PID]OrgData').value=OrgData; var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;";
            // An empty certificate or signature returns false before any object is created.
            // Otherwise the base64 certificate is rebuilt and a PKCS1Verify result of 0 means
            // valid.
            string VerifyDataHX = "if(SingCerInfo==''||SinInfo=='') return false;var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo);if(VerCer == null) return false; return VerCer.PKCS1Verify(SinInfo, OrgData)== 0; ";
            // Encrypt and Decrypt on device 1 re-run InitEncCer on every call. An empty JiaMiData
            // returns '' without touching the certificate.
            string EncryptHX = "InitEncCer(); return EncCer.PublicEncrypt(OrgData); ";  
            string DecryptHX = "if (JiaMiData == '')return '';InitEncCer(); var rtn = EncCer.PrivateDecrypt(JiaMiData); return rtn; ";
            string checkpinHX = "return $$('iWebOA').CheckUserPin(100, pwd, '');";
            String BfjgHX = "return SignCer.Issuer;";

            // A small client for a local HTTP service on rootUrl:port, using jQuery's $.ajax and
            // the $.cookie plugin loaded by EpClientJS4JS. Init exits when catype is falsy,
            // prefers a port remembered in the cookie "<catype>_port", and probes with a
            // synchronous GET that times out after 150 ms. PostMsg sends JSON synchronously with a
            // 6-second timeout. It returns the parsed reply and rethrows the error on failure.
            sbJs.AppendLine("var iWebNet={config:{rootUrl:\"https://localplugin.example\",catype:-1,def_port:'21345' ,port:'21345'},Init:function(catype,port){if(!catype)return;iWebNet.config.catype=catype;csp=$.cookie(catype+'_port');if(csp){iWebNet.config.port=csp}if(port){iWebNet.config.def_port=port}iWebNet.connect(iWebNet.config).done(function(data){if(data.CAType==iWebNet.config.catype){$.cookie(catype+\"_port\",port)}else{iWebNet.recon(catype)}}).fail(function(data){iWebNet.recon(catype)})},recon:function(catype){var i=iWebNet.config.def_port;for(;i<iWebNet.config.def_port+1;i++){iWebNet.config.port=i;iWebNet.connect(iWebNet.config).done(function(data){i=999999;$.cookie(catype+\"_port\",i)})}if(i==1000000){}else{iWebNet.showMsg('程序启动失败，请重装驱动后重启电脑尝试。')}},connect:function(cfg){$.support.cors=true;return $.ajax({type:'get',dataType:'json',async:false,beforeSend: function(){},url:cfg.rootUrl+\":\"+cfg.port,timeout:150})},showMsg:function(s){if(!window.alvorio){alert(s)}else{alert(s)}},PostMsg:function(data){var rtn='';$.ajax({type:'post',dataType:'json',async:false,beforeSend: function(){},data:JSON.stringify(data),url:iWebNet.config.rootUrl+\":\"+iWebNet.config.port,timeout:6000}).done(function(d){rtn=d}).fail(function(jqXHR,textStatus,errorThrown){throw errorThrown;});return rtn},Prepare:function(qrtype){return{'body':{'qrinfo':{'qrcodetype':qrtype}}}}};");

            // Must run before the other device-branching methods. Until it sets `device` to 1 or
            // 2, those methods match neither branch and return undefined. Any exception, including
            // one from deviceNum, ends in ThrowEx.
            sbJs.AppendLine("EpCaObj.prototype.InitClientCert = function () {" +
                "try{" + 
                "device = deviceNum();" +
                "if(device == 1){" + SignCerSNHX + "}else if(device == 2){" + loadCerDesJudge + "} return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            sbJs.AppendLine("EpCaObj.prototype.ClientSignCertSN = function (){ try{if(device == 1){" + SignCerSNHX11 + "}else if(device == 2){" + SignCerSN + "}}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');} }");
            sbJs.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ if(device == 1){" + SignCerCNHX + "}else if(device == 2){" + SignCerCN + "}}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');} }");
            sbJs.AppendLine("EpCaObj.prototype.SignCert = function () { try{ if(device == 1){" + SignCertHX + "}else if(device == 2){" + SignCert + "}}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');} }");
            sbJs.AppendLine("EpCaObj.prototype.EncCert = function (){ try{ if(device == 1){" + EncCertHX + "}else if(device == 2){" + EncCert + "}}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}  }");
            sbJs.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ if(device == 1){" + DeviceNumHX + "}else if(device == 2){" + DeviceNum + "}}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');} }");
            sbJs.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ if(device == 1){" + CertSubjectKeyIDHX + "}else if(device == 2){" + CertSubjectKeyID + "}} catch (ex) {ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!'); } }");
            // The only wrapper that does not branch on `device`; the Barcode fragment was chosen
            // on the server.
            sbJs.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{" + Barcode + "}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            sbJs.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ if(device == 1){" + CertYouXiaoQiHX + "}else if(device == 2){" + CertYouXiaoQi + "}}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            sbJs.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ if(device == 1){" + SignDataHX + "}else if(device == 2){" + SignData + "}}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');} }");
            sbJs.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ if(device == 1){" + VerifyDataHX + "}else if(device == 2){" + VerifyData + "}}catch(ex){ ThrowEx('数据验签出现异常!'); } }");
            sbJs.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ if(device == 1){" + EncryptHX + "}else if(device == 2){" + Encrypt + "}} catch (ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); } }");
            sbJs.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ if(device == 1){" + DecryptHX + "}else if(device == 2){" + Decrypt + "}} catch (ex) { ThrowEx('解密过程出现异常，可能的原因：' + ex.description); } }");
            sbJs.AppendLine("EpCaObj.prototype.Bfjg = function () {try{ if(device == 1){" + BfjgHX + "}else if(device == 2){" + Bfjg + "}} catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Re-runs deviceNum itself, so it works even when InitClientCert was not called first.
            sbJs.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {try{ device = deviceNum();if(device == 1){" + checkpinHX + "}else if(device == 2){" + checkpin + "}}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            // Removes all whitespace first. If the issuer contains "OCA3" or "OCA1" after position
            // 0, the stripped value is returned. Otherwise a trailing run of six digits is cut,
            // then a trailing bracket pair around exactly one character that is not one of the
            // five excluded characters is cut. Example: "Acme Co 123456" becomes "AcmeCo123456"
            // and then "AcmeCo", and "Name(A)" becomes "Name".
            sbJs.AppendLine("function formate(dn,orgdate) {orgdate =orgdate.replace(/\\s+/g,'');if(!(dn.toUpperCase().lastIndexOf('OCA3')>0||dn.toUpperCase().lastIndexOf('OCA1')>0)){var numEndWithReg = /^.*\\d{6}$/;var value = orgdate;if (numEndWithReg.test(value)){value = value.substr(0, (value.length - 6));}var bracketEndWithReg =/[(（]{1}[^集团优限合伙][)）]{1}$/;if (bracketEndWithReg.test(value)){var matchValue = value.match(bracketEndWithReg)[0];value = value.substr(0, (value.length - matchValue.length));}return value;}else{return orgdate;}}");
            // Configures USBKeyApi with two module names and two config calls, then returns the id
            // of the selected certificate.
            sbJs.AppendLine("function getCertid() {$$('USBKeyApi').SOF_SetSignWayAndDll(2,'SKFAPI20066.dll;ZJCAePass3000gm.dll');$$('USBKeyApi').SOF_SetConfig('3', 3);$$('USBKeyApi').SOF_SetConfig('0', 5);return $$('USBKeyApi').SOF_SelectCert('', 1, 0, '');}");
            // Returns the strings 'true' or 'false' rather than booleans; a SOF_VerifySignedData
            // result of 1 gives 'true'.
            sbJs.AppendLine("function VerifyDataZJCA (OrgData, SingCerInfo, SinInfo) {try{var Len = OrgData.length;var res = $$('USBKeyApi').SOF_VerifySignedData(SingCerInfo, OrgData, Len, SinInfo);if (res == 1) {return 'true';}else{return 'false';}}catch(ex){ThrowEx('数据验签出现异常!');}}");
            // The certificate is selected once and cached in the global Certid. Later calls reuse
            // it until the page reloads.
            sbJs.AppendLine("function DecryptZJCA (JiaMiData) {try{if(Certid=='') Certid = getCertid();var Res = $$('USBKeyApi').SOF_PriKeyDecrypt(Certid, JiaMiData);return Res;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            sbJs.AppendLine("function DecryptCFCA(JiaMiData) {try{ return $$('DeCryptOCX').GetDeCryptSK(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
           
            // Runs only when isZJCA is truthy. It sends a synchronous GET with the signing serial;
            // data==true returns code '1'. When data==false, a second GET looks up the project:
            // errCode 0 with projectId '372' returns code '1', and any other projectId returns
            // code '0' with a message. Every other case returns code '1' with an empty errormsg,
            // including send errors, non-200 status, other data values and exceptions. So code '0'
            // comes only from that project mismatch. Results are JSON strings.
            sbJs.AppendLine("EpCaObj.prototype.CheckCert = function(){try {" +
                "if(isZJCA){" +
                "InitSignCer();" +
                "var signsn = SignCer.SerialNumber;" +
                "var url = '" + tgurl1 +"' + signsn + '" +tgurlid + "'; " +
                "var xhr = new XMLHttpRequest(); " +
                "try {" +
                    "xhr.open(\"GET\", url, false);" +
                    "xhr.send();" +
                "} catch (ex) { console.log(\"请求发送失败：\", ex.message);return JSON.stringify({ code: '1', errormsg: '' });} " +
                "if (xhr.status == 200) { " +
                "var response = JSON.parse(xhr.responseText); " +
                "if (response && response.data == true) { " +
                "console.log(\"访问地址信息：\", response.data); " +
                "return JSON.stringify({ code: '1', errormsg: '' }); " +
                "} else if (response && response.data == false) { " +
                "console.log(\"访问地址信息：\", response.data); " +
                "url = '" +tgurl2 + "' + signsn;" +
                "try {" +
                    "xhr.open(\"GET\", url, false);" +
                    "xhr.send();" +
                "}catch (ex) { console.log(\"请求发送失败：\", ex.message);" +
                    "return JSON.stringify({" +
                        "code: '1', " +
                        "errormsg: ''" +
                    "});" +
                "} if (xhr.status == 200) {" +
                    "response = JSON.parse(xhr.responseText);" +
                    "if (response && response.errCode == 0){" +
                    "console.log(\"访问地址信息：\", response.data); " +
                    //判断该锁是否是天谷的，且绑定产权交易所
                    "if (response.data.projectId == '372'){" +
                    "return JSON.stringify({ code: '1', errormsg: '' });" +
                    "}else{return JSON.stringify({ code: '0', errormsg: '您当前使用的锁非示例交易中心使用，请您致电天谷锁服务电话：400-0878-198进行咨询。' });}" +
                "}" +
                "else{" +
                "console.log(\"访问地址信息失败：\", response.msg);" +
                "return JSON.stringify({" +
                    "code: '1', " +
                    "errormsg: ''" +
                "});" +
                "}" +
                "}" +
                "else { console.log(\"请求失败：\", xhr.statusText); " +
                "return JSON.stringify({" +
                    "code: '1', " +
                    "errormsg: ''" +
                "});" +
                "}" +
                "} else { console.log(\"访问地址信息失败：\", response.msg); " +
                "return JSON.stringify({" +
                    "code: '1', " +
                    "errormsg: ''" +
                "});" +
                "}" +
                "} else {console.log(\"请求失败：\", xhr.statusText); " +
                "return JSON.stringify({" +
                    "code: '1', " +
                    "errormsg: ''" +
                "});" +
                "}" +
                "} else { " +
                "return JSON.stringify({" +
                    "code: '1', " +
                    "errormsg: ''" +
                "});" +
                "}" +
                "}catch(ex){"+
                "console.log(\"接口异常\"); " +
                "return JSON.stringify({" +
                    "code: '1', " +
                    "errormsg: ''" +
                "});" +
                "}}");

            return sbJs;
        }

        /// <summary>
        /// Activex控件对象
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            // Emits zero-size object tags whose ids are the names the generated script looks up
            // through `$$`: CAx, ZJAx, DeviceAx, USBKeyApi, DeCryptOCX, CertificateCollectionX and
            // EpAx.
            StringBuilder sbJs = new StringBuilder();
            sbJs.AppendLine(@"<object classid='CLSID:42C168BC-7070-4734-8877-DA5C3447E7E2' width='0' height='0' id='CAx'></object>");
            sbJs.AppendLine(@"<object classid='clsid:11B8AF4D-B07A-47CC-9566-9D551B2C677F' height='0' width='0' id='ZJAx' ></object>");
            sbJs.AppendLine(@"<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            sbJs.AppendLine(@"<object classid='clsid:1246FA8B-41FD-4B45-90B8-47ED9772A1CD' height='0' width='0' id='USBKeyApi'  ></object>");
            sbJs.AppendLine(@"<object classid='clsid:701E42AC-2274-4703-8CE4-68D74C61315C' height='0' width='0' id='DeCryptOCX'  ></object>");
            sbJs.AppendLine("<object classid='CLSID:CC2C2666-0F13-4B0D-A24C-CD1BD96163EB' width='0' height='0' id='CertificateCollectionX'></object>");
            
            sbJs.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            sbJs.AppendLine("<object classid='clsid:F32F809F-EFD4-4AE2-962F-758F775D9FA3' height='0' width='0' id='EpAx' ></object>");
            return sbJs;
        }



        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sbJs = new StringBuilder();
            // ApplicationPath is trimmed of '/' and one '/' is added back, so "/" gives "/" and
            // "/app" gives "/app/". This needs a current HTTP request; outside one,
            // HttpContext.Current is null and this line throws.
            string path = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            sbJs.AppendLine("<script type=\"text/javascript\" src=\"" + path + "UI/jquery.cookie.js\"></script>");
            return sbJs;
        }


        public override string EpClientAxdName()
        {
            // No control name is supplied by this implementation.
            return "";
        }


        public override string ZhengShuType()
        {
            return "2";
        }

        public override int CheckUserPin(string strPwd)
        {
            // The password is ignored; 2 is returned for any input.
            return 2;
        }

        public override int GetCerType()
        {
            return 1;
        }
        public override Dictionary<string, string> T_SignInfo()
        {
            // Fixed sample data with three base64 values (original data, certificate and
            // signature), keyed by the Chinese labels shown. A new dictionary is built on each
            // call.
            return new Dictionary<string, string>
            {
                { "数据原文", "MQ==" },
                { "数据公钥", "MIIFXzCCBEegAwIBAgIQA/8AAAAmVG2RUoU57Qo2KzANBgkqhkiG9w0BAQUFADBcMQswCQYDVQQGEwJDTjEPMA0GA1UECAwGZnVqaWFuMS0wKwYDVQQKDCRGdWppYW4gRGlnaXRhbCBDZXJ0aWZpY2F0ZSBBdXRob3JpdHkxDTALBgNVBAMMBEZKQ0EwHhcNMjAwMzE4MTYwMDAwWhcNMjAwOTE1MTU1OTU5WjCBxTELMAkGA1UEBhMCQ04xEjAQBgNVBAgMCeaxn+iLj+ecgTEVMBMGA1UEBwwM5byg5a625riv5biCMRswGQYDVQQLDBI5MTMyMDU4MjcwNDA2ODc0MFkxJDAiBgNVBAsMG+atpOivgeS5puS7hemAgueUqOS6jua1i+ivlTFIMEYGA1UEAww/5rGf6IuP5Zu95rOw5paw54K56L2v5Lu25pyJ6ZmQ5YWs5Y+477yI5rWL6K+V5LiT55So5LqM5Zub5YWt77yJMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQC5W9R/YVZnwUw2O9Bam2a5DnHNaNiH1TRSw0dyXKNhVnpmXI+vioEI0rKNgEVLWwiyWW6HooUEmJZZRCzHuIBKWHn+ZUI2qqQvmXCmkhKsl/H+rC9b0nh/u4T/xl9dt/8S6jyg/idQRK/+ppdNMmVJ92NP4qUv//nIg1vnHk2phwIDAQABo4ICNTCCAjEwDAYDVR0TBAUwAwEBADATBgNVHSUEDDAKBggrBgEFBQcDAjALBgNVHQ8EBAMCAOgwIgYHKoEchu9CAQQXNjAxNkAxMDU5QDAwMDAwMDk5Nzg4ODYwHwYDVR0jBBgwFoAU+zBVFXwtgR+F1qdDcLDTGLR0qKowgckGA1UdHwSBwTCBvjCBu6CBuKCBtYaBiGxkYXA6Ly8yMDIuMTA5LjE5NC4yMjk6Mzg5L0NOPUZKQ0EsQ049RkpDQSwgT1U9Q1JMRGlzdHJpYnV0ZVBvaW50cywgYz1jbj9jZXJ0aWZpY2F0ZVJldm9jYXRpb25MaXN0P2Jhc2U/b2JqZWN0Y2xhc3M9Y1JMRGlzdHJpYnV0aW9uUG9pbnSGKGh0dHA6Ly8yMDIuMTA5LjE5NC4yMjkvZG93bmxvYWQvRkpDQS5jcmwwgc4GCCsGAQUFBwEBBIHBMIG+MIGFBggrBgEFBQcwAoZ5bGRhcDovLzIwMi4xMDkuMTk0LjIyOTozODkvQ049RkpDQSxDTj1GSkNBLCBPVT1jQUNlcnRpZmljYXRlcywgYz1jbj9jQUNlcnRpZmljYXRlP2Jhc2U/b2JqZWN0Q2xhc3M9Y2VydGlmaWNhdGlvbkF1dGhvcml0eTA0BggrBgEFBQcwAoYoaHR0cDovLzIwMi4xMDkuMTk0LjIyOS9kb3dubG9hZC9GSkNBLmNlcjAdBgNVHQ4EFgQU7FFhLdZyHx78oduQNE2NoPn6sUYwDQYJKoZIhvcNAQEFBQADggEBAASQd3brlV96cJvkY7KAD09Sd7CDvfoEdo/f0N8sRvqxztMbxwVvx91JJoMmyAXFVq4J5aRu+UxgLMkevJFbD5Z+nz60mWeeHjq9yUw/frVgYoCok8EtxqnIp6b4Y+hjw5k57trwY8tmBWHqCyjN4bQs9dDB08cZTgOUlNrKdvtjV12SlnDw7JBakfPmDlhKcopop9nSVVAXNBGt1s6OJV0VDd8QOPrt4PrxpEQ/DfK74/qnAW9sjv13diPsSRYuGbn2/L3ljcv+o1YCXUVHMG5vlnksf9+PplgSHjrHk8b5fx+FO7pL5gKctpAYACHjwpeRKRjJ6FZVBqqOkVmDf6k=" },
                { "数据签名值", "uSAU+ytlCBjCL8nA+UeGd79fjO9xQBfeCe7hDP6bw1EWTfwwYm2EIYQNmNrRkRVX382YHXl4ESrTuXGSALtfp4yQ/QXcHa0qD2ytYpc09GU4hrX2lnEGLDNzvJdHE4yJrBbAjeWry/3mxgy/FkslyQWqRFRpyzwhyKrLAx2gFhk=" }
            };
        }
    }
}
