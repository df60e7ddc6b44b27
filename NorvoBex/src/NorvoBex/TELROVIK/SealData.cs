/*
 * Plain data holders for a seal generation response. SealData carries the request metadata and a
 * Params payload, Params carries certificate identifiers and a list of SealA entries, and SealB is
 * a separate seal shape with an image, a type and a hash. Every member is a get/set property over
 * a private backing field with no validation, so each value is null until it is assigned.
 */
using System;
using System.Collections.Generic;

namespace NorvoBex.TELROVIK
{
    /// <summary>
    /// 印章生成返回对象
    /// </summary>
    public class SealData
    {

        private String reqidValue;
        /// <summary>
        /// 请求id
        /// </summary>
        public String reqid { get { return reqidValue; } set { reqidValue = value; } }

        private String platformcodeValue;
        /// <summary>
        /// 平台码
        /// </summary>
        public String platformcode { get { return platformcodeValue; } set { platformcodeValue = value; } }

        private String timestampValue;
        /// <summary>
        /// 时间戳
        /// </summary>
        public String timestamp { get { return timestampValue; } set { timestampValue = value; } }

        private String tokenValue;
        /// <summary>
        /// 令牌系统的token
        /// </summary>
        public String token { get { return tokenValue; } set { tokenValue = value; } }

        
        /// <summary>
        /// The @ prefix lets the property be named params, which is a C# keyword.
        /// </summary>
        private Params paramsValue;
        /// <summary>
        /// 返回印章数据内容
        /// </summary>
        public Params @params { get { return paramsValue; }  set { paramsValue = value; } }
    }

    /// <summary>
    /// 印章列表
    /// </summary>
    public class Params
    {

        private String devicenumValue;
        /// <summary>
        /// 证书序列号
        /// </summary>
        public string devicenum { get { return devicenumValue; } set { devicenumValue = value; } }

        private String sealmd5Value;
        /// <summary>
        /// 校验码
        /// </summary>
        public string sealmd5 { get { return sealmd5Value; } set { sealmd5Value = value; } }

        private String clientcertsnValue;
        /// <summary>
        /// 印章证书序列号
        /// </summary>
        public string clientcertsn { get { return clientcertsnValue; } set { clientcertsnValue = value; } }

        /// <summary>
        /// The class never creates this list, so sealist is null until a caller assigns one.
        /// </summary>
        private List<SealA> sealistValue;
        /// <summary>
        /// 印章集合
        /// </summary>
        public List<SealA> sealist { get { return sealistValue; } set { sealistValue = value; } }
    }

    /// <summary>
    /// 印章实体
    /// </summary>
    public class SealA
    {

        private String sealnameValue;
        /// <summary>
        /// 印章名称
        /// </summary>
        public string sealname { get { return sealnameValue; } set { sealnameValue = value; } }

        private String sealimgValue;
        /// <summary>
        /// 印章图片
        /// </summary>
        public string sealimg { get { return sealimgValue; } set { sealimgValue = value; } }

        private String sealhashValue;
        /// <summary>
        /// base64编码
        /// </summary>
        public string sealhash { get { return sealhashValue; } set { sealhashValue = value; } }


        /// <summary>
        /// Returning the seal name means any display that calls ToString, such as a WinForms list,
        /// shows the name; a null name yields null.
        /// </summary>
        public override string ToString()
        {
            return sealname;
        }
    }

    /// <summary>
    /// Has a type in place of the name that SealA has, and no ToString override, so it prints as
    /// its type name.
    /// </summary>
    public class SealB { 
        private String sealimgValue;
        /// <summary>
        /// 印章图片
        /// </summary>
        public string sealimg { get { return sealimgValue; } set { sealimgValue = value; } }

        private String sealtypeValue;
        /// <summary>
        /// 印章类型
        /// </summary>
        public string sealtype { get { return sealtypeValue; } set { sealtypeValue = value; } }

        private String sealhashValue;
        /// <summary>
        /// base64编码
        /// </summary>
        public string sealhash { get { return sealhashValue; } set { sealhashValue = value; } }
    }
}
