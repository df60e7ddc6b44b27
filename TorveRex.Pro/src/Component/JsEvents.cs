using System;
using System.Runtime.InteropServices;
using TorveRex.Bizlogic;

namespace TorveRex.Pro.Component
{
    /// <summary>
    /// What the main program's web pages call (written for the build: 026's desk carousel and web
    /// windows hang it on their browser as ObjectForScripting; the first commit holds no copy). Each
    /// call raises its event with the page's text (a url) as the sender.
    /// </summary>
    [ComVisible(true)]
    public class JsEvents
    {
        /// <summary>The program's context.</summary>
        public TBContext TBContext { get; set; }

        /// <summary>The page asks for a link to be opened outside it.</summary>
        public event EventHandler<EventArgs> DoGetRedirectUrl;

        /// <summary>The page asks for a url to be opened in a new tab.</summary>
        public event EventHandler<EventArgs> DoAddTab;

        /// <summary>The page asks for a url to be opened in a window.</summary>
        public event EventHandler<EventArgs> DoOpenForm;

        /// <summary>The page asks for the CA key's state to be checked.</summary>
        public event EventHandler<EventArgs> DoCheckCAStatus;

        public void GetRedirectUrl(string url)
        {
            DoGetRedirectUrl?.Invoke(url, EventArgs.Empty);
        }

        public void AddTab(string url)
        {
            DoAddTab?.Invoke(url, EventArgs.Empty);
        }

        public void OpenForm(string url)
        {
            DoOpenForm?.Invoke(url, EventArgs.Empty);
        }

        public void CheckCAStatus(string param)
        {
            DoCheckCAStatus?.Invoke(param, EventArgs.Empty);
        }
    }
}
