/*
 * Builds the browser-side parts of a certificate signing client by overriding members of
 * GSNHTCA.GSNHTCAImp: a block of JavaScript, a set of hidden ActiveX object tags, and
 * script-include tags. The generated script keeps its state in page-global variables such as cert
 * and enccert. InitSignCer, InitEncCer and ready() fill these from the certificate store, and the
 * EpCaObj prototype methods read them to sign, encrypt, decrypt and report certificate fields.
 * Which DeviceNum variant is emitted depends on CheckIsIE, so the output can differ from one
 * request to the next. The object ids written by EpClientObj are the names the generated functions
 * look up with $$.
 */
using System;
using System.Text;
using log4net;
using log4net.Config;

namespace NorvoBex.GSNHTDCA
{
    class GSNHTDCAImp : GSNHTCA.GSNHTCAImp
    {
        /// <summary>
        /// 获取CA类型
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            return 364;
        }

        public override System.Text.StringBuilder EpClientJS()
        {
            // The first appended line declares the globals that every later function shares;
            // InitClientCert clears cert and enccert and then calls ready() to reload both.
            StringBuilder JsCode = new StringBuilder();
            JsCode.AppendLine("var signflag = 0;var encflag = 0;var UnitSN ='';var UnitCN='';var BfDN='';var CertData ='';var cert=null;var P7 = null;var enccerts=null;var certs=null;var enccert=null;var EncCer=null;");
            JsCode.AppendLine("EpCaObj.prototype.InitClientCert = function () { cert=null;enccert=null;if(ready())return true;return false;}");
            // UnitSN is refreshed only when cert is set; otherwise the last stored value,
            // initially empty, is written to the field and returned.
            JsCode.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{if(cert!=null){UnitSN = cert.serialNumber();}$$('[PID]SN').value=UnitSN;return UnitSN;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // For the matched issuers the CN is split on '@' and the third part is kept, so a CN
            // of "a@b@c" yields "c"; if cert is null, reading cert.issuer() throws and the catch
            // reports the error instead.
            JsCode.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{if(cert!=null){UnitCN = getCNFromSubject(cert);}if(cert.issuer().toUpperCase().lastIndexOf('CFCA')>0 || cert.issuer().toUpperCase().lastIndexOf('GMCA SM2')>0 )UnitCN = UnitCN.split('@')[2];$$('[PID]CN').value=UnitCN;return UnitCN;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            // Picks the signing certificate from valid certificates filtered by key usage: more
            // than three raises an error; exactly two picks the first when its issuer contains any
            // listed name, else the second; any other count picks the first. Exceptions are
            // swallowed, so cert can remain null.
            JsCode.AppendLine("function InitSignCer(){ try{certs = CertStore.listAllCerts().byValidity().byKeyUsage(128);if(certs.size()>3) {ThrowEx('发现多本证书，请清理证书后重试！');}else if(certs.size()==2){var tempDN =certs.get(0).issuer();var res = (tempDN.indexOf('成兴')>-1)||(tempDN.indexOf('文锐')>-1)||(tempDN.indexOf('szca')>-1)||(tempDN.indexOf('BJCA')>-1)||(tempDN.indexOf('CFCA')>-1)||(tempDN.indexOf('天威诚信')>-1);if(res)cert = certs.get(0);else cert = certs.get(1);}else{cert= certs.get(0);}}catch(ex){}}");
            // More than one encryption certificate raises an error. Exceptions are swallowed here,
            // so a failure leaves enccert unset, and EncCert or Encrypt then fail inside their own
            // try blocks.
            JsCode.AppendLine("function InitEncCer(){ try{enccerts = CertStore.listAllCerts().byValidity().forEncrypt();if(enccerts.size()>1) {ThrowEx('发现多本证书，请清理证书后重试！');}else {enccert= enccerts.get(0);} }catch(ex){}}");
            // Loads the signing certificate lazily on first use, then writes its Base64 form to
            // the PublicKey field as well as returning it.
            JsCode.AppendLine("EpCaObj.prototype.SignCert = function () {try{ if(cert==null) InitSignCer();var rtn = cert.toBase64();$$('[PID]PublicKey').value=rtn;return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            JsCode.AppendLine("EpCaObj.prototype.EncCert = function () {try{ if(enccert==null)InitEncCer(); var rtn = enccert.toBase64();$$('[PID]EPublicKey').value=enccert.toBase64();return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            JsCode.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            // The expiry is read from notAfter() and reformatted by GMTToStr; without a cert, the
            // previous CertData is returned.
            JsCode.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{if(cert!=null){CertData = cert.notAfter();CertData=GMTToStr(CertData);}$$('[PID]YXQ').value=CertData;return CertData;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // ready() runs on every call and re-reads the store, so the signature uses whichever
            // certificate is selected at call time. Its boolean result is not checked.
            JsCode.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ ready();$$('[PID]OrgData').value=OrgData; var signedData = cert.signMessage(OrgData);$$('[PID]DS').value=signedData;return signedData;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // The OrgData and SingCerInfo arguments are not read.
            JsCode.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ var p7 = new Pkcs7(SinInfo);var signer = p7.verify();if(signer!=null){return true;}return false;}catch(ex){ThrowEx('数据验签出现异常!');}}");
            JsCode.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ready();var rtn = enccert.encryptMessage(OrgData);return rtn;}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            // When PKCS#7 decryption throws, the result comes from DecryptOld, which goes through
            // the CertificateCollectionX object instead.
            JsCode.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ready();var P7 = new Pkcs7(JiaMiData);var rtn = P7.decryptMessage(); return rtn;}catch(ex){return DecryptOld(JiaMiData);ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            JsCode.AppendLine("EpCaObj.prototype.Bfjg = function () {if(cert!=null){BfDN =cert.issuer();}return BfDN;}");
            // TopESAConfig is called before either certificate is read; any exception makes
            // ready() return false.
            JsCode.AppendLine("function ready(){try{TopESAConfig();InitSignCer();InitEncCer();return true;}catch(e){return false;}}");
            // The regex splits the subject into attribute pairs, and the text after "CN=" in the
            // first pair that starts with it is returned. For "CN=abc, O=x" this gives "abc"; with
            // no CN pair, null is returned.
            JsCode.AppendLine("function getCNFromSubject(cert){try {var t = cert.subject().match(/(S(?!N)|L|O(?!U)|OU|SN|CN|E)=([^=]+)(?=, |$)/g);for (var i = 0; i < t.length; i++) {if (t[i].indexOf('CN=') === 0)return t[i].substr(3, t[i].length);}return null;} catch (e) {if (e instanceof TCACErr) {alert(e.toStr());} else {}}}");
            // Fields are not zero-padded, so month 3 appears as "3"; getMonth is zero-based, which
            // is why 1 is added.
            JsCode.AppendLine("function GMTToStr(DateTime) {var date = new Date(DateTime);Str = date.getFullYear() + '-' +(date.getMonth() + 1) + '-' +date.getDate() + ' ' +date.getHours() + ':' +date.getMinutes() + ':' +date.getSeconds();return Str;}");
            // Returns 1 for any pwd.
            JsCode.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // An xh of -1 reads every signature, and any other value reads only that index. Each
            // entry is "n-name@@@data|||", and the final "|||" is cut off. An empty string is
            // returned when LoadSignature returns true or the result is 10 characters or shorter.
            JsCode.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
            // Empty input returns an empty string before any certificate is loaded; a non-empty
            // envelope result is Base64-decoded by decode64.
            JsCode.AppendLine("function DecryptOld(JiaMiData) { try{ if(JiaMiData =='') return '';var rtn = '';if(!InitOldCer())return '';rtn = EncCer.EnvOpen(JiaMiData); if(rtn !=''){rtn = decode64(rtn); return rtn;}return rtn;} catch(ex){ThrowEx('解密过程出现异常');}}");
            // When Load returns 1, the first certificate in the collection is used; otherwise the
            // user chooses one in a dialog.
            JsCode.AppendLine("function InitOldCer(){ try{ $$('CertificateCollectionX').CF_KeyUsage = 0x10; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}return true;}catch(ex){return false;}}");
            // Input whose length is not a multiple of 4, or that contains characters outside the
            // alphabet, yields ''. For example, "QQ==" gives indices 16,16,64,64, and chr1 =
            // (16<<2)|(16>>4) = 65, which is "A"; the two 64s suppress chr2 and chr3.
            JsCode.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; if (input.length % 4 != 0) { return ''; } var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';} do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}");
            // Unlike SignData, this uses signLogondata and does not write to any page field.
            JsCode.AppendLine("EpCaObj.prototype.SignDataP7 = function (OrgData) {try{ ready();var signedData = cert.signLogondata(OrgData);return signedData;}catch(ex){ThrowEx('P7数据签名出现异常，请检查锁是否插好!');}}");
            // Returns the CN without the '@' split that ClientSignCertCN applies, and writes no
            // field.
            JsCode.AppendLine("EpCaObj.prototype.ClientSignCertOrgCN = function () {try{if(cert!=null){UnitCN = getCNFromSubject(cert);}return UnitCN;}catch(ex){ThrowEx('读取完整使用者信息出现异常，请检查锁是否插好!');}}");
            // The two DeviceNum variants have different signatures: the IE one returns the value
            // directly, while the other takes a callback. Page code must call the one that matches
            // the browser.
            if (CheckIsIE())
            {
                // For a matched issuer, the value is the text before the first ';' of
                // GetAllDeviceSN, so "X;Y" gives "X". With no ';', indexOf is -1 and
                // substring(0,-1) gives ''.
                JsCode.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn='';if(cert==null)InitSignCer(); BfDN =cert.issuer();if(BfDN.indexOf('BJCA')>-1){rtn=$$('XTXAppCOM').GetAllDeviceSN();var index = rtn.indexOf(';');rtn = rtn.substring(0,index);}else rtn = $$('pExt').WebGetKeySn();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            }
            else
            {
                // The value reaches the caller only through callback, once the KeySn promise
                // resolves.
                JsCode.AppendLine("EpCaObj.prototype.DeviceNum = function (callback) {try{KeySn().then(function(data){callback(data);$$('[PID]DeviceNum').value=data;});  }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                // Waits for kg_hard.promise, then resolves the promise returned from
                // createCapability with kg_hard.KeySn()'s result.
                JsCode.AppendLine("function KeySn() {var capability = createCapability();var kg_hard = new KG_HARD();Promise.all([kg_hard.promise]).then(function(){return kg_hard.KeySn();}).then(function(data){capability.resolve(data);});return capability.promise; }");
            }

            // Emitted for every browser, and asynchronous in the same way as the non-IE DeviceNum.
            JsCode.AppendLine("EpCaObj.prototype.QianZhangInfo = function (callback) {try{SignPictrue().then(function(data){callback(data);$$('[PID]QZ').value=data;});  }catch(ex){ThrowEx('读取签章信息出现异常!');}}");
            JsCode.AppendLine("function SignPictrue() {var capability = createCapability();var kg_hard = new KG_HARD();Promise.all([kg_hard.promise]).then(function(){return kg_hard.SignPictrue();}).then(function(data){capability.resolve(data);});return capability.promise; }");
            return JsCode;
        }
        /// <summary>
        /// The comparison is case-insensitive: "InternetExplorer" becomes "INTERNETEXPLORER" and
        /// returns true, while "Chrome" returns false.
        /// </summary>
        public bool CheckIsIE()
        {
            // HttpContext.Current is read directly, so this works only on a thread that is serving
            // an ASP.NET request.
            string browserType = System.Web.HttpContext.Current.Request.Browser.Browser;
            if (browserType.ToUpper() != "IE" && browserType.ToUpper() != "INTERNETEXPLORER")
            {
                return false;
            }
            return true;
        }

        public override System.Text.StringBuilder EpClientObj()
        {
            StringBuilder JsCode = new StringBuilder();
            // Zero-sized object tags whose ids the generated script looks up:
            // CertificateCollectionX in InitOldCer, pExt and XTXAppCOM in DeviceNum, and pObj in
            // ReadSealInfo.
            JsCode.AppendLine("<object classid='clsid:68210AC9-5DD1-45E1-AAC8-631FCB55456F' width='0' height='0' id='CertificateCollectionX'></object>");
            JsCode.AppendLine("<object classid='clsid:DD2257CE-4FEE-455A-AD8B-860BEEE25ED6' width='0' height='0' id='ienroll_ie'></object>");
            JsCode.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pExt'></object>");
            JsCode.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");
            JsCode.AppendLine("<object classid='clsid:694AE80E-FD73-407A-B71A-F4825362A7CF' width='0' height='0' id='JRCtrl' ></object>");
            JsCode.AppendLine("<object classid='clsid:3F367B74-92D9-4C5E-AB93-234F8A91D5E6' width='0' height='0' id='XTXAppCOM' ></object>");
            JsCode.AppendLine("<object classid='clsid:05395F06-244C-4599-A359-5F442B857C28' width='0' height='0' id='itrusukey' ></object>");
            JsCode.AppendLine("<object classid='clsid:101718EA-1CBC-41F4-9198-3E365FF77EA8' width='0' height='0' id='KG_HADR_FACE' ></object>");
            return JsCode;
        }
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();           
            // The path is normalised to end in exactly one slash: "/app/" and "/app" both become
            // "/app/", and the root "/" stays "/".
            string ApplicationPath = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + ApplicationPath + "JavaScript/topEsa-20180810-3.6.0.2.js\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + ApplicationPath + "JavaScript/kg-xhr.js\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + ApplicationPath + "JavaScript/KG_HARD_FACE.js\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + ApplicationPath + "JavaScript/promise.min.js\"></script>");
            return sb;
        }
    }
}
