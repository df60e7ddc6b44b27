/*
 * Verifies signatures on the server through a COM interop assembly loaded by reflection, and
 * builds the browser script and object tags that drive a USB key for signing, encryption and
 * decryption. DataVerifyOnServer loads the interop type through GetDynCAType, points the component
 * at the verification server named in the CAVerifyURL app setting, then checks the signature.
 * Every failure or exception in that path becomes AlvorioCAString.Failed. EpClientObj emits the
 * two hidden objects whose ids, certs_obj and HBQZ, the script from EpClientJS looks up, so both
 * outputs must appear on the same page.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using System.Web;
using System.Configuration;

using NorvoBex.HBHRCA;


namespace NorvoBex.HNZMCA
{
    /// <summary>
    /// Overrides inherited CA members and keeps no fields of its own, so every call works only from
    /// its arguments and configuration.
    /// </summary>
    class HNZMCAImp : HBHRCAImp
    {
        /// <summary>
        /// 系统接入ca种类
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            // The numeric value of this enum member is what identifies this CA kind to callers.
            return (int)AlvorioCAType.EpCATypes.HNZMCA;
        }
        /// <summary>
        /// 获取COM类型
        /// </summary>
        /// <returns></returns>
        private Type GetDynCAType()
        {
            // Under ASP.NET the interop assembly is looked for in the site's bin folder. With no
            // HTTP context, as in a desktop host, it is looked for beside the executable.
            string path = "";
            if (HttpContext.Current != null)
            {
                path = HttpContext.Current.Server.MapPath("~\\bin");
            }
            else
            {
                path = System.Windows.Forms.Application.StartupPath;
            }

            Assembly assembly;
            try
            {
                // LoadFile needs an absolute path, which both branches above produce. Any load
                // failure is replaced by a deployment message, so the original exception detail is
                // lost.
                assembly = Assembly.LoadFile(path + "\\Interop.SVS_S_SDK_COMLib.dll");
            }
            catch
            {
                throw new AlvorioCAException((int)AlvorioOfflineErrType.Error, "CA模块文件[Interop.SVS_S_SDK_COMLib.dll]丢失，请参照《招投标驱动部署文档》部署。");
            }

            // GetType returns null rather than throwing when the class is absent from the
            // assembly, hence the explicit check.
            Type dynType = assembly.GetType("SVS_S_SDK_COMLib.CSVS_S_SDKClass");
            if (dynType == null)
            {
                throw new AlvorioCAException((int)AlvorioOfflineErrType.Error, "CA模块丢失，请检查。");
            }
            return dynType;
        }

        /// <summary>
        /// 服务器端验签
        /// </summary>
        /// <param name="OrgDate">签名原文</param>
        /// <param name="Cer">CER格式签名证书B64编码数据</param>
        /// <param name="Ds">CSP或JavaSec签名B64编码数据</param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {

                // Every exception raised from here on is caught at the end and reported as Failed.
                // This includes the AlvorioCAException thrown by GetDynCAType and by the checks
                // below. Callers therefore receive a string and never an exception.
                Type t = GetDynCAType();
                object verifier = System.Activator.CreateInstance(t);
                MethodInfo method = null;
                method = t.GetMethod("SOF_SetServerInfo");
                if (method == null)
                {
                    throw new AlvorioCAException((int)AlvorioOfflineErrType.Error, "CA模块丢失，请检查。");
                }
                string serverIP = "";
                int serverPort = 0;
                // The assembly is loaded and SOF_SetServerInfo is looked up before this check.
                // Even the PASS shortcut therefore fails when the interop file is missing.
                string url = System.Configuration.ConfigurationManager.AppSettings["CAVerifyURL"];
                // The literal setting PASS skips verification and reports Success for any input.
                if ("PASS".Equals(url))
                {
                    return AlvorioCAString.Success;
                }

                // The setting is split as host:port; for example, "host:8080" gives serverIP
                // "host" and serverPort 8080. With no setting, the call below gets an empty host
                // and port 0. A value without a colon makes urls[1] throw, and the catch turns
                // that into Failed.
                if (System.Configuration.ConfigurationManager.AppSettings["CAVerifyURL"] != null)
                {
                    url = System.Configuration.ConfigurationManager.AppSettings["CAVerifyURL"];
                    string[] urls = url.Split(':');
                    serverIP = urls[0];
                    serverPort = Convert.ToInt32(urls[1]);
                }
                // Arguments go to the COM method by position: host, port, a fixed service path and
                // the fixed number 80.
                object[] objs =
                {
                        serverIP, serverPort,"/hbcaDSS/hbusiness",80
                };
                object result = method.Invoke(verifier, objs);
                // Any return code other than hbCaErrCode.OKErr stops before verification and is
                // logged only at Debug level.
                if (Convert.ToInt32(result) != (int)hbCaErrCode.OKErr)
                {
                    WriteLog(LogLevel.Debug, "初始化签名服务器参数失败，返回值：" + result.ToString());
                    return AlvorioCAString.Failed;
                }

                method = t.GetMethod("SOF_VerifySignedData");
                if (method == null)
                {
                    throw new AlvorioCAException((int)AlvorioOfflineErrType.Error, "CA模块丢失，请检查。");
                }

                // The order is certificate, original text, its length, then signature.
                // OrgDate.Length counts .NET chars, so a 4-character Chinese string passes 4, not
                // its byte count.
                object[] objs1 =
                {
                       Cer, OrgDate, OrgDate.Length, Ds
                };
                object verifyResult = method.Invoke(verifier, objs1);
                // Only OKErr counts as a valid signature; any other code is logged and mapped to
                // Failed.
                if (Convert.ToInt32(verifyResult) != (int)hbCaErrCode.OKErr)
                {
                    WriteLog(LogLevel.Debug, "验签失败，返回值：" + verifyResult.ToString());
                    return AlvorioCAString.Failed;
                }

                return AlvorioCAString.Success;


            }

            catch (Exception ex)
            {
                // The message and stack trace are logged at Error level. The caller gets the same
                // Failed as for a rejected signature, so the log is the only way to tell the two
                // apart.
                WriteLog(LogLevel.Error, "HNZMCA服务器验签异常：" + ex.Message + Environment.NewLine + "HNZMXACA错误堆栈为：" + ex.StackTrace);
                return AlvorioCAString.Failed;
            }
        }

        /// <summary>
        /// 原生Ep_client.js调用以下CA接口
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientJS()
        {
            // The three script globals hold the signing, encryption and ZBR encryption
            // certificates. They are filled lazily by the Init functions and then reused by every
            // EpCaObj method until reset.
            StringBuilder data = new StringBuilder();
            //初始化全局变量
            data.AppendLine("var Signcert =null; var EncCert=null;var EncCertZBR=null;");
            //初始化证书类型
            //签名证书                            

            data.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // Each Init function reloads certs_obj filtered by key usage: 0x20 for signing, 0x10
            // for both encryption loaders. It tries sm2 first, then rsa. Exactly one match is
            // taken. More than one raises an alert, and none in both passes alerts and leaves the
            // global null, so the caller's next property access throws into its own catch and
            // ThrowEx.
            data.AppendLine("function InitSignCer(){"
            + "Signcert =null; "
            + "$$('certs_obj').CryptoInterface = 1; "
            + "$$('certs_obj').CF_KeyUsage = 0x20; "
            + "$$('certs_obj').CF_CertAlg = 'sm2'; "
            + "$$('certs_obj').Load(); "
            + "if($$('certs_obj').Size==1){ "
            + "Signcert = $$('certs_obj').GetAt(0); } "
            + "else if($$('certs_obj').Size>1){alert('插入多把key！！！');}else { $$('certs_obj').CryptoInterface = 1; $$('certs_obj').CF_KeyUsage = 0x20; $$('certs_obj').CF_CertAlg = 'rsa';"
            + "$$('certs_obj').Load(); "
            + " if($$('certs_obj').Size==1){ "
            + "Signcert = $$('certs_obj').GetAt(0);}else "
            + "if($$('certs_obj').Size>1){alert('插入多把key！！！');}else {alert('未识别到key内证书！');"
            + "Signcert=null;}}}");
            //加密证书
            data.AppendLine("function InitEncCer(){"
                            + "EncCert=null; $$('certs_obj').CryptoInterface = 1; $$('certs_obj').CF_KeyUsage = 0x10; $$('certs_obj').CF_CertAlg = 'sm2'; $$('certs_obj').Load(); "
                            + "if($$('certs_obj').Size==1){ EncCert = $$('certs_obj').GetAt(0); }"
                            + "else if($$('certs_obj').Size>1){alert('插入多把key！！！');} else { $$('certs_obj').CryptoInterface = 1; $$('certs_obj').CF_KeyUsage = 0x10; $$('certs_obj').CF_CertAlg = 'rsa';"
                            + "$$('certs_obj').Load();  if($$('certs_obj').Size==1){ "
                            + "EncCert = $$('certs_obj').GetAt(0); }else "
                            + "if($$('certs_obj').Size>1){alert('插入多把key！！！');}else {alert('未识别到key内证书！');EncCert=null;}}}");
            //加密证书_招标人                                
            data.AppendLine("function InitEncCerZBR(){ $$('certs_obj').CryptoInterface = 1; $$('certs_obj').CF_KeyUsage = 0x10; $$('certs_obj').CF_CertAlg = 'sm2'; $$('certs_obj').Load(); "
            + "if($$('certs_obj').Size==1){ "
            + "EncCertZBR = $$('certs_obj').GetAt(0);}"
            + "else if($$('certs_obj').Size>1){alert('插入多把key！！！');} else { $$('certs_obj').CryptoInterface = 1; $$('certs_obj').CF_KeyUsage = 0x10; $$('certs_obj').CF_CertAlg = 'rsa';"
            + "$$('certs_obj').Load(); if($$('certs_obj').Size==1){ "
            + "EncCertZBR = $$('certs_obj').GetAt(0); }"
            + " else if($$('certs_obj').Size>1){alert('插入多把key！！！');}else {alert('未识别到key内证书！'); EncCertZBR=null; }}}");

            //获取序列号
            data.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ "
            + "if(Signcert==null) "
            + "InitSignCer();"
            + "var rtn = Signcert.SerialNumber; "
            + "$$('[PID]SN').value=rtn; "
            + "return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            //获取CN
            data.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ if(Signcert==null) InitSignCer();"
            + "var rtn = ''; "
            + "if(Signcert.Issuer.split(',')[0].split('CN=')[1] == 'CFCA ACS SM2 OCA31'){rtn =Signcert.FriendlyName.split('@')[1]; }else{rtn =Signcert.FriendlyName ;} "
            + "$$('[PID]CN').value=rtn; "
            + "return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            //Base64公钥
            data.AppendLine("EpCaObj.prototype.SignCert = function () { try{ "
            + "if(Signcert==null) "
            + "InitSignCer(); "
            + "var rtn = Signcert.Content; "
            + "$$('[PID]PublicKey').value=rtn; "
            + "return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            //加密证书Base64公钥
            data.AppendLine("EpCaObj.prototype.EncCert = function () { try{ "
             + "if(EncCert==null) InitEncCer(); "
             + "var rtn = EncCert.Content; "
             + "$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            //获取设备SN
            data.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{"
                + "if(Signcert==null) "
                + "InitSignCer();"
                + "var rtn = $$('certs_obj').GetKeySN(); "
                + "$$('[PID]DeviceNum').value=rtn; "
                + "return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            //证书使用者密钥标识符
            data.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ "
            + "if(EncCert==null) "
            + "InitEncCer();var rtn = EncCert.SubjectUniqueIdPrintable; "
            + "$$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            //获取有效期
            data.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ "
            + "if(Signcert==null) "
            + "InitSignCer();"
            + "var rtn = Signcert.NotAfterSystemTime; "
            + "$$('[PID]YXQ').value=rtn; "
            + "return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            //获取签章数据
            data.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {"
                + "try{ var rtn = ''; rtn = $$('HBQZ').HBCA_GetSealDataFromKeyEx(1);$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常!');}}");
            //签名
            data.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData;if(Signcert==null) InitSignCer(); var signdata = Signcert.PKCS1String(OrgData); var rtn = ''; if(signdata!='') rtn = signdata; else{InitSignCer(); rtn =Signcert.PKCS1String(OrgData);} $$('[PID]DS').value=rtn; return rtn;"
            + " }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            //验签
            data.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo)"
                + " { try{ return $$('certs_obj').CreateCertificateBase64(SingCerInfo).PKCS1Verify(SinInfo, OrgData)==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
            //加密
            data.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ if(EncCert==null) InitEncCer(); "
                              + "return EncCert.EnvSeal(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            //解密  
            data.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{"
            + "if(EncCert==null)InitEncCer(); "
            + "var enc = EncCert.EnvOpen(JiaMiData);"
            + "if(enc== ''|| enc == undefined){$$('certs_obj').CryptoInterface = 1; $$('certs_obj').CF_KeyUsage = 0x10; $$('certs_obj').CF_CertAlg = 'rsa';"
            + "$$('certs_obj').Load(); EncCert = $$('certs_obj').GetAt(0);var encr = EncCert.EnvOpen(JiaMiData);if(encr == ''|| encr == undefined){InitEncCer();"
            + "return EncCert.EnvOpen(JiaMiData);}else{ return encr;}}else{return enc;}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            //解密_招标人
            data.AppendLine("EpCaObj.prototype.DecryptZBR = function (JiaMiData) { try{ if(EncCertZBR==null) InitEncCerZBR(); var rtn = EncCertZBR.EnvOpen(JiaMiData); if(rtn!='') return rtn; else{ EncCertZBR = null; return ''; }}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            //CAPIN验证
            data.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if(pwd==''|| pwd == null){ return 0;} "
            + "InitSignCer(); "
            + "Signcert.UserPIN = pwd; "
            + "InitEncCer();EncCert.UserPIN = pwd;"
            + "if(Signcert.PKCS1String('111') == ''|| Signcert.PKCS1String('111') ==null){Signcert.UserPIN ='';EncCert.UserPIN = ''; return 0;}"
            + "else{return 1;}}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            //生成电子签名函数整理  以上为必备函数
            //获取颁发者信息
            data.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ if(Signcert==null) InitSignCer(); return Signcert.Issuer;"
            + "}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // The script methods copy each result into page elements whose ids start with [PID],
            // as well as returning it. SignData retries once after reloading the signing
            // certificate if the first signature is empty. Decrypt falls back to the first rsa
            // encryption certificate, then to a fresh InitEncCer. DecryptZBR clears its
            // certificate on an empty result so the next call reloads it. CheckPin returns 0 for
            // an empty PIN, or when a test signature of '111' is empty, clearing both cached PINs;
            // otherwise it returns 1.
            return data;
        }

        /// <summary>
        /// 原生Ep_client.js调用-基础调用对象
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientObj()
        {
            // Both tags are zero-sized, so they load the client components without showing
            // anything. Their ids must stay in step with the $$('certs_obj') and $$('HBQZ')
            // lookups in EpClientJS.
            StringBuilder data = new StringBuilder();
            data.AppendLine("<object classid='clsid:18201FEF-1AC1-4900-8862-5EC6154BB307' height='0' width='0' id='certs_obj' ></object>");
            data.AppendLine("<object classid='clsid:27DD22AC-F026-49FB-8733-AABB4DA82B8D' height='0' width='0' id='HBQZ' ></object>");
            return data;
        }

        /// <summary>
        /// 原生Ep_client.js调用-专业平台方法对象
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            // No extra script is added for this CA; callers get an empty builder rather than null.
            return new StringBuilder();
        }
        /// <summary>
        /// 原生Ep_client.js调用 - AlvorioOA专属组件名称
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            // An empty string, not null, is returned as the component name.
            return "";
        }

        /// <summary>
        /// 是否需要在客户的CA证书链中添加服务器端的根证书。
        /// true  需要
        /// false 不需要
        /// </summary>
        /// <returns></returns>
        public override bool NeedRootCheck()
        {
            return false;
        }
        /// <summary>
        /// 证书类别1-单证书  2-双证书
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // "2" matches the script, which keeps separate signing and encryption certificates on
            // the key.
            return "2";
        }

    }
}
