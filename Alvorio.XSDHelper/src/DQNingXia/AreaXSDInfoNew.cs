/*
 * Reads a value from the XML at the JSON row's XMLPath and maps it, together with the row's
 * QDType, to a schema code. ReadQD scans elements in document order and returns at the first
 * element that yields a value, so earlier elements win over later ones. GetQDVersion only turns a
 * null or empty result into an empty string. GetXSDCode builds a lowercased-value,QDType key and
 * looks it up.
 */
using System;
using System.Data;
using Alvorio.ZTBIntelligentEvaluation.Common;

namespace Alvorio.XSDHelper.DQNingXia
{
    class AreaXSDInfoNew : Alvorio.XSDHelper.Common.AreaXSDInfo
    {
        public override string ReadQD(string JsonObject)
        {
            DataRow drObject = Alvorio.XSDHelper.Bizlogic.JsonHelper.JsonToDataRow(JsonObject);
            string XMLPath = (string)drObject["XMLPath"];
            if (!System.IO.File.Exists(XMLPath)) return null;

            System.Xml.XmlReader _xmlRead = System.Xml.XmlReader.Create(XMLPath);
            try
            {
                while (_xmlRead.Read())
                {
                    // On a Qlr_Xn element QLR_DM_NEW is preferred; JSYHXZZWDMChil is used only
                    // when the first is empty or absent, and an element with neither is passed
                    // over.
                    if (_xmlRead.NodeType == System.Xml.XmlNodeType.Element && _xmlRead.Name == "Qlr_Xn")
                    {
                        if (!string.IsNullOrEmpty(_xmlRead.GetAttribute("QLR_DM_NEW")))
                        {
                            return _xmlRead.GetAttribute("QLR_DM_NEW");
                        }
                        if (!string.IsNullOrEmpty(_xmlRead.GetAttribute("JSYHXZZWDMChil")))
                        {
                            return _xmlRead.GetAttribute("JSYHXZZWDMChil");
                        }
                    }
                    else if (_xmlRead.NodeType == System.Xml.XmlNodeType.Element && _xmlRead.Name == "file_type")
                    {
                        // On a file_type element, a non-empty task_status or fl_type returns
                        // opt_software, which is null if that attribute is absent; GetQDVersion
                        // then yields an empty string.
                        if (!string.IsNullOrEmpty(_xmlRead.GetAttribute("task_status")))
                        {
                            return _xmlRead.GetAttribute("opt_software");
                        }
                        else if (!string.IsNullOrEmpty(_xmlRead.GetAttribute("fl_type")))
                        {
                            return _xmlRead.GetAttribute("opt_software");
                        }
                    }
                }

            }
            catch (System.Exception e1)
            {
                Log.Write2LogFiles("读取qd异常" + e1.Message + System.Environment.NewLine + e1.StackTrace);
            }
            finally
            {
                _xmlRead.Close();
            }
            return "";
        }

        public override string GetQDVersion(string JsonObject)
        {
            string ret = ReadQD(JsonObject);
            if (!string.IsNullOrEmpty(ret)) return ret;
            return "";
        }

        public override string GetXSDCode(string JsonObject)
        {
            DataRow drObject = Alvorio.XSDHelper.Bizlogic.JsonHelper.JsonToDataRow(JsonObject);
            string QDType = (string)drObject["QDType"];
            string xsdVersion = this.GetQDVersion(JsonObject);
            // Example: QDType 02 with no value found becomes key 1.0,02 and code 227.
            if (QDType == "02" && string.IsNullOrEmpty(xsdVersion))//自然资源厅附属证件
            {
                xsdVersion = "1.0";
            }
            string code = "";
            // Only the value is lowercased and QDType is matched as given: 2.2 with 47 gives 247,
            // and an unlisted pair gives an empty code.
            switch ((xsdVersion.ToLower() + "," + QDType))
            {
                case "1.0,17"://金融不动产登记-金融不动产权证书（银行、非银行金融机构）
                    code = "139";
                    break;
                case "1.2,01"://申请书
                    code = "121";
                    break;
                case "2.2,52"://地役权
                    code = "252";
                    break;
                case "2.2,47"://国有土地使用权
                    code = "247";
                    break;
                case "extractQLZX,10":
                    code = "0";
                    break;
                case "1.0,02":
                    code = "227";
                    break;
                case "1.0,11":
                    code = "259";
                    break;
            }
            return code;
        }
    }
}
