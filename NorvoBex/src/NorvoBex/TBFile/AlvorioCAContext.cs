/*
 * Defines the JSON shapes exchanged with a remote CA signing service, plus holder types that
 * describe an encrypted bid file and its original files. TBFileCAContext.getInstance builds a
 * request from a parameter dictionary. It stamps one UTC timestamp into both the head and the
 * body's QrInfo, and creates an HMAC-style token from the app id and secret. RefreshToken later
 * replaces only that token, reusing the credentials stored by getInstance, so getInstance must run
 * first. Fields marked JsonIgnore stay on the object but are left out when Newtonsoft.Json
 * serializes the request. The service reply is read into TBFileCAQRResponse.
 */
using AlvorioServiceSecurity.Auth;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Text;

namespace NorvoBex.TBFile
{
    public class OutFileBean //加密后的返回对象
    {
        public int Index;//原始文件流的索引
        public string OutFilePath; //加密后组装的文件新路径(绝对路径)

        public string TotalEncryptSK; //总的投标人ekt
        public string TBFileDigitalSignal; //招标文件的数字签名
        public List<OrgSingleFileBean> orgs; //单个原始文件的描述

        public string TotalLastEncryptHash; //这个字段是投标文件的摘要值加密完之后的摘要值

        public OutFileBean()
        {
            // orgs starts as an empty list rather than null, so callers can add OrgSingleFileBean
            // entries straight after construction.
            orgs = new List<OrgSingleFileBean>();
        }
    }

    //单个原始文件加密后的对象描述
    public class OrgSingleFileBean
    {
        public string FilePath; //加密后原始文件存放路径
        public string Sk; //原始文件的sk
        public string SkHash; //原始文件sk的hash值
        public string EncryptSK; //经过投标人ekt加密sk之后的对象
        public string OrgFileHash; //原始业务文件的hash值
        public string FileDigitalSignal; //数字签名
        public string LogoFilePath; //logo文件存放路径
        public string LogoFileHash; //logo文件hash值
        public string LastButOneEncryHash;
    }

    public class SignBean
    {
        public string oid;
        public string org;
        public string signed;
        public string desc;
        public string cert;
    }

    public class DecryBean
    {

        public string oid;
        public string org;
        public string encryed;
        public string desc;
        public string result;
    }

    public class HeadBean
    {
        public string platformcode;
        public long timestamp;
        public string token;
    }


    public class CertObject
    {
        /// <summary>
        /// 设备编号
        /// </summary>
        public string devicenum;
        /// <summary>
        /// 加密卡编号
        /// </summary>
        public string dognum;
        /// <summary>
        /// 签名证书
        /// </summary>
        public string signcert;
        /// <summary>
        /// 通用名
        /// </summary>
        public string cn;

        public string dn { get; set; }
        /// <summary>
        /// 证书序列号
        /// </summary>
        public string sn;
        /// <summary>
        /// 加密证书
        /// </summary>
        public string decryptcert;
        /// <summary>
        /// 密钥ID
        /// </summary>
        public string skid;
        /// <summary>
        /// 证书有效期
        /// </summary>
        public string yxq;
        /// <summary>
        /// 颁发机构
        /// </summary>
        public string bfjg;
        /// <summary>
        /// 厂家代码
        /// </summary>
        public string devcompany;
        /// <summary>
        /// 组织机构代码
        /// </summary>
        public string OrganizationCode;
        /// <summary>
        /// 印章唯一编号
        /// </summary>
        public string GetSealInfo;
    }

    public class MacObject
    {
        public string mac;
        public string ip;
    }

    public class QrInfo
    {
        public string qrcodetype;
        public string platformcode;
        /// <summary>
        /// Newtonsoft.Json skips des on serialization and deserialization, so it never travels in
        /// the request or response body.
        /// </summary>
        [JsonIgnore]
        public string des;
        public CertObject certobject;
        public List<CertObject> oCts;
        public MacObject macobject;
        public List<SignBean> signatureobjects;
        public List<DecryBean> decryptobjects;
        public Dictionary<string, string> ext;
        public long timestamp;

