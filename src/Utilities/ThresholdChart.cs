/*
 * Sets up and refreshes a LiveCharts spectrum chart that shows signal spikes above a detection
 * threshold. PrepSpectrumTrace is meant to run first: it fixes the chart's look and sets the
 * starting frequency and amplitude limits on the axes. UpdateTraces is then called to replace the
 * plotted data. It reads the condensed frequency and amplitude lists in Chart and the threshold
 * and scan-mode values in Settings. From these it builds three line series and hands them to the
 * chart together.
 */
using System;
using System.Collections.Generic;

using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;

using Avalonia.Threading;

using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.Drawing;
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Avalonia;
using LiveChartsCore.SkiaSharpView.Drawing;
using LiveChartsCore.SkiaSharpView.Painting;
using LiveChartsCore.SkiaSharpView.Painting.Effects;

using SkiaSharp;

using FenraLia.Models;

using Chart = FenraLia.Models.Chart;
namespace FenraLia.Utilities
{
    /// <summary>
    /// Holds only static helpers and shared colour constants. The chart instance is always passed
    /// in by the caller.
    /// </summary>
    public class ThresholdChart
    {
        /// <summary>
        /// Shared greys for axis names, labels, separators, ticks and zero lines. Both axes use
        /// them so they look the same.
        /// </summary>
        static readonly SKColor s_gray = new SKColor(195, 195, 195);
        static readonly SKColor s_gray1 = new SKColor(160, 160, 160);
        static readonly SKColor s_gray2 = new SKColor(90, 90, 90);
        static readonly SKColor s_dark3 = new SKColor(60, 60, 60);
        static readonly SKColor s_crosshair = new SKColor(255, 171, 145);

        /// <summary>
        /// Configures both axes of a chart once. It adds no series; those come from UpdateTraces.
        /// It returns true on every path.
        /// </summary>
        public static bool PrepSpectrumTrace(CartesianChart lvChart)
        {
            // Turning easing off means the chart redraws without animation each time new series
            // are assigned.
            lvChart.EasingFunction = null;
            lvChart.Background = new SolidColorBrush(new Avalonia.Media.Color(0, 11, 11, 11));

            var xAxes = new List<Axis>
            {
                new Axis
                {
                    // The X limits are read from the current start and stop frequencies only when
                    // this method runs. A later change to those settings does not move the axis
                    // unless this method is called again.
                    MinLimit = Settings.CurrentStartFreqMHz, MaxLimit = Settings.CurrentStopFreqMHz,

                    Name = "Frequency (MHz)",
                    NamePaint = new SolidColorPaint(s_gray1),
                    TextSize = 12,
                    Padding = new Padding(5, 15, 5, 5),
                    // this will help us with diplay the different axis lines and axis data:
                    LabelsPaint = new SolidColorPaint(s_gray),
                    SeparatorsPaint = new SolidColorPaint { Color = s_gray, StrokeThickness = 0.25f },
                    ZeroPaint = new SolidColorPaint { Color = s_gray1, StrokeThickness = 2 },
                    TicksPaint = new SolidColorPaint { Color = s_gray, StrokeThickness = 1.5f },
                     
                    SubticksPaint = new SolidColorPaint { Color = s_gray, StrokeThickness = 1 }
                }
            };

            var yAxes = new List<Axis>
            {
                new Axis
                {
                    // The Y limits start at the Subscan default scale. Values drawn below this
                    // minimum, such as the -120 floor used for sub-threshold points, are clipped
                    // out of view.
                    MinLimit = Subscan.Defaultscale_MinY, MaxLimit = Subscan.Defaultscale_MaxY,

                    Name = "Signal Strength (dB)",
                    NamePaint = new SolidColorPaint(s_gray1),
                    TextSize = 12,
                    Padding = new Padding(5, 0, 15, 0),
                    // this will help us with diplay the different axis lines and axis data:
                    LabelsPaint = new SolidColorPaint(s_gray),
                    SeparatorsPaint = new SolidColorPaint { Color = s_gray, StrokeThickness = 0.25f },
                    ZeroPaint = new SolidColorPaint { Color = s_gray1, StrokeThickness = 2 },
                    TicksPaint = new SolidColorPaint { Color = s_gray, StrokeThickness = 1.5f },
                    SubticksPaint = new SolidColorPaint { Color = s_gray, StrokeThickness = 1 }
                }
            };

            // These assignments replace the NamePaint given in the axis initialisers. The axis
            // titles end up in s_gray, Roboto, size 14, not in s_gray1.
            xAxes[0].NameTextSize = 14;
            xAxes[0].NamePaint = new SolidColorPaint
            {
                Color = s_gray,
                FontFamily = "Roboto",
                SKFontStyle = new SKFontStyle(SKFontStyleWeight.Normal, SKFontStyleWidth.Normal, SKFontStyleSlant.Upright)
            };
            yAxes[0].NameTextSize = 14;
            yAxes[0].NamePaint = new SolidColorPaint
            {
                Color = s_gray,
                FontFamily = "Roboto",
                SKFontStyle = new SKFontStyle(SKFontStyleWeight.Normal, SKFontStyleWidth.Normal, SKFontStyleSlant.Upright)
            };

            // Both axis lists are assigned together, so the chart gets its X and Y configuration
            // as a pair.
            lvChart.XAxes = xAxes;
            lvChart.YAxes = yAxes;

            return true;
        }


