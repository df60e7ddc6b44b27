/*
 * Supplies one certificate-authority integration for both the server and the browser page. On the
 * server it checks a PKCS#1 signature with a certificate parsed by the CertificateLib component.
 * For the browser it emits JavaScript plus script tags. The emitted script finds a local helper
 * service by probing fixed localhost ports, then sends it Base64-wrapped XML requests whose
 * operatortype selects the operation. EpCaObj prototype methods load the signing or encryption
 * certificate on first use, cache it in page-level variables and copy results into form fields,
 * while a second JSON channel, iWebNet, serves seal images, machine identifiers and PIN checks.
 */
using System;
using System.Timers;
using System.Text;
using NorvoBex.TXCA;
using System.Windows.Forms;
using System.Web;

namespace NorvoBex.TXDLLQCA
{
    /// <summary>
    /// TXCAImp overrides for the integration whose CAType is 308.
    /// </summary>
    class TXDLLQCAImp : TXCAImp
    {
        //=======================================组件IP认证方式返回参数==============================================
        CertificateLib.CertificateXClass SignCer                = null;                         //签名证书
        CertificateLib.CertificateXClass EncCer                 = null;                         //加密证书
        /// <summary>
        /// Created on the first server-side verification and reused by later calls; it turns a
        /// Base64 certificate string into a certificate object.
        /// </summary>
        CertificateLib.CertificateCollectionXClass CertificateCollectionX = null;               //证书集合对象
        /// <summary>
        /// The same value is written into the emitted iWebNetInit and iWebNetConnect scripts as
        /// platformcode, so changing it also changes what the page reports to the local service.
        /// </summary>
        public override int CAType() { return 308; }
        //-----------------------客户端应用服务器验签---------------------------------
        /// <summary>
        /// 客户端使用服务器端验签
        /// </summary>
        /// <param name="OrgDate">验签原文</param>
        /// <param name="Cer">签名证书</param>
        /// <param name="Ds">签名值</param>
        /// <returns>0:正确；1:错误</returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Any exception from parsing or verifying is logged and reported as "1", so a
            // malformed certificate never reaches the caller as an exception.
            try
            {
                // Starts as failure, so only an explicit zero result from PKCS1Verify turns it
                // into "0".
                string vRet = "1";
                if (CertificateCollectionX == null)
                {
                    CertificateCollectionX = new CertificateLib.CertificateCollectionXClass();
                }
                // The Base64 certificate from the caller replaces whatever SignCer held before. Ds
                // is then checked against OrgDate with that certificate, and the result is
                // compared as text, so only a result whose string form is "0" counts as valid.
                SignCer = (CertificateLib.CertificateXClass)CertificateCollectionX.CreateCertificateBase64(Cer);
                //使用签名证书进行验签
                if (SignCer.PKCS1Verify(Ds, OrgDate).ToString() == "0")
                {
                    vRet = "0";
                }
                return vRet;
            }
            catch (Exception ex)
            {
                // Message and stack trace go to the Error log, but the caller gets the same "1" as
                // for a bad signature and cannot tell the two apart.
                WriteLog(LogLevel.Error, "TXCA服务器验签异常：" + ex.Message + Environment.NewLine + "TXCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }
        //-----------------------------------------客户端控件集成---------------------------------
        //web页面中调用控件需要的JS代码
        public override StringBuilder EpClientJS()
        {
            // Each AppendLine adds one self-contained JavaScript statement or function, and the
            // joined text is returned for the caller to place in the page.
            StringBuilder strCode = new StringBuilder();

            // This key is used only by QianZhangInfo, which sends it as LicenseKey over the
            // iWebNet channel.
            string licKey = System.Configuration.ConfigurationManager.AppSettings["SCLicenseKey"];//扫码签章签发的密钥
            if (string.IsNullOrEmpty(licKey))
            {
                // A missing or empty setting does not stop script generation; the fixed text is
                // embedded instead.
                licKey = "SC_LICENSE_KEY_PLACEHOLDER";
            }
            // Page-level state shared by every emitted function. SignCer and EncCer cache Base64
            // certificates, and the two Detail variables cache parsed detail XML. LocalServiceUrl
            // stays null until XS_CheckService finds a helper, and encodetype 1 selects the Base64
            // object over encode64/decode64.
            strCode.AppendLine(@"var SignCer=null; var EncCer=null;var LocalServiceUrl=null; var SUCCESS_CODE = '0';var SignCerDetail=null;var EncCerDetail=null;var encodetype = 1;");

            //控件连接方法——begin_______________________________________________________________;
            strCode.AppendLine("var iWebNet = { config: { rootUrl: \"https://localsign.example\", catype: -1, def_port: 21345, port: 21345 }, Init: function(catype, port) { if (!catype) return iWebNet.config.catype = catype; csp = $.cookie(catype + '_port'); if (csp) { iWebNet.config.port = csp; } if (port) { iWebNet.config.def_port = port; } iWebNet.connect(iWebNet.config).done(function(data) { if (data.CAType == iWebNet.config.catype) { $.cookie(catype + \"_port\", port); } else { iWebNet.recon(); } }).fail(function(data) { }); }, recon: function() { var i = iWebNet.config.def_port; for (; i < iWebNet.config.def_port + 3; i++) { iWebNet.config.port = i; iWebNet.connect(iWebNet.config).done(function(data) { i = 999999; catype = iWebNet.config.catype; port = iWebNet.config.port; $.cookie(catype + \"_port\", port); }) } if (i == 1000000) { } else { iWebNet.showMsg(\"程序启动失败，请重装驱动后重启电脑尝试。\") } }, connect: function(cfg) { $.support.cors = true; return $.ajax({ type: 'get', dataType: 'json', async: false, url: cfg.rootUrl + \":\" + cfg.port, timeout: 150 }); }, showMsg: function(s) { if (!window.alvorio) { alert(s); } else { alvorio.dialog.error(s); } }, PostMsg: function(data) { var rtn = ''; $.ajax({ type: 'post', dataType: 'json', async: false, data: JSON.stringify(data), url: iWebNet.config.rootUrl + \":\" + iWebNet.config.port, timeout: 6000 }).done(function(d) { rtn = d; }).fail(function(jqXHR, textStatus, errorThrown) { throw errorThrown }); return rtn; }, Prepare: function(qrtype) { return { 'body': { 'qrinfo': { 'qrcodetype': qrtype } } }; } }");

            // Synchronous GET with a 3 s timeout that returns the body as text, or null on any
            // error; XS_CheckService treats null as no service on that port.
            strCode.AppendLine(@"function EXE_GetData(serverUrl){var result = null;$.ajax({type: 'GET',url: serverUrl,timeout: 3000,dataType: 'text',async: false,success: function(resp) {result = resp;},error: function(e) {console.log(e);}});return result}");
            // Base64-encodes the XML request, using the Base64 object when encodetype is 1 and
            // encode64 otherwise. It posts the result form-encoded as params to /certificate and
            // returns whatever the callback returns for the raw reply. On a transport error the
            // callback never runs and '' is returned.
            strCode.AppendLine(@"function EXE_PostData(reqinfo,callback){let data='';if(encodetype==1){var base64=new Base64();reqinfo=base64.encode(reqinfo);}else{reqinfo=encode64(reqinfo);}let params={""params"": reqinfo};$.ajax({async: false, type: 'Post',url: LocalServiceUrl + '/certificate',data: Qs.stringify(params),contentType: 'application/x-www-form-urlencoded',dataType: 'text',success: function(response) {console.log(response);data= callback(response); },error: function(err) {console.log(err);}}); return data;}");
            // Same pattern as EXE_PostData but always uses encode64 and posts to /pdffunction.
            strCode.AppendLine(@"function EXE_QZPostData(reqinfo, callback) {let data='';reqinfo = encode64(reqinfo);let params = {""params"": reqinfo};$.ajax({async: false, type: 'Post',url: LocalServiceUrl + '/pdffunction',data: Qs.stringify(params),contentType: 'application/x-www-form-urlencoded',dataType: 'text',success: function(response) {console.log(response);data= callback(response); },error: function(err) {console.log(err);}}); return data;}");


            // Probes five localhost ports in turn for /helloservice and stores the first that
            // answers exactly 'helloxs' in LocalServiceUrl. Each failed probe can block up to 3 s,
            // so with no helper running the page waits up to about 15 s before false comes back.
            strCode.AppendLine(@"function XS_CheckService(){let baseUrl='http://localhost:1252';let data=EXE_GetData(baseUrl+'/helloservice');if(data=='helloxs'){LocalServiceUrl=baseUrl;XS_SetEncodetype();console.log('本地服务正常');return true;}else{baseUrl='http://localhost:2354';data=EXE_GetData(baseUrl+'/helloservice');if(data=='helloxs'){LocalServiceUrl=baseUrl;XS_SetEncodetype();console.log('本地服务正常');return true;}else{baseUrl='http://localhost:3479';data=EXE_GetData(baseUrl+'/helloservice');if(data=='helloxs'){LocalServiceUrl=baseUrl;console.log('本地服务正常');return true;}else{baseUrl='http://localhost:4582';data=EXE_GetData(baseUrl+'/helloservice');if(data=='helloxs'){LocalServiceUrl=baseUrl;XS_SetEncodetype();console.log('本地服务正常');return true;}else{baseUrl='http://localhost:4998';data=EXE_GetData(baseUrl+'/helloservice');if(data=='helloxs'){LocalServiceUrl=baseUrl;console.log('本地服务正常');return true;}else{console.log('检测本地服务失败。请检查控件包是否安装');return false;}}}}}}");

            // Sends operatortype 20 with the current encodetype. The reply is always decoded with
            // decode64, and a failing errorcode is only logged, so the page keeps its own
            // encodetype either way.
            strCode.AppendLine(@"function XS_SetEncodetype() { if (LocalServiceUrl == null) { console.log('本地服务异常'); return; } let reqinfo = '<reqinfo><operatortype>20</operatortype><encodetype>' + encodetype + '</encodetype></reqinfo>'; let callback = function(respXml){ respXml = decode64(respXml); let xmlStrDoc = parseXml(respXml); let errorcode =$(xmlStrDoc).find('errorcode').text(); if (SUCCESS_CODE == errorcode) { console.log('设置base64格式utf -8', encodetype);} else{ console.log('设置base64格式失败。错误码：' + errorcode); return; } }; EXE_PostData(reqinfo, callback);}");

            //初始化
            strCode.AppendLine(@"function iWebNetInit(){try{var pDataChange = iWebNet.Prepare('CAType');pDataChange.body.qrinfo.platformcode = '" + CAType() + "';iWebNet.PostMsg(pDataChange); var pData=iWebNet.Prepare('CAInit');var rtn=iWebNet.PostMsg(pData);if(rtn.body.qrstatus=='1')return true;else return false;}catch(ex){ThrowEx('请确保驱动已正确安装!')}}");

            //连接控件
            strCode.AppendLine(@"function iWebNetConnect(){try{var pDataChange = iWebNet.Prepare('CAType');pDataChange.body.qrinfo.platformcode = '" + CAType() + "';iWebNet.PostMsg(pDataChange); var pData=iWebNet.Prepare('CAInit');var rtn=iWebNet.PostMsg(pData);if(rtn.body.qrstatus=='1')return true;else return false;}catch(ex){ThrowEx('请确保驱动已正确安装!')}}");

            // Uses DOMParser where the browser has it and otherwise the ActiveX XML DOM; every
            // caller then reads elements through jQuery find.
            strCode.AppendLine("function parseXml(xmlString) {let xmlStrDoc = null;if (window.DOMParser){ parser = new DOMParser();xmlStrDoc = parser.parseFromString(xmlString, 'text/xml');}else{ xmlStrDoc = new ActiveXObject('Microsoft.XMLDOM');xmlStrDoc.async = 'false';xmlStrDoc.loadXML(xmlString);}return xmlStrDoc;}");

            // operatortype 1 asks the helper to enumerate certificates matching CF_KeyUsage
            // through the named module; InitSignCer passes 32 and InitEncCer 16. It returns
            // nothing, and the following getCertificate call reads index 0 of this enumeration.
            // The reply is decoded with decode64 whatever encodetype is.
            strCode.AppendLine(@"function load(CF_KeyUsage) {if (LocalServiceUrl == null){console.log('本地服务异常');return ;} let reqinfo = '<reqinfo><operatortype>1</operatortype><cf_keyusage>' + CF_KeyUsage + '</cf_keyusage><cf_subject_contains></cf_subject_contains><cf_issuer_contains></cf_issuer_contains><cryptointerface>1</cryptointerface><providermodulename>SKF_USBKeyAPI_Tencent.dll</providermodulename><userpin></userpin></reqinfo>';let callback = function(respXml) {respXml = decode64(respXml);if ('' == respXml){console.log('响应为空');return;}let xmlStrDoc = parseXml(respXml); let errorcode = $(xmlStrDoc).find('errorcode').text();if (SUCCESS_CODE == errorcode){let data =$(xmlStrDoc).find('data').text();console.log('加载成功。枚举到' + data + '张证书'); }else{console.log('加载失败。错误码：' + errorcode);return ;}};EXE_PostData(reqinfo, callback);}");

            // operatortype 2 fetches the certificate at index 0 and returns the text of its data
            // element, or '' when errorcode is not '0' or no service was found.
            strCode.AppendLine(@"function getCertificate(){if(LocalServiceUrl==null){console.log('本地服务异常');return'';}let reqinfo='<reqinfo><operatortype>2</operatortype><certindex>0</certindex></reqinfo>';let callback=function(respXml){if(encodetype==1){var base64=new Base64();respXml=base64.decode(respXml);}else{respXml=decode64(respXml);}let xmlStrDoc=parseXml(respXml);let errorcode=$(xmlStrDoc).find('errorcode').text();if(SUCCESS_CODE==errorcode){let certificate=$(xmlStrDoc).find('data').text();return certificate;}else{console.log('获取证书失败。错误码：'+errorcode);return'';}};let data=EXE_PostData(reqinfo,callback);return data;}");

            // operatortype 5 returns detail for a certificate. The data element is itself Base64,
            // so it is decoded a second time before the detail XML text is returned.
            strCode.AppendLine(@"function getCertificateDetail(Cer) { if (LocalServiceUrl == null) { console.log('本地服务异常'); return ''; } let certificate = Cer; if (certificate == null || certificate == '') { console.log('证书不能为空'); return ''; } let reqinfo = '<reqinfo><operatortype>5</operatortype><cert>' + certificate + '</cert></reqinfo>'; let callback = function(respXml){ if (encodetype == 1) { var base64 = new Base64(); respXml = base64.decode(respXml); } else { respXml = decode64(respXml); } let xmlStrDoc = parseXml(respXml); let errorcode =$(xmlStrDoc).find('errorcode').text(); if (SUCCESS_CODE == errorcode) { let certificateDetailBase64 =$(xmlStrDoc).find('data').text(); if (encodetype == 1) { var base64 = new Base64(); certificateDetailBase64 = base64.decode(certificateDetailBase64); } else { certificateDetailBase64 = decode64(certificateDetailBase64); } return certificateDetailBase64} else { console.log('获取证书详情失败。错误码：' + errorcode); return ''; } }; let data = EXE_PostData(reqinfo, callback); return data;}");

            // operatortype 6 signs plain with signCert. With no service it alerts and returns
            // undefined; an empty plain or certificate returns ''; otherwise it returns the data
            // element.
            strCode.AppendLine(@"function PKCS1String(plain, signCert) { if (LocalServiceUrl == null) { alert('本地服务异常'); return; } if (plain == null || plain == '') { console.log('签名原文不能为空'); return ''; } if (signCert == null || signCert == '') { console.log('签名证书不能为空'); return ''; } let reqinfo = '<reqinfo><operatortype>6</operatortype><srcdata>' + plain + '</srcdata><cert>' + signCert + '</cert></reqinfo>'; let callback = function(respXml){ if (encodetype == 1) { var base64 = new Base64(); respXml = base64.decode(respXml); } else { respXml = decode64(respXml); } let xmlStrDoc = parseXml(respXml); let errorcode =$(xmlStrDoc).find('errorcode').text(); if (SUCCESS_CODE == errorcode) { let signdata =$(xmlStrDoc).find('data').text(); return signdata; } else { console.log('签名失败。错误码：' + errorcode); return ''; } }; let data = EXE_PostData(reqinfo, callback); return data;}");

            // operatortype 7 returns true only for errorcode '0'. An empty signature or a failed
            // check gives false, while a missing certificate gives undefined.
            strCode.AppendLine(@"function PKCS1Verify(plain, signdata, signcert) { if (LocalServiceUrl == null) { console.log('本地服务异常'); return false; } if (signcert == null || signcert == '') { console.log('签名证书不能为空'); return; } if (signdata == null || signdata == '') { console.log('签名值不能为空'); return false; } let reqinfo = '<reqinfo><operatortype>7</operatortype><srcdata>' + plain + '</srcdata><signdata>' + signdata + '</signdata><cert>' + signcert + '</cert></reqinfo>'; let callback = function(respXml){ if (encodetype == 1) { var base64 = new Base64(); respXml = base64.decode(respXml); } else { respXml = decode64(respXml); } let xmlStrDoc = parseXml(respXml); let errorcode =$(xmlStrDoc).find('errorcode').text(); if (SUCCESS_CODE == errorcode) { console.log('签名有效'); return true; } else { console.log('签名无效。错误码：' + errorcode); return false; } }; let data = EXE_PostData(reqinfo, callback); return data; }");

            // operatortype 8 encrypts for encCert. It returns the data element, or '' for empty
            // input, no service or a failing errorcode.
            strCode.AppendLine(@"function EnvSeal(encryptplaindata, encCert) { if (LocalServiceUrl == null) { console.log('本地服务异常'); return ''; } if (encCert == null || encCert == '') { console.log('加密证书不能为空'); return ''; } if (encryptplaindata == null || encryptplaindata == '') { console.log('待加密原文不能为空'); return ''; } let reqinfo = '<reqinfo><operatortype>8</operatortype><srcdata>' + encryptplaindata + '</srcdata><cert>' + encCert + '</cert></reqinfo>'; let callback = function(respXml){ if (encodetype == 1) { var base64 = new Base64(); respXml = base64.decode(respXml); } else { respXml = decode64(respXml); } let xmlStrDoc = parseXml(respXml); let errorcode =$(xmlStrDoc).find('errorcode').text(); if (SUCCESS_CODE == errorcode) { let encryptdata =$(xmlStrDoc).find('data').text(); return encryptdata; } else { console.log('加密失败。错误码：' + errorcode); return ''; } }; let data = EXE_PostData(reqinfo, callback); return data; }");

            // operatortype 9 decrypts. The data element is decoded once more with decode64 before
            // being returned. Errorcodes 2000, 2001 to 2005 and 1007 raise an alert and return
            // undefined instead of ''.
            strCode.AppendLine(@"function EnvOpen(encryptdata, encCert) { if (LocalServiceUrl == null) { console.log('本地服务异常'); return ''; } if (encryptdata == null || encryptdata == '') { console.log('密文不能为空'); return; } if (encCert == null || encCert == '') { console.log('加密证书不能为空'); return ''; } let reqinfo = '<reqinfo><operatortype>9</operatortype><encdata>' + encryptdata + '</encdata><cert>' + encCert + '</cert></reqinfo>'; let callback = function(respXml){ if (encodetype == 1) { var base64 = new Base64(); respXml = base64.decode(respXml); } else { respXml = decode64(respXml); } let xmlStrDoc = parseXml(respXml); let errorcode =$(xmlStrDoc).find('errorcode').text(); if (SUCCESS_CODE == errorcode) { let decryptdata =$(xmlStrDoc).find('data').text(); return decode64(decryptdata); } else if (errorcode == '2000') { alert('参数错误'); } else if (errorcode == '2001' || errorcode == '2002' || errorcode == '2003' || errorcode == '2004' || errorcode == '2005') { alert('内部错误'); } else if (errorcode == '1007') { alert('解密失败'); } else { console.log('解密失败。错误码：' + errorcode); return ''; } }; let data = EXE_PostData(reqinfo, callback); return data; }");

            // Runs load, getCertificate and getCertificateDetail for key usage 32, caching SignCer
            // and SignCerDetail. The regex removes every element whose tags hold only digits, dots
            // and slashes, such as '<1.2>x</1.2>', because such tag names are not valid XML
            // element names.
            strCode.AppendLine(@"function InitSignCer(){load(32);SignCer=getCertificate();let detail=getCertificateDetail(SignCer); var reger=new RegExp('<[\\d/.]*?>[\\s\\S]*?<[\\d/.]*?>','gm'); SignCerDetail = detail.replace(reger, '');}");
            // Same sequence for key usage 16, filling EncCer and EncCerDetail. Each call runs load
            // again, so index 0 refers to the enumeration just made.
            strCode.AppendLine(@"function InitEncCer(){load(16);EncCer=getCertificate();let detail=getCertificateDetail(EncCer); var reger=new RegExp('<[\\d/.]*?>[\\s\\S]*?<[\\d/.]*?>','gm'); EncCerDetail = detail.replace(reger, '');}");

            // Only locates the local service. Certificates are loaded later by whichever method
            // first finds its cache empty.
            strCode.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{if(XS_CheckService()){;return true;} return false; }catch(ex){ThrowEx('请确保驱动已正确安装!');}}");

            // Loads the signing certificate on first use, then copies the serialnumber from
            // SignCerDetail into the SN field and returns it.
            strCode.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{if(!SignCerDetail){InitSignCer();} let xmlStrDoc = parseXml(SignCerDetail);var rtn = $(xmlStrDoc).find('serialnumber').text();$$('[PID]SN').value=rtn;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

            // friendlyname is trimmed of a trailing '(digits)' group and an optional '_digits'
            // suffix, so 'Name(123)_2' becomes 'Name'.
            strCode.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ if(!SignCerDetail){InitSignCer();} let xmlStrDoc = parseXml(SignCerDetail);var rtn = $(xmlStrDoc).find('friendlyname').text(); rtn = rtn.replace(/(.+)(\\(\\d+\\))(_\\d+)?/g,'$1');$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

            // Returns the cached Base64 signing certificate and also writes it into the PublicKey
            // field.
            strCode.AppendLine("EpCaObj.prototype.SignCert = function () {try{ if(!SignCer){InitSignCer();} var rtn = SignCer;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");

            // Returns the cached Base64 encryption certificate and also writes it into the
            // EPublicKey field.
            strCode.AppendLine("EpCaObj.prototype.EncCert = function () {try{ if(!EncCer){InitEncCer();} var rtn = EncCer; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

            // Unlike the other detail readers this one reads EncCerDetail, so it triggers the
            // key-usage 16 load.
            strCode.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ if(!EncCerDetail){InitEncCer();} let xmlStrDoc = parseXml(EncCerDetail);var rtn = $(xmlStrDoc).find('certsubjectkeyid').text(); $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

            // Reads notaftersystemtime from the signing certificate detail into the YXQ field.
            strCode.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ if(!SignCerDetail){InitSignCer();} let xmlStrDoc = parseXml(SignCerDetail);var rtn = $(xmlStrDoc).find('notaftersystemtime').text(); $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

            // Uses the iWebNet JSON channel rather than the XML service and has no try block, so
            // errors from PostMsg reach the caller. An empty reply leaves img as ''.
            strCode.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { var qzdata={'body':{'qrinfo':{'ext':{'PDFType':'38','LicenseKey':'"+licKey+ "' },'qrcodetype':'QianZhangInfo'}}}; var rnt = iWebNet.PostMsg(qzdata); var img=''; if(rnt) img = rnt.body.qrinfo.ext['Image'];$$('[PID]QZ').value = img; return img;}");

            // The original text is written to the OrgData field before signing, so it is set even
            // when signing then fails.
            strCode.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData; if(!SignCer){InitSignCer();} var rtn = PKCS1String(OrgData,SignCer);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

            // Arguments arrive as data, certificate, signature but PKCS1Verify takes data,
            // signature, certificate, hence the reordering. An empty certificate or signature
            // returns false without contacting the service.
            strCode.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ if(SingCerInfo==''||SinInfo=='') return false; return PKCS1Verify(OrgData,SinInfo,SingCerInfo); }catch(ex){ThrowEx('数据验签出现异常!');}}");

            // Encrypts with the cached encryption certificate, loading it first if needed.
            // EnvSeal's '' or undefined results are passed straight through.
            strCode.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ if(!EncCer){InitEncCer();} var rtn = EnvSeal(OrgData,EncCer); return rtn;} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");

            // Empty ciphertext returns '' without loading the certificate or calling the service.
            strCode.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{if(JiaMiData =='') return '';if(!EncCer){InitEncCer();} var rtn = EnvOpen(JiaMiData,EncCer); return rtn;} catch(ex){ThrowEx('解密过程出现异常');}}");

