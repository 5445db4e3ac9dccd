/*
 * Builds the LiveCharts series, axes and overlay labels for the spectrum charts from static scan
 * state held in Settings, Chart, Scan, Subscan and MyRtlSdr. Update reads the accumulating
 * sub-scans under MyRtlSdr._subscanLock and the last, averaged and max-hold traces, and builds a
 * threshold line for the current scan mode and three scatter sets of frequencies. It then chooses
 * which of these to assign to the chart from its flags. ShowEmpty and Show are synchronous
 * variants that assign a smaller fixed set of series. Prep and the two axis builders reset the
 * background and the axes before drawing. Errors are passed to Support.MyException rather than
 * thrown to callers.
 */
using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.Drawing;
using LiveChartsCore.Kernel;
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.Measure;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Avalonia;
using LiveChartsCore.SkiaSharpView.Drawing;
using LiveChartsCore.SkiaSharpView.Drawing.Geometries;
using LiveChartsCore.SkiaSharpView.Painting;
using LiveChartsCore.SkiaSharpView.VisualElements;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FenraLia.Models;
using FenraLia.RTLSDRUtils;
using FenraLia.Views;

using Chart = FenraLia.Models.Chart;
namespace FenraLia.Utilities;

/// <summary>
/// Has no instance state: every member is static, and the charts it draws on are passed in or taken
/// from static view properties.
/// </summary>
public class SpectrumChart
{
    /// <summary>
    /// Formats an X value with three decimals using the current culture, so 101.1 becomes
    /// "101.100".
    /// </summary>
    private static Func<double, string> formatFuncX = (double x) => $"{x:0.000}"; // MHz

    /// <summary>
    /// Calls Update with the same arguments and passes any exception that reaches it to
    /// Support.MyException, so callers never see an exception from drawing.
    /// </summary>
    public static async Task Update2(CartesianChart lvChart,
        bool bShowAccumulatingSubscans,
        bool bShowLastTrace,
        bool bShowAverageTrace,
        bool bShowMaxholdTrace,
        bool bShowSmartFrequencies,
        bool bShowEmpty = false)
    {
        try
        {
            await SpectrumChart.Update(lvChart, bShowAccumulatingSubscans, bShowLastTrace, bShowAverageTrace, bShowMaxholdTrace, bShowSmartFrequencies, bShowEmpty);
        }
        catch (Exception except)
        {
            Support.MyException(Support.__FILE__(), Support.__LINE__(), except.Message);
        }
    }

