/*
 * A client for a certificate check service. CheckCert posts a sequence number and a base64
 * certificate over HTTP, then checks the signed answer before it reads the result code and the
 * certificate's ID on the server. A per-instance counter supplies the sequence number that the
 * answer must echo. The static constructor sets a default server certificate, which is used for
 * signature checks when the caller passes none. Two static helpers turn echo codes and certificate
 * codes into readable text.
 */
using System;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System.IO;
using NETCA;

namespace NorvoBex.QUADELIA
{
	//网证通客户端类
	public class CertAuthClient
	{
		/// <summary>
		/// The base64 server certificate CheckCert uses when sGWSeverCer is null or empty; all
		/// instances share it.
		/// </summary>
		static string m_sGWSeverCer;  //缺省证书串（BASE64）
		/// <summary>
		/// The last sequence number issued. It starts at 1, so the first request carries 2.
		/// </summary>
		private int m_nSN;


		//构造函数
		public CertAuthClient()
		{
			m_nSN = 1;
		}


		//验证用户证书是否为有效证书，并且获得证书在此服务器中的真实ID
		//参数：sUrl - 服务器的URL（字符串，如：http://172.16.13.60:6141/gw/check）
		//		certBeChk - 待验证的证书
		//		sGWSeverCer  - 服务器的证书（字符串，BASE64格式证书串，如果为空字符串，将使用缺省证书）
		//返回：数组，两个元素，第一个元素为验证结果，0表示证书能够被识别；
		//						第二个元素当第一个元素为0时才有效，为证书在服务器中的真实ID
		//异常：出现网络通讯错误时将产生一个异常。
		public int[] CheckCert(NetcaPkiLib.Certificate certBeChk, string sUrl, string sGWSeverCer = "")
		{
			if (String.IsNullOrEmpty(sGWSeverCer))
			{
				sGWSeverCer = m_sGWSeverCer;
			}

			//准备一个向服务器发送的请求串：SN|certbase64
			int SN_out = getSN_CMD();                                                        //包序列号
			// Kept to compare with the third field of a successful answer; that field is
			// upper-cased before the comparison.
			string strDigest = NetcaPKI.getX509CertificateInfo(certBeChk, 1);                //摘要
			// The body is SN|base64 certificate, e.g. 2|MII.... It is sent in the system default
			// encoding, the same encoding used to read the answer.
			string strBuf = Convert.ToString(SN_out) + "|" +
							NetcaPKI.base64Encode((byte[])((NetcaPkiLib.ICertificate)certBeChk).Encode(1));   //证书串

			byte[] requestBuffer = Encoding.Default.GetBytes(strBuf);

			//HTTP方式
			HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(sUrl);
			request.ContentType = "application/x-www-form-urlencoded";
			request.ContentLength = requestBuffer.Length;
			request.Method = "POST";

			//发送请求
			Stream postDataStream = request.GetRequestStream();
			postDataStream.Write(requestBuffer, 0, requestBuffer.Length);
			postDataStream.Close();

			//接收应答
			HttpWebResponse response = (HttpWebResponse)request.GetResponse();
			StreamReader responseStream = new StreamReader(response.GetResponseStream(), Encoding.Default);
			string strMsg = responseStream.ReadToEnd();
			responseStream.Close();
			response.Close();

			// The answer is text|signature. The last bar splits them, so any bars inside the text
			// stay with the text. For 2|0|AB12|57|sig, the signed text is 2|0|AB12|57.
			int iSep = strMsg.LastIndexOf('|');
			if (iSep < 0)
			{
				throw new Exception("服务器应答消息格式不对,没有签名");
			}
			//原文
			string strText = strMsg.Substring(0, iSep);
			//签名
			string strSignatureB64 = strMsg.Substring(iSep + 1);

			// verify is called before any field of the text is parsed.
			NetcaPKI.verify(sGWSeverCer, strText, strSignatureB64);

			int[] resultArray = new int[2];
			string[] aryStr = strText.Split('|');
			// At least the sequence and result fields are needed.
			if (aryStr.Length < 2)
			{
				throw new Exception("服务器应答消息格式不对");
			}
			//验证包序号一致性
			if (Convert.ToInt32(aryStr[0]) != SN_out)
			{
				throw new Exception("服务器应答消息的包序号不符");
			}
			resultArray[0] = Convert.ToInt32(aryStr[1]);
			// Only result 0 carries a digest and an ID, so exactly four fields are required then.
			// For other results, the ID slot stays 0.
			if (resultArray[0] == 0)
			{
				if (aryStr.Length != 4)
				{
					throw new Exception("服务器应答消息消息格式不对（长度不符）");
				}
				//验证摘要
				if (!aryStr[2].ToUpper().Equals(strDigest)) 
				{
					throw new Exception("证书与摘要不一致");
				}
				resultArray[1] = Convert.ToInt32(aryStr[3]);
			}

			// With the example above, this returns {0, 57} when AB12 equals the computed digest.
			return resultArray;
		}

