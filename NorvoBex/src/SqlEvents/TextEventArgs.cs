/*
 * Event data holding one string, read by GetText and replaced by SetText.
 */
using System;
using System.Runtime.CompilerServices;

namespace SqlEvents
{
	internal class TextEventArgs : EventArgs
	{
		public string GetText()
		{
			return this.text;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetText(string d)
		{
			this.text = d;
		}

		/// <summary>
		/// Stays null until SetText is first called.
		/// </summary>
		private string text;
	}
}
