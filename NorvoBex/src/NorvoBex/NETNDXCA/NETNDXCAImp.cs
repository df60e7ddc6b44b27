/*
 * Gives the same server-side signature check as the sibling NETCA provider, but emits a client
 * script built on the promise-style NetcaPKI library instead of synchronous control calls. The
 * client flow starts with InitClientCertAsync. It reads attributes of the signature certificate,
 * then of the encryption certificate, stores them in the epcertinfo cache, and then runs the
 * caller's callback. The synchronous certificate getters only read that cache. Signing,
 * encryption, decryption and PIN checks have Async forms that take a callback, and several also
 * have wrappers whose result is only logged to the console.
 */
using System;
using System.Text;
using System.Web;
using System.Reflection;
using System.Diagnostics;
using NETCAImp = CertificateBridge46.NetcaCertificateProvider;
using static NorvoBex.CABase;
using Alvorio.WebSite.ACL;

namespace NorvoBex.NETNDXCA
{
    /// <summary>
    /// Overrides the base provider's members and reports the CA.CA_NETNDXCA type code.
    /// </summary>
    class NETNDXCAImp : NETCAImp
    {
        /// <summary>
        /// COM utility object used only by DataVerifyOnServer. It is created on the first call and
        /// kept for later calls on this instance.
        /// </summary>
        private object NETUtilObj1;

        #region 继承自父类接口的方法

        public override int CAType()
        {
            return (int)CA.CA_NETNDXCA;
        }

        /// <summary>
        /// Uses the same steps as the sibling provider: UTF-8 encode OrgDate, Base64-decode Ds,
        /// verify detached or attached with validity checking off, then require IsSignedBy. "0"
        /// means accepted; "1" means rejected or an exception occurred.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                if (NETUtilObj1 == null)
                {
                    Type objClassType1 = Type.GetTypeFromCLSID(new Guid("FD4D8357-45B2-4321-B4B9-E722E98549ED"));  //创建COM组件实例
                    NETUtilObj1 = Activator.CreateInstance(objClassType1);
                }

                object UtfOrgData = NETUtilObj1.GetType().InvokeMember("Encode", BindingFlags.InvokeMethod, null, NETUtilObj1, new object[] { OrgDate, (int)Enums.Charset.csUTF8 });
                // decode base64-encoded signvalue
                object signValue = NETUtilObj1.GetType().InvokeMember("Base64Decode", BindingFlags.InvokeMethod, null, NETUtilObj1, new object[] { Ds, 0 });

                //创建签名对象
                object signdataobject = NETUtilObj1.GetType().InvokeMember("CreateSignedDataObject", BindingFlags.InvokeMethod, null, NETUtilObj1, new object[] { });
                signdataobject.GetType().InvokeMember("SetVerifyValidity", BindingFlags.InvokeMethod, null, signdataobject, new object[] { false });
                // A boxed true from the late-bound call prints as "True", which is the value the
                // branch compares against.
                string IsDetach = signdataobject.GetType().InvokeMember("IsDetachedSign", BindingFlags.InvokeMethod, null, signdataobject, new object[] { signValue }).ToString();
                object retvalue = false;
                if (IsDetach == "True")
                {
                    retvalue = signdataobject.GetType().InvokeMember("DetachedVerify", BindingFlags.InvokeMethod, null, signdataobject, new object[] { UtfOrgData, signValue, false });

                }
                else
                {

                    // Verify returns the content embedded in an attached signature, and
                    // ByteArrayCompare requires it to equal the encoded OrgDate exactly.
                    object temp = signdataobject.GetType().InvokeMember("Verify", BindingFlags.InvokeMethod, null, signdataobject, new object[] { signValue, false });
                    retvalue = NETUtilObj1.GetType().InvokeMember("ByteArrayCompare", BindingFlags.InvokeMethod, null, NETUtilObj1, new object[] { UtfOrgData, temp });

                }
                // IsSignedBy runs only after the cryptographic check passed, because &&
                // short-circuits.
                if (retvalue.ToString().Equals("True") && IsSignedBy(Ds, Cer))
                {
                    retvalue = "0";
                }
                else
                {
                    retvalue = "1";
                }
                return retvalue.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "NETNCA服务器验签异常：" + ex.Message + Environment.NewLine + "NETNCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// Device calls go through NetcaPKI promises, so results arrive in Then callbacks. Each
        /// Catch passes the library's msg to ThrowEx, and the caller's callback is then never
        /// called.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();

