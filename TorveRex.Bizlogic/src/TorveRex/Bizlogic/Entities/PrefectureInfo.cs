using System.Collections.Generic;

namespace TorveRex.Bizlogic.Entities
{
    /// <summary>
    /// 专区信息
    /// </summary>
    public class SpecialAreaInfo
    {
        /// <summary>
        /// 是否使用
        /// </summary>
        public string IsUse { get; set; }
        /// <summary>
        /// AreaName
        /// </summary>
        public string AreaName { get; set; }

        /// <summary>
        /// ProvinceName
        /// </summary>
        public string ProvinceName { get; set; }
        /// <summary>
        /// Province
        /// </summary>
        public string Province { get; set; }
        /// <summary>
        /// 专区表guid
        /// </summary>
        public string RowGuid { get; set; }
        /// <summary>
        /// 专区logo
        /// </summary>
        public string LogoUrl { get; set; }
        /// <summary>
        /// 城市编码
        /// </summary>
        public string City { get; set; }

        /// <summary>
        /// CityName
        /// </summary>
        public string CityName { get; set; }
        
        /// <summary>
        /// XiaQuName
        /// </summary>
        public string XiaQuName { get; set; }
        /// <summary>
        /// 专区编码
        /// </summary>
        public string AreaCode { get; set; }
    }

    /// <summary>
    /// Member names, including mixed spellings such as cadriveareacode, are used exactly as
    /// written; renaming one changes its serialized key.
    /// </summary>
    public class PlatformInfo
    {
        public string RowGuid { get; set; }
        /// <summary>
        /// SpecialAreaGuid
        /// </summary>
        public string SpecialAreaGuid { get; set; }
        /// <summary>
        /// PlatformGuid
        /// </summary>
        public string PlatformGuid { get; set; }
        /// <summary>
        /// 平台名称
        /// </summary>
        public string PlatformName { get; set; }
        /// <summary>
        /// CaDriveAreaCode
        /// </summary>
        public string cadriveareacode { get; set; }
        /// <summary>
        /// 名称首拼
        /// </summary>
        public string FirstSpell { get; set; }
        /// <summary>
        /// sysList
        /// </summary>
        public List<PlatformSubsysInfo> sysList { get; set; }
        /// <summary>
        /// 省名称
        /// </summary>
        public string ProvinceName { get; set; }
        /// <summary>
        /// 专区名称
        /// </summary>
        public string AreaName { get; set; }

        /// <summary>
        /// 城市名称
        /// </summary>
        public string CityName { get; set; }
    }
    /// <summary>
    /// 平台子系统实体
    /// </summary>
    public class PlatformSubsysInfo
    {
        /// <summary>
        /// Shared by PlatformInfo.sysList and PrefecturePlatform.Subsyslist, so a change here
        /// affects both.
        /// </summary>
        public string RowGuid { get; set; }
        /// <summary>
        /// PlatformGuid
        /// </summary>
        public string PlatformGuid { get; set; }
        /// <summary>
        /// SysGuid
        /// </summary>
        public string SysGuid { get; set; }
        /// <summary>
        /// SysName
        /// </summary>
        public string SysName { get; set; }
        /// <summary>
        /// SysUrl
        /// </summary>
        public string SysUrl { get; set; }
        /// <summary>
        /// SysType
        /// </summary>
        public string SysType { get; set; }
    }

    public class PlatformCertInfo
    {
        /// <summary>
        /// Every member is text, URLs included.
        /// </summary>
        public string RowGuid { get; set; }
        /// <summary>
        /// PlatformGuid
        /// </summary>
        public string PlatformGuid { get; set; }
        /// <summary>
        /// CertGuid
        /// </summary>
        public string CertGuid { get; set; }
        /// <summary>
        /// CertName
        /// </summary>
        public string CertName { get; set; }
        /// <summary>
        /// caapplyurl
        /// </summary>
        public string caapplyurl { get; set; }
        /// <summary>
        /// certpicurl
        /// </summary>
        public string certpicurl { get; set; }

    }
    /// <summary>
    /// A bare code and name pair, both strings.
    /// </summary>
    public class PlatformArea
    {
        public string AreaCode { get; set; }
        public string AreaName { get; set; }
    }
    /// <summary>
    /// 专区信息
    /// </summary>
    public class PrefectureInfo
    {
        /// <summary>
        /// 专区基本信息
        /// </summary>
        public PrefectureBasic basic;
        /// <summary>
        /// 专区协议列表
        /// </summary>
        public List<PrefectureProtocal> protocallist;
        /// <summary>
        /// 专区广告列表
        /// </summary>
        public List<PrefectureAdvert> advertlist;
        /// <summary>
        /// 专区应用列表
        /// </summary>
        public List<PrefectureApplication> applicationlist;
        /// <summary>
        /// 应用子类型列表
        /// </summary>
        public List<PrefectureApplicationTypeList> applicationtypelist;
    }

