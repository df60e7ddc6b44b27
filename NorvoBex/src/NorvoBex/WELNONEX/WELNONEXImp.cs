/*
 * Verifies signatures on the server through a COM interop assembly that is loaded at run time and
 * driven by reflection, with a second COM verifier as fallback. DataVerifyOnServer loads the
 * assembly from the bin folder, points a verification client at the CAVerifyURL host:port and
 * verifies the attached PKCS#7 signature. A result of 200 is followed by local checks of the
 * signer and the content. Any other result retries through DataVerifyOld, which uses the ks_
 * provider settings that init stores. Success is "0" and failure is "1".
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Reflection;
using System.Configuration;
using System.Security.Cryptography.Pkcs;
namespace NorvoBex.WELNONEX
{
    class WELNONEXImp : NorvoBex.HNXAYQCA.HNXAYQCAImp
    {
        /// <summary>
        /// Provider settings that init writes and XAVerifySignData passes to KS_SetProv; init must
        /// run before the verifier reads them.
        /// </summary>
        String ks_provider = "";
        int ks_alg;
        /// <summary>
        /// DataVerifyOld passes an empty path to init, so this default is the path sent to
        /// KS_SetProv.
        /// </summary>
        String ks_path = @"C:\CONT\?";
        public override int CAType()
        {
            return 212;
        }
        private void init(string p_provider, int p_alg, string p_path)
        {
            // Null or empty strings leave the current provider and path in place.
            if (p_provider != null && p_provider != "")
            {
                ks_provider = p_provider;
            }
            if (p_alg.ToString() != "")
            {
                ks_alg = p_alg;
            }
            if (p_path != null && p_path != "")
            {
                ks_path = p_path;
            }
        }
        private string XAVerifySignData(string indata, string signdata, string cert, int hashAlg)
        {
            Object verifier;
            // Creates a new COM instance from the same class id as the TCSafeTool tag in
            // HNXAOCAImp and calls it late-bound. An unregistered class makes CreateInstance
            // throw.
            verifier = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("17F8D3CF-857C-4D7C-9355-7A2398930B6A")));
            // The provider is set on this instance before verifying, and the return value is
            // ignored.
            verifier.GetType().InvokeMember("KS_SetProv", System.Reflection.BindingFlags.InvokeMethod, null, verifier, new object[] { ks_provider, ks_alg, ks_path });
            // The result is converted with ToString, so a null return throws
            // NullReferenceException instead of giving a code.
            return verifier.GetType().InvokeMember("KS_VerifySignData", System.Reflection.BindingFlags.InvokeMethod, null, verifier, new object[] { indata, signdata, cert, hashAlg }).ToString();
        }
        /// <summary>
        /// Uses the opposite convention to DataVerifyOnServer: it returns "1" when the control
        /// reports "0", and "0" for any other reply or exception. The caller maps "1" back to
        /// success.
        /// </summary>
        private string DataVerifyOld(string strOrgData, string strCer, string StrDs)
        {
            try
            {
                // Passes 0 as the algorithm and an empty path, so ks_path keeps its default.
                this.init("XACA", 0, "");
                if (this.XAVerifySignData(strOrgData, StrDs, strCer, 0) == "0")
                    return "1";
                else
                    return "0";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HNXXCA验签异常：" + ex.Message + Environment.NewLine + "HNXXCA错误堆栈为：" + ex.StackTrace);
                // An exception counts as not verified under this method's convention.
                return "0";
            }
        }
        private Type GetDynCAType()
        {
            // Inside a web request the assembly is looked up in the site's bin folder; otherwise
            // it is looked up beside the executable.
            string path = System.Web.HttpContext.Current != null ? System.Web.HttpContext.Current.Server.MapPath("~\\bin") : Application.StartupPath;
            Assembly ass;
            try
            {
                // Assembly.LoadFile needs an absolute path, which both sources give. Any load
                // failure is replaced by a message naming the file.
                ass = Assembly.LoadFile(path + "\\" + "Interop.NetONEX.dll");
            }
            catch
            {
                throw new Exception("CA模块文件[Interop.NetONEX.dll]丢失，请从DllImport获取。");
            }
            // GetType returns null rather than throwing when the type name is absent, hence the
            // explicit check.
            Type t = ass.GetType("NetONEX.MainXClass");
            if (t == null)
            {
                throw new Exception("CA模块丢失，请检查。");
            }
            return t;

        }
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                Type caType = GetDynCAType();
                // A missing setting leaves hostUrl null so Split throws, and a value without a
                // colon makes [1] throw. Both reach the catch and return "1". For "name:8000",
                // host is "name" and port is "8000".
                string hostUrl = ConfigurationManager.AppSettings["CAVerifyURL"];
                string host = hostUrl.Split(':')[0];
                string port = hostUrl.Split(':')[1];

                Object main = "";
                try
                {
                    main = Activator.CreateInstance(caType);
                }
                catch (Exception ex)
                {
                    throw new Exception("创建CA模块实例失败。");
                }
                // CreateSVSClientXInstance, CreateBase64XInstance and SVSVerifyPKCS7Attached are
                // each checked for null, so a module lacking one fails with a message naming it.
                MethodInfo svsClientGetInstanceMethod = caType.GetMethod("CreateSVSClientXInstance");
                if (svsClientGetInstanceMethod == null)
                {
                    throw new Exception("CA模块函数CreateSVSClientXInstance丢失，请检查。");
                }
                object svsClient = svsClientGetInstanceMethod.Invoke(main, new object[] { });
                //设置attribute
                svsClient.GetType().GetProperty("ServerAddress").SetValue(svsClient, host, null);
                // The port text must parse as an integer, otherwise Convert.ToInt32 throws and the
                // method returns "1".
                svsClient.GetType().GetProperty("ServerPort").SetValue(svsClient, Convert.ToInt32(port), null);
                // 解析OrgData 生成base64编码
                MethodInfo base64GetInstanceMethod = caType.GetMethod("CreateBase64XInstance");
                if (base64GetInstanceMethod == null)
                {
                    throw new Exception("CA模块函数CreateBase64XInstance丢失，请检查。");
                }
                object base64Encode = base64GetInstanceMethod.Invoke(main, new object[] { });
                // The original data goes through the module's Base64 encoder, and the result is
                // compared with the signed content further down.
                object srcData = base64Encode.GetType().GetMethod("EncodeString").Invoke(base64Encode, new object[] { OrgDate });
                string.Format("{0}", srcData.ToString().Replace("'", "''"));

                MethodInfo verifyMethod = svsClient.GetType().GetMethod("SVSVerifyPKCS7Attached");
                if (verifyMethod == null)
                {
                    throw new Exception("CA模块函数SVSVerifyPKCS7Attached丢失，请检查。");
                }
                // The module's verify receives only the signature, so the original data is
                // compared separately. 200 is the only value treated as success, and every other
                // result falls through to DataVerifyOld.
                var result = Convert.ToInt32(verifyMethod.Invoke(svsClient, new object[] { Ds }));
                if (result == 200)
                {
                    SignedCms signedCms = new SignedCms();
                    // Decoding the same signature locally exposes its signed content. Invalid
                    // Base64 or a malformed CMS structure throws and yields "1".
                    signedCms.Decode(Convert.FromBase64String(Ds));
                    // Both sides are reduced to Base64 of raw bytes: srcData is decoded and
                    // re-encoded, the embedded content is encoded, and the two strings must match
                    // exactly. IsSignedBy(Ds, Cer) must also be true, and && skips the content
                    // check when it is false.
                    return IsSignedBy(Ds, Cer) && Convert.ToBase64String(Convert.FromBase64String(srcData.ToString())).Equals(Convert.ToBase64String(signedCms.ContentInfo.Content)) ? "0" : "1";
                }
                else if (DataVerifyOld(OrgDate, Cer, Ds) == "1")//验签不通过判断是否属于一体机ca(一体机ca是证书1.2.2.0102 新安证书是证书1.7.2.1206)
                    return "0";
                else
                    return "1";
            }
            catch (Exception ex)
            {
                // Any failure in loading, configuration, reflection or decoding is logged with its
                // stack trace and reported as "1".
                WriteLog(LogLevel.Error, "HNXXCA验签异常：" + ex.Message + Environment.NewLine + "HNXXCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }
    }
}
