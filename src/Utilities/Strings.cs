/*
 * Holds the splash-screen title and a Window extension that turns resizing off.
 */
using Avalonia.Controls;

namespace FenraLia.Utilities
{
    public static class Strings
    {
        public const string SPLASHSCREEN_Title = "IntermodAnalyzer";
    }

    public static class WindowExtensions
    {
        public static void CantResize(this Window window)
        {
            window.CanResize = false;
        }
    }
}
