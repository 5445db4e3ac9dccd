/*
 * Draws a radio spectrum on a LiveCharts CartesianChart. PrepSpectrumTrace fixes the axis ranges
 * and styling, and UpdateSpectrumTrace can then be called repeatedly to replace the chart's
 * series. Each update copies every frequency/amplitude pair from Scan.GuiSubscans into one line
 * series while holding MyRtlSdr._subscanLock, then adds a threshold line whose span depends on
 * Settings.CurrentScanMode. Failures are passed to Support.MyException, and the method returns
 * without assigning new series, so the chart keeps its last trace.
 */
using LiveChartsCore;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Avalonia;
using LiveChartsCore.SkiaSharpView.Drawing.Geometries;
using LiveChartsCore.SkiaSharpView.Painting;
using System;
using System.Collections.Generic;
using FenraLia.Models;
using FenraLia.RTLSDRUtils;
using SkiaSharp;
using LiveChartsCore.Defaults;

namespace FenraLia.Utilities
{
    /// <summary>
    /// Stateless helper: every member is static, and the chart to draw on is passed in by the
    /// caller.
    /// </summary>
    public class MonitoredTrace
    {

        /// <summary>
        /// Shared grey palette for axis names, labels, separators and ticks.
        /// </summary>
        static readonly SKColor s_gray = new(195, 195, 195);
        static readonly SKColor s_gray1 = new(160, 160, 160);
        static readonly SKColor s_gray2 = new(90, 90, 90);
        static readonly SKColor s_dark3 = new(60, 60, 60);
        static readonly SKColor s_crosshair = new(255, 171, 145);

        private static int AMPLITUDE_UPPER = -60;
        private static int AMPLITUDE_LOWER = -120;






        /// <summary>
        /// Builds new X and Y axes and always returns true; calling it again replaces the chart's
        /// axes outright.
        /// </summary>
        public static bool PrepSpectrumTrace(CartesianChart lvChart, double dStartFreqMHz, double dStopFreqMHz)
        {
      
            // A null easing function turns off animated transitions, so each replaced series is
            // drawn at once.
            lvChart.EasingFunction = null;
            lvChart.Background = new Avalonia.Media.SolidColorBrush(new Avalonia.Media.Color(255, 11, 11, 11));

            // The X range is pinned to the requested span in MHz, which matches the FrequenciesMHz
            // values plotted by UpdateSpectrumTrace.
            Axis xAxis = new Axis
            {
                MinLimit = dStartFreqMHz,
                MaxLimit = dStopFreqMHz,
                Name = "Frequency (MHz)",
                NamePaint = new SolidColorPaint(s_gray1),
                TextSize = 12,
                Padding = new LiveChartsCore.Drawing.Padding(left: 5, top: 15, right: 5, bottom: 5),
                LabelsPaint = new SolidColorPaint(s_gray),
                SeparatorsPaint = new SolidColorPaint
                {
                    Color = s_gray,
                    StrokeThickness = 0.25f
                },
                ZeroPaint = new SolidColorPaint
                {
                    Color = s_gray1,
                    StrokeThickness = 2
                },
                TicksPaint = new SolidColorPaint
                {
                    Color = s_gray,
                    StrokeThickness = 1.5f,
                },
                SubticksPaint = new SolidColorPaint
                {
                    Color = s_gray,
                    StrokeThickness = 1,
                },
            };

            // The Y range starts from the Subscan default scale rather than from the data, so it
            // is not fitted to the amplitudes being drawn.
            Axis yAxis = new Axis
            {
                MinLimit = Models.Subscan.Defaultscale_MinY,
                MaxLimit = Models.Subscan.Defaultscale_MaxY,
                Name = "Signal Strength (dB)",
                NamePaint = new SolidColorPaint(s_gray1),
                TextSize = 12,
                Padding = new LiveChartsCore.Drawing.Padding(left: 5, top: 0, right: 15, bottom: 0),
                LabelsPaint = new SolidColorPaint(s_gray),
                SeparatorsPaint = new SolidColorPaint
                {
                    Color = s_gray,
                    StrokeThickness = 0.25f
                },
                ZeroPaint = new SolidColorPaint
                {
                    Color = s_gray1,
                    StrokeThickness = 2
                },
                TicksPaint = new SolidColorPaint
                {
                    Color = s_gray,
                    StrokeThickness = 1.5f,
                },
                SubticksPaint = new SolidColorPaint
                {
                    Color = s_gray,
                    StrokeThickness = 1,
                }
            };

            {
                // These assignments run after the initializers and override the NamePaint set
                // there, so both axis names end up in s_gray with the Roboto font instead of
                // s_gray1.
                xAxis.NameTextSize = yAxis.NameTextSize = 14;
                xAxis.NamePaint = new SolidColorPaint
                {
                    Color = s_gray,
                    FontFamily = "Roboto",
                    SKFontStyle = new SkiaSharp.SKFontStyle(
                        SkiaSharp.SKFontStyleWeight.Normal,
                        SkiaSharp.SKFontStyleWidth.Normal,
                        SkiaSharp.SKFontStyleSlant.Upright)
                };
                yAxis.NamePaint = new SolidColorPaint
                {
                    Color = s_gray,
                    FontFamily = "Roboto",
                    SKFontStyle = new SkiaSharp.SKFontStyle(
                        SkiaSharp.SKFontStyleWeight.Normal,
                        SkiaSharp.SKFontStyleWidth.Normal,
                        SkiaSharp.SKFontStyleSlant.Upright)
                };
            }

            // New single-axis lists replace whatever axes the chart had before.
            lvChart.XAxes = new List<Axis> { xAxis };
            lvChart.YAxes = new List<Axis> { yAxis };

            return true;
        }



