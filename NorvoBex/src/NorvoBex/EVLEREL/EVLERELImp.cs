/*
 * Specialises the TELROVIK driver, replacing its type code, COM ProgIDs, initialisation, shutdown
 * and server-side signature check while inheriting every other member. CAInit creates a COM object
 * late-bound and sets its licence property, CAClose drops both object references, and
 * DataVerifyOnServer delegates the check to SvsManager.
 */
using System;
using EpSignature;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Management;
namespace NorvoBex.EVLEREL
{
    /// <summary>
    /// 河北新农(CA)证书驱动
    /// </summary>
    class EVLERELImp : TELROVIK.TELROVIKImp
    {
        /// <summary>
        /// Holds the COM instance from CAInit until CAClose clears it.
        /// </summary>
        object g_clsHEBCA;
        object SelectSignCert;
        string[] ProgIDS = { "iWebPDF.PDFReader", "HebcaP11X.CertMgr.1" };
        public override int CAType()
        {
            return 345;
        }
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        #region "河北新农(CA)"

        public override int CAInit(int CAType)
        {
            try
            {
                // If the CLSID is not registered, CreateInstance throws and CAInit logs the error
                // and returns 0.
                Type objType = Type.GetTypeFromCLSID(new Guid("59B3BFD5-6CC5-4FFA-90E8-C1E5AFCB42E9")); //存放HEBCADLLLib的GUID      
                g_clsHEBCA = Activator.CreateInstance(objType);
                // InvokeMember with SetProperty assigns Licence through late binding, since the
                // instance is only typed as object here.
                objType.InvokeMember("Licence", System.Reflection.BindingFlags.SetProperty, null, g_clsHEBCA, new string[] { "YOUR_LICENCE_KEY" });
                return 1;
            }
            catch (Exception e)
            {
                ShowLog("HBNCA驱动初始化异常：" + e.Message + Environment.NewLine + "HBNCA错误堆栈为：" + e.StackTrace);
                return 0;
            }

        }

        public override void CAClose()
        {
            SelectSignCert = null;
            g_clsHEBCA = null;
        }

        /// <summary>
        /// 服务器验签
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Encoding.ASCII turns every non-ASCII character into '?', so only ASCII text
                // reaches the verifier unchanged; a result of 0 gives "0", anything else "1".
                if (SvsManager.VerifyCertSign(Encoding.ASCII.GetBytes(OrgDate), Cer, Ds) == 0)
                {
                    return "0";
                }
                return "1";
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "HBNCA服务器验签异常：" + e.Message + Environment.NewLine + "HBNCA错误堆栈为：" + e.StackTrace);
                return "0";
            }
        }
        #endregion
    }

}
