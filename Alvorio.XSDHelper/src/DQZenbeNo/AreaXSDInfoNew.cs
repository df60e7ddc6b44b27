/*
 * Reads the File_Head element of the XML named by the JSON row's XMLPath and takes its first
 * non-empty value, xzq_dm before xzq_mc. That value becomes the version half of a version,QDType
 * key that selects a schema code.
 */
using System;
using System.Data;
using Alvorio.ZTBIntelligentEvaluation.Common;

namespace Alvorio.XSDHelper.DQZenbeNo
{
    class AreaXSDInfoNew : Alvorio.XSDHelper.Common.AreaXSDInfo
    {
        public override string ReadQD(string JsonObject)
        {
            DataRow drObject = Alvorio.XSDHelper.Bizlogic.JsonHelper.JsonToDataRow(JsonObject);
            string XMLPath = (string)drObject["XMLPath"];
            // A missing file returns null, while no File_Head value or a read error returns an
            // empty string; GetQDVersion turns both into an empty string.
            if (!System.IO.File.Exists(XMLPath)) return null;

            System.Xml.XmlReader _xmlRead = System.Xml.XmlReader.Create(XMLPath);
            try
            {
                while (_xmlRead.Read())
                {
                    // Scanning stops at the first File_Head that has either attribute; one with
                    // neither is passed over and the scan continues.
                    if (_xmlRead.NodeType == System.Xml.XmlNodeType.Element && _xmlRead.Name == "File_Head")
                    {
                        if (!string.IsNullOrEmpty(_xmlRead.GetAttribute("xzq_dm")))
                        {
                            return _xmlRead.GetAttribute("xzq_dm");
                        }
                        if (!string.IsNullOrEmpty(_xmlRead.GetAttribute("xzq_mc")))
                        {
                            return _xmlRead.GetAttribute("xzq_mc");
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
            string code = "";
            // Example: value 4.2 with QDType QL-1 gives 127, 2021 with TD gives 0, and any pair
            // not listed gives an empty code.
            switch ((this.GetQDVersion(JsonObject) + "," + QDType))
            {
                case "4.2,QL-1":
                    code = "127";
                    break;
                case "2020,KSSQS-1":
                    code = "212";
                    break;
                case "2021,TD"://不动产登记（一般）
                    code = "0";
                    break;
                case "2021,L1-2"://林权登记（一般）
                    code = "210";
                    break;
            }
            return code;
        }
    }
}
