/*
 * Provides static helpers for XML work: reading attributes and XPath values from an XmlDocument or
 * XPathNodeIterator, building small XML fragments as strings, parsing strings into XmlDocument or
 * DataSet, and moving DataSets to and from files. Each place that parses XML text sets XmlResolver
 * to null, so DTDs and external entities are not fetched through a resolver. The class also holds
 * six static string properties that default to empty and are shared by the whole process.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.Xml.Serialization;
using System.Data;
using System.Xml.XPath;
using System.Windows.Forms;

namespace ZaldaLio.Common
{
    /// <summary>
    /// Xml帮助类
    /// </summary>
    public class XmlHelper
    {
        /// <summary>
        /// Every member is static, so an instance holds no state.
        /// </summary>
        public XmlHelper()
        {
        }

        /// <summary>
        /// 操作接口的操作类型枚举
        /// </summary>
        public enum ActionType
        {
            Query = 0,
            Add = 1,
            Update = 2,
            Delete = 3,
            Exists = 4
        }

        /// <summary>
        /// 编码集
        /// </summary>
        public const string CodeType = "utf-8";

        /// <summary>
        /// 操作接口返回值数据结构的标记
        /// </summary>
        public enum ActionResult
        {
            /// <summary>
            /// GetResultString writes the member name, such as Success, not its number, into the
            /// flag attribute.
            /// </summary>
            Success = 0,
            Error = 1,
            Exists = 2
        }

        /// <summary>
        /// 获取某个节点属性内容
        /// </summary>
        /// <param name="xn"></param>
        /// <param name="attName"></param>
        /// <returns></returns>
        public static string getXmlAttribute(XmlNode xn, string attName)
        {
            // A missing attribute gives an empty string rather than null, so absent and
            // present-but-empty look the same to callers.
            if (xn.Attributes[attName] == null)
                return string.Empty;
            else
                return xn.Attributes[attName].InnerText;
        }

        /// <summary>
        /// 把DataSet里的数据写入到XML文件中,方便于存储少量数据(如系统参数表)
        /// </summary>
        /// <param name="ds">DataSet</param>
        /// <param name="fileName">xml文件名称</param>
        public static void DataSetToXmlFile(DataSet ds, string fileName)
        {
            // XmlDataDocument mirrors the DataSet's tables and rows as XML, so Save writes the
            // DataSet's current data.
            XmlDataDocument xdd = new XmlDataDocument(ds);
            // The file goes in Config.AppPath joined with a backslash; an existing file of that
            // name is overwritten.
            xdd.Save(Config.AppPath + @"\" + fileName);
        }


        /// <summary>
        /// 判断某结节是否在XML文档中存在
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <param name="nodePath"></param>
        public static bool ExistsNode(XmlDocument xmlDoc, string nodePath)
        {
            // True when the XPath selects at least one node; a malformed expression throws instead
            // of returning false.
            XPathNodeIterator nodeIterator = xmlDoc.CreateNavigator().Select(nodePath);
            return nodeIterator.MoveNext();
        }

        /// <summary>
        ///获取指定(0,0)位置的节点属性
        /// </summary>
        /// <param name="doc">XML文档</param>
        /// <param name="keyName">节点路径</param>
        /// <returns>节点属性</returns>
        public static string GetNodeAttributesValue(XmlDocument doc, string keyName)
        {
            // SelectNodes runs outside the try, so a malformed XPath still throws; only a missing
            // node or attribute becomes an empty string.
            XmlNodeList nodeList = doc.SelectNodes(keyName);
            try
            {
                // The attribute is taken by position, the first on that node, not by name.
                return nodeList[0].Attributes[0].Value;
            }
            catch (Exception)
            {
                // On no match or no attributes an empty string is returned.
                return string.Empty;
            }
        }

        /// <summary>
        /// 操作结果标记格式化
        /// </summary>
        /// <param name="enumResultFlag">结果分类</param>
        /// <param name="msg">内容</param>
        /// <returns>内容拼p串</returns>
        public static string GetResultString(ActionResult enumResultFlag, string msg)
        {
            // Only < and > in msg are replaced. Example: (ActionResult.Error, "a<b") gives
            // <epointinfo flag="Error">a&lt;b</epointinfo>.
            return "<epointinfo flag=\"" + enumResultFlag.ToString() + "\">" + msg.Replace("<", "&lt;").Replace(">", "&gt;") + "</epointinfo>";
        }

        /// <summary>
        /// 获取节点与节点值字符串
        /// </summary>
        /// <param name="node_name">节点名</param>
        /// <param name="node_text">节点值</param>
        /// <returns>节点与节点值</returns>
        public static string NodeNameString(string node_name, string node_text)
        {
            // Both tags use the lower-cased name, and node_text goes in unescaped. Example:
            // ("UserId", "7") gives <userid>7</userid>.
            return "<" + node_name.ToLower() + ">" + node_text + "</" + node_name.ToLower() + ">";
        }

        /// <summary>
        /// 取得节点值
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <param name="nodePath"></param>
        /// <returns></returns>
        public static string SelectNodeValue(XmlDocument xmlDoc, string nodePath)
        {
            string value = "";
            // Takes the XPath string value of the first match, which for an element is all its
            // descendant text joined; no match leaves "".
            XPathNodeIterator nodeIterator = xmlDoc.CreateNavigator().Select(nodePath);
            if (nodeIterator.MoveNext())
                value = nodeIterator.Current.Value;
            return value;
        }
        public static string SelectNodeValue(XPathNodeIterator nodeIterator, string nodeName)
        {
            string value = "";
            // Finds a child element with that local name and no namespace under the iterator's
            // current node. Unlike the other overload, the result is trimmed.
            XPathNodeIterator node = nodeIterator.Current.SelectChildren(nodeName, "");
            if (node.MoveNext())
                value = node.Current.Value.Trim();
            return value;
        }

        /// <summary>
        /// Xml字符串转换为Xml对象
        /// </summary>
        /// <param name="strXml">Xml串</param>
        /// <returns>Xml对象</returns>
        public static XmlDocument StringToXml(string strXml)
        {
            XmlDocument xmlReturnDoc = new XmlDocument();
            // LoadXml then fetches no external DTDs or entities; malformed text throws
            // XmlException to the caller.
            xmlReturnDoc.XmlResolver = null;
            xmlReturnDoc.LoadXml(strXml);
            return xmlReturnDoc;
        }
        /// <summary>
        /// 将XML字符串转换为DATASET
        /// </summary>
        /// <param name="xmlStr">XML字符串</param>
        /// <returns>DATASET</returns> 
        public static System.Data.DataSet XmlStringToDataSet(string xmlStr)
        {
            // Null or empty input returns null, not an empty DataSet.
            if (!string.IsNullOrEmpty(xmlStr))
            {
                StringReader StrStream = null;
                XmlTextReader Xmlrdr = null;
                try
                {
                    System.Data.DataSet ds = new System.Data.DataSet();
                    StrStream = new StringReader(xmlStr);
                    Xmlrdr = new XmlTextReader(StrStream);
                    Xmlrdr.XmlResolver = null;
                    // With no schema loaded, ReadXml infers the tables and columns from the XML
                    // itself.
                    ds.ReadXml(Xmlrdr);
                    return ds;
                }
                catch (Exception e)
                {
                    // Parse errors are logged and then rethrown, so callers still see the failure.
                    Error.ErrorMsg(e.Message);
                    throw e;
                }
                finally
                {
                    // The XmlTextReader is closed before the StringReader beneath it.
                    if (Xmlrdr != null)
                    {
                        Xmlrdr.Close();
                        StrStream.Close();
                        StrStream.Dispose();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 从xml文件导入到DataSet
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns>DataSet</returns>
        public static System.Data.DataSet XmlToDataSet(string fileName)
        {
            string xmlFileName = fileName;
            System.Data.DataSet ds = new System.Data.DataSet();
            // A missing file returns an empty DataSet, not null, unlike XmlStringToDataSet.
            if (System.IO.File.Exists(xmlFileName))
            {
                FileStream fs = new FileStream(fileName, FileMode.Open);
                try
                {
                    XmlDataDocument xmldata = new XmlDataDocument();
                    XmlTextReader xmlReader = new XmlTextReader(new StreamReader(fs));
                    xmlReader.XmlResolver = null;
                    xmldata.DataSet.ReadXml(xmlReader);
                    // The parsed DataSet is used only when its first table has rows; otherwise the
                    // caller gets the empty DataSet, even if later tables hold data.
                    if (xmldata.DataSet.Tables.Count > 0 && xmldata.DataSet.Tables[0].Rows.Count > 0)
                    {
                        ds = xmldata.DataSet;
                    }
                    fs.Close();
                }
                catch (Exception e)
                {
                    // Errors are logged but not thrown, so a file that fails to parse also yields
                    // an empty DataSet.
                    Error.ErrorMsg(e.Message);
                }
                finally
                {
                    // Runs on both paths; closing the FileStream a second time has no further
                    // effect.
                    fs.Close();
                }
            }
            return ds;
        }
        /// <summary>
        /// Static, so one value is shared across the process, and every reader sees the last value
        /// set by any caller.
        /// </summary>
        public static string Action
        {
            get
            {
                return _Action;
            }
            set
            {
                _Action = value;
            }
        }

        public static string Code  {
            get
            {
                return _Code;
            }
            set
            {
                _Code = value;
            }
        }

        public static string  TableRemark
        {
            get
            {
                return _TableRemark;
            }
            set
            {
                _TableRemark = value;
            }
        }

        public static string UserId
        {
            get
            {
                return _UserId;
            }
            set
            {
                _UserId = value;
            }
        }


        public static string  UserName
        {
            get
            {
                return _UserName;
            }
            set
            {
                _UserName = value;
            }
        }


        public static string UserOrgname
        {
            get
            {
                return _UserOrgname;
            }
            set
            {
                _UserOrgname = value;
            }
        }


        /// <summary>
        /// All six backing fields start as "", so a property reads as empty rather than null until
        /// it is set.
        /// </summary>
        private static string _Action = "";
        private static string _Code = "";
        private static string _TableRemark = "";


        private static string _UserId = "";


        private static string _UserName = "";


        private static string _UserOrgname = "";
    }
}
