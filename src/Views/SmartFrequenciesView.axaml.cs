/*
 * Loads this view's XAML, then publishes its chart control through a static property that each new
 * instance overwrites.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using LiveChartsCore.SkiaSharpView.Avalonia;

namespace FenraLia.Views;

public partial class SmartFrequenciesView : UserControl
{
    public static CartesianChart OurLvcSpectrumChart { get; set; }

    public SmartFrequenciesView()
    {
        InitializeComponent();
        // Must follow InitializeComponent, because the named chart exists only after the XAML
        // loads.
        OurLvcSpectrumChart = this.Find<CartesianChart>("LvChart_SmartFreqs");
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
