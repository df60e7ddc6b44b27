/*
 * Adapts a COM signing component to the shared certificate-provider contract. CAInit creates the
 * component late-bound from its ProgID and stores it in the inherited comInstance. CertInit then
 * initialises it and picks a certificate id into the inherited certificateId, which GetDecryptSK
 * and the no-file path of GetEncryptSK read back, so CAInit must run first and CertInit second.
 * Server-side signature checks use a separate COM object created on each call. The other members
 * emit page script and object markup for the browser-side control, or host ActiveX controls in
 * invisible forms to check a PIN and read a device key id; most failures are logged and returned
 * as 0, 2 or an empty string.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Reflection;
using System.IO;

namespace CertificateProvider4
{
    /// <summary>
    /// Holds no per-session state of its own besides progIds; the component instance and chosen
    /// certificate id live in the base-class fields comInstance and certificateId, which several
    /// methods here set and read.
    /// </summary>
    class CertificateProvider13 : CaProviders.ComCertificateProvider
    {
        /// <summary>
        /// Filled once in the constructor from two string-table lookups and handed out as the same
        /// array instance by GetProgID, so a caller that writes into the returned array changes
        /// what later callers see.
        /// </summary>
        private string[] progIds;

        public CertificateProvider13()
        {
            progIds = new string[] { StringTable.StringTable.GetString2(958610), StringTable.StringTable.GetString2(238364) };
        }

        /// <summary>
        /// Returns a constant type code for this provider; nothing in this class reads it.
        /// </summary>
        public override int CAType()
        {
            return 126;
        }

        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// ProductCode is not used. Type.GetTypeFromProgID returns null when the ProgID is not
        /// registered, and Activator.CreateInstance(null) then throws ArgumentNullException, so a
        /// missing component ends in the catch block and a result of 0 rather than an exception.
        /// </summary>
        public override int CAInit(int ProductCode)
        {
            try
            {
                Type tp = Type.GetTypeFromProgID(
                    "HEBCA_GEAPI_CTRL.GEAPICtrl");
                comInstance = Activator.CreateInstance(tp);
                return 1;
            }
            catch (Exception ex)
            {
                // Logs the failure with the exception text and stack trace and reports 0;
                // comInstance keeps whatever value it had before.
                ShowLog("密钥KEY加载失败，请检查加密程序是否已安装！" + ex.Message + Environment.NewLine + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Only clears the reference; a later CertInit, GetEncryptSK or GetDecryptSK call then
        /// fails with a NullReferenceException inside its own try block and takes its
        /// logged-failure return.
        /// </summary>
        public override void CAClose()
        {
            comInstance = null;
        }


        /// <summary>
        /// ProductCode, BGServices and CertID are all ignored; the certificate id comes only from
        /// the component's own enumeration. Returns 1 once enumeration succeeds, even when the
        /// chosen id is an empty string.
        /// </summary>
        public override int CertInit(int ProductCode, string BGServices, string CertID)
        {
            try
            {

                Type type = comInstance.GetType();
                // Init is called before EnumCert on the same instance, with empty strings and "0"
                // as its three arguments.
                type.InvokeMember("Init", BindingFlags.InvokeMethod, null, comInstance, new Object[] { "", "0", "" });
                
                // A null result from EnumCert would throw on ToString and be caught, making
                // CertInit return 0.
                Object aa= type.InvokeMember("EnumCert", BindingFlags.InvokeMethod, null, comInstance, new Object[] { });
                // IndexOf must be greater than zero, so a list that starts with a comma, such as
                // ",A", skips the split and is stored whole as the id.
                if (aa.ToString().IndexOf(",") > 0)
                {
                    // The pattern is a plain comma, so IgnoreCase has no effect and this behaves
                    // like a split on ','; empty entries are kept.
                    string[] temp = System.Text.RegularExpressions.Regex.Split(aa.ToString(), ",", System.Text.RegularExpressions.RegexOptions.IgnoreCase);  
                    // Defaults to the first entry, then the loop replaces it with the first entry
                    // equal to its right-hand neighbour. For "A,B,B,C" the entries are A, B, B, C
                    // and i = 1 matches, so B is chosen; for "A,B,C" nothing matches and A stays;
                    // for "A,B," the trailing empty entry never equals B, so A stays.
                    certificateId = temp[0];
                    for (int i = 0; i < temp.Length - 1; i++)
                    {
                        if (temp[i] == temp[i+1])
                        { 
                            certificateId = temp[i];
                            break;
                        }
                    }
                }
                else
                { 
                    // With no comma the whole enumeration result is the id, including an empty
                    // string when no certificate was found.
                    certificateId = aa.ToString();
                }
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("证书初始化加载失败，请检查加密程序是否已安装！" + ex.Message + Environment.NewLine + ex.StackTrace);
                return 0;
            }

        }


        /// <summary>
        /// Creates a fresh verification COM object on every call and passes its arguments in the
        /// order oriText, certMessage, signMessage, which differs from this method's parameter
        /// order.
        /// </summary>
        public override string DataVerifyOnServer(string certMessage, string oriText, string signMessage)
        {
            try
            {
                Object server = Activator.CreateInstance(Type.GetTypeFromProgID(
                    "AlvorioOCXServer.AlvorioSRV"));

                // A return of 0 means verified. The result is unboxed as int, so a non-int return
                // throws InvalidCastException, which the catch turns into an empty string.
                if ((int)server.GetType().InvokeMember("VerifySignEx", BindingFlags.InvokeMethod, null, server, new Object[] { oriText, certMessage, signMessage }) == 0)
                {
                    // The caller gets this fixed success text on success and an empty string for
                    // both a failed check and an error.
                    return "验证签章通过";
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                // Uses WriteLog at error level instead of ShowLog, so this failure is written to
                // the log rather than shown.
                WriteLog(LogLevel.Error, "服务器端验证签名出错" + ex.Message + Environment.NewLine + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Encrypts sessionKey with a certificate and returns the component's result as a string.
        /// The certificate comes from the file at jSONFilePath when that file exists, otherwise
        /// from the component via certificateId; either way the key type decides which API flag is
        /// set before EncryptData.
        /// </summary>
        public override string GetEncryptSK(string sessionKey, string jSONFilePath)
        {
            // File.Exists returns false for a null, empty or missing path, so all of those go to
            // the GetCert branch.
            if (File.Exists(jSONFilePath))
            {
                ShowLog("开始进行证书数据export");
                // Strips every double quote and every backslash from the file text, so a file
                // holding "MIIB\/x" yields MIIB/x. This read is outside the try, so an IO error
                // here propagates to the caller instead of returning an empty string.
                string certContent = File.ReadAllText(jSONFilePath).Replace("\"", "").Replace("\\", "");
                try
                {
                    // Asks the component for item 3 of the certificate info and compares it to
                    // "OID_ECDSA": a match selects flag 257, anything else selects 785. In each
                    // branch SetAPIFlag is called on the same instance immediately before
                    // EncryptData.
                    if (comInstance.GetType().InvokeMember("GetCertInfo", BindingFlags.InvokeMethod, null, comInstance, new Object[] { certContent.ToString(), 3 }).ToString() == "OID_ECDSA")
                    {
                        comInstance.GetType().InvokeMember("SetAPIFlag", BindingFlags.InvokeMethod, null, comInstance, new Object[] { 257 });
                        string encryinfo = comInstance.GetType().InvokeMember("EncryptData", BindingFlags.InvokeMethod, null, comInstance, new Object[] { certContent.ToString(), sessionKey }).ToString();
                        return encryinfo;
                    }
                    else
                    {
                        comInstance.GetType().InvokeMember("SetAPIFlag", BindingFlags.InvokeMethod, null, comInstance, new Object[] { 785 });
                        string encryinfo = comInstance.GetType().InvokeMember("EncryptData", BindingFlags.InvokeMethod, null, comInstance, new Object[] { certContent.ToString(), sessionKey }).ToString();
                        return encryinfo;
                    }
                }
                catch (Exception ex)
                {
                    // Any COM or reflection failure in this branch is logged and reported as an
                    // empty string.
                    ShowLog("证书加密数据出现异常" + ex.Message + Environment.NewLine + ex.StackTrace);
                    return "";
                }

            }
            else
            {
                ShowLog("开始进行证书数据proxy");
                try
                {
                    // Relies on certificateId chosen by CertInit; if CertInit never ran or failed,
                    // it passes whatever value the base field holds.
                    Object certinfo = comInstance.GetType().InvokeMember("GetCert", BindingFlags.InvokeMethod, null, comInstance, new Object[] { certificateId });
                    // Same key-type test and flag choice as the file branch, applied to the
                    // certificate text returned by GetCert.
                    if (comInstance.GetType().InvokeMember("GetCertInfo", BindingFlags.InvokeMethod, null, comInstance, new Object[] { certinfo.ToString(), 3 }).ToString() == "OID_ECDSA")
                    {
                        comInstance.GetType().InvokeMember("SetAPIFlag", BindingFlags.InvokeMethod, null, comInstance, new Object[] { 257 });
                        string encryinfo = comInstance.GetType().InvokeMember("EncryptData", BindingFlags.InvokeMethod, null, comInstance, new Object[] { certinfo.ToString(), sessionKey }).ToString();

                        return encryinfo;
                    }
                    else
                    {
                        comInstance.GetType().InvokeMember("SetAPIFlag", BindingFlags.InvokeMethod, null, comInstance, new Object[] { 785 });
                        string encryinfo = comInstance.GetType().InvokeMember("EncryptData", BindingFlags.InvokeMethod, null, comInstance, new Object[] { certinfo.ToString(), sessionKey }).ToString();
                        return encryinfo;
                    }
                }
                catch (Exception ex)
                {
                    ShowLog("证书加密数据出现异常" + ex.Message + Environment.NewLine + ex.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// Decrypts encryptData with the certificate picked in CertInit and returns the component's
        /// result as a string; any exception, including a null comInstance after CAClose, is logged
        /// and returned as an empty string.
        /// </summary>
        public override string GetDecryptSK(string encryptData)
        {
            try
            {

                string decryptinfo = comInstance.GetType().InvokeMember("DecryptData", BindingFlags.InvokeMethod, null, comInstance, new Object[] { certificateId, encryptData }).ToString();
                return decryptinfo;
            }
            catch (Exception e)
            {
                ShowLog("证书解密数据出现异常" + e.Message + Environment.NewLine + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Returns an empty builder when UseCustomLayOut is set; otherwise it builds page
        /// JavaScript that drives the control with id axGEClient emitted by EpClientObj, so both
        /// outputs must be on the same page. The script relies on page-defined globals such as
        /// RunServerAction, the host helper and every variable named in the key=value list.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            if (!this.UseCustomLayOut)
            {
                sb.AppendLine("var host = wfrv2ewFFe(location.href);");

                sb.AppendLine("function WrappedObject(dom) {");
                sb.AppendLine(" this.dom = dom; }");
                sb.AppendLine("temp = document.getElementById('axGEClient');");
                sb.AppendLine(" new WrappedObject(temp);");
                sb.AppendLine("axGEClient = document.getElementById('axGEClient');");
                // Event handler for the control that forwards its first three parameters and the
                // page host to RunServerAction; errors become an alert and the handler always
                // returns an empty string.
                sb.AppendLine("function axGEClient_OnWebCallCtrl(para1, para2, para3, para4) {");
                sb.AppendLine(" try { RunServerAction(AlvorioActionSeal, para1, '', '', para2, para3, host);");//正常签章
                sb.AppendLine(" } catch (e) { alert('签章失败，请检查签章库是否安装'); }");
                sb.AppendLine(" return ''; }");
                // r selects the mode: -1 runs a server action and closes the window with a
                // SaveInNotLoad action string; 1 and 2 sign with mode 2 and later return an
                // IsTriggetInnerPostBack string; 3 returns the mode-3 result directly; any other
                // value only builds str and returns an empty string.
                sb.AppendLine("function CallSignNoStamp(text, r) {");
                sb.AppendLine("axGEClient = document.getElementById('axGEClient'); try {");
                sb.AppendLine("var inforet = '';");
                sb.AppendLine("if (r == -1) { ");
                sb.AppendLine("RunServerAction(AlvorioActionSealNotAddInfo, text, '', 'SealPicPath=' + SealPicPath, 8, '', host);");//手写签完之后，直接上传
                sb.AppendLine(" window.returnValue = '__action:SaveInNotLoad#' + pict_signstring + '#' + sealitem+ '#' + filepath + '#' + filedigest + '#' + userpicstring+'#sealid='+SealPicId;");
                sb.AppendLine("window.close(); return inforet;");
                sb.AppendLine("}");
                // Each line appends a key=value pair. A variable on the right that the page does
                // not define throws a ReferenceError inside the try, which the catch reports as an
                // alert.
                sb.AppendLine("var str = 'SealMsgBackup=' + SealMsgbak;");
                sb.AppendLine("str = str + '\r\nbackupPicPath=' + BackupPicPath;");
                sb.AppendLine("str = str + '\r\npicLength=' + PicLength;");
                sb.AppendLine("str = str + '\r\nUseDefaultPosition=' + UseDefaultPosition;");
                sb.AppendLine("str = str + '\r\nseal_name=' + SealName;");
                sb.AppendLine("str = str + '\r\nseal_password=' + SealPassword;");
                sb.AppendLine("str = str + '\r\ncardno=' + CardNo;");
                sb.AppendLine("str = str + '\r\ncompany=' + Company;");
                sb.AppendLine("str = str + '\r\nxCoord=' + xCoord;");
                sb.AppendLine("str = str + '\r\nyCoord=' + yCoord;");
                sb.AppendLine("str = str + '\r\npageID=' + pageID;");
                sb.AppendLine("str = str + '\r\nbookMarkRange=' + BookMarkRange;");
                sb.AppendLine("str = str + '\r\nlatitude=' + latitude;");
                sb.AppendLine("str = str + '\r\nlongitude=' + longitude;");
                sb.AppendLine("str = str + '\r\nEncrypAlg=' + EncrypAlg;");
                sb.AppendLine("str = str + '\r\nVerifySeal_Server=' + VerifySeal_Server;");
                sb.AppendLine("str = str + '\r\nVerifyStamp_Server=' + VerifyStamp_Server;");
                sb.AppendLine("str = str + '\r\nSetBookMarkSize=' + SetBookMarkSize;");
                sb.AppendLine("str = str + '\r\nSetLeft=' + SetLeft;");
                sb.AppendLine("str = str + '\r\nSetTop=' + SetTop;");
                sb.AppendLine("str = str + '\r\nIsShowOnPDF=' + IsShowOnPDF;");
                sb.AppendLine("str = str + '\r\nOriRespositionLeft=' + OriginalRepositionLeft;");
                sb.AppendLine("str = str + '\r\nOriRespositionTop=' + OriginalRepositionTop;");
                sb.AppendLine("str = str + '\r\nReReposition_Width=' + IsShow_Width;");
                sb.AppendLine("str = str + '\r\nReReposition_Height=' + IsShow_Height;");
                sb.AppendLine("str = str + '\r\nSetSignTime=' + SetSignTime;");
                sb.AppendLine("str = str + '\r\nSignTimeFont=' + SignTimeFont;");
                sb.AppendLine("str = str + '\r\nSignTimeColor=' + SignTimeColor;");
                sb.AppendLine("str = str + '\r\nPDFHash=' + PDFString;");
                sb.AppendLine("str = str + '\r\nUseAntiPhotograph=' + UseAntiPhotograph;");
                sb.AppendLine("str = str + '\r\nFakeThreshold=' + FakeThreshold;");
                sb.AppendLine("str = str + '\r\nTryInvert=' + TryInvert;");
                sb.AppendLine("str = str + '\r\nGetCurPageID=' + GetCurPageID;");
                sb.AppendLine("str = str + '\r\nUseOutSignature=' + UseOutSignature;");
                sb.AppendLine("str = str + '\r\nIsCJK=' + IsCJK;");
                sb.AppendLine("str = str + '\r\nMinsize=' + Minsize;");
                sb.AppendLine("str = str + '\r\nSignStringType=' + SignStringType;");
                sb.AppendLine("str = str + '\r\nSealDataByte=' + SealDataByte;");
                sb.AppendLine("str = str + '\r\nSelectCertID=' + SelectCertID;");
                sb.AppendLine("str = str + '\r\nSetSearchProperty=' + SetSearchProperty;");
                sb.AppendLine("str = str + '\r\nTempletId=' + TempletId;");
                sb.AppendLine("str = str + '\r\nUseOfflineAntiCheat=' + UseOfflineAntiCheat;");
                sb.AppendLine("str = str + '\r\nPic1Data=' + Pic1Data;");
                sb.AppendLine("str = str + '\r\nPic2Data=' + Pic2Data;");
                sb.AppendLine("str = str + '\r\nOfflineAntiCheatSimilarity=' + OfflineAntiCheatSimilarity;");
                sb.AppendLine("str = str + '\r\nPlatForm=' + PlatForm;");
                sb.AppendLine("str = str + '\r\nCJKPath=' + CJKPath;");
                sb.AppendLine("str = str + '\r\nCJKType=' + CJKType;");
                sb.AppendLine("str = str + '\r\nDeviceFingerPrint=' + DeviceFingerPrint;");
                sb.AppendLine("str = str + '\r\nReceiveData=' + ReceiveData;");
                sb.AppendLine("str = str + '\r\nShowVersion_0_36_0=' + ShowVersion_0_36_0;");
                sb.AppendLine("str = str + '\r\ncheckInfo=' + checkInfo;");
                sb.AppendLine("str = str + '\r\nBCB2=' + BCB2;");
                sb.AppendLine("str = str + '\r\nBCB3=' + BCB3;");
                sb.AppendLine("str = str + '\r\nBCB4=' + BCB4;");
                sb.AppendLine("str = str + '\r\nBCB5=' + BCB5;");
                sb.AppendLine("str = str + '\r\nSecondVerfication=' + SecondVerfication;");
                // 生成系统时速印签章
                sb.AppendLine("str = str + '\r\nSysTemTimely=' + sysTemTimely;");
                sb.AppendLine("str = str + '\r\nTimelyFont=' + timelyFont;");
                sb.AppendLine("str = str + '\r\nTimelyColor=' + timelyColor;");
                sb.AppendLine("str = str + '\r\nTimelyPagePos=' + timelyPagePos;");
                sb.AppendLine("str = str + '\r\nTimelyPointLoc=' + timelyPointLoc;");

                sb.AppendLine("str = str + '\r\nTimelyOrientation=' + timelyOrientation;");
                sb.AppendLine("str = str + '\r\nTimelyWidth=' + timelyWidth;");

                sb.AppendLine("str = str + '\r\nTimelyAllSeal=' + timelyAllSeal;");
                sb.AppendLine("str = str + '\r\nEPSignature=' + EPSignature;");
                sb.AppendLine("str = str + '\r\nStampType=' + StampType;");
                sb.AppendLine("str = str + '\r\nRelatedText=' + RelatedText;");
                sb.AppendLine("str = str + '\r\nLedgerType=' + LedgerType;");
                sb.AppendLine("str = str + '\r\nPDF_Key=' + PDF_Key;");
                sb.AppendLine("str = str + '\r\nPDF_Name=' + PDF_Name;");
                sb.AppendLine("str = str + '\r\nSPosType=' + SPosType;");
                sb.AppendLine("str = str + '\r\nSPosData=' + SPosData;");
                sb.AppendLine("str = str + '\r\nSPkeyWord=' + SPkeyWord;");
                sb.AppendLine("str = str + '\r\nSPagePosType=' + SPagePosType;");
                sb.AppendLine("str = str + '\r\nSPagePosData=' + SPagePosData;");
                sb.AppendLine("str = str + '\r\nSCrossPageScale=' + SCrossPageScale;");
                sb.AppendLine("str = str + '\r\nSIsFixPostion=' + SIsFixPostion;");
                sb.AppendLine("str = str + '\r\nSAreaPackLocToLeft=' + SAreaPackLocToLeft;");
                sb.AppendLine("str = str + '\r\nSMultArea=' + SMultArea;");
                sb.AppendLine("str = str + '\r\nSPagePosPar=' + SPagePosPar;");
                sb.AppendLine("str = str + '\r\nSWordPosUseRegex=' + SWordPosUseRegex;");
                sb.AppendLine("str = str + '\r\nSWordPosOrderIndex=' + SWordPosOrderIndex;");
                sb.AppendLine("str = str + '\r\nSLeftMargin=' + SLeftMargin;");
                sb.AppendLine("str = str + '\r\nSRightMargin=' + SRightMargin;");
                sb.AppendLine("str = str + '\r\nSTopMargin=' + STopMargin;");
                sb.AppendLine("str = str + '\r\nSBottomMargin=' + SBottomMargin;");
                sb.AppendLine("str = str + '\r\nStartPosLoc=' + StartPosLoc;");
                sb.AppendLine("str = str + '\r\nCustomData=' + CustomData;");
                sb.AppendLine("if (r == 1) {");
                // Mode 1 calls SignNoStamp with 2, the assembled settings and the text to sign; a
                // null result leaves t unset.
                sb.AppendLine("var strRet = axGEClient.SignNoStamp(2, str, text);");
                sb.AppendLine("if (strRet != null) {");
                sb.AppendLine("var s = String(strRet);");
                // Replaces carriage returns and line feeds with marker strings, so the result
                // contains no line breaks when stored in the form field and return value; "a\r\nb"
                // becomes "a!@~~~~@~~~b".
                sb.AppendLine("s = s.split('\\r').join('!@~~~');");
                sb.AppendLine("s = s.split('\\n').join('~@~~~');");
                sb.AppendLine("t = s;");
                // Appends rather than assigns, so each mode-1 call adds its result to whatever the
                // __EVENTARGUMENT field already holds.
                sb.AppendLine("document.getElementById('__EVENTARGUMENT').value += t;");//给验签页面赋值
                sb.AppendLine("}}");
                sb.AppendLine("else if (r == 2) ");
                sb.AppendLine("{");
                // Mode 2 makes the same call and escaping as mode 1 but only keeps the result in
                // t, without writing the form field.
                sb.AppendLine("strRet = axGEClient.SignNoStamp(2, str, text);");
                sb.AppendLine("if (strRet != null)");
                sb.AppendLine("{");
                sb.AppendLine("var s = String(strRet);");
                sb.AppendLine("s = s.split('\\r').join('!@~~~');");
                sb.AppendLine("s = s.split('\\n').join('~@~~~');");
                sb.AppendLine("t = s;}}");
                sb.AppendLine("else if (r == 3) { window.returnValue = axGEClient.SignNoStamp(3, str, text);}");
                // Modes 1 and 2 fall through past the catch to the block below, which builds the
                // return value from t and closes the window.
                sb.AppendLine(" if (r != 1 && r != 2) return '';");
                sb.AppendLine("} catch (e) {alert('签章失败，请检查签章库是否安装');}");
                sb.AppendLine("if (r == 1 || r == 2) ");
                sb.AppendLine("{window.returnValue = '__action:IsTriggetInnerPostBack#' + t;");
                sb.AppendLine("window.close();}");
                sb.AppendLine(" return ''; }");
            }
            return sb;
        }

        /// <summary>
        /// Emits two zero-size object tags; the first carries id axGEClient, which the script from
        /// EpClientJS looks up by that id.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<object id='axGEClient' STANDBY='Loading component...' border='0'classid='CLSID:7484502A-31D2-43F0-A977-1DF61506DE32' style='height: 0%; width: 0%' codebase='SealSign2.ocx#version=6,0,0,1'   />");

            sb.AppendLine("<object id='__EHobj' classid='CLSID:CECEC2AE-68C5-476D-9511-DC742A94ECB9' width='0' height='0' />");
            return sb;
        }
        /// <summary>
        /// This provider adds no script for the JS variant and returns an empty builder.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// An empty control name is returned.
        /// </summary>
        public override string EpClientAxdName()
        {
            //签章控件名称
            return "";
        }

        /// <summary>
        /// The certificate type text is a string-table lookup, not a literal.
        /// </summary>
        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }

        /// <summary>
        /// Returns 1 when the control reports 1, 0 for any other result, and 2 when creating the
        /// control or the check throws. The control is added to a new invisible Form between
        /// BeginInit and EndInit so that it is set up before CheckUserPin is called on it.
        /// </summary>
        public override int CheckUserPin(string userPin)
        {
            try
            {
                AxIWEBOALib.AxDocEdit docEdit = new AxIWEBOALib.AxDocEdit();
                Form form = new Form();
                docEdit.BeginInit();
                form.Controls.Add(docEdit);
                docEdit.EndInit();
                // Passes 16, the caller's PIN and a string-table value to the control unchanged.
                if (docEdit.CheckUserPin(16, userPin, StringTable.StringTable.GetString2(178462)) == 1)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                ShowLog("校验证书密码出现异常" + ex.Message + Environment.NewLine + ex.StackTrace);
                return 2;
            }
        }

        /// <summary>
        /// The control is disposed by the using block when the method returns or throws. A null or
        /// empty key id is returned as an empty string, and unlike the other methods an exception
        /// is logged and then rethrown to the caller.
        /// </summary>
        public override string GetDeviceNum()
        {
            using (AxAnyPDFActiveXLib.AxAnyPDFActiveX pdfControl = new AxAnyPDFActiveXLib.AxAnyPDFActiveX())
            {
                try
                {
                    pdfControl.BeginInit();
                    Form form = new Form();
                    form.Controls.Add(pdfControl);
                    pdfControl.EndInit();
                    string keyId = pdfControl.GetKeyID();
                    if (string.IsNullOrEmpty(keyId))
                    {
                        return "";
                    }
                    return keyId;
                }
                catch (Exception ex)
                {
                    ShowLog("获取设备编号出现异常" + ex.Message + Environment.NewLine + ex.StackTrace);
                    throw;
                }
            }
        }

        /// <summary>
        /// 证书类型,1 RSA,2 SM2
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            // Always reports type 1.
            return 1;
        }
        /// <summary>
        /// Performs no environment check; the try block returns an empty string directly.
        /// </summary>
        public override string CheckCert()
        {
            try
            {
                return "";
            }
            catch (Exception)
            {
                return "系统环境异常";
            }
        }
    }
}
