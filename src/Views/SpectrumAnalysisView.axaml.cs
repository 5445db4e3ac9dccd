using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using LiveChartsCore.SkiaSharpView.Avalonia;

namespace FenraLia.Views
{
    public class SpectrumAnalysisView : UserControl
    {
        internal CartesianChart LvChart1;
        internal GridSplitter Splitter;
        internal CartesianChart LvChart2;
        internal CartesianChart LvChart8;
        internal CartesianChart LvChart3;
        internal CartesianChart LvChart6;
        internal CartesianChart LvChart7;
        internal CartesianChart LvChart4;
        internal TabItem DeltaOrRefernce;
        internal CartesianChart LvChart5;

        public static CartesianChart OurSpectrumChart { get; set; } // Define the static variable
        public static CartesianChart OurWaterfallChart { get; set; } // Define the static variable for the waterfall chart
        public static CartesianChart OurDensityChart { get; set; } // Define the static variable for the density chart
        public static CartesianChart OurThresholdChart { get; set; } // Define the static variable for the threshold chart
        public static CartesianChart OurDeltaChart { get; set; } // Define the static variable for the delta chart
        public static CartesianChart OurSpectrumChart2 { get; set; } // Define the static variable for the second magnitude chart.
        public static CartesianChart OurThresholdHeatmap { get; set; } // Define the static variable for the threshold heatmap chart.

        public static CartesianChart OurAveragedTrace{ get; set; } // Define the static variable for the averaged trace chart.

        public static SpectrumAnalysisView _ourSpectrumAnalysisView { get; set; } // Define the static variable

        public SpectrumAnalysisView()
        {
            // Without arguments this call binds to the private overload, which loads the XAML but
            // does not assign the chart fields.
            this.InitializeComponent(true);
            OurSpectrumChart = LvChart1;
            OurWaterfallChart = LvChart2;
            OurDensityChart = LvChart3;
            OurThresholdChart = LvChart4;
            OurDeltaChart = LvChart5;
            OurSpectrumChart2 = LvChart6;
            OurThresholdHeatmap = LvChart7;
            OurAveragedTrace = LvChart8;

            // The most recently constructed view replaces any earlier one. It is set after
            // loading, so a loading failure keeps the previous value.
            _ourSpectrumAnalysisView = this;
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        /// <summary>
        /// Each string must match a Name in the XAML, including the spelling "DeltaOrRefernce". A
        /// missing name or an absent name scope leaves that field null.
        /// </summary>
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
                AvaloniaXamlLoader.Load(this);
            LvChart1 = this.FindNameScope()?.Find<CartesianChart>("LvChart1");
            Splitter = this.FindNameScope()?.Find<GridSplitter>("Splitter");
            LvChart2 = this.FindNameScope()?.Find<CartesianChart>("LvChart2");
            LvChart8 = this.FindNameScope()?.Find<CartesianChart>("LvChart8");
            LvChart3 = this.FindNameScope()?.Find<CartesianChart>("LvChart3");
            LvChart6 = this.FindNameScope()?.Find<CartesianChart>("LvChart6");
            LvChart7 = this.FindNameScope()?.Find<CartesianChart>("LvChart7");
            LvChart4 = this.FindNameScope()?.Find<CartesianChart>("LvChart4");
            DeltaOrRefernce = this.FindNameScope()?.Find<TabItem>("DeltaOrRefernce");
            LvChart5 = this.FindNameScope()?.Find<CartesianChart>("LvChart5");
        }
    }
}
