using System;
using System.Configuration;
using System.Runtime.CompilerServices;



public class CertSignExtensions
{

    /// <summary>
    /// 向服务端校验证书序列号
    /// </summary>
    /// <param name="sn"></param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string VerifyCerDate(string sn)
    {
        // The WebClient is never disposed.
        System.Net.WebClient Client = new System.Net.WebClient();//实例化webclient类

        String url = ConfigurationManager.AppSettings["serverurl"]; //指向URL地址
        // The AKID setting and the serial number are joined into the XML as raw text with no
        // escaping, so a value containing "<" or "&" changes the document.
        String date = "<root><function>verifyCert</function><sn>" + ConfigurationManager.AppSettings["AKID"] + "</sn><certSn>" + sn + "</certSn></root>";  //定义参数

        Byte[] sendBytes = System.Text.Encoding.UTF8.GetBytes(date);
        // A null or missing serverurl setting, or a failed request, throws from here to the
        // caller.
        Byte[] response = Client.UploadData(url, sendBytes);
        // The reply is decoded as UTF-8 and returned without being parsed.
        return System.Text.Encoding.UTF8.GetString(response);  //因为服务器返回的是字节数组，所以得编码成字符串

    }

 }

public class SealInfo
{
    /// <summary>
    /// 印章的序列号
    /// </summary>
    public string index;
    /// <summary>
    /// 印章名称
    /// </summary>
    public string sealname;
    /// <summary>
    /// 印章图片解析
    /// </summary>
    public string sealimg;
    /// <summary>
    /// 印章存放的类型：0：数据库存放，1：文件存放
    /// </summary>
    public string sealtype;
    /// <summary>
    /// 印章png图片Base64编码数据
    /// </summary>
    public string sealdata;
    /// <summary>
    /// 印章ID
    /// </summary>
    public string sealguid;
    /// <summary>
    /// 加密类型
    /// </summary>
    public string encrypttype;
    /// <summary>
    /// 印章证书公钥
    /// </summary>
    public string signcert;
    /// <summary>
    /// 印章图片处理类型
    /// </summary>
    public string dealimgtype;
    /// <summary>
    /// 更新日期
    /// </summary>
    public string sealtime;
    /// <summary>
    /// 证书名称
    /// </summary>
    public string certname;
    /// <summary>
    /// 图片高
    /// </summary>
    public string sealPicH;
    /// <summary>
    /// 图片宽
    /// </summary>
    public string sealPicW;
}
