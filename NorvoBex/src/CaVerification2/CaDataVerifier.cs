/*
 * Verifies a signature against its original text through a remote signing server named in the
 * "loginServer" app setting, and reports "success" or "2". DataVerifyOnServer parses that setting
 * into the ip and port fields and then picks a route. Server type "2" uses the PayloadCodec route;
 * any other type uses two reflection routes into EpSignature.dll, tried in order. The reflection
 * routes rely on LoadEPSignatureType both returning a type and storing the loaded assembly in
 * epsignatureAssembly, which DataVerifyEphtkos reads afterwards. Every failure, including a
 * missing setting, is logged and turned into "2".
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Services;
using System.Windows.Forms;
using System.Xml.Serialization;
using NorvoBex;
using Connections;
using Sealing;
using ScanRecords;

namespace CaVerification2
{
    /// <summary>
    /// 远程证书验证
    /// </summary>
    internal class CaDataVerifier : NorvoBex.HNHTCA.HNHTCAImp
    {

        /// <summary>
        /// Set by each LoadEPSignatureType call and read by DataVerifyEphtkos to find more types in
        /// the same assembly, so it only holds a value after that load.
        /// </summary>
        private Assembly epsignatureAssembly;
        /// <summary>
        /// Server host and port, filled in by DataVerifyOnServer from the configuration before any
        /// verification route runs; each route passes them on to its signing component.
        /// </summary>
        private String ip;
        private int port;

        /// <summary>
        /// 构造函数
        /// </summary>
        public CaDataVerifier()
        {
            ip = "";
        }

        /// <summary>
        /// 证书类型
        /// <remarks>
        /// 远程验证证书，证书类型 287
        /// </remarks>
        /// </summary>
        /// <returns>返回证书类型</returns>
        public override int CAType()
        {

            return 287;
        }

        /// <summary>
        /// 远程服务器上验证
        /// </summary>
		/// <param name="orglan">原文</param>
		/// <param name="signature">签名信息</param>
		/// <param name="randomkid">证书唯一标识</param>
        /// <returns></returns>
		public override String DataVerifyOnServer(String orglan, String signature, String randomkid)
        {
            try
            {
                if (System.Configuration.ConfigurationManager.AppSettings["loginServer"] != null)
                {
                    String logincert = System.Configuration.ConfigurationManager.AppSettings["loginServer"].ToString();

                    
                    // The setting is expected as host:port@servertype; for example "host:9000@2"
                    // gives ip "host", port 9000 and server type "2". A value without ':' or '@',
                    // or with a non-numeric port, throws here and ends in the catch below with
                    // "2".
                    string[] vecname = logincert.Split(':');
                    ip = vecname[0];
                    string servers = vecname[1].Split('@')[1];
                    port = System.Convert.ToInt32(vecname[1].Split('@')[0]);

                    bool bret = false;
                    if ("2".Equals(servers))
                    {
                        bret = DataVerifyHebca(orglan, signature, randomkid);
                    }
                    else
                    {
                        // Because of the short-circuit, the EpSignature route runs only when the
                        // GlobalSign route returns false; if the GlobalSign route throws, control
                        // goes straight to the catch and the second route is not tried.
                        bret = dataVerifyGlobalSign(orglan, signature, randomkid) || DataVerifyEphtkos(orglan, signature, randomkid);
                    }
                    
                    if (bret)
                    {
                        return "success";
                    }
                }
                else
                {
                    // Caught by this method's own handler, so a missing setting is logged and
                    // yields "2" instead of reaching the caller.
                    throw new AlvorioCAException(0, "未配置远程验签服务地址", null);
                }

                return "2";
            }
            catch (Exception ex)
            {
                // Callers only see "2", so a failed verification and a configuration or loading
                // error look the same to them.
                this.WriteLog(CABase.LogLevel.Error, "验签异常：" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "2";
            }
        }

        /// <summary>
        /// Must run after DataVerifyOnServer has parsed ip and port. The first attempt reads the
        /// signature as Base64 and the text as bytes in the system default encoding; any exception
        /// there, such as invalid Base64, is swallowed and the fallback runs.
        /// </summary>
        private bool DataVerifyHebca(String orglan, String signature, String randomkid)
        {
            PayloadCodec.RecordSession(ConnectionOptions.Create(ip, port));
            ScanRecord result;
            try
            {
                Byte[] data = Encoding.Default.GetBytes(orglan);
                Byte[] sig = System.Convert.FromBase64String(signature);
                result = PayloadCodec.OpenPayloadWithTag(data, randomkid, null, sig);
                // A version of zero or more counts as success here, while the fallback below needs
                // a version above zero.
                if (System.Convert.ToInt32(result.GetVersion()) >= 0)
                {
                    return true;
                }
            }
            catch (Exception)
            {
                
            }
            // 证书服务器验签错误后,再使用sdk验证,因为sdk易被拦截
            result = PayloadCodec.OpenFromBase64(randomkid, "", false);
            // The fallback opens randomkid itself as Base64 and accepts only if its payload,
            // decoded with the default encoding, equals orglan exactly; exceptions here reach
            // DataVerifyOnServer's handler.
            if (result.GetVersion() > 0)
            {
                byte[] bValue = result.GetPayload();
                string orgContent = Encoding.Default.GetString(bValue);
                if (orglan.Equals(orgContent))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A factory method SealSignUtilEx on a created GlobalSign instance yields the verifier
        /// object. That object is pointed at the configured server, and VerifyP7 is then called
        /// with the signature, randomkid and the Base64 form of the text.
        /// </summary>
        private bool dataVerifyGlobalSign(String orglan, String signature, String randomkid)
        {
            Type TYPE_EpSignature = LoadEPSignatureType("GlobalSign.SealSigner.Util.SealSignUtilEx");
            object tempObject = "";
            try
            {
                tempObject = Activator.CreateInstance(TYPE_EpSignature);
            }
            catch (Exception)
            {
                throw new Exception("没有找到动态链接库的初始化方法[SealSignUtilEx]");
            }
            MethodInfo methodInfo = TYPE_EpSignature.GetMethod("SealSignUtilEx");
            if (methodInfo == null)
            {
                throw new Exception("该动态链接库不支持SealSignUtilEx函数(class:SealSignUtilEx)");
            }
            object object1 = methodInfo.Invoke(tempObject, new object[] { });
            // If the returned object has no Epserver or Port property, GetProperty gives null and
            // this line throws, which DataVerifyOnServer turns into "2".
            object1.GetType().GetProperty("Epserver").SetValue(object1, ip, null);
            object1.GetType().GetProperty("Port").SetValue(object1, System.Convert.ToInt32(port), null);

            MethodInfo methodInfo1 = TYPE_EpSignature.GetMethod("getCommManager");
            if (methodInfo1 == null)
            {
                throw new Exception("该动态链接库不支持getCommManager函数(class:SealSignUtilEx)");
            }
            object object2 = methodInfo1.Invoke(tempObject, new object[] { });
            object object3 = object2.GetType().GetMethod("convertBase64").Invoke(object2, new object[] { orglan });
            // Every "&#xA;" sequence is removed from the encoded text before it is passed to
            // VerifyP7.
            String str1 = String.Format("{0}", object3.ToString().Replace("&#xA;", ""));

            MethodInfo signVerifyP7Method = object1.GetType().GetMethod("VerifyP7");
            if (signVerifyP7Method == null)
            {
                throw new Exception("该动态链接库不支持VerifyP7函数(class:SealSignUtilEx)");
            }
            int verifyInt = System.Convert.ToInt32(signVerifyP7Method.Invoke(object1, new object[] { signature, randomkid, str1 }));
            // Only a status of exactly 200 counts as verified; any other number is a failure.
            if (verifyInt == 200)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same check through EpSignature.SealSignUtilEx, but the verifier is created directly and
        /// its server set by properties; each required member is checked and a missing one raises
        /// AlvorioCAException.
        /// </summary>
        private bool DataVerifyEphtkos(String orglan, String signature, String randomkid)
        {
            Type TYPE_EpSignature = LoadEPSignatureType("EpSignature.SealSignUtilEx");

            PropertyInfo ip_epserver = TYPE_EpSignature.GetProperty("Epserver");
            if (ip_epserver == null)
            {
                throw new AlvorioCAException(0, "EpSignature组件缺少所需成员", null);
            }
            object object1 = Activator.CreateInstance(TYPE_EpSignature);
            ip_epserver.SetValue(object1, ip, null);

            PropertyInfo ip_port = TYPE_EpSignature.GetProperty("Port");
            if (ip_port == null)
            {
                throw new AlvorioCAException(0, "EpSignature组件缺少所需成员", null);
            }
            ip_port.SetValue(object1, System.Convert.ToInt32(port), null);

            // Depends on the LoadEPSignatureType call above having just set epsignatureAssembly;
            // moving this before that call would read a stale or null assembly.
            Type TYPE_SealSignUtil = this.epsignatureAssembly.GetType("AlvorioSignature.SealSignUtil");
            MethodInfo m_init = TYPE_SealSignUtil.GetMethod("init");
            if (m_init == null)
            {
                throw new AlvorioCAException(0, "EpSignature组件缺少所需成员", null);
            }
            object object2 = Activator.CreateInstance(TYPE_SealSignUtil);
            // SealSignUtil is initialised before the text is encoded and VerifyP7 is called.
            m_init.Invoke(object2, null);

            Type TYPE_CommManager = this.epsignatureAssembly.GetType("AlvorioSignature.CommManager");
            MethodInfo m_encode = TYPE_CommManager.GetMethod("encode");
            if (m_encode == null)
            {
                throw new AlvorioCAException(0, "EpSignature组件缺少所需成员", null);
            }
            object object4 = Activator.CreateInstance(TYPE_CommManager);
            String str1 = m_encode.Invoke(object4, new object[] { orglan }).ToString();

            MethodInfo m_vp7 = TYPE_EpSignature.GetMethod("VerifyP7");
            if (m_vp7 == null)
            {
                throw new AlvorioCAException(0, "EpSignature组件缺少所需成员", null);
            }

            // As in the GlobalSign route, only a returned 200 means the signature verified.
            int iValue = System.Convert.ToInt32(m_vp7.Invoke(object1, new object[] { signature, randomkid, str1 }));
            if (iValue == 200)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Looks in the web application's bin folder under ASP.NET, otherwise in the executable's
        /// folder, stores the assembly in epsignatureAssembly and returns the named type; a load
        /// failure or an absent type raises AlvorioCAException.
        /// </summary>
        private Type LoadEPSignatureType(String typeName)
        {
            String svcPath = "";
            if (HttpContext.Current != null)
            {
                svcPath = HttpContext.Current.Server.MapPath("~/bin/");
            }
            else
            {
                svcPath = Application.StartupPath;
            }

            try
            {
                // LoadFile runs on every call, and the field is overwritten each time.
                epsignatureAssembly = Assembly.LoadFile(svcPath + "\\EpSignature.dll");
            }
            catch
            {
                throw new AlvorioCAException(0, "加载EpSignature.dll失败", null);
            }
            Type TYPE_EpSignature = epsignatureAssembly.GetType(typeName);
            if (TYPE_EpSignature == null)
            {
                throw new AlvorioCAException(0, "EpSignature.dll中找不到指定类型", null);
            }
            return TYPE_EpSignature;
        }
    }
}
