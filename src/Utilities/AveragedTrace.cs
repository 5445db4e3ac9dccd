/*
 * Draws the averaged spectrum trace on a LiveCharts Cartesian chart, with an optional threshold
 * line. Update first calls Prep, which installs freshly built frequency and signal-strength axes
 * from the two factory methods. It then turns the shared condensed frequency and amplitude lists
 * on Chart into points. Finally it picks the threshold range from the current scan mode and
 * replaces the chart's series. Any exception is reported through Support.MyException and ends the
 * update early.
 */
using System.Collections.Generic;

using LiveChartsCore;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Painting;
using LiveChartsCore.SkiaSharpView.Drawing;
using LiveChartsCore.Defaults;
using LiveChartsCore.SkiaSharpView.VisualElements;

using SkiaSharp;
using LiveChartsCore.Drawing;
using System;
using FenraLia.Models;
using Avalonia.Media;
using LiveChartsCore.SkiaSharpView.Avalonia;
using Avalonia.Controls.Documents;

using Chart = FenraLia.Models.Chart;
namespace FenraLia.Utilities
{
    public class AveragedTrace
    {
        /// <summary>
        /// Shared paints used by both axis factories and by the axis-name styling in Prep.
        /// </summary>
        private static readonly SKColor s_gray = new SKColor(195, 195, 195);            // text
        private static readonly SKColor s_gray1 = new SKColor(160, 160, 160);           // axis labels
        private static readonly SKColor s_gray2 = new SKColor(90, 90, 90);
        private static readonly SKColor s_dark3 = new SKColor(60, 60, 60);
        private static readonly SKColor s_crosshair = new SKColor(255, 171, 145);

