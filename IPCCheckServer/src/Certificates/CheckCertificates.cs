/*
 * Initializes a mobile certificate through a CA object. It sends a signing request, verifies the
 * returned signature on the server, and publishes the certificates to static fields, the Gloab
 * globals, an ini file and a text file. The static fields hold process-wide CA state.
 * CAParamInstance supplies the server parameters, and write_txt writes the file.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using MessageObject;
using NorvoBex;
using System.Collections.Generic;
using System.Windows.Forms;
using MessageObject.Helpers;

namespace IPCCheckServer.Certificates
{
    public class CheckCertificates
    {
        /// <summary>
        /// Replaced on every CheckALVELIOInit call.
        /// </summary>
        public static CABase cbase = null;

        public static bool IsScanCode = false;

        /// <summary>
        /// Set to 1 after a request whose signature the server accepted, and 0 otherwise.
        /// CheckALVELIOInit returns it.
        /// </summary>
        public static int IsCAInit = 0;

        public static string MPEncert = "";

        public static string MPSigncert = "";
        /// <summary>
        /// 移动证书CA初始化
        /// </summary>
        /// <returns>0:不成功；1：成功</returns>
        public static int CheckALVELIOInit()
        {
            // The ini certificate entries are cleared first, so a failed run leaves no old values
            // behind. IsScanCode is saved so it can be restored on failure.
            try
            {
                Ini pini = new Ini();
                pini.SetValue("mpcert", "mpenccert", "");
                pini.SetValue("mpcert", "mpsigncert", "");
                bool OldIsScanCode = IsScanCode;
                cbase = AlvoRioCA.GetCAInstance(195);
                Dictionary<string, string> paramInstance = CAParamInstance();
                paramInstance["hmack"] = "YOUR_APP_ID";
                NorvoBex.TBFile.TBFileCAContext context = NorvoBex.TBFile.TBFileCAContext.getInstance(paramInstance);
                context.body.qrinfo.des = "测试操作";
                // One signature object is requested, so signatureobjects[0] below is the result
                // for ALVELIO.
                context.body.qrinfo.signatureobjects.Add(new NorvoBex.TBFile.SignBean { oid = "", org = "ALVELIO" });

                // On success the signing certificate is published before verification because
                // DataVerifyOnServer takes it as input. Any answer other than "Y" rolls back the
                // ini entries, the global and the flags, and returns 0.
                if (cbase.ProcessTBFileRequest(context).IsGood)
                {
                    IsScanCode = true;
                    IsCAInit = 1;
                    MessageObject.Helpers.Gloab.MobileCertSign = context.body.qrinfo.certobject.signcert;
                    string signed = context.body.qrinfo.signatureobjects[0].signed.ToString();
                    string returnrusult = cbase.DataVerifyOnServer("ALVELIO", MessageObject.Helpers.Gloab.MobileCertSign, signed);
                    if (!"Y".Equals(returnrusult))
                    {
                        pini.SetValue("mpcert", "mpenccert", "");
                        pini.SetValue("mpcert", "mpsigncert", "");
                        MessageObject.Helpers.Gloab.MobileCertSign = "";
                        IsScanCode = OldIsScanCode;
                        IsCAInit = 0;
                        return 0;
                    }
                }
                else
                {
                    // A failed request restores the flags but does not return. The certificate
                    // fields are still written below and the method returns 0, or the catch
                    // returns 0 if parsing them throws.
                    IsScanCode = OldIsScanCode;
                    IsCAInit = 0;
                }
                
                pini.SetValue("mpcert", "mpenccert", context.body.qrinfo.certobject.decryptcert);
                pini.SetValue("mpcert", "mpsigncert", context.body.qrinfo.certobject.signcert);

                MessageObject.Helpers.Gloab.MobileCertEnc = context.body.qrinfo.certobject.decryptcert;
                MessageObject.Helpers.Gloab.MobileCertSign = context.body.qrinfo.certobject.signcert;

                // The signing certificate's serial number is stored in Gloab.BztDogNum and under
                // mpYT in the ini. The encryption certificate goes to sn.txt.
                X509Certificate2 x509 = new System.Security.Cryptography.X509Certificates.X509Certificate2(System.Text.Encoding.Default.GetBytes(MessageObject.Helpers.Gloab.MobileCertSign));
                MessageObject.Helpers.Gloab.BztDogNum = x509.SerialNumber;
                pini.SetValue("mpcert", "mpYT", x509.SerialNumber);

                write_txt(MessageObject.Helpers.Gloab.MobileCertEnc, "sn.txt");
                return IsCAInit;
            }
            catch (Exception)
            {
                return 0;
            }

        }

        /// <summary>
        /// CAinitparam
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> CAParamInstance()
        {
            Dictionary<string, string> paramInstance = new Dictionary<string, string>();
            // A null or empty MP_ServerURL falls back to a built-in default, and the special
            // control type overrides whichever URL was chosen. The other entries are fixed, and
            // CheckALVELIOInit adds hmack afterwards.
            string idaasurl = DetectionContext.Instance.MP_ServerURL == "" || DetectionContext.Instance.MP_ServerURL == null ? "http://203.0.113.10:8080/ca_front" : DetectionContext.Instance.MP_ServerURL;
            if (DetectionContext.Instance.SpecialControls == ControlFactoryTypes.VALLETIA_LIN_YI)
            {
                idaasurl = "http://203.0.113.11:8080/ussp";
            }
            paramInstance["serverurl"] = idaasurl;
            paramInstance["randomNumber"] = "20171218";
            paramInstance["skey"] = "YOUR_KEY";
            paramInstance["clientIp"] = "20171218";
            return paramInstance;
        }

        public static void write_txt(string content, string txtName)
        {
            // Writes content plus a line break to the config folder under the application's
            // startup path, whereas CheckEngine uses the current directory. The folder is created
            // if it is missing, and any existing file is deleted first.
            string filepath = Application.StartupPath + "\\config\\" + txtName;
            if (!Directory.Exists(Application.StartupPath + "\\config"))
            {
                Directory.CreateDirectory(Application.StartupPath + "\\config");
            }
            if (File.Exists(filepath))
            {
                File.Delete(filepath);
            }
            StreamWriter sw = File.CreateText(filepath);
            sw.WriteLine(content);
            sw.Close();
        }

    }
}
