using Avalonia.Controls;
using FenraLia.Models;

namespace FenraLia.Views;

public partial class SplashScreen : Window
{
    public SplashScreen()
    {
        // Must precede Find, which only sees controls after the XAML loads.
        InitializeComponent();

        Label lblAppName = this.Find<Label>("lblAppName");

        // Trial builds replace the XAML default title; skipped if the label is missing.
        if (lblAppName != null && AppData.IsTrialVersion)
           lblAppName.Content = "IntermodAnalyzer [Trial Version]";
    }
}