        /// <summary>
        /// Checks every signature result first and every decryption result second, and returns the
        /// first failure it meets. An empty signed value counts as a failed signature.
        /// </summary>
        public ResultMessage Validate()
        {
            foreach (var item in signatureobjects)
            {
                if (string.IsNullOrEmpty(item.signed))
                {
                    return new ResultMessage("", "签名计算失败！");
                }
            }

            foreach (var item in decryptobjects)
            {
                // A decryption passes only when result equals org exactly under an ordinal,
                // case-sensitive comparison. For example, org "abc" with result "abc" passes, and
                // result "ABC" fails.
                if (!item.org.Equals(item.result))
                {
                    return new ResultMessage("", "解密计算失败！");
                }
            }
            // null means every check passed; callers must treat a null return as success.
            return null;
        }

        /// <summary>
        /// The lists and ext start empty, so Validate loops over nothing on a fresh instance.
        /// certobject and macobject stay null until they are set.
        /// </summary>
        public QrInfo()
        {
            oCts = new List<CertObject>();
            signatureobjects = new List<SignBean>();
            decryptobjects = new List<DecryBean>();
            ext = new Dictionary<string, string>();
        }
    }

    public class BodyBean
    {
        public QrInfo qrinfo;
    }

    /// <summary>
    /// 卫士请求类(自定义请求模式)
    /// </summary>
    public class TBFileCAContext
    {
        // 服务地址
        [JsonIgnore()]
        public string mp_serverurl;
        //head
        public HeadBean head;
        //body
        public BodyBean body;
        /// <summary>
        /// AppId and AppSecret are kept only so RefreshToken can rebuild the token. JsonIgnore
        /// keeps them out of the serialized request.
        /// </summary>
        [JsonIgnore()]
        internal string AppId;
        [JsonIgnore()]
        internal string AppSecret;

        public string AppName;

        /// <summary>
        /// The keys serverurl, platformcode, hmack, skey and qrcodetype are required, and a missing
        /// one throws KeyNotFoundException. appName is optional, and AppName stays null without it.
        /// The token is created with a lifetime argument of 120.
        /// </summary>
        public static TBFileCAContext getInstance(Dictionary<string, string> dicParam)
        {
            var s = new TBFileCAContext();
            s.mp_serverurl = dicParam["serverurl"];
            var timestamp = ComFunction.GetUTCTime();
            var platcode = dicParam["platformcode"];
            s.AppId = dicParam["hmack"];
            s.AppSecret = dicParam["skey"];

            if (dicParam.ContainsKey("appName"))
            {
                s.AppName = dicParam["appName"];
            }

            //动态Token的方式:AlvorioServiceSecurity框架需要导入
            string token = TokenAuth.CreateToken(new AlvorioServiceSecurity.Util.Mac(s.AppId, Encoding.UTF8.GetBytes(s.AppSecret)), 120L);

            // head and qrinfo get the same timestamp and platform code, taken once above, so the
            // two parts of the request always agree.
            s.head = new HeadBean() { platformcode = platcode, timestamp = timestamp, token = token };
            s.body = new BodyBean() { qrinfo = new QrInfo() { qrcodetype = dicParam["qrcodetype"], timestamp = timestamp, platformcode = platcode } };

            return s;
        }

        public void RefreshToken()
        {
            //重新生成
            AlvorioServiceSecurity.Util.Mac mac = new AlvorioServiceSecurity.Util.Mac(AppId, Encoding.UTF8.GetBytes(AppSecret));
            // Only the token changes. head.timestamp keeps the value set by getInstance.
            head.token = TokenAuth.CreateToken(mac, 120L);
        }
    }

    public class StatusBean
    {
        public string code;
        public string text;
        public long timestamp;
        public string oid;
    }

    public class CustomBean
    {
        public string qrcodeid;
        public string qrstatus;
        public QrInfo qrinfo;
        public string activecode;
        public string qrimagebase64;

        /// <summary>
        /// 返回的json结构动态化
        /// </summary>
        public object content;
    }

    /// <summary>
    /// 卫士响应类(自定义响应模式)
    /// </summary>
    public class TBFileCAQRResponse
    {
        public StatusBean status;
        public CustomBean custom;
    }
}
