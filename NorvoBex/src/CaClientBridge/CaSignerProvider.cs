/*
 * Adapts a USB-key signing component and a server-side verification library to the certificate
 * client base class, calling both late-bound through reflection or hosted ActiveX controls.
 * CertInit must run first: it sets product info on comInstance, reads the slot list and stores the
 * chosen slot in certificateId, which GetDecryptSK passes to the decrypt call. DataVerifyOnServer
 * instead loads a framework assembly through GetCert and reports "success" only on status 200. The
 * Ep* methods and T_SignInfo hand page markup, script lines and seal paths to the caller.
 */
using NorvoBex;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace CaClientBridge
{
    /// <summary>
    /// Methods that catch errors log them and return a sentinel ("", 0, 2 or "false") instead of
    /// throwing; GetDeviceNum is the exception, logging and then rethrowing.
    /// </summary>
    internal class CaSignerProvider : WhiteboardCert.WhiteboardCertClient
    {
        /// <summary>
        /// Returns a fixed type code; NoInlining on this and every other member keeps each method
        /// as its own frame rather than letting the JIT fold it into callers.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType() { return 186; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetProgID() { return _ProgID; }
        /// <summary>
        /// Filled once by the constructor; GetProgID hands out this same array, so a caller that
        /// writes into it changes what later calls return.
        /// </summary>
        private string[] _ProgID;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CaSignerProvider()
        {
            _ProgID = new string[] { StringTable.StringTable.GetString2(958610), StringTable.StringTable.GetString2(238364) };
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CertInit(int iEnvironment, string sTempDir, string sCAPath)
        {
            // A null result from GetSlotListStr throws on ToString and lands in the catch, so
            // CertInit then returns 0 and leaves certificateId as it was.
            try
            {
                //step 01 : 初始化标准加密库产品信息
                comInstance.GetType().InvokeMember("SetProductInf", System.Reflection.BindingFlags.InvokeMethod, null, comInstance, new object[] { "CALLETRO", "ALVORIO", "success" });

                //step 02 : 检查是否插入了USB Key
                object devSlotIndex = comInstance.GetType().InvokeMember("GetSlotListStr", System.Reflection.BindingFlags.InvokeMethod, null, comInstance, new object[] { });

                //step 03 : 检查是否插入了USB Key
                if (devSlotIndex.ToString().IndexOf("+") > 0)
                {
                    // The slot list comes back joined by "+". The first entry equal to the entry
                    // after it is taken, so "A+A+B" gives "A". If no two neighbours match, as in
                    // "A+B", the first entry is used.
                    string[] strDevs = Regex.Split(devSlotIndex.ToString(), @"\+", RegexOptions.IgnoreCase);
                    certificateId = strDevs[0];
                    // The bound Length - 1 keeps strDevs[i + 1] in range; for "A+B+B" the pair at
                    // i = 1 matches and "B" replaces the default "A", and "A+" splits into "A" and
                    // "" and keeps "A".
                    for (int i = 0; i < strDevs.Length - 1; i++)
                    {
                        if (strDevs[i] == strDevs[i + 1])
                        {
                            certificateId = strDevs[i];
                            break;
                        }
                    }
                }
                else
                {
                    // Also reached when the only '+' is at position 0, since IndexOf then returns
                    // 0, not a positive value: "+A" is stored whole as "+A".
                    certificateId = devSlotIndex.ToString();
                }
                return 1;

            }
            catch (Exception ex)
            {
                // Reports through ShowLog, as GetDecryptSK does, while the verification, PIN and
                // device methods use WriteLog.
                ShowLog("【初始化证书】 :" + ex.Message + Environment.NewLine + "【堆栈位置】 " + ex.StackTrace);
                return 0;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Type GetCert()
        {
            string folderLocation = System.Web.HttpContext.Current != null ? System.Web.HttpContext.Current.Server.MapPath("~\\bin") : Application.StartupPath; //取得程序用户目录
            Assembly ass;
            try
            {
                // The framework DLL is loaded from the web application's bin folder when hosted by
                // a web server, otherwise from the application's startup folder. A load error
                // is replaced by a fixed message, so the original exception text is not kept.
                ass = Assembly.LoadFile(folderLocation + @"\XSSignatureframework.dll"); //载入文件  
            }
            catch
            {
                throw new Exception("程序加载XSSignatureframework时错误");
            }

            // Assembly.GetType returns null instead of throwing when the name is absent, which the
            // check below turns into an exception.
            Type t = ass.GetType("XSSignature.CertOperator");

            if (t == null)
            {
                throw new Exception("未能正確加載XSSignatureframework模塊");
            }
            return t;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string sEncryptSK)
        {
            try
            {
                return comInstance.GetType().InvokeMember("JSESSAP_ANY_Base64_Decrypt", System.Reflection.BindingFlags.InvokeMethod, null, comInstance, new object[] { certificateId, sEncryptSK }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("【签名解密】 :" + ex.Message + Environment.NewLine + "【堆栈位置】 " + ex.StackTrace);
                return "";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string sData, string sSignData, string sBussnissType)
        {
            try
            {
                Type ass = GetCert();
                // CertServer must be "host:port": "certhost:9000" gives host "certhost" and port
                // 9000. A value without a colon throws IndexOutOfRangeException, a missing key
                // throws on Split, and "a:b:c" fails in ToInt32 on "b"; each ends as "false".
                string caIp = System.Configuration.ConfigurationManager.AppSettings["CertServer"];

                string sleIp = caIp.Split(':')[0];
                string sleport = caIp.Split(':')[1];

                object server;

                object demo = "";
                try
                {
                    // CreateInstance needs a public parameterless constructor on CertOperator; any
                    // failure here is replaced by a generic message.
                    demo = System.Activator.CreateInstance(ass);
                }
                catch (Exception)
                {
                    throw new Exception("生成对象库错误。");
                }

                MethodInfo method = ass.GetMethod("XSCertSnap");

                if (method == null)
                {
                    throw new Exception("生成对象库错误。");
                }
                // XSCertSnap is invoked on the same CertOperator instance that later supplies the
                // signature factory.
                server = method.Invoke(demo, new object[] { });
                // GetProperty returns null when the name is absent, so SetValue then throws and
                // the method returns "false".
                PropertyInfo sleComIp = server.GetType().GetProperty("slcomIP");
                sleComIp.SetValue(server, sleIp, null);

                PropertyInfo slePort = server.GetType().GetProperty("slport");
                slePort.SetValue(server, Convert.ToInt32(sleport), null);

                MethodInfo methodsig = ass.GetMethod("XSSignatureFactory");
                if (methodsig == null)
                {
                    throw new Exception("生成对象库错误。");
                }
                object serversig = methodsig.Invoke(demo, new object[] { });

                object verifysig = serversig.GetType().GetMethod("VerifyP7SDetached").Invoke(serversig, new object[] { sData });
                string base64sig = string.Format("{0}*1.0.0.0", verifysig.ToString().Replace("\r\n", ""));

                //==============step01验证签名有效性

                MethodInfo method3 = server.GetType().GetMethod("XS_SEV_VerifyData");
                if (method3 == null)
                {
                    throw new Exception("生成对象库错误。");
                }
                // Convert.ToInt32 turns a null result into 0, so a missing status counts as a
                // failed verification.
                if (Convert.ToInt32(method3.Invoke(server, new object[] { sSignData, sBussnissType, base64sig })) == 200)
                {
                    return "success";
                }
                else
                {
                    return "false";
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "【签名验证】 :" + ex.Message + Environment.NewLine + "【堆栈位置】 " + ex.StackTrace);
                return "false";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder sbStr = new StringBuilder();
            sbStr.AppendLine(StringTable.StringTable.GetString2(223328));
            sbStr.AppendLine(StringTable.StringTable.GetString2(1103834));
            sbStr.AppendLine(StringTable.StringTable.GetString2(1917834));
            sbStr.AppendLine(StringTable.StringTable.GetString2(230896));
            sbStr.AppendLine(StringTable.StringTable.GetString2(231552));
            sbStr.AppendLine(StringTable.StringTable.GetString2(231990));
            sbStr.AppendLine(StringTable.StringTable.GetString2(232438));
            sbStr.AppendLine(StringTable.StringTable.GetString2(1918110));
            sbStr.AppendLine(StringTable.StringTable.GetString2(1918450));
            sbStr.AppendLine(StringTable.StringTable.GetString2(1105896));
            sbStr.AppendLine(StringTable.StringTable.GetString2(234210));
            sbStr.AppendLine(StringTable.StringTable.GetString2(234820));
            sbStr.AppendLine(StringTable.StringTable.GetString2(227874));
            sbStr.AppendLine(StringTable.StringTable.GetString2(229226));
            sbStr.AppendLine(StringTable.StringTable.GetString2(229764));
            sbStr.AppendLine(StringTable.StringTable.GetString2(531150));
            sbStr.AppendLine(StringTable.StringTable.GetString2(531686));
            return sbStr;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder sbStr = new StringBuilder();
            sbStr.AppendLine(@"<object classid=""clsid:CB6E1DFB-7EC6-463B-88D8-3EDC8720C1D3"" codebase=""http://static.esign.cn:8080/publish/AnyDocActiveXUft.CAB#Version=5,2,1,4247"" viewastext id=""ocx"" name=""ocx"" height=""0"" width=""0""></object>"); 
            sbStr.AppendLine(@"<object classid=""clsid:B31B6687-84B6-4CA1-9852-EE633674DCC7"" id=""regex"" name=""regex"" viewastext></object>");
            return sbStr;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sbStr = new StringBuilder();
            return sbStr;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ZhengShuType() { return "hebca"; }
        #region
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string sPasswd)
        {
            AxIWEBOALib.AxDocEdit m_zcamanger = null;

            try
            {
                m_zcamanger = new AxIWEBOALib.AxDocEdit();
                System.Windows.Forms.Form form = new System.Windows.Forms.Form();
                m_zcamanger.BeginInit();
                form.Controls.Add(m_zcamanger);
                m_zcamanger.EndInit();
                if (m_zcamanger.CheckUserPin(16, sPasswd, "") == 1)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "【验证PIN】 :" + ex.Message + Environment.NewLine + "【堆栈位置】 " + ex.StackTrace);
                return 2;
            }
            finally
            {
                // Runs on every path, including after the returns inside the try, so the control
                // is released whatever the outcome.
                if (m_zcamanger != null)
                {
                    m_zcamanger.Dispose();
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            // Hosts the PDF control the same way as CheckUserPin and reads its key ID; a null key
            // ID is returned as "".
            AxAnyPDFActiveXLib.AxAnyPDFActiveX m_zcamanger = new AxAnyPDFActiveXLib.AxAnyPDFActiveX();
            try
            {
                m_zcamanger.BeginInit();
                System.Windows.Forms.Form form = new System.Windows.Forms.Form();
                form.Controls.Add(m_zcamanger);
                m_zcamanger.EndInit();
                string keyid = m_zcamanger.GetKeyID();
                m_zcamanger.Dispose();
                if (string.IsNullOrEmpty(keyid))
                {
                    return "";
                }
                return keyid;
            }
            catch (Exception ex)
            {
                // Unlike the other methods, the error is logged and then passed on to the caller
                // instead of being turned into a sentinel value.
                WriteLog(CABase.LogLevel.Error, "【获取序列号】 :" + ex.Message + Environment.NewLine + "【堆栈位置】 " + ex.StackTrace);
                throw ex;
            }
            finally
            {
                if (m_zcamanger != null)
                {
                    m_zcamanger.Dispose();
                }
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> dictSealPic = new Dictionary<string, string>()
            {
                { "OfficialSealPath", StringTable.StringTable.GetString2(122920) },
                { "PersonSealPath", StringTable.StringTable.GetString2(1919172) },
                { "LawPersonSealPath", StringTable.StringTable.GetString2(1921416) }
            };
            return dictSealPic;
        }
        #endregion

    }
}
