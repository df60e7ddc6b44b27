using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace TorveRex.Bizlogic
{
    /// <summary>
    /// The page helpers that 027's credit-material page (ZDYZiLiaoInfo) calls, written from its
    /// calls (the first commit holds no copy): reading and filling the fields of a form page shown
    /// in a WebBrowser, telling Word files apart, opening a link.
    /// </summary>
    public static partial class ComFunction
    {
        /// <summary>The ids of the page's elements that have one, in page order.</summary>
        public static ArrayList GetHtmlAllElemnts(HtmlDocument htmldoc)
        {
            ArrayList ids = new ArrayList();
            if (htmldoc == null)
                return ids;
            foreach (HtmlElement element in htmldoc.All)
                if (!string.IsNullOrEmpty(element.Id) && !ids.Contains(element.Id))
                    ids.Add(element.Id);
            return ids;
        }

        /// <summary>
        /// The value of the page's element with the id: an input's or a list's value, otherwise its
        /// text; "" when the page has no such element.
        /// </summary>
        public static string GetHtmlValue(HtmlDocument htmldoc, string id)
        {
            HtmlElement element = htmldoc == null ? null : htmldoc.GetElementById(id);
            if (element == null)
                return "";
            string tag = element.TagName.ToLower();
            if (tag == "input" || tag == "select" || tag == "textarea")
                return element.GetAttribute("value") ?? "";
            return element.InnerText ?? "";
        }

        /// <summary>
        /// Sets every element of the page whose id is the id (a page repeats an id where a value
        /// shows more than once): an input's or a list's value, otherwise its text, or its HTML when
        /// <paramref name="isHtml"/> is set.
        /// </summary>
        public static void SetHtmlValueMult(HtmlDocument htmldoc, string id, string value, bool isHtml)
        {
            if (htmldoc == null)
                return;
            foreach (HtmlElement element in htmldoc.All)
            {
                if (element.Id != id)
                    continue;
                string tag = element.TagName.ToLower();
                if (tag == "input" || tag == "select" || tag == "textarea")
                    element.SetAttribute("value", value ?? "");
                else if (isHtml)
                    element.InnerHtml = value ?? "";
                else
                    element.InnerText = value ?? "";
            }
        }

        /// <summary>The addresses of a field that holds several, split at ';' and ',' (empty ones left out).</summary>
        public static Collection<string> SeparateUrl(string urls)
        {
            Collection<string> urlList = new Collection<string>();
            foreach (string url in (urls ?? "").Split(new[] { ';', ',', '；', '，' }, StringSplitOptions.RemoveEmptyEntries))
                if (url.Trim().Length > 0)
                    urlList.Add(url.Trim());
            return urlList;
        }

        /// <summary>Whether the file is a Word document (.doc: an OLE compound file; .docx: a zip with word/).</summary>
        public static bool IsWord(string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
                return false;
            return IsWord(File.ReadAllBytes(filePath));
        }

        /// <summary>Whether the content is a Word document (.doc or .docx).</summary>
        public static bool IsWord(byte[] content)
        {
            return GetWordPrefix(content) != "";
        }

        /// <summary>The extension of a Word file by its content: ".doc" or ".docx" ("" for no Word file).</summary>
        public static string GetDocprefx(string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
                return "";
            return GetWordPrefix(File.ReadAllBytes(filePath));
        }

        private static string GetWordPrefix(byte[] content)
        {
            if (content == null || content.Length < 8)
                return "";
            if (content[0] == 0xD0 && content[1] == 0xCF && content[2] == 0x11 && content[3] == 0xE0)
                return ".doc";
            if (content[0] == 0x50 && content[1] == 0x4B && content[2] == 0x03 && content[3] == 0x04
                && System.Text.Encoding.ASCII.GetString(content).Contains("word/"))
                return ".docx";
            return "";
        }

        /// <summary>Opens the address in the system's browser.</summary>
        public static void CallWebBrowserRun(string url)
        {
            if (string.IsNullOrEmpty(url))
                return;
            Process.Start(url);
        }
    }
}
