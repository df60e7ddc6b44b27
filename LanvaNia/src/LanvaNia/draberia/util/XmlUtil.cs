/*
 * Reads element text from an XmlDocument by a slash-separated path of element names. Each name is
 * resolved with GetElementsByTagName, which takes the first match at any depth beneath the current
 * element, not only among its children. Every path segment and the result are passed to
 * belneRel.logWrite.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace LanvaNia.draberia.util
{
    class XmlUtil
    {
        public static XmlElement GetElement(XmlElement root, string tagName)
        {
            XmlNodeList nodeList = root.GetElementsByTagName(tagName);
            // Returning null when nothing matches is what ends the walk early in
            // GetSingleNodeText.
            if (nodeList == null || nodeList.Count <= 0) return null;
            return (XmlElement)nodeList.Item(0);
        }
        public static string GetElementText(XmlElement root, string tagName)
        {
            XmlNodeList nodeList = root.GetElementsByTagName(tagName);
            if (nodeList == null || nodeList.Count <= 0) return null;
            return nodeList.Item(0).InnerText;
        }
        public static string GetSingleNodeText(XmlDocument xmlDoc, string xpath)
        {
            string result = null;
            string[] xpaths = xpath.Split('/');
            List<string> pathlist = new List<string>();
            foreach (string pathnode in xpaths)
            {
                if (!string.IsNullOrEmpty(pathnode))
                {
                    pathlist.Add(pathnode);
                    belneRel.logWrite("xpath:" + pathnode);
                }
            }
            if (0 < pathlist.Count)
            {
                XmlElement tempElement = xmlDoc.DocumentElement;
                // The first segment is never compared with the root's name; it stands for the
                // document element. For "/a/b/c" the list is a, b, c: the loop moves to the first
                // b under the root, and then the text of the first c under that b is returned. A
                // one-segment path searches the root's descendants for that same name.
                for (int i = 1; null != tempElement && i < pathlist.Count - 1; i++)
                {
                    tempElement = GetElement(tempElement, pathlist[i]);
                }
                if (null != tempElement)
                {
                    result = GetElementText(tempElement, pathlist[pathlist.Count-1]);
                }
            }
            belneRel.logWrite("result:" + result);
            return result;
        }
    }
}
