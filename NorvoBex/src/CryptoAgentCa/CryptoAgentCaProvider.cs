/*
 * Adapts a COM certificate component to the NorvoBex.CommonCA plugin contract. The component is
 * created from a CLSID taken from ResourceStrings.AuthCode, and the host uses it to read
 * certificate fields, sign, verify and exchange keys. CAInit must run first: it stores the
 * instance in Obj, and every COM-backed method then reaches the component through
 * Type.InvokeMember, with method names and arguments also taken from ResourceStrings.AuthCode.
 * CertInit and SignData share the CertInitOK latch, GetEncryptSK and GetDecryptSK rewrite the
 * cached _userCertInfo, and CAClose clears all three. CheckUserPin and GetDeviceNum instead host
 * ActiveX controls on a temporary Form. Most failures are logged and returned as 0, an empty
 * string or a status code; GetDeviceNum rethrows instead.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using NorvoBex;//CA基类引用命名空间
using System.Windows.Forms;
using System.ComponentModel;
using CaPluginBase = NorvoBex.CommonCA;
using Resources;

namespace CryptoAgentCa
{
    using ResourceStrings = global::Resources.ResourceStrings;
    /// <summary>
    /// Holds per-session state in Obj, CertInitOK and _userCertInfo, so one instance serves one
    /// CAInit-to-CAClose cycle and the methods depend on the order in which the host calls them.
    /// </summary>
    class CryptoAgentCaProvider : NorvoBex.CommonCA
    {
        //注意：类名不能修改  

        string[] newPrgID = new string[2] { "", "" };            //组件进度ID

        /// <summary>
        /// 证书类型
        /// </summary>
        public override int CAType()
        {
            return 81;
        }
        /// <summary>
        /// 获取组件控件ID
        /// </summary>
        /// <returns>返回组件控件ID</returns>
        public override string[] GetProgID()
        {
            return newPrgID;
        }

        #region CA业务组件框架
        /// <summary>
        /// Null until CAInit succeeds and again after CAClose; a call through it in between throws
        /// NullReferenceException inside each method's try, so the catch turns it into that
        /// method's failure value.
        /// </summary>
        Object Obj; //设置组件对象变量
        /// <summary>
        /// Latches true after the component's init call first succeeds; only CAClose sets it back
        /// to false.
        /// </summary>
        bool CertInitOK;
        /// <summary>
        /// Empty means not yet fetched; CertInit fills it only while empty, whereas GetEncryptSK
        /// and GetDecryptSK overwrite it on every call.
        /// </summary>
        string _userCertInfo = "";
        /// <summary>
        /// 基本功能说明
        /// 函数功能命名参照教育部CA证书功能命名规范
        /// </summary>
        /// <returns>成功：1	失败：0</returns>
        public override int CAInit(int iTimeOut)
        {
            try
            {
                Type t;
                // Type.GetTypeFromCLSID does not fail for an unregistered CLSID, so a missing
                // component surfaces as an exception from CreateInstance, while a malformed GUID
                // string fails in the Guid constructor; both end in the catch and return 0.
                t = Type.GetTypeFromCLSID(new Guid(ResourceStrings.AuthCode(190672))); //new一个
                Obj = Activator.CreateInstance(t); //创建object实例
                // Success only means the object was created; no component method has been called
                // yet, and iTimeOut is not used.
                return 1;
            }
            catch (Exception ex)
            {
                // Every catch block in this class builds its log the same way: a per-method
                // prefix, the message, AuthCode(1779460), then the stack trace.
                WriteLog(LogLevel.Error, ResourceStrings.AuthCode(1779428) + ex.Message + Environment.NewLine + ResourceStrings.AuthCode(1779460) + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 释放证书客户端接口
        /// </summary>
        public override void CAClose()
        {
            Obj = null;
            CertInitOK = false;
            _userCertInfo = "";
        }
        /// <summary>
        /// 证书初始化接口（注意：此操作的结果将影响到其他接口的进度）
        /// </summary>
        /// <returns>成功：1	失败：0</returns>
        public override int CertInit(int timeout, string UserName, string UserPwd)
        {
            try
            {
                if (!CertInitOK)
                {
                    // Three empty strings are sent, so UserName and UserPwd are not passed on;
                    // Convert.ToBoolean treats a nonzero numeric result as true and throws
                    // FormatException on a string other than True/False.
                    CertInitOK = Convert.ToBoolean(Obj.GetType().InvokeMember(ResourceStrings.AuthCode(111148), BindingFlags.InvokeMethod, null, Obj, new object[3] { "", "", "" }));
                }
                // Fetched once per session; an empty result leaves the field empty, so the next
                // CertInit asks again.
                if (string.IsNullOrEmpty(_userCertInfo))
                {
                    _userCertInfo = Obj.GetType().InvokeMember(ResourceStrings.AuthCode(111204), BindingFlags.InvokeMethod, null, Obj, new object[3] { "", "", "" }).ToString();
                }
                // If the info fetch throws after init has succeeded, this call returns 0, but
                // CertInitOK stays true and the next CertInit skips the init step.
                return CertInitOK ? 1 : 0;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error,ResourceStrings.AuthCode(1779488) + ex.Message + Environment.NewLine + ResourceStrings.AuthCode(1779460) + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 获取当前用户证书序列号
        /// </summary>
        /// <returns>当前用户证书序列号</returns>
        public override string GetCertSN()
        {
            string getcertcn;
            try
            {
                // GetCertSN, GetCertUnitName, GetCertValidDate, GetCertDN and GetCertConext all
                // call the same component method AuthCode(111290); only the single argument string
                // differs.
                getcertcn = Obj.GetType().InvokeMember(ResourceStrings.AuthCode(111290), BindingFlags.InvokeMethod, null, Obj, new object[1] { ResourceStrings.AuthCode(178) }).ToString();
                if (!String.IsNullOrEmpty(getcertcn.ToString()))
                {
                    return getcertcn.ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, ResourceStrings.AuthCode(1779520) + ex.Message + Environment.NewLine + ResourceStrings.AuthCode(1779460) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取当前用户证书所属使用单位名称
        /// </summary>
        /// <returns>当前用户证书所属使用单位名称</returns>
        public override string GetCertUnitName()
        {
            try
            {
                string certdn = Obj.GetType().InvokeMember(ResourceStrings.AuthCode(111290), BindingFlags.InvokeMethod, null, Obj, new object[1] { ResourceStrings.AuthCode(111362) }).ToString();
                // Takes the text after the first '@' up to the next '|' and drops its first
                // character: for "a@Xunit|b", Split('@')[1] is "Xunit|b", Split('|')[0] is
                // "Xunit", and Substring(1) returns "unit". With no '@' the index throws, and with
                // an empty segment Substring(1) throws; both are caught and return "".
                string ou = certdn.Split('@')[1].Split('|')[0].ToString();
                return ou.Substring(1);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, ResourceStrings.AuthCode(1779556) + ex.Message + Environment.NewLine + ResourceStrings.AuthCode(1779460) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取当前用户证书有效期截止时间
        /// </summary>
        /// <returns>有效期截止时间</returns>
        public override string GetCertValidDate()
        {
            object ObjResult;
            try
            {
                // The component's value is returned as its ToString text, with no date parsing or
                // reformatting.
                ObjResult = Obj.GetType().InvokeMember(ResourceStrings.AuthCode(111290), BindingFlags.InvokeMethod, null, Obj, new object[1] { ResourceStrings.AuthCode(179202) });
                return ObjResult.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, ResourceStrings.AuthCode(1779594) + ex.Message + Environment.NewLine + ResourceStrings.AuthCode(1779460) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 当前证书的信息
        /// </summary>
        public override string GetCertDN(string certtype)
        {
            try
            {
                // The certtype argument is not sent; the same fixed argument goes to the component
                // on every call.
                return Obj.GetType().InvokeMember(ResourceStrings.AuthCode(111290), BindingFlags.InvokeMethod, null, Obj, new object[1] { ResourceStrings.AuthCode(111490) }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, ResourceStrings.AuthCode(1779634) + ex.Message + Environment.NewLine + ResourceStrings.AuthCode(1779460) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取当前证书内容
        /// </summary>
        /// <returns>当前证书内容</returns>
        public override string GetCertConext()
        {
            try
            {
                // The argument AuthCode(111552) is also used by GetCertEncrypt, which passes it to
                // a different component method (AuthCode(111782)).
                return Obj.GetType().InvokeMember(ResourceStrings.AuthCode(111290), BindingFlags.InvokeMethod, null, Obj, new object[1] { ResourceStrings.AuthCode(111552) }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, ResourceStrings.AuthCode(1779674) + ex.Message + Environment.NewLine + ResourceStrings.AuthCode(1779460) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取指定数据的Hash值
        /// </summary>
        /// <param name="data">待签名数据（Base64）</param>
        /// <param name="iAlgType">算法类型</param>
        /// <returns>签名结果（Base64）</returns>
        public override string SignData(string data, short iAlgType)
        {
            try
            {
                if (!CertInitOK)
                {
                    // Repeats CertInit's lazy init, so signing works after CAInit alone; the
                    // result only updates the flag and does not stop the signing call when it is
                    // false.
                    CertInitOK = Convert.ToBoolean(Obj.GetType().InvokeMember(ResourceStrings.AuthCode(111148), BindingFlags.InvokeMethod, null, Obj, new object[3] { "", "", "" }));
                }

                // iAlgType is not used: the algorithm argument is fixed from resources, followed
                // by the literal true.
                return Obj.GetType().InvokeMember(ResourceStrings.AuthCode(111622), BindingFlags.InvokeMethod, null, Obj, new object[3] { data, ResourceStrings.AuthCode(191070), true }).ToString();
            }
            catch (Exception ex)
            {
                // This log also appends the input data after AuthCode(11418), so the logged text
                // grows with the size of the payload.
                WriteLog(LogLevel.Error, ResourceStrings.AuthCode(1779716) + ex.Message + Environment.NewLine + ResourceStrings.AuthCode(1779460) + ex.StackTrace + ResourceStrings.AuthCode(11418) + data);
                return "";
            }
        }
        /// <summary>
        /// 验签
        /// 签名数据验证
        /// </summary>
        /// <param name="originaldata">签名前的正文（Base64编码）</param>
        /// <param name="signdata">签名的结果（Base64编码）</param>
        /// <param name="certificate">签名证书（Base64编码）</param>
        /// <param name="digesttype">摘要算法标识（缺省SHA1）</param>
        public override string DataVerify(string originaldata, string signdata, string certificate, short digesttype, string hashdata, short formate, short flag)
        {
            try
            {
                // Only the certificate and a fixed argument reach the component; AuthCode(4400) is
                // returned for true, and AuthCode(4504) for false or any exception. CheckCert and
                // DataVerifyOnServer use the same pair of codes.
                if (Convert.ToBoolean(Obj.GetType().InvokeMember(ResourceStrings.AuthCode(111678), BindingFlags.InvokeMethod, null, Obj, new object[2] { certificate, ResourceStrings.AuthCode(125092) })))
                {
                    return ResourceStrings.AuthCode(4400);
                }
                else
                {
                    return ResourceStrings.AuthCode(4504);
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, ResourceStrings.AuthCode(1779742) + ex.Message + Environment.NewLine + ResourceStrings.AuthCode(1779460) + ex.StackTrace);
                return ResourceStrings.AuthCode(4504); ;
            }
        }
        /// <summary>
        /// 验签
        /// </summary>
        /// <param name="originaldata">签名前的正文（Base64编码）</param>
        /// <param name="signdata">签名的结果（Base64编码）</param>
        /// <param name="certno">数字证书编号</param>
        public override string DataVerifyOnServer(string originaldata, string signdata, string certno)
        {
            // Returns the code DataVerify returns for a false check, without calling the
            // component.
            return ResourceStrings.AuthCode(4504);
        }

        public override string GetCertEncrypt()
        {
            object IObjresult;
            string IResult;
            try
            {
                // Uses a different component method from GetCertConext, with the same argument.
                IObjresult = Obj.GetType().InvokeMember(ResourceStrings.AuthCode(111782), BindingFlags.InvokeMethod, null, Obj, new object[1] { ResourceStrings.AuthCode(111552) });
                IResult = IObjresult.ToString();
                return IResult;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, ResourceStrings.AuthCode(1779768) + ex.Message + Environment.NewLine + ResourceStrings.AuthCode(1779460) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取对称加密密钥
        /// </summary>
        /// <param name="encpubkey">私钥加密后的公钥（Base64编码）</param>
        /// <param name="cacert">CA公钥证书（Base64编码/缺省可为null）</param>
        /// <returns>获取对称密钥</returns>
        public override string GetEncryptSK(string encpubkey, string cacert)
        {
            // File.Exists returns false rather than throwing for a null, empty or malformed path,
            // so such cacert values take the else branch.
            if (File.Exists(cacert))
            {   
                // The file read and the four Replace calls run outside the try, so an I/O error
                // here propagates to the caller instead of being logged; the Replace calls strip
                // resource-defined markers before the text is sent to the component.
                ShowLog(ResourceStrings.AuthCode(864068));
                //判断证书文件（CER文件）是否在指定路径中，如果存在则读取证书文件，取得CA证书的Base64字符串。
                cacert = File.ReadAllText(cacert).Replace(ResourceStrings.AuthCode(752), "").Replace(ResourceStrings.AuthCode(810), "");//移除头和尾
                
                cacert = cacert.Replace(ResourceStrings.AuthCode(864), "");//移除头
                cacert = cacert.Replace(ResourceStrings.AuthCode(870), "");//尾
                try
                {
                    // The result of registering the CA certificate replaces _userCertInfo; the two
                    // branches then make the same decryption call with the same arguments.
                    _userCertInfo = Obj.GetType().InvokeMember(ResourceStrings.AuthCode(191226), BindingFlags.InvokeMethod, null, Obj, new object[2] { cacert, ResourceStrings.AuthCode(125092) }).ToString();//设置解密证书类型
                    return Obj.GetType().InvokeMember(ResourceStrings.AuthCode(111990), BindingFlags.InvokeMethod, null, Obj, new object[2] { encpubkey, ResourceStrings.AuthCode(191292) }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, ResourceStrings.AuthCode(1779810) + ex.Message + Environment.NewLine + ResourceStrings.AuthCode(1779460) + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog(ResourceStrings.AuthCode(864148));
                try
                {
                    // Without a CA file, this makes the same call CertInit uses to fill
                    // _userCertInfo before decrypting.
                    _userCertInfo = Obj.GetType().InvokeMember(ResourceStrings.AuthCode(111204), BindingFlags.InvokeMethod, null, Obj, new object[3] { "", "", "" }).ToString();
                    return Obj.GetType().InvokeMember(ResourceStrings.AuthCode(111990), BindingFlags.InvokeMethod, null, Obj, new object[2] { encpubkey, ResourceStrings.AuthCode(191292) }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, ResourceStrings.AuthCode(1779844) + ex.Message + Environment.NewLine + ResourceStrings.AuthCode(1779460) + ex.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// 解密密钥
        /// </summary>
        public override string GetDecryptSK(string aesencryptkey)
        {
            try
            {
                // Refreshes _userCertInfo on every call before decrypting, regardless of what
                // CertInit cached.
                _userCertInfo = Obj.GetType().InvokeMember(ResourceStrings.AuthCode(111204), BindingFlags.InvokeMethod, null, Obj, new object[3] { "", "", "" }).ToString();//设置解密证书类型
                return Obj.GetType().InvokeMember(ResourceStrings.AuthCode(112076), BindingFlags.InvokeMethod, null, Obj, new object[2] { aesencryptkey, ResourceStrings.AuthCode(125092) }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, ResourceStrings.AuthCode(1779878) + ex.Message + Environment.NewLine + ResourceStrings.AuthCode(1779460) + ex.StackTrace);
                return "";
            }
        }
        #endregion
        /// <summary>
        /// Each resource string becomes one line followed by Environment.NewLine, so the order of
        /// these calls is the order of the lines in the output.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine(ResourceStrings.AuthCode(864862));
            sb.AppendLine(ResourceStrings.AuthCode(817404));
            sb.AppendLine(ResourceStrings.AuthCode(817654));
            sb.AppendLine(ResourceStrings.AuthCode(831592));
            sb.AppendLine(ResourceStrings.AuthCode(192602));
            sb.AppendLine(ResourceStrings.AuthCode(1000746));
            sb.AppendLine(ResourceStrings.AuthCode(193508));
            sb.AppendLine(ResourceStrings.AuthCode(855226));
            sb.AppendLine(ResourceStrings.AuthCode(1779908));
            sb.AppendLine(ResourceStrings.AuthCode(73210));
            sb.AppendLine(ResourceStrings.AuthCode(1780254));
            sb.AppendLine(ResourceStrings.AuthCode(195684));
            sb.AppendLine(ResourceStrings.AuthCode(117194));
            sb.AppendLine(ResourceStrings.AuthCode(196356));
            sb.AppendLine(ResourceStrings.AuthCode(1780600));
            sb.AppendLine(ResourceStrings.AuthCode(197244));
            sb.AppendLine(ResourceStrings.AuthCode(1780972));
            sb.AppendLine(ResourceStrings.AuthCode(119058));
            sb.AppendLine(ResourceStrings.AuthCode(119352));

            return sb;
        }



        /// <summary>
        /// Two resource lines, in this order.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine(ResourceStrings.AuthCode(197960));
            sb.AppendLine(ResourceStrings.AuthCode(892552));
            return sb;
        }

        public override string EpClientAxdName()
        {
            //获取axd控件名称
            return "";
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder jsstr = new StringBuilder();

            return jsstr;
        }



        /// <summary>
        /// 证书类型名称
        /// </summary>
        public override string ZhengShuType()
        {
            return ResourceStrings.AuthCode(20854);
        }

        public override int CheckUserPin(string password)
        {
            AxIWEBOALib.AxDocEdit docEdit = null;
            Form form = null;
            try
            {
                // The control is added to a Form between BeginInit and EndInit, so it is
                // initialized inside a container before its CheckUserPin method is called.
                docEdit = new AxIWEBOALib.AxDocEdit();
                form = new Form();
                ((ISupportInitialize)(docEdit)).BeginInit();
                form.Controls.Add(docEdit);
                ((ISupportInitialize)(docEdit)).EndInit();

                // Result 1 maps to 1 and any other result maps to 0, while an exception yields 2,
                // so the caller can tell a rejected PIN apart from a call that failed.
                if (docEdit.CheckUserPin(4, password, ResourceStrings.AuthCode(111096)) == 1)
                {
                    return 1;//验证成功
                }
                else
                {
                    return 0;//验证失败
                }
            }
            catch (Exception ex)
            {
                return 2;//验证失败
            }
            finally
            {
                // Runs on every exit, including the returns above, closing the host form and
                // disposing the control.
                if (form != null)
                {
                    form.Close();
                }
                if (docEdit != null)
                {
                    docEdit.Dispose();
                }
            }
        }

        /// <summary>
        /// 获取UKey信息,用来备查
        /// </summary>
        public override string GetDeviceNum()
        {
            // The control is constructed before the try, so a failure creating it reaches the
            // caller directly.
            AxAnyPDFActiveXLib.AxAnyPDFActiveX ax = new AxAnyPDFActiveXLib.AxAnyPDFActiveX();
            Form form = null;
            try
            {
                ((ISupportInitialize)(ax)).BeginInit();
                form = new Form();
                form.Controls.Add(ax);
                ((ISupportInitialize)(ax)).EndInit();
                // The same BeginInit, Form and EndInit sequence as CheckUserPin runs before the
                // key ID is read; an empty or null ID returns "".
                string keyid = ax.GetKeyID();

                ax.Dispose();
                if (string.IsNullOrEmpty(keyid))
                {
                    return "";
                }
                return keyid;
            }
            catch (Exception ex)
            {
                // Unlike the other methods, errors here are rethrown to the caller and not logged.
                throw ex;
            }
            finally
            {
                if (ax != null)
                {
                    ax.Dispose();
                }

                form = null;
            }
        }

        public override string CheckCert()
        {
            //查看证书是否可用
            try
            {
                // Returns the success code unconditionally; no component call is made.
                return ResourceStrings.AuthCode(4400);
            }
            catch (Exception ex)
            {
                return ResourceStrings.AuthCode(4504);
            }
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // Dictionary.Add throws ArgumentException if two resolved keys are equal, and each
            // call to this method builds a new dictionary.
            Dictionary<string, string> dta = new Dictionary<string, string>();
            dta.Add(ResourceStrings.AuthCode(21008), ResourceStrings.AuthCode(21020));
            dta.Add(ResourceStrings.AuthCode(21032), ResourceStrings.AuthCode(1781356));
            dta.Add(ResourceStrings.AuthCode(23024), ResourceStrings.AuthCode(1784192));

            return dta;
        }
    }
}
