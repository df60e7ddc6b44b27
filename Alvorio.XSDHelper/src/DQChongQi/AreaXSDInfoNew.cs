/*
 * Area implementation: each method parses the JSON argument into a DataRow. ReadQD takes the row's
 * XMLPath and returns the EMS_BSM attribute of the first 申请信息 element that has a non-empty one.
 * GetXSDCode joins that value with the row's QDType to choose a schema code.
 */
using System;
using System.Data;
using Alvorio.ZTBIntelligentEvaluation.Common;

namespace Alvorio.XSDHelper.DQChongQi
{
    class AreaXSDInfoNew : Alvorio.XSDHelper.Common.AreaXSDInfo
    {
        public override string ReadQD(string JsonObject)
        {
            DataRow drObject = Alvorio.XSDHelper.Bizlogic.JsonHelper.JsonToDataRow(JsonObject);
            string XMLPath = (string)drObject["XMLPath"];
            // A missing file returns null, while no match or a read error returns an empty string;
            // GetQDVersion turns both into an empty string.
            if (!System.IO.File.Exists(XMLPath)) return null;

            System.Xml.XmlReader _xmlRead = System.Xml.XmlReader.Create(XMLPath);
            try
            {
                while (_xmlRead.Read())
                {
                    if (_xmlRead.NodeType == System.Xml.XmlNodeType.Element && _xmlRead.Name == "申请信息" && !string.IsNullOrEmpty(_xmlRead.GetAttribute("EMS_BSM")))
                    {
                        return _xmlRead.GetAttribute("EMS_BSM");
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
            string code = "";
            // Example: value 2020 with QDType JF gives the key 2020,JF and code 159; any unlisted
            // pair yields an empty code.
            switch ((this.GetQDVersion(JsonObject) + "," + QDType))
            {
                case "2020,GDQL"://不动产登记（一般）
                    code = "151";
                    break;
                case "2020,JF":
                    code = "159";
                    break;
            }
            return code;
        }
    }
}
