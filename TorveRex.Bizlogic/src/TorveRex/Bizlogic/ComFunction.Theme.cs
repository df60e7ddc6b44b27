using System.ComponentModel;
using System.Drawing;

namespace TorveRex.Bizlogic
{
    /// <summary>
    /// ComFunction members that read a theme's configuration (026's splash calls them), written for
    /// the build from its calls, as the rest of ComFunction. A theme writes colours, points and
    /// sizes as the framework's converters write them ("#FFFFFF" or "White", "205, 318", "310, 5");
    /// a value the theme leaves empty gives the caller's default.
    /// </summary>
    public static partial class ComFunction
    {
        public static Color GetThemeConfigColor(string value, Color defaultValue)
        {
            return ConvertThemeValue(value, defaultValue);
        }

        public static Point GetThemeConfigPoint(string value, Point defaultValue)
        {
            return ConvertThemeValue(value, defaultValue);
        }

        public static Size GetThemeConfigSize(string value, Size defaultValue)
        {
            return ConvertThemeValue(value, defaultValue);
        }

        private static T ConvertThemeValue<T>(string value, T defaultValue)
        {
            if (string.IsNullOrEmpty(value))
                return defaultValue;
            return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(value);
        }
    }
}