    // to help the user understand the noise floor while adjusting to reference level
    public static async Task ShowEmptyCharts()
    {
        try
        {
            // Each of the eight charts is redrawn with every trace flag off and bShowEmpty on, so
            // Update reaches its bShowEmpty branch. Only the first spectrum chart and the
            // smart-frequencies chart pass bShowSmartFrequencies, so they alone get the
            // frequency-set dots next to the threshold line.
            await SpectrumChart.Update(SpectrumAnalysisView.OurSpectrumChart, false, false, false, false, true, true);
            await SpectrumChart.Update(SpectrumAnalysisView.OurAveragedTrace, false, false, false, false, false, true);
            await SpectrumChart.Update(SpectrumAnalysisView.OurSpectrumChart2, false, false, false, false, false, true);
            await SpectrumChart.Update(SpectrumAnalysisView.OurThresholdChart, false, false, false, false, false, true);
            await SpectrumChart.Update(SpectrumAnalysisView.OurDeltaChart, false, false, false, false, false, true);

            // Like the chart at the top of this block, this one is drawn with the frequency-set
            // dots.
            await SpectrumChart.Update(SmartFrequenciesView.OurLvcSpectrumChart, false, false, false, false, true, true);
            await SpectrumChart.Update(MonitoredFrequenciesView.OurLvcSpectrumChart, false, false, false, false, false, true);
            await SpectrumChart.Update(MonitoredBandsView.OurLvcSpectrumChart, false, false, false, false, false, true);
        }
        catch (Exception except)
        {
            Support.MyException(Support.__FILE__(), Support.__LINE__(), except.Message);
        }
    }
    /// <summary>
    /// Contains no await, so it runs to completion on the calling thread before its Task is
    /// returned. It builds up to ten series in separate try blocks. Any block that fails logs the
    /// error and returns before lvChart.Series is assigned, so the chart keeps its previous series.
    /// Series left unfilled by their flags stay as empty LineSeries or ScatterSeries objects and
    /// can still be placed in the chart.
    /// </summary>
    public async static Task Update(CartesianChart lvChart,
        bool bShowAccumulatingSubscans,
        bool bShowLastTrace,
        bool bShowAverageTrace,
        bool bShowMaxholdTrace,
        bool bShowSmartFrequencies,
        bool bShowEmpty = false)
    {
        try
        {
            // current mode OR smart freqs plotted over full current span
            if (Settings.CurrentScanMode == ScanMode.Calibrate || Settings.CurrentScanMode == ScanMode.SmartFreqs)
            {
                // Axes and background are reset only in these two modes. In the monitored modes
                // the chart keeps the axes it already has, and in any other mode the method
                // returns further down without drawing.
                SpectrumChart.Prep(lvChart);

                // display notification when we are in averaged mode
                string note1 = "";
                // Both notes stay empty unless bShowMaxholdTrace is set, so the two labels are
                // always added but draw no text in the other cases.
                string note2 = "";
                if (bShowMaxholdTrace)
                {
                    note1 = "--Averaged--";
                    note2 = "--MaxHold--";
                }

                List<ChartElement> chElements = new List<ChartElement>()
                {
                    new LabelVisual
                    {
                        // Both labels are placed in chart units, 5 MHz left of the stop frequency,
                        // at -67 and -72 on the Y axis, then moved 35 pixels up. With a stop
                        // frequency of 1766 MHz they sit at X 1761. The text colours match the
                        // lime averaged trace and the IndianRed max-hold trace.
                        Text = note1,
                        X = Settings.CurrentStopFreqMHz!.Value - 5,
                        Y = -67,
                        TextSize = 12,
                        Paint =  new SolidColorPaint(SKColors.Lime){ ZIndex = 11},
                        Padding = new LiveChartsCore.Drawing.Padding(12),
                        LocationUnit = MeasureUnit.ChartValues,
                        Translate = new LiveChartsCore.Drawing.LvcPoint(0f, -35),
                    },
                    new LabelVisual
                    {
                        Text = note2,
                        X = Settings.CurrentStopFreqMHz!.Value - 5,
                        Y = -72,
                        TextSize = 12,
                        Paint =  new SolidColorPaint(SKColors.IndianRed){ ZIndex = 11},
                        Padding = new LiveChartsCore.Drawing.Padding(12),
                        LocationUnit = MeasureUnit.ChartValues,
                        Translate = new LiveChartsCore.Drawing.LvcPoint(0f, -35),
                    },
                };
                // Replaces any labels left on this chart by an earlier call rather than adding to
                // them.
                lvChart.VisualElements = chElements;

            }

            // this 1st trace will be ongoing accumulating subscans
            LineSeries<ObservablePoint> ongoingSubscansTrace = new LineSeries<ObservablePoint>();
            try
            {
                // The sub-scan count and the values are read while the lock is held, so both come
                // from one state of the sub-scan list.
                lock (MyRtlSdr._subscanLock)
                {
                    int count = Scan.GuiSubscans.Count;
                    // With no sub-scans yet, or with the flag off, this series keeps no values.
                    if ((bShowAccumulatingSubscans) && (count > 0))
                    {
                        ObservablePoint[] values1 = MyRtlSdr.GetValuesFromAccumulatingSubscans();
                        ongoingSubscansTrace.Values = values1;
                        ongoingSubscansTrace.Fill = null;
                        ongoingSubscansTrace.GeometryFill = null;
                        ongoingSubscansTrace.GeometryStroke = null;
                        // A gray at alpha 80 of 255, so the accumulating sub-scans show faintly
                        // under the other traces.
                        ongoingSubscansTrace.Stroke = new SolidColorPaint(new SKColor(160, 160, 160, 80))
                        {
                            StrokeThickness = 1f // cutting FPS up to 50% 3/29/21
                        };
                        // The tooltip shows X with two decimals and Y rounded to a whole number,
                        // so the point (101.1234, -63.6) reads "101.12, -64".
                        ongoingSubscansTrace.YToolTipLabelFormatter = (chartPoint) =>
                            chartPoint.Coordinate.SecondaryValue.ToString("F2") + ", " + chartPoint.Coordinate.PrimaryValue.ToString("F0");
                    }
                }
            }
            catch (Exception except)
            {
                Support.MyException(Support.__FILE__(), Support.__LINE__(), except.Message);
                // Returning here leaves lvChart.Series as it was, while any labels and axes set
                // above stay changed.
                return;
            }


            // this 2nd trace is the freshest plot, it is complete and is displayed once for each complete subscan #
            LineSeries<ObservablePoint> lastTrace = new LineSeries<ObservablePoint>();
            try
            {
                if (bShowLastTrace)
                {

                    // Frequencies and amplitudes are paired by index, so the amplitude list must
                    // hold at least as many entries as the frequency list.
                    int count2 = Chart.GuiTraceFrequenciesMHz.Count;
                    ObservablePoint[] values2 = new ObservablePoint[count2];
                    for (int i = 0; i < count2; i++)
                    {
                        values2[i] = new ObservablePoint(Chart.GuiTraceFrequenciesMHz[i], Chart.GuiTraceAmplitudesDBM[i]);
                    }
                    lastTrace.Values = values2;
                    lastTrace.Fill = null;
                    lastTrace.GeometryFill = null;
                    lastTrace.GeometryStroke = null;
                    lastTrace.Stroke = new SolidColorPaint(SKColors.Green)
                    {
                        StrokeThickness = 1f
                    };
                    lastTrace.YToolTipLabelFormatter = (chartPoint) =>
                        chartPoint.Coordinate.SecondaryValue.ToString("F2") + ", " + chartPoint.Coordinate.PrimaryValue.ToString("F0");

                }
            }
            catch (Exception except)
            {
                Support.MyException(Support.__FILE__(), Support.__LINE__(), except.Message);
                return;
            }

            // this 3rd trace is the average of x number of latest traces
            LineSeries<ObservablePoint> averageTrace = new LineSeries<ObservablePoint>();
            try
            {
                // The list is counted once, and the loop below reads both averaged lists up to
                // that count.
                int internalAveragedCount = Chart.AveragedFrequenciesMHz.Count;
                if ((bShowAverageTrace) && (internalAveragedCount > 0))
                {
                    ObservablePoint[] values3 = new ObservablePoint[internalAveragedCount];
                    try
                    {
                        for (int i = 0; i < internalAveragedCount; i++)
                        {
                            try
                            {
                                double tempFreq = Chart.AveragedFrequenciesMHz[i];
                                double tempAmplitidue = Chart.AveragedTraceAmplitudesDBM[i];
                                values3[i] = new ObservablePoint(tempFreq, tempAmplitidue);
                            }
                            catch (Exception)
                            {
                                // A failing read ends Update without a report and without
                                // assigning series. This is unlike the outer catch, which logs.
                                return;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        return;
                    }

                    averageTrace.Values = values3;
                    averageTrace.Fill = null;
                    averageTrace.GeometryFill = null;
                    averageTrace.GeometryStroke = null;
                    averageTrace.Stroke = new SolidColorPaint(SKColors.Lime)
                    {
                        StrokeThickness = 1f
                    };
                    averageTrace.YToolTipLabelFormatter = (chartPoint) =>
                        chartPoint.Coordinate.SecondaryValue.ToString("F2") + ", " + chartPoint.Coordinate.PrimaryValue.ToString("F0");
                }
            }
            catch (Exception except)
            {
                Support.MyException(Support.__FILE__(), Support.__LINE__(), except.Message);
                return;
            }

            LineSeries<ObservablePoint> maxholdTrace = new LineSeries<ObservablePoint>();
            try
            {
                // Same pairing as the averaged trace: the max-hold frequency and amplitude lists
                // are read together by index up to the frequency count.
                int maxholdCount = Chart.MaxholdFrequenciesMHz.Count;
                if ((bShowMaxholdTrace) && (maxholdCount > 0))
                {
                    ObservablePoint[] values4 = new ObservablePoint[maxholdCount];
                    try
                    {
                        for (int i = 0; i < maxholdCount; i++)
                        {
                            double tempFreq = Chart.MaxholdFrequenciesMHz[i];
                            double tempAmplitidue = Chart.MaxholdTraceAmplitudesDBM[i];
                            {
                                values4[i] = new ObservablePoint(tempFreq, tempAmplitidue);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // As with the averaged trace, a failed read returns at once without a log
                        // entry.
                        return;
                    }
                    maxholdTrace.Values = values4;
                    maxholdTrace.Fill = null;
                    maxholdTrace.GeometryFill = null;
                    maxholdTrace.GeometryStroke = null;
                    maxholdTrace.Stroke = new SolidColorPaint(SKColors.IndianRed)
                    {
                        StrokeThickness = 1f
                    };
                    maxholdTrace.YToolTipLabelFormatter = (chartPoint) =>
                        chartPoint.Coordinate.SecondaryValue.ToString("F2") + ", " + chartPoint.Coordinate.PrimaryValue.ToString("F0");
                }
            }
            catch (Exception except)
            {
                Support.MyException(Support.__FILE__(), Support.__LINE__(), except.Message);
                return;
            }


            var thresholdLine = new LineSeries<ObservablePoint>();
            try
            {
                // Calibrate draws the threshold across the current scan span, and the other three
                // modes draw it across the monitored span. The casts drop the fraction, so a start
                // of 88.7 MHz becomes 88.
                if (Settings.CurrentScanMode == ScanMode.Calibrate)
                {
                    Charts.CreateThresholdLineSeries(ref thresholdLine, (int)Settings.CurrentStartFreqMHz!.Value, (int)Settings.CurrentStopFreqMHz!.Value);
                }
                else if (ScanMode.SmartFreqs == Settings.CurrentScanMode)
                {
                    Charts.CreateThresholdLineSeries(ref thresholdLine, (int)Settings.MonitoredStartFreqMHz!.Value, (int)Settings.MonitoredStopFreqMHz!.Value);
                }
                else if (ScanMode.MonitoredFreqs == Settings.CurrentScanMode)
                {
                    Charts.CreateThresholdLineSeries(ref thresholdLine, (int)Settings.MonitoredStartFreqMHz!.Value, (int)Settings.MonitoredStopFreqMHz!.Value);
                }
                else if (ScanMode.MonitoredBands == Settings.CurrentScanMode)
                {
                    Charts.CreateThresholdLineSeries(ref thresholdLine, (int)Settings.MonitoredStartFreqMHz!.Value, (int)Settings.MonitoredStopFreqMHz!.Value);
                }
                else
                {
                    // For any other scan mode Update draws nothing and leaves the chart's series
                    // unchanged.
                    return;
                }
            }
            catch (Exception except)
            {
                Support.MyException(Support.__FILE__(), Support.__LINE__(), except.Message);
                return;
            }

            // Trying to make the spectrum trace appear to "draw" as it reaches it's conclusion
            LineSeries<ObservablePoint> accumTrace = new LineSeries<ObservablePoint>();
            try
            {
                // The sub-scans are read under _subscanLock, as in the block above, so the scanning
                // thread cannot change them between the count and the reads.
                lock (MyRtlSdr._subscanLock)
                {
                    int count3 = Scan.GuiSubscans.Count;
                    // With no sub-scans the sweep marker stays empty.
                    if (count3 > 0)
                    {
                        // The marker is taken from the newest sub-scan, the last one in the list.
                        int int_CsaSubs_count = Scan.GuiSubscans[count3 - 1].FrequenciesMHz.Count;
                        if ((bShowAccumulatingSubscans) && (int_CsaSubs_count > 0))
                        {
                            // In Calibrate mode the marker is drawn only at HiRes resolution. The
                            // monitored and smart modes always draw it.
                            if ((ResolutionMode.HiRes == Settings.CurrentResolutionMode) ||
                                (ScanMode.MonitoredFreqs == Settings.CurrentScanMode) ||
                                (ScanMode.MonitoredBands == Settings.CurrentScanMode) ||
                                (ScanMode.SmartFreqs == Settings.CurrentScanMode))
                            {
                                // Uses the same choice of Y range as NewYAxis_WithoutCrosshairs,
                                // so the marker spans the full height of the Y axis.
                                double tempMinY = Subscan.Defaultscale_MinY;
                                double tempMaxY = Subscan.Defaultscale_MaxY;

                                if (Subscan.ApplyAutoscaling == true)
                                {
                                    tempMinY = Subscan.Autoscale_MinY;
                                    tempMaxY = Subscan.Autoscale_MaxY;
                                }

                                // Two points, from the second-to-last frequency at the bottom of
                                // the range to the last frequency at the top, make a thin line at
                                // the point the sweep has reached. For example, frequencies ending
                                // 99.8 and 100.0 with a range of -80 to -20 give (99.8, -80) and
                                // (100.0, -20).
                                ObservablePoint[] values5 = new ObservablePoint[2];
                                values5[0] = new ObservablePoint(Scan.GuiSubscans[count3 - 1].FrequenciesMHz[int_CsaSubs_count - 2], tempMinY);
                                values5[1] = new ObservablePoint(Scan.GuiSubscans[count3 - 1].FrequenciesMHz[int_CsaSubs_count - 1], tempMaxY);
                                accumTrace.Values = values5;
                                accumTrace.Fill = null;
                                accumTrace.GeometryFill = null;
                                accumTrace.GeometryStroke = null;
                                accumTrace.Stroke = new SolidColorPaint(SKColors.White)
                                {
                                    StrokeThickness = 0.5f // cuts this drawing by 50%, plus looks better combined with subscans 3/29/23
                                };
                                // Same tooltip format as the other traces, written as an explicit
                                // delegate with its full ChartPoint type.
                                accumTrace.YToolTipLabelFormatter = delegate (ChartPoint<ObservablePoint, CircleGeometry, LabelGeometry> chartPoint)
                                {
                                    return chartPoint.Coordinate.SecondaryValue.ToString("F2") + ", " + chartPoint.Coordinate.PrimaryValue.ToString("F0");
                                };
                            }
                        }
                    }
                }
            }
            catch (Exception except)
            {
                Support.MyException(Support.__FILE__(), Support.__LINE__(), except.Message);
                return;
            }

            ScatterSeries<WeightedPoint> frequencySet1 = new ScatterSeries<WeightedPoint>();
            ScatterSeries<WeightedPoint> frequencySet2 = new ScatterSeries<WeightedPoint>();
            ScatterSeries<WeightedPoint> frequencySet3 = new ScatterSeries<WeightedPoint>();
            try
            {
                // The three scatter sets are filled only on request. Otherwise they stay empty
                // series, and the branches below still add them.
                if (bShowSmartFrequencies) // testing SmartFrequencies Timing Issue - only call this when needed
                {
                    Charts.CreateFrequencySetCollectionSeriesPoints(ref frequencySet1, ref frequencySet2, ref frequencySet3); // Waiting on copy from smart freq to monitor freq collections
                }
            }
            catch (Exception except)
            {
                Support.MyException(Support.__FILE__(), Support.__LINE__(), except.Message);
                return;
            }

            try
            {
                // The branches are tested in this order, so the first match wins. If sub-scans,
                // last trace and average are all set, the current series are kept even when
                // bShowEmpty is set. With sub-scans, last trace and max-hold set but average off,
                // the sub-scans-plus-last branch is taken and no max-hold trace is drawn.
                if ((bShowAccumulatingSubscans) && (bShowLastTrace) && (bShowAverageTrace))
                {
                    // series are left as they are
                }
                else if (bShowEmpty)
                {
                    // This is the path ShowEmptyCharts takes: only the threshold line, plus the
                    // three frequency sets when smart frequencies were requested.
                    if (bShowSmartFrequencies)
                    {
                        lvChart.Series = new ISeries[]
                        {
                        thresholdLine,
                        frequencySet3,
                        frequencySet2,
                        frequencySet1,
                        };
                    }
                    else
                    {
                        lvChart.Series = new ISeries[]
                        {
                        thresholdLine,
                        };
                    }
                }
                else if ((bShowAccumulatingSubscans) && (bShowLastTrace))
                {
                    // The accumTrace sweep marker is always listed right after the accumulating
                    // sub-scans, and the threshold line and the frequency sets come last, listed
                    // from set 3 down to set 1.
                    lvChart.Series = new ISeries[]
                    {
                    ongoingSubscansTrace,
                    accumTrace,
                    lastTrace,
                    thresholdLine,
                    frequencySet3,
                    frequencySet2,
                    frequencySet1,
                    };
                }
                else if ((bShowAccumulatingSubscans) && (bShowAverageTrace) && (bShowMaxholdTrace))
                {
                    // The only combination that places the max-hold trace in the chart: sub-scans,
                    // average and max-hold together, with last trace off.
                    lvChart.Series = new ISeries[]
                    {
                    ongoingSubscansTrace,
                    accumTrace,
                    averageTrace,
                    maxholdTrace,
                    thresholdLine,
                    frequencySet3,
                    frequencySet2,
                    frequencySet1,
                    };
                }
                else if ((bShowAccumulatingSubscans) && (bShowAverageTrace))
                {
                    lvChart.Series = new ISeries[]
                    {
                    ongoingSubscansTrace,
                    accumTrace,
                    averageTrace,
                    thresholdLine,
                    frequencySet3,
                    frequencySet2,
                    frequencySet1,
                    };
                }
                else if ((bShowLastTrace) && (bShowAverageTrace))
                {
                    lvChart.Series = new ISeries[]
                    {
                    lastTrace,
                    averageTrace,
                    thresholdLine,
                    frequencySet3,
                    frequencySet2,
                    frequencySet1,
                    };
                }
                else if (bShowAccumulatingSubscans)
                {
                    lvChart.Series = new ISeries[]
                    {
                    ongoingSubscansTrace,
                    accumTrace,
                    thresholdLine,
                    frequencySet3,
                    frequencySet2,
                    frequencySet1,

                    };
                }
                else if (bShowLastTrace)
                {
                    lvChart.Series = new ISeries[]
                    {
                    lastTrace,
                    thresholdLine,
                    frequencySet3,
                    frequencySet2,
                    frequencySet1,
                    };
                }
                else if (bShowAverageTrace)
                {
                    lvChart.Series = new ISeries[]
                    {
                    averageTrace,
                    thresholdLine,
                    frequencySet3,
                    frequencySet2,
                    frequencySet1,
                    };
                }
                else
                {
                    // Used when no trace flag matched: only the threshold line and the frequency
                    // sets remain.
                    lvChart.Series = new ISeries[]
                    {
                    thresholdLine,
                    frequencySet3,
                    frequencySet2,
                    frequencySet1
                    };
                }
            }
            catch (Exception except)
            {
                Support.MyException(Support.__FILE__(), Support.__LINE__(), except.Message);
            }
        }
        catch (Exception except)
        {
            Support.MyException(Support.__FILE__(), Support.__LINE__(), except.Message);
        }
    }

    /// <summary>
    /// Gray shades used by the axis builders: s_gray for labels, separators and ticks, and s_gray1
    /// for axis names and the zero line.
    /// </summary>
    private static readonly SKColor s_gray = new SKColor(195, 195, 195);
    private static readonly SKColor s_gray1 = new SKColor(160, 160, 160);
    private static readonly SKColor s_gray2 = new SKColor(90, 90, 90);
    private static readonly SKColor s_dark3 = new SKColor(60, 60, 60);
    private static readonly SKColor s_crosshair = new SKColor(255, 171, 145);

    /// <summary>
    /// Draws only the threshold line and, by default, the frequency-set dots. Returns false when
    /// the scan mode has no threshold span or when an exception is logged, and true otherwise.
    /// Unlike Update it always calls Prep first, so the axes are rebuilt in every mode it accepts.
    /// </summary>
    public static bool ShowEmpty(CartesianChart lvChart, bool bShowMonitoredDots = true)
    {
        try
        {
            SpectrumChart.Prep(lvChart);

            var thresholdLine = new LineSeries<ObservablePoint>();
            if (Settings.CurrentScanMode == ScanMode.Calibrate)
            {
                Charts.CreateThresholdLineSeries(ref thresholdLine, (int)Settings.CurrentStartFreqMHz!.Value, (int)Settings.CurrentStopFreqMHz!.Value);
            }
            else if (ScanMode.SmartFreqs == Settings.CurrentScanMode)
            {
                Charts.CreateThresholdLineSeries(ref thresholdLine, (int)Settings.MonitoredStartFreqMHz!.Value, (int)Settings.MonitoredStopFreqMHz!.Value);
            }
            else if (ScanMode.MonitoredFreqs == Settings.CurrentScanMode)
            {
                Charts.CreateThresholdLineSeries(ref thresholdLine, (int)Settings.MonitoredStartFreqMHz!.Value, (int)Settings.MonitoredStopFreqMHz!.Value);
            }
            else if (ScanMode.MonitoredBands == Settings.CurrentScanMode)
            {
                Charts.CreateThresholdLineSeries(ref thresholdLine, (int)Settings.MonitoredStartFreqMHz!.Value, (int)Settings.MonitoredStopFreqMHz!.Value);
            }
            else
            {
                return false;
            }

            ScatterSeries<WeightedPoint> frequencySet1 = new ScatterSeries<WeightedPoint>();
            ScatterSeries<WeightedPoint> frequencySet2 = new ScatterSeries<WeightedPoint>();
            ScatterSeries<WeightedPoint> frequencySet3 = new ScatterSeries<WeightedPoint>();
            Charts.CreateFrequencySetCollectionSeriesPoints(ref frequencySet1, ref frequencySet2, ref frequencySet3);
            // The three frequency sets are built even when they are left out here.
            if (bShowMonitoredDots == false)
            {
                lvChart.Series = new ISeries[]
                        {
                    thresholdLine,
                        };
            }
            else
            {
                // Unlike Update, the sets are listed here from 1 to 3.
                lvChart.Series = new ISeries[]
                    {
                    thresholdLine,
                    frequencySet1,
                    frequencySet2,
                    frequencySet3,
                    };
            }
        }
        catch (Exception except)
        {
            Support.MyException(Support.__FILE__(), Support.__LINE__(), except.Message);

            return false;
        }
        return true;
    }

    /// <summary>
    /// Synchronous variant that draws the last complete trace in white over the threshold line and
    /// the frequency sets. It returns false on an unsupported scan mode or on a logged exception.
    /// </summary>
    public static bool Show(CartesianChart lvChart)
    {
        try
        {
            SpectrumChart.Prep(lvChart);

            // Reads the same paired GUI trace lists as Update's last trace, without taking any
            // lock.
            int count1 = Chart.GuiTraceFrequenciesMHz.Count;
            ObservablePoint[] values1 = new ObservablePoint[count1];
            for (int i = 0; i < count1; i++)
            {
                values1[i] = new ObservablePoint(Chart.GuiTraceFrequenciesMHz[i], Chart.GuiTraceAmplitudesDBM[i]);
            }

            LineSeries<ObservablePoint> lastTrace = new LineSeries<ObservablePoint>
            {
                Values = values1,
                Fill = null,
                GeometryFill = null,
                GeometryStroke = null,
                Stroke = new SolidColorPaint(SKColors.White)
                {
                    StrokeThickness = 1f
                }
            };

            var thresholdLine = new LineSeries<ObservablePoint>();
            if (Settings.CurrentScanMode == ScanMode.Calibrate)
            {
                Charts.CreateThresholdLineSeries(ref thresholdLine, (int)Settings.CurrentStartFreqMHz!.Value, (int)Settings.CurrentStopFreqMHz!.Value);
            }
            else if (ScanMode.SmartFreqs == Settings.CurrentScanMode)
            {
                Charts.CreateThresholdLineSeries(ref thresholdLine, (int)Settings.MonitoredStartFreqMHz!.Value, (int)Settings.MonitoredStopFreqMHz!.Value);
            }
            else if (ScanMode.MonitoredFreqs == Settings.CurrentScanMode)
            {
                Charts.CreateThresholdLineSeries(ref thresholdLine, (int)Settings.MonitoredStartFreqMHz!.Value, (int)Settings.MonitoredStopFreqMHz!.Value);
            }
            else if (ScanMode.MonitoredBands == Settings.CurrentScanMode)
            {
                Charts.CreateThresholdLineSeries(ref thresholdLine, (int)Settings.MonitoredStartFreqMHz!.Value, (int)Settings.MonitoredStopFreqMHz!.Value);
            }
            else
            {
                return false;
            }

            ScatterSeries<WeightedPoint> frequencySet1 = new ScatterSeries<WeightedPoint>();
            ScatterSeries<WeightedPoint> frequencySet2 = new ScatterSeries<WeightedPoint>();
            ScatterSeries<WeightedPoint> frequencySet3 = new ScatterSeries<WeightedPoint>();
            Charts.CreateFrequencySetCollectionSeriesPoints(ref frequencySet1, ref frequencySet2, ref frequencySet3);
            // In this order the threshold line sits between the second and third frequency sets.
            lvChart.Series = new ISeries[]
                {
                    lastTrace,
                    frequencySet1,
                    frequencySet2,
                    thresholdLine,
                    frequencySet3,
                };
        }
        catch (Exception except)
        {
            Support.MyException(Support.__FILE__(), Support.__LINE__(), except.Message);

            return false;
        }
        return true;
    }

    /// <summary>
    /// Resets the chart's look before series are assigned: animation off, background set, and new X
    /// and Y axes built from the current settings. It always returns true, and the callers here
    /// ignore the result.
    /// </summary>
    private static bool Prep(CartesianChart lvChart)
    {
        // With no easing function, each new set of series is shown without an animated transition.
        lvChart.EasingFunction = null;
        // Avalonia's Color takes alpha first, so an alpha of 0 makes this background fully
        // transparent despite the dark RGB values.
        lvChart.Background = new Avalonia.Media.SolidColorBrush(new Avalonia.Media.Color(00, 11, 11, 11));

        var xAxisWithoutCrosshairs = NewXAxis_WithoutCrosshairs();
        var yAxisWithoutCrosshairs = NewYAxis_WithoutCrosshairs();

        // These name paints replace the plain NamePaint set by the axis builders, adding the font
        // family and style.
        xAxisWithoutCrosshairs.NameTextSize = 14;
        xAxisWithoutCrosshairs.NamePaint = new SolidColorPaint
        {
            Color = s_gray,
            FontFamily = "Roboto", // Arial"  Futura
            SKFontStyle = new SKFontStyle(SKFontStyleWeight.Normal, SKFontStyleWidth.Normal, SKFontStyleSlant.Upright)
        };
        yAxisWithoutCrosshairs.NameTextSize = 14;
        yAxisWithoutCrosshairs.NamePaint = new SolidColorPaint
        {
            Color = s_gray,
            FontFamily = "Roboto", // Arial"  Futura
            SKFontStyle = new SKFontStyle(SKFontStyleWeight.Normal, SKFontStyleWidth.Normal, SKFontStyleSlant.Upright)
        };

        // New axis lists replace the old ones, so range changes in Settings or Subscan take effect
        // the next time Prep runs.
        lvChart.XAxes = new List<Axis>
        {
            xAxisWithoutCrosshairs,
        };
        lvChart.YAxes = new List<Axis>
        {
            yAxisWithoutCrosshairs,
        };

        return true;
    }

    /// <summary>
    /// Builds a frequency axis spanning the current scan range in MHz. This holds in the monitored
    /// modes too, where the threshold line uses the monitored range instead.
    /// </summary>
    public static Axis NewXAxis_WithoutCrosshairs()
    {
        // The limits are nullable, so a null start or stop frequency leaves that end of the axis
        // to the chart's automatic scaling.
        var tempAxis = new Axis()
        {
            MinLimit = Settings.CurrentStartFreqMHz,
            MaxLimit = Settings.CurrentStopFreqMHz,
            Name = "Frequency (MHz)",
            NamePaint = new SolidColorPaint(SpectrumChart.s_gray1),
            TextSize = 12,
            Padding = new LiveChartsCore.Drawing.Padding(5, 15, 5, 5),
            LabelsPaint = new SolidColorPaint(SpectrumChart.s_gray),
            SeparatorsPaint = new SolidColorPaint
            {
                Color = SpectrumChart.s_gray,
                StrokeThickness = 0.25f
            },
            ZeroPaint = new SolidColorPaint
            {
                Color = SpectrumChart.s_gray1,
                StrokeThickness = 2
            },
            TicksPaint = new SolidColorPaint
            {
                Color = SpectrumChart.s_gray,
                StrokeThickness = 1.5f
            },
            SubticksPaint = new SolidColorPaint
            {
                Color = SpectrumChart.s_gray,
                StrokeThickness = 1
            }
        };

        return tempAxis;
    }
    /// <summary>
    /// Builds the amplitude axis. Its range comes from the Subscan defaults, or from the autoscale
    /// values when Subscan.ApplyAutoscaling is true.
    /// </summary>
    public static Axis NewYAxis_WithoutCrosshairs()
    {
        double tempMinY = Subscan.Defaultscale_MinY;
        double tempMaxY = Subscan.Defaultscale_MaxY;

        // The sweep marker in Update uses the same check, so when autoscaling is on both follow
        // the same limits.
        if (Subscan.ApplyAutoscaling == true)
        {
            tempMinY = Subscan.Autoscale_MinY;
            tempMaxY = Subscan.Autoscale_MaxY;
        }

        var tempAxis = new Axis()
        {
            MinLimit = tempMinY,
            MaxLimit = tempMaxY,
            Name = "Signal Strength (dB)",
            NamePaint = new SolidColorPaint(SpectrumChart.s_gray1),
            TextSize = 12,
            Padding = new LiveChartsCore.Drawing.Padding(5, 0, 15, 0),
            LabelsPaint = new SolidColorPaint(SpectrumChart.s_gray),
            SeparatorsPaint = new SolidColorPaint
            {
                Color = SpectrumChart.s_gray,
                StrokeThickness = 0.25f
            },
            ZeroPaint = new SolidColorPaint
            {
                Color = SpectrumChart.s_gray1,
                StrokeThickness = 2
            },
            TicksPaint = new SolidColorPaint
            {
                Color = SpectrumChart.s_gray,
                StrokeThickness = 1.5f
            },
            SubticksPaint = new SolidColorPaint
            {
                Color = SpectrumChart.s_gray,
                StrokeThickness = 1
            }
        };

        return tempAxis;
    }
}
