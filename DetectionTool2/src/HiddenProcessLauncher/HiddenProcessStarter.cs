/*
 * Starts a program from the application's startup folder with arguments, both taken from
 * StringLookup, and shows no window. UseShellExecute is false because CreateNoWindow only takes
 * effect then. It returns at once and does not wait for the process.
 */
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using ResourceStrings;

namespace HiddenProcessLauncher
{
	internal class HiddenProcessStarter
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void StartHidden()
		{
			new Process
			{
				StartInfo = 
				{
					FileName = Path.Combine(Application.StartupPath, StringLookup.UDFpzHcC5w(3102)),
					Arguments = StringLookup.UDFpzHcC5w(3140),
					CreateNoWindow = true,
					UseShellExecute = false
				}
			}.Start();
		}
	}
}
