using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using ImdSharp;
using FenraLia.ViewModels;
using FenraLia.Utilities;

namespace FenraLia.Views;

public partial class VersionWindow : Window
{

    /// <summary>
    /// Bound to VersionViewModel in markup; no code-behind logic.
    /// </summary>
    public VersionWindow()
    {
        InitializeComponent();
    }
}
