/*
 * Static GDI+ helpers for skinned controls. DrawGradientButton passes a corner radius of 8 to
 * DrawGradientButtonWithRadius, which adds a split position of 0.45 and hands off to
 * DrawGradientButtonCore. The core method fills a four-stop gradient, then can add a translucent
 * white highlight, a glass overlay and a two-line border, either along a rounded path or as a
 * plain rectangle. AdjustColorBrightness makes the lighter gradient colors, DrawArrow fills a
 * small triangle centered in a rectangle, and DrawDisabledImage draws an image with scaled
 * opacity.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DetectionTool2.SkinClass;

namespace SkinRendering
{
	internal class SkinPainter
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DrawGradientButton(Graphics myGraphics, Rectangle baseRectangle, Color baseColor, Color borderColor, Color innerBorderColor, RoundStyle rs, bool drawBorder, bool drawGlass, LinearGradientMode mode)
		{
			SkinPainter.DrawGradientButtonWithRadius(myGraphics, baseRectangle, baseColor, borderColor, innerBorderColor, rs, 8, drawBorder, drawGlass, mode);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DrawGradientButtonWithRadius(Graphics myGraphics, Rectangle baseRectangle, Color baseColor, Color borderColor, Color innerBorderColor, RoundStyle rs, int roundWidth, bool drawBorder, bool drawGlass, LinearGradientMode mode)
		{
			SkinPainter.DrawGradientButtonCore(myGraphics, baseRectangle, baseColor, borderColor, innerBorderColor, rs, roundWidth, 0.45f, drawBorder, drawGlass, mode);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DrawGradientButtonCore(Graphics myGraphics, Rectangle baseRectangle, Color baseColor, Color borderColor, Color innerBorderColor, RoundStyle style, int roundWidth, float basePosition, bool drawBorder, bool drawGlass, LinearGradientMode mode)
		{
			// An outline drawn on a rectangle covers one pixel more than its width and height, so
			// shrinking by one keeps the border inside the given bounds.
			if (drawBorder)
			{
				baseRectangle.Width--;
				baseRectangle.Height--;
			}
			// The two Transparent colors are replaced by InterpolationColors below.
			using (LinearGradientBrush linearGradientBrush = new LinearGradientBrush(baseRectangle, Color.Transparent, Color.Transparent, mode))
			{
				// For baseColor (100,150,200) the stops are (135,174,209), (113,158,203),
				// (100,150,200), then (135,174,209) again, so the color dips sharply just past
				// basePosition.
				Color[] colors = new Color[]
				{
					SkinPainter.AdjustColorBrightness(baseColor, 0, 35, 24, 9),
					SkinPainter.AdjustColorBrightness(baseColor, 0, 13, 8, 3),
					baseColor,
					SkinPainter.AdjustColorBrightness(baseColor, 0, 35, 24, 9)
				};
				// ColorBlend positions must rise from 0 to 1, so basePosition + 0.05 has to stay
				// at or under 1.
				float[] positions = new float[]
				{
					0f,
					basePosition,
					basePosition + 0.05f,
					1f
				};
				ColorBlend colorBlend = new ColorBlend();
				colorBlend.Positions = positions;
				colorBlend.Colors = colors;
				linearGradientBrush.InterpolationColors = colorBlend;
				if (style != RoundStyle.None)
				{
					using (GraphicsPath graphicsPath = GraphicsPathHelper.CreatePath(baseRectangle, roundWidth, style, false))
					{
						myGraphics.FillPath(linearGradientBrush, graphicsPath);
					}
					// Colors with alpha above 80 get a half-transparent white band over the first
					// basePosition share of the button.
					if (baseColor.A > 80)
					{
						Rectangle baseRect = baseRectangle;
						if (mode == LinearGradientMode.Vertical)
						{
							// A height of 30 with 0.45 gives 13 pixels, since the cast truncates
							// 13.5.
							baseRect.Height = (int)((float)baseRect.Height * basePosition);
						}
						else
						{
							baseRect.Width = (int)((float)baseRectangle.Width * basePosition);
						}
						// Only the top corners of the highlight are rounded, whatever the gradient
						// direction.
						using (GraphicsPath graphicsPath2 = GraphicsPathHelper.CreatePath(baseRect, roundWidth, RoundStyle.Top, false))
						{
							using (SolidBrush solidBrush = new SolidBrush(Color.FromArgb(128, 255, 255, 255)))
							{
								myGraphics.FillPath(solidBrush, graphicsPath2);
							}
						}
					}
					if (drawGlass)
					{
						RectangleF rect = baseRectangle;
						if (mode == LinearGradientMode.Vertical)
						{
							rect.Y = (float)baseRectangle.Y + (float)baseRectangle.Height * basePosition;
							// For height 30 the glass starts 13.5 down and is (30 - 13.5) * 2 = 33
							// tall, so it reaches past the bottom edge.
							rect.Height = ((float)baseRectangle.Height - (float)baseRectangle.Height * basePosition) * 2f;
						}
						else
						{
							rect.X = (float)baseRectangle.X + (float)baseRectangle.Width * basePosition;
							rect.Width = ((float)baseRectangle.Width - (float)baseRectangle.Width * basePosition) * 2f;
						}
						// The rounded branch passes 170 here, where the square branch passes 200.
						ControlPaintEx.DrawGlass(myGraphics, rect, 170, 0);
					}
					if (drawBorder)
					{
						using (GraphicsPath graphicsPath3 = GraphicsPathHelper.CreatePath(baseRectangle, roundWidth, style, false))
						{
							using (Pen pen = new Pen(borderColor))
							{
								myGraphics.DrawPath(pen, graphicsPath3);
							}
						}
						// Shrinking by one on each side puts the inner border just inside the
						// outer one.
						baseRectangle.Inflate(-1, -1);
						using (GraphicsPath graphicsPath4 = GraphicsPathHelper.CreatePath(baseRectangle, roundWidth, style, false))
						{
							using (Pen pen2 = new Pen(innerBorderColor))
							{
								myGraphics.DrawPath(pen2, graphicsPath4);
							}
						}
						return;
					}
				}
				else
				{
					myGraphics.FillRectangle(linearGradientBrush, baseRectangle);
					if (baseColor.A > 80)
					{
						Rectangle rect2 = baseRectangle;
						if (mode == LinearGradientMode.Vertical)
						{
							rect2.Height = (int)((float)rect2.Height * basePosition);
						}
						else
						{
							rect2.Width = (int)((float)baseRectangle.Width * basePosition);
						}
						using (SolidBrush solidBrush2 = new SolidBrush(Color.FromArgb(128, 255, 255, 255)))
						{
							myGraphics.FillRectangle(solidBrush2, rect2);
						}
					}
					if (drawGlass)
					{
						RectangleF rect3 = baseRectangle;
						if (mode == LinearGradientMode.Vertical)
						{
							rect3.Y = (float)baseRectangle.Y + (float)baseRectangle.Height * basePosition;
							rect3.Height = ((float)baseRectangle.Height - (float)baseRectangle.Height * basePosition) * 2f;
						}
						else
						{
							rect3.X = (float)baseRectangle.X + (float)baseRectangle.Width * basePosition;
							rect3.Width = ((float)baseRectangle.Width - (float)baseRectangle.Width * basePosition) * 2f;
						}
						ControlPaintEx.DrawGlass(myGraphics, rect3, 200, 0);
					}
					if (drawBorder)
					{
						using (Pen pen3 = new Pen(borderColor))
						{
							myGraphics.DrawRectangle(pen3, baseRectangle);
						}
						baseRectangle.Inflate(-1, -1);
						using (Pen pen4 = new Pen(innerBorderColor))
						{
							myGraphics.DrawRectangle(pen4, baseRectangle);
						}
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DrawArrow(Graphics g, Rectangle dropDownRect, ArrowDirection direction, Brush brush)
		{
			// Integer division finds the center; a 16x16 rectangle at the origin gives (8,8), and
			// the default case then yields (5,7), (11,7) and (8,10).
			Point point = new Point(dropDownRect.Left + dropDownRect.Width / 2, dropDownRect.Top + dropDownRect.Height / 2);
			Point[] points = null;
			switch (direction)
			{
			case ArrowDirection.Left:
				points = new Point[]
				{
					new Point(point.X + 2, point.Y - 3),
					new Point(point.X + 2, point.Y + 3),
					new Point(point.X - 1, point.Y)
				};
				break;
			case ArrowDirection.Up:
				points = new Point[]
				{
					new Point(point.X - 3, point.Y + 2),
					new Point(point.X + 3, point.Y + 2),
					new Point(point.X, point.Y - 2)
				};
				break;
			case ArrowDirection.Right:
				points = new Point[]
				{
					new Point(point.X - 2, point.Y - 3),
					new Point(point.X - 2, point.Y + 3),
					new Point(point.X + 1, point.Y)
				};
				break;
			default:
				// Down and every other unmatched direction use this downward triangle.
				points = new Point[]
				{
					new Point(point.X - 3, point.Y - 1),
					new Point(point.X + 3, point.Y - 1),
					new Point(point.X, point.Y + 2)
				};
				break;
			}
			g.FillPolygon(brush, points);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DrawDisabledImage(Graphics graphics, Image image, Rectangle imageRect, float alpha)
		{
			using (ImageAttributes imageAttributes = new ImageAttributes())
			{
				// Pixels of pure opaque green become fully transparent.
				ColorMap[] remapTable = new ColorMap[]
				{
					new ColorMap
					{
						OldColor = Color.FromArgb(255, 0, 255, 0),
						NewColor = Color.FromArgb(0, 0, 0, 0)
					}
				};
				imageAttributes.SetRemapTable(remapTable, ColorAdjustType.Bitmap);
				float[][] matrixRows = new float[5][];
				matrixRows[0] = new float[]
				{
					1f,
					0f,
					0f,
					0f,
					0f
				};
				matrixRows[1] = new float[]
				{
					0f,
					1f,
					0f,
					0f,
					0f
				};
				matrixRows[2] = new float[]
				{
					0f,
					0f,
					1f,
					0f,
					0f
				};
				// Only the alpha channel is scaled; 0.5 halves each pixel's opacity and leaves RGB
				// unchanged.
				matrixRows[3] = new float[]
				{
					0f,
					0f,
					0f,
					alpha,
					0f
				};
				matrixRows[4] = new float[]
				{
					0f,
					0f,
					0f,
					0f,
					1f
				};
				ColorMatrix matrix = new ColorMatrix(matrixRows);
				imageAttributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
				// The whole source image is scaled into imageRect.
				graphics.DrawImage(image, imageRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, imageAttributes);
			}
		}

		/// <summary>
		/// Adds each delta to its channel and clamps the result to 0-255. The shown callers pass 0
		/// for alpha, so transparency is kept.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Color AdjustColorBrightness(Color color, int a, int r, int g, int b)
		{
			int alpha = (int)color.A;
			int red = (int)color.R;
			int green = (int)color.G;
			int blue = (int)color.B;
			// For example, red 240 + 35 clamps to 255, and a delta of -50 on 30 clamps to 0.
			if (a + alpha > 255)
			{
				a = 255;
			}
			else
			{
				a = Math.Max(0, a + alpha);
			}
			if (r + red > 255)
			{
				r = 255;
			}
			else
			{
				r = Math.Max(0, r + red);
			}
			if (g + green > 255)
			{
				g = 255;
			}
			else
			{
				g = Math.Max(0, g + green);
			}
			if (b + blue > 255)
			{
				b = 255;
			}
			else
			{
				b = Math.Max(0, b + blue);
			}
			return Color.FromArgb(a, r, g, b);
		}
	}
}