        /// <summary>
        /// Builds the current, averaged and threshold series, each guarded on its own. The chart's
        /// Series is assigned only after all three succeed. Any early return therefore leaves the
        /// previously displayed series on screen unchanged.
        /// </summary>
        public static void UpdateTraces(CartesianChart lvChart)
        {
            try
            {
                // This guard checks the GUI trace amplitudes, not the condensed lists read below.
                // An empty condensed list can still produce an empty series.
                if (Chart.GuiTraceAmplitudesDBM.Count == 0)
                    return;

                // ----------------------------------------------------

                // Condensed & Current

                var lineSeriesCondensedCurrent = new LineSeries<ObservablePoint>();

                try
                {
                    // The loop is sized by the frequency list. The amplitude list is indexed at
                    // the same positions, so the two lists must be the same length.
                    var Count = Chart.listFreqsMHz_CondensedCurrent.Count;
                    var newValues = new ObservablePoint[Count];

                    try
                    {
                        // If the amplitude list is shorter, indexing throws. The inner catch then
                        // returns quietly, without reporting the error or touching the chart.
                        for (int i = 0; i < Count; i++)
                        {
                            var X = Chart.listFreqsMHz_CondensedCurrent[i];
                            var Y = Chart.listAmplitudesDBM_CondensedCurrent[i];

                            // Points below the threshold are pushed down to -120 so that only
                            // readings at or above it stand out as spikes. Example: with a
                            // threshold of -90, a reading of -95 is plotted at -120, while -85 is
                            // kept as is.
                            if (Y < Settings.CurrentThresholdDBM)
                                Y = -120;  // Spikes above threshold only

                            newValues[i] = new(X, Y);
                        }
                    }
                    catch (Exception)
                    {
                        return; // Fatal Exception: during list compare operations
                    }

                    lineSeriesCondensedCurrent.Values = newValues;

                    lineSeriesCondensedCurrent.Fill = null;
                    lineSeriesCondensedCurrent.GeometryFill = null;
                    lineSeriesCondensedCurrent.GeometryStroke = null;
                    // Thick red line with alpha 100 of 255, so it stays partly transparent over
                    // the averaged trace.
                    lineSeriesCondensedCurrent.Stroke = new SolidColorPaint(new SKColor(238, 75, 43, 100))
                    { StrokeThickness = 3 };
                    // For ObservablePoint, SecondaryValue is the X frequency and PrimaryValue is
                    // the Y amplitude. A point at 146.5203 MHz and -87.4 dB shows as "146.52,
                    // -87".
                    lineSeriesCondensedCurrent.YToolTipLabelFormatter = chartPoint => chartPoint.Coordinate.SecondaryValue.ToString("F2") + ", " + chartPoint.Coordinate.PrimaryValue.ToString("F0");

                }
                catch (Exception ex)
                {
                    Support.MyException(Support.__FILE__("/Users/user/src/IntermodAnalyzer/IntermodAnalyzer/Utilities/Charts/ThresholdChart.cs"), Support.__LINE__(190), ex.Message);
                    return;
                }


                // ----------------------------------------------------

                // Condensed & Averaged

                var lineSeriesCondensedAveraged = new LineSeries<ObservablePoint>();

                try
                {
                    // The averaged trace uses the same length rule as the current trace. Frequency
                    // count drives the loop, and amplitudes are read at matching indexes.
                    var Count = Chart.listFreqsMHz_CondensedAveraged.Count;
                    var newValues = new ObservablePoint[Count];

                    try
                    {
                        for (int i = 0; i < Count; i++)
                        {
                            var X = Chart.listFreqsMHz_CondensedAveraged[i];
                            var Y = Chart.listAmplitudesDBM_CondensedAveraged[i];

                            // No threshold is applied here, so the full averaged curve is drawn as
                            // a baseline to compare the spikes against.
                            newValues[i] = new(X, Y);
                        }
                    }
                    catch (Exception)
                    {
                        return; // Fatal Exception: during list compare operations
                    }

                    lineSeriesCondensedAveraged.Values = newValues;

                    lineSeriesCondensedAveraged.Fill = null;
                    lineSeriesCondensedAveraged.GeometryFill = null;
                    lineSeriesCondensedAveraged.GeometryStroke = null;
                    // A thin white line with alpha 80 keeps the averaged baseline faint behind the
                    // red spikes.
                    lineSeriesCondensedAveraged.Stroke = new SolidColorPaint(new SKColor(250, 250, 250, 80))
                    { StrokeThickness = 1 };
                    lineSeriesCondensedAveraged.YToolTipLabelFormatter = chartPoint => chartPoint.Coordinate.SecondaryValue.ToString("F2") + ", " + chartPoint.Coordinate.PrimaryValue.ToString("F0");
                }
                catch (Exception ex)
                {
                    Support.MyException(Support.__FILE__("/Users/user/src/IntermodAnalyzer/IntermodAnalyzer/Utilities/Charts/ThresholdChart.cs"), Support.__LINE__(231), ex.Message);
                    return;
                }

                // ----------------------------------------------------

                // Threshold

                var lineSeriesThreshold = new LineSeries<ObservablePoint>();

                try
                {
                    // The frequency span of the threshold line depends on the scan mode.
                    // RangeFrequencies uses the current start and stop. SmartFreqs, MonitoredFreqs
                    // and MonitoredBands all use the monitored start and stop.
                    if (ScanMode.RangeFrequencies == Settings.CurrentScanMode)
                    {
                        // The range is truncated to whole MHz by the int casts. For example, 146.9
                        // becomes 146, so the line can start or stop just short of the traced
                        // data.
                        Charts.CreateThresholdLineSeries(ref lineSeriesThreshold, (int)Settings.CurrentStartFreqMHz,
                            (int)Settings.CurrentStopFreqMHz);
                    }
                    else if (ScanMode.SmartFreqs == Settings.CurrentScanMode)
                    {
                        Charts.CreateThresholdLineSeries(ref lineSeriesThreshold,
                            (int)Settings.MonitoredStartFreqMHz, (int)Settings.MonitoredStopFreqMHz);
                    }
                    else if (ScanMode.MonitoredFreqs == Settings.CurrentScanMode)
                    {
                        Charts.CreateThresholdLineSeries(ref lineSeriesThreshold,
                                    (int)Settings.MonitoredStartFreqMHz, (int)Settings.MonitoredStopFreqMHz);
                    }
                    else if (ScanMode.MonitoredBands == Settings.CurrentScanMode)
                    {
                        Charts.CreateThresholdLineSeries(ref lineSeriesThreshold,
                                    (int)Settings.MonitoredStartFreqMHz, (int)Settings.MonitoredStopFreqMHz);
                    }
                    else
                    {
                        // An unrecognised scan mode ends the update before any series are
                        // assigned. This happens even though both data traces were already built.
                        return; // Unknown scan mode
                    }
                }
                catch (Exception ex)
                {
                    Support.MyException(Support.__FILE__("/Users/user/src/IntermodAnalyzer/IntermodAnalyzer/Utilities/Charts/ThresholdChart.cs"), Support.__LINE__(265), ex.Message);
                    return;
                }


                // ---------------------------------------------------------

                lvChart.Series = new ISeries[] { lineSeriesCondensedCurrent, lineSeriesCondensedAveraged, lineSeriesThreshold };
            }
            catch (Exception ex)
            {
                // Catches anything thrown outside the three guarded blocks, including the final
                // Series assignment. It reports the error through Support.MyException and leaves
                // the chart as it was.
                Support.MyException(Support.__FILE__("/Users/user/src/IntermodAnalyzer/IntermodAnalyzer/Utilities/Charts/ThresholdChart.cs"), Support.__LINE__(361), ex.Message);
                return;
            }

            return;
        }  // End of UpdateTraces ()

        Func<double, string> formatFunc = x => x.ToString("0.000");
    }
}
