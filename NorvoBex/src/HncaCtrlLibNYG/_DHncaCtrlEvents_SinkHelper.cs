/*
 * A hidden sealed class that implements _DHncaCtrlEvents, exposes no class interface to COM, and
 * can be constructed only inside its own assembly.
 */
using System.Runtime.InteropServices;

namespace HncaCtrlLibNYG
{
	[ClassInterface(ClassInterfaceType.None)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public sealed class _DHncaCtrlEvents_SinkHelper : _DHncaCtrlEvents
	{
		public int m_dwCookie;

		internal _DHncaCtrlEvents_SinkHelper()
		{
		}
	}
}
