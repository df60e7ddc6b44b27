/*
 * Supplies a certificate back end for the shared CommonCA base by driving a COM component through
 * late-bound reflection calls. CAInit builds the component from a CLSID held in the string table
 * and keeps it in CAmgr, and most certificate, signing and key methods then call into that one
 * shared instance, so CAInit has to run first; if it has not, the call on a null CAmgr throws
 * inside each method's try and the method logs and returns its fallback value. DataVerifyOnServer
 * and GetDeviceNum create an instance themselves, and DataVerifyOnServer clears CAmgr when it
 * finishes. The Ep* methods assemble client-side script or markup text from string-table entries.
 */
using System;
using System.Linq;
using System.Text;
using CaContracts;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using System.Configuration;
using System.Management;
using System.Web;

namespace CaCertificateProvider
{
    class CertificateComProvider : NorvoBex.CommonCA
    {
        #region COM组件的指针
        /// <summary>
        /// Two string-table entries handed back unchanged by GetProgID; the array is shared, so a
        /// caller that edits the returned array edits this field.
        /// </summary>
        string[] strProgid = { StringTable.StringTable.GetString2(866238), StringTable.StringTable.GetString2(866300) };
        /// <summary>
        /// Late-bound COM instance shared by the certificate, signing and key methods; it is set by
        /// CAInit or DataVerifyOnServer, and cleared by CAClose (unless the config flag keeps it)
        /// and by DataVerifyOnServer's finally block.
        /// </summary>
        object CAmgr = null;
        #endregion COM组件的指针

        /// <summary>
        /// 划分数证书
        /// 1：IC卡介质
        /// 2：除IC卡介质以外的
        /// 6：井通的
        /// 7：CFCA D-TRUST
        /// 9：BJCAN
        /// 10：华测电子证书
        /// 11：HebcaCA
        /// 12:CfcaCA
        /// </summary>
        /// <returns>证书类型</returns>
        public override int CAType()
        {
            // Fixed type code 6 for this provider; callers choose provider behaviour by this
            // number, so changing it changes how this class is classified.
            return 6;
        }

        /// <see cref="TbFileBuilder.GetProgID"/>
        public override string[] GetProgID()
        {
            return strProgid;
        }

        /// <summary>
        /// 初始化证书
        /// </summary>
        /// <param name="iFrame">
        /// 0:表格控件模式
        /// 1:Frame框架模式
        /// </param>
        /// <returns>调用结果</returns>
        public override int CAInit(int iFrame)
        {
            // Resolving the CLSID and creating the instance are both inside the try, so an
            // unregistered component or a malformed GUID string gives 0 and a log entry instead of
            // an exception.
            try
            {
                Type type = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(855392)));
                CAmgr = Activator.CreateInstance(type);

                // Success only means the object exists; no method on it has been called yet.
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(855468) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(855496) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 清除资源
        /// </summary>
        public override void CAClose()
        {
            // A missing setting reads as null, which IsNullOrEmpty treats as "not set", so the
            // instance is released in that case.
            string key = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(855520)];
            if (!string.IsNullOrEmpty(key) && key == StringTable.StringTable.GetString2(11324))
            {
                // When the setting equals string-table entry 11324 the COM instance is kept, so
                // later calls reuse it without another CAInit.
                return;
            }
            // Dropping the reference means any certificate call after this fails into its catch
            // block until CAInit runs again.
            CAmgr = null;
        }

