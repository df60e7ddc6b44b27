/*
 * Takes the schema-location attribute of a DirectLabour element in a list XML file as the format
 * version and maps the lowercased version plus the request's city code to a validation-control
 * code. The lookup keys on QDCityCode rather than the area code, so the JSON must carry that
 * column. GetXSDCode calls GetQDVersion, which calls ReadQD, so the file is scanned once per
 * lookup, and an empty version matches no case.
 */
using Alvorio.ZTBIntelligentEvaluation.Common;
using Alvorio.XSDHelper.Bizlogic;
using Alvorio.XSDHelper.Common;
using System;
using System.Data;
using System.IO;
using System.Xml;

namespace Alvorio.XSDHelper.DQShanDong
{
    class AreaXSDInfoNew : AreaXSDInfo
    {
        /// <summary>
        /// Scans elements in document order; for each DirectLabour element it returns the
        /// unprefixed attribute, or else the xsi-prefixed one, and continues to later elements when
        /// both are empty.
        /// </summary>
        public override string ReadQD(string JsonObject)
        {
            DataRow _row = JsonHelper.JsonToDataRow(JsonObject);
            string qdFilePath = (string)_row["QDFilePath"];
            if (!File.Exists(qdFilePath))
            {
                // Missing files return null; GetQDVersion maps this to "".
                return null;
            }
            else
            {
                XmlReader reader = XmlReader.Create(qdFilePath);
                try
                {
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element
                            && reader.Name == "DirectLabour")
                        {
                            if (!string.IsNullOrEmpty(reader.GetAttribute("noNamespaceSchemaLocation")))
                            {
                                return reader.GetAttribute("noNamespaceSchemaLocation");
                            }
                            else if (!string.IsNullOrEmpty(reader.GetAttribute("xsi:noNamespaceSchemaLocation"))) 
                            {
                                return reader.GetAttribute("xsi:noNamespaceSchemaLocation");
                            }

                        }
                    }
                }
                catch (Exception ex)
                {
                    // Read errors are logged and swallowed, so the caller sees "" just as it would
                    // for a file without the attribute.
                    Log.Write2LogFiles("读取清单数据异常：" + ex.Message + Environment.NewLine + ex.StackTrace);
                }
                finally
                {
                    reader.Close();
                }
            }
            return "";
        }
        /// <summary>
        /// 获取清单格式版本号
        /// </summary>
        /// <param name="JsonObject"></param>
        /// <returns></returns>
        public override string GetQDVersion(string JsonObject)
        {
            string xsdFileName = ReadQD(JsonObject);
            if (!string.IsNullOrEmpty(xsdFileName))
            {
                return xsdFileName;
            }
            // No fallback version is substituted, so a file without the attribute yields no XSD
            // code.
            return "";
        }

        /// <summary>
        /// 获取XSD校验控件参数
        /// </summary>
        /// <param name="JsonObject"></param>
        /// <returns></returns>
        public override string GetXSDCode(string JsonObject)
        {
            DataRow _row = JsonHelper.JsonToDataRow(JsonObject);
            // The column must hold a string because of the direct cast; it is used unchanged in
            // the key, so its case and spacing must match the cases exactly.
            string cityCode = (string)_row["QDCityCode"];
            string newVersionNumber = GetQDVersion(JsonObject);
            string soft_xsd_name = "";
            // Only the version is lowercased. Example: "V1.1" and city "370100" give
            // "v1.1,370100", which selects "15".
            string xsdString = newVersionNumber.ToLower() + "," + cityCode;
            switch (xsdString)
            {
                case "v1.1,370100": 
                    soft_xsd_name = "15";
                    break;
                case "v1.1,376600":
                    soft_xsd_name = "69";
                    break;
                case "v1.1,370900":
                    soft_xsd_name = "109";
                    break;
                case "v1.1,371400":
                    soft_xsd_name = "134";
                    break;
                case "v1.2,371700":
                    soft_xsd_name = "223";
                    break;
                case "v1.1,372600":
                    soft_xsd_name = "122";
                    break;
                case "v1.3,372300":
                    soft_xsd_name = "197";
                    break;
                case "v1.2,371500":
                    soft_xsd_name = "256";
                    break;
                case "v1.1,370600":
                    // Returns the string "0", which differs from the "" of the default case.
                    soft_xsd_name = "0";
                    break;
                // Any unlisted version and city pair returns "".
                default:
                    break;
            }
            return soft_xsd_name;
        }
    }
}
