/*
 * Loads the view's XAML markup and exposes its spectrum chart through a static property, so code
 * elsewhere can reach the chart once a view exists.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using LiveChartsCore.Measure;
using LiveChartsCore.SkiaSharpView.Avalonia;
using Avalonia;
using Avalonia.Media;
using LiveChartsCore.SkiaSharpView;
using FenraLia.Models;

namespace FenraLia.Views
{
    public partial class MonitoredFrequenciesView : UserControl
    {
        public static CartesianChart OurLvcSpectrumChart { get; set; }

        public MonitoredFrequenciesView()
        {
            InitializeComponent();

            // Runs after loading so the named chart exists; each new view replaces the shared
            // static reference.
            OurLvcSpectrumChart = this.Find<CartesianChart>("LvChart_MonitoredFreqs");
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
