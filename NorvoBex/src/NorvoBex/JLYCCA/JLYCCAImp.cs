/*
 * Implements CommonCA for CA type 91; apart from the two envelope methods, every member returns a
 * fixed value or does nothing. GetEncryptSK and GetDecryptSK both locate Interop.CAPICOM.dll in
 * the web bin folder or the desktop startup folder, load it by path, and drive its certificate and
 * enveloped-data classes through reflection. Encryption takes the recipient certificate from a
 * caller-given file, and decryption takes it from AlvorioCer.cer in that same folder.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace NorvoBex.JLYCCA
{
    internal class JLYCCAImp : CommonCA
    {
        /// <summary>
        /// Returned unchanged by GetProgID: two empty strings.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };
        public override int CAType()
        {
            return 91;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        public override int CAInit(int CAType)
        {
            return 1;
        }
        public override void CAClose()
        {
        }
       
        public override int CertInit(int CertType,string szSignCert,string szEncCert)
        {
            return 1;
        }

        public override string GetCertSN()
        {
            return "";
        }

        public override string GetCertUnitName()
        {
            return "";
        }
        public override string GetCertValidDate()
        {
            return "";
        }
        public override string GetCertDN(string WhichDN)
        {
            return "";
        }
        public override string GetCertConext()
        {
            return "";
        }

        public override string SignData(string strData, short nDigest)
        {
            return "";
        }
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            // Returns "1" for any input without examining the data, certificate or signature.
            return "1";
        }
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            return "0";
        }

        public override string GetCertEncrypt()
        {
            return "";
        }

        /// <summary>
        /// Seals strData for the certificate stored in the file at strCertPath and returns the
        /// encrypted text on one line.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string strAppPath = "";
            // An HTTP context means a web host, so the interop assembly is expected in its bin
            // folder. Otherwise it is expected beside the executable.
            if (System.Web.HttpContext.Current != null)
            {
                strAppPath = System.Web.HttpContext.Current.Server.MapPath("~\\bin");
            }
            else
            {
                strAppPath = Application.StartupPath;
            }

            Assembly assembly = null;
            try
            {
                assembly = Assembly.LoadFile(strAppPath + "\\Interop.CAPICOM.dll");
            }
            catch
            {
                // A load failure becomes an AlvorioCAException that names the file.
                throw new AlvorioCAException(0,"CA模块文件[Interop.CAPICOM.dll]丢失，请参照《招投标驱动部署文档》部署。",null);
            }

            // ReadAllText has no try around it, so a missing or unreadable certificate file throws
            // to the caller.
            string certData = File.ReadAllText(strCertPath);
            Type[] types = assembly.GetTypes();
            object signer = null;
            // Each type implementing Certificate gets an instance that imports certData. Later
            // matches overwrite signer, so the last matching type's instance is the one used
            // below.
            foreach (Type t in types)
            {
                if (t.GetInterface("Certificate") != null)
                {
                    signer = Activator.CreateInstance(t);//得到实例
                    signer.GetType().InvokeMember("Import", BindingFlags.InvokeMethod, null, signer, new object[] { certData });//执行方法

                }
            }

            Type[] types1 = assembly.GetTypes();
            object envelopedData = null;
            object recipients = null;
            string encryValue = "";
            // For each type implementing EnvelopedData, a new envelope is built: signer is added
            // as recipient, Content is set to strData, and Encrypt(0) runs. encryValue keeps the
            // last result, and stays "" if no type matches.
            foreach (Type t in types1)
            {
                if (t.GetInterface("EnvelopedData") != null)
                {
                    envelopedData = Activator.CreateInstance(t);////得到实例
                    recipients = envelopedData.GetType().InvokeMember("Recipients", BindingFlags.GetProperty, null, envelopedData, null);
                    recipients.GetType().InvokeMember("Add", BindingFlags.InvokeMethod, null, recipients, new object[] { signer });
                    envelopedData.GetType().GetProperty("Content").SetValue(envelopedData, strData,null);
                    encryValue = envelopedData.GetType().InvokeMember("Encrypt", BindingFlags.InvokeMethod, null, envelopedData, new object[] { 0 }).ToString();
                }
            }
            // Removes carriage returns and line feeds so the result is a single line. For example,
            // "AB\r\nCD" becomes "ABCD".
            return encryValue.Replace("\r", "").Replace("\n", "");
        }

        /// <summary>
        /// Opens an envelope with the certificate from AlvorioCer.cer in the same folder as the
        /// interop assembly, and returns the recovered Content.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            string strAppPath = "";
            if (System.Web.HttpContext.Current != null)
            {
                strAppPath = System.Web.HttpContext.Current.Server.MapPath("~\\bin");
                
            }
            else
            {
                strAppPath = Application.StartupPath;
            }
            Assembly assembly = null;
            try
            {
                assembly = Assembly.LoadFile(strAppPath + "\\Interop.CAPICOM.dll");
            }
            catch
            {
                // Throws a plain Exception here, where GetEncryptSK throws AlvorioCAException for
                // the same failure.
                throw new Exception("CA模块文件[Interop.CAPICOM.dll]丢失，请从DllImport获取。");
            }
            string certData = File.ReadAllText(strAppPath + "\\AlvorioCer.cer");
            // The certificate class is taken by exact type name, not by the interface scan
            // GetEncryptSK uses.
            object signer = Activator.CreateInstance(assembly.GetType("CAPICOM.CertificateClass"));
            signer.GetType().InvokeMember("Import", BindingFlags.InvokeMethod, null, signer, new object[] { certData });//执行方法
            Type[] types = assembly.GetTypes();
            Type[] types1 = assembly.GetTypes();
            object envelopedData = null;
            object recipients = null;
            string encryValue = "";
            foreach (Type t in types1)
            {
                if (t.GetInterface("EnvelopedData") != null)
                {
                    envelopedData = Activator.CreateInstance(t);////得到实例
                    recipients = envelopedData.GetType().InvokeMember("Recipients", BindingFlags.GetProperty, null, envelopedData, null);
                    recipients.GetType().InvokeMember("Add", BindingFlags.InvokeMethod, null, recipients, new object[] { signer });
                    // Decrypt must run before Content is read, because Content then holds the
                    // recovered text. With several matching types, the last one's Content is
                    // returned.
                    envelopedData.GetType().InvokeMember("Decrypt", BindingFlags.InvokeMethod, null, envelopedData, new object[] { strData });
                    encryValue = envelopedData.GetType().InvokeMember("Content", BindingFlags.GetProperty, null, envelopedData, null).ToString();
                }
            }
            return encryValue;
        }
        public override StringBuilder EpClientJS()
        {
            return new StringBuilder();
        }
        public override StringBuilder EpClientObj()
        {
            return new StringBuilder();
        }
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override int CheckUserPin(string strPwd)
        {
            return 2;
        }

        public override int GetCerType()
        {
            return 1;
        }
    }
}
