/*
 * Adapts a COM certificate control to the CommonCA contract: CAInit creates the control, CertInit
 * sets its choose type, and each certificate reader then selects a certificate with SetCertEx and
 * asks GetCertInfo for one field by number. Signing, attached-signature checks and envelope
 * encryption and decryption go through the same control and share its current selection.
 * DataVerifyOnServer works apart from the control: it loads a server assembly from disk by
 * reflection and drives it with the host and port in the HBCAServerNet app setting. The EpClient
 * methods build HTML script fragments for the page. Errors are caught in each method, logged, and
 * turned into an empty string, 0, or a string-table result code.
 */
using NorvoBex;
using NorvoBex.TALBEZA;
using JITComVCTKLib;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using System.Windows.Forms;

namespace CertificateBridge51
{
    /// <summary>
    /// Gets ShowLog, WriteLog and UseCustomLayOut from NorvoBex.CommonCA, and callers use it only
    /// through these overrides.
    /// </summary>
    internal class CaCertificateService : NorvoBex.CommonCA
    {
        /// <summary>
        /// Set by CAInit and cleared by CAClose. Each method that uses it does so inside a try, so
        /// a call before a successful CAInit or after CAClose ends in that method's catch block and
        /// returns its failure value.
        /// </summary>
        private JITVCTKClass certControl;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType() { return 15; }

