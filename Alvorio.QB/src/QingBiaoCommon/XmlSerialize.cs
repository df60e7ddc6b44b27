using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Alvorio.XSDHelper;
using Newtonsoft.Json;
using System.Web.Script.Serialization;

namespace Alvorio.QB.QingBiaoCommon
{
    /// <summary>
    /// 对象和xml相互转换的工具
    /// </summary>
    public class XmlSerialize
    {
        /// <summary>
        /// 序列化_将对象转换成xml
        /// </summary>
        /// <param name="ToSerialize">序列化的对象</param>
        /// <returns></returns>
        public string SerializeToXmlString<T>(T ToSerialize)
        {
                string grid = string.Empty;

                using (MemoryStream Stream = new MemoryStream())
                {
                    XmlSerializer xmlser = new XmlSerializer(typeof(T));
                    // An XmlTextWriter with UTF8 writes a byte-order mark, and GetString keeps it
                    // as a leading U+FEFF.
                    XmlTextWriter w = new XmlTextWriter(Stream, Encoding.UTF8);
                    xmlser.Serialize(w, ToSerialize);
                    grid = UTF8ByteArrayToString(Stream.ToArray());
                }
                // Drops exactly one leading character, normally that byte-order mark, so the
                // result starts with "<".
                if (grid.Length > 1 && grid.Substring(0, 1) != "<") //有时会出现表中前面出现“?====?”的情况，需要替换掉
                {
                    grid = grid.Substring(1, grid.Length - 1);
                }
                return grid;
        }

        /// <summary>
        /// 反序列化_将xml转换成对象
        /// </summary>
        /// <param name="XmlString"></param>
        /// <returns></returns>
        public T DeserializeXmlString<T>(string XmlString)
        {
            // XmlSerializer reads the encoding from the XML declaration, so the string's declared
            // encoding should be UTF-8.
            using (MemoryStream Stream = new MemoryStream(StringToUTF8ByteArray(XmlString)))
            {
                XmlSerializer xmlser = new XmlSerializer(typeof(T));
                XmlTextWriter w = new XmlTextWriter(Stream, Encoding.UTF8);
                return (T)xmlser.Deserialize(Stream);
            }
        }

        public string UTF8ByteArrayToString(byte[] ArrBytes)
        {
            var Encoding = new System.Text.UTF8Encoding();
            return Encoding.GetString(ArrBytes);
        }

        public byte[] StringToUTF8ByteArray(string XmlString)
        {
            var Encoding = new System.Text.UTF8Encoding();
            return Encoding.GetBytes(XmlString);
        }

        /// <summary>
        /// 对象转xml
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="root"></param>
        /// <returns></returns>
        public string Dynamic2Xml(object obj, string root)
        {
            // JSON property names become element names under root; the true flag adds json:Array
            // attributes so that one-element arrays stay arrays.
            return JsonConvert.DeserializeXNode(JsonConvert.SerializeObject(obj), root, true).ToString();
        }

        /// <summary>
        /// json序列化
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public string Obj2Json(object obj)
        {

            // Output longer than 100,000,000 characters throws InvalidOperationException.
            JavaScriptSerializer _JSS = new JavaScriptSerializer()
            {
                MaxJsonLength = 100000000
            };

            return _JSS.Serialize(obj);

        }
        /// <summary>
        /// json反序化
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public T Json2Obj<T>(string obj)
        {

            // This uses the default MaxJsonLength, so input much shorter than what Obj2Json allows
            // can already throw.
            JavaScriptSerializer _JSS = new JavaScriptSerializer();

            return _JSS.Deserialize<T>(obj);

        }
    }
}
