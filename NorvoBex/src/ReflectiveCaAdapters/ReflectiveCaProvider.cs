/*
 * Implements an obsolete certificate-authority provider on TALBEZAImp whose server check goes
 * through jcrypt.dll, loaded by reflection at call time. GetPlugin finds the application's base
 * folder, loads the assembly and returns the AlvorioBJCAApp.AlvorioJcrypt type. DataVerifyOnServer
 * creates that type, points it at the server from the CA_ServerIP_Port setting, may set a timeout,
 * and calls pkcs7SignData on the signed data. EpClientObj emits the alvoRioCACertObject control
 * that the EpClientJS script uses to fetch the certificate and sign the HASH field. T_SignInfo
 * returns fixed MSG_NO, MSG_DATA and TOKEN values.
 */
using System;
using System.Data.SqlClient;
using System.Configuration;
using System.Text;
using System.Collections.Generic;
using NorvoBex;
using System.Reflection;

namespace ReflectiveCaAdapters
{
    /// <summary>
    /// 文献法院北京CA
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    class ReflectiveCaProvider : NorvoBex.TALBEZA.TALBEZAImp
    {
        /// <summary>
        /// CA类型
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            // Returns the constant 64 on every call; AxiSignatureCaProvider returns 70.
            return 64;
        }


        /// <summary>
        /// 加载dll文件
        /// </summary>
        /// <returns></returns>
        private Type GetPlugin()
        {
            // Under ASP.NET the base folder is the site root from MapPath("~"); otherwise it is
            // the desktop executable's folder. Both are absolute paths, which Assembly.LoadFile
            // requires.
            string SystemDir = "";
            if (System.Web.HttpContext.Current != null)
                SystemDir = System.Web.HttpContext.Current.Server.MapPath("~");
            else
                SystemDir = System.Windows.Forms.Application.StartupPath;
            Assembly assembly;
            try
            {
                // Any load failure, whether the file is absent, unreadable or not a valid
                // assembly, becomes an AlvorioCAException with E_FILE_MISSING, and the original
                // exception is not kept.
                assembly = Assembly.LoadFile(SystemDir + "/jcrypt.dll");
            }
            catch
            {
                throw new AlvorioCAException((int)AlvorioCAError.E_FILE_MISSING, "文献法院jcrypt.dll文件丢失，请检查");
            }
            // GetType returns null rather than throwing when the full name is absent; that case
            // gets the same E_FILE_MISSING code but the OLE_NOT_INSTALL message.
            Type webclient = assembly.GetType("AlvorioBJCAApp.AlvorioJcrypt");
            if (webclient == null)
            {
                throw new AlvorioCAException((int)AlvorioCAError.E_FILE_MISSING, CommonError.OLE_NOT_INSTALL);
            }
            return webclient;
        }

        /// <summary>
        /// 服务端验证
        /// </summary>
        /// <param name="sourceData"></param>
        /// <param name="certData"></param>
        /// <param name="signedData"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string sourceData, string certData, string signedData)
        {
            // Each call loads the type through GetPlugin and creates a fresh instance with its
            // parameterless constructor, so no client state carries over between verifications.
            Type payClass = GetPlugin();
            object obj = Activator.CreateInstance(payClass);
            //方法
            MethodInfo payMethod = null;
            payMethod = payClass.GetMethod("ReSetServer");
            if (payMethod == null)
            {
                throw new AlvorioCAException((int)AlvorioCAError.E_FILE_MISSING, CommonError.OLE_NOT_INSTALL);

            }
            // The setting must be host:port. For "host:8000" this passes "host" and 8000 to
            // ReSetServer with "signServer" and 30. A missing setting makes Split throw on null, a
            // value without a colon fails at serverArray[1], and a non-numeric port fails in
            // Convert.ToInt32.
            string serverStr = System.Configuration.ConfigurationManager.AppSettings["CA_ServerIP_Port"];
            string[] serverArray = serverStr.Split(':');
            object[] param_plugin = new object[] { serverArray[0], Convert.ToInt32(serverArray[1]), "signServer", 30 };

            // Only a ReSetServer result of 0 leads to SetTimeOut. Any other result skips it
            // without an error, and verification still goes on to pkcs7SignData.
            int s1 = Convert.ToInt32(payMethod.Invoke(obj, param_plugin));
            if (s1 == 0)
            {
                payMethod = payClass.GetMethod("SetTimeOut");
                if (payMethod == null)
                {
                    throw new AlvorioCAException((int)AlvorioCAError.E_FILE_MISSING, CommonError.OLE_NOT_INSTALL);

                }
                // SetTimeOut gets the timeout as the string "30", while ReSetServer got the
                // integer 30; Invoke does not convert a string to a number, so each argument type
                // has to match the plugin's own signature.
                param_plugin = new object[] { "30" };
                payMethod.Invoke(obj, param_plugin);
            }
            
            payMethod = payClass.GetMethod("pkcs7SignData");
            param_plugin = new object[]{  signedData };
            if (payMethod == null)
            {
                throw new AlvorioCAException((int)AlvorioCAError.E_FILE_MISSING, CommonError.OLE_NOT_INSTALL);
            }
            // Any non-null return maps to signTure, whatever its content, and null maps to
            // signFalse; an exception thrown inside the plugin reaches the caller wrapped in
            // TargetInvocationException.
            object obj_s = payMethod.Invoke(obj, param_plugin);
            if (obj_s!=null)
            {
                return AlvorioConstant.signTure;
            }
            else
            {
                return AlvorioConstant.signFalse;
            }
        }



