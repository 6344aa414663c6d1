/*
 * Theme colours and the logo file name, held as static fields that any page can read and that can
 * still be changed at run time.
 */
using Microsoft.Maui.Graphics;

namespace TimeEntryV3.Resources
{
    public static class StyleConfig
    {
        public static Color ThemeBgColor = Colors.White;
        public static Color ThemeFontColor = Colors.Black;
        public static Color ThemeFontColor2 = Colors.White;
        public static Color ThemePlaceHolderColor = Colors.Gray;
        public static Color ThemeBaseColor = Color.FromArgb("#004B85");
        public static string LogoSouceFile = "Splashlogo.png";
    }
}