        /// <summary>
        /// Filled once by the constructor. GetProgID returns this same array reference, so a caller
        /// that changes its elements changes what later calls see.
        /// </summary>
        private string[] progIds; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetProgID() { return this.progIds; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAInit(int timeout)
        {
            try
            {
                // Creating the COM object is the only setup step; 1 means ready, and 0 means the
                // exception was logged.
                this.certControl = new JITVCTKClass();
                return 1;
            }
            catch (Exception exception)
            {
                this.ShowLog("初始化证书环境出错，错误原因：" + exception.Message + Environment.NewLine + "StackTrace:" + exception.StackTrace);
                return 0;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Only drops the reference. Later calls that touch certControl fail into their catch
            // blocks until CAInit runs again.
            certControl = null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CertInit(int timeout, string checkCert, string dataSignAlg)
        {
            try
            {
                // Choose type 1 is set once here, before any certificate is selected or read.
                certControl.SetCertChooseType(1);
                return 1;
            }
            catch (Exception exception)
            {
                this.ShowLog("读取证书序列号出错，初始化证书失败。\n错误原因：" + exception.Message + Environment.NewLine + "StackTrace:" + exception.StackTrace);
                return 0;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // Each reader selects the certificate again with the same arguments before reading
                // it, so the readers do not depend on the order in which they are called.
                this.certControl.SetCertEx(StringTable.StringTable.GetString2(485168), StringTable.StringTable.GetString2(308536), "", "", "", StringTable.StringTable.GetString2(761374), "");
                // Field 2 of the selection made with entry 308536 is read. GetCertUnitName,
                // GetCertValidDate and GetCertConext differ only in the field number they pass: 9,
                // 6 and 8.
                return this.certControl.GetCertInfo(StringTable.StringTable.GetString2(308536), 2, "");
            }
            catch (Exception exception)
            {
                this.ShowLog("读取证书序列号出错：" + exception.Message + Environment.NewLine + "StackTrace:" + exception.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                this.certControl.SetCertEx(StringTable.StringTable.GetString2(485168), StringTable.StringTable.GetString2(308536), "", "", "", StringTable.StringTable.GetString2(761374), "");
                // Field 9 of the same selection that GetCertSN reads.
                return this.certControl.GetCertInfo(StringTable.StringTable.GetString2(308536), 9, "");
            }
            catch (Exception exception)
            {
                base.ShowLog("读取证书关联单位出错." + exception.Message + Environment.NewLine + "StackTrace:" + exception.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                this.certControl.SetCertEx(StringTable.StringTable.GetString2(485168), StringTable.StringTable.GetString2(308536), "", "", "", StringTable.StringTable.GetString2(761374), "");
                // Field 6 of the same selection; the text comes back exactly as the control
                // returns it, with no date parsing.
                return this.certControl.GetCertInfo(StringTable.StringTable.GetString2(308536), 6, "");
            }
            catch (Exception exception)
            {
                base.ShowLog("读取证书有效期出错." + exception.Message + Environment.NewLine + "StackTrace:" + exception.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertDN(string FileName)
        {
            try
            {
                // The result is the same literal on every call, whatever FileName is and whatever
                // state the control is in.
                return "LICENSE-KEY-PLACEHOLDER";//提供给客户端的授权加密串
            }
            catch (Exception exception)
            {
                this.ShowLog("" + exception.Message + Environment.NewLine + "StackTrace:" + exception.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                this.certControl.SetCertEx(StringTable.StringTable.GetString2(485168), StringTable.StringTable.GetString2(308536), "", "", "", StringTable.StringTable.GetString2(761374), "");
                // Field 8 of the 308536 selection. GetCertEncrypt reads the same field number from
                // the 308618 selection.
                return this.certControl.GetCertInfo(StringTable.StringTable.GetString2(308536), 8, "");
            }
            catch (Exception exception)
            {
                this.ShowLog("读取信息出错." + exception.Message + Environment.NewLine + "StackTrace:" + exception.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SignData(string Indata, short WinHandle)
        {
            try
            {
                this.certControl.SetCertEx(StringTable.StringTable.GetString2(485168), StringTable.StringTable.GetString2(308536), "", "", "", StringTable.StringTable.GetString2(761374), "");
                // AttachSignStr is given an empty first argument and Indata. DataVerify later
                // recovers the signed data with GetData and compares it with its own Indata.
                return this.certControl.AttachSignStr("", Indata);
            }
            catch (Exception exception)
            {
                // On failure the full input data is written to the log, after entry 94638.
                this.ShowLog("数字签名出错：" + exception.Message + Environment.NewLine + "StackTrace:" + exception.StackTrace + StringTable.StringTable.GetString2(94638) + Indata);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerify(string Indata, string SignData, string cSignCertificate, short cCertChooseType, string cStrCertDn, short flag, short WinHandle)
        {
            try
            {
                // Only cSignCertificate is handed to the control. Success needs two things: the
                // verify result, converted to a string, must equal entry 69826, and the data
                // GetData recovers must equal Indata exactly (ordinal string equality). Only then
                // is entry 11324 returned. Either mismatch returns entry 69826.
                if (Convert.ToString(this.certControl.VerifyAttachedSign(cSignCertificate)) == StringTable.StringTable.GetString2(69826) && this.certControl.GetData() == Indata)
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception exception)
            {
                // An exception also gives entry 69826, after logging Indata, SignData and
                // cSignCertificate.
                this.ShowLog("验证签名出错：" + exception.Message + Environment.NewLine + "StackTrace:" + exception.StackTrace + StringTable.StringTable.GetString2(94760) + Indata + StringTable.StringTable.GetString2(94774) + SignData + StringTable.StringTable.GetString2(94796) + cSignCertificate);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private System.Type LoadServerType()
        {
            string folderName = "";

            // Under ASP.NET, where HttpContext.Current is set, the DLL is taken from the site's
            // bin folder. Otherwise it is taken from the Windows Forms startup folder.
            if (HttpContext.Current != null)
            {
                folderName = HttpContext.Current.Server.MapPath("~/bin");
            }
            else
            {
                folderName = Application.StartupPath;
            }
            Assembly assembly;
            try
            {
                // Any load failure, including a missing file, becomes AlvorioCAException with code
                // 口令错误. The null third argument means the original exception is not attached.
                assembly = Assembly.LoadFile(folderName + "\\BekaEpoinrServer.dll");
            }
            catch
            {
                throw new AlvorioCAException(ERRCODE.口令错误, "读取证书服务端时错误，请检查/bin目录下是否存在BekaEpoinrServer.dll动态链接库!", null);
            }
            // The type is found by its full name, and a null result becomes the same exception
            // code.
            Type type = assembly.GetType("igl74MpvGAFB0oNqS55.UOPdGaiGbBCdvP1KZOe");

            if (type == null)
            {
                throw new AlvorioCAException(ERRCODE.口令错误, "加载动态链接库失败!", null);
            }
            return type;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string SignData, string cCertDN, string Indata)
        {
            try
            {
                // A new instance of the server type is created on each call, so no instance state
                // carries over from one verification to the next.
                Type typeFromHandle = this.LoadServerType();
                object obj = Activator.CreateInstance(typeFromHandle);
                MethodInfo method = null;
                method = typeFromHandle.GetMethod("igl74MpvGAFB0oNqS55");
                if (method == null)
                {
                    throw new AlvorioCAException(ERRCODE.口令错误, "加载动态链接库失败!", null);
                }
                // The setting must look like host:port. For example, "srv:8000" gives host "srv"
                // and port 8000, and any text after a second colon is ignored. A missing key fails
                // on Split, a value with no colon fails on strArr[1], and a non-numeric port fails
                // in ToInt32; all three end in the catch below.
                string[] strArr = ConfigurationManager.AppSettings["HBCAServerNet"].Split(new char[]
				{
					':'
				});
                // The argument types must match the target method's signature for Invoke to
                // succeed: string host, int port, the id string, and the int 30.
                object[] param = new object[]
				{
					strArr[0],
					Convert.ToInt32(strArr[1]),
					"YOUR_APP_ID",
					30
				};
                // The first call's result is converted to int. Only 0 leads to the second call
                // with the secret string; any other value goes straight to the data step.
                if (Convert.ToInt32(method.Invoke(obj, param)) == 0)
                {
                    method = typeFromHandle.GetMethod("LZzK6aYy59v9oFbB4bw");
                    if (method == null)
                    {
                        throw new AlvorioCAException(ERRCODE.口令错误, "加载动态链接库失败!", null);
                    }
                    object[] param2 = new object[] { "YOUR_APP_SECRET" };
                    method.Invoke(obj, param2);
                }
                method = typeFromHandle.GetMethod("sCCOT8NLCwApx8HwJAf");
                object[] param3 = new object[]
				{
					Indata
				};
                if (method == null)
                {
                    throw new AlvorioCAException(ERRCODE.口令错误, "加载动态链接库失败!", null);
                }
                // The third method gets only Indata. The SignData and cCertDN arguments are not
                // passed to the server object.
                object obj2 = method.Invoke(obj, param3);
                // A non-null return gives entry 69826 and a null return gives entry 11324. Each
                // exception, including the config and load failures above, is written with
                // WriteLog at Error level and also gives entry 11324.
                if (obj2 != null)
                {
                    return StringTable.StringTable.GetString2(69826);
                }
                return StringTable.StringTable.GetString2(11324);
            }
            catch (Exception ex)
            {
                base.WriteLog(CABase.LogLevel.Error, "加载服务端动态链接库出错;错误原因：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // Selects with entry 308618 instead of 308536. That same selection is used by
                // GetEncryptSK when no certificate file exists.
                this.certControl.SetCertEx(StringTable.StringTable.GetString2(485168), StringTable.StringTable.GetString2(308618), "", "", "", StringTable.StringTable.GetString2(761374), "");
                return this.certControl.GetCertInfo(StringTable.StringTable.GetString2(308618), 8, "");
            }
            catch (Exception ex)
            {
                this.ShowLog("读取加密证书出错:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string Indata, string explorerCertificatePath)
        {
            // Stays empty unless one of the two encryption branches succeeds.
            string result = "";
            // File.Exists is false for a null, empty or missing path, so all of those fall back to
            // the certificate held in the device.
            if (File.Exists(explorerCertificatePath))
            {
                string text = "";
                // Encoding.Default reads the file with the system's default code page.
                StreamReader streamReader = new StreamReader(explorerCertificatePath, Encoding.Default);
                string line;
                while ((line = streamReader.ReadLine()) != null)
                {
                    // Lines are joined with no separator, so "AB" and "CD" on two lines become
                    // "ABCD". Line breaks inside an encoded certificate are dropped this way.
                    text += line;
                }
                this.ShowLog("HBCA证书的签发者CA编号为：");
                // The whole file content is logged before it is used.
                this.ShowLog("CA证书的Der编码为：" + text);
                try
                {
                    // The file text goes in SetCert's last argument, and EncryptEnvelopStr then
                    // seals Indata for that certificate.
                    this.certControl.SetCert(StringTable.StringTable.GetString2(308618), "", "", "", "", text);
                    result = this.certControl.EncryptEnvelopStr("", Indata);
                }
                catch (Exception ex)
                {
                    this.ShowLog("使用导入的加密证书加密数据出错，错误原因：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                this.ShowLog("未选中保存加密公钥证书文件！");
                try
                {
                    this.certControl.SetCertEx(StringTable.StringTable.GetString2(485168), StringTable.StringTable.GetString2(308618), "", "", "", StringTable.StringTable.GetString2(761374), "");
                    // Same selection as GetCertEncrypt, so the envelope is made for the device's
                    // certificate.
                    result = this.certControl.EncryptEnvelopStr("", Indata);
                }
                catch (Exception ex2)
                {
                    this.ShowLog("使用设备中的加密证书加密数据出错，错误原因：" + ex2.Message + Environment.NewLine + "StackTrace:" + ex2.StackTrace);
                    return "";
                }
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string Indata)
        {
            try
            {
                // DecryptEnvelop returns an unsigned status in which 0 means success, and GetData
                // then gives the plaintext. A non-zero status throws, and the catch below logs it
                // and returns an empty string, the same outcome as an error from the control.
                if (this.certControl.DecryptEnvelop(Indata) == 0u)
                {
                    return this.certControl.GetData();
                }
                throw new AlvorioCAException(ERRCODE.口令错误, "对称密钥解密数据出错！错误原因：使用的密钥不相同！", null);
            }
            catch (Exception ex)
            {
                this.ShowLog("解密对称密钥失败，错误原因：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 返回公共js脚本
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder stringBuilder = new StringBuilder();
            // UseCustomLayOut picks one of two sets of lines. The four literal lines and the last
            // five entries (242280 to 243756) are the same in both branches; only the middle
            // string-table entries differ.
            if (UseCustomLayOut)
            {
                stringBuilder.AppendLine(@"<script src='/CA/NT_CommFunc.js' language='javascript' type='text/javascript'></script>");

                // The tag opened here is not closed in the literal lines, so the appends that
                // follow continue it and their order is the order of the markup.
                stringBuilder.AppendLine(@"<script ");

                stringBuilder.AppendLine(@"         src='/igl74MpvGAFB0oNqS55/os_hbca.js' type='text/javascript' language='javascript'");

                // These attributes pass fixed settings to the loaded script as they stand: image
                // size 0×0, CRL check 0, sign cache 1, auto key detection 0.
                stringBuilder.AppendLine(@"         T_USBKEY_NEED_DN ='UAfKEYEvb63xoyKF3bl' T_Image1_Width='0' T_Image1_Height='0' T_PSW_RULE ='VYVHUEvvPajUnKLunLf' T_VA_CheckCRL='0' T_SIGN_Cached='1' T_SET_SET_EXPLORERCERT='0' T_AUTO_DETECT_USBKEY='0'");

                stringBuilder.AppendLine(StringTable.StringTable.GetString2(239682));
                stringBuilder.AppendLine(StringTable.StringTable.GetString2(240002));
                stringBuilder.AppendLine(StringTable.StringTable.GetString2(240316));
                stringBuilder.AppendLine(StringTable.StringTable.GetString2(240614));
                stringBuilder.AppendLine(StringTable.StringTable.GetString2(240914));
                stringBuilder.AppendLine(StringTable.StringTable.GetString2(172144));
                stringBuilder.AppendLine(StringTable.StringTable.GetString2(241216));
                stringBuilder.AppendLine(StringTable.StringTable.GetString2(763172));
                stringBuilder.AppendLine(StringTable.StringTable.GetString2(241968));
                stringBuilder.AppendLine(StringTable.StringTable.GetString2(242280));
                stringBuilder.AppendLine(StringTable.StringTable.GetString2(242608));
                stringBuilder.AppendLine(StringTable.StringTable.GetString2(242930));
                stringBuilder.AppendLine(StringTable.StringTable.GetString2(243364));
                stringBuilder.AppendLine(StringTable.StringTable.GetString2(243756));

            }
            else
            {
                stringBuilder.AppendLine(@"<script src='/CA/NT_CommFunc.js' language='javascript' type='text/javascript'></script>");

                stringBuilder.AppendLine(@"<script ");

                stringBuilder.AppendLine(@"         src='/igl74MpvGAFB0oNqS55/os_hbca.js' type='text/javascript' language='javascript'");

                // Same attribute line as in the custom-layout branch.
                stringBuilder.AppendLine(@"         T_USBKEY_NEED_DN ='UAfKEYEvb63xoyKF3bl' T_Image1_Width='0' T_Image1_Height='0' T_PSW_RULE ='VYVHUEvvPajUnKLunLf' T_VA_CheckCRL='0' T_SIGN_Cached='1' T_SET_SET_EXPLORERCERT='0' T_AUTO_DETECT_USBKEY='0'");

                stringBuilder.AppendLine(StringTable.StringTable.GetString2(763504));
                stringBuilder.AppendLine(StringTable.StringTable.GetString2(763902));
                stringBuilder.AppendLine(StringTable.StringTable.GetString2(764296));
                stringBuilder.AppendLine(StringTable.StringTable.GetString2(764686));
                stringBuilder.AppendLine(StringTable.StringTable.GetString2(765080));
                stringBuilder.AppendLine(StringTable.StringTable.GetString2(98328));
                stringBuilder.AppendLine(StringTable.StringTable.GetString2(765472));
                stringBuilder.AppendLine(StringTable.StringTable.GetString2(765968));
                stringBuilder.AppendLine(StringTable.StringTable.GetString2(766378));
                stringBuilder.AppendLine(StringTable.StringTable.GetString2(242280));
                stringBuilder.AppendLine(StringTable.StringTable.GetString2(242608));
                stringBuilder.AppendLine(StringTable.StringTable.GetString2(242930));
                stringBuilder.AppendLine(StringTable.StringTable.GetString2(243364));
                stringBuilder.AppendLine(StringTable.StringTable.GetString2(243756));
            }
            return stringBuilder;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, so nothing is appended for this adapter.
            StringBuilder stringBuilder = new StringBuilder();
            return stringBuilder;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder stringBuilder = new StringBuilder();

            // The same two string-table lines are returned on every call, whatever the layout
            // setting.
            stringBuilder.AppendLine(StringTable.StringTable.GetString2(247276));
            stringBuilder.AppendLine(StringTable.StringTable.GetString2(247480));

            return stringBuilder;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            // An empty name on every call.
            return "";
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // The string "1" on every call.
            return "1";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string Pin)
        {
            // Gives 2 for every Pin without asking the control.
            return 2;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;//HBCA提供的接口只能获取一套证书
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary is built on each call. The collection initializer calls Add, which
            // throws ArgumentException on a repeated key, so entries 122908, 122932 and 125756
            // must stay distinct.
            return new Dictionary<string, string>() { { StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920) },
                { StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(247686) },
                { StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(250322) },
            };
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CaCertificateService()
        {
            // progIds is set here and nowhere else, so GetProgID returns this two-element array on
            // any constructed instance.
            this.progIds = new string[] { StringTable.StringTable.GetString2(277736), StringTable.StringTable.GetString2(319536) };
        }

    }
}