        /// <summary>
        /// 网页签章方式
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        { 
            StringBuilder strBuilder = new StringBuilder();
            // UseCustomLayOut is inherited; both branches append the same lines, so its value does
            // not change the returned markup.
            if (UseCustomLayOut)
            {
                // The hidden inputs start with fixed @-prefixed values, and the script replaces
                // MsgNo, sn, token and HASH with placeholders emitted verbatim. HASH has to be
                // assigned before SignMsg, because SignMsg is alvoRioCACertObject.SignData over
                // HASH's current value; CertPub comes from the same object's GetCert.
                strBuilder.AppendLine("<!--@NAME:CAless-->");
                strBuilder.AppendLine("<input id=\"MsgNo\" type=\"hidden\" name=\"MsgNo\" validation=\"\" value=\"@hqb6GF66nVrFWe7JCtzl\"/>");
                strBuilder.AppendLine("<input id=\"sn\" type=\"hidden\" name=\"sn\" value=\"@2GRp55JYZzP6avsIB3Cq\"/>");
                strBuilder.AppendLine("<input id=\"CertPub\" name=\"CA_CertPub\" type=\"hidden\" value=\"@bHg04Q7xPR4EBuIE9tTq\"/>");
                strBuilder.AppendLine("<input id=\"CA_SIGN_PHOTO\" name=\"CA_SIGN_PHOTO\" type=\"hidden\"/>");
                strBuilder.AppendLine("<input id=\"SignMsg\" type=\"hidden\" name=\"SignMsg\" validation=\"\" value=\"@lhiVqldz9npMCgQPTNCr\"/>");
                strBuilder.AppendLine("<input id=\"token\" name=\"token\" type=\"hidden\" value=\"@fOsGsQTEogWIMDUXkj1h\"/>");
                strBuilder.AppendLine("<input id=\"HASH\" name=\"HASH\" type=\"hidden\"  value=\"@qPzh0lnFntvcrAVVSnjn\"/>");
                strBuilder.AppendLine("<script language=\"javascript\">");
                strBuilder.AppendLine("document.getElementById('MsgNo').value = \"[#MsgNo#]\";");
                strBuilder.AppendLine("document.getElementById('sn').value = \"[#certSn#]\";");
                strBuilder.AppendLine("document.getElementById('token').value = \"[#token#]\";");
                strBuilder.AppendLine("document.getElementById('HASH').value = \"[#HASH#]\";");
                strBuilder.AppendLine("document.getElementById('CertPub').value = alvoRioCACertObject.GetCert();");
                strBuilder.AppendLine("document.getElementById('SignMsg').value = alvoRioCACertObject.SignData(document.getElementById('HASH').value);");
                strBuilder.AppendLine("alert(\"签章完成~\");");
                strBuilder.AppendLine("</script><!--NAME:CAEnd-->");
            }
            else
            {                
                strBuilder.AppendLine("<!--@NAME:CAless-->");
                strBuilder.AppendLine("<input id=\"MsgNo\" type=\"hidden\" name=\"MsgNo\" validation=\"\" value=\"@hqb6GF66nVrFWe7JCtzl\"/>");
                strBuilder.AppendLine("<input id=\"sn\" type=\"hidden\" name=\"sn\" value=\"@2GRp55JYZzP6avsIB3Cq\"/>");
                strBuilder.AppendLine("<input id=\"CertPub\" name=\"CA_CertPub\" type=\"hidden\" value=\"@bHg04Q7xPR4EBuIE9tTq\"/>");
                strBuilder.AppendLine("<input id=\"CA_SIGN_PHOTO\" name=\"CA_SIGN_PHOTO\" type=\"hidden\"/>");
                strBuilder.AppendLine("<input id=\"SignMsg\" type=\"hidden\" name=\"SignMsg\" validation=\"\" value=\"@lhiVqldz9npMCgQPTNCr\"/>");
                strBuilder.AppendLine("<input id=\"token\" name=\"token\" type=\"hidden\" value=\"@fOsGsQTEogWIMDUXkj1h\"/>");
                strBuilder.AppendLine("<input id=\"HASH\" name=\"HASH\" type=\"hidden\"  value=\"@qPzh0lnFntvcrAVVSnjn\"/>");
                strBuilder.AppendLine("<script language=\"javascript\">");
                strBuilder.AppendLine("document.getElementById('MsgNo').value = \"[#MsgNo#]\";");
                strBuilder.AppendLine("document.getElementById('sn').value = \"[#certSn#]\";");
                strBuilder.AppendLine("document.getElementById('token').value = \"[#token#]\";");
                strBuilder.AppendLine("document.getElementById('HASH').value = \"[#HASH#]\";");
                strBuilder.AppendLine("document.getElementById('CertPub').value = alvoRioCACertObject.GetCert();");
                strBuilder.AppendLine("document.getElementById('SignMsg').value = alvoRioCACertObject.SignData(document.getElementById('HASH').value);");
                strBuilder.AppendLine("alert(\"签章完成~\");");
                strBuilder.AppendLine("</script><!--NAME:CAEnd-->");
            }
            return strBuilder;
        }
        public override StringBuilder EpClientObj() {
            StringBuilder strBuilder = new StringBuilder();            
            // The id alvoRioCACertObject is the name the EpClientJS script calls GetCert and
            // SignData on, so the two must stay in step; zero width and height keep it invisible.
            strBuilder.AppendLine("<object id=\"alvoRioCACertObject\" width=\"0\" height=\"0\" classid=\"clsid:f1cad4d1-fb11-49ea-ac55-8c10ce3b3a32\">");
            strBuilder.AppendLine("</ObJEct>");
            return strBuilder;
        }
        public override StringBuilder EpClientJS4JS()
        {
            // This override and EpClientAxdName supply nothing: an empty builder and an empty
            // name.
            StringBuilder sqlBuilder = new StringBuilder();
            return sqlBuilder;
        }

