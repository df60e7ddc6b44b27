/*
 * Declares a void callback type taking an integer message and a pointer-sized parameter.
 */
using System;

namespace App.Placeholders
{
	internal class Startup
	{
		internal static void Initialize()
		{
		}
	}
}
namespace App.Messaging
{
	internal delegate void WindowMessageHandler(int wXceedMessage, IntPtr lParam);
}