        /// <summary>
        /// Resets the chart's look and its axes on every call and always returns true, so any
        /// earlier zoom or axis limits are discarded.
        /// </summary>
        public static bool Prep(CartesianChart lvChart)
        {
            // Clearing the easing function makes redraws appear at once instead of animating
            // between updates.
            lvChart.EasingFunction = null;

            // Avalonia's Color takes alpha first, so alpha 0 makes this background fully
            // transparent whatever the RGB values.
            lvChart.Background = new SolidColorBrush( new Color(0, 11, 11, 11));

            var xAxis = NewXAxis_WithoutCrosshairs();
            var yAxis = NewYAxis_WithoutCrosshairs();

            // These name paints replace the ones set in the factories, so axis titles end up in
            // s_gray Roboto (weight 400, width 5, upright) rather than plain s_gray1.
            xAxis.NameTextSize = 14;                                    // is a double
            xAxis.NamePaint = new SolidColorPaint { Color = s_gray, FontFamily = "Roboto", SKFontStyle = new SKFontStyle(400, 5, 0) };
            yAxis.NameTextSize = 14;
            yAxis.NamePaint = new SolidColorPaint { Color = s_gray, FontFamily = "Roboto", SKFontStyle = new SKFontStyle(400, 5, 0) };

            lvChart.XAxes = new List<Axis> { xAxis };
            lvChart.YAxes = new List<Axis> { yAxis };

            return true;

        }
        /// <summary>
        /// Rebuilds the axes, then replaces the chart's series with the averaged trace, plus the
        /// threshold line when bShowThreshold is true.
        /// </summary>
        public static void Update(CartesianChart lvChart, bool bShowThreshold)
        {
            try
            {

                // Prep runs before the emptiness check, so an empty average still leaves the chart
                // with fresh, empty axes.
                AveragedTrace.Prep(lvChart);

                if (Chart.AveragedTraceAmplitudesDBM.Count == 0)
                {
                    return;
                }

                var series = new LineSeries<ObservablePoint>();                     // http://beta.livecharts.dev/docs/Avalonia/beta/LineChart.Series
                                                                                    // creating LineSeries twice because they'll likely have different X,Y values
                try
                {
                    // The loop runs over the frequency list's count and reads the amplitude list
                    // at the same index. The two lists are expected to stay paired index for
                    // index.
                    int nCount = Chart.listFreqsMHz_CondensedAveraged.Count;

                    if (nCount > 0)
                    {
                        // 'ObservablePoint' is equivalent to Windows.Forms 'DataPoint'
                        ObservablePoint[] aValues = new ObservablePoint[nCount];
                        // If anything fails while building points, the method returns without
                        // reporting it, and lvChart.Series keeps whatever it held before.
                        try
                        {
                            for (int i = 0; i < nCount; i++)
                            {
                                double dFreqMHz = Chart.listFreqsMHz_CondensedAveraged[i];
                                double dAmpDBM = Chart.listAmplitudesDBM_CondensedAveraged[i];

                                aValues[i] = new ObservablePoint(dFreqMHz, dAmpDBM);
                            }
                        }
                        catch (Exception)
                        {
                            return;
                        }

                        // When nCount is 0 this block is skipped, and the series is still shown
                        // with no values.
                        series.Values = aValues;
                        series.Fill = null;                                                     // don't fill-in space under curve
                        series.GeometryFill = null;
                        series.GeometryStroke = null;
                        series.Stroke = new SolidColorPaint(SKColors.White) { StrokeThickness = 1 };
                        // Tooltips show X (frequency) to two decimals, then Y (amplitude) rounded
                        // to a whole number. For example, 100.5 MHz at -71.6 dBm reads "100.50,
                        // -72".
                        series.YToolTipLabelFormatter = (chartPoint) => chartPoint.Coordinate.SecondaryValue.ToString("F2") + ", " + chartPoint.Coordinate.PrimaryValue.ToString("F0");
                    }
                }
                catch (Exception x)
                {
                    Support.MyException(Support.__FILE__(), Support.__LINE__(), x.Message);
                    return;
                }

                var thresh_series = new LineSeries<ObservablePoint>();
                try
                {

                    // SingleSweep takes its threshold span from the current sweep range, while the
                    // three monitored modes share the monitored range.
                    switch (Settings.CurrentScanMode)
                    {
                        case ScanMode.SingleSweep:
                            {
                                // The (int) casts truncate the limits toward zero, so a start of
                                // 88.7 MHz becomes 88.
                                Charts.CreateThresholdLineSeries(ref thresh_series, (int)Settings.CurrentStartFreqMHz.Value, (int)Settings.CurrentStopFreqMHz.Value);
                                break;
                            }
                        case ScanMode.SmartFreqs:
                            {
                                Charts.CreateThresholdLineSeries(ref thresh_series, (int)Settings.MonitoredStartFreqMHz.Value, (int)Settings.MonitoredStopFreqMHz.Value);
                                break;
                            }
                        case ScanMode.MonitoredFreqs:
                            {
                                Charts.CreateThresholdLineSeries(ref thresh_series, (int)Settings.MonitoredStartFreqMHz.Value, (int)Settings.MonitoredStopFreqMHz.Value);
                                break;
                            }
                        case ScanMode.MonitoredBands:
                            {
                                Charts.CreateThresholdLineSeries(ref thresh_series, (int)Settings.MonitoredStartFreqMHz.Value, (int)Settings.MonitoredStopFreqMHz.Value);
                                break;
                            }
                        // Any other scan mode returns here, before lvChart.Series is assigned, so
                        // the chart keeps its previous series.
                        default:
                            {
                                return;
                            }
                    }
                }
                catch (Exception x) {
                    Support.MyException(Support.__FILE__(), Support.__LINE__(), x.Message);
                    return;
                }
                if (bShowThreshold)
                {
                    lvChart.Series = new ISeries[] { series, thresh_series };
                }
                else
                {
                    lvChart.Series = new ISeries[] { series };
                }
            }
            catch (Exception x)
            {
                Support.MyException(Support.__FILE__(), Support.__LINE__(), x.Message);
                return;
            }
            return;
        }
        /// <summary>
        /// Builds the frequency axis, limited to the current sweep's start and stop frequencies.
        /// </summary>
        public static Axis NewXAxis_WithoutCrosshairs()
        {
            Axis xAxis1 = new Axis();

            xAxis1.MinLimit = Settings.CurrentStartFreqMHz;
            xAxis1.MaxLimit = Settings.CurrentStopFreqMHz;
            xAxis1.Name = "Frequency (MHz)";
            xAxis1.NamePaint = new SolidColorPaint(s_gray1);
            xAxis1.TextSize = 12;
            // Padding is (left, top, right, bottom), so the extra 15 sits between the tick labels
            // and the title below them.
            xAxis1.Padding = new Padding(5, 15, 5, 5);
            xAxis1.LabelsPaint = new SolidColorPaint(s_gray);
            xAxis1.SeparatorsPaint = new SolidColorPaint { Color = s_gray, StrokeThickness = 0.25f };
            xAxis1.ZeroPaint = new SolidColorPaint { Color = s_gray1, StrokeThickness = 2 };
            xAxis1.TicksPaint = new SolidColorPaint { Color = s_gray, StrokeThickness = 1.5f };
            xAxis1.SubticksPaint = new SolidColorPaint { Color = s_gray, StrokeThickness = 1 };

            return xAxis1;
        }
        /// <summary>
        /// Builds the signal-strength axis. It starts from the default Y scale and switches to the
        /// autoscale limits only when Subscan.ApplyAutoscaling is set.
        /// </summary>
        public static Axis NewYAxis_WithoutCrosshairs()
        {
            double dMinY = Subscan.Defaultscale_MinY;
            double dMaxY = Subscan.Defaultscale_MaxY;

            if (Subscan.ApplyAutoscaling)
            {
                dMinY = Subscan.Autoscale_MinY;
                dMaxY = Subscan.Autoscale_MaxY;
            }

            Axis yAxis1 = new Axis();

            yAxis1.MinLimit = dMinY;
            yAxis1.MaxLimit = dMaxY;
            yAxis1.Name = "Signal Strength (dB)";
            yAxis1.NamePaint = new SolidColorPaint(s_gray1);
            yAxis1.TextSize = 12;
            // The 15 on the right spaces the vertical axis labels away from the plot area.
            yAxis1.Padding = new Padding(5, 0, 15, 0);
            yAxis1.LabelsPaint = new SolidColorPaint(s_gray);
            yAxis1.SeparatorsPaint = new SolidColorPaint { Color = s_gray, StrokeThickness = 0.25f };
            yAxis1.ZeroPaint = new SolidColorPaint { Color = s_gray1, StrokeThickness = 2 };
            yAxis1.TicksPaint = new SolidColorPaint { Color = s_gray, StrokeThickness = 1.5f };
            yAxis1.SubticksPaint = new SolidColorPaint { Color = s_gray, StrokeThickness = 1 };

            return yAxis1;
        }
    }
}