            String password = "";
            //windows phone 不支持系统级别弹窗密码
            if (HttpContext.Current != null)
            {
                password = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + DateTime.Now.Millisecond.ToString() + "&Title=输入口令&Info=请输入设备的用户口令:";
            }

            //证书信息缓存
            sb.AppendLine("var epcertinfo = {}; var tempPin = '';var decryptobjects_ht= [];");

            //查询签名证书与加密证书信息
            sb.AppendLine("EpCaObj.prototype.qrQueryCert = function (callback) { var certEncode = null; var selectType = \"Device\"; var selectCondition = \"IssuerCN~'NETCA' && InValidity = 'True' && CertType = 'Signature'\"; var attId = 42; var params = { cert: { \"encode\": certEncode, \"type\": selectType, \"condition\": selectCondition }, id: attId }; NetcaPKI.getCertStringAttribute(params).Then(function (res) { successSignCallBack(res); getEncCert(callback); }).Catch(function (res) { ThrowEx(res.msg); }); }");
            // Fills cache keys named after the getter methods, so getCertField can be called with
            // a method's own name. ClientSignCertCN comes from subjectO, and DeviceNum comes from
            // the requested attribute value.
            sb.AppendLine("function successSignCallBack(res) { epcertinfo.SignCert = res.certCode; epcertinfo.ClientSignCertSN = res.serialNumber; epcertinfo.ClientSignCertCN = res.subjectO; epcertinfo.Bfjg = res.issuer; epcertinfo.CertYouXiaoQi = res.validToDate; epcertinfo.DeviceNum = res.value; }");
            // Keeps the last encryption result in the cache as well as passing it to the caller.
            sb.AppendLine("function SuccessPublicKeyEncryptFileCallBack(res) { epcertinfo.encryptValue = res.encryptValue; }");
            sb.AppendLine("function SuccessPrivateKeyDecryptCallBack(res) { epcertinfo.clearValue = res.clearValue; }");
            // Runs only after the signature-certificate query succeeded. The InitClientCertAsync
            // callback fires only when both queries succeed, and a failure in either goes to
            // ThrowEx.
            sb.AppendLine("function getEncCert(callback) { var certEncode = null; var selectType = \"Device\"; var selectCondition = \"IssuerCN~'NETCA' && InValidity = 'True' && CertType = 'Encrypt'\"; var attId = 66; var params = { cert: { \"encode\": certEncode, \"type\": selectType, \"condition\": selectCondition }, id: attId }; NetcaPKI.getCertStringAttribute(params).Then(function (res) { successEncCallBack(res); callback(); }).Catch(function (res) { ThrowEx(res.msg); }); }");
            // The CertSubjectKeyID getter lowercases this value before storing and returning it.
            sb.AppendLine("function successEncCallBack(res) { epcertinfo.EncCert = res.certCode; epcertinfo.CertSubjectKeyID = res.value; }");
            // The cache counts as loaded only when ClientSignCertSN is set. Before
            // InitClientCertAsync completes, every getter logs the console error and gets
            // undefined.
            sb.AppendLine("EpCaObj.prototype.getCertField = function (name) { if (!epcertinfo.ClientSignCertSN) { console.error(\"暂未获取到证书信息\"); return } return epcertinfo[name]; }");

            //初始化
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try { return true; } catch (ex) { ThrowEx('请确保驱动已正确安装!'); } }");
            // Use this instead of InitClientCert, which returns true without loading anything;
            // getters called before this callback runs find an empty cache.
            sb.AppendLine("EpCaObj.prototype.InitClientCertAsync = function (callback) { try { this.qrQueryCert(callback); } catch (ex) { ThrowEx('请确保驱动已正确安装!'); } }");

