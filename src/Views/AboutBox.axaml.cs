/*
 * About window: loads its XAML first so VersionTextBlock exists, then shows "Version " plus
 * AppData.VersionNumber.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using FenraLia.Models;

namespace FenraLia.Views
{
    public partial class AboutBox : Window
    {
        public AboutBox()
        {
            InitializeComponent();
            this.FindControl<TextBlock>("VersionTextBlock").Text = "Version " + AppData.VersionNumber;
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
