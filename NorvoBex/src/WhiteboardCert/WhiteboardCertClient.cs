/*
 * Implements a certificate provider whose client side is driven by generated page script and
 * ActiveX controls, and whose server side verifies signatures through a library loaded by
 * reflection. Server verification loads the library's service type, reads a host and port from
 * appSettings, creates a client through Init, derives a hash algorithm from the signed code, and
 * accepts only a status of 200. Decryption is late-bound through the inherited COM instance. The
 * PIN and device-number checks host ActiveX controls in Windows Forms objects. Failures are logged
 * and turned into sentinel results ("", "0" or 2) rather than thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NorvoBex;
using System.Windows.Forms;
using System.Reflection;
using System.Configuration;

namespace WhiteboardCert
{
    /// <summary>
    /// 8.0证书的白板客户端
    /// </summary>
    class WhiteboardCertClient : CaProviders.ComCertificateProvider
    {

        /// <summary>
        /// Filled once by the constructor with two entries taken from the string table. GetProgID
        /// hands out this same array, so a caller that changes it changes what later callers see.
        /// </summary>
        string[] progID;

        public WhiteboardCertClient()
        {
            progID = new string[] { StringTable.StringTable.GetString2(958610), StringTable.StringTable.GetString2(238364) };
        }

        /// <summary>
        /// 1. 签名类型
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            return 51; //CA方式 8.0证书
        }

        public override string[] GetProgID()
        {
            return progID;
        }

        /// <summary>
        /// 获取白板服务对象
        /// </summary>
        /// <returns></returns>
        private Type getServiceType()
        {
            // HttpContext.Current is non-null only while serving an ASP.NET request, so a web host
            // resolves the virtual bin folder to a physical path, and any other host uses the
            // executable's start-up folder.
            string appPath = System.Web.HttpContext.Current != null ? System.Web.HttpContext.Current.Server.MapPath("~\\bin") : System.Windows.Forms.Application.StartupPath;

            Assembly ass = null;

            try
            {
                // The library is loaded from the web application's bin folder when hosted by a
                // web server, otherwise from the application start-up folder. Any load
                // failure is reported with the same message, and the original exception is
                // dropped.
                ass = Assembly.LoadFile(appPath + "\\HebcaSvsClient.dll");
            }
            catch
            {
                throw new Exception("加载服务失败。");
            }

            // Assembly.GetType returns null rather than throwing when the name is absent, which is
            // why the result is checked before use.
            Type t = ass.GetType("HebcaSvsClient.HebcaSVSService");
            if (null == t)
            {
                throw new Exception("“加载HebcaSvsClient.HebcaSVSService类失败。");
            }

            return t;
        }

        /// <summary>
        /// Calls DecryptData by late binding on the inherited COM instance, passing the inherited
        /// certificate id and the code. A null result fails at ToString and lands in the catch.
        /// Every failure is shown through ShowLog and returns "", so callers cannot tell a failure
        /// from an empty result.
        /// </summary>
        public override string GetDecryptSK(string code)
        {
            object ret = null;
            try
            {
                ret = comInstance.GetType().InvokeMember("DecryptData", BindingFlags.InvokeMethod, null, comInstance, new object[] { certificateId, code });

                return ret.ToString();
            }
            catch (System.Exception e)
            {
                this.ShowLog("GetDecryptSK错误：" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);

                return "";
            }
        }


        /// <summary>
        /// 8. 服务端验签
        /// </summary>
        public override string DataVerifyOnServer(string code, string theData, string dataHash)
        {
            try
            {
                Type t = getServiceType();

                // The setting must have the form host:port. For "svshost:9000", ip is "svshost"
                // and port is "9000". A missing setting or one with no colon throws, and the outer
                // catch turns that into "0".
                string ServiceIpsPort = System.Configuration.ConfigurationManager.AppSettings["ServiceIpsPort"];
                string ip = ServiceIpsPort.Split(':')[0];
                string port = ServiceIpsPort.Split(':')[1];

                object svService = "";

                try
                {
                    svService = Activator.CreateInstance(t);
                }
                catch (Exception e)
                {
                    throw new Exception("创建客户端对象失败。");
                }

                // Init is called on the service object, and what it returns is the client whose
                // Addr and Port are set next. That is why Init must come before the property
                // assignments.
                MethodInfo mi2 = t.GetMethod("Init");
                if (null == mi2)
                {
                    throw new Exception("未找到类的Init方法 ");
                }

                // Port goes through Convert.ToInt32, so a non-numeric port throws a
                // FormatException here, which also ends in "0".
                object svsClient = mi2.Invoke(svService, new object[0]);
                //声明属性对象  
                svsClient.GetType().GetProperty("Addr").SetValue(svsClient, ip, null);
                //赋值  
                svsClient.GetType().GetProperty("Port").SetValue(svsClient, Convert.ToInt32(port), null);

                MethodInfo mi = t.GetMethod("NewSvsVerifyUnveiling");
                if (null == mi)
                {
                    throw new Exception("未找到类的NewSvsVerifyUnveiling方法");
                }

                // The verifier object's New method receives the signed code. Its result, with the
                // "HASH_ALG_" prefix removed, becomes the algorithm argument. For example,
                // "HASH_ALG_SHA1" becomes "Algorithm=SHA1".
                object svsVerifyUnveiling = mi.Invoke(svService, new object[0]);

                object m = svsVerifyUnveiling.GetType().GetMethod("New").Invoke(svsVerifyUnveiling, new object[] { code });

                string hashAlg = string.Format("Algorithm={0}", m.ToString().Replace("HASH_ALG_", ""));

                // The verify method is looked up on the client returned by Init, not on the
                // service type. Its integer result must equal 200 for "1" to be returned. Any
                // other value gives "0".
                MethodInfo mi3 = svsClient.GetType().GetMethod("SvsVerifyUnveiling");
                if (null == mi3)
                {
                    throw new Exception("类Init验证不存在 ");
                }

                //调用验证方法
                if (Convert.ToInt32(mi3.Invoke(svsClient, new object[3] { theData, dataHash, hashAlg })) == 200)
                    return "1";
                else
                    return "0";
            }
            catch (Exception e)
            {
                // Any exception in the chain is logged and also yields "0", the same value as a
                // rejected signature.
                WriteLog(LogLevel.Error, "DataVerifyOnServer错误：" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
                return "0";
            }
        }

        /// <summary>
        /// 4.生成签章用的js代码.
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Builds the page script returned to the caller. Both branches start with the same
            // three status constants and end with the same five string-table lines. Only the
            // middle lines differ, chosen by UseCustomLayOut.
            StringBuilder sb = new StringBuilder();

            if (this.UseCustomLayOut)
            {
                sb.AppendLine("var OBJECT_InValidCertificate = -3;");
                sb.AppendLine("var OBJECT_DeviceRemove = -2;");
                sb.AppendLine("var OBJECT_ExceptionUnknown = -1;");
                sb.AppendLine(StringTable.StringTable.GetString2(224164));
                sb.AppendLine(StringTable.StringTable.GetString2(224742));
                sb.AppendLine(StringTable.StringTable.GetString2(225124));
                sb.AppendLine(StringTable.StringTable.GetString2(225490));
                sb.AppendLine(StringTable.StringTable.GetString2(1924182));
                sb.AppendLine(StringTable.StringTable.GetString2(226124));
                sb.AppendLine(StringTable.StringTable.GetString2(953386));
                sb.AppendLine(StringTable.StringTable.GetString2(226956));
                sb.AppendLine(StringTable.StringTable.GetString2(227504));
                sb.AppendLine(StringTable.StringTable.GetString2(227874));
                sb.AppendLine(StringTable.StringTable.GetString2(229226));
                sb.AppendLine(StringTable.StringTable.GetString2(229764));
                sb.AppendLine(StringTable.StringTable.GetString2(531150));
                sb.AppendLine(StringTable.StringTable.GetString2(531686));
            }
            else
            {
                sb.AppendLine("var OBJECT_InValidCertificate = -3;");
                sb.AppendLine("var OBJECT_DeviceRemove = -2;");
                sb.AppendLine("var OBJECT_ExceptionUnknown = -1;");
                sb.AppendLine(StringTable.StringTable.GetString2(230896));
                sb.AppendLine(StringTable.StringTable.GetString2(231552));
                sb.AppendLine(StringTable.StringTable.GetString2(231990));
                sb.AppendLine(StringTable.StringTable.GetString2(232438));
                sb.AppendLine(StringTable.StringTable.GetString2(1918110));
                sb.AppendLine(StringTable.StringTable.GetString2(233238));
                sb.AppendLine(StringTable.StringTable.GetString2(1924434));
                sb.AppendLine(StringTable.StringTable.GetString2(234210));
                sb.AppendLine(StringTable.StringTable.GetString2(234820));
                sb.AppendLine(StringTable.StringTable.GetString2(227874));
                sb.AppendLine(StringTable.StringTable.GetString2(229226));
                sb.AppendLine(StringTable.StringTable.GetString2(229764));
                sb.AppendLine(StringTable.StringTable.GetString2(531150));
                sb.AppendLine(StringTable.StringTable.GetString2(531686));
            }
            return sb;
        }

        /// <summary>
        /// 5.生成OBJECT对象.
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();

            // Zero width and height keep the object tag invisible on the page. The line after it
            // comes from the string table.
            sb.AppendLine("<OBJECT id=\"simpleskfocx\" classid=\"clsid:DF995947-5702-4655-8BBF-B353B429D3C2\" codeBase=\"IOTS2.cab#Version=1.0.0.6\" width=\"0\" height=\"0\" VIEWASTEXT ></OBJECT>");
            sb.AppendLine(StringTable.StringTable.GetString2(152290));

            return sb;
        }

        /// <summary>
        /// No axd name is used by this provider, so the empty string is returned.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// 生成在前台加载的js
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder rather than null, so callers can append to it or read it
            // without a null check.
            StringBuilder sb = new StringBuilder();
            return sb;
        }

        /// <summary>
        /// 获取证书类型
        /// </summary>
        public override string ZhengShuType()
        {
            return "RSA";
        }

        /// <summary>
        /// 校验用户PIN码
        /// </summary>
        public override int CheckUserPin(string PinCode)
        {
            try
            {
                // Creates the control and parents it to a new form between BeginInit and EndInit,
                // the same initialization order the designer code uses, before calling its method.
                // The result is three-state: 1 when the control's check returns 1, 0 for any other
                // value, and 2 when an exception is thrown.
                AxIWEBOALib.AxDocEdit axdocedit = new AxIWEBOALib.AxDocEdit();
                System.Windows.Forms.Form baib = new Form();
                axdocedit.BeginInit();
                baib.Controls.Add(axdocedit);
                axdocedit.EndInit();
                if (axdocedit.CheckUserPin(16, PinCode, "") == 1)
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
                this.WriteLog(LogLevel.Error, "CheckUserPin错误：" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);

                return 2;
            }
        }

        /// <summary>
        /// 获取设备号。未获取到返回“”
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            // Reads the key id from the control exposed by a new PdfEditorForm. The control is
            // disposed in the finally block only if it was obtained. An exception is logged and
            // gives "".
            AxiWebPDFEditorLib.AxiWebPDFEditor axPdf = null;
            PdfEditorUi.PdfEditorForm pdfForm = new PdfEditorUi.PdfEditorForm();
            try
            {
                axPdf = pdfForm.PdfEditorControl;
                return axPdf.GetKeyID().ToString();
            }

            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "GetDeviceNum错误：" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);

                return "";
            }
            finally
            {
                if (null != axPdf)
                {
                    axPdf.Dispose();
                }
            }

        }

        /// <summary>
        /// 对签章进行印章图片解码和留痕码获取
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Returns a new dictionary on each call, with fixed "not supported" messages under
            // SignMsg1, SignMsg2 and SignMsg5 only. Callers looking up any other key will not find
            // it.
            return new Dictionary<string, string>
            {
                {"SignMsg1","暂不支持印章留痕"},
                {"SignMsg2","暂不支持印章图片解码"},
                {"SignMsg5","暂不支持"},
            };
        }
    }
}
