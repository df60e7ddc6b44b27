/*
 * Temporarily sets a Graphics object's text rendering hint and puts back the earlier hint on
 * Dispose, so a using block can draw text with one hint without changing later drawing.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Runtime.CompilerServices;

namespace TextRendering
{
	internal class TextRenderingHintScope : IDisposable
	{
		private Graphics graphics;
		private TextRenderingHint previousHint;

		/// <summary>
		/// Uses AntiAlias when no hint is given.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public TextRenderingHintScope(Graphics graphics) : this(graphics, TextRenderingHint.AntiAlias)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public TextRenderingHintScope(Graphics graphics, TextRenderingHint hint)
		{
			this.graphics = graphics;
			// Saved before the overwrite below so that Dispose can restore it.
			previousHint = graphics.TextRenderingHint;
			this.graphics.TextRenderingHint = hint;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Dispose()
		{
			graphics.TextRenderingHint = previousHint;
		}
	}
}
