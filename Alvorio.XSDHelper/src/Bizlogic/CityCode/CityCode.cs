// The maker's city-code constants that XSDCommonHelper.GetXSDAreaCode switches on (missing from the
// first commit). Cities carry their six-digit administrative code; the provinces that the switch routes by
// the two-digit prefix of a city code (广西, 辽宁, 山东) carry that prefix. The values must be distinct, since
// they stand as case labels of one switch.
namespace Alvorio.XSDHelper.Bizlogic.CityCode
{
    /// <summary>广西南宁</summary>
    public static class NanNing { public const string cityCode = "450100"; }
    /// <summary>广西柳州</summary>
    public static class LiuZhou { public const string cityCode = "450200"; }
    /// <summary>广西桂林</summary>
    public static class GuiLin { public const string cityCode = "450300"; }
    /// <summary>广西梧州</summary>
    public static class WuZhou { public const string cityCode = "450400"; }
    /// <summary>广西北海</summary>
    public static class BeiHai { public const string cityCode = "450500"; }
    /// <summary>广西防城</summary>
    public static class FangCheng { public const string cityCode = "450600"; }
    /// <summary>广西钦州</summary>
    public static class QinZhou { public const string cityCode = "450700"; }
    /// <summary>广西贵港</summary>
    public static class GuiGang { public const string cityCode = "450800"; }
    /// <summary>广西玉林</summary>
    public static class YuLin { public const string cityCode = "450900"; }
    /// <summary>广西百色</summary>
    public static class BaiSe { public const string cityCode = "451000"; }
    /// <summary>广西河池</summary>
    public static class HeChi { public const string cityCode = "451200"; }
    /// <summary>广西贺州</summary>
    public static class HeZhou { public const string cityCode = "451100"; }
    /// <summary>广西铝</summary>
    public static class HeChiKT { public const string cityCode = "451200KT"; }
    /// <summary>广西（省级，两位前缀）</summary>
    public static class GuangXi { public const string cityCode = "45"; }
    /// <summary>柳州监理</summary>
    public static class LaiBin { public const string cityCode = "451300"; }
    /// <summary>辽宁（省级，两位前缀）</summary>
    public static class LiaoNing { public const string cityCode = "21"; }
    /// <summary>成都</summary>
    public static class ChengDu { public const string cityCode = "510100"; }
    /// <summary>自贡</summary>
    public static class ZiGong { public const string cityCode = "510300"; }
    /// <summary>泸州</summary>
    public static class LuZhou { public const string cityCode = "510500"; }
    /// <summary>德阳</summary>
    public static class DeYang { public const string cityCode = "510600"; }
    /// <summary>绵阳</summary>
    public static class MianYang { public const string cityCode = "510700"; }
    /// <summary>广元</summary>
    public static class GuangYuan { public const string cityCode = "510800"; }
    /// <summary>遂宁</summary>
    public static class SuiNing { public const string cityCode = "510900"; }
    /// <summary>内江</summary>
    public static class NeiJiang { public const string cityCode = "511000"; }
    /// <summary>乐山</summary>
    public static class LeShan { public const string cityCode = "511100"; }
    /// <summary>南充</summary>
    public static class NanChong { public const string cityCode = "511300"; }
    /// <summary>眉山</summary>
    public static class MeiShan { public const string cityCode = "511400"; }
    /// <summary>宜宾</summary>
    public static class YiBin { public const string cityCode = "511500"; }
    /// <summary>广安</summary>
    public static class GuangAn { public const string cityCode = "511600"; }
    /// <summary>达州</summary>
    public static class DaZhou { public const string cityCode = "511700"; }
    /// <summary>雅安</summary>
    public static class YaAn { public const string cityCode = "511800"; }
    /// <summary>巴中</summary>
    public static class BaZhong { public const string cityCode = "511900"; }
    /// <summary>资阳</summary>
    public static class ZiYang { public const string cityCode = "512000"; }
    /// <summary>山东（省级，两位前缀）</summary>
    public static class ShanDong { public const string cityCode = "37"; }
}
