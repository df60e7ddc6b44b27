using System.Drawing.Imaging;

namespace AlvorioCtlDSkin.Utilities
{
    /// <summary>
    /// Image effects for the skinned panels, handed to them as ImageAttributes.
    /// </summary>
    public static class ImageEffects
    {
        /// <summary>Attributes that draw an image with the given opacity (0 to 1).</summary>
        public static ImageAttributes ChangeOpacity(float opacity)
        {
            var matrix = new ColorMatrix { Matrix33 = opacity };
            var attributes = new ImageAttributes();
            attributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
            return attributes;
        }
    }
}
