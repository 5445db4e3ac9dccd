/*
 * Clears the charts for a new frequency range. The Spectrum Analysis charts are always reset once
 * its view exists; each of the other three views' charts is reset only if it exists.
 */
using FenraLia.Views;

namespace FenraLia.Utilities
{
    public class PrepCharts
    {
        /// <summary>
        /// Resets every chart to an empty state over the range. Before the views exist (the first
        /// call comes from MainViewModel's constructor) there is no chart to reset.
        /// </summary>
        public static void ResetAll(double dStartFreqMHz, double dStopFreqMHz, bool bShowMonitoredDots)
        {
            // The Spectrum Analysis chart is the gate for its whole view; the other views' charts
            // are checked one by one because they may not have been created yet.
            if (SpectrumAnalysisView.OurSpectrumChart == null) return;

            SpectrumChart.ShowEmpty(SpectrumAnalysisView.OurSpectrumChart, bShowMonitoredDots);
            Waterfall.Prep(SpectrumAnalysisView.OurWaterfallChart);
            DensityChart.PrepDensityMap(SpectrumAnalysisView.OurDensityChart);
            DensityChart.PrepSpectrumTrace(SpectrumAnalysisView.OurSpectrumChart2);
            ThresholdChart.PrepSpectrumTrace(SpectrumAnalysisView.OurThresholdChart);
            ThresholdHeatmap.Prep(SpectrumAnalysisView.OurThresholdHeatmap);
            DeltaTrace.PrepSpectrumTrace(SpectrumAnalysisView.OurDeltaChart);
            AveragedTrace.Prep(SpectrumAnalysisView.OurAveragedTrace);

            if (SmartFrequenciesView.OurLvcSpectrumChart != null)
                SpectrumChart.ShowEmpty(SmartFrequenciesView.OurLvcSpectrumChart, bShowMonitoredDots);
            if (MonitoredFrequenciesView.OurLvcSpectrumChart != null)
                MonitoredTrace.PrepSpectrumTrace(MonitoredFrequenciesView.OurLvcSpectrumChart, dStartFreqMHz, dStopFreqMHz);
            if (MonitoredBandsView.OurLvcSpectrumChart != null)
                MonitoredTrace.PrepSpectrumTrace(MonitoredBandsView.OurLvcSpectrumChart, dStartFreqMHz, dStopFreqMHz);
        }
    }
}
