using System.Windows;
using System.Windows.Media;
using TELTATRA.BusinessCore.Helpers;

namespace TELTATRA.PresentationCore.Resources
{
    /// <summary>
    /// Applies the product's theme to the application: its brushes and font size, light or dark,
    /// normal or sized for touch. The "DarkTheme" and "TouchTheme" settings override the caller's
    /// choice.
    /// </summary>
    public class Win911ThemeManager
    {
        public static Win911ThemeManager Singleton { get; } = new Win911ThemeManager();

        public void InitializeTheme(AppSettings settings, bool darkTheme, bool touchTheme)
        {
            var dark = settings.TryGetValue("DarkTheme", darkTheme);
            var touch = settings.TryGetValue("TouchTheme", touchTheme);

            var theme = new ResourceDictionary
            {
                [SystemColors.WindowBrushKey] = new SolidColorBrush(dark ? Color.FromRgb(0x25, 0x25, 0x26) : Colors.White),
                [SystemColors.WindowTextBrushKey] = new SolidColorBrush(dark ? Color.FromRgb(0xF1, 0xF1, 0xF1) : Colors.Black),
                [SystemColors.HighlightBrushKey] = new SolidColorBrush(Color.FromRgb(0x00, 0x7A, 0xCC)),
                [SystemFonts.MessageFontSizeKey] = touch ? 16.0 : 12.0
            };

            Application.Current?.Resources.MergedDictionaries.Add(theme);
        }
    }
}