        /// <summary>
        /// bShowEmpty draws only the threshold line, while the spectrum points are still gathered.
        /// </summary>
        public static void UpdateSpectrumTrace(CartesianChart lvChart, bool bShowEmpty = false)
        {
            try
            {
                ObservablePoint[] orPoints;
                LineSeries<ObservablePoint> loSpectrumTrace = new LineSeries<ObservablePoint>();

                try
                {

                    // The count pass and the copy pass must see the same subscans. A change
                    // between them could make the array too small or leave trailing null entries.
                    lock (MyRtlSdr._subscanLock)
                    {
                        // With no subscans, loSpectrumTrace keeps no Values but is still added to
                        // the chart when bShowEmpty is false.
                        if (Scan.GuiSubscans.Count > 0)

                        {
                            // Counting first lets the array be sized exactly. For example,
                            // subscans with 100 and 150 frequencies give 250 points, and iIndex
                            // runs from 0 to 249 across both.
                            int numberOfPoints = 0;
                            foreach (Subscan subscanIndex in Scan.GuiSubscans)
                            {
                                numberOfPoints += subscanIndex.FrequenciesMHz.Count; ;
                            }

                            orPoints = new ObservablePoint[numberOfPoints];
                            int iIndex = 0;
                            foreach (Subscan subscanIndex in Scan.GuiSubscans)
                            {
                                // AmplitudesDBM needs at least as many entries as FrequenciesMHz.
                                // A shorter list throws, and the catch below logs the error and
                                // returns.
                                for (int index = 0; index < subscanIndex.FrequenciesMHz.Count; index++)
                                {
                                    // add x and y axis points for each subscan
                                    orPoints[iIndex++] = new ObservablePoint(subscanIndex.FrequenciesMHz[index], subscanIndex.AmplitudesDBM[index]);

                                }

                            }

                            loSpectrumTrace.Values = orPoints;

                            // Clearing the fill and geometry paints leaves a bare line, with no
                            // area under it and no per-point markers.
                            loSpectrumTrace.Fill = null;
                            loSpectrumTrace.GeometryFill = null;
                            loSpectrumTrace.GeometryStroke = null;


                            // An alpha of 80 out of 255 makes the 1-pixel grey line
                            // semi-transparent.
                            loSpectrumTrace.Stroke = new SolidColorPaint(new SkiaSharp.SKColor(160, 160, 160, 80), 1);




                            // The tooltip shows X (frequency) to two decimals, then Y (amplitude)
                            // rounded. For example, 100.123456 MHz at -85.6 gives "100.12, -86".
                            loSpectrumTrace.YToolTipLabelFormatter =
                                (chartPoint) => chartPoint.Coordinate.SecondaryValue.ToString("F2") + ", " + chartPoint.Coordinate.PrimaryValue.ToString("F0");

                        }

                    }

                }
                catch (Exception ex)
                {
                    // Returning here leaves lvChart.Series untouched, so the previous trace stays
                    // on screen.
                    Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message);
                    return;
                }

                // below threshold
                LineSeries<ObservablePoint> loThresholdTrace = new LineSeries<ObservablePoint>();
                try
                {
                    // Full-band mode spans the current scan range. The other modes span the
                    // monitored range with one extra MHz at the top, so 88 to 108 becomes 88 to
                    // 109. A null setting throws on the int cast, which the catch below handles.
                    switch (Settings.CurrentScanMode)
                    {
                        case ScanMode.FullBand:
                            Charts.CreateThresholdLineSeries(ref loThresholdTrace, (int)Settings.CurrentStartFreqMHz!, (int)Settings.CurrentStopFreqMHz!);
                            break;
                        case ScanMode.SmartFreqs:
                            Charts.CreateThresholdLineSeries(ref loThresholdTrace, (int)Settings.MonitoredStartFreqMHz!, (int)Settings.MonitoredStopFreqMHz! + 1);
                            break;
                        case ScanMode.MonitoredFreqs:
                            Charts.CreateThresholdLineSeries(ref loThresholdTrace, (int)Settings.MonitoredStartFreqMHz!, (int)Settings.MonitoredStopFreqMHz! + 1);
                            break;
                        case ScanMode.MonitoredBands:
                            Charts.CreateThresholdLineSeries(ref loThresholdTrace, (int)Settings.MonitoredStartFreqMHz!, (int)Settings.MonitoredStopFreqMHz! + 1);
                            break;
                        // An unlisted scan mode returns without replacing the series.
                        default:
                            return;
                    }

                }
                catch (Exception ex)
                {
                    Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message);
                    return;
                }


                // The threshold series is the only one assigned in this branch.
                if (bShowEmpty)
                {
                    // If we aren't showing the spectrum trace then we need to add blank objects so that
                    // the chart has something to initialize itself with
                    lvChart.Series = new ISeries[]
                   
                    {
                        loThresholdTrace
                    };
                }
                else
                {
                    // Both series are assigned together in one new array, replacing everything
                    // previously on the chart.
                    lvChart.Series = new ISeries[]
                   
                    {
                        loSpectrumTrace,
                        loThresholdTrace
                   
                    };


                }


            }
            catch (Exception ex)
            {
                // Catches anything thrown outside the inner blocks, including while the Series
                // property is being assigned.
                Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message);
                return;
            }

            return;

        }
    }
}
