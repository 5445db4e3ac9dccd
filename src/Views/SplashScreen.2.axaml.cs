using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using System.Reflection;
using FenraLia.Utilities;

namespace FenraLia.Views;

public partial class SplashScreen : Window
{
    public SplashScreen()
    {
        InitializeComponent();
        this.CantResize();

        // Load the .ico file as a WindowIcon
        var uri = new Uri("avares://IntermodAnalyzer/Assets/" + "icon.ico");
        // The icon must be embedded under Assets in the IntermodAnalyzer assembly, or Open throws.
        var iconStream = Avalonia.Platform.AssetLoader.Open(uri);
        this.Icon = new WindowIcon(iconStream);
        this.Title = Strings.SPLASHSCREEN_Title + " " + Assembly.GetEntryAssembly()?.GetName().Version;

        Couple();
    }

    private static void Couple()
    {
    }
}
