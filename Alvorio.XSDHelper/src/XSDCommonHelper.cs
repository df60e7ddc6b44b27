/*
 * Holds one list file's parameters and turns them into an XSD format check: the city code's first
 * two characters select a region namespace, and rf.GetInvokeMethod is called with that namespace,
 * a method name (GetQDVersion or GetXSDCode) and a JSON payload built from the stored fields.
 * CheckXSDIsOk gets the XSD code first, hands it with the stored fields to XSDCheckHelper.ChecXSD,
 * and turns a failed check into a message prefixed by list type. The fields are set only by the
 * constructor, and each call rebuilds the payload and repeats the region lookup.
 */
using Alvorio.ZTBIntelligentEvaluation.Common;
using Alvorio.XSDHelper.Bizlogic;
using Alvorio.XSDHelper.DQGuangXi;
using Alvorio.XSDHelper.DQLiaoNing;
using Alvorio.XSDHelper.DQSiChuan;
using Alvorio.XSDHelper.DQShanDong;
using Newtonsoft.Json;
using System.IO;
using Alvorio.XSDHelper.Bizlogic.CityCode;

namespace Alvorio.XSDHelper
{
    public partial class XSDCommonHelper
    {
        /// <summary>
        /// Shared by both Require methods; it receives the namespace string from GetXSDAreaCode, so
        /// an unmatched city prefix passes "" as the namespace.
        /// </summary>
        ReflectionFunction rf = new ReflectionFunction();
        private string _qdFilePath = "";
        private string _cityCode = "";
        private string _areaCode = "";
        private string _projectType = "";
        private string _qdType = "";
        private string _xsdCheckPath = "";
        /// <summary>
        /// Sent only in the XSD-code payload; RequireQDVersion leaves it out.
        /// </summary>
        private bool _isZLGL = false;
        /// <summary>
        /// 传入参数来源数据库字段
        /// </summary>
        /// <param name="qdFilePath">清单文件路径 list_path</param>
        /// <param name="areaCode">地区 area_code</param>
        /// <param name="cityCode">地市 city_code</param>
        /// <param name="projectType">工程类型 project_type</param>
        /// <param name="qdType">清单类型 list_type</param>
        /// <param name="xsdCHeckPath">xsd检查路径</param>
        /// <param name="isZLGL">是否是投资管理</param>
        public XSDCommonHelper(string qdFilePath,string areaCode,string cityCode,string projectType,string qdType,string xsdCHeckPath,bool isZLGL = false)
        {
            // Values are stored unchecked; cityCode needs at least two characters, because
            // GetXSDAreaCode takes Substring(0, 2) and a shorter string throws there.
            _qdFilePath = qdFilePath;
            _areaCode = areaCode;
            _cityCode = cityCode;
            _projectType = projectType;
            _qdType = qdType;
            _xsdCheckPath = xsdCHeckPath;
            _isZLGL = isZLGL;
        }
        /// <summary>
        /// 调用xsd检查控件方法
        /// </summary>
        /// <returns>返回为空串代表控件执行成功，不为空提示控件异常信息</returns>
        public string CheckXSDIsOk()
        {
            string errorMsg = "";
            // The code is fetched before the check and passed on as is, including "" when the
            // region has no entry for the version and location.
            string xsdCode = RequireQDXSDCode();
            // Only a false result builds a message; a true result keeps errorMsg as "".
            if (!XSDCheckHelper.ChecXSD(_areaCode,_qdFilePath,_qdType,xsdCode,_cityCode,_xsdCheckPath,_projectType))
            {
                // The "清单" and "文件" forms of each list type share one prefix; any other type gets
                // no prefix, so the message starts with the fixed text.
                switch (_qdType)
                {
                    case "估算清单":
                    case "估算文件":
                        errorMsg = "估算";
                        break;
                    case "预算清单":
                    case "预算文件":
                        errorMsg = "预算";
                        break;
                    case "结算清单":
                    case "结算文件":
                        errorMsg = "结算";
                        break;
                }
                errorMsg += "清单格式校验不通过,该清单不符合编制规范！";
            }
            // An empty string means the check passed, and any other text is the failure message.
            return errorMsg;
        }
        /// <summary>
        /// 获取清单格式版本号
        /// </summary>
        /// <returns>返回清单格式版本号</returns>
        public string RequireQDVersion()
        {
            // The payload carries area code, file path, project type and the file's extension
            // including its dot, e.g. ".xml" for "a.xml"; IsZLGL is not included.
            string jsonObject = JsonConvert.SerializeObject(new ProjectJson
            {
                QDAreaCode = _areaCode,
                QDFilePath = _qdFilePath,
                QDProjectType = _projectType,
                QDExtension = Path.GetExtension(_qdFilePath)
            });
            // The region is chosen from the city code, while the area code travels inside the
            // JSON.
            return rf.GetInvokeMethod(GetXSDAreaCode(_cityCode), "GetQDVersion", jsonObject);
        }
        /// <summary>
        /// 获取XSD校验字符串
        /// </summary>
        /// <returns>返回xsd校验控件调用字符串</returns>
        public string RequireQDXSDCode()
        {
            string jsonObject = JsonConvert.SerializeObject(new ProjectJson
            {
                QDAreaCode = _areaCode,
                QDFilePath = _qdFilePath,
                QDProjectType = _projectType,
                QDExtension = Path.GetExtension(_qdFilePath),
                IsZLGL = _isZLGL
            });
            // Same routing as RequireQDVersion, but the payload also carries IsZLGL for the
            // region's code table.
            return rf.GetInvokeMethod(GetXSDAreaCode(_cityCode), "GetXSDCode", jsonObject);
        }
        /// <summary>
        /// 根据city_code获取xsd校验Namespace
        /// </summary>
        /// <param name="cityCode">地市代码</param>
        /// <returns>返回对应XSD校验控件对象空间</returns>
        public string GetXSDAreaCode(string cityCode)
        {
            // Stays "" when the two-character prefix matches no case.
            string result = "";
            ///根据地市编码前两位确定对应的控件空间
            switch (cityCode.Substring(0, 2))
            {
                // Each case matches only when that CityCode constant equals the first two
                // characters of the input; several constants share one namespace by falling
                // through.
                case Alvorio.XSDHelper.Bizlogic.CityCode.NanNing.cityCode: // 广西南宁
                case Alvorio.XSDHelper.Bizlogic.CityCode.LiuZhou.cityCode:// 广西柳州
                case Alvorio.XSDHelper.Bizlogic.CityCode.GuiLin.cityCode: // 广西桂林
                case Alvorio.XSDHelper.Bizlogic.CityCode.WuZhou.cityCode: // 广西梧州
                case Alvorio.XSDHelper.Bizlogic.CityCode.BeiHai.cityCode: // 广西北海
                case Alvorio.XSDHelper.Bizlogic.CityCode.FangCheng.cityCode: // 广西防城
                case Alvorio.XSDHelper.Bizlogic.CityCode.QinZhou.cityCode: // 广西钦州
                case Alvorio.XSDHelper.Bizlogic.CityCode.GuiGang.cityCode: // 广西贵港
                case Alvorio.XSDHelper.Bizlogic.CityCode.YuLin.cityCode: // 广西玉林
                case Alvorio.XSDHelper.Bizlogic.CityCode.BaiSe.cityCode: // 广西百色
                case Alvorio.XSDHelper.Bizlogic.CityCode.HeChi.cityCode: //广西河池
                case Alvorio.XSDHelper.Bizlogic.CityCode.HeZhou.cityCode: // 广西贺州
                case Alvorio.XSDHelper.Bizlogic.CityCode.HeChiKT.cityCode: //广西铝
                case Alvorio.XSDHelper.Bizlogic.CityCode.GuangXi.cityCode: // 广西
                    result = "DQGuangXi";
                    break;
                // Routes this prefix to its own namespace rather than to DQGuangXi.
                case Alvorio.XSDHelper.Bizlogic.CityCode.LaiBin.cityCode: //柳州监理
                    result = "DQJianLiLaiBing";
                    break;
                case Alvorio.XSDHelper.Bizlogic.CityCode.LiaoNing.cityCode: // 辽宁
                    result = "DQLiaoNing";
                    break;
                case Alvorio.XSDHelper.Bizlogic.CityCode.ChengDu.cityCode: // 成都
                case Alvorio.XSDHelper.Bizlogic.CityCode.ZiGong.cityCode: // 自贡
                case Alvorio.XSDHelper.Bizlogic.CityCode.LuZhou.cityCode: // 泸州
                case Alvorio.XSDHelper.Bizlogic.CityCode.DeYang.cityCode: // 德阳
                case Alvorio.XSDHelper.Bizlogic.CityCode.MianYang.cityCode: // 绵阳
                case Alvorio.XSDHelper.Bizlogic.CityCode.GuangYuan.cityCode: // 广元
                case Alvorio.XSDHelper.Bizlogic.CityCode.SuiNing.cityCode: // 遂宁
                case Alvorio.XSDHelper.Bizlogic.CityCode.NeiJiang.cityCode: // 内江
                case Alvorio.XSDHelper.Bizlogic.CityCode.LeShan.cityCode: // 乐山
                case Alvorio.XSDHelper.Bizlogic.CityCode.NanChong.cityCode: // 南充
                case Alvorio.XSDHelper.Bizlogic.CityCode.MeiShan.cityCode: // 眉山
                case Alvorio.XSDHelper.Bizlogic.CityCode.YiBin.cityCode: // 宜宾
                case Alvorio.XSDHelper.Bizlogic.CityCode.GuangAn.cityCode: // 广安
                case Alvorio.XSDHelper.Bizlogic.CityCode.DaZhou.cityCode: // 达州
                case Alvorio.XSDHelper.Bizlogic.CityCode.YaAn.cityCode: // 雅安
                case Alvorio.XSDHelper.Bizlogic.CityCode.BaZhong.cityCode: // 巴中
                case Alvorio.XSDHelper.Bizlogic.CityCode.ZiYang.cityCode: // 资阳
                    result = "DQSiChuan";
                    break;
                case Alvorio.XSDHelper.Bizlogic.CityCode.ShanDong.cityCode: //省到山东
                    result = "DQShanDong";
                    break;
                // Unknown prefixes return "", which both Require methods still pass to rf as the
                // namespace.
                default:
                    break;
            }
            return result;
        }
    }
    
}
