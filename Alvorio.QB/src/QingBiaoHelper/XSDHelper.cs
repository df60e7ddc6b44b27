/*
 * Validates bill-of-quantities files against XSD rules and reads the version attribute of bid
 * files. ChecXSD picks one file and runs XSDCommonHelper on it. If that fails, it tries XsdCheck
 * for each code in CheckXsdCode, then a regional FileXSDCheckEx check, and returns at the first
 * pass. It reads GlobalQingBiao.gPro, which must be set first. An instance loads the region rule
 * table once, and GetXSDCodeLst filters it.
 */
using Alvorio.ZTBIntelligentEvaluation.Common;
using Alvorio.XSDHelper;
using Alvorio.XSDHelper.Bizlogic;
using Alvorio.QB.QingBiaoModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Runtime.CompilerServices;

namespace Alvorio.QB.QingBiaoHelper
{
    public class XSDHelper
    {
        public enum 文件类型
        {
            招标文件=1,
            投标文件,
            最高限价文件,
            技术标文件,
            资格预审文件,
            资格预审申请文件,

            /// <summary>
            /// Numbering restarts at 11, so 7 to 10 have no member. The following members count up
            /// from 11: for instance, 投标文件信封 is 14 and 答疑文件含清单 is 23.
            /// </summary>
            招标文件信封=11,
            答疑文件信封,
            最高限价信封,
            投标文件信封,
            招标清单文件,
            投标清单文件,
            最高限价清单文件,
            清单单价分析文件,
            定额单价分析文件,
            资格申请文件信封,
            招标文件含清单,
            最高限价文件含清单,
            答疑文件含清单
        }