    /// <summary>
    /// 专区基本信息实体
    /// </summary>
    public class PrefectureBasic
    {
        /// <summary>
        /// 专区guid
        /// </summary>
        public string prefectureguid;
        /// <summary>
        /// 专区编号
        /// </summary>
        public string prefectureno;
        /// <summary>
        /// 专区名称
        /// </summary>
        public string prefecturename;
        /// <summary>
        /// 专区类型
        /// </summary>
        public string prefecturetype;
        /// <summary>
        /// 专区属性
        /// </summary>
        public string prefecturequyu;
        /// <summary>
        /// 专区域名
        /// </summary>
        public string prefecturedomain;
        /// <summary>
        /// logo
        /// </summary>
        public string logo;
        /// <summary>
        /// 专区是否开启bzt二维码
        /// </summary>
        public string isusebztqrcode;

        /// <summary>
        /// bzt名称
        /// </summary>
        public string bztname;

        /// <summary>
        /// bzt下载地址
        /// </summary>
        public string bztdownloadurl;
        /// <summary>
        /// 专区下的辖区列表
        /// </summary>
        public List<PrefectureXiaQu> xiaqulist;
    }
    /// <summary>
    /// 专区协议实体
    /// </summary>
    public class PrefectureProtocal
    {
        /// <summary>
        /// 协议guid
        /// </summary>
        public string protocalguid;
        /// <summary>
        /// 协议类型
        /// </summary>
        public string protocaltype;
        /// <summary>
        /// 协议名称
        /// </summary>
        public string protocalname;
        /// <summary>
        /// 协议内容
        /// </summary>
        public string protocalcontent;
    }
    /// <summary>
    /// 专区广告实体
    /// </summary>
    public class PrefectureAdvert
    {
        /// <summary>
        /// 广告guid
        /// </summary>
        public string advertguid;
        /// <summary>
        /// 广告名称
        /// </summary>
        public string advertname;
        /// <summary>
        /// 广告url
        /// </summary>
        public string adverturl;
        /// <summary>
        /// 广告是否使用
        /// </summary>
        public string isuse;
        /// <summary>
        /// 广告排序
        /// </summary>
        public string ordernum;
        /// <summary>
        /// 广告图片
        /// </summary>
        public string logo;
        /// <summary>
        /// 广告位置
        /// </summary>
        public string locationtype;
    }
    /// <summary>
    /// 专区应用详细
    /// </summary>
    public class PrefectureApplication
    {
        /// <summary>
        /// 应用guid
        /// </summary>
        public string applicationguid;
        /// <summary>
        /// 应用编号
        /// </summary>
        public string applicationno;
        /// <summary>
        /// 应用名称
        /// </summary>

        public string applicationname;
        /// <summary>
        /// 应用名称兼容字段
        /// </summary>
        public string applicationshowname;
        /// <summary>
        /// 是否使用链接
        /// </summary>
        public string isuselink;
        /// <summary>
        /// 应用url
        /// </summary>
        public string applicationurl;
        /// <summary>
        /// 应用简介
        /// </summary>
        public string introduction;
        /// <summary>
        /// 是否使用
        /// </summary>
        public string isuse;
        /// <summary>
        /// 排序号
        /// </summary>
        public string orderno;
        /// <summary>
        /// 排序号备用字段
        /// </summary>
        public string ordernum;
        /// <summary>
        /// 是否需要VIP
        /// </summary>
        public string isneededvip;
        /// <summary>
        /// 是否显示vip标识
        /// </summary>
        public string ifshowvip;
        /// <summary>
        /// 是否需要beta
        /// </summary>
        public string isneededbeta;
        /// <summary>
        /// 应用类型
        /// </summary>
        public string type;
        /// <summary>
        /// 应用子类型
        /// </summary>
        public string applicationtype;
        /// <summary>
        /// 应用logo
        /// </summary>
        public string logo;
        /// <summary>
        /// 应用热logo
        /// </summary>
        public string hotlogo;
        /// <summary>
        /// 应用客户端显示平台集合
        /// </summary>
        public string displatformguids;
        /// <summary>
        /// 是否需要登录才能使用
        /// </summary>
        public string isneededlogin;
        /// <summary>
        /// 弹窗子form集合
        /// </summary>
        public ChildAppList[] childapplist;
        /// <summary>
        /// 功能模块打开模式：
        /// {0:主界面打开}
        /// {1:弹窗打卡}
        /// {2:新页面打开}
        /// {3:列表}
        /// </summary>
        public string openmode;

