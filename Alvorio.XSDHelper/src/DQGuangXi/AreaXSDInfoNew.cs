/*
 * Reads a list XML file named in a JSON request, takes the schema-location attribute of its first
 * DirectLabour element as the list format version, and maps that version plus the area code to a
 * validation-control code. GetXSDCode calls GetQDVersion, which calls ReadQD, so each code lookup
 * opens and scans the file once. When ReadQD yields null or an empty string, the version falls
 * back to "0.1".
 */
using Alvorio.ZTBIntelligentEvaluation.Common;
using System;
using System.Data;
using System.IO;
using System.Xml;
using Alvorio.XSDHelper.Bizlogic;
using Alvorio.XSDHelper.Common;

namespace Alvorio.XSDHelper.DQGuangXi
{
    class AreaXSDInfoNew : AreaXSDInfo
    {
        /// <summary>
        /// Streams the file forward with XmlReader and returns on the first matching element, so
        /// later elements are never read; a missing file gives null, while no match or a logged
        /// exception gives "".
        /// </summary>
        public override string ReadQD(string JsonObject)
        {
            DataRow _row = JsonHelper.JsonToDataRow(JsonObject);
            string qdFilePath = (string)_row["QDFilePath"];
            if (!File.Exists(qdFilePath))
            {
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
                            // The attribute is looked up by its prefixed name
                            // "xsi:noNamespaceSchemaLocation", so only a document using that
                            // prefix yields a version; a missing or empty attribute returns ""
                            // rather than null.
                            return string.IsNullOrEmpty(reader.GetAttribute("xsi:noNamespaceSchemaLocation")) ? "" : reader.GetAttribute("xsi:noNamespaceSchemaLocation");
                        }
                        else if (reader.NodeType == XmlNodeType.Element
                             && reader.Name == "xsi:noNamespaceSchemaLocation")
                        {
                            return string.IsNullOrEmpty(reader.GetAttribute("xsi:noNamespaceSchemaLocation")) ? "" : reader.GetAttribute("noNamespaceSchemaLocation");
                        }
                    }
                    reader.Close();
                }
                catch (Exception ex)
                {
                    Log.Write2LogFiles("读取清单数据异常：" + ex.Message + Environment.NewLine + ex.StackTrace);
                }
                finally
                {
                    // Runs even when the loop returns from inside the try, so the file handle is
                    // released on every path.
                    reader.Close();
                }
            }
            // Reached when no element matched or after an exception was logged.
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
            // A missing file (null) and an empty attribute ("") are both treated as format version
            // "0.1".
            return "0.1";
        }

        /// <summary>
        /// 获取XSD校验控件参数
        /// </summary>
        /// <param name="JsonObject"></param>
        /// <returns></returns>
        public override string GetXSDCode(string JsonObject)
        {
            DataRow _row = JsonHelper.JsonToDataRow(JsonObject);
            string bs_dm = (string)_row["QDAreaCode"];
            // Only the exact string "1" counts as true; any other value selects the non-ZLGL code
            // in the "0.1,450200" case.
            bool jl_type = ((string)_row["IsZLGL"]) == "1";
            string soft_xsd_name = "";
            // Example: version "0.1" and area "450200" form "0.1,450200", which yields "276" when
            // IsZLGL is "1" and "126" otherwise; the match is exact and case-sensitive.
            string xsdString = GetQDVersion(JsonObject) + "," + bs_dm;
            switch (xsdString)
            {
                case "0.2,450200":
                    soft_xsd_name = "220";
                    break;
                case "0.1.3,450200":
                    soft_xsd_name = "251";
                    break;
                case "0.1,450200":
                    if (jl_type)
                        soft_xsd_name = "276";
                    else
                        soft_xsd_name = "126";
                    break;
                case "0.2,450100":
                    soft_xsd_name = "93";
                    break;
                case "0.1,450100":
                    soft_xsd_name = "257";
                    break;
                // Any other version and area pair leaves the code as "".
                default:
                    break;
            }
            return soft_xsd_name;
        }
    }
}
