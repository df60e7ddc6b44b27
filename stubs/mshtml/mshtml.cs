// Stands in for mshtml (Microsoft.mshtml.dll), the COM interop of Internet Explorer's HTML document
// model that 027's ZDYZiLiaoInfo reaches through WebBrowser.Document.DomDocument. There is no IE
// engine here: these are the bare interfaces the code names, with the members it calls; no browser
// hands out objects implementing them, so a cast of DomDocument to HTMLDocument gives null.
using System.Collections;

namespace mshtml
{
    /// <summary>An HTML document.</summary>
    public interface HTMLDocument
    {
        IHTMLElementCollection getElementsByTagName(string v);
        IHTMLElement getElementById(string v);
        IHTMLElement createElement(string eTag);
    }

    /// <summary>An element of the document.</summary>
    public interface IHTMLElement
    {
        object getAttribute(string strAttributeName, int lFlags = 0);
        void setAttribute(string strAttributeName, object AttributeValue, int lFlags = 1);
        bool removeAttribute(string strAttributeName, int lFlags = 1);
        string id { get; set; }
        string tagName { get; }
        string innerHTML { get; set; }
        string innerText { get; set; }
        IHTMLElement parentElement { get; }
        object children { get; }
        object all { get; }
    }

    /// <summary>A node of the document tree.</summary>
    public interface IHTMLDOMNode
    {
        IHTMLDOMNode parentNode { get; }
        IHTMLDOMNode removeChild(IHTMLDOMNode oldChild);
        IHTMLDOMNode appendChild(IHTMLDOMNode newChild);
        IHTMLDOMNode cloneNode(bool fDeep);
    }

    /// <summary>A link element (the interop's coclass); no browser creates one here.</summary>
    public abstract class HTMLAnchorElementClass
    {
        public abstract string IHTMLElement_innerText { get; set; }
        public abstract string href { get; set; }
    }

    /// <summary>A list of elements.</summary>
    public interface IHTMLElementCollection : IEnumerable
    {
        int length { get; set; }
        object item(object name = null, object index = null);
    }
}
