/*
 * Extends WebBrowser so that a page's request to open a new window surfaces as a cancelable
 * NewWindow event. The overridden site factory installs a sink that implements the browser's
 * DWebBrowserEvents2 interface. When the browser calls NewWindow2, the sink raises the event
 * through its owner. It then copies the handler's Cancel flag and browser object back into the ref
 * parameters, which the browser reads after the call returns.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DetectionTool2.Uninstall
{
	public partial class ExtendedWebBrowser : WebBrowser
	{
		public event EventHandler<NewWindowEventArgs> NewWindow;

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override WebBrowserSiteBase CreateWebBrowserSiteBase()
		{
			return new ExtendedWebBrowser.BrowserSiteEventSink(this);
		}

		private class BrowserSiteEventSink : WebBrowserSite, ExtendedWebBrowser.DWebBrowserEvents2
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public BrowserSiteEventSink(ExtendedWebBrowser browser) : base(browser)
			{
				this.owner = browser;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void NewWindow2(ref object ppDisp, ref bool cancel)
			{
				NewWindowEventArgs newWindowEventArgs = new NewWindowEventArgs();
				this.owner.OnNewWindow(newWindowEventArgs);
				cancel = newWindowEventArgs.Cancel;
				// A handler that leaves WebBrowserObject unset passes null back as ppDisp.
				ppDisp = newWindowEventArgs.WebBrowserObject;
			}

			private readonly ExtendedWebBrowser owner;
		}

		/// <summary>
		/// The GUID and dispatch id 251 must match the browser's DWebBrowserEvents2 source
		/// interface, or NewWindow2 is never delivered.
		/// </summary>
		[ComImport]
		[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
		[Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D")]
		public interface DWebBrowserEvents2
		{
			[DispId(251)]
			void NewWindow2([In] [Out] [MarshalAs(UnmanagedType.IDispatch)] ref object ppDisp, [In] [Out] ref bool cancel);
		}
	}
}
