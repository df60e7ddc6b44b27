using System.Drawing;
using DSkin.Controls;

namespace AlvorioCtlDSkin.Controls
{
    /// <summary>The maker's primary button: white text on blue.</summary>
    public class BlueButton : DSkinButton
    {
        public BlueButton()
        {
            BaseColor = Color.FromArgb(46, 108, 249);
            HoverColor = Color.FromArgb(72, 128, 255);
            PressColor = Color.FromArgb(72, 128, 255);
            ForeColor = Color.White;
            ButtonBorderColor = Color.FromArgb(46, 108, 249);
            Radius = 4;
        }
    }

    /// <summary>The maker's secondary button: blue text and border on white.</summary>
    public class WhiteBlueButton : DSkinButton
    {
        public WhiteBlueButton()
        {
            BaseColor = Color.White;
            HoverColor = Color.FromArgb(245, 248, 255);
            PressColor = Color.FromArgb(245, 248, 255);
            ForeColor = Color.FromArgb(46, 108, 249);
            ButtonBorderColor = Color.FromArgb(46, 108, 249);
            Radius = 4;
        }
    }
}