        /// <summary>
        /// 初始化证书令牌
        /// </summary>
        /// <param name="iFace">0-测试、1-运行</param>
        /// <param name="strUserOption">无用</param>
        /// <param name="strFacOption">无用</param>
        /// <returns>初始化结果</returns>
        public override int CertInit(int iFace, string strUserOption, string strFacOption)
        {
            try
            {
                // Always succeeds; iFace and both option strings are not read, and the token
                // itself is only touched by later calls on CAmgr.
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(855578) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(855496) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获得证书设备号
        /// </summary>
        /// <returns>多证书中跟用户名匹配的证书</returns>
        public override string GetCertSN()
        {
            try
            {
                // Calls a lookup method on the shared instance with index 0 to get a certificate
                // object; GetCertUnitName and GetCertConext make the same lookup call.
                object sign = CAmgr.GetType().InvokeMember(StringTable.StringTable.GetString2(855606), System.Reflection.BindingFlags.InvokeMethod, null, CAmgr, new object[] { 0 });

                // Reads one property of that certificate object and converts it with ToString; a
                // null property value throws here and the method returns an empty string.
                return sign.GetType().InvokeMember(StringTable.StringTable.GetString2(81956), System.Reflection.BindingFlags.GetProperty, null, sign, null).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(855656) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(855496) + ex.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// 获得证书域
        /// </summary>
        /// <returns>证书使用单位，域，地区，|暂无（本化省市）域等</returns>
        public override string GetCertUnitName()
        {
            try
            {
                object sign = CAmgr.GetType().InvokeMember(StringTable.StringTable.GetString2(855606), System.Reflection.BindingFlags.InvokeMethod, null, CAmgr, new object[] { 0 });
                // The unit name comes from a different property of the same object that GetCertSN
                // reads.
                string f_name = sign.GetType().InvokeMember(StringTable.StringTable.GetString2(320292), System.Reflection.BindingFlags.GetProperty, null, sign, null).ToString();
                if (f_name.ToUpper().Contains(StringTable.StringTable.GetString2(114344)))
                {
                    // Keeps only the second '@'-separated segment: "a@b@c" gives "b". A value that
                    // passes the check but has no '@' makes index 1 out of range, which is caught
                    // and returns an empty string.
                    f_name = f_name.Split('@')[1];
                }
                return f_name;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(855688) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(855496) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns>2013-6-19 0:0:0 形式</returns>
        public override string GetCertValidDate()
        {
            try
            {
                // Uses a different lookup method than GetCertSN, also with index 0; GetCertEncrypt
                // makes this same call.
                object sign = CAmgr.GetType().InvokeMember(StringTable.StringTable.GetString2(855722), System.Reflection.BindingFlags.InvokeMethod, null, CAmgr, new object[] { 0 });
                // Turns a Chinese date such as "2013年6月19日0时0分0秒" into "2013-6-19 0:0:0 ", where 日
                // and 秒 both become spaces, so the result ends with a space that callers parsing
                // the date must allow for.
                return sign.GetType().InvokeMember(StringTable.StringTable.GetString2(855768), System.Reflection.BindingFlags.GetProperty, null, sign, null).ToString().Replace('年', '-').Replace('月', '-').Replace('日', ' ').Replace('时', ':').Replace('分', ':').Replace('秒', ' ');
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(855804) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(855496) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 取得证书DN信息
        /// </summary>
        /// <param name="strOption">无用</param>
        /// <returns>证书DN信息</returns>
        public override string GetCertDN(string strOption)
        {
            try
            {
                // Returns a fixed string-table entry rather than asking the COM instance, so
                // strOption and the current certificate have no effect on the result.
                return StringTable.StringTable.GetString2(855840);
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(855956) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(855496) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获得证书上下文
        /// </summary>
        /// <returns>证书上下文</returns>
        public override string GetCertConext()
        {
            try
            {
                // Same certificate lookup as GetCertSN; the context comes from calling a method on
                // the returned object rather than reading a property.
                object sign = CAmgr.GetType().InvokeMember(StringTable.StringTable.GetString2(855606), System.Reflection.BindingFlags.InvokeMethod, null, CAmgr, new object[] { 0 });
                // The context call takes the argument 0 and its result is converted to a string
                // with ToString; GetCertEncrypt calls the same method on a certificate from the
                // other lookup.
                return sign.GetType().InvokeMember(StringTable.StringTable.GetString2(855992), System.Reflection.BindingFlags.InvokeMethod, null, sign, new object[] { 0 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(856014) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(855496) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 签名
        /// </summary>
        /// <param name="strDataText">需要签名的原文</param>
        /// <param name="iDetached">分离签名</param>
        /// <returns>签名结果</returns>
        public override string SignData(string strDataText, short iDetached)
        {
            try
            {
                // Initialised to null so a null COM return fails at ToString and lands in the
                // catch block.
                object result = null;
                // Passes the text followed by two integer zeros; iDetached is not part of the
                // call.
                result = CAmgr.GetType().InvokeMember(StringTable.StringTable.GetString2(105314), System.Reflection.BindingFlags.InvokeMethod, null, CAmgr, new object[] { strDataText, 0, 0 });
                return result.ToString();
            }
            catch (Exception ex)
            {
                // The failure log adds the original text after a separator entry, so the signed
                // content appears in the log.
                ShowLog(StringTable.StringTable.GetString2(856052) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(855496) + ex.StackTrace + StringTable.StringTable.GetString2(94638)+strDataText);
                return "";
            }
        }

        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="cert">签名证书</param>
        /// <param name="strContent">原文</param>
        /// <param name="strSignData">签名结果</param>
        /// <param name="iCert">证书类型(公钥还是私钥)</param>
        /// <param name="iData">签名格式(原文还是杂凑)</param>
        /// <param name="iAlgType">杂凑算法</param>
        /// <returns>正确或者错误</returns>
        public override string DataVerify(string cert, string strContent, string strSignData, short iCert, string strOption, short iData, short iAlgType)
        {
            try
            {
                // The COM method takes content, certificate, signature in that order, which
                // differs from this method's parameter order; iCert, strOption, iData and iAlgType
                // are not passed.
                object a = CAmgr.GetType().InvokeMember(StringTable.StringTable.GetString2(856074), System.Reflection.BindingFlags.InvokeMethod, null, CAmgr, new object[] { strContent, cert, strSignData });
                // A non-empty result maps to entry 11324 and an empty one to entry 69826; a null
                // result throws at ToString and is caught, which also yields 69826.
                if (a.ToString() != "")
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                else
                {
                    return StringTable.StringTable.GetString2(69826);
                }
            }
            catch (Exception ex)
            {
                // The log line includes the certificate, the content and the signature, each after
                // its own label entry.
                ShowLog(StringTable.StringTable.GetString2(856098) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(855496) + ex.StackTrace +StringTable.StringTable.GetString2(94760)+cert+StringTable.StringTable.GetString2(94774)+strContent+StringTable.StringTable.GetString2(94796)+strSignData);
                // Any failure, including a missing COM instance, reports the same value as an
                // empty result.
                return StringTable.StringTable.GetString2(69826);
            }
        }

        /// <summary>
        /// 远程验证签名
        /// </summary>
        /// <param name="cert">签名证书</param>
        /// <param name="strContent">原文</param>
        /// <param name="strSignData">签名结果</param>
        /// <returns>正确或者错误</returns>
        public override string DataVerifyOnServer(string cert, string strContent, string strSignData)
        {
            // Creates the instance on demand so this method works without CAInit; this happens
            // outside the try, so a creation failure reaches the caller as an exception.
            if(CAmgr==null)
            {
                Type type = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(855392)));
                CAmgr = Activator.CreateInstance(type);
            }

            try
            {
                // Same verify method and argument order as DataVerify.
                object a = CAmgr.GetType().InvokeMember(StringTable.StringTable.GetString2(856074), System.Reflection.BindingFlags.InvokeMethod, null, CAmgr, new object[] { strContent, cert, strSignData });
                if (a != null)
                {
                    // The mapping here runs opposite to DataVerify: a non-empty result gives entry
                    // 69826, while an empty result gives entry 11324.
                    if (a.ToString() != "")
                    {
                        return StringTable.StringTable.GetString2(69826);
                    }
                    else
                    {
                        return StringTable.StringTable.GetString2(11324);
                    }
                }
                else
                {
                    // A null result is reported the same way as an empty one.
                    return StringTable.StringTable.GetString2(11324);
                }
                
            }
            catch (Exception ex)
            {
                // Logs through WriteLog at Error level rather than ShowLog, and the catch returns
                // the same entry as an empty result.
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(856120) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(855496) + ex.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }
            finally
            {
                // Runs on every path, including after a successful call, so any CAmgr instance
                // from CAInit is dropped too and later certificate calls need CAInit again.
                CAmgr = null;
            }
        }

        /// <summary>
        /// 获得证书加密证书
        /// </summary>
        /// <returns>公钥证书原文</returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Uses the same lookup method as GetCertValidDate.
                object sign = CAmgr.GetType().InvokeMember(StringTable.StringTable.GetString2(855722), System.Reflection.BindingFlags.InvokeMethod, null, CAmgr, new object[] { 0 });
                return sign.GetType().InvokeMember(StringTable.StringTable.GetString2(855992), System.Reflection.BindingFlags.InvokeMethod, null, sign, new object[] { 0 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(856148) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(855496) + ex.StackTrace);
                // Returns entry 11324 rather than an empty string on failure, so callers cannot
                // test this result for emptiness alone.
                return StringTable.StringTable.GetString2(11324);
            }
        }

        /// <summary>
        /// 生成加密对称密钥
        /// </summary>
        /// <param name="strEncryptCertText">加密公钥原文</param>
        /// <param name="strFilePath">公钥密钥对存放位置</param>
        /// <returns>对称密钥密文</returns>
        public override string GetEncryptSK(string strEncryptCertText,string strFilePath)
        {
            string strSKey="",strResult;
            // File.Exists returns false for a null or empty path as well as for a missing file, so
            // such input takes the branch without a key.
            if(File.Exists(strFilePath))
            {
                ShowLog(StringTable.StringTable.GetString2(856186));
                // Reading the file happens outside the try, so an I/O or access error reaches the
                // caller; the four Replace calls remove string-table entries from the file text
                // before it is passed as the key argument.
                strSKey = File.ReadAllText(strFilePath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                strSKey = strSKey.Replace(StringTable.StringTable.GetString2(80340), "");
                strSKey = strSKey.Replace(StringTable.StringTable.GetString2(80346), "");

                try
                {
                    // Arguments are the certificate text, an integer 0 and the cleaned file text.
                    strResult = CAmgr.GetType().InvokeMember(StringTable.StringTable.GetString2(856214), System.Reflection.BindingFlags.InvokeMethod, null, CAmgr, new object[] { strEncryptCertText, 0, strSKey }).ToString();
                }
                catch(Exception ex)
                {
                    ShowLog(StringTable.StringTable.GetString2(856240)+ex.Message+Environment.NewLine+StringTable.StringTable.GetString2(855496)+ex.ToString());
                    strResult = "";
                }
            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(856270));
                try
                {
                    // Same COM method as the other branch, with an empty string in place of the
                    // file contents.
                    strResult = CAmgr.GetType().InvokeMember(StringTable.StringTable.GetString2(856214), System.Reflection.BindingFlags.InvokeMethod, null, CAmgr, new object[] { strEncryptCertText, 0, "" }).ToString();
                }
                catch(Exception ex)
                {
                    ShowLog(StringTable.StringTable.GetString2(856298) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(855496) + ex.StackTrace);
                    strResult = "";
                }   
            }

            return strResult;
        }

        /// <summary>
        /// 解密对称密钥
        /// </summary>
        /// <param name="strFileText">需要解密的数据</param>
        /// <returns>解密后的数据</returns>
        public override string GetDecryptSK(string strFileText)
        {
            string f_result;
            try
            {
                // Passes the data and an integer 0; a null return throws at ToString and is
                // handled by the catch.
                f_result = CAmgr.GetType().InvokeMember(StringTable.StringTable.GetString2(856328), System.Reflection.BindingFlags.InvokeMethod, null, CAmgr, new object[] { strFileText, 0 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(856354) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(855496) + ex.StackTrace);
                return "";
            }
            return f_result;
        }

        /// <summary>
        ///  获得用于客户端引用的js函数
        /// </summary>
        /// <returns>包含用于客户端引用的js函数的字符串</returns>
        public override StringBuilder EpClientJS()
        {
            // An optional driver URL from config; it decides which single line is inserted in the
            // middle of the script.
            string driverURL = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(856380)];
            StringBuilder f_sb = new StringBuilder();
            // The 23 AppendLine calls run in a fixed order and each adds a line break, so the
            // output is ordered text and the entries must stay in this sequence.
            f_sb.AppendLine(StringTable.StringTable.GetString2(199042));
            f_sb.AppendLine(StringTable.StringTable.GetString2(856400));
            f_sb.AppendLine(StringTable.StringTable.GetString2(856824));
            f_sb.AppendLine(StringTable.StringTable.GetString2(857334));
            f_sb.AppendLine(StringTable.StringTable.GetString2(857750));
            f_sb.AppendLine(StringTable.StringTable.GetString2(858164));
            f_sb.AppendLine(StringTable.StringTable.GetString2(858544));
            f_sb.AppendLine(StringTable.StringTable.GetString2(858968));
            // An unset or empty setting uses a fixed entry; otherwise the configured URL is placed
            // between two entries without any escaping.
            if (string.IsNullOrEmpty(driverURL))
            {
                f_sb.AppendLine(StringTable.StringTable.GetString2(859340));
            }
            else
            {
                f_sb.AppendLine(StringTable.StringTable.GetString2(859972) + driverURL + StringTable.StringTable.GetString2(860530));
            }
            f_sb.AppendLine(StringTable.StringTable.GetString2(860660));
            f_sb.AppendLine(StringTable.StringTable.GetString2(860868));
            f_sb.AppendLine(StringTable.StringTable.GetString2(861156));
            f_sb.AppendLine(StringTable.StringTable.GetString2(861360));
            f_sb.AppendLine(StringTable.StringTable.GetString2(862312));
            f_sb.AppendLine(StringTable.StringTable.GetString2(862946));
            f_sb.AppendLine(StringTable.StringTable.GetString2(863210));
            f_sb.AppendLine(StringTable.StringTable.GetString2(863654));
            f_sb.AppendLine(StringTable.StringTable.GetString2(864034));
            f_sb.AppendLine(StringTable.StringTable.GetString2(864336));
            f_sb.AppendLine(StringTable.StringTable.GetString2(864708));
            f_sb.AppendLine(StringTable.StringTable.GetString2(865008));
            f_sb.AppendLine(StringTable.StringTable.GetString2(865336));
            f_sb.AppendLine(StringTable.StringTable.GetString2(118890));
            return f_sb;
        }

        /// <summary>
        /// 获得用于客户端引用的COM组件
        /// </summary>
        /// <returns>包含用于客户端引用的COM组件的字符串</returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder f_sb = new StringBuilder();
            // Builds a single-line fragment from one string-table entry.
            f_sb.AppendLine(StringTable.StringTable.GetString2(865656));
            return f_sb;
        }

        /// <summary>
        /// 获得用于客户端引用的COM组件的名字
        /// </summary>
        /// <returns>包含用于客户端引用的COM组件的名字的字符串</returns>
        public override string EpClientAxdName()
        {
            // Returns an empty string, so callers get no component name from this provider.
            return "";
        }

        /// <summary>
        /// 证书厂商标识
        /// </summary>
        /// <returns>证书厂商标识</returns>
        public override string ZhengShuType()
        {
            // Vendor tag is a single fixed string-table entry.
            return StringTable.StringTable.GetString2(69820);
        }

        /// <summary>
        /// 获得用于客户端引用的js
        /// </summary>
        /// <returns>返回js函数数组</returns>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder f_sb = new StringBuilder();
            // Reads the application path from the current HTTP request; with no request,
            // HttpContext.Current is null and the exception reaches the caller, as there is no try
            // here.
            string strPath = HttpContext.Current.Request.ApplicationPath;

            // Each of the three lines places the application path between two string-table
            // entries, so a path such as "/app" appears in every line.
            f_sb.AppendLine(StringTable.StringTable.GetString2(188918) + strPath + StringTable.StringTable.GetString2(865878));
            f_sb.AppendLine(StringTable.StringTable.GetString2(188918) + strPath + StringTable.StringTable.GetString2(865966));
            f_sb.AppendLine(StringTable.StringTable.GetString2(866040) + strPath + StringTable.StringTable.GetString2(866068));
            return f_sb;
        }

        /// <summary>
        /// 校验Pin码
        /// </summary>
        /// <param name="strPin">Pin码</param>
        /// <returns>成功1失败0</returns>
        public override int CheckUserPin(string strPin)
        {
            // Always reports success; strPin is not checked.
            return 1;
        }

        /// <summary>
        /// 获得签名设备号
        /// </summary>
        /// <returns>多设备中跟用户名匹配的设备</returns>
        public override string GetDeviceNum()
        {
            // Uses a local instance instead of CAmgr, so this works without CAInit and leaves the
            // shared instance alone.
            object mgr = null;
            try
            {
                Type type = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(855392)));
                mgr = Activator.CreateInstance(type);
                // A device method is called with index 0 on the fresh instance, and its result is
                // converted with ToString.
                return mgr.GetType().InvokeMember(StringTable.StringTable.GetString2(866172), System.Reflection.BindingFlags.InvokeMethod, null, mgr, new object[] { 0 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(866202) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(855496) + ex.StackTrace);
                return "";
            }
            finally
            {
                // Clears only the local reference; CAmgr is not touched.
                mgr = null;
            }
        }

        /// <summary>
        /// Returns false, so this provider asks for no root certificate check.
        /// </summary>
        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// Always reports certificate type 1.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }
    }
}
