/*
 * Wraps a COM token object, created by CLSID through `CAInit`, behind the `NorvoBex.CommonCA`
 * provider contract. The CLSID comes from configuration via `ClassUtil.GetValue("fjkCAObject")`.
 * Each certificate, signing, verification and encryption method calls one method on that shared
 * object by late-bound reflection. Where the COM return code is 0, the method turns it into this
 * class's success value. Every COM call sits in a try block that logs the exception and returns ""
 * or 0, so `CAInit` must run first and `CAClose` ends use. The class also builds browser script
 * and HTML that drive a matching control on the client.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using CaProviderBase = NorvoBex.CommonCA;
using static NorvoBex.CABase;
using log4net;


namespace ComCertificateProviders
{
    /// <summary>
    /// 福建新卡 Versign
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    class ComCertificateProvider2 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Late-bound COM instance shared by every token method; it is null until `CAInit` succeeds
        /// and after `CAClose`, and calls made then raise a `NullReferenceException` that the
        /// callers' catch blocks turn into "" or 0.
        /// </summary>
        private object oEpTokenObj;

        /// <summary>
        /// KEY对象
        /// </summary>
        private String[] cACOMS;

        public ComCertificateProvider2()
        {
            // `GetProgID` hands out this same array instance, not a copy, so a caller that changes
            // an element changes it for this provider too.
            cACOMS = new String[] { "PROGID_PLACEHOLDER_1", "PROGID_PLACEHOLDER_2" };
        }
         
        /// <summary>
        /// 证书类型
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {      
            return 23;
        }

        public override String[] GetProgID()
        {
            return cACOMS;
        }

        /// <summary>
        /// 初始化CA中间件
        /// </summary>
        /// <param name="fieldLength">字段长度</param>
        /// <returns>成功返回1，不成功返回0</returns>
        public override int CAInit(int fieldLength)
        {
          
                // Resolves the configured CLSID string to a COM type and instantiates it; a
                // missing or malformed setting, an unregistered CLSID or a failing constructor all
                // land in the catch and yield 0.
                try
                {
                    //创建对象
                    System.Type t = System.Type.GetTypeFromCLSID(new Guid(ClassUtil.GetValue("fjkCAObject")));
                    oEpTokenObj = Activator.CreateInstance(t);
                    // `oEpTokenObj` is only assigned when creation succeeds, so a failed `CAInit`
                    // leaves any earlier instance in place.
                    return 1;
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.INFO,"CAInit失败"+ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                    return 0;
                }

        }

        public override void CAClose()
        {
            // Only the managed reference is dropped; after this, all token methods except
            // `DataVerifyOnServer` fail into their catch blocks until `CAInit` runs again.
            oEpTokenObj = null;
            
        }
        /// <summary>
        /// 卡初始化
        /// </summary>
        /// <param name="fieldLength">字段长度</param>
        /// <param name="strCertPassWord">强制 证书密码</param>
        /// <param name="strUserPassWord">强制 用户密码</param>
        /// <returns></returns>
        public override int CertInit(int fieldLength, String strCertPassWord, String strUserPassWord)
        {
            // The two password parameters and `fieldLength` are not forwarded; the COM `CertInit`
            // is invoked with an empty argument array.
            try
            {
                //检查证书
                Object oRet = oEpTokenObj.GetType().InvokeMember("CertInit", BindingFlags.InvokeMethod, null, oEpTokenObj, new Object[0]);
                // The COM method reports success as 0, while this override reports success as 1,
                // so the code is inverted here.
                if (Convert.ToInt32(oRet) == 0)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.INFO,"CertInit失败:"+ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取证书唯一标识
        /// </summary>
        /// <returns></returns>
        public override String GetCertSN()
        {
            try
            {
                // A null argument array invokes the parameterless COM method; a null return value
                // would throw on `ToString` and fall into the catch, giving "".
                Object oRet = oEpTokenObj.GetType().InvokeMember("GetCertSN", BindingFlags.InvokeMethod, null, oEpTokenObj, null);
                return oRet.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.INFO,"获取证书唯一标识:"+ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书颁发者信息
        /// </summary>
        /// <returns></returns>
        public override String GetCertUnitName()
        {
            try
            {
                // Reads the full subject DN and cuts out the value of its first "CN=" attribute,
                // ending at the next comma or at the end of the string.
                Object oRet = oEpTokenObj.GetType().InvokeMember("GetCertDN", BindingFlags.InvokeMethod, null, oEpTokenObj, null);
                string certDN = oRet.ToString();
                int iStart = certDN.IndexOf("CN=");
                // If "CN=" is absent, `iStart` is -1 and this `IndexOf` overload throws
                // `ArgumentOutOfRangeException`, so the method returns "" from the catch.
                int iEnd = certDN.IndexOf(",", iStart, certDN.Length - iStart);
                if (iEnd < 0)
                    iEnd = certDN.Length;
                // Example: for "O=Org,CN=Alice", `iStart` is 6, no comma follows so `iEnd` becomes
                // 14, and `Substring(9, 5)` returns "Alice".
                string n = certDN.Substring(iStart + 3, iEnd - iStart - 3);
                return n;               
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.INFO,"获取证书颁发者信息:"+ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns></returns>
        public override String GetCertValidDate()
        {
            try
            {
                Object oRet = oEpTokenObj.GetType().InvokeMember("GetCertValidDate", BindingFlags.InvokeMethod, null, oEpTokenObj, null);
                return oRet.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.INFO,"获取证书有效期:"+ex.Message +Environment.NewLine+"StackTrace:"+ex.StackTrace);
                return "";
            }
       }


        /// <summary>
        /// 获取证书DN信息
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public override String GetCertDN(String field)
        {
            try
            {
                // Returns the whole DN string as the COM object supplies it.
                Object oRet = oEpTokenObj.GetType().InvokeMember("GetCertDN", BindingFlags.InvokeMethod, null, oEpTokenObj, null);
                return oRet.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.INFO,"获取证书DN信息:"+ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书信息
        /// </summary>
        /// <returns></returns>
        public override String GetCertConext()
        {
            try
            {
                // The COM member name is spelled `GetCertContext` even though the overriding
                // method is `GetCertConext`; only the string here has to match the COM interface.
                Object oRet = oEpTokenObj.GetType().InvokeMember("GetCertContext", BindingFlags.InvokeMethod, null, oEpTokenObj, null);
                return oRet.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.INFO,"获取证书信息失败:"+ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 设备签名原文
        /// </summary>
        /// <param name="hash"></param>
        /// <param name="signType"></param>
        /// <returns></returns>
        public override String SignData(String hash, Int16 signType)
        {
            try
            {
                // Only `hash` is passed to the COM `SignData`; `signType` is not used, and the COM
                // result is returned as its string form.
                Object oRet = oEpTokenObj.GetType().InvokeMember("SignData",
                                                   BindingFlags.InvokeMethod, null,
                                                   oEpTokenObj, new Object[] { hash });
              
                return oRet.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.INFO,"设备签名原文失败:"+ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace + "hash:" + hash);
                return "";
            }
            
        }
       
        /// <summary>
        /// 设备端验证签名
        /// </summary>
        /// <param name="hash"></param>
        /// <param name="signature"></param>
        /// <param name="publicKey"></param>
        /// <returns></returns>
        public override String DataVerify(String hash, String signature, String publicKey, Int16 verifyType, String certPassword, Int16 option1, Int16 option2)
        {
            try
            {
                // The COM `DataVerify` receives `hash` and `publicKey`; its result is compared as
                // a string, so only a result whose text is exactly "0" counts as verified and is
                // reported as "1".
                String isSucess = oEpTokenObj.GetType().InvokeMember("DataVerify",
                                                  BindingFlags.InvokeMethod, null, oEpTokenObj, new Object[] { hash, publicKey }).ToString();
                if (isSucess == "0")
                    return "1";
                else
                    return "0";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.INFO,"验证签名失败:"+ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace + "hash:" + hash + "SIGN:" + signature + "publicKey:" + publicKey);
               return "0";
            }
        }


        public override String DataVerifyOnServer(String hash, String signature, String elcert)
        {
            try
            {
                // Unlike the other token methods, this one creates the COM object on demand from
                // the same CLSID setting, so it can run without a prior `CAInit` or after
                // `CAClose`.
                if (oEpTokenObj == null)
                {
                    var t = System.Type.GetTypeFromCLSID(new Guid(ClassUtil.GetValue("fjkCAObject")));
                    oEpTokenObj = Activator.CreateInstance(t);
                }
                // The COM result is compared as text with "0"; the mapping below is the reverse of
                // the one in `DataVerify`.
                String isSucess = oEpTokenObj.GetType().InvokeMember("DataVerify",
                                                 BindingFlags.InvokeMethod, null, oEpTokenObj, new Object[] { hash, elcert }).ToString();
                if (isSucess == "0")
                    return "0"; //错误代码
                else
                    return "1";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.INFO,"验证数字签名失败:"+ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
              return "1";
            }
        }

        /// <summary>
        /// 获取证书加密
        /// </summary>
        /// <returns></returns>
        public override String GetCertEncrypt()
        {
            try
            {
                // Returns the encryption certificate exactly as the COM `GetEncipherCert` gives
                // it, or "" on any failure.
                Object oRet = oEpTokenObj.GetType().InvokeMember("GetEncipherCert",
                                                   BindingFlags.InvokeMethod, null, oEpTokenObj, null);
                return oRet.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.INFO,"获取证书加密:"+ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 加密会话密钥
        /// </summary>
        /// <param name="fpath"></param>
        /// <param name="publicKey"></param>
        /// <returns></returns>
        public override String GetEncryptSK(String fpath, String publicKey)
        {
            // `publicKey` is treated as a file path when a file with that name exists; otherwise
            // the method skips the certificate step and calls `Encrypt` with mode 1.
            if (System.IO.File.Exists(publicKey))
            {
                ShowLog("加密文件");

                // The file content is reduced to one line by removing "\n" and space characters
                // before it is handed to `SetEncipherCert`.
                publicKey = File.ReadAllText(publicKey).Replace("\n", "").Replace(" ", "");
                publicKey = publicKey.Replace("-----BEGIN CERTIFICATE-----", "");
                publicKey = publicKey.Replace("-----END CERTIFICATE-----", "");
                try
                {
                    // `SetEncipherCert` receives an empty first argument and the cleaned
                    // certificate text; only a return value of 0 lets the method go on to
                    // `Encrypt` with mode 2.
                    Object oRet = oEpTokenObj.GetType().InvokeMember("SetEncipherCert",
                                                      BindingFlags.InvokeMethod, null, oEpTokenObj, new Object[] { "", publicKey });
                    int isSucess = Convert.ToInt32(oRet);
                    if (isSucess == 0)
                    {
                        Object oScript = oEpTokenObj.GetType().InvokeMember("Encrypt",
                                                          BindingFlags.InvokeMethod, null, oEpTokenObj, new Object[] { fpath, 2 });
                        return oScript.ToString();
                    }
                    // A non-zero result from `SetEncipherCert` gives "" without logging, which
                    // callers cannot tell apart from a caught exception.
                    return "";
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.INFO, "GetEncryptSK" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                    return "";
                }

            }
            else
            {
                ShowLog("解密密文件");

                try
                {
                    // Same COM `Encrypt` call as above, but with mode 1 and no encryption
                    // certificate set first.
                    Object oScript = oEpTokenObj.GetType().InvokeMember("Encrypt",
                                                      BindingFlags.InvokeMethod, null, oEpTokenObj, new Object[] { fpath, 1 });
                    return oScript.ToString();

                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.INFO, "GetEncryptSK" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public override String GetDecryptSK(String path)
        {
            try
            {
                // Passes the path unchanged to the COM `Decrypt` and returns its result as a
                // string.
                Object oRet = oEpTokenObj.GetType().InvokeMember("Decrypt",
                                                   BindingFlags.InvokeMethod, null, oEpTokenObj, new Object[] { path });
                return oRet.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.INFO,"解密失败:"+ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 客户端JS
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientJS()
        {
            // The generated script contains bare `return` statements, so it only runs when the
            // caller places it inside a JavaScript function body.
            System.Text.StringBuilder script = new System.Text.StringBuilder();

            // `UseCustomLayOut` chooses the page structure: the custom branch reads inputs inside
            // the frame "objFrame" and writes to `form1.__zy_posttxt`, while the other branch uses
            // page-level elements.
            if (UseCustomLayOut)
            {
                script.AppendLine(" var objCert; ") ;
                script.AppendLine(" try{ ") ;
                script.AppendLine(" 	objCert = new ActiveXObject(\"EPClient.EpClientCtrl\"); ") ;
                script.AppendLine(" 	//检查证书 ") ;
                // In the script, `CertInit` is read as a property, and any value other than 0
                // counts as failure, the same convention the server-side `CertInit` applies.
                script.AppendLine(" 	if(objCert.CertInit != 0) ") ;
                script.AppendLine(" 	{ ") ;
                script.AppendLine(" 		document.frames(\"objFrame\").document.getElementById(\"tipMsg\").innerHTML = \"证书初始化失败\"; ") ;
                script.AppendLine(" 		return; ") ;
                script.AppendLine(" 	} ") ;
                script.AppendLine(" 	//登陆系统 ") ;
                script.AppendLine(" 	var rpt = document.frames(\"objFrame\").document.getElementById(\"posttxt\").value; ") ;
                script.AppendLine(" 	var keystore = document.frames(\"objFrame\").document.getElementById(\"_zy_keystore\").value; ") ;
                // The client signs the posted text with the control and stores the resulting value
                // in the form field for submission.
                script.AppendLine(" 	var pkcs7 = objCert.SignData(rpt); ") ;
                script.AppendLine(" 	var signstr = objCert.GetCertSN() + \"$\" + objCert.GetCertUnitName() + \"$\" + rpt  + \"$\" + keystore ") ;
                script.AppendLine(" 	document.form1.__zy_posttxt.value = pkcs7; ") ;
                script.AppendLine(" 	return; ") ;
                script.AppendLine(" } catch (e) { ") ;
                // Any exception in the block, including a failure to create the ActiveX object,
                // leads to the same "certificate software not installed" alert.
                script.AppendLine(" 		alert('未安装证书管理软件,请安装证书管理软件后重新登陆系统！'); ") ;
                script.AppendLine(" 	 return; ") ;
                script.AppendLine(" } ") ;
            }
            else
            {
                script.AppendLine(" var objCert; ");
                script.AppendLine(" try{ ");
                // Looks the control up by the id `objWebCertCtl`, which is the id that
                // `EpClientObj` gives the object tag it emits.
                script.AppendLine(" 	objCert = document.getElementById(\"objWebCertCtl\"); ");
                script.AppendLine(" 	//检查证书 ");
                script.AppendLine(" 	if(objCert.CertInit != 0) ");
                script.AppendLine(" 	{ ");
                script.AppendLine(" 		alert(\"证书初始化失败\"); ");
                script.AppendLine(" 		return; ");
                script.AppendLine(" 	} ");
                script.AppendLine(" 	//登陆系统= ");
                script.AppendLine(" 	var rpt = document.getElementById(\"_zy_posttxt\").value; ");
                script.AppendLine(" 	var keystore = document.getElementById(\"_zy_keystore\").value; ");
                script.AppendLine(" 	var pkcs7 = objCert.SignData(rpt); ");
                script.AppendLine(" 	var signstr = objCert.GetCertSN() + \"$\" + objCert.GetCertUnitName() + \"$\" + rpt  + \"$\" + keystore ");
                script.AppendLine(" 	document.getElementById(\"postText\").value=pkcs7; ");
                script.AppendLine(" 	return; ");
                script.AppendLine(" } catch (e) { ");
                script.AppendLine(" 		alert('未安装证书管理软件,请安装证书管理软件后重新登陆系统！'); ");
                script.AppendLine(" 	 return; ");
                script.AppendLine(" } ");
            }

            return script;
        }

        /// <summary>
        /// 客户端JS-LODOP
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder html = new System.Text.StringBuilder();

            // The `<object>` tag loads the client control with zero size; its id must stay equal
            // to the id used by the non-custom branch of `EpClientJS`.
            html.AppendLine("<object classid=\"clsid:CE4783CD-E6A5-4EBD-80D5-B2166781A8B2\" width=0 height=0 id=\"objWebCertCtl\"></object>");
            // Binds the window `onload` event to a page-level `VerifyCertificate()` call, so the
            // page must define that function.
            html.AppendLine(" <SCRIPT language=\"javascript\" for=\"window\" event=\"onload\">VerifyCertificate();</SCRIPT>");

            return html;
        }

        /// <summary>
        /// 客户端JS-LODOP
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            // This provider has no extra script for this hook and returns an empty builder rather
            // than null.
            System.Text.StringBuilder script = new System.Text.StringBuilder();

            return script;
        }


        public override String EpClientAxdName()
        {
            // Returns an empty name, so this provider does not name any client control through
            // this hook.
            return "";
        }

        /// <summary>
        /// 证书类型(01表示CFCA，02表示安证通，10表示CTCA,06表示SZCA)
        /// </summary>
        /// <returns></returns>
        public override String ZhengShuType()
        {
            return "10";
        }

        /// <summary>
        /// 验证证书登录密码
        /// </summary>
        /// <param name="PIN"></param>
        /// <returns>1:输入旧密码可正常访问进入系统;2:密码验证失败;3:被锁</returns>
        public override int CheckUserPin(string PIN)
        {
            // Returns 2 for every input, which the documented code list defines as a password
            // check failure; the PIN is never passed to the token.
            return 2;
        }

        /// <summary>
        /// 获取证书类型
        /// </summary>
        /// <returns>1支持西势办2不支持</returns>
        public override int GetCerType()
        {
            // Returns the constant 1 for every call, which is "supported" in the documented return
            // codes.
            return 1;
        }

    }
}
