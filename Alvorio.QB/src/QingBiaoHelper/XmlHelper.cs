/*
 * Wraps one XmlDocument that callers use directly through doc. It loads from a file path, from raw
 * XML text, or from a file whose text the AES class decrypts first. Every constructor turns off
 * external resolution and catches load errors, so a failed load shows up only as missing nodes.
 * Only the decrypting constructor logs, through the logger the static constructor creates.
 */
using log4net;
using Alvorio.QB.QingBiaoCommon;
using System;
using System.IO;
using System.Xml;
using System.Runtime.CompilerServices;

namespace Alvorio.QB.QingBiaoHelper
{
    public class XmlHelper
    {
        private static ILog logger;
        public XmlDocument doc;
        public string path;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public XmlHelper(string spath, bool bCreate = false)
        {
            path = string.Empty;
            path = spath;
            doc = new XmlDocument();
            doc.XmlResolver = null;
            try
            {
                // With bCreate true nothing is loaded, and the caller gets an empty document with
                // path kept.
                if (!bCreate)
                    doc.Load(path);
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public XmlHelper(string xmlData)
        {
            path = string.Empty;
            doc = new XmlDocument();
            doc.XmlResolver = null;
            try
            {
                // The text is first parsed as XML, and only if that fails is it loaded as a path
                // or URI. For example, "<a/>" loads directly, while "C:\x.xml" fails LoadXml and
                // is read from disk.
                doc.LoadXml(xmlData);
            }
            catch
            {
                try
                {
                    doc.Load(xmlData);
                }
                catch
                {
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public XmlHelper(string spath, int _IsAES)
        {
            path = string.Empty;
            path = spath;
            doc = new XmlDocument();
            doc.XmlResolver = null;
            try
            {

                // Any value other than 1 loads the file as plain XML.
                if (_IsAES == 1)
                {
                    StreamReader reader1 = new StreamReader(spath);
                    string read = reader1.ReadToEnd();
                    var ooo = new AES();
                    string decrypt = ooo.AESDecrypt(read);
                    reader1.Close();
                    doc.LoadXml(decrypt);
                }
                else
                {
                    doc.Load(spath);
                }
            }
            catch (Exception e)
            {
                logger.DebugFormat("XML读取失败：" + e.Message + System.Environment.NewLine + e.StackTrace);
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static XmlHelper()
        {
            // The static constructor runs before any instance constructor, so logger is set before
            // the catch above can use it.
            logger = LogManager.GetLogger("XmlHelper");
        }

    }
}
