using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using NetcaPkiLib;
using NETCA;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Management;
using System.Net.NetworkInformation;
using System.Net.Cache;
using System.Windows.Forms;
using System.Web;
using System.Runtime.CompilerServices;

namespace NorvoBex.PELTAVIA
{
    /// <summary>
    /// Instance state is a single request counter, so concurrent calls on one instance can hand out
    /// the same serial number.
    /// </summary>
    public class CertAuthClient
    {
        public static int NETCAPKI_ALGORITHM_HASH = 0x2000;
        public static int NETCAPKI_ALGORITHM_RSASIGN = 2;
        public static int NETCAPKI_ALGORITHM_SM2SIGN = 25;
        int iIdentify = 1;
        /// <summary>
        /// These static fields are read from app settings once, when the class is first used; later
        /// changes to the config file are not picked up.
        /// </summary>
        public static string OCSPURL = ConfigTool.getOCSPUrl();

        public static string ocspCertRSA = ConfigTool.getAppSettings("OCSP_CERTRSA");
        public static string ocspCertSM2 = ConfigTool.getAppSettings("OCSP_CERTSM2");

        public static string testOCSPUrl = ConfigTool.getAppSettings("TEST_OCSP_URL");
        public static string testOCSPCert = ConfigTool.getAppSettings("TEST_OCSP_CERT");

