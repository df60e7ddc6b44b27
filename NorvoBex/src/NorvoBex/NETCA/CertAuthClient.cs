/*
 * Asks an HTTP certificate-status service about a NETCA certificate and checks the signed reply.
 * CheckCert sends a random serial number with the Base64 certificate, splits the reply at its last
 * '|' into data and signature, and verifies the signature against a gateway certificate file. It
 * then checks that the reply echoes the serial and, for status 0, the certificate value, before
 * returning the codes. Malformed or mismatched replies are thrown as exceptions. The static print
 * helpers turn returned codes into message text.
 */
using System;
using System.Net;
using System.IO;
using System.Text;
using System.Security.Cryptography;

using NorvoBex;
using NETCA;
using NetcaPkiLib;

/// <summary> 证书鉴权客户端类
/// </summary>

namespace NorvoBex.NETCA
{
	/// <summary>
	/// CertAuthClient 的摘要说明。
	/// </summary>
	public class CertAuthClient
	{
		/// <summary>
		/// Default gateway certificate file. It is set once by the static constructor and used
		/// whenever CheckCert gets a null or empty sGWSeverCer.
		/// </summary>
		static string  gw_sign_sercer_cer;//添加了一个变量来指定验证网关返回的签名用的证书

        /// <summary>
        /// Sets serialNumber to 1; each CheckCert call replaces it with a random value before
        /// sending.
        /// </summary>
        public CertAuthClient()
		{
            serialNumber = 1; ;		
		}

		/// <summary>检查证书状态
		/// </summary>
		/// <param name="certBeChk">鉴权证书</param>
		/// <param name="sUrl">鉴权服务URL</param>
		/// <param name="sGWSeverCer">验证网关的返回结果的证书文件名</param>
		/// <returns>int[2]:
		/// certcode： 0：证书有效	1：证书到期	2：证书被冻结
		/// 3：无 CRL	4：CRL过期	5：证书被吊销
		/// 6：证书不在有效期内</returns>
		///<exception cref="System.Exception">交互中超时等网络错误</exception> 
		///<exception cref="System.Exception">网关返回数据错误</exception> 
		///<exception cref="System.Exception">本地验证网关返回结果失败</exception> 
		///<exception cref="System.Exception">网关返回响应流水号和请求流水号不相同</exception> 
		///<exception cref="System.Exception">网关返回结果证书和本地不符合</exception> 
		///<exception cref="System.IO.IOException">鉴权服务端的证书时出现IO错误</exception> 
		///<exception cref="System.Exception">读取网络流时出现错误</exception> 
		public int[] CheckCert(NetcaPkiLib.Certificate certBeChk, string sUrl,string sGWSeverCer="")
		{
			if (string.IsNullOrEmpty(sGWSeverCer))
			{
				sGWSeverCer=gw_sign_sercer_cer;
			}

			// Each call gets a fresh non-negative random number. The reply must echo it in its
			// first field or an exception is thrown, which ties the response to this request.
			int ri= NextSerialNumber();

			// Read before sending so the reply's third field can be compared with it. Only the
			// reply side is upper-cased in that comparison.
			string sCertBeChkSN=global::NETCA.NetcaPKI.getX509CertificateInfo(certBeChk,1);

			// The body is the serial, a string-table separator, then the certificate's Encode(1)
			// output in Base64.
			string requestText = System.Convert.ToString(ri) + StringTable.StringTable.GetString(587628) 
				+ global::NETCA.NetcaPKI.base64Encode( (byte[])certBeChk.Encode(1) );

            // Encoding.Default is also used to read the reply, so both directions use the platform
            // default encoding.
            byte[] buff = System.Text.Encoding.Default.GetBytes(requestText);

			// 生成Http连接送出交鉴权服务器进行状态判断
            HttpWebRequest myReq = (HttpWebRequest)WebRequest.Create(sUrl);
            myReq.ContentType = StringTable.StringTable.GetString(587634);
            myReq.ContentLength = buff.Length;
            myReq.Method = StringTable.StringTable.GetString(82436);
            Stream myStream = myReq.GetRequestStream();
            myStream.Write(buff, 0, buff.Length);
            myStream.Close();

			// GetResponse throws WebException on network errors and on HTTP error statuses;
			// neither is caught here.
			HttpWebResponse myResp = (HttpWebResponse)myReq.GetResponse();
            StreamReader streamResp = new StreamReader( myResp.GetResponseStream(),Encoding.Default);
            string line = streamResp.ReadToEnd();
            streamResp.Close();
            myResp.Close();

			
			// 因为在应答中私钥签名证书后，整个数据的最后会有签名值
			// 需要将签名值从接收数据中分离出去（带标示）！
			int nPos = line.LastIndexOf('|');//进行寻找
            // A reply with no '|' cannot carry a signature, so it is rejected before verification.
            if (nPos < 0)
            {
                throw new Exception(StringTable.StringTable.GetString(587658));
            }
			//分离出签名前的数据和签名
			string sign_before=line.Substring(0, nPos);
            // Example: the reply "7|0|AB|3|SIG" gives sign_before "7|0|AB|3" and signature "SIG".
            string signature = line.Substring(nPos + 1);

			//验证签名的
			global::NETCA.NetcaPKI.verify(sGWSeverCer , sign_before ,signature); 

			//解析数据
			int[] retValue = new int[2];
			// Fields are serial, status, and, for status 0, the certificate value and a second
			// code. In the example, sItems is ["7","0","AB","3"], which yields {0, 3} when 7 was
			// sent and AB matches.
			string[] sItems = sign_before.Split(new char[] { '|' });
            if (sItems.Length < 2)
            {
                throw new Exception(StringTable.StringTable.GetString(587684));
            }
            // A non-numeric field makes Convert.ToInt32 throw FormatException, which also reaches
            // the caller.
            if (System.Convert.ToInt32(sItems[0]) != ri)
            {
                throw new Exception(StringTable.StringTable.GetString(587710));
            }
            retValue[0] = System.Convert.ToInt32(sItems[1]);
            // For a non-zero status only retValue[0] is set, retValue[1] stays 0, and the
            // certificate field is not compared.
            if (retValue[0] == 0)
            {
                if (sItems.Length != 4)
                {
                    throw new Exception(StringTable.StringTable.GetString(587748));
                }
				// determine whether the returned cert matches the checked one
				if (!sItems[2].ToUpper().Equals(sCertBeChkSN)) 
				{
					throw new Exception(StringTable.StringTable.GetString(587774));
				}
				retValue[1] = System.Convert.ToInt32(sItems[3]);
			}
				
            return retValue;
        }