        /// <summary>
        /// 功能模块打开前是否需要同意协议
        /// {0:不需要}
        /// {1:需要}
        /// </summary>
        public string isneedagree;
        /// <summary>
        /// 模块前需要同意的协议文本内容
        /// </summary>
        public string agreement;
        /// <summary>
        /// 是否需要提前大选，首先验证，才能调模块：
        /// {0:不需要}
        /// {1:需要登录}
        /// {2:需要登录且需要先做身份验证}
        /// </summary>
        public string ispreelection;

        /// <summary>
        /// 登录模式：
        /// {0:其他模块登录}
        /// {1:券宝工具统一登录}
        /// </summary>
        public string loginmode;
        /// <summary>
        /// 功能模块GUID
        /// </summary>
        public string functionguid;
        /// <summary>
        /// VIP类型：
        /// 免费和付费
        /// Free和Pay
        /// </summary>
        public string viptype;
        /// <summary>
        /// VIP标识
        /// </summary>
        public string viplogo;

        /// <summary>
        /// 应用图标CDN地址
        /// </summary>
        public string logocdnurl;

        /// <summary>
        /// VIP图标CDN地址
        /// </summary>
        public string viplogocdnurl;
    }


    /// <summary>
    /// 专区应用子类型实体
    /// </summary>
    public class PrefectureApplicationTypeList
    {
        /// <summary>
        /// 应用子类型编号
        /// </summary>
        public string type;
        /// <summary>
        /// 应用子类型名称
        /// </summary>
        public string typename;
        /// <summary>
        /// 应用子类型排序号
        /// </summary>
        public string orderno;
    }

    /// <summary>
    /// 专区辖区初始化专区下的平台所使用的实体
    /// </summary>
    public class PrefectureXiaQu
    {
        /// <summary>
        /// 辖区编码
        /// </summary>
        public string xiaqucode;
        /// <summary>
        /// 辖区名称
        /// </summary>
        public string xiaquname;
        /// <summary>
        /// 辖区下的平台列表
        /// </summary>
        public List<PrefecturePlatform> platformlist;
        /// <summary>
        /// 辖区缩写
        /// </summary>
        public string ShortName;
        /// <summary>
        /// 辖区全程 
        /// </summary>
        public string FullName;
    }
    /// <summary>
    /// 辖区的平台
    /// </summary>
    public class PrefecturePlatform
    {
        /// <summary>
        /// 平台uid
        /// </summary>
        public string platformguid;
        /// <summary>
        /// 平台名称
        /// </summary>
        public string platformname;
        /// <summary>
        /// 平台编码
        /// </summary>
        public string exchangeplatformcode;
        /// <summary>
        /// 平台类型
        /// </summary>
        public string platformtype;
        /// <summary>
        /// 平台URL
        /// </summary>
        public string platformurl;
        /// <summary>
        /// 平台可用区域
        /// </summary>
        public string cadriverareacodes;
        /// <summary>
        /// 平台下的ca
        /// </summary>
        public List<PrefectureCert> certlist;
        /// <summary>
        /// 辖区编码
        /// </summary>
        public string XiaQuCode;
        /// <summary>
        /// 所属行政区划
        /// </summary>
        public string BelongXiaQu;
        /// <summary>
        /// 所属行政区编码
        /// </summary>
        public string BelongXiaQuCode;
        /// <summary>
        /// 专区uid
        /// </summary>
        public string PrefectureGuid;
        /// <summary>
        /// 平台可用区域名称
        /// </summary>
        public string areanames;
        /// <summary>
        /// 子系统列表
        /// </summary>
        public List<PlatformSubsysInfo> Subsyslist;
        /// <summary>
        /// 平台webservice地址
        /// </summary>
        public string webserviceurl;
        /// <summary>
        /// 服务热线
        /// </summary>
        public string servicephone;
    }

    /// <summary>
    /// 平台下的ca
    /// </summary>
    public class PrefectureCert
    {
        /// <summary>
        /// ca证书uid
        /// </summary>
        public string certguid;
        /// <summary>
        /// ca名称
        /// </summary>
        public string certname;
        /// <summary>
        /// 申请地址
        /// </summary>
        public string certapplyurl;
        /// <summary>
        /// 申请图片
        /// </summary>
        public string certpic;
    }
}
