/*
 * Reads a list XML file's schema-location attribute as its format version, adjusts that version
 * from the request's list type, and maps the result plus the city code to a validation-control
 * code. GetXSDCode first returns "" for requests flagged IsZLGL without touching the file;
 * otherwise it goes through GetQDVersion to ReadQD. Both version overrides run before the key is
 * built, so they decide which case matches.
 */
using Alvorio.ZTBIntelligentEvaluation.Common;
using System;
using System.Data;
using System.IO;
using System.Xml;
using Alvorio.XSDHelper.Bizlogic;
using Alvorio.XSDHelper.Common;

namespace Alvorio.XSDHelper.DQSiChuan
{
    class AreaXSDInfoNew : AreaXSDInfo
    {
        /// <summary>
        /// Per DirectLabour element, tries the unprefixed attribute, then the "xsi:" and then the
        /// "ns1:" prefixed names, returning the first non-empty one; an element with none lets the
        /// scan continue.
        /// </summary>
        public override string ReadQD(string JsonObject)
        {
            DataRow _row = JsonHelper.JsonToDataRow(JsonObject);
            string qdFilePath = (string)_row["QDFilePath"];
            if (!File.Exists(qdFilePath))
            {
                // A missing file returns null, which GetQDVersion turns into "".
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
                            else if (!string.IsNullOrEmpty(reader.GetAttribute("ns1:noNamespaceSchemaLocation")))
                            {
                                return reader.GetAttribute("ns1:noNamespaceSchemaLocation");
                            }

                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Write2LogFiles("读取清单数据异常：" + ex.Message + Environment.NewLine + ex.StackTrace);
                }
                finally
                {
                    // Closes the reader on every path, including returns from inside the loop.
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
            // No default version is used, so a file without the attribute gives "" unless an
            // override below replaces it.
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
            // All three columns are cast directly to string, so each must be present in the JSON
            // row.
            string cityCode = (string)_row["QDCityCode"];
            string qdType = (string)_row["QDType"];
            string isZlgl = (string)_row["IsZLGL"];
            string soft_xsd_name = "";
            // Compared case-insensitively with "true", so "True" and "TRUE" also take the early
            // return; null or empty continues to the version lookup.
            if (!string.IsNullOrEmpty(isZlgl) && isZlgl.ToLower() == "true")
            {
                ///判断是不是投资购买的清单，如果是，就不进行XSD调用
                return soft_xsd_name;
            }
            string newVersionNumber = GetQDVersion(JsonObject);
            // The override fires when the list type is the estimate label and the version is not
            // v1.1.0.
            if (newVersionNumber != "v1.1.0" && qdType == "估算清单")
            {
                // Example: a file version "v1.1.3" with list type "估算清单" becomes "v1.2.0", and
                // with city "510100" the key "v1.2.0,510100" selects "0".
                newVersionNumber = "v1.2.0";
            }
            // Here the list-type field is compared with "是" and the city field with a
            // label.
            if (qdType == "是" && cityCode == "预算清单")
            {
                // Applied after the first override, so when both conditions hold this value wins.
                newVersionNumber = "v1.2.2";
            }

            // Lowercasing happens after the overrides, so a file version "V1.1.0" still matches
            // "v1.1.0,510300" and gives "87".
            string xsdString = newVersionNumber.ToLower() + "," + cityCode;
            switch (xsdString)
            {
                case "v1.1.0,510300":
                    soft_xsd_name = "87";
                    break;
                case "v1.1.0,511800":
                    soft_xsd_name = "117";
                    break;
                case "v1.1.0,510500":
                    soft_xsd_name = "16";
                    break;
                case "v1.2.0,510100":
                    soft_xsd_name = "0";
                    break;
                case "v1.1.3,511700":
                    soft_xsd_name = "210";
                    break;
                case "v1.2.2,510100":
                    soft_xsd_name = "168";
                    break;
                default:
                    // Unmatched pairs return "".
                    break;
            }
            return soft_xsd_name;
        }
    }
}