		/// <summary>根据错误码的数值，返回错误信息
		/// </summary>
		/// <param name="echoCode">错误码的数值</param>
		/// <returns>返回错误信息</returns>
		public static string printEchoCode(int echoCode)
        {
			// Codes 0 through 6 append a matching message; any other code returns only the prefix
			// and the number.
			string retInfo = StringTable.StringTable.GetString(587818) + echoCode.ToString();
            switch (echoCode)
            {
                case 0: retInfo += StringTable.StringTable.GetString(587832); break;
                case 1: retInfo += StringTable.StringTable.GetString(587850); break;
                case 2: retInfo += StringTable.StringTable.GetString(587874); break;
                case 3: retInfo += StringTable.StringTable.GetString(587906); break;
                case 4: retInfo += StringTable.StringTable.GetString(587950); break;
                case 5: retInfo += StringTable.StringTable.GetString(587974); break;
				case 6: retInfo += StringTable.StringTable.GetString(588000); break;
            }
            return retInfo;
        }

		/// <summary>由证书状态码获取证书状态信息
		/// </summary>
		/// <param name="certCode">证书状态码的数值</param>
		/// <returns>返回证书状态信息</returns>
        public static string printCertCode(int certCode)
        {
            string[] validCertInfo = { StringTable.StringTable.GetString(588022), StringTable.StringTable.GetString(588034),
                                 StringTable.StringTable.GetString(588050), StringTable.StringTable.GetString(588066), StringTable.StringTable.GetString(588086),
                                 StringTable.StringTable.GetString(588110), StringTable.StringTable.GetString(588126), StringTable.StringTable.GetString(588142),
                                 StringTable.StringTable.GetString(588158), StringTable.StringTable.GetString(588176), StringTable.StringTable.GetString(588190),
                                 StringTable.StringTable.GetString(588206), StringTable.StringTable.GetString(588224) };
            // Codes 0 to 12 index the thirteen entries above and are wrapped in a prefix and
            // suffix; for example, 12 takes the last entry. 13 or any negative code takes the
            // fallback text.
            if (certCode >= 0 && certCode < 13)
                return StringTable.StringTable.GetString(588242) + certCode.ToString() + StringTable.StringTable.GetString(588260) + validCertInfo[certCode] + StringTable.StringTable.GetString(68864);
            else
                return StringTable.StringTable.GetString(588268) + certCode.ToString() + StringTable.StringTable.GetString(588284);
        }

        //<summary>   (private method) 获取鉴权发送的流水号
		//</summary>
		// <returns></returns>
		private int NextSerialNumber()
        {
            byte[] buf = new byte[4];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(buf);
            }
            // Masking clears the sign bit, so the result lies in 0..int.MaxValue. For example,
            // bytes that read as -1 become int.MaxValue.
            serialNumber = BitConverter.ToInt32(buf, 0) & int.MaxValue;
            return serialNumber;
        }


        /// <summary>
        /// Last serial produced by NextSerialNumber; it is 1 until the first CheckCert call.
        /// </summary>
        private int serialNumber;

		/// <summary>
		/// Runs once before the class is first used, so the default gateway certificate is in place
		/// before any CheckCert call.
		/// </summary>
		static CertAuthClient()
		{
			gw_sign_sercer_cer=StringTable.StringTable.GetString(588302);
		}
	}
}
