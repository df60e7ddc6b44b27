/*
 * Event data that carries a single string from a raised event to its handlers.
 */
using System;

namespace BannerMessages
{
	internal class ContentEventArgs : System.EventArgs
	{
		private string content;
		public string Content
		{
			get
			{
				return this.content;
			}
			set
			{
				this.content = value;
			}
		}
	}
}