		//打印返回的码
		public static string printEchoCode(int echoCode)
		{
			// Codes 0 to 6 get a description in parentheses. Any other code returns just
			// echoCode=N.
			string strRecInfo = "echoCode=" + echoCode.ToString();
			switch (echoCode) {
				case 0:
					strRecInfo += "(调用成功)";
					break;
				case 1:
					strRecInfo += "(数据格式错误)";
					break;
				case 2:
					strRecInfo += "(调用服务器错误)";
					break;
				case 3:
					strRecInfo += "(参数错误)";
					break;
				case 4:
					strRecInfo += "(调用服务器接口错误)";
					break;
				case 5:
					strRecInfo += "(错误的调用日志)";
					break;
				case 6:
					strRecInfo += "(服务器响应无结果)";
					break;
			}
			return strRecInfo;
		}

		//打印证书是否可以信任的结果
		public static string printCertCode(int certCode)
		{
			string[] arrResultText = { "完全相同", "用户证书链中某一证书过期", "用户证书链中某一证书已经吊销",
										"证书已经过期但仍是网证通根证书", "用户证书是网证通二级CA证书有效", "用户证书是网证通二级CA证书无效",
										"用户证书是网证通二级CA过期的证书有效",
										"用户证书是网证通二级CA过期不属于网证通根证书", "用户证书是网证通二级CA证书未知类型",
										"用户证书是一级CA证书", "用户证书是二级CA证书", "不认识的证书", "失效的证书（证书不在有效期内）" };

			// The 13 texts are indexed by code, so 0 to 12 map directly; 12, for example, gives
			// the last text, about the validity period. Any other value, including a negative one,
			// gets the unknown-code text.
			if (certCode >= 0 && certCode < 13) {
				return "certCode=" + certCode.ToString() + "(" + arrResultText[certCode] + ")";
			}
			else {
				return "certCode=" + certCode.ToString() + "(网证通未知错误码)";
			}
		}

		//获得网证通通讯包中的SN
		private int getSN_CMD()
		{
			// Incrementing before returning gives each call on an instance a new value: 2, 3, 4
			// and so on.
			m_nSN++;
			return m_nSN;
		}

		/// <summary>
		/// Sets the shared default server certificate; this runs once before the class is first
		/// used.
		/// </summary>
		static CertAuthClient()
		{
			m_sGWSeverCer =
				"MIIDVjCCAtigAwIBAgIQVEpAwETkr4IknzevEYOHTDAJBgUqgRScNQUAMFMxCzAJBgNVBAYTAkNOMREwDwYDVQQKEwhOZXRDQSBDQTEfMB0GA1UECxMWTmF0aW9uYWwgRGlzYXN0ZXIgUHJldmVudDEPMA0GA1UEAxMGR01SQ0EyMB4XDTEwMDUxMzE2MDAwMFoXDTIwMDUxNDE2MDAwMFowgcQxCzAJBgNVBAYTAkNOMREwDwYDVQQKEwhOZXRDQSBDQTEfMB0GA1UECxMWTmF0aW9uYWwgRGlzYXN0ZXIgUHJldmVudDFkMGIGA1UECxNbT3JnYW5pemF0aW9uYWwtVmFsaWRhdGVkIChPVikgU2VydmljZSBDZXJ0aWZpY2F0ZSBVbmRlciBHbG9iYWwgTU9SQSBXaXRoIFJTQSAyMDQ4IEJzaXRzIFNIQS0yNTYxFTATBgNVBAMTDE5ERFBHV0FDdGVzdDCBnzANBgkqhkiG9w0BAQEFAAOBjQAwgYkCgYEAvZD+K8T4zae1WXm1wbwpfwSzyuF5Hmqc3ARteJN7no/f1wzkrWC/U1mWOq0ucVr4vcsfqsmxJ86nwqNSOf1oQ3KbTRhZF88loEsOHmvwRYxHjkjqZozGBhLTmLAtrNFpFo6KGrswFwUV1ytn2nj4krg+ZevActtqmLzAhzAC/S8CAQOjggGbMIIBlzAfBgNVHSMEGDAWgBQblskUgAjliKeWuAJ7xJlQp/IhPTATBgNVHSUEDDAKBggrBgEFBQcDEjA4BggrBgEFBQcBAQQsMCowKAYIKwYBBQUHMAGGHGh0dHA6Ly9vY3NwLm5icy5hY2BjLmNuOjkxMTAwDwYDVR0TAQH/BAUwAwEB/zBdBgNVHSAEVjBUMEYGCSsGAQQBvlgBAzA5MDcGCCsGAQUFBwIBFitodHRwOi8vd3d3Lm5ldGNhLm9yZy5jbi81Z3djYS9jcHNfbnNkcC5odG1sMAoGCCqBHIbvOgoEATA0BgNVHR8ELTArMCmgJ6AlhiNodHRwOi8vY2RwLmJqLmNhLmdvdi5jbi9NUkNBX0RQMjAUBgNVHQ4EDQQLTyf4QL7nNospfAALMAkGBSqBFIbvOgIBBQOBjgAwgYoCgYIApIDiZYb5o5pEEffUkUsZXD/qpsJVUZyFWK5hjUwjj4JkWmT4Jem0fa3rZlrN/W1w2azV3FlEV/OtA15lHCuZl/QE8hpYxoOGhy/dw+0OMG2/82JrbsE6eJFDzN+15Ng70dQdopGquZlLER1/o7xWnxCt54ie8W1GCEwWSkUAQg==";
		}
	}
	
}
