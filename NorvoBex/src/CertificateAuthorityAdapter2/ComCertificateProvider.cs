/*
 * Adapts a COM certificate component to the NorvoBex.CommonCA contract, calling every certificate,
 * signing, encryption and decryption operation by name through late-bound InvokeMember calls. It
 * also supplies HTML and JavaScript fragments for the web client, plus PIN and device-serial
 * checks that host ActiveX controls on an unseen Form. CAInit must run first: it creates the COM
 * instance kept in aStore, which the other COM-backed methods use, and CAClose releases it. The
 * useDC and datacarry fields are shared state. CAInit and CAClose reset them, and CertInit,
 * SignData and the session-key methods fill them lazily. Most methods log failures and return "",
 * 0 or the failure constant, but the two device-number methods rethrow.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using NorvoBex;
using System.Windows.Forms;
using System.Configuration;
using AxIWEBOALib;
using AxOCXTOCHENLib;
using System.Diagnostics;
using System.Management;
using Microsoft.Win32;

namespace CertificateAuthorityAdapter2
{
    internal class ComCertificateProvider : NorvoBex.CommonCA
    {
        #region 变量声明
        /// <summary>
        /// Returned as-is by GetProgID. CAInit does not use these ProgIDs; it creates the COM
        /// object from a fixed CLSID.
        /// </summary>
        string[] progIds = { "TsmSafeEng.SafSvrProvider", "CMCC.SafSvrProvider" };
        /// <summary>
        /// Cached Boolean result of DeviceConnect501. Once it is true, CertInit and SignData skip
        /// the connect call. Only CAInit and CAClose set it back to false.
        /// </summary>
        bool useDC = false;
        /// <summary>
        /// Holds the last string returned by DataCarry, or by CertInit in GetEncryptSK. CertInit
        /// fetches it only while it is empty, while GetEncryptSK and GetDecryptSK overwrite it on
        /// every call.
        /// </summary>
        string datacarry = "";
        /// <summary>
        /// Late-bound COM instance, null before CAInit succeeds and after CAClose. While it is
        /// null, every aStore call throws inside a try block, so those methods log the error and
        /// return their fallback value.
        /// </summary>
        object aStore = null;
        #endregion

        // 标识王
        #region 
        /// <summary>
        /// 标识王 设备类型 8-2
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            return 209;
        }
        /// <summary>
        /// 标识王 ProgId
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            return progIds;
        }
        /// <summary>
        /// 标识王 CAInit
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public override int CAInit(int d)
        {
            try
            {

                // Resets the cached flags before creating a new instance, so a re-initialisation
                // does not keep the previous object's connection result or carried data.
                useDC = false;
                datacarry = "";
                Type t;
                String pId = "{4B8486F9-F89C-4FE3-9F4F-1E3E2FB75BA1}";
                Guid clsId = new Guid(pId);
                // If the CLSID is not registered, CreateInstance throws; the catch block logs the
                // error and CAInit returns 0 instead of 1.
                t = Type.GetTypeFromCLSID(clsId);
                aStore = Activator.CreateInstance(t);
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "标识王 初始化错误:" + ex.Message + Environment.NewLine + "在ACSesDotNetk.cs文件第" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 标识王 CAClose
        /// </summary>
        public override void CAClose()
        {
            aStore = null;
            useDC = false;
            datacarry = "";
        }
        /// <summary>
        /// 标识王 CertInit  选择证书
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        /// <param name="i"></param>
        /// <returns></returns>
        public override int CertInit(int d, string e, string i)
        {
            try
            {
                // Parameters d, e and i are ignored. SelectCert is always called with the same
                // fixed string argument.
                aStore.GetType().InvokeMember("SelectCert", System.Reflection.BindingFlags.InvokeMethod, null, aStore, new object[] { "203.0.113.10" });
                if (!useDC)
                {
                    // Convert.ToBoolean turns a COM bool, a nonzero number, or the text "True"
                    // into true, and a null result into false. Any other string throws
                    // FormatException, which ends in a return of 0.
                    useDC = Convert.ToBoolean(aStore.GetType().InvokeMember("DeviceConnect501", System.Reflection.BindingFlags.InvokeMethod, null, aStore, new object[] { "", "", "" }));
                }
                // DataCarry runs only when no value is cached yet, so repeated CertInit calls
                // reuse the first non-empty result.
                if (string.IsNullOrEmpty(datacarry))
                {
                    datacarry = aStore.GetType().InvokeMember("DataCarry", System.Reflection.BindingFlags.InvokeMethod, null, aStore, new object[] { "", "", "" }).ToString();
                }
                // The result depends only on the cached connection flag. For example, if the first
                // call connects, it returns 1, and later calls skip DeviceConnect501 and still
                // return 1.
                return useDC ? 1 : 0;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "标识王 选择证书错误:" + ex.Message + Environment.NewLine + "在ACSesDotNetk.cs文件第" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 标识王 证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // GetCertInfo501 takes a string selector. This file passes "1", "2", "3", "5" and
                // one dotted identifier string. A null result makes ToString throw, which is
                // caught and turned into "".
                object certresult = aStore.GetType().InvokeMember("GetCertInfo501", System.Reflection.BindingFlags.InvokeMethod, null, aStore, new object[] { "1" });
                if (!string.IsNullOrEmpty(certresult.ToString()))
                {
                    return certresult.ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "标识王 获取证书序列号错误:" + ex.Message + Environment.NewLine + "在ACSesDotNetk.cs文件第" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 标识王 单位名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                // Keeps the text after the first '@' up to the next '|'. For example, "x@y|z"
                // gives "y". With no '@', index [1] is out of range, and the caught exception
                // yields "".
                return aStore.GetType().InvokeMember("GetCertInfo501", System.Reflection.BindingFlags.InvokeMethod, null, aStore, new object[] { "2" }).ToString().Split('@')[1].Split('|')[0].ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "标识王 获取单位名称错误:" + ex.Message + Environment.NewLine + "在ACSesDotNetk.cs文件第" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 标识王 有效性
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                // Returns the raw selector "3" text with no parsing.
                return aStore.GetType().InvokeMember("GetCertInfo501", System.Reflection.BindingFlags.InvokeMethod, null, aStore, new object[] { "3" }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "标识王 获取有效性错误:" + ex.Message + Environment.NewLine + "在ACSesDotNetk.cs文件第" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 标识王 dn
        /// </summary>
        /// <param name="as3"></param>
        /// <returns></returns>
        public override string GetCertDN(string as3)
        {
            try
            {
                // The as3 argument is not used; the selector is always the same fixed identifier
                // string.
                return aStore.GetType().InvokeMember("GetCertInfo501", System.Reflection.BindingFlags.InvokeMethod, null, aStore, new object[] { "2.16.840.1.113730.1.1" }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "标识王 获取dn错误:" + ex.Message + Environment.NewLine + "在ACSesDotNetk.cs文件第" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 标识王 中文
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                return aStore.GetType().InvokeMember("GetCertInfo501", System.Reflection.BindingFlags.InvokeMethod, null, aStore, new object[] { "5" }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "标识王 获取中文错误:" + ex.Message + Environment.NewLine + "在ACSesDotNetk.cs文件第" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 标识王 签名数据
        /// </summary>
        /// <param name="i"></param>
        /// <param name="i2"></param>
        /// <returns></returns>
        public override string SignData(string i, short i2)
        {
            try
            {
                // Connects here too if needed, so signing attempts a device connection even when
                // CertInit never ran. DataSignat is still called if the connection result is
                // false.
                if (!useDC)
                {
                    useDC = Convert.ToBoolean(aStore.GetType().InvokeMember("DeviceConnect501", System.Reflection.BindingFlags.InvokeMethod, null, aStore, new object[] { "", "", "" }));
                }
                // The i2 argument is ignored. Signing always passes the fixed algorithm text
                // "SHA1WithRSA" and the flag true, and returns the COM result as a string.
                return aStore.GetType().InvokeMember("DataSignat", System.Reflection.BindingFlags.InvokeMethod, null, aStore, new object[] { i, "SHA1WithRSA", true }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "标识王 签名数据错误:" + ex.Message + Environment.NewLine + "在ACSesDotNetk.cs文件第" + ex.StackTrace + "要签名的字符串:" + i);
                return "";
            }
        }
        /// <summary>
        /// 标识王 验证签名
        /// </summary>
        /// <param name="as1"></param>
        /// <param name="as2"></param>
        /// <param name="as3"></param>
        /// <param name="i2"></param>
        /// <param name="as4"></param>
        /// <param name="i3"></param>
        /// <param name="i4"></param>
        /// <returns></returns>
        public override string DataVerify(string as1, string as2, string as3, short i2, string as4, short i3, short i4)
        {
            try
            {
                // Only as3 reaches VerifyCert501, with an empty second argument; as1, as2, i2,
                // as4, i3 and i4 are unused. True maps to CABase.zqsz3z, while false or any
                // exception maps to CABase.yzsb4z.
                if (Convert.ToBoolean(aStore.GetType().InvokeMember("VerifyCert501", System.Reflection.BindingFlags.InvokeMethod, null, aStore, new object[] { as3, "" })))
                {
                    return CABase.zqsz3z; //"验证成功";
                }
                else
                {
                    return CABase.yzsb4z; //"验证失败";
                }

            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "标识王 验证签名错误:" + ex.Message + Environment.NewLine + "在ACSesDotNetk.cs文件第" + ex.StackTrace + "as1=" + as1 + ";as2=" + as2 + ";as3=" + as3);
                return CABase.yzsb4z; //"验证失败";
            }
        }
        /// <summary>
        /// 标识王 验证签名_on_server
        /// </summary>
        /// <param name="as1"></param>
        /// <param name="as2"></param>
        /// <param name="as3"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string as1, string as2, string as3)
        {
            // Makes no COM call and returns CABase.yzsb4z for every input.
            return CABase.yzsb4z;
        }

        /// <summary>
        /// 标识王 加密AES密钥_1 此方法只用来加密本地AES密钥,服务器AES密钥不能用证书加密，此功能加密后的密钥不能在服务器端使用
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Uses the same selector "5" as GetCertConext, so both methods return the same
                // text for the same certificate.
                return aStore.GetType().InvokeMember("GetCertInfo501", System.Reflection.BindingFlags.InvokeMethod, null, aStore, new object[] { "5" }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "标识王 获取密钥错误:" + ex.Message + Environment.NewLine + "在ACSesDotNetk.cs文件第" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 标识王 加密AES密钥_2 
        /// </summary>
        /// <param name="AesKey"></param>
        /// <param name="AesKeyPath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string AesKey, string AesKeyPath)
        {
            string encAESKEY;
            // Chooses the certificate source. If the file exists, its contents are passed to the
            // COM CertInit; otherwise DataCarry is called. Both branches then call DataEncrypt
            // with "AES".
            if (File.Exists(AesKeyPath))
            {
                ShowLog("加密服务器会话密钥!");
                // Strips the BEGIN/END ENCRYPT CERTIFICATE markers, and the next two lines strip
                // CR and LF. For example, "-----BEGIN ENCRYPT CERTIFICATE-----\r\nABC\r\n-----END
                // ENCRYPT CERTIFICATE-----" becomes "ABC".
                string AesKeyCert = File.ReadAllText(AesKeyPath).Replace("-----BEGIN ENCRYPT CERTIFICATE-----", "").Replace("-----END ENCRYPT CERTIFICATE-----", ""); ;
                AesKeyCert = AesKeyCert.Replace("\r", "");
                AesKeyCert = AesKeyCert.Replace("\n", "");
                try
                {
                    // The CertInit result overwrites datacarry before DataEncrypt runs; the same
                    // call order is kept in the else branch with DataCarry.
                    datacarry = aStore.GetType().InvokeMember("CertInit", System.Reflection.BindingFlags.InvokeMethod, null, aStore, new object[] { AesKeyCert, "" }).ToString();
                    encAESKEY = aStore.GetType().InvokeMember("DataEncrypt", System.Reflection.BindingFlags.InvokeMethod, null, aStore, new object[] { AesKey, "AES" }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, "标识王 加密会话密钥错误:" + ex.Message + Environment.NewLine + "在ACSesDotNetk.cs文件第" + ex.StackTrace);
                    encAESKEY = "";
                }
            }
            else
            {
                // A missing key file is not treated as an error; encryption falls back to the
                // DataCarry path.
                ShowLog("未检测到服务器会话密钥文件!");
                try
                {
                    datacarry = aStore.GetType().InvokeMember("DataCarry", System.Reflection.BindingFlags.InvokeMethod, null, aStore, new object[] { "", "", "" }).ToString();
                    encAESKEY = aStore.GetType().InvokeMember("DataEncrypt", System.Reflection.BindingFlags.InvokeMethod, null, aStore, new object[] { AesKey, "AES" }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, "标识王 加密会话密钥错误:" + ex.Message + Environment.NewLine + "在ACSesDotNetk.cs文件第" + ex.StackTrace);
                    encAESKEY = "";
                }
            }
            // Holds the encrypted text, or "" if either COM call in the chosen branch failed.
            return encAESKEY;
        }
        /// <summary>
        /// 标识王 解密AESKEY
        /// </summary>
        /// <param name="AesKeyDecrypt"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string AesKeyDecrypt)
        {
            try
            {
                // Calls DataCarry and refreshes datacarry before DataDecrypt, matching the order
                // used when encrypting without a key file. Any failure returns "".
                datacarry = aStore.GetType().InvokeMember("DataCarry", System.Reflection.BindingFlags.InvokeMethod, null, aStore, new object[] { "", "", "" }).ToString();
                return aStore.GetType().InvokeMember("DataDecrypt", System.Reflection.BindingFlags.InvokeMethod, null, aStore, new object[] { AesKeyDecrypt, "" }).ToString(); 
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "标识王 解密会话密钥错误:" + e.Message + Environment.NewLine + "在ACSesDotNetk.cs文件第" + e.StackTrace);
                return "";
            }
        }
        #endregion


        #region 客户端JS
        /// <summary>
        /// web签章时客户端加载的js
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            StringBuilder strbuild = new StringBuilder();
            // If the ManagerServerAddress setting is missing, the null value concatenates as an
            // empty string, so the script src values become paths like "/Js/Names.J".
            string servAddress = ConfigurationManager.AppSettings["ManagerServerAddress"];
            strbuild.AppendLine(@"<SCRIPT type='text/javascript' src='" + servAddress + @"/Js/Names.J'></SCRIPT>");
            strbuild.AppendLine(@"<SCRIPT type='text/javascript' src='" + servAddress + @"/Js/Global.J'></SCRIPT>");
            strbuild.AppendLine(@"<SCRIPT type='text/javascript' src='" + servAddress + @"/Js/Base64.J'></SCRIPT>");
            strbuild.AppendLine(@"<SCRIPT type='text/javascript' src='" + servAddress + @"/Js/CertRead.J'></SCRIPT>");
            strbuild.AppendLine(@"<SCRIPT type='text/javascript' src='" + servAddress + @"/Js/WebClientObLink.J'></SCRIPT>");
            strbuild.AppendLine(@"<SCRIPT  type='text/javascript'>");
            // Emits MoveSignature and SetDocEditObjVisible as functions with empty bodies.
            strbuild.AppendLine(@"    function MoveSignature(){}");
            strbuild.AppendLine(@"    function SetDocEditObjVisible(bl){}");
            // The emitted handler cancels a mouseup when it comes within 200 ms of the last
            // recorded one, or when returnValue is already false, and records each timestamp. For
            // example, events at 1000 and 1150 differ by 150, so the second is cancelled.
            strbuild.AppendLine(@"    var __lastClickTime_;document.attachEvent('onmouseup',");
            strbuild.AppendLine(@"    function(){var __iv=event.srcElement.tagName.toUpperCase();");
            strbuild.AppendLine(@"    if(__lastClickTime_==undefined){__lastClickTime_=0;");
            strbuild.AppendLine(@"    }if((window.event.timeStamp-__lastClickTime_ < 200)||(window.event.returnValue==false)){");
            strbuild.AppendLine(@"    window.event.cancelBubble=true;window.event.returnValue=false;__lastClickTime_=window.event.timeStamp;");
            strbuild.AppendLine(@"    }else{__lastClickTime_=window.event.timeStamp;window.event.cancelBubble=false;}});");
            strbuild.AppendLine(@"</SCRIPT>");
            return strbuild;
        }
        /// <summary>
        /// 标识王 web 端加载html object
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder strbuild = new StringBuilder();
            // Emits a hidden OBJECT element with a fixed classid and codebase, whose id and name
            // are DocEdit.
            strbuild.AppendLine(@"<OBJECT classid=""clsid:8198B3BA-A349-442C-B55B-28C0CA323BF5"" codebase="".\DigitalSeal5.dll#version=3,0,0,3"" height=""130"" style=""visibility:hidden""");
            strbuild.AppendLine(@"id=""DocEdit"" name=""DocEdit""></OBJECT>");
            return strbuild;
        }
        public override string EpClientAxdName()
        {
            // Returns no control name for this provider.
            return "";
        }
        /// <summary>
        /// 标识王 Web签章加载的客户端JS
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder; no extra script is supplied for this case.
            return new StringBuilder();
        }
        #endregion

        #region 其他函数
        /// <summary>
        /// 标识王 印章类型 CA数字证书
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // Reports the fixed CABase.csz1z text as the seal type.
            return CABase.csz1z; //"CA数字证书";
        }
        /// <summary>
        /// 标识王 证书类型
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            return 1;
        }
        /// <summary>
        /// 标识王 需要检查
        /// </summary>
        /// <returns></returns>
        public override bool NeedRootCheck()
        {
            // Root certificate checking is reported as not needed for this provider.
            return false;
        }
        /// <summary>
        /// 标识王 校验用户PIN码
        /// </summary>
        /// <param name="userPin"></param>
        /// <returns></returns>
        public override int CheckUserPin(string userPin)
        {
            // Both references start as null so the finally block can tell which objects were
            // actually created before a failure.
            AxDocEdit am = null;
            Form af = null;
            try
            {
                am = new AxDocEdit();
                af = new Form();
                // The control is added to the form between BeginInit and EndInit, so it has a
                // container when EndInit runs and before CheckUserPin is invoked.
                am.BeginInit();
                af.Controls.Add(am);
                am.EndInit();
                // Return codes are 1 when the control reports 1, 0 for any other reply, and 2 when
                // an exception occurs.
                if (am.CheckUserPin(4, userPin, "") == 1)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "标识王 校验用户PIN码:" + ex.Message + Environment.NewLine + "在ACSesDotNetk.cs文件第" + ex.StackTrace);
                return 2;
            }
            finally
            { 
                // Runs on every path, closing the host form and disposing the control, including
                // after a successful return.
                if (af != null)
                {
                    af.Close();
                }
                if (am != null)
                {
                    am.Dispose();
                }
            }
        }
        /// <summary>
        /// 标识王 检测证书UK
        /// </summary>
        /// <returns></returns>
        public override string CheckCert()
        {
            try
            {
                // Performs no device check and returns CABase.zqsz3z.
                return CABase.zqsz3z;
            }
            catch (Exception)
            {
                return CABase.yzsb4z;
            }
        }
        /// <summary>
        /// 标识王 获取设备号(不包含加密锁) 需要Web安装文件才可使用
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            AxOcxToChen axOcxToChen1 = null;
            Form af = null;
            try
            { 
                // Hosts the AxOcxToChen control in a form using the same BeginInit, add, EndInit
                // order as CheckUserPin before ReadSerial is called.
                axOcxToChen1 = new AxOcxToChen();
                axOcxToChen1.BeginInit();
                af = new Form();
                af.Controls.Add(axOcxToChen1);
                axOcxToChen1.EndInit();
                String devicenum =  axOcxToChen1.ReadSerial(4);
                axOcxToChen1.Dispose();
                // A null serial becomes "", so callers receive either a string or an exception.
                if (devicenum == null) {
                    devicenum = "";
                }
                return devicenum;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "标识王 获取设备号(不包含加密锁)错误:" + ex.Message + Environment.NewLine + "在ACSesDotNetk.cs文件第" + ex.StackTrace);
                // Unlike most methods here, this one logs and then rethrows, so the caller must
                // handle the failure.
                throw ex;
            }
            finally
            {
                if (af != null)
                {
                    af.Close();
                }
                if (axOcxToChen1 != null)
                {
                    axOcxToChen1.Dispose();
                }
            }
        }

        /// <summary>
        /// 标识王 获取设备号(不包含锁) 
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNumWithLic(string XSLicense)
        {
            // Follows the same hosting steps as GetDeviceNum, but registers the supplied license
            // with XSAddAboutLicense before ReadSerial. Failures are rethrown without logging.
            AxOcxToChen axOcxToChen1 = null;
            try
            {
                axOcxToChen1 = new AxOcxToChen();
                axOcxToChen1.BeginInit();
                Form af = new Form();
                af.Controls.Add(axOcxToChen1);
                axOcxToChen1.EndInit();
                axOcxToChen1.XSAddAboutLicense(XSLicense);
                String devicenum = axOcxToChen1.ReadSerial(4);
                axOcxToChen1.Dispose();
                if (devicenum == null)
                {
                    devicenum = "";
                }
                return devicenum;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
            }
        }

        /// <summary>
        /// 标识王 印章信息描述
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Maps three fixed keys (ap_name, ap_html, ap_bk) to CABase message constants. A new
            // dictionary is built on every call, so callers may change it freely.
            Dictionary<string, string> dic = new Dictionary<string, string>
            {
                { "ap_name", CABase.KeyNameSZ1msg }, //"htmlelement的id或object名称",
                { "ap_html", CABase.KeyInfomsg }, //"印章详细信息",
                { "ap_bk", CABase.KeyRemarkmsg } //"印章备注"
            };
            return dic;
        }
        #endregion

    }
}
