/*
 * Reads the schema-location attribute of a DirectLabour element in a list XML file as the format
 * version, then maps that version and the request's area code to a validation-control code.
 * GetXSDCode goes through GetQDVersion to ReadQD, so each lookup reads the file once. Unlike the
 * other regions, an unreadable or missing version stays "" and then matches no case.
 */
using Alvorio.ZTBIntelligentEvaluation.Common;
using System;
using System.Data;
using System.IO;
using System.Xml;
using Alvorio.XSDHelper.Bizlogic;
using Alvorio.XSDHelper.Common;

namespace Alvorio.XSDHelper.DQLiaoNing
{
    class AreaXSDInfoNew : AreaXSDInfo
    {
        /// <summary>
        /// Checks the unprefixed attribute first, then the xsi-prefixed one; a DirectLabour element
        /// with neither does not stop the loop, so the scan moves on to the next DirectLabour
        /// element.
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

                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Write2LogFiles("读取清单数据异常：" + ex.Message + Environment.NewLine + ex.StackTrace);
                }
                finally
                {
                    // Releases the file on every path, including the returns inside the loop.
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
            // No default version is supplied here, so an empty version produces keys such as
            // ",210100" that fall to the default case.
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
            string qdAreaCode = (string)_row["QDAreaCode"];
            string soft_xsd_name = "";
            // Example: version "v1.2" and area "210100" form "v1.2,210100", giving "145"; the
            // version is not lowercased, so "V1.2" would not match.
            string xsdString = GetQDVersion(JsonObject) + "," + qdAreaCode;
            switch (xsdString)
            {
                case "v1.2,210100":
                    soft_xsd_name = "145";
                    break;
                case "v1.0,210100":
                    soft_xsd_name = "243";
                    break;
                case "v1.2,210200":
                    soft_xsd_name = "110";
                    break;
                case "v1.1,210200":
                    // Returns the string "0" as the code, which differs from the "" returned for
                    // unmatched pairs.
                    soft_xsd_name = "0";
                    break;
                // Unmatched pairs return "".
                default:
                    break;
            }
            return soft_xsd_name;
        }
    }
}
