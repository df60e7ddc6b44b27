// Stand-in for DrabeRiaSharp.text.Image and .Rectangle (renamed iTextSharp 5): real iTextSharp
// images and rectangles, with the 5.x members LanvaNia calls that iTextSharp.LGPLv2.Core lacks.
using System.IO;

namespace DrabeRiaSharp.text
{
    public class Rectangle : iTextSharp.text.Rectangle
    {
        public Rectangle(float llx, float lly, float urx, float ury) : base(llx, lly, urx, ury) { }
        public Rectangle(float urx, float ury) : base(urx, ury) { }
        public Rectangle(iTextSharp.text.Rectangle rect) : base(rect) { }

        public new Rectangle Rotate()
        {
            return new Rectangle(base.Rotate());
        }

        internal static Rectangle From(iTextSharp.text.Rectangle rect)
        {
            return rect == null ? null : new Rectangle(rect);
        }
    }

    public class Image : iTextSharp.text.Image
    {
        private Image(iTextSharp.text.Image image) : base(image) { }

        private static Image From(iTextSharp.text.Image image)
        {
            return image == null ? null : new Image(image);
        }

        public static new Image GetInstance(string filename)
        {
            return From(iTextSharp.text.Image.GetInstance(filename));
        }

        public static new Image GetInstance(byte[] imgb)
        {
            return From(iTextSharp.text.Image.GetInstance(imgb));
        }

        /// <summary>
        /// iTextSharp 5 took a System.Drawing image; iTextSharp.LGPLv2.Core reads the encoded bytes,
        /// so the image is encoded in the given format first.
        /// </summary>
        public static Image GetInstance(System.Drawing.Image image, System.Drawing.Imaging.ImageFormat format)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                image.Save(ms, format);
                return From(iTextSharp.text.Image.GetInstance(ms.ToArray()));
            }
        }
    }
}