            // Returns the issuer text from the signing certificate detail and fills no form field.
            strCode.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ if(!SignCerDetail){InitSignCer();} let xmlStrDoc = parseXml(SignCerDetail);var rtn = $(xmlStrDoc).find('issuer').text(); return rtn;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

            // Has no try block, so a failure while loading or parsing the certificate reaches the
            // caller as an exception.
            strCode.AppendLine("EpCaObj.prototype.ClientOrganizationID = function () { if(!SignCerDetail){InitSignCer();} let xmlStrDoc = parseXml(SignCerDetail);var rtn = $(xmlStrDoc).find('organizationcode').text(); return rtn;}");

            //证书类型
            strCode.AppendLine(@"EpCaObj.prototype.CertType = function () {try{ if(!SignCerDetail){InitSignCer();} let xmlStrDoc = parseXml(SignCerDetail);var issuer = $(xmlStrDoc).find('issuer').text();var subject = $(xmlStrDoc).find('subject').text();if(issuer == 'C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SM2 Certificate System, CN=SCEGB CA'){var type = subject.substring(subject.indexOf('OU=ID3')+7,subject.indexOf(', OU=NO'));if(type == 'Personal'){return 1;}else if(type == 'Organizational'){return 2;}}else if(issuer == 'C=CN, O=Sichuan Digital Certificate Authority Management Center, OU=SCEGB CA, CN=SCEGB CA'){var type = subject.substring(subject.indexOf('OU=ID3')+7,subject.indexOf(', OU=NO'));if(type == 'Personal'){return 1;}else if(type == 'Organizational'){return 2;}}else if(issuer == 'C=CN, O=四川省数字证书认证管理中心有限公司, OU=China Trust Network, OU=Terms of use at https://www.itrus.com.cn/ctnrpa (c)2008, OU=Class 2 Enterprise Individual Subscriber CA, CN=SCEGB CA'){var type = subject.substring(subject.indexOf('OU=ID3')+7,subject.indexOf(', OU=NO'));if(type == 'Personal'){return 1;}else if(type == 'Organizational'){return 2;}}else if(issuer == 'C=CN, S=BeiJing, O=SIC, CN=CEGN_OCA'){var type = subject.substring(subject.indexOf(', E=')+3,subject.indexOf(', CN='));type = type.substr(type.indexOf('@')+1,1);if(type == '1'){return 1;}else if(type == '2'){return 2;}}else if(issuer == 'C=CN, O=China Financial Certification Authority, CN=CFCA ACS SM2 OCA31'){var type = subject.substring(subject.indexOf('@')+1,subject.length);type = type.substr(type.indexOf('@')+1,1);if(type =='0'||type =='1'||type =='2'||type =='5'||type =='6'||type =='A'||type =='B'||type =='C'||type =='E'||type =='F'||type =='G'||type =='P'){return 1;}else if(type =='3'||type =='4'||type =='7'||type =='8'||type =='9'||type =='H'||type =='J'||type =='K'||type =='L'||type =='M'||type =='N'){return 2;}}else if(issuer == 'C=CN, O=CFCA OCA1'){var ou =subject.substring(subject.indexOf(', OU=')+5,subject.length);ou = ou.substring(0,ou.indexOf(', OU='));if(ou=='sharesunsm2'){var type = subject.substr(subject.indexOf('@')+1,1);}else{var type = subject.substring(subject.indexOf('@')+1,subject.length);type = type.substr(type.indexOf('@')+1,1);} if(type =='0'||type =='1'||type =='2'||type =='5'||type =='6'||type =='A'||type =='B'||type =='C'||type =='E'||type =='F'||type =='G'||type =='P'){return 1;}else if(type =='3'||type =='4'||type =='7'||type =='8'||type =='9'||type =='H'||type =='J'||type =='K'||type =='L'||type =='M'||type =='N'){return 2;}}else if(issuer == 'C=CN, O=CFCA SM2 OCA1'){var ou =subject.substring(subject.indexOf(', OU=')+5,subject.length);ou = ou.substring(0,ou.indexOf(', OU=')); if(ou=='sharesunsm2'){var type = subject.substr(subject.indexOf('@')+1,1);}else{var type = subject.substring(subject.indexOf('@')+1,subject.length);type = type.substr(type.indexOf('@')+1,1);} if(type =='0'||type =='1'||type =='2'||type =='5'||type =='6'||type =='A'||type =='B'||type =='C'||type =='E'||type =='F'||type =='G'||type =='P'){return 1;}else if(type =='3'||type =='4'||type =='7'||type =='8'||type =='9'||type =='H'||type =='J'||type =='K'||type =='L'||type =='M'||type =='N'){return 2;}}return 3;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            //获取当前机器MAC地址
            strCode.AppendLine("EpCaObj.prototype.MacAddress = function (type) { try{ var mddata={'body':{'qrinfo':{'ext':{'MacMode':type },'qrcodetype':'Mac'}}}; var iwmac = iWebNet.PostMsg(mddata);  if(iwmac) return iwmac.body.qrinfo.ext['Mac']; return '';}catch(ex){ return '';}}");
            //获取IP
            strCode.AppendLine("EpCaObj.prototype.IP = function () { try{ var iprtn = iWebNet.PostMsg(iWebNet.Prepare('ActiveIp')); if(iprtn) return iprtn.body.qrinfo.ext['Ip']; return '';}catch(ex){ return '';}}");
            //获取计算机名--对安全策略有要求的，不能再用此法
            strCode.AppendLine("EpCaObj.prototype.HostName = function () { try{ var hdrtn = iWebNet.PostMsg(iWebNet.Prepare('HostName')); if(hdrtn) return hdrtn.body.qrinfo.ext['HostName']; return '';}catch(ex){ return '';}}");
            //获取硬盘ID
            strCode.AppendLine("EpCaObj.prototype.HardID = function () { try{ var hnrtn = iWebNet.PostMsg(iWebNet.Prepare('HardID')); if(hnrtn) return hnrtn.body.qrinfo.ext['HardID']; return '';}catch(ex){ return '';}}");

            // Sends the caller's DQCode and returns the DriverVersion from the reply. It returns
            // '' when there is no reply or on any error.
            strCode.AppendLine("EpCaObj.prototype.DriverVersion = function (DQCode) { try{ var dvdata={'body':{'qrinfo':{'ext':{'DQCode':DQCode },'qrcodetype':'DriverVersion'}}}; var dvversion = iWebNet.PostMsg(dvdata);  if(dvversion) return dvversion.body.qrinfo.ext['DriverVersion']; return '';}catch(ex){ return '';}}");//客户端CA驱动版本

            // Reads devicenum from the certobject of the reply rather than from ext, and writes it
            // into the DeviceNum field.
            strCode.AppendLine("EpCaObj.prototype.DeviceNum=function(){ try{ var rtnDCN=iWebNet.PostMsg(iWebNet.Prepare('DeviceNum'));if(rtnDCN){var rtn=rtnDCN.body.qrinfo.certobject['devicenum'];$$('[PID]DeviceNum').value=rtn;return rtn;}else return '';}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!')}}");

            // Returns the pwd value echoed in the reply, or 0 when the reply is empty.
            strCode.AppendLine("EpCaObj.prototype.CheckPin= function(pwd){ try{ var CPData={'body':{'qrinfo':{'ext':{'pwd':pwd },'qrcodetype':'CheckPin'}}};var rtnckp=iWebNet.PostMsg(CPData);if(rtnckp){return rtnckp.body.qrinfo.ext['pwd']}return 0;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!')}}");

            // The builder holds only definitions. Nothing runs until the page calls EpCaObj
            // methods, and InitClientCert has to run first so that LocalServiceUrl is set.
            return strCode;
        }

