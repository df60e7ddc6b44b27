/*
 * Wraps a certificate COM component behind the CommonCA contract. CAInit creates the component
 * from a CLSID and stores it in caObject. CertInit then picks one entry from the component's
 * certificate list and stores it in CertificateId. Every certificate, signing and key method calls
 * caObject by late binding (InvokeMember) with a method name from the string table, and passes
 * CertificateId. So CAInit and CertInit must succeed first; otherwise the calls throw inside their
 * try blocks and return "" or a failure value after logging. Server-side verification, the PIN
 * check and the device query build their own COM or ActiveX objects instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using NorvoBex;
using CaContracts;
using PdfViewer;
using Res = StringTable.StringTable;

namespace CertEncapsulation
{
    /// <summary>
    /// 泰乙CA证书组件
    /// </summary>
    internal class CertificateAdapter8 : NorvoBex.CommonCA
    {
        /// <summary>
        /// 初始化全局变量
        /// </summary>
        private object caObject;
        //证书标识
        public string CertificateId;
        //驱动程序信息
        private string[] progIds;

        /// <summary>
        /// GetProgID returns this two-element array, filled once here from the string table.
        /// </summary>
        public CertificateAdapter8()
        {
            progIds = new string[] { Res.GetString2(958610), Res.GetString2(238364) };
        }

        /// <summary>
        /// 数字证书类型：46 泰乙
        /// </summary>
        public override int CAType()
        {
            return 46;
        }

        /// <summary>
        /// 获取驱动程序信息： progid：证书驱动COM组件程序ID，多个以，分割，为空默认走全网通/n
        /// dllversion：当前驱动程序COM或者DLL MD5码,为空时默认是MD5,
        /// dllurl：代表远程驱动下载地址，为空时默认走全网通/n
        /// dllfile:代表本司驱动程序名称
        /// </summary>
        public override string[] GetProgID()
        {
            // Returns the field itself, not a copy, so a caller that writes into the array changes
            // what later calls receive.
            return progIds;
        }

        /// <summary>
        /// 包括：程序初始化、CSP口令验证等
        /// 0：失败  1：成功
        /// </summary>
        /// <param name="logType">0:附加日志文件(多次运行) 1：覆盖日志文件</param>
        public override int CAInit(int logType)
        {
            // logType is not used. A malformed GUID string throws FormatException, and a class
            // that cannot be created throws at CreateInstance; both are logged and give 0, leaving
            // caObject unchanged.
            try
            {
                Type CtxType = Type.GetTypeFromCLSID(new Guid(Res.GetString2(528608)));   
                caObject = Activator.CreateInstance(CtxType);
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog(Res.GetString2(1924846) + ex.Message + Environment.NewLine + Res.GetString2(1924878) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 变量释放等动作
        /// </summary>
        public override void CAClose()
        {
            // After this, any method that uses caObject throws NullReferenceException inside its
            // try and returns its failure value until CAInit runs again.
            caObject = null;
            return;
        }

        /// <summary>
        /// 数字证书初始化
        /// 0：失败  1：成功
        /// </summary>
        /// <param name="LogType">0：附加日志文件(多次运行) 1：覆盖日志文件</param> 
        /// <param name="CAManufacturer">CA商列表</param>
        /// <param name="ServiceId">业务ID号</param>
        public override int CertInit(int LogType, string CAManufacturer, string ServiceId)
        {
            // LogType, CAManufacturer and ServiceId are not used. If CAInit did not succeed,
            // caObject is null, the first call throws, and the method returns 0 with CertificateId
            // unchanged.
            try
            {

                // The result of this three-argument call is discarded; it is always made before
                // the certificate list is read.
                caObject.GetType().InvokeMember(Res.GetString2(1103452), BindingFlags.InvokeMethod, null, caObject, new object[] { Res.GetString2(1103484), Res.GetString2(1103500), Res.GetString2(69826) });

                // The list comes back as one object and is read through ToString(); a null result
                // throws and makes the method return 0.
                object certList = caObject.GetType().InvokeMember(Res.GetString2(79576), BindingFlags.InvokeMethod, null, caObject, new object[] { });

                // IndexOf must be greater than zero, so a separator at position 0 counts as absent
                // and the whole text becomes the identifier. Regex.Split then treats the separator
                // as a case-insensitive pattern.
                if (certList.ToString().IndexOf(Res.GetString2(450380)) > 0)
                {
                    string[] strsArr = Regex.Split(certList.ToString(), Res.GetString2(450380), RegexOptions.IgnoreCase);
                    CertificateId = strsArr[0];
                    // The first entry is the default; the first pair of equal neighbours overrides
                    // it. Example with separator S: "aSbSb" splits to ["a","b","b"], the default
                    // is "a", and i=1 matches, so CertificateId becomes "b". For "aSbSc" it stays
                    // "a".
                    for (int i = 0; i < strsArr.Length - 1; i++)
                    {
                        if (strsArr[i] == strsArr[i + 1])
                        {
                            CertificateId = strsArr[i];
                            break;
                        }
                    }
                }
                else
                {
                    // Also covers an empty list, which leaves CertificateId as the empty string.
                    CertificateId = certList.ToString();
                }
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog(Res.GetString2(1924906) + ex.Message + Environment.NewLine + Res.GetString2(1924878) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取证书序列号
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                // Two steps: fetch the encoded certificate for CertificateId, then pass its text
                // with selector 2 to the parsing method. GetCertValidDate and GetCertDN use the
                // same parsing method with 18 and 32, and GetEncryptSK uses it with 3.
                object ctxEncodedCert = caObject.GetType().InvokeMember(Res.GetString2(79212), BindingFlags.InvokeMethod, null, caObject, new object[] { CertificateId });
                return caObject.GetType().InvokeMember(Res.GetString2(79282), BindingFlags.InvokeMethod, null, caObject, new object[] { ctxEncodedCert.ToString(), 2 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(Res.GetString2(1924938) + ex.Message + Environment.NewLine + Res.GetString2(1924878) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取主题可识别名称 
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                // Unlike the other field getters, this reads the value in one call from
                // CertificateId with argument 1, without fetching the encoded certificate first.
                return caObject.GetType().InvokeMember(Res.GetString2(79542), BindingFlags.InvokeMethod, null, caObject, new object[] { CertificateId, 1 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(Res.GetString2(1924974) + ex.Message + Environment.NewLine + Res.GetString2(1924878) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获得证书有效期
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                object ctxEncodedCert = caObject.GetType().InvokeMember(Res.GetString2(79212), BindingFlags.InvokeMethod, null, caObject, new object[] { CertificateId });
                return caObject.GetType().InvokeMember(Res.GetString2(79282), BindingFlags.InvokeMethod, null, caObject, new object[] { ctxEncodedCert.ToString(), 18 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(Res.GetString2(1925012) + ex.Message + Environment.NewLine + Res.GetString2(1924878) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获得证书指定DN项的值
        /// </summary>
        /// <param name="DNType">DN项字符串</param>
        public override string GetCertDN(string DNType)
        {
            try
            {
                object ctxEncodedCert = caObject.GetType().InvokeMember(Res.GetString2(79212), BindingFlags.InvokeMethod, null, caObject, new object[] { CertificateId });
                // DNType is ignored: selector 32 is always passed, so every DNType gives the same
                // result.
                return caObject.GetType().InvokeMember(Res.GetString2(79282), BindingFlags.InvokeMethod, null, caObject, new object[] { ctxEncodedCert.ToString(), 32 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(Res.GetString2(1925052) + ex.Message + Environment.NewLine + Res.GetString2(1924878) + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 获取数字证书内容
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                // Returns the same encoded certificate that GetCertSN, GetCertValidDate and
                // GetCertDN fetch as their first step.
                return caObject.GetType().InvokeMember(Res.GetString2(79212), BindingFlags.InvokeMethod, null, caObject, new object[] { CertificateId }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(Res.GetString2(1925092) + ex.Message + Environment.NewLine + Res.GetString2(1924878) + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 做P1签名
        /// </summary>
        /// <param name="SignData">源数据</param>
        /// <param name="HashAlg">签名算法，详见createsign.h</param>
        public override string SignData(string SignData, Int16 HashAlg)
        {
            try
            {
                // HashAlg is not used; only CertificateId and the source text go to the component.
                return caObject.GetType().InvokeMember(Res.GetString2(79980), BindingFlags.InvokeMethod, null, caObject, new object[] { CertificateId, SignData }).ToString();
            }
            catch (Exception ex)
            {
                // The source data is appended to the log message after the stack trace.
                ShowLog(Res.GetString2(1925134) + ex.Message + Environment.NewLine + Res.GetString2(1924878) + ex.StackTrace + Res.GetString2(94638) + SignData);
                return "";
            }
        }



        /// <summary>
        /// 验证P1签名 d：签名数据。e：待签名原文。i：签名者证书。o：hash算法。p：编码类型t：是否要验证证书。as：是否附加原文
        /// </summary>
        public override string DataVerify(string signeddata, string src, string certbase64, Int16 o, string p, Int16 t, Int16 a)
        {
            try
            {
                // The component receives src, signeddata, certbase64 in that order, which differs
                // from the parameter order; o, p, t and a are not used. A non-bool result throws
                // InvalidCastException and falls into the catch, which returns the same value as a
                // failed check.
                if ((bool)caObject.GetType().InvokeMember(Res.GetString2(80142), BindingFlags.InvokeMethod, null, caObject, new object[] { src, signeddata, certbase64 }))
                {
                    // CheckCert returns this same value.
                    return Res.GetString2(11324);
                }
                else
                {
                    return Res.GetString2(69826);
                }
            }
            catch (Exception ex)
            {
                // On error the message also carries the signature, source and certificate text.
                ShowLog(Res.GetString2(1925160) + ex.Message + Environment.NewLine + Res.GetString2(1924878) + ex.StackTrace + Res.GetString2(94760) + signeddata + Res.GetString2(94774) + src + Res.GetString2(94796) + certbase64);
                return Res.GetString2(69826);
            }
        }


        /// <summary>
        /// 服务器端验签
        /// </summary>
        /// <param name="signeddata">签名数据</param>
        /// <param name="src">原文</param>
        /// <param name="certbase64">证书</param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string signeddata, string src, string certbase64)
        {
            try
            {
                // A new, separate COM object is created on every call and is not caObject, so this
                // method does not depend on CAInit or CertInit.
                object CreateSignClient = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(Res.GetString2(1103564))));
                // Only a result of exactly 0 counts as failure; any other integer returns the
                // success value. A non-int result throws and is reported as failure.
                if ((int)CreateSignClient.GetType().InvokeMember(Res.GetString2(80142), BindingFlags.InvokeMethod, null, CreateSignClient, new object[] { src, signeddata, certbase64 }) == 0)
                    return Res.GetString2(69826);
                else
                    return Res.GetString2(11324);
            }
            catch (Exception ex)
            {
                // Unlike the other methods, errors here go through WriteLog at error level instead
                // of ShowLog.
                WriteLog(CABase.LogLevel.Error, Res.GetString2(1925186) + ex.Message + Environment.NewLine + Res.GetString2(1924878) + ex.StackTrace);
                return Res.GetString2(69826);
            }
        }


        /// <summary>
        /// 获得数字证书加密证书
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                // The same component method gives the certificate used by GetEncryptSK when no
                // oldSK file exists.
                return caObject.GetType().InvokeMember(Res.GetString2(79156), BindingFlags.InvokeMethod, null, caObject, new object[] { CertificateId }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(Res.GetString2(1925218) + ex.Message + Environment.NewLine + Res.GetString2(1924878) + ex.StackTrace);
                return "";
            }
        }





        /// <summary>
        /// PKCS#1进行对称密钥加密      
        /// </summary>
        /// <param name="data">对称密钥</param>
        /// <param name="oldSK">旧的密钥</param>
        public override string GetEncryptSK(string data, string oldSK)
        {

            // oldSK is treated as a file path. File.Exists returns false for null, empty or
            // invalid paths, so those cases fall to the branch that uses the current certificate.
            if (File.Exists(oldSK))
            {
                try
                {
                    // Every successful path through either branch logs a message before doing any
                    // work.
                    ShowLog(Res.GetString2(1925260));

                    // Every occurrence of two string-table substrings is removed from the file
                    // text, and the remainder is used as the certificate text.
                    string skData = File.ReadAllText(oldSK).Replace(Res.GetString2(82702), "").Replace(Res.GetString2(82760), "");
                    // Selector 3 on the certificate is compared with a fixed string. A match sets
                    // mode 257, anything else sets 785, and each setting call comes right before
                    // the encryption call. The setting call's result is discarded, so its effect
                    // stays only in caObject.
                    if (caObject.GetType().InvokeMember(Res.GetString2(79282), BindingFlags.InvokeMethod, null, caObject, new object[] { skData.ToString(), 3 }).ToString() == Res.GetString2(81524))
                    {
                        caObject.GetType().InvokeMember(Res.GetString2(79898), BindingFlags.InvokeMethod, null, caObject, new object[] { 257 });

                        return caObject.GetType().InvokeMember(Res.GetString2(529130), BindingFlags.InvokeMethod, null, caObject, new object[] { skData.ToString(), data }).ToString();
                    }
                    else
                    {
                        caObject.GetType().InvokeMember(Res.GetString2(79898), BindingFlags.InvokeMethod, null, caObject, new object[] { 785 });

                        return caObject.GetType().InvokeMember(Res.GetString2(529130), BindingFlags.InvokeMethod, null, caObject, new object[] { skData.ToString(), data }).ToString();
                    }
                }
                catch (Exception ex)
                {
                    ShowLog(Res.GetString2(1925292) + ex.Message + Environment.NewLine + Res.GetString2(1924878) + ex.StackTrace);
                    return "";
                }

            }
            else
            {
                try
                {
                    ShowLog(Res.GetString2(1925326));
                    // Same selection as the file branch, but the certificate comes from
                    // CertificateId through the method GetCertEncrypt uses.
                    object ctxEncodeCert = caObject.GetType().InvokeMember(Res.GetString2(79156), BindingFlags.InvokeMethod, null, caObject, new object[] { CertificateId });
                    if (caObject.GetType().InvokeMember(Res.GetString2(79282), BindingFlags.InvokeMethod, null, caObject, new object[] { ctxEncodeCert.ToString(), 3 }).ToString() == Res.GetString2(81524))
                    {
                        caObject.GetType().InvokeMember(Res.GetString2(79898), BindingFlags.InvokeMethod, null, caObject, new object[] { 257 });

                        return caObject.GetType().InvokeMember(Res.GetString2(529130), BindingFlags.InvokeMethod, null, caObject, new object[] { ctxEncodeCert.ToString(), data }).ToString(); ;
                    }
                    else
                    {
                        caObject.GetType().InvokeMember(Res.GetString2(79898), BindingFlags.InvokeMethod, null, caObject, new object[] { 785 });
                        return caObject.GetType().InvokeMember(Res.GetString2(529130), BindingFlags.InvokeMethod, null, caObject, new object[] { ctxEncodeCert.ToString(), data }).ToString(); ;
                    }
                }
                catch (Exception ex)
                {
                    ShowLog(Res.GetString2(1925358) + ex.Message + Environment.NewLine + Res.GetString2(1924878) + ex.StackTrace);
                    return "";
                }
            }
        }






        /// <summary>
        /// PKCS#1进行对称密钥解密
        /// </summary>
        /// <param name="data">对称密钥</param>
        public override string GetDecryptSK(string data)
        {
            try
            {
                // Calls a different component method from GetEncryptSK and uses the current
                // CertificateId. It does not make the mode-setting call that GetEncryptSK makes
                // before encrypting.
                return caObject.GetType().InvokeMember(Res.GetString2(223216), BindingFlags.InvokeMethod, null, caObject, new object[] { CertificateId, data }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(Res.GetString2(1925392) + ex.Message + Environment.NewLine + Res.GetString2(1924878) + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 客户端JavaScript代码 
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            // Appends 19 string-table entries, each followed by a newline. Their order is the
            // order of the emitted text, so adding or moving a line changes the script.
            StringBuilder o = new StringBuilder();
            o.AppendLine(Res.GetString2(223328));
            o.AppendLine(Res.GetString2(1103834));
            o.AppendLine(Res.GetString2(1925422));
            o.AppendLine(Res.GetString2(230896));
            o.AppendLine(Res.GetString2(231552));
            o.AppendLine(Res.GetString2(231990));
            o.AppendLine(Res.GetString2(232438));
            o.AppendLine(Res.GetString2(1918110));
            o.AppendLine(Res.GetString2(1105246));
            o.AppendLine(Res.GetString2(1924434));
            o.AppendLine(Res.GetString2(234210));
            o.AppendLine(Res.GetString2(234820));
            o.AppendLine(Res.GetString2(227874));
            o.AppendLine(Res.GetString2(228290));
            o.AppendLine(Res.GetString2(228758));
            o.AppendLine(Res.GetString2(1106240));
            o.AppendLine(Res.GetString2(1925674));
            o.AppendLine(Res.GetString2(531150));
            o.AppendLine(Res.GetString2(531686));
            return o;
        }


        /// <summary>
        /// 客户端JavaScript代码 
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder o = new StringBuilder();
            // Two entries, emitted in this order.
            o.AppendLine(Res.GetString2(235314));
            o.AppendLine(Res.GetString2(152290));

            return o;

        }
        /// <summary>
        /// This and EpClientAxdName return fixed empty values.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// 证书扩展类型
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // A fixed string-table value; it does not depend on the certificate.
            return Res.GetString2(69820);
        }


        /// <summary>
        /// 校验用户PIN码
        /// 返回1：成功 0：失败 2：异常
        /// </summary>
        public override int CheckUserPin(string pin)
        {
            // The ActiveX control is placed on a new Form that is never shown. BeginInit and
            // EndInit wrap the Controls.Add, so the control is initialised before CheckUserPin is
            // called.
            AxIWEBOALib.AxDocEdit axWebOffice = new AxIWEBOALib.AxDocEdit();
            System.Windows.Forms.Form ss = new Form();
            ((ISupportInitialize)axWebOffice).BeginInit();
            ss.Controls.Add(axWebOffice);
            ((ISupportInitialize)axWebOffice).EndInit();
            try
            {
                // Returns 1 only when the control returns exactly 1, and 0 for any other value; an
                // exception returns 2.
                if (axWebOffice.CheckUserPin(16, pin, Res.GetString2(178462)) == 1)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                ShowLog(Res.GetString2(1926186) + ex.Message + Environment.NewLine + Res.GetString2(1924878) + ex.StackTrace);
                return 2;
            }
            finally
            {
                // The control was created before the try, so it is disposed on every path.
                if (axWebOffice != null)
                {
                    axWebOffice.Dispose();
                }
            }
        }

        /// <summary>
        /// 查询PDF控件设备号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            // If the MainForm constructor throws, the exception occurs before the try and reaches
            // the caller unlogged.
            AxiWebPDFEditorLib.AxiWebPDFEditor axiwebPdf = null;
            MainForm pdfForm = new MainForm();
            try
            {
                axiwebPdf = pdfForm.pdfEditor;
                // The key ID object is turned into text with ToString(); any exception gives "".
                return axiwebPdf.GetKeyID().ToString();
            }
            catch (Exception ex)
            {
                ShowLog(Res.GetString2(1926220) + ex.Message + Environment.NewLine + Res.GetString2(1924878) + ex.StackTrace);
                return "";
            }
            finally
            {
                // The control is disposed only if it was taken from the form before the failure.
                if (axiwebPdf != null)
                {
                    axiwebPdf.Dispose();
                }
                pdfForm = null;
            }
        }

        /// <summary>
        /// 返回证书类型 0：数安 1：中金
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            // A constant; the certificate is not examined.
            return 1;
        }
        /// <summary>
        /// 类型检测
        /// </summary>
        /// <returns></returns>
        public override string CheckCert()
        {
            return Res.GetString2(11324);
        }

        /// <summary>
        /// 印章信息项
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary with three pairs is built on every call, so a caller may change it
            // without affecting later calls.
            return new Dictionary<string, string>{
                { Res.GetString2(122908), Res.GetString2(122920) }, 
                { Res.GetString2(122932), Res.GetString2(1900646) }, 
                { Res.GetString2(125756), Res.GetString2(1902890) }
            };
        }
    }
}