            //获取签名证书编码
            sb.AppendLine("EpCaObj.prototype.SignCert = function () { try { var rtn = this.getCertField(\"SignCert\"); $$('[PID]PublicKey').value=rtn;return rtn; } catch (ex) { ThrowEx('读取签名信息出现异常，请检查锁是否插好!'); } }");

            //读取加密证书信息 
            sb.AppendLine("EpCaObj.prototype.EncCert = function () { try { var rtn = this.getCertField(\"EncCert\"); $$('[PID]EPublicKey').value=rtn;return rtn; } catch (ex) { ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!'); } }");

            //获取证书序列号
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try { var rtn = this.getCertField(\"ClientSignCertSN\"); $$('[PID]SN').value=rtn; return rtn; } catch (ex) { ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!'); } }");

            //获取证书使用人
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try { var rtn = this.getCertField(\"ClientSignCertCN\"); $$('[PID]CN').value=rtn;return rtn; } catch (ex) { ThrowEx('读取使用者信息出现异常，请检查锁是否插好!'); } }");

            //证书密钥标识符
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try { var rtn = this.getCertField(\"CertSubjectKeyID\");$$('[PID]CK').value=rtn.toLowerCase(); return rtn.toLowerCase(); } catch (ex) { ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!'); } }");

            //证书颁发者
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try { var rtn = this.getCertField(\"Bfjg\"); return rtn; } catch (ex) { ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!'); } }");

            //证书有效期
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try { var rtn = this.getCertField(\"CertYouXiaoQi\"); var yxqrtn = rtn.substring(0, 4) + '-' + rtn.substring(4, 6) + '-' + rtn.substring(6, 8);$$('[PID]YXQ').value=yxqrtn; return yxqrtn; } catch (ex) { ThrowEx('读取有效期信息出现异常，请检查锁是否插好!'); } }");

            //用设备序列号代替设备唯一标识符
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () { try { var rtn = this.getCertField(\"DeviceNum\"); $$('[PID]DeviceNum').value=rtn;return rtn; } catch (ex) { ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!'); } }");

            //校验口令
            sb.AppendLine("EpCaObj.prototype.CheckPinAsync = function (pwd, callback) { if (pwd == '') return callback(2); var _pwd = pwd; var params = { pwd: _pwd, cert: { \"encode\": '' }, sn: '', type: '' }; NetcaPKI.verifyKeyPwd(params).Then(function (res) { if (res.result == 1) { tempPin = pwd; callback(1); } else { callback(0); } }).Catch(function (res) { ThrowEx('密码缓存异常，请检查锁是否插好!' + res.msg); }); }");

            //数据签名 
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { $$('[PID]OrgData').value=OrgData;this.SignDataAsync(OrgData, function (r) { console.log(\"signed = \" + r) }); }");
            // Writes OrgData to its field first. When tempPin is undefined, it asks the library to
            // verify the key password and signs only if that result is 1; otherwise it signs
            // straight away.
            sb.AppendLine("EpCaObj.prototype.SignDataAsync = function (OrgData, callback) { $$('[PID]OrgData').value=OrgData;if (tempPin == undefined) { var params = { pwd: undefined, cert: { \"encode\": '' }, sn: '', type: '' }; NetcaPKI.verifyKeyPwd(params).Then(function (res) { if (res.result == 1) { doSignDataAsync(OrgData, callback); } else { ThrowEx('密码错误'); } }).Catch(function (res) { ThrowEx('密码缓存异常，请检查锁是否插好!' + res.msg); }); } else { doSignDataAsync(OrgData, callback); } }");
            // The text goes to the library as Base64 of its UTF-8 bytes. detached 0 produces an
            // attached signature, which matches the server's non-detached branch. The device
            // certificate is chosen by type and validity only, with no issuer condition.
            sb.AppendLine("function doSignDataAsync(OrgData, callback) { var certEncode = ''; var selectType = 'Device'; var selectCondition = \"InValidity = 'True' && CertType = 'Signature'\"; var origindata = utf8_to_b64(OrgData); var signAlgo = 25; var params = { cert: { \"encode\": certEncode, \"type\": selectType, \"condition\": selectCondition }, data: { text: origindata }, useSubjectKeyId: '0',useQ7: false,detached: parseInt(0),tsaURL: '', includeCertOption: parseInt(2)}; NetcaPKI.signedDataSign(params).Then(function (res) { var rtn = res.signValue; $$('[PID]DS').value=rtn;callback(rtn); }).Catch(function (res) { ThrowEx('数据签名出现异常' + res.msg); }); }");

            //数据验签
            sb.AppendLine("EpCaObj.prototype.VerifyDataAsync = function (OrgData, SingCerInfo, SingData, callback) { var params = { verifyLevel: parseInt(1), signedData: SingData }; NetcaPKI.signedDataVerify(params).Then(function (res) { callback(1); }).Catch(function (res) { ThrowEx('数据验签出现异常' + res.msg); }); }");
            // Returns nothing. The verification result reaches only the console, so callers
            // needing it must use VerifyDataAsync.
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SingData) { this.VerifyDataAsync(OrgData, SingCerInfo, SingData, function (r) { console.log(\"verifydata = \" + r) }); }");

            //读取签章信息
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function (callback) { let webSocket=new WebSocket(\"https:\"==document.location.protocol?\"wss://localhost:16088\":\"ws://localhost:16088\");webSocket.onopen=function(){let certId=\"\";webSocket.send('{\"name\":\"OESV4_GetCertList\",\"id\":1} ');webSocket.onmessage=function(res){let data=JSON.parse(res.data);certId=JSON.parse(data.list)[0].certId;webSocket.send('{\"name\":\"OESV4_GetSealList\",\"isOnline\":0} ');webSocket.onmessage=function(res){let sealList=JSON.parse(res.data);for(let index=0;index<JSON.parse(sealList.seals).length;index++){let sendData='{\"name\":\"OESV4_GetSealInfoById\",\"certId\":\"'+certId+'\",\"sealId\":\"'+JSON.parse(sealList.seals)[index].sealId+'\"}';webSocket.send(sendData);webSocket.onmessage=function(res){let data=JSON.parse(res.data); console.log(data.sealPic);var rtn = '1 - 公章@@@' + data.sealPic;$$('[PID]QZ').value=rtn; callback(rtn); };}};};};}");

            //数据加密
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { this.EncryptAsync(OrgData, function (r) { console.log(\"encrypt = \" + r) }); }");
            // Selects any encryption certificate on the device, sends the text as UTF-8 Base64
            // with useQ7 on, and also caches the result through
            // SuccessPublicKeyEncryptFileCallBack.
            sb.AppendLine("EpCaObj.prototype.EncryptAsync = function (OrgData, callback) { var selectType = 'Device'; var selectCondition = \"CertType = 'Encrypt'\"; var origindata = utf8_to_b64(OrgData); var params = { cert: { \"encode\": '',\"type\": selectType, \"condition\": selectCondition },algo: 0, data: { text: origindata },useQ7: true }; NetcaPKI.envelopedDataEncrypt(params).Then(function (res) { SuccessPublicKeyEncryptFileCallBack(res); var rtn = res.encryptValue; callback(rtn); }).Catch(function (res) { ThrowEx('加密出现异常，请检查锁是否插好!' + res.msg); }); }");

            //数据解密
            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { this.DecryptAsync(JiaMiData, function (r) { console.log(\"encrypt = \" + r) }); }");
            // The decrypted clearValue is cached raw, then turned back into text with b64_to_utf8,
            // the inverse of utf8_to_b64 used when encrypting.
            sb.AppendLine("EpCaObj.prototype.DecryptAsync = function (JiaMiData, callback) {  var params = { \"encData\": JiaMiData, \"savefileName\": null }; NetcaPKI.envelopedDataDecrypt(params).Then(function (res) { SuccessPrivateKeyDecryptCallBack(res); var rtn = b64_to_utf8(res.clearValue); callback(rtn); }).Catch(function (res) { ThrowEx('解密过程出现异常，可能的原因：' + res.msg); }); }");

            //校验口令
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd,callback) { var params = { \"pwd\": pwd,cert: { \"encode\": '' },sn: '', type: '' }; NetcaPKI.verifyKeyPwd(params).Then(function (res) { var rtn = 1; if (res.result == 1) {rtn=1;}else{rtn=0;} callback(rtn); }).Catch(function (res) { ThrowEx('密码校验出现异常，请检查锁是否插好!' + res.msg); });}");

            // Always returns an empty string; both the try and the catch path return ''.
            sb.AppendLine("EpCaObj.prototype.GetCertDerPublickey = function (sInData) { try { return ''; } catch (ex) { return ''; } }");
            // encodeURIComponent plus unescape turns the text into one character per UTF-8 byte,
            // which btoa accepts. Example: "中" becomes "%E4%B8%AD", then three byte characters,
            // then "5Lit".
            sb.AppendLine("function utf8_to_b64(str) { return window.btoa(unescape(encodeURIComponent(str))); }");

            //获取本机信息
            sb.AppendLine("EpCaObj.prototype.GetMac = function (callback) { var params = {};NetcaPKI.hardDeviceInformation(params).Then(function (res) { var rtn = res.mac.replace(new RegExp(\":\",\"gm\"),\"-\"); callback(rtn); }).Catch(function (res) { ThrowEx('获取mac地址出现异常，可能的原因：' + res.msg); }); }");
            // Returns only the first adapter's IPV4 value; other adapters are ignored.
            sb.AppendLine("EpCaObj.prototype.GetIPV4 = function (callback) { var params = {};NetcaPKI.networkInformation(params).Then(function (res) { var rtn = res.AdaptorInfo[0][\"IPV4\"]; callback(rtn); }).Catch(function (res) { ThrowEx('获取mac地址出现异常，可能的原因：' + res.msg); }); }");

            //获取证书扩展项
            sb.AppendLine("EpCaObj.prototype.GetCerID = function (callback) { var certEncode = this.getCertField(\"EncCert\");var selectType = \"Device\"; var selectCondition = \"CertType = 'Signature' && InValidity = 'True'\"; var params = { cert: { \"encode\": certEncode, \"type\": selectType, \"condition\": selectCondition }, oidstr: '1.3.6.1.4.1.18760.41.1',type: 3 };NetcaPKI.getCertStringExtensionValue(params).Then(function (res) { var rtn = res.extensionValue; callback(rtn); }).Catch(function (res) { ThrowEx('获取证书扩展项出现异常，可能的原因：' + res.msg); }); }");

            return sb;
        }

        public override StringBuilder EpClientJS4JS()
        {

            StringBuilder sbJS = new StringBuilder();
            // TrimEnd followed by "/" leaves exactly one trailing slash: "/" gives "/", and "/app"
            // gives "/app/". This needs a current request.
            string ApplicationPath = HttpContext.Current.Request.ApplicationPath.TrimEnd('/')+"/";
            sbJS.AppendLine("<script type=\"text/javascript\" src=\"" + ApplicationPath + "JavaScript/netca.base.1.1.0.js\"></script>");
            sbJS.AppendLine("<script type=\"text/javascript\" src=\"" + ApplicationPath + "JavaScript/netca.seal.1.1.1.js\"></script>");
            sbJS.AppendLine("<script type=\"text/javascript\" src=\"" + ApplicationPath + "JavaScript/netcauserinfo.js\"></script>");
            return sbJS;
        }


        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();

            // Emits three zero-size controls; this provider has no MX element, and its
            // QianZhangInfo talks to a WebSocket instead.
            sb.AppendLine("<object classid='CLSID:FD4D8357-45B2-4321-B4B9-E722E98549ED' height='0' width='0' id='cryptoUtilObj'></object>");
            sb.AppendLine("<object classid='clsid:16650C25-F55E-40E7-9786-CFF7727509D8' width='0' height='0' id='pObj' ></object>");
            sb.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pExt'></object>");
            return sb;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return CAConstant.ZHENGSHUTYPE_DOUBLE;
        }
        #endregion
    }
}