        public override string EpClientAxdName()
        {
            return "";
        }
        /// <summary>
        /// 证书类型
        /// </summary>
        /// <returns>文本类CA或图片类CA</returns>
        public override string ZhengShuType()
        {
            return CAZhengShuType.TEXT_CA;
        }
        /// <summary>
        /// 检测证书口令是否连续错三次
        /// </summary>
        /// <param name="password"></param>
        /// <returns>返回 0：连续错三次  1：口令或证书错误  2：成功</returns>
        public override int CheckUserPin(string password)
        {
            // Returns 2 for any password; the PIN is never checked by this provider.
            return 2;
        }
        /// <summary>
        /// 电子数据接口
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary is built on each call with three fixed entries. The MSG_NO and
            // TOKEN values are the same strings as the initial values of the MsgNo and token
            // inputs in EpClientJS.
            Dictionary<string, string> outparams = new Dictionary<string, string>();
            outparams.Add(T_SignInfoConstant.MSG_NO, "@hqb6GF66nVrFWe7JCtzl");
            outparams.Add(T_SignInfoConstant.MSG_DATA, "这是服务端产生的需要签章的数据！@cmGA5TypEr2ymavrdW6X");
            outparams.Add(T_SignInfoConstant.TOKEN, "@fOsGsQTEogWIMDUXkj1h");
            return outparams;
        }
    }
}