        /// <summary>
        /// Region rule rows, filled by the constructor and read by GetXSDCodeLst. The static
        /// ChecXSD does not use them.
        /// </summary>
        List<QingBiao_Set_XsdCheck> listDQXsdCheck;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Dictionary<string, string> ChecXSD(string projectType, string areaCode, string zbQDFile,
            string tbQDFile, string kzjQDFile, string xsdCheckPath, bool isZLGl = false)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            string OpetionName = "";
            try
            {
                // The defaults mean pass (flag 1), and err is never changed. The msg key is added
                // only on a failure (flag 0) or an exception (flag 2), so a passing result has no
                // msg.
                dic.Add("err", "");
                dic.Add("flag", "1");
                string msg = "";
                // Only one file is checked, chosen in the order tender, bid, control price; each
                // needs a non-empty path to an existing file. Only the bid file passes isZLGl
                // through. If none exists, msg stays empty and the method reports a pass.
                if (!string.IsNullOrEmpty(zbQDFile) && System.IO.File.Exists(zbQDFile))
                {
                    OpetionName = "校验招标文件";
                    msg = new Alvorio.XSDHelper.XSDCommonHelper(zbQDFile, areaCode, GlobalQingBiao.gPro.CityCode,
                        projectType, "1", xsdCheckPath, false).CheckXSDIsOk();
                }
                else if (!string.IsNullOrEmpty(tbQDFile) && System.IO.File.Exists(tbQDFile))
                {
                    OpetionName = "校验投标文件";
                    msg = new Alvorio.XSDHelper.XSDCommonHelper(tbQDFile, areaCode, GlobalQingBiao.gPro.CityCode,
                        projectType, "1", xsdCheckPath, isZLGl).CheckXSDIsOk();
                }
                else if (!string.IsNullOrEmpty(kzjQDFile) && File.Exists(kzjQDFile))
                {
                    OpetionName = "校验控制价文件";
                    msg = new Alvorio.XSDHelper.XSDCommonHelper(kzjQDFile, areaCode, GlobalQingBiao.gPro.CityCode,
                        projectType, "1", xsdCheckPath, false).CheckXSDIsOk();
                }
                if (string.IsNullOrEmpty(msg))
                {
                    return dic;
                }

                string QDCode = "";
              
                // CheckXsdCode is a comma-separated list of codes; for example, "A,,B" gives A, a
                // skipped empty entry, and B. Each code is tried in turn, and the first one that
                // yields a blank message passes the file.
                List<string> CodeList = string.IsNullOrEmpty(GlobalQingBiao.gPro.CheckXsdCode) ? new List<string>() : GlobalQingBiao.gPro.CheckXsdCode.Split(',').ToList();
                if (CodeList.Count > 0)
                {

                    foreach (var code in CodeList)
                    {
                        QDCode = code;
                        if (!string.IsNullOrEmpty(QDCode))
                        {

                            // The same file priority is applied for each code. The file goes into
                            // a different argument position, with 1, 2 or 3 as the last argument.
                            if (!string.IsNullOrEmpty(zbQDFile) && System.IO.File.Exists(zbQDFile))
                            {
                                OpetionName = "校验招标文件\r\n";
                                msg = XSDCheckHelper.XsdCheck("", zbQDFile, "", "", "", "",
                                    areaCode, QDCode, projectType, "1");
                            }
                            else if (!string.IsNullOrEmpty(tbQDFile) && System.IO.File.Exists(tbQDFile))
                            {
                                OpetionName = "校验投标文件\r\n";
                                // When XSDCommonHelper reports a fixed label for the bid file,
                                // HangZhou_SG_XSDCheck replaces the code for this attempt only.
                                // The next loop pass takes its code afresh from the list.
                                if (new Alvorio.XSDHelper.XSDCommonHelper(tbQDFile, areaCode, GlobalQingBiao.gPro.CityCode,
                                    projectType, "1", xsdCheckPath, isZLGl).RequireQDXSDCode() == "杭州市市管项目电子化评标XSD校验")
                                {
                                    QDCode = "HangZhou_SG_XSDCheck";
                                }

                                msg = XSDCheckHelper.XsdCheck("", "", "", tbQDFile, "", "",
                                    areaCode, QDCode, projectType, "2");
                            }
                            else if (!string.IsNullOrEmpty(kzjQDFile) && File.Exists(kzjQDFile))
                            {
                                OpetionName = "校验控制价文件\r\n";
                                msg = XSDCheckHelper.XsdCheck("", "", "", "", "", kzjQDFile,
                                    areaCode, QDCode, projectType, "3");
                            }
                            // Unlike the IsNullOrEmpty test above, this also treats a message made
                            // only of spaces or line breaks as a pass.
                            if (string.IsNullOrWhiteSpace(msg))
                            {
                                return dic;
                            }

                        }
                    }
                    
                }

                // This further check runs only for a CityCode starting with one of three prefixes.
                // It always uses tbQDFile, whichever file was checked above. A null CityCode
                // throws here and ends in the flag 2 result.
                if (GlobalQingBiao.gPro.CityCode.StartsWith("00000120") || GlobalQingBiao.gPro.CityCode.StartsWith("00000130") || GlobalQingBiao.gPro.CityCode.StartsWith("00000140"))//广东省工程量清单
                {
                    AlvorioXSDCheck.Extern.FileXSDCheckEx TB_ZLGL = new AlvorioXSDCheck.Extern.FileXSDCheckEx();
                    TB_ZLGL.Reset();
                    TB_ZLGL.SetXmFileName("广东省工程建设项目工程量清单投标文件编码规则");
                    TB_ZLGL.SetDwgcInfo("DE920201-3.3", "8-20");
                    if (TB_ZLGL.XSDCheckQD(tbQDFile, @"XSD验证未发现问题\rCA验证未发现问题\r" + areaCode + @"工程量清单文件编码校验未发现问题"))
                    {
                        return dic;
                    }
                }

                // Reaching here means every stage failed. The prefix is the last OpetionName set,
                // which ends with a line break when the per-code loop ran. The wording then
                // depends on IsYSQD.
                dic["msg"] = OpetionName + (GlobalQingBiao.gPro.IsYSQD ? "运算式校验未通过" : "方式校验未通过");
                dic["flag"] = "0";
            }
            catch (Exception ex)
            {
                // OpetionName names the stage that threw. It is empty if the exception came before
                // any file was chosen.
                dic["msg"] = "XSD校验异常:" + OpetionName + "\r\n" + ex.Message + Environment.NewLine + ex.StackTrace;
                dic["flag"] = "2";
            }
            return dic;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetZTBFileVersion(string xmlPath)
        {
            string version = "";
            try
            {
                MemoryStream mstream;
                // The file is read fully into memory before parsing. With XmlResolver set to null,
                // external entities and DTD references are not resolved.
                mstream = new MemoryStream(System.IO.File.ReadAllBytes(xmlPath));
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(mstream);

                // Only a root element named AlvorioZtbHzStandard is read. The attributes Version,
                // ztbVersion and VERSION are tried in that order and the first non-empty one is
                // used.
                XmlNode ztbNode = doc.SelectSingleNode("AlvorioZtbHzStandard");
                if (ztbNode != null)
                {
                    version = ztbNode.Attributes["Version"] != null ? ztbNode.Attributes["Version"].Value : "";

                    if (string.IsNullOrEmpty(version))
                    {
                        version = ztbNode.Attributes["ztbVersion"] != null ? ztbNode.Attributes["ztbVersion"].Value : "";
                        if (string.IsNullOrEmpty(version))
                        {
                            return ztbNode.Attributes["VERSION"] != null ? ztbNode.Attributes["VERSION"].Value : "";
                        }
                        else
                        {
                            return version;
                        }
                    }
                    else
                    {
                        return version;
                    }

                }
                return version;
            }
            catch (Exception)
            {
                // A missing file or malformed XML gives an empty string, the same result as a root
                // without any of the three attributes.
                return "";
            }
        }

        /// <summary>
        /// 获取xsd编码
        /// </summary>
        /// <param name="InterfaceType">投标文件：INVITATION
        /// 标书基础信息上传XSD：BID_BASICINFO
        /// 标书基础信息上传XSD：BID_BASICINFO
        /// 中标文件：AWARD
        /// 中标计划：CONTRACT
        /// 回复文件：REPLY
        /// 开标验证：OPEN
        /// 澄清补遗文件：CLARIFY
        /// 异议文件：OBJECTION</param>
        /// <param name="xiaQuCode"></param>
        /// <param name="projectType"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<QingBiao_Set_XsdCheck> GetXSDCodeLst(string InterfaceType, string xiaQuCode, string projectType = null)
        {
            // Without projectType, rows match on the area code and on Interface equal to
            // INTERFACE_ plus InterfaceType; for example, OPEN gives INTERFACE_OPEN. With
            // projectType, InterfaceType is ignored and projectType is matched instead. No match
            // gives an empty list.
            if (string.IsNullOrEmpty(projectType))
            {
                return listDQXsdCheck.Where(o => o.AreaCode == xiaQuCode && o.Interface == "INTERFACE_" + InterfaceType).ToList();
            }
            else
            {
                return listDQXsdCheck.Where(o => o.AreaCode == xiaQuCode && o.projectType == projectType).ToList();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public XSDHelper()
        {
            // This runs once per instance, and every later GetXSDCodeLst call filters this same
            // list.
            listDQXsdCheck = DQCheckItemHelper.GetXsdCode();
        }
    }
}
