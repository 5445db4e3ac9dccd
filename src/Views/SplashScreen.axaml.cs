/*
 * Builds the splash window by loading its XAML, setting an icon from an embedded asset and a title
 * with the entry assembly's version, then relabelling the app name for trial builds.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using System.Reflection;
using FenraLia.Models;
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
        using var iconStream = Avalonia.Platform.AssetLoader.Open(uri);
        this.Icon = new WindowIcon(iconStream);
        // With no entry assembly, the version adds nothing, leaving only a trailing space.
        this.Title = Strings.SPLASHSCREEN_Title + " " + Assembly.GetEntryAssembly()?.GetName().Version;

        Label lblAppName = this.Find<Label>("lblAppName");

        // The null check skips relabelling when the XAML has no control by this name.
        if (lblAppName != null && AppData.IsTrialVersion)
           lblAppName.Content = "IntermodAnalyzer [Trial Version]";
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
