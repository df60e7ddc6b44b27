/*
 * Posts a certificate serial number and a configured parameter as JSON to an address from app
 * settings, and hands back the UTF-8 decoded response. SealInfo only carries seal attributes as
 * public string fields.
 */
using System;
using System.Net;

namespace NorvoBex.SealTypes
{
    /// <summary>
    /// 证书助手扩展类
    /// </summary>
    public class CertDateVerifier
    {
 /// <summary>
 /// 校验证书日期
 /// </summary>
 /// <param name="sn">证书序列号</param>
 /// <returns>json</returns>
        public static string VerifyCerDate( string sn)
        {
            WebClient client = new WebClient();
            string authUserName = System.Configuration.ConfigurationManager.AppSettings["testjson"];
            // The serial number is placed between quotes unchanged, so "C3" yields
            // {"params":"<confinjson value>","sn" : "C3"}.
            String param = "{\"params\":\"" + System.Configuration.ConfigurationManager.AppSettings["confinjson"] + "\",\"sn\" : \"" + sn + "\"}";
            byte[] postData = System.Text.Encoding.UTF8.GetBytes(param);
            // The address comes from the "testjson" setting, and upload failures surface as
            // exceptions to the caller.
            byte[] responseData = client.UploadData(authUserName, postData);
            return System.Text.Encoding.UTF8.GetString(responseData);

        }

    }

    public class SealInfo
    {
        public string index;
        public string sealname;
        public string sealimg;
        public string sealtype;
        public string sealdata;
        public string sealguid;
        public string encrypttype;
        public string signcert;
        public string dealimgtype;
        public string sealtime;
        public string certname;
        public string sealPicH;
        public string sealPicW;
    }
}
