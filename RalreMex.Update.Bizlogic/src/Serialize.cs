/*
 * Converts objects to and from XML with XmlSerializer, routing the text through UTF-8 byte arrays
 * in a MemoryStream, and to and from JSON with JavaScriptSerializer. GetUpdateList relies on
 * DeserializeXmlString to turn the downloaded list into CompleteInfo objects.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;
using System.Xml;
using System.Xml.Serialization;

namespace RalreMex.Update.Bizlogic
{
    public class Serialize
    {
        /// <summary>       
        ///  序列化一个对象。       
        /// </summary>       
        /// <param name="ToSerialize">对象。</param>       
        /// <returns>XML 字符串。</returns>  
        public string SerializeToXmlString<T>(T ToSerialize)
        {
            string XmlString = string.Empty;
            using (MemoryStream Memory3 = new MemoryStream())
            {
                XmlSerializer XMLSerialize1 = new XmlSerializer(typeof(T));
                XmlTextWriter XMLWriter1 = new XmlTextWriter(Memory3, Encoding.UTF8);
                XMLSerialize1.Serialize(XMLWriter1, ToSerialize);
                // The writer was created over Memory3, so its BaseStream is that MemoryStream, and
                // ToArray copies all written bytes whatever the stream position.
                XmlString = UTF8ByteArrayToString(((MemoryStream)XMLWriter1.BaseStream).ToArray());
            }
            return XmlString;
        }

        /// <summary>       
        ///  反序列化一个 XML 数据流为一个对象。       
        /// </summary>       
        /// <param name="XmlString">XML 数据流。</param>       
        /// <returns>对象。</returns>   
        public T DeserializeXmlString<T>(string XmlString)
        {
           

            T _object = default(T);
            // The string is re-encoded to UTF-8 bytes for the stream; a null string throws here,
            // and empty or malformed XML makes Deserialize throw an InvalidOperationException that
            // callers must catch.
            using (MemoryStream Memory4 = new MemoryStream(StringToUTF8ByteArray(XmlString)))
            {
                XmlSerializer XMLSerialize2 = new XmlSerializer(typeof(T));
                XmlTextWriter XMLWriter2 = new XmlTextWriter(Memory4, Encoding.UTF8);
                _object = (T)XMLSerialize2.Deserialize(Memory4);

            }
            return _object;
        }

        /// <summary>       
        /// UTF8 byte[] 转 字符串。
        /// </summary>     
        public string UTF8ByteArrayToString(Byte[] ArrBytes)
        {
            UTF8Encoding UTF8 = new UTF8Encoding();
            String strResult = UTF8.GetString(ArrBytes);
            return strResult;
        }

        /// <summary>       
        /// 字符串 转 UTF8 byte[]。
        /// </summary>       
        
        public byte[] StringToUTF8ByteArray(string XmlString)
        {
            UTF8Encoding UTF8 = new UTF8Encoding();
            Byte[] ArrBytes = UTF8.GetBytes(XmlString);
            return ArrBytes;
        }

        /// <summary>
        /// 对象序列化为json字符串
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public string Obj2Json(object obj)
        {
            JavaScriptSerializer js = new JavaScriptSerializer();
            // Raised so large objects stay under the serializer's length limit; Json2Obj below
            // keeps the default limit, so very long input there can still throw.
            js.MaxJsonLength = 100000000;
            string jsonStr = js.Serialize(obj);
            return jsonStr;
        }
        /// <summary>
        /// json字符串反序列化为对象序列化
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public T Json2Obj<T>(string obj)
        {
            JavaScriptSerializer js = new JavaScriptSerializer();
            // Properties are matched by name; the deserializer's default MaxJsonLength applies
            // here, not the larger value set in Obj2Json.
            return js.Deserialize<T>(obj);
        }

    }

}
