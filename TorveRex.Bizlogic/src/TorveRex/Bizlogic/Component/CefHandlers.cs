using CefSharp;

namespace TorveRex.Bizlogic.Component
{
    // The browser handlers FileShowCtl sets on its ChromiumWebBrowser (written for the build: the
    // first commit sets them but holds no copy, and calls none of their members).

    /// <summary>The viewer's download handler.</summary>
    public class MyDownLoadFile : IDownloadHandler
    {
    }

    /// <summary>The viewer's pop-up window handler.</summary>
    public class CefLifeSpanHandler : ILifeSpanHandler
    {
    }

    /// <summary>The viewer's keyboard handler, set when T_SHOW_Devtools is "1".</summary>
    public class CEFKeyBoardHander : IKeyboardHandler
    {
    }
}