        //创建控件实例对象
        public override StringBuilder EpClientObj()
        {
            // Emits no object-creation markup; the script works through EpCaObj.prototype and the
            // iWebNet literal.
            return new StringBuilder();
        }

        //客户端页面所需的脚本引用
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder strCode = new StringBuilder();
            // Trimming the trailing slash turns root '/' into '', so sources become
            // '/JavaScript/…', and '/app/' into '/app'. HttpContext.Current must be set, which
            // means this runs during a request.
            string path = HttpContext.Current.Request.ApplicationPath.TrimEnd('/');
            // Only these helper files are referenced here. jQuery, its cookie helper, $$, ThrowEx
            // and EpCaObj used by the emitted script are not included by this method.
            strCode.AppendLine("<script type=\"text/javascript\" src=\"" + path + "/JavaScript/axios.min.js\"></script>");
            strCode.AppendLine("<script type=\"text/javascript\" src=\"" + path + "/JavaScript/polyfill.min.js\"></script>");
            strCode.AppendLine("<script type=\"text/javascript\" src=\"" + path + "/JavaScript/qs.js\"></script>");
            strCode.AppendLine("<script type=\"text/javascript\" src=\"" + path + "/JavaScript/base64.js\"></script>");
            strCode.AppendLine("<script type=\"text/javascript\" src=\"" + path + "/JavaScript/base64_utf8.js\"></script>");
            strCode.AppendLine("<script type=\"text/javascript\" src=\"" + path + "/JavaScript/xml2json.min.js\"></script>");
            return strCode;
        }
    }
}
