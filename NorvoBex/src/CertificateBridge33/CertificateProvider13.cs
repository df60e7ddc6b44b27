/*
 * Adapts a COM key-reading object to the NorvoBex.CommonCA contract. CertInit creates keyInfo, the
 * certificate getters and SignData call into it, and CAClose drops it, so those calls work only
 * between CertInit and CAClose. Most methods catch exceptions, log them through ShowLog with a
 * numbered tag, and return an empty string or 0 instead of throwing. Several members return fixed
 * values without consulting the key. Another group emits the HTML object tag and JavaScript a
 * browser page needs to drive the matching client-side control.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.IO;
using System.Web;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using NorvoBex;
using System.Runtime.CompilerServices;
using CaContracts;
using GXCA_gKeyInfoLib;

namespace CertificateBridge33
{

    /// <summary>
    /// Each public member overrides a CommonCA member. The parameterless constructor at the end
    /// fills progIds, which GetProgID returns.
    /// </summary>
    internal class CertificateProvider13 : NorvoBex.CommonCA
    {
        //初始化类
        private GXCA_gKeyInfo keyInfo;

        //全局变量
        private string[] progIds;

        [MethodImpl(MethodImplOptions.NoInlining)] public override int CAType()
        {
            // Fixed identifier for this provider type, returned as-is and not checked against
            // anything here.
            return 293;

        }

        [MethodImpl(MethodImplOptions.NoInlining)] public override string[] GetProgID()
        {
            return progIds;

        }

        [MethodImpl(MethodImplOptions.NoInlining)] public override int CAInit(int p)
        {
            try
            {
                // Reports success without creating keyInfo; the key object only comes into being
                // in CertInit.
                return 1;
                
            }
            catch (Exception ex) 
            {
                // Every catch in this class logs a tag whose trailing number identifies the
                // method, followed by the exception message and stack trace.
                ShowLog("#CertificateProvider13.0#Error=" + ex.Message + Environment.NewLine + "trace=" + ex.StackTrace);
                return 0;
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)] public override void CAClose()
        {
            // After this, every key-backed call dereferences null. The guarded ones log and return
            // an empty result, while GetEncryptSK throws to its caller.
            keyInfo = null;

        }


        [MethodImpl(MethodImplOptions.NoInlining)] public override int CertInit(int p, string unitid, string servicekey)
        {
            try
            {
                // Creates a fresh key object on each call, replacing any earlier one; unitid and
                // servicekey are not passed to it. A COM creation failure, such as an unregistered
                // class, lands in the catch and yields 0.
                keyInfo = new GXCA_gKeyInfo();
              
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("#CertificateProvider13.1#Error=" + ex.Message + Environment.NewLine + "trace=" + ex.StackTrace);
                return 0;
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)] public override string GetCertSN()
        {
            try
            {
                // The second argument selects which result the parse call returns: this getter
                // uses 5, GetCertUnitName 1, GetCertValidDate 4 and GetCertDN 2, each with an
                // empty first argument.
                return keyInfo.GGZY_ParseCert("", 5);
            }
            catch (Exception ex) 
            {
                ShowLog("#CertificateProvider13.2#Error=" + ex.Message + Environment.NewLine + "trace=" + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)] public override string GetCertUnitName()
        {
            try
            {
                return keyInfo.GGZY_ParseCert("", 1);
            }
            catch (Exception ex) 
            {
                //获取单位名称
                ShowLog("#CertificateProvider13.3#Error=" + ex.Message + Environment.NewLine + "trace=" + ex.StackTrace);
                return "";
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)] public override string GetCertValidDate()
        {
            try
            {
                return keyInfo.GGZY_ParseCert("", 4);
            }
            catch (Exception ex)
            {
                ShowLog("#CertificateProvider13.4#Error=" + ex.Message + Environment.NewLine + "trace=" + ex.StackTrace);
                return "";
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)] public override string GetCertDN(string tag)
        {
            try
            {
                // The tag argument is not forwarded, so every tag yields the same result.
                return keyInfo.GGZY_ParseCert("", 2);
            }
            catch (Exception ex) 
            {
                ShowLog("#CertificateProvider13.5#Error=" + ex.Message + Environment.NewLine + "trace=" + ex.StackTrace);
                return "";
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)] public override string GetCertConext()
        {
            try
            {
                // Runs the key's PKCS1 call on an empty source so that the signing certificate can
                // be fetched afterwards; the signature read in the success branch is not returned.
                bool a = keyInfo.GGZY_PKCS1("");
                Int32 serr = 0;
                string sMsg = string.Empty;
                string Base64Info = null;
                // On success the GGZY_GetSignCert result is returned. On a false result the error
                // code and its formatted message are fetched but discarded, so the caller receives
                // null, which differs from the empty string returned when an exception is caught.
                if (a == true)
                {
                    Base64Info = keyInfo.GGZY_GetSignCert();

                    string signature = keyInfo.GGZY_GetSignData();

                }
                else
                {
                    serr = keyInfo.GGZY_GetLastError();
                    string s = keyInfo.GGZY_FormatError(serr);
                }
                return Base64Info;
            }
            catch (Exception ex)
            {
                ShowLog("#CertificateProvider13.6#Error=" + ex.Message + Environment.NewLine + "trace=" + ex.StackTrace);
                return "";
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)] public override string SignData(string szSrc, short hashMode)
        {
            try
            {
                // Signs szSrc through the key; hashMode is not passed on, so the hash choice is
                // left to the library.
                bool a = keyInfo.GGZY_PKCS1(szSrc);
                Int32 serr = 0;
                string sMsg = string.Empty;
                string strSign = null;
                // Success returns the GGZY_GetSignData result. Failure leaves strSign null after
                // reading the error details, while an exception returns an empty string and logs
                // szSrc with it.
                if (a == true)
                {
                    string Base64Info = keyInfo.GGZY_GetSignCert();

                    string signature = keyInfo.GGZY_GetSignData();
                  
                    strSign = signature;
                }
                else
                {
                    serr = keyInfo.GGZY_GetLastError();
                    string s = keyInfo.GGZY_FormatError(serr);
                   
                }
                return strSign;
            }
            catch (Exception ex)
            {
                ShowLog("#CertificateProvider13.7#Error=" + ex.Message + Environment.NewLine + "trace=" + ex.StackTrace + ",szSrc=" + szSrc);
                return "";
            }
         
        }


        [MethodImpl(MethodImplOptions.NoInlining)] public override string DataVerify(string szSrc, string szCert, string SignValue, short hashMode, string encode, short metaType, short Encrypt)
        {
            try
            {
                // Returns the fixed string "1" without examining the source, certificate or
                // signature.
                return "1";
            }
            catch (Exception ex)
            {
                ShowLog("#CertificateProvider13.8#Error=" + ex.Message + Environment.NewLine + "trace=" + ex.StackTrace + ",szSrc=" + szSrc + ",szCert=" + szCert + ",SignValue=" + SignValue);
                return "-1";
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)] public override string DataVerifyOnServer(string szSrc, string szCert, string SignValue)
        {

            try
            {
                // Returns the fixed string "-1" for every input. The catch branch returns "1" and
                // logs through WriteLog at Error level rather than ShowLog.
                return "-1";
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "#CertificateProvider13.9#Error=" + ex.Message + Environment.NewLine + "trace=" + ex.StackTrace);
                return "1";
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)] public override string GetCertEncrypt()
        {
            try
            {
                // Returns an empty string; no encryption certificate is read from the key.
                return "";
            }
            catch (Exception ex)
            {
                ShowLog("#CertificateProvider13.10#Error=" + ex.Message + Environment.NewLine + "trace=" + ex.StackTrace);
                return "";
            }
        }
        //从硬件密钥介质中导出公钥
        //步骤：先获取本地存放加密证书的路径,若文件存在则删除;调用接口导出;读取文件
        [MethodImpl(MethodImplOptions.NoInlining)] public override string GetEncryptSK(string sn, string strCert)
        {
            //本地存放文件路径(字符串)
            string sPath = System.AppDomain.CurrentDomain.BaseDirectory;
            // Deletes any file left by a previous export, so the existence check after the export
            // only sees a file written by this call. The path is fixed under the application base
            // directory, so every call shares it. There is no try/catch here: file errors and a
            // null keyInfo reach the caller.
            if (File.Exists(sPath + "ExportPK.ini"))
            {
                File.Delete(sPath + "ExportPK.ini");
            }
            string flpkPath = sPath + "ExportPK.ini";
            // sn and the target path go to the key library, which writes the exported data to that
            // file; strCert is not used. A false result returns an empty string, as does a true
            // result that left no file.
            bool ip = keyInfo.GGZY_EncryptFile(sn, flpkPath);
            if (ip == true)
            {
                //公钥证书文件存在，读为Base64
                if (File.Exists(flpkPath))
                {
                    return ReadEncryptSKFromFile(flpkPath);
                }
                return "";
            }
            return "";
        }
        [MethodImpl(MethodImplOptions.NoInlining)] private string ReadEncryptSKFromFile(string filename)
        {
            // Reads the whole file in a single Read call and Base64-encodes the bytes. For
            // example, a 256-byte file becomes 86 groups of up to 3 bytes, each written as 4
            // characters with the last one padded, giving 344 characters.
            FileStream fs = new FileStream(filename, FileMode.Open);
            byte[] byData = new byte[fs.Length];
            fs.Read(byData, 0, byData.Length);
            string skstr = Convert.ToBase64String(byData);
            fs.Close();
            return skstr;
        }


        [MethodImpl(MethodImplOptions.NoInlining)] public override string GetDecryptSK(string strEncKey)
        {
            try
            {
                // Returns an empty string whatever strEncKey holds.
                return "";
            }
            catch (Exception ex)
            {
                ShowLog("#CertificateProvider13.11#Error=" + ex.Message + Environment.NewLine + "trace=" + ex.StackTrace);
                return "";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)] public override StringBuilder EpClientJS()
        {
            // MachinePR from the application settings overrides the built-in value; a missing or
            // empty setting falls back to the literal below.
            string strMac = ConfigurationManager.AppSettings["MachinePR"];
            if (string.IsNullOrEmpty(strMac))
            {
                strMac = "32F399F1C92BE0D29F4618FE195F0DECCA68D8B15C6FCE362A3CC8CB4EC7B483956360291A2B2CD33A54D50A06BC1B1270E7266C12594A1DE7BCA567AC95BFE1803E9D3B51246C90C014707461C4B05856BB7DF65D57338996CCB732110814C20B2CBFFBE55274E143A03FAB6C03DF1686D2D659A80E32976B690DBEEB639";
            }
            StringBuilder builder = new StringBuilder();

            builder.AppendLine("var itoKeyMgr;");
            builder.AppendLine("var m_LocalMachineEnvelope=null;");
            builder.AppendLine("var m_EncryptResult=null;");
            builder.AppendLine("var strEnvelope=\"You can put your envelope here.\"; ");
            builder.AppendLine("var LAYOUTTYPE1 = 1;");
            builder.AppendLine("var ismax = 0;");
            builder.AppendLine("var uniqueid;");

            builder.AppendLine("function createUKeyMgrObj()");
            builder.AppendLine("{");
            // The value is placed between single quotes unescaped, so it must contain no quote or
            // line break for the generated script to stay valid.
            builder.AppendLine("m_MachinePr = '" + strMac + "';");
            // GXCA_UKeyMgrObj is the element id declared by the object tag from EpClientObj or
            // EpClientJS4JS, so that tag must be on the page before createUKeyMgrObj runs.
            builder.AppendLine("  GXCA_UKeyMgrObj.KeyMac = m_MachinePr;");
            builder.AppendLine("}");
            
            builder.AppendLine("function SetAppInfo(){ GXCA_UKeyMgrObj.SetAppInfo();}");
            builder.AppendLine("function GetUIParam(szUIType, szKeyMac){ ");
            // Only layout type 1 maps to a named layout; any other type gets an empty string.
            builder.AppendLine("  if (szUIType == LAYOUTTYPE1){return \"CX_NEWLAYOUTTYPE\";}    "); 
            builder.AppendLine("  return \"\";");
            builder.AppendLine("} "); 
            
            builder.AppendLine("function pagLoadFun() { ");
            // Page-load entry point: sets the control's KeyMac first, then clears uniqueid.
            builder.AppendLine("    createUKeyMgrObj();  uniqueid=\"\"; ");
            builder.AppendLine("    } ");
            return builder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] public override StringBuilder EpClientObj()
        {
       
            StringBuilder builder = new StringBuilder();
            // The codebase is relative to the current page, one directory up. EpClientJS4JS builds
            // the same tag with a path rooted at the application instead.
            builder.AppendLine("<object   ID=\"GXCA_UKeyMgrObj\"   name=\"GXCA_UKeyMgrObj\"   CLASSID=\"CLSID:7C75D7A3-B3BD-4CCD-8498-322203FC8F1F\"  ");
            builder.AppendLine("codebase=\"../Code/GXCA_UKeyMgr.cab#VERSION=1,0,3,47\"   Param=\"KeyId:KeyID;KeyMac:KeyMac\" ></object>");
            return builder;
        }
        [MethodImpl(MethodImplOptions.NoInlining)] public override string EpClientAxdName()
        {
            return "";
        }
        [MethodImpl(MethodImplOptions.NoInlining)] public override string ZhengShuType()
        {
            return ".epo";
        }
        [MethodImpl(MethodImplOptions.NoInlining)] public override StringBuilder EpClientJS4JS()
        {
            StringBuilder strBulider = new StringBuilder();
            // Needs a live HTTP request: HttpContext.Current is null outside one, and this line
            // then throws. TrimEnd avoids a double slash, so ApplicationPath "/" gives "/Code/"
            // and "/app" gives "/app/Code/".
            string codebasePath = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/Code/";
            strBulider.AppendLine("    <object   ID=\"GXCA_UKeyMgrObj\"   name=\"GXCA_UKeyMgrObj\"   CLASSID=\"CLSID:7C75D7A3-B3BD-4CCD-8498-322203FC8F1F\"     codebase=\"" + codebasePath + "GXCA_UKeyMgr.cab#VERSION=1,0,3,47\"   Param=\"KeyId:KeyID;KeyMac:KeyMac\" >  </object>");

            return strBulider;
        }
        /// <summary>
        /// 获取设备号
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)] public override string GetDeviceNum()
        {
            try
            {
                // Late-binds a COM class by CLSID and calls its GetMachineStr method by name
                // through reflection. An unregistered class, a missing method or a null result
                // throws and becomes an empty string, with nothing logged.
                object obj2 = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("199E0977-FEAD-42DA-97FE-09B788FC5080")));
                return obj2.GetType().InvokeMember("GetMachineStr", System.Reflection.BindingFlags.InvokeMethod, null, obj2, null).ToString();
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// 验证PIN码
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)] public override int CheckUserPin(string pin)
        {
            //默认验证成功
            return 1;

        }//结束CheckUserPin方法

        /// <summary>
        /// 获取证书类型值
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)] public override int GetCerType()
        {
            //0 机构证书；1 个人证书
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] public override bool IsNeedCheckCertEncrypt()
        {
            //默认不需要验证窃取加密方法标识
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] public override System.Collections.Generic.Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary is built on each call, so callers can change it freely; its first
            // two values match the entries of progIds.
            return new Dictionary<string, string>
            {
                { "SilverlightPluginObjects", "AlvorioCaAxc.GXCAClientKey_Axc" },
                { "NPPluginObject", "GXCAClientKey" },
                { "OCXClassId", "CLSID:C72DBCE0-DEB2-40FB-8F70-5A008BF5E6A0" }
            };
        }

        [MethodImpl(MethodImplOptions.NoInlining)] public CertificateProvider13()
        {
            // progIds is filled here and nowhere else. GetProgID returns this array itself, so a
            // caller that changes its elements changes them for later calls too.
            progIds = new string[2] { "AlvorioCaAxc.GXCAClientKey_Axc", "GXCAClientKey" };
        }
    }
}
