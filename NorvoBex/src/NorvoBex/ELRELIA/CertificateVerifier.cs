/*
 * Checks a certificate by POSTing its serial number as a form to the given address, then cuts the
 * value of the first "requestData" key out of the text reply; an empty string means no match or a
 * failed step.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;

namespace NorvoBex.ELRELIA
{
    public class CertificateVerifier
    {
        /// <summary>
        /// 验证证书是否有效(单位提供接口)
        /// </summary>
        /// <param name="CertSN">证书序列号</param>
        /// <param name="VerifyUrl">验证地址</param>
        public string VerifyCerDate(string CertSN, string VerifyUrl)
        {
            try
            {
				string res = "";
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(VerifyUrl);
                System.Text.Encoding encoding = System.Text.Encoding.UTF8;
                // CertSN is inserted as given, so it must already be form-encoded ASCII.
                string paraUrlCoded = "CertSN=" + CertSN + "&requestType=cert&VerifyClass=%26Methed%3DVerifyCert";//参数设置
                byte[] payload;
                payload = System.Text.Encoding.ASCII.GetBytes(paraUrlCoded);
                string resultValue = string.Empty;
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded";
                // HttpWebRequest needs the length set before GetRequestStream is called.
                req.ContentLength = payload.Length;
                using (Stream writer = req.GetRequestStream())
                {
                    writer.Write(payload, 0, payload.Length);
                    writer.Close();
                }
                 using (HttpWebResponse response = (HttpWebResponse)req.GetResponse())
				 {
					using (StreamReader sr = new StreamReader(response.GetResponseStream(), encoding))
					{
						resultValue = sr.ReadToEnd().ToString();
					}
				 }
				if(resultValue!=null)
				{
					// The lazy .*? stops at the first "}," after the key, so the match covers
					// only the first object.
					Regex r = new Regex(@"""requestData"":.*?},");
					// With no match, Groups[0] is empty, so res stays "".
					res = r.Match(resultValue).Groups[0].ToString();

					// Fourteen is the length of "requestData": with its quotes and colon, so a
					// match of "requestData":{"a":1}, becomes {"a":1}.
					if (res != null && res != "")
								res = res.Substring(14, res.LastIndexOf(",")-14);
				} 
                return res;
             }
             catch (Exception)
             {
                // Network and parsing failures give the same "" as no match.
                return "";
             }
        }
    }
}
