/*
 * Implements CommonCA without a local certificate device. A scan of a QR code shown on screen
 * stands in for the certificate. Getimage posts a JSON request and saves the returned QR image.
 * open then shows Form1 on its own thread and blocks in LunxunSign, polling the scan service until
 * the scan result arrives. That result fills the shared fields entity, uniscid, licencesn,
 * UnitName and the others. The certificate getters start this scan on their own when entity or
 * uniscid is still empty. SignData runs the same show-and-poll cycle for a signing QR code.
 * Getimage must run first, because it sets qrimage and qrid for the dialog and the poll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Drawing;
using Newtonsoft.Json.Linq;
using System.Net.Security;
using System.Net;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using System.Threading;
using NorvoBex.DZYYZZCA;
using MarkAsCAType = NorvoBex.AlvorioCAType.EpCATypes;

namespace NorvoBex.SYDEVEL
{
    class DZYYSZCAImp : CommonCA
    {
        /// <summary>
        /// Returned by GetProgID.
        /// </summary>
        private string[] ProgIDS = new string[] { "PkiAtv.pkiAtvNew.1" };
        /// <summary>
        /// Set by openQRCodeForm and cleared by closeQRCodeForm. open() waits in 500 ms steps while
        /// it is true, so a second dialog never starts while one is showing.
        /// </summary>
        private bool isFormOpen = false;
        private object blicAtvNew;
        /// <summary>
        /// Results parsed from scan replies. CAInit resets most of them to "", which makes the
        /// getters scan again. qrid, licencesn, certInfo and newqrid are not reset there.
        /// </summary>
        private string uniscid = "";
        private string tragerSn = "";
        private string entity = "";
        private string opertime = "";
        private string qrimage = "";
        private string qrid = "";
        private string UnitName = "";
        private string Juridicalman = "";
        private string authorizer = "";
        private string auth_content = "";
        private string opertype = "";
        private string licencesn = "";
        /// <summary>
        /// Built from the UTF-8 bytes of entity after each scan. The constructor throws when those
        /// bytes are not a readable certificate.
        /// </summary>
        private System.Security.Cryptography.X509Certificates.X509Certificate2 certInfo;
        /// <summary>
        /// Thread running openQRCodeForm and its modal dialog. The polling methods abort it in
        /// their finally blocks, and so does closeQRCodeForm.
        /// </summary>
        private Thread newThread;
        /// <summary>
        /// The polling loops run only while this is true. It goes false when the dialog returns
        /// Cancel, which also happens when closeQRCodeForm closes the dialog.
        /// </summary>
        private bool runScan;
        /// <summary>
        /// Static, so it is shared by every instance. MainFormTxtChaned sets it when the user
        /// clicks Form1 for a new QR code. LunxunSign then polls this id instead of the one it was
        /// given.
        /// </summary>
        private static string newqrid = "";
        /// <summary>
        /// Created on newThread inside openQRCodeForm. closeQRCodeForm later closes it from the
        /// polling thread.
        /// </summary>
        private Form1 frm;

        public override int CAType()
        {
            return (int)MarkAsCAType.DZYYSJCA;
        }

        public override int CheckPinLevel()
        {
            return 1;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Clears the scan results so the next getter call starts a new scan. The CAType argument
        /// is not read.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                uniscid = "";
                tragerSn = "";
                entity = "";
                opertime = "";
                qrimage = "";
                UnitName = "";
                Juridicalman = "";
                authorizer = "";
                auth_content = "";
                opertype = "";
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("DZYYSJCA驱动初始化异常：" + ex.Message + System.Environment.NewLine + "DZYYSJCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override void CAClose()
        {
            blicAtvNew = null;
        }

        public override string GetDeviceNum()
        {
            return "";
        }

        /// <summary>
        /// Runs a full scan and blocks until the phone returns data or the dialog is cancelled. It
        /// returns 0 when no QR image was obtained or on an exception. It returns 2 when opertype
        /// is "2" and auth_content contains neither of the two listed scopes, and 1 otherwise. The
        /// certificate arguments are not used.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                //获取扫码信息
                if (Getimage())
                {
                    open();
                }
                else
                    return 0;
                //如果操作类型为公共资源的，证照类别必须为公共资源
                if (opertype == "2")
                {
                    if (!auth_content.Contains("公共资源交易招投标") && !auth_content.Contains("全业务"))
                    {
                        return 2;
                    }
                }
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("DZYYSJCA证书初始化异常：" + ex.Message + System.Environment.NewLine + "DZYYSJCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }


        #region 二维码扫描

        /// <summary>
        /// 获取个体工商户扫描二维码的图片
        /// </summary>
        /// <returns></returns>
        private bool Getimage()
        {
            // Cleared so that a refreshed id from an earlier dialog is not polled in this session.
            newqrid = "";
            // Kept in a field so that Lunxun, SignData and DataVerify send the same operation
            // time.
            opertime = DateTime.Now.ToString();
            string json = "{\"message_header\":{\"syscode\":\"YOUR_SYSCODE_2\",\"authcode\":\"YOUR_AUTHCODE_2\",\"businesstype\":\"003\",\"sign\":\"test\",\"version\":\"1\"},\"message_content\":{\"qrtype\":\"1101\",\"rettype\":\"1\",\"opertime\":\"" + opertime + "\" }}";
            string result = HttpPost("http://203.0.113.10:8080/authenticationService/httpserver.do", json);
            if (!string.IsNullOrEmpty(result))
            {
                qrimage = ParsingJson(result, "qrimage", "message_content");
                if (!string.IsNullOrEmpty(qrimage))
                {
                    //获取签章返回的图片
                    SaveQianZhangImg(qrimage);
                    // Success depends on the saved JPEG existing. A file left from an earlier call
                    // also passes this check.
                    if (File.Exists(Application.StartupPath + "\\QRCode.jpg"))
                    {
                        qrid = "";
                        // This class's ParsingJson throws if qrid is missing. The exception
                        // travels up to the caller's catch block.
                        qrid = ParsingJson(result, "qrid", "message_content");
                        return true;
                    }
                    else
                        return false;
                }
                else
                    return false;
            }
            else
                return false;
        }

        /// <summary>
        /// 轮训获取是否有扫码信息值
        /// </summary>
        /// <returns></returns>
        private bool Lunxun()
        {
            // Polls business type 004 for qrid every 2 s, until the reply text contains "uniscid"
            // or runScan turns false. It then closes the dialog and parses the certificate fields
            // from message_content. A null reply from HttpPost makes Contains throw, and the
            // method returns false.
            try
            {
                string result = "";
                do
                {
                    System.Threading.Thread.Sleep(2000);//休眠2秒再去拿，免得扫描和APP返回收到数据的速度来得及
                    string json = "{\"message_header\":{\"syscode\":\"YOUR_SYSCODE_2\",\"authcode\":\"YOUR_AUTHCODE_2\",\"businesstype\":\"004\",\"sign\":\"test\",\"version\":\"1\"},\"message_content\":{\"qrid\":\"" + JsonEscape(qrid) + "\",\"qrtype\":\"1101\",\"rettype\":\"1\",\"opertime\":\"" + opertime + "\" }}";
                    result = HttpPost("http://203.0.113.10:8080/authenticationService/httpserver.do", json);
                }
                while (runScan && !result.Contains("uniscid"));
                System.Threading.Thread.Sleep(2000);//休眠2秒再去拿
                closeQRCodeForm();
                entity = ParsingJson(result, "licenceentity", "message_content");
                // licenceentity is preferred. When it is empty or holds the literal text "NULL",
                // the entity key is used instead.
                if (entity == "NULL" || entity == "")
                {
                    entity = ParsingJson(result, "entity", "message_content");
                }
                if (result.Contains("licencesn"))
                {
                    licencesn = ParsingJson(result, "licencesn", "message_content");
                }
                uniscid = ParsingJson(result, "uniscid", "message_content");

                UnitName = ParsingJson(result, "entname", "message_content");

                Juridicalman = ParsingJson(result, "name", "message_content");
                authorizer = ParsingJson(result, "oper", "message_content");
                certInfo = new System.Security.Cryptography.X509Certificates.X509Certificate2(System.Text.Encoding.UTF8.GetBytes(entity));
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
            finally
            {
                // Ends the dialog thread whether parsing succeeded or not.
                newThread.Abort();
            }
        }

        /// <summary>
        /// Calls DianZiYYZZ.GetMessage once a second until the reply contains "signData" or runScan
        /// turns false. It then closes the dialog and reads the person and scope fields from the
        /// data node. It returns the raw reply, or "" after an exception. The callers'
        /// JObject.Parse throws on "", and their own catch blocks turn that into a failure value.
        /// </summary>
        private string LunxunSign(string SignData)
        {
            try
            {
                NorvoBex.SZDZYYZZService.DianZiYYZZ epSaoMa = new SZDZYYZZService.DianZiYYZZ();
                string result = "";
                do
                {
                    // Once the user has refreshed the QR code, every later poll uses the new id.
                    if (newqrid != "")
                        SignData = newqrid;

                    System.Threading.Thread.Sleep(1000);
                    result = epSaoMa.GetMessage(SignData);
                } while (runScan && !result.Contains("signData"));
                closeQRCodeForm();

                UnitName = ParsingJson(result, "entname", "data");
                Juridicalman = ParsingJson(result, "name", "data");
                authorizer = ParsingJson(result, "oper", "data");
                auth_content = ParsingJson(result, "auth_content", "data");
                opertype = ParsingJson(result, "opertype", "data");
                // certInfo is rebuilt here only when entity already holds text from an earlier
                // scan.
                if (!string.IsNullOrEmpty(entity))
                    certInfo = new System.Security.Cryptography.X509Certificates.X509Certificate2(System.Text.Encoding.UTF8.GetBytes(entity));
                return result;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "DZYYSJCA扫码信息异常：" + ex.Message + System.Environment.NewLine + "DZYYSJCA错误堆栈为：" + ex.StackTrace);
                closeQRCodeForm();
                return "";
            }
            finally
            {
                newThread.Abort();
            }
        }

        /// <summary>
        /// Shows the dialog on a new thread, then polls with Lunxun on the calling thread.
        /// </summary>
        private void OpenForCert()
        {
            runScan = true;
            newThread = new Thread(openQRCodeForm);
            newThread.Start();
            Lunxun();
        }

        /// <summary>
        /// Waits until no dialog is open, then shows one on newThread for the current qrimage. It
        /// blocks in LunxunSign on qrid and parses entity, licencesn, uniscid and UnitName from the
        /// data node. When no certificate text came back, the X509Certificate2 constructor throws
        /// and the caller's catch handles it.
        /// </summary>
        private void open()
        {
            runScan = true;
            do
            {
                System.Threading.Thread.Sleep(500);
            } while (isFormOpen);
            newThread = new Thread(openQRCodeForm);
            newThread.Start();
            string result = LunxunSign(qrid);
            entity = ParsingJson(result, "licenceentity", "data");
            if (result.Contains("licencesn"))
            {
                licencesn = ParsingJson(result, "licencesn", "data");
            }
            // Same fallback as in Lunxun: an empty value or the text "NULL" switches to the entity
            // key.
            if (entity == "NULL" || entity == "")
            {
                entity = ParsingJson(result, "entity", "data");
            }
            uniscid = ParsingJson(result, "uniscid", "data");
            UnitName = ParsingJson(result, "entname", "data");
            certInfo = new System.Security.Cryptography.X509Certificates.X509Certificate2(System.Text.Encoding.UTF8.GetBytes(entity));
        }

        /// <summary>
        /// Setting DialogResult closes the modal dialog. ShowDialog then returns Cancel, and
        /// openQRCodeForm clears runScan. Exceptions are swallowed, for example when frm was never
        /// created.
        /// </summary>
        private void closeQRCodeForm()
        {
            try
            {
                isFormOpen = false;
                frm.DialogResult = DialogResult.Cancel;
                newThread.Abort();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Runs on newThread. ShowDialog blocks this thread in the dialog's own message loop until
        /// the dialog is closed.
        /// </summary>
        private void openQRCodeForm()
        {
            frm = new Form1(qrimage);
            frm.SendMsgEvent += MainFormTxtChaned;
            isFormOpen = true;
            if (frm.ShowDialog() == DialogResult.Cancel)
            {
                runScan = false;
            }

        }
        /// <summary>
        /// Stops the polling loops in the same way as the Cancel branch of openQRCodeForm.
        /// </summary>
        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            runScan = false;
        }
        #region 公用方法

        /// <summary>
        /// 发送Post请求
        /// </summary>
        /// <param name="Url">网络路径</param>
        /// <param name="postDataStr">参数，格式为：Key1=Value1&Key2=Value2</param>
        /// <returns></returns>
        static string HttpPost(string Url, string postDataStr)
        {
            // Writes UTF-8 without a byte-order mark and sets ContentLength from the UTF-8 byte
            // count. Non-ASCII text therefore goes out intact, and a Chinese character counts as 3
            // bytes. Any failure returns null.
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = Encoding.UTF8.GetByteCount(postDataStr);
                StreamWriter writer = new StreamWriter(request.GetRequestStream(), new UTF8Encoding(false));
                writer.Write(postDataStr);
                writer.Flush();
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                string encoding = response.ContentEncoding;
                if (encoding == null || encoding.Length < 1)
                {
                    encoding = "UTF-8"; //默认编码   
                }
                StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding(encoding));
                return reader.ReadToEnd();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 解析JSON
        /// </summary>
        /// <param name="OrgData">需要解析的原始数据</param>
        /// <param name="KeyWord">需要解析的标签名称</param>
        /// <returns></returns>
        private string ParsingJson(string OrgData, string KeyWord, string nodeKey = "message_content")
        {
            // Nothing is caught here. Text that is not JSON, a null reply, or a missing node or
            // key all throw. Every caller depends on its own try/catch. errorCode is always read
            // from message_header.
            JObject json = JObject.Parse(OrgData);
            if (KeyWord == "errorCode")
            {
                return json["message_header"][@"errorCode"].ToString();
            }
            return json[nodeKey][@KeyWord].ToString();

        }

        /// <summary>
        /// 转义JSON字符串值
        /// </summary>
        /// <param name="value">原始值</param>
        /// <returns></returns>
        private static string JsonEscape(string value)
        {
            if (value == null)
                return "";
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < 0x20)
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }
        #endregion
        /// <summary>
        /// 保存签章返回的头像加密信息到本地
        /// </summary>
        /// <param name="strimg">签章返回的头像加密信息</param>
        private void SaveQianZhangImg(string strimg)
        {
            // Decodes the Base64 image and saves it as JPEG in the startup folder, replacing
            // QRCode.jpg. Every failure is swallowed, so callers detect success only by checking
            // whether the file exists.
            MemoryStream mem = null;
            Bitmap bmp = null;
            try
            {
                string FilePath = Application.StartupPath + "\\QRCode.jpg";
                mem = new MemoryStream(Convert.FromBase64String(strimg));
                bmp = new Bitmap(mem);
                // The save must happen before the stream is disposed. A Bitmap built from a stream
                // needs that stream open for its whole lifetime.
                bmp.Save(FilePath, System.Drawing.Imaging.ImageFormat.Jpeg);
                return;
            }
            catch (Exception ex)
            {
                return;
            }
            finally
            {
                if (mem != null)
                {
                    mem.Dispose();
                    mem.Close();
                }
                if (bmp != null)
                    bmp.Dispose();
            }
        }

        #endregion


        /// <summary>
        /// Starts a scan when entity is empty, then returns licencesn. The result is "" when the
        /// reply had no licencesn, when no QR image was obtained, or when the scan fails.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                if (string.IsNullOrEmpty(entity))
                {
                    if (!Getimage())
                        return "";
                    open();
                }
                string certSN = licencesn;
                ShowLog("DZYYSJCA证书获取序列号 SN = " + certSN);
                return certSN;
            }
            catch (Exception ex)
            {
                ShowLog("DZYYSJCA证书获取序列号异常：" + ex.Message + System.Environment.NewLine + "DZYYSJCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                if (string.IsNullOrEmpty(entity))
                {
                    if (!Getimage())
                        return "";
                    open();
                }
                // Stores the full subject in UnitName and returns the text after the first "CN="
                // up to the next comma. For example, "CN=Acme Ltd, O=X" gives "Acme Ltd". With no
                // "CN=" present, IndexOf gives -1, and Substring(2) drops the first two
                // characters.
                UnitName = GetCertContent(entity, AlvorioCAType.X509Struct.SUBJECT);
                string str;
                int index = UnitName.IndexOf("CN=");
                str = UnitName.Substring(index + 3);
                int commaIndex = str.IndexOf(",");
                if (commaIndex != -1)
                {
                    str = str.Substring(0, commaIndex);
                }
                return str;
            }
            catch (Exception ex)
            {
                ShowLog("DZYYSJCA证书获取单位名称异常：" + ex.Message + System.Environment.NewLine + "DZYYSJCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                if (string.IsNullOrEmpty(entity))
                {
                    if (!Getimage())
                        return "";
                    open();
                }
                return GetCertContent(entity, AlvorioCAType.X509Struct.NOTAFTER);
            }
            catch (Exception ex)
            {
                ShowLog("DZYYSJCA证书获取证书有效期异常：" + ex.Message + System.Environment.NewLine + "DZYYSJCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (string.IsNullOrEmpty(entity))
                {
                    if (!Getimage())
                        return "";
                    open();
                }
                // WhichDN is not read. The issuer is returned with every "O=" removed, so "O=Foo,
                // C=CN" becomes "Foo, C=CN".
                return GetCertContent(entity, AlvorioCAType.X509Struct.ISSUER).Replace("O=", "");
            }
            catch (Exception ex)
            {
                ShowLog("DZYYSJCA证书获取证书颁发者异常：" + ex.Message + System.Environment.NewLine + "DZYYSJCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertSubject()
        {
            try
            {
                ShowLog("开始调用 获取社会信任服务号");
                // This getter checks uniscid rather than entity to decide whether a scan is
                // needed.
                if (string.IsNullOrEmpty(uniscid))
                {
                    if (!Getimage())
                        return "";
                    open();
                }
                ShowLog("结束调用 获取社会信任服务号uniscid =" + uniscid);
                return uniscid;
            }
            catch (Exception ex)
            {
                ShowLog("DZYYSJCA获取社会信任服务号异常：" + ex.Message + Environment.NewLine + "DZYYSJCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                if (string.IsNullOrEmpty(entity))
                {
                    if (!Getimage())
                        return "";
                    open();
                }
                return entity;
            }
            catch (Exception ex)
            {
                ShowLog("DZYYSJCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "DZYYSJCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Requests a signing QR code of type 1201 for strData and uniscid, shows it, and polls
        /// until the phone returns signData. nDigest is not used. The opertime and uniscid from the
        /// last scan are sent, so a scan should have happened first.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                string json = "{\"message_header\":{\"syscode\":\"YOUR_SYSCODE_2\",\"authcode\":\"YOUR_AUTHCODE_2\",\"businesstype\":\"003\",\"sign\":\"test\",\"version\":\"1\"},\"message_content\":{\"opertime\":\"" + opertime + "\",\"qrtype\":\"1201\",\"rettype\":\"1\",\"plain\":\"" + JsonEscape(strData) + "\",\"bussinfo\":\"002\",\"uniscid\":\"" + JsonEscape(uniscid) + "\",\"sigtype\":\"1\"}}";
                string result = HttpPost("http://203.0.113.10:8080/authenticationService/httpserver.do", json);
                if (!string.IsNullOrEmpty(result))
                {
                    qrimage = ParsingJson(result, "qrimage", "message_content");
                    if (!string.IsNullOrEmpty(qrimage))
                    {
                        //获取签章返回的图片
                        SaveQianZhangImg(qrimage);
                        if (File.Exists(Application.StartupPath + "\\QRCode.jpg"))
                        {
                            qrid = "";
                            // Sets the qrid field from the raw text. The id actually polled is
                            // read again with ParsingJson when LunxunSign is called.
                            Regex r1 = new Regex(@"(?<=""qrid"":"").*(?="")", RegexOptions.IgnoreCase | RegexOptions.Compiled);
                            MatchCollection results = r1.Matches(result);
                            if (results.Count > 0)
                            {
                                qrid = results[0].Value;
                            }
                        }
                    }
                }
                string newresult = "";
                runScan = true;
                newThread = new Thread(openQRCodeForm);
                newThread.Start();
                newresult = LunxunSign(ParsingJson(result, "qrid", "message_content"));
                // Result format is entity_signData. DataVerify splits it on '_' and uses parts 0
                // and 1, so a '_' inside either part would shift the pieces.
                string rv = ParsingJson(newresult, "entity", "data") + "_" + ParsingJson(newresult, "signData", "data");
                // Success is judged by errorCode in the header of the first QR request reply, not
                // by the poll reply.
                if (ParsingJson(result, "errorCode", "message_content") == "0")
                {
                    return rv;
                }
                else
                {
                    newThread.Abort();
                    return "";
                }
            }
            catch (Exception ex)
            {
                ShowLog("DZYYSJCA签名异常：" + ex.Message + System.Environment.NewLine + "DZYYSJCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// The strCer argument is replaced by the part of StrDs before '_'. StrDs without a '_'
        /// throws on index 1 and returns "0". Posts business type 007 and returns "1" only when
        /// message_content.ret is "0". nDigest, strAddress, intPort and intSerVerify are not used.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                strCer = StrDs.Split(new char[]{'_'})[0];
                StrDs = StrDs.Split(new char[]{'_'})[1];
                // Reuses the time of the last scan, or takes the current time when no scan has run
                // yet.
                if (opertime == "")
                {
                    opertime = DateTime.Now.ToString();
                }
                string json = "{\"message_header\": {\"syscode\":\"YOUR_SYSCODE_2\",\"authcode\":\"YOUR_AUTHCODE_2\",\"businesstype\": \"007\",\"sign\":\"test\",\"version\": \"1\"},\"message_content\": {\"entity\":\"" + JsonEscape(strCer) + "\",\"clear\":\"" + JsonEscape(strOrgData) + "\",\"signData\":\"" + JsonEscape(StrDs) + "\",\"signType\": \"1\",\"opertime\":\"" + opertime + "\"}}";
                string result = HttpPost("http://203.0.113.10:8080/authenticationService/httpserver.do", json);
                result = ParsingJson(result, "ret", "message_content");
                if (result == "0")
                    return "1";
                else
                    return "0";
            }
            catch (Exception ex)
            {
                ShowLog("DZYYSJCA验签异常：" + ex.Message + System.Environment.NewLine + "DZYYSJCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// Always returns "0".
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                return "0";
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "DZYYSJCA服务器验签异常：" + ex.Message + System.Environment.NewLine + "DZYYSJCA错误堆栈为：" + ex.StackTrace);
                return "0";
            }
        }

        /// <summary>
        /// Returns the same entity text as GetCertConext, because a scan yields one certificate for
        /// both uses.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                if (string.IsNullOrEmpty(entity))
                {
                    if (!Getimage())
                        return "";
                    open();
                }
                return entity;
            }
            catch (Exception ex)
            {
                ShowLog("DZYYSJCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "DZYYSJCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetEncryptSK(string strData, string strCertPath)
        {
            return "";
        }

        public override string GetDecryptSK(string strData)
        {
            try
            {
                return "";
            }
            catch (Exception ex)
            {
                ShowLog("DZYYSJCA数据解密异常：" + ex.Message + Environment.NewLine + "DZYYSJCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Emits JavaScript that replaces the EpCaObj client methods with stubs. The stubs blank
        /// the page fields and return '', true or 1, so the browser does no certificate work for
        /// this type.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder strJS = new StringBuilder();
            strJS.AppendLine("var decodedata ='';");
            strJS.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true;}catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            strJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('[PID]SN').value=''; return '';}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{$$('[PID]CN').value=''; return '';}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('[PID]PublicKey').value=''; return '';}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.EncCert = function () {try{ $$('[PID]EPublicKey').value=''; return '';}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{$$('[PID]DeviceNum').value=''; return '';}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{$$('[PID]CK').value=''; return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { var rtn = '';$$('[PID]QZ').value=rtn; return rtn;}");
            strJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{$$('[PID]YXQ').value=''; return '';}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData;$$('[PID]DS').value=''; return '';}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return true;}catch(ex){ThrowEx('数据验签出现异常!');}}");
            strJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{return '';}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return '';}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            strJS.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return '';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            return strJS;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder strJS = new StringBuilder();
            strJS.AppendLine("<object classid='clsid:0DC9CA0C-ED42-4C87-A335-1B0BD043FC71' height='0' width='0' id='blicAtvNew'></object>");
            return strJS;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "2";
        }

        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        public override int CheckUserPin(string strPwd)
        {
            return 1;
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// Fixed sample of original data, public key and signature, all as Base64 text.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>()
            {
                { "数据原文", "MQ==" },
                { "数据公钥", "MFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEZtqKhCclingTjoXAoZtV1cTzxHRxyZOFYjvpmFhDRMaRmmk1IdxLBaatHTYwVghwbqJP1k9DIbXWLqZmXQ50dw==" },
                { "数据签名值", "MEQCIAcH+4rAbgKSb1/cM26lSpw4P6Wc7bYx3lyvI7VAAALJAiBdejWr+L4Fv6Mt9113/rVacolEHmZI0aiwQ9GRphQo2A==" }
            };
        }

        /// <summary>
        /// Holds the "name" value from the last scan or signing reply, or "" before any scan.
        /// </summary>
        public string GetJuridicalPerson()
        {
            return Juridicalman;
        }

        /// <summary>
        /// Joins Juridicalman, authorizer and a role label chosen by opertype. "0" and "1" map to
        /// the first two labels, and any other value, "" included, maps to the third. For example,
        /// opertype "1" with name A and oper B gives "A_B_证照管理员".
        /// </summary>
        public override string GetCertSKID()
        {
            string UnitType = "";
            switch (opertype)
            {
                case "0":
                    UnitType = "法人";
                    break;
                case "1":
                    UnitType = "证照管理员";
                    break;
                default:
                    UnitType = "办事人";
                    break;
            }
            return Juridicalman + "_" + authorizer + "_" + UnitType;
        }

        public override bool IsNeedCheckCertEncrypt()
        {
            return false;
        }

        /// <summary>
        /// Writes the static newqrid, which LunxunSign picks up on its next poll, within about a
        /// second.
        /// </summary>
        public void SetText(string txt)
        {
            newqrid = txt;
        }
        /// <summary>
        /// Runs on the dialog thread when the user clicks Form1 for a new QR code. e must be a
        /// MyEventArg, or the cast yields null and reading Text throws.
        /// </summary>
        internal void MainFormTxtChaned(object sender, EventArgs e)
        {
            var info = e as MyEventArg;
            SetText(info.Text);
        }

        public override bool IsNeedCheckGetCertSN()
        {
            return false;
        }
    }
}
