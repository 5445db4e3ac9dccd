/*
 * Loads this view's XAML and exposes its chart control through a static property shared by every
 * instance.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using LiveChartsCore.SkiaSharpView.Avalonia;

namespace FenraLia.Views;

public partial class MonitoredBandsView : UserControl
{
    public static CartesianChart OurLvcSpectrumChart { get; set; }

    public MonitoredBandsView()
    {
        this.InitializeComponent();
        // Must follow InitializeComponent, because the named chart exists only once the XAML is
        // loaded; each new view overwrites the static property.
        OurLvcSpectrumChart = this.Find<CartesianChart>("LvChart_MonitoredBands");
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
