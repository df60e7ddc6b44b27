using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Schema;

namespace XSDHelper.Bizlogic
{
    /// <summary>
    /// The region plug-in's checker, as 004's XSDCheckHelper.XsdCheck calls it: a bill is validated against
    /// the region schema that the validator code names, "&lt;xsdCode&gt;.xsd" beside this assembly.
    /// </summary>
    public class XSDCheckHelper
    {
        /// <summary>
        /// The schema errors of the file, one message each ("第N行: …"); empty when it is valid. A validator
        /// code with no schema beside the plug-in is reported as one message. projectType, biaoDuanType,
        /// fileKind and the rest tell the caller's context; the schema alone decides here.
        /// </summary>
        public List<string> XsdCheck(string filePath, string xsdCode, string projectType, string biaoDuanType, string fileKind,
            string isShenHe, string arg7, string arg8, string arg9)
        {
            List<string> messages = new List<string>();
            string schema = Path.Combine(Path.GetDirectoryName(typeof(XSDCheckHelper).Assembly.Location), xsdCode + ".xsd");
            if (!File.Exists(schema))
            {
                messages.Add("未找到智能文法" + xsdCode + "的校验文件");
                return messages;
            }
            XmlReaderSettings settings = new XmlReaderSettings { ValidationType = ValidationType.Schema, XmlResolver = null, DtdProcessing = DtdProcessing.Prohibit };
            using (XmlReader schemaReader = XmlReader.Create(schema, new XmlReaderSettings { XmlResolver = null }))
                settings.Schemas.Add(null, schemaReader);
            settings.ValidationEventHandler += (s, e) => messages.Add("第" + e.Exception.LineNumber + "行: " + e.Message);
            try
            {
                using (XmlReader reader = XmlReader.Create(filePath, settings))
                    while (reader.Read()) { }
            }
            catch (XmlException ex)
            {
                messages.Add("第" + ex.LineNumber + "行: " + ex.Message);
            }
            return messages;
        }
    }
}
