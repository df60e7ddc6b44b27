/*
 * Carries a Cancel flag and an optional browser object from a NewWindow handler back to the
 * browser's NewWindow2 call.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DetectionTool2.Uninstall
{
	public class NewWindowEventArgs : CancelEventArgs
	{
		public object WebBrowserObject { get; set; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public NewWindowEventArgs()
		{
			this.WebBrowserObject = null;
		}
	}
}
