/*
 * Builds a signed XML bid-document envelope from a source file, and supplies the certificate,
 * machine-identity, HTTP and signing helpers that the base file builder calls. CreateBDFile
 * streams the source file into the envelope as Base64 while writing a temporary copy of that text,
 * then hashes the copy to fill Ehash. GetCAInit and ProcessTBFileRequest both read the same device
 * number, serial number, signing certificate and encryption certificate; ProcessTBFileRequest
 * initialises the CA and certificate before reading them. The MAC helpers try adapter traffic
 * statistics first and fall back to WMI.
 */
namespace NorvoBex
{
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Management;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Text.RegularExpressions;

    internal abstract partial class CommonCA : CaContracts.TbFileBuilder
    {
        private string C_SpiltStr = "**@@##";
        /// <summary>
        /// Separator taken from ComFunction.SPLITSTR_FILE_MULTI when the instance is created.
        /// </summary>
        private string SpiltStr = ComFunction.SPLITSTR_FILE_MULTI;

        protected CommonCA()
        {
        }

        /// <summary>
        /// Returns 1 once the envelope is written and closed, and 0 when either path is null or
        /// empty or when any step throws. The exception is logged, not rethrown.
        /// </summary>
        public int CreateBDFile(string strOrgFilePath, string strBDFilePath, string BDGuid, string UserIdentifier, string ZBRPublicKey, string BDFileDigitalSignal, string BDFileDigitalSignalHash, string BiaoDuanNo, string BiaoDuanName, string UnitName, string Version, string SoftName, string CAType, string PlatFormCode)
        {
            FileStream stream = null;
            FileStream tempStream = null;
            FileStream sourceStream = null;
            try
            {
                this.ShowLog("准备判断文件是否有效" + DateTime.Now.ToString());
                if (string.IsNullOrEmpty(strOrgFilePath) || string.IsNullOrEmpty(strBDFilePath))
                {
                    return 0;
                }
                this.ShowLog("准备打开要创建的控制价文件信封" + strBDFilePath + DateTime.Now.ToString());
                // The temporary file gets exactly the same Base64 bytes as the BDFileContent node,
                // so its hash below covers the encoded text rather than the raw source bytes.
                string tempFilePath = strBDFilePath + ".tmp";
                stream = File.Open(strBDFilePath, FileMode.Create, FileAccess.Write);
                tempStream = File.Open(tempFilePath, FileMode.Create, FileAccess.Write);
                this.ShowLog("准备写入头部");
                WriteFileStr(stream, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
                WriteFileStr(stream, "<BDFile xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n");
                WriteXMLNode(stream, "BDGuid", BDGuid);
                WriteXMLNode(stream, "UserIdentifier", UserIdentifier);
                string str2 = string.Format("准备写入原始答疑文件BASE64内容BDFileContent" + DateTime.Now.ToString(), new object[0]);
                this.ShowLog(str2);
                WriteFileStr(stream, "<BDFileContent>");
                // Each read takes at most 0x300 (768) bytes. That is a multiple of 3, so every
                // full chunk encodes to 1024 Base64 characters with no padding, and the chunks
                // join into one continuous Base64 string. The 1200-byte dst holds one encoded
                // chunk.
                byte[] buffer = new byte[0x309];
                byte[] dst = new byte[0x4b0];
                int srcOff = 0;
                int totalRead = 0;
                long length = new FileInfo(strOrgFilePath).Length;
                sourceStream = File.Open(strOrgFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                // Worked example for a 1000-byte file: the first pass reads 768 bytes, the second
                // reads 232 and totalRead reaches 1000, which ends the loop. A zero-byte read also
                // ends it if the file shrinks while it is being read.
                do
                {
                    srcOff = sourceStream.Read(buffer, 0, 0x300);
                    if (srcOff == 0)
                    {
                        break;
                    }
                    totalRead += srcOff;
                    // srcOff is reused here to hold the encoded length, which is the number of
                    // bytes written to both streams.
                    srcOff = ComFunction.Base64Enc(buffer, dst, srcOff);
                    stream.Write(dst, 0, srcOff);
                    tempStream.Write(dst, 0, srcOff);
                }
                while (totalRead < length);
                sourceStream.Close();
                // The temporary stream must be closed before HashFile opens the same path further
                // down.
                tempStream.Close();
                WriteFileStr(stream, "</BDFileContent>\r\n");
                str2 = string.Format("准备写入招标人签名证书公钥ZBRPublicKey" + DateTime.Now.ToString(), new object[0]);
                this.ShowLog(str2);
                WriteFileStr(stream, "<ZBRPublicKey CAType=\"" + CAType + "\">");
                // The PEM markers and line breaks are stripped so the node holds only the Base64
                // body of the certificate.
                WriteFileStr(stream, ZBRPublicKey.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r", "").Replace("\n", ""));
                WriteFileStr(stream, "</ZBRPublicKey>\r\n");
                str2 = string.Format("准备写入原始答疑文件签名BDFileDigitalSignal" + DateTime.Now.ToString(), new object[0]);
                this.ShowLog(str2);
                WriteXMLNode(stream, "BDFileDigitalSignal", BDFileDigitalSignal);
                // The hash node is optional; a null value leaves it out entirely, while an empty
                // string still writes it.
                if (BDFileDigitalSignalHash != null)
                {
                    str2 = string.Format("准备写入原始答疑文件签名BDFileDigitalSignalHash" + DateTime.Now.ToString(), new object[0]);
                    this.ShowLog(str2);
                    WriteXMLNode(stream, "BDFileDigitalSignalHash", BDFileDigitalSignalHash);
                }
                WriteXMLNode(stream, "BiaoDuanNo", BiaoDuanNo);
                WriteXMLNode(stream, "BiaoDuanName", BiaoDuanName);
                WriteXMLNode(stream, "UnitName", UnitName);
                // The timestamp is captured once because it is written as CreateData and also
                // feeds PlatFormCodeHash, so the two values always match.
                string createDate = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                WriteXMLNode(stream, "CreateData", createDate);
                WriteXMLNode(stream, "Version", Version);
                WriteXMLNode(stream, "SoftName", SoftName);
                // Ehash is the SHA1 of the temporary Base64 copy. The copy is deleted straight
                // after hashing.
                string ehash = ComFunction.HashFile(tempFilePath, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                File.Delete(tempFilePath);
                WriteXMLNode(stream, "CheckNo", this.EncryptStr("<ENCRYPTION_KEY>", BDFileDigitalSignal));
                WriteXMLNode(stream, "Ehash", ehash);
                WriteXMLNode(stream, "PlatFormCode", PlatFormCode);
                // PlatFormCodeHash hashes the CreateData text concatenated with PlatFormCode, with
                // no separator between them.
                str2 = createDate + PlatFormCode;
                str2 = ComFunction.HashString(str2);
                WriteXMLNode(stream, "PlatFormCodeHash", str2);
                WriteFileStr(stream, "</BDFile>\r\n");
                stream.Flush();
                stream.Close();
                this.ShowLog("*****生成控制价文件信封成功*****");
                return 1;
            }
            catch (Exception exception)
            {
                this.ShowLog("*****生成控制价文件信封失败, 出现异常*****\r\n" + exception.StackTrace + exception.ToString());
            }
            finally
            {
                if (sourceStream != null)
                {
                    sourceStream.Close();
                }
                if (tempStream != null)
                {
                    tempStream.Close();
                }
                if (stream != null)
                {
                    stream.Close();
                }
            }
            return 0;
        }

        /// <summary>
        /// Logs the parameters, lets the factory pick a ZB file builder from the same dictionary,
        /// and returns that builder's result for this CA instance.
        /// </summary>
        public override TBFile.RtnMsg CreateZBFile(Dictionary<string, string> dicParam)
        {
            ComFunction.LogParam(this, dicParam);
            return Bizlogic.EpNetFileFactory.GetZBFileFactory(dicParam).Create(this, dicParam);
        }

        /// <summary>
        /// With Override true an existing directory is deleted recursively and recreated. A failure
        /// there is swallowed, so the directory may be left missing.
        /// </summary>
        public static void CreateDir(string StrDirPath, bool Override)
        {
            if (!Directory.Exists(StrDirPath))
            {
                Directory.CreateDirectory(StrDirPath);
            }
            else if (Override)
            {
                try
                {
                    Directory.Delete(StrDirPath, true);
                    Directory.CreateDirectory(StrDirPath);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Writes the given certificate text to StartupPath\NorvoBex\&lt;serial&gt;.cer and returns
        /// that path. It returns "" when the input is empty or when an existing file with that name
        /// cannot be deleted.
        /// </summary>
        protected override string GeneralEncryTBRCer(string str)
        {
            if (str == "")
            {
                this.ShowLog("请选择投标人加密证书！");
                return "";
            }
            string certFilePath = "";
            string path = System.Windows.Forms.Application.StartupPath + @"\NorvoBex";
            CreateDir(path, false);
            // The certificate is parsed only to read its serial number, which names the output
            // file.
            X509Certificate2 certificate = new X509Certificate2(Encoding.UTF8.GetBytes(str));
            string serialNumber = certificate.SerialNumber;
            certFilePath = path + @"\" + serialNumber + ".cer";
            try
            {
                if (File.Exists(certFilePath))
                {
                    File.Delete(certFilePath);
                }
            }
            catch (Exception)
            {
                this.ShowLog("删除cer失败,生成投标文件失败");
                return "";
            }
            // str needs at least 27 characters, the length of the BEGIN marker, for this check.
            // Text without the marker is wrapped in PEM header and footer lines.
            if (str.Substring(0, 0x1b) != "-----BEGIN CERTIFICATE-----")
            {
                str = "-----BEGIN CERTIFICATE-----" + Environment.NewLine + str + Environment.NewLine + "-----END CERTIFICATE-----";
            }
            // Append mode starts from an empty file here because any earlier file at this path was
            // deleted above.
            FileStream stream = File.Open(certFilePath, FileMode.Append, FileAccess.Write);
            byte[] bytes = Encoding.UTF8.GetBytes(str);
            stream.Write(bytes, 0, bytes.Length);
            stream.Close();
            return certFilePath;
        }

        public override string GetCertType(byte[] bysCert)
        {
            return ComFunction.GetCertUsageType(bysCert);
        }

        /// <summary>
        /// Packs the serial number, signing certificate, encryption certificate and device number
        /// into JSON, encrypts it with the key from GetSK, and passes the result to
        /// ComFunction.Init. Any exception yields "".
        /// </summary>
        public override string GetCAInit(string strData)
        {
            try
            {
                string strDev = GetCertSN();
                string signcert = GetCertConext();
                string encryptCert = GetCertEncrypt();
                string deviceNum = GetDeviceNum();
                JObject certJson = new JObject {
                    ["sn"] = strDev,
                    ["signcert"] = signcert,
                    ["enccert"] = encryptCert,
                    ["dev"] = deviceNum
                };
                return ComFunction.Init(ComFunction.EncrySkByPin(certJson.ToString(), ComFunction.GetSK()));
            }
            catch (Exception)
            {
                return "";
            }
        }

        public override string GetDecryptSKExt(string strData)
        {
            return "";
        }

        public override string GetEncryptSKExt(string strData, string strCertPath)
        {
            return "";
        }

        /// <summary>
        /// OrgData must be JSON with "tbkey" and "createData". A missing key makes the lookup fail
        /// and the method returns "". The plaintext is createData@MAC@diskID@tbkey, so the result
        /// depends on the local network adapter and disk.
        /// </summary>
        public override string GetEncryptTBKeyByAES(string OrgData, string pwd = "<ENCRYPTION_KEY>")
        {
            try
            {
                JObject orgJson = JObject.Parse(OrgData);
                string tbKey = orgJson["tbkey"].ToString();
                string createData = orgJson["createData"].ToString();
                return ComFunction.EncryptAES(createData + "@" + this.GetMACAddr() + "@" + this.GetHardDiskID() + "@" + tbKey, pwd);
            }
            catch (Exception exception)
            {
                this.ShowLog("加密投标key异常：" + exception.ToString());
                return "";
            }
        }

        [Obsolete("无用代码，作废")]
        public override bool CheckZBRCerType(string strZBRCerBase64)
        {
            X509Certificate2 certificate = new X509Certificate2(Encoding.UTF8.GetBytes(strZBRCerBase64));
            string keyUsages = "";
            X509ExtensionEnumerator enumerator = certificate.Extensions.GetEnumerator();
            while (enumerator.MoveNext())
            {
                X509Extension extension = enumerator.Current;
                if (extension.Oid.Value == "2.5.29.15")
                {
                    X509KeyUsageExtension keyUsage = (X509KeyUsageExtension)extension;
                    this.ShowLog("Key Usage:" + keyUsage.KeyUsages.ToString());
                    keyUsages = keyUsage.KeyUsages.ToString();
                }
            }
            if (!keyUsages.ToUpper().Contains("ENCIPHERMENT") && !keyUsages.ToUpper().Contains("DATAENVIPHERMENT"))
            {
                this.ShowLog("当前传入证书非加密证书，请确认！！\r\n对应招标人证书Base64为：" + strZBRCerBase64);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends postString unchanged as a form-urlencoded body, so the caller must encode it, and
        /// returns the response text. The ServicePointManager settings apply to the whole process,
        /// not only to this request. Network errors propagate to the caller.
        /// </summary>
        public static string HttpPost(string url, string postString)
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            ServicePointManager.DefaultConnectionLimit = 100;
            ServicePointManager.Expect100Continue = true;
            WebRequest request = WebRequest.Create(url);
            request.Method = "POST";
            byte[] bytes = Encoding.UTF8.GetBytes(postString);
            request.ContentType = "application/x-www-form-urlencoded";
            request.ContentLength = bytes.Length;
            Stream requestStream = request.GetRequestStream();
            requestStream.Write(bytes, 0, bytes.Length);
            requestStream.Close();
            WebResponse response = request.GetResponse();
            Stream responseStream = response.GetResponseStream();
            StreamReader reader = new StreamReader(responseStream);
            string responseText = reader.ReadToEnd();
            reader.Close();
            responseStream.Close();
            response.Close();
            return responseText;
        }

        /// <summary>
        /// Reports a dual-certificate CA, meaning separate signing and encryption certificates,
        /// which matches GetCertConext and GetCertEncrypt being read separately.
        /// </summary>
        public override AlvorioCAType.EpCertType CertType()
        {
            return AlvorioCAType.EpCertType.CADoubleCert;
        }

        [Obsolete("不要再使用这个方法")]
        private bool IsCheckZBCert(string strZBBase)
        {
            try
            {
                if (this.IsNeedCheckCertEncrypt() && !this.CheckZBRCerType(strZBBase))
                {
                    return false;
                }
                if (string.IsNullOrEmpty(this.GetCertContent(strZBBase, AlvorioCAType.X509Struct.SERIALNUMBER)))
                {
                    this.ShowLog("招标人证书X509还原序列号异常");
                    return false;
                }
                if (this.IsCheckOverdue())
                {
                    string notAfter = this.GetCertContent(strZBBase, AlvorioCAType.X509Struct.NOTAFTER);
                    if (string.IsNullOrEmpty(notAfter))
                    {
                        this.ShowLog("证书X509获取有效期失败");
                        return false;
                    }
                    DateTime time = Convert.ToDateTime(notAfter);
                    // The certificate is expired once the current local time is later than
                    // NotAfter.
                    if (DateTime.Compare(DateTime.Now, time) > 0)
                    {
                        this.ShowLog("招标人证书已过期");
                        return false;
                    }
                }
                return true;
            }
            catch (Exception exception)
            {
                this.ShowLog("招标人证书X509转换异常" + exception.ToString());
                return false;
            }
        }

        public override bool IsNeedCheckCertEncrypt()
        {
            return true;
        }

        public override bool IsNeedCheckGetCertSN()
        {
            return true;
        }

        public override bool IsNeedTestDecrypt()
        {
            return true;
        }

        public override string GetIssuer()
        {
            return "";
        }

        /// <summary>
        /// Uses the traffic-based lookup first and falls back to WMI only when that returns "".
        /// </summary>
        private string latestGetMacAddr()
        {
            string mac = this.getMacByNetWork();
            if (string.IsNullOrEmpty(mac))
            {
                mac = this.getMacByWMI();
            }
            return mac;
        }

        /// <summary>
        /// Picks the first interface that has received any IPv4 bytes. The regex adds a dash after
        /// each pair and the trim drops the trailing one, so "001A2B3C4D5E" becomes
        /// "00-1A-2B-3C-4D-5E". Errors are logged and give "".
        /// </summary>
        private string getMacByNetWork()
        {
            string mac = "";
            try
            {
                foreach (System.Net.NetworkInformation.NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (networkInterface.GetIPv4Statistics().BytesReceived != 0L)
                    {
                        mac = Regex.Replace(networkInterface.GetPhysicalAddress().ToString(), "(\\w{2})", "$1-").Trim(new char[] { '-' });
                        break;
                    }
                }
            }
            catch (Exception exception)
            {
                this.ShowLog("根据网络适配器流量获取mac地址异常" + exception.ToString());
            }
            return mac;
        }

        /// <summary>
        /// Prefers the first IP-enabled adapter and otherwise takes the first adapter that reports
        /// a MAC. Colons become dashes so the format matches getMacByNetWork.
        /// </summary>
        private string getMacByWMI()
        {
            string mac = "";
            try
            {
                ManagementClass adapterClass = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection instances = adapterClass.GetInstances();
                foreach (ManagementObject adapter in instances)
                {
                    if ((bool) adapter["IPEnabled"])
                    {
                        mac = adapter["MacAddress"].ToString().Replace(":", "-");
                        break;
                    }
                }
                if (string.IsNullOrEmpty(mac))
                {
                    foreach (ManagementObject adapter in instances)
                    {
                        if (adapter["MACAddress"] != null)
                        {
                            mac = adapter["MacAddress"].ToString().Replace(":", "-");
                            break;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                this.ShowLog("根据WMI服务获取mac地址异常" + exception.ToString());
            }
            return mac;
        }

        /// <summary>
        /// Runs only while a process named QtHstmeeting exists, and otherwise returns "". strJson,
        /// when given, replaces the default URL, but only if it is an absolute loopback http or
        /// https address. The response must be JSON with a PicBase64String field, whose value is
        /// returned. Any exception gives "".
        /// </summary>
        public override string EpCAFunction(string strJson)
        {
            try
            {
                Process[] processesByName = System.Diagnostics.Process.GetProcessesByName("QtHstmeeting");
                if (processesByName.Length != 0)
                {
                    string url = "http://localhost:7999/api/hi?res=<RES_TOKEN>&k=aaaa";
                    if (!string.IsNullOrEmpty(strJson))
                    {
                        ComFunction.ShowLog("url: " + url);
                        Uri requestUri;
                        if (!Uri.TryCreate(strJson, UriKind.Absolute, out requestUri) || !requestUri.IsLoopback || ((requestUri.Scheme != Uri.UriSchemeHttp) && (requestUri.Scheme != Uri.UriSchemeHttps)))
                        {
                            ComFunction.ShowLog("图片地址不是本机地址: " + strJson);
                            return "";
                        }
                        url = strJson;
                    }
                    ServicePointManager.Expect100Continue = false;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    HttpWebRequest request = (HttpWebRequest) WebRequest.Create(url);
                    request.Method = "GET";
                    request.ContentType = "application/json";
                    // Redirects are not followed, so the request cannot be sent on from the
                    // loopback address to another host.
                    request.AllowAutoRedirect = false;
                    HttpWebResponse response = (HttpWebResponse) request.GetResponse();
                    ComFunction.ShowLog("Status Code: " + response.StatusCode.ToString());
                    string responseText = new StreamReader(response.GetResponseStream()).ReadToEnd();
                    ComFunction.ShowLog("Response Data: " + responseText);
                    JObject responseJson = JObject.Parse(responseText);
                    response.Close();
                    return responseJson["PicBase64String"].ToString();
                }
                return "";
            }
            catch (Exception exception)
            {
                ComFunction.ShowLog("获取图片数据异常...." + exception.Message);
                return "";
            }
        }

        /// <summary>
        /// Fills the request in place. CAInit and CertInit run before the certificate getters are
        /// read; each signature object's org is then signed into signed, and each decrypt object's
        /// encryed is decrypted into org.
        /// </summary>
        public override TBFile.RtnMsg ProcessTBFileRequest(TBFile.TBFileCAContext request)
        {
            if (request.body.qrinfo.certobject == null)
            {
                request.body.qrinfo.certobject = new TBFile.CertObject();
            }
            this.CAInit(-1);
            this.CertInit(0, "", "");
            request.body.qrinfo.certobject.devicenum = this.GetDeviceNum();
            request.body.qrinfo.certobject.dognum = this.GetCertSN();
            request.body.qrinfo.certobject.signcert = this.GetCertConext();
            request.body.qrinfo.certobject.decryptcert = this.GetCertEncrypt();
            int signIndex = 0;
            while (signIndex < request.body.qrinfo.signatureobjects.Count)
            {
                TBFile.SignBean bean = request.body.qrinfo.signatureobjects[signIndex];
                bean.signed = this.SignData(bean.org, 0);
                signIndex++;
            }
            int decryptIndex = 0;
            while (decryptIndex < request.body.qrinfo.decryptobjects.Count)
            {
                TBFile.DecryBean bean2 = request.body.qrinfo.decryptobjects[decryptIndex];
                bean2.org = this.GetDecryptSK(bean2.encryed);
                decryptIndex++;
            }
            return TBFile.RtnMsg.Good;
        }

        /// <summary>
        /// Unconditionally throws an AlvorioCAException with code 0.
        /// </summary>
        public override string RenewalKey(int mode, string strJson)
        {
            throw new AlvorioCAException(0, "", null);
        }
    }
}