        /// <summary>
        /// 使用服务器验证证书有效性
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IDictionary<string, string> verifyCert(Certificate certBeChk,
            string sUrl, string verifytime, string ku, string sGWSeverCer = "")
        {
            try
            {
                if (string.IsNullOrEmpty(sGWSeverCer))
                {
                    sGWSeverCer = ConfigTool.getDefaultServerCert();
                }
                // 包文中加入流水信息
                int liushuihao = getIdentify();

                // Thumbprint is upper-cased hex so it can be compared directly against the
                // upper-cased CERTTP field of the reply.
                string chkCertHex = NetcaPKI.convertHex(certBeChk.get_ThumbPrint(NETCAPKI_ALGORITHM_HASH)).ToUpper();
                // The base64 certificate is URL-encoded because '+', '/' and '=' would otherwise
                // be misread in a form-encoded body.
                string reqContent = "VERIFYTIME=" + verifytime + "&"
                        + "CERT=" + HttpUtility.UrlEncode(
                                  NetcaPKI.base64Encode((byte[])certBeChk.Encode(1)))
                        + "&" + "KU=" + ku;

                string strResp = httpPost(sUrl, reqContent, @"application/x-www-form-urlencoded");
                IDictionary<string, string> dictTmp = new Dictionary<string, string>();
                dictTmp = ParserXml(strResp);
                if (dictTmp == null)
                    throw new Exception("解析返回包失败");

                UtilitiesClass unswUtlt = new UtilitiesClass();
                // The signature covers the respContent fragment as rebuilt by ParserXml, so the
                // bytes verified here depend on how that fragment is reassembled.
                byte[] tmprespContent = NetcaPKI.convertByte(dictTmp["RESPCONTENT"].ToString());
                // SIGNTEXT arrives as hex and VerifyResp expects base64, hence the hex-to-binary
                // then base64 round trip.
                string tmpsignValue = NetcaPKI.base64Encode(unswUtlt.HexToBinary(dictTmp["SIGNTEXT"].ToString()));
                // 验签
                if (!VerifyResp(NetcaPKI.getX509Certificate(sGWSeverCer), tmprespContent, tmpsignValue))
                {
                    throw new Exception("包文验签失败");
                }
                // 验证包文中证书指纹是否一致
                if (!dictTmp["CERTTP"].ToString().ToUpper().Equals(chkCertHex))
                {
                    throw new Exception("包文不是对应请求证书的响应");
                }

                return dictTmp;

            }
            catch (Exception e)
            {
                // Rethrowing with only the message drops the original exception type and stack
                // trace; callers can only inspect the text.
                throw new Exception(e.Message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int[] checkCert(Certificate certBeChk, string sUrl, string sGWSeverCer = "")
        {
            if (string.IsNullOrEmpty(sGWSeverCer))
            {
                sGWSeverCer = ConfigTool.getDefaultServerCert();
            }
            // The serial number sent with the request must come back as the first field of the
            // reply, tying the response to this request.
            int liushuihao = getIdentify();
            string chkCertHex = NetcaPKI.convertHex(certBeChk.get_ThumbPrint(NETCAPKI_ALGORITHM_HASH)).ToUpper();

            // 编织发送给OCSP服务器的请求
            string reqContent = Convert.ToString(liushuihao) + "|2|" + NetcaPKI.getX509CertificateInfo(certBeChk, 0);

            // 发送http请求
            string strResp = httpPost(sUrl, reqContent, @"text/plain");

            //解析并处理返回数据
            int iTmp = strResp.LastIndexOf('|');
            // The reply is "text|signature", split at the last '|' so separators inside the signed
            // text stay with it.
            if (iTmp < 0)
                throw new Exception("返回的HTTP包格式不对");

            int[] res = new int[2];
            string respText = strResp.Substring(0, iTmp);
            string signValue = strResp.Substring(iTmp + 1);

            // 验证OCSP服务器响应包的签名
            byte[] srvEncode = (byte[])new UtilitiesClass().Encode(respText, 65001);
            // The signed bytes are the UTF-8 encoding of everything before the last '|'.
            if (!VerifyResp(NetcaPKI.getX509Certificate(sGWSeverCer), srvEncode, signValue))
            {
                throw new Exception("包文验签失败");
            }

            // 将得到的响应内容解析
            string[] ocspResp = respText.Split('|');
            // At least serial and status fields are needed before either can be read.
            if (ocspResp.Length < 2)
                throw new Exception("返回的HTTP包格式不对");
            if (Convert.ToInt32(ocspResp[0]) != liushuihao)
                throw new Exception("包文不是对应请求的响应");

            // 解析证书状态
            res[0] = Convert.ToInt32(ocspResp[1]);
            // Only status 0 carries thumbprint and reason code; for any other status res[1] stays
            // 0.
            if (res[0] == 0)
            {
                // Fields are serial, status, certificate thumbprint and reason code, four in
                // total.
                if (ocspResp.Length != 4)
                    throw new Exception("返回包文格式不对"); //liushuihao,status,证书指纹，错误码  4个参数

                // 验证证书指纹是否一致
                if (!ocspResp[2].ToUpper().Equals(chkCertHex))
                {
                    throw new Exception("证书指纹不是对应请求证书的指纹");
                }
                // 将错误码转换为数字  
                res[1] = Convert.ToInt32(ocspResp[3]);//the reason if revoked

            }

            return res;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string printEchoCode(int echoCode)
        {

            string ret = "错误码：" + echoCode.ToString();
            // Codes outside 0 to 6 get only the number, with no description appended.
            switch (echoCode)
            {
                case 0:
                    ret += "未特别指定";
                    break;
                case 1:
                    ret += "密钥出现泄漏";
                    break;
                case 2:
                    ret += "CA签名密钥泄漏";
                    break;
                case 3:
                    ret += "文件指定的证书已经更改";
                    break;
                case 4:
                    ret += "证书已经被取代";
                    break;
                case 5:
                    ret += "CA已停止";
                    break;
                case 6:
                    ret += "证书挂起";
                    break;
                default:
                    break;
            }
            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string parseCertStatus(int certCode)
        {
            string[] revokeCode ={"非常规因素，如果下面所有的Reason码都不适用，则使用这个Reason码",
                          "固定签名证书怀疑或已知私钥泄露",
                          "认证中心签名证书怀疑或已知私钥泄漏",
                          "文件指定证书的资料信息改变",
                          "这可能发生在用户替换证书或者证书以某种方式替代另一个证书而不再需要以前的证书",
                           "认证中心终止证书",
                           "证书暂时挂起",
                           "没有使用",
                           "没有使用",
                           "没有使用",
                           "华夏使用，行标没有",
                           "证书发布者最近已经知道或者有充分理由证明主体的身份绝对使用了成员",
                           "一个或多个包含在证书中的主体属性已被证实为虚假的"
                               };
            // The bounds match the 13 entries of revokeCode; any other value gets the invalid-code
            // text instead of an index exception.
            if (certCode >= 0 && certCode < 13)
                return "证书状态：" + certCode.ToString() + "(" + revokeCode[certCode] + ")";
            else
                return "无效的证书状态码：" + certCode.ToString();

        }

        /// <summary>
        /// 解析返回包文
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static IDictionary<string, string> ParserXml(string strXml)
        {
            IDictionary<string, string> dictTmp = new Dictionary<string, string>();
            XmlDocument dom = new XmlDocument();
            // Without a resolver, external entities and DTDs in the server reply are not fetched.
            dom.XmlResolver = null;
            dom.LoadXml(strXml.Trim());
            XmlNodeList xn = dom.SelectNodes("/return");
            // 加入验证码
            string checkcodeTmp = xn[0].SelectSingleNode("errorCode").InnerText;
            dictTmp.Add("CODE", checkcodeTmp);
            // 加入检查证书指纹
            string chkCertTP = xn[0].SelectSingleNode("certTP").InnerText;
            dictTmp.Add("CERTTP", chkCertTP);
            // 加入流水号
            string liushuihao = xn[0].SelectSingleNode("identify").InnerText;
            dictTmp.Add("IDENTIFY", liushuihao);
            // 加入中心签名证书指纹
            string chkSignCert = xn[0].SelectSingleNode("svSignCertTP").InnerText;
            dictTmp.Add("SVSIGNCERTTP", chkSignCert);
            // 签名值
            string strContent = dom.SelectSingleNode("/return").InnerText;
            // 返回响应域部分
            string content = "<respContent>" + dom.SelectSingleNode("/return/respContent").OuterXml;
            dictTmp.Add("RESPCONTENT", content);
            dictTmp.Add("SIGNTEXT", strContent);

            return dictTmp;
        }

        // 发送http请求
        [MethodImpl(MethodImplOptions.NoInlining)]
        static string httpPost(string url, string reqContent, string contentType)
        {
            Byte[] bReq = Encoding.UTF8.GetBytes(reqContent);
            HttpWebRequest httpReq;
            if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
            {
                // These ServicePointManager settings are process-wide and affect every later HTTP
                // request in the application, not just this one.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);// 校验服务器证书
                ServicePointManager.CheckCertificateRevocationList = false;//不校验证书吊销列表
                ServicePointManager.DefaultConnectionLimit = 4096;// 定义最大并发访问数的量，这样数值可以保证让请求连接近似于并行
                ServicePointManager.Expect100Continue = false;//设置POST数据包头
                httpReq = (HttpWebRequest)WebRequest.Create(url);
                // HTTP/1.0 turns off keep-alive and chunked transfer for these requests.
                httpReq.ProtocolVersion = HttpVersion.Version10;
            }
            else
            {
                httpReq = (HttpWebRequest)WebRequest.Create(url);
            }

            httpReq.ContentType = contentType;
            // ContentLength must equal the UTF-8 byte count, not the string length, or non-ASCII
            // bodies are truncated.
            httpReq.ContentLength = bReq.Length;
            httpReq.Method = "POST";
            // 填充请求数据
            Stream stmTmp = httpReq.GetRequestStream();
            stmTmp.Write(bReq, 0, bReq.Length);
            stmTmp.Close();
            // 获得响应数据, 并转成 string
            Stream stmResp = ((HttpWebResponse)httpReq.GetResponse()).GetResponseStream();
            string strResp = string.Empty;
            using (StreamReader sr = new StreamReader(stmResp, Encoding.UTF8))
            {
                strResp = sr.ReadToEnd();
            }
            return strResp;
        }

        // 对响应包进行验签
        [MethodImpl(MethodImplOptions.NoInlining)]
        static bool VerifyResp(Certificate cert, byte[] srcText, string sign)
        {
            try
            {
                byte[] tmpsignV = NetcaPKI.base64Decode(sign);
                // Certificate info item 8 equal to "1" selects RSA; any other value falls back to
                // SM2 signing.
                bool isPass = cert.VerifyEx(NetcaPKI.getX509CertificateInfo(cert, 8)
                        .Equals("1") ? NETCAPKI_ALGORITHM_RSASIGN : NETCAPKI_ALGORITHM_SM2SIGN, srcText, tmpsignV, false);
                return isPass;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        int getIdentify()
        {
            // The first serial issued by a new instance is 2, since the counter starts at 1 and
            // increments before returning.
            iIdentify++;
            return iIdentify;
        }

        // 仅接受校验通过的服务器证书
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool CheckValidationResult(
			object sender,
			X509Certificate certificate,
			X509Chain chain,
			SslPolicyErrors errors
			)
        {  
            // Any chain, name or availability error rejects the TLS connection.
            return errors == SslPolicyErrors.None;
        }

        /// <summary>  
            /// 使用OCSP方式查询证书状态  
            /// </summary  
            /// <param name="oCert">  
            /// 待查询的证书  
            /// </param>  
            /// <param name="ocspUrl">  
            /// OCSP应答服务器的href，用于发送请求  
            /// </param>  
            /// <param name="ocspCert">  
            /// OCSP应答服务器的签名证书，用于验证应答报文的签名  
            /// </param>  
            /// <returns></returns>  
            /// <exception cref="Exception">  
            /// </exception>  
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int checkCertWtihOCSP(Certificate oCert, string ocspUrl, Certificate ocspCert)
        {
            try
            {
                //检查证书的有效期  
                string strTime = checkCertValidDate(oCert);
                if (!string.IsNullOrEmpty(strTime))
                {
                    throw new Exception(strTime);
                }

                //构建证书链  
                CertPath oCertParh = new CertPathClass();
                if (!oCertParh.Build(oCert))//证书链构建失败  
                {
                    throw new Exception("证书链构建失败");
                }

                //对证书链中的每张证书进行状态查询，返回最后一张证书的状态（可以选择因某张证书出错而中断查询）  
                return oCertParh.VerifyWithOCSP(oCert, ocspUrl, ocspCert);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>  
        /// 使用CRL方式查询证书状态  
        /// </summary>  
        /// <param name="oCert">  
        /// 待查询的证书  
        /// </param>  
        /// <param name="crl">  
        /// CRL文件，类型为CRLCOM.CRL  
        /// </param>  
        /// <returns>  
        /// 证书状态  
        /// </returns>  
        /// <exception cref="Exception">  
        /// </exception>  
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int checkCertStatusWtihCRL(Certificate oCert, object crl)
        {
            try
            {
                UtilitiesClass oUtilitiesClass = new UtilitiesClass();
                CertPath oCertParh = new CertPathClass();
                // The null check runs only after the helper objects are created.
                if (oCert == null)
                {
                    throw new Exception("证书读取失败");
                }

                //检查证书的有效期  
                string strTime = checkCertValidDate(oCert);
                if (!string.IsNullOrEmpty(strTime))
                {
                    throw new Exception(strTime);
                }
                //构建证书链  
                if (!oCertParh.Build(oCert))//证书链构建失败  
                {
                    throw new Exception("证书链构建失败");
                }
                //使用CRL文件来检查证书的状态  
                return oCertParh.VerifyWithCRL(oCert, crl);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>  
        /// 检查证书的有效期  
        /// </summary>  
        /// <param name="oCert">  
        /// 证书  
        /// </param>  
        /// <returns>  
        /// 有效期检查结果  
        /// </returns>  
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string checkCertValidDate(Certificate oCert)
        {
            //检查证书的有效期  
            DateTime dtNowTime = DateTime.Now;
            // Only the end of validity is tested; a certificate whose start date lies in the
            // future passes. Local time is used.
            if (DateTime.Compare(oCert.ValidToDate, dtNowTime) < 0)  //判断是已过有效期  
            {
                return "证书过期"; //证书无效  
            }
            return "";
        }

        /// <summary>  
        /// 解析证书状态值  
        /// </summary>  
        /// <param name="status">  
        /// 证书状态  
        /// </param>  
        /// <returns>  
        /// 解析文本  
        /// </returns>  
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string parseCertRevokedState(int status)
        {
            string strResult = "证书状态：";
            switch (status)
            {
                // Unlike parseCertStatus, these are overall status values, not revocation reasons.
                case 0:
                    strResult += "该证书有效";
                    break;
                case 1:
                    strResult += "该证书已被吊销";
                    break;
                case -1:
                    strResult += "该证书状态未定义";
                    break;
                case -2:
                    strResult += "该证书不在有效的时间内";
                    break;
                default:
                    strResult += "该证书状态查询异常";
                    break;
            }
            return strResult;
        }


    }//end ca
}
