/*
 * Builds and refreshes two LiveCharts views of sweep data: a density heat map and a spectrum line
 * trace with a threshold line. PrepDensityMap fills a shared static matrix of ROWS_DENSITY
 * amplitude rows by COLS_DENSITY frequency columns with zeros and hides the axes. ShowDensityMap
 * is then called per sweep: it maps each condensed averaged amplitude to a row, fades every cell,
 * adds heat to a five-row band around each new value, and redraws through UpdateDensityMap.
 * PrepSpectrumTrace sets the frequency and dB axes, and UpdateSpectrumTrace replaces the chart's
 * series with the trace and a threshold line. Because the matrix and Counter_DensityUpdates are
 * static, all density charts share one map.
 */
using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Avalonia;
using LiveChartsCore.SkiaSharpView.Painting;
using SkiaSharp;
using System;
using System.Collections.Generic;
using Point = LiveChartsCore.Defaults.WeightedPoint;
using static FenraLia.Utilities.Support;
using FenraLia.Models;
using LiveChartsCore.Kernel.Sketches;
using FenraLia.Utilities;
using Avalonia.Controls.Shapes;
using FenraLia.RTLSDRUtils;
using LiveChartsCore.SkiaSharpView.Drawing;
using Avalonia.Media;

using LiveChartsCore.Drawing;
using Chart = FenraLia.Models.Chart;
namespace FenraLia.Utilities


{
    /// <summary>
    /// All members are static, so the class keeps no per-instance state and any caller can reach
    /// the shared density matrix.
    /// </summary>
    public class DensityChart
    {
        #region "STYLES"
        //--------------------------------------------
        // COLORS
        //--------------------------------------------
        private static readonly SKColor s_gray = new(195, 195, 195);
        /// <summary>
        /// s_gray1 is used for the trace chart's zero lines; its use as axis-name paint is replaced
        /// later in PrepSpectrumTrace.
        /// </summary>
        private static readonly SKColor s_gray1 = new(160, 160, 160);
        private static readonly SKColor s_gray2 = new(90, 90, 90);
        private static readonly SKColor s_dark3 = new(60, 60, 60);
        
        private static readonly SKColor s_crosshair = new(255, 171, 145);

        #endregion
        //--------------------------------------------
        private static int ROWS_DENSITY = 60;
        /// <summary>
        /// ShowDensityMap reads one mapped amplitude per column, so the condensed averaged
        /// amplitude list must hold at least this many entries. With fewer, indexing throws and the
        /// outer handler returns false; extra entries are ignored.
        /// </summary>
        private static int COLS_DENSITY = MyRtlSdr.CONDENSED_SIZE_LORES;
        /// <summary>
        /// Indexed as [row][column]: the row is an amplitude bin from 0 (lowest) upward and the
        /// column is a frequency bin. Cell values are heat weights that grow on hits and decay each
        /// sweep. The matrix stays empty until PrepDensityMap runs, so ShowDensityMap fails before
        /// that.
        /// </summary>
        static List<List<double>> s_aadDensityMatrix = new List<List<double>>();

        /// <summary>
        /// The clamp range spans 60 dB, one dB per row of the 60-row matrix. A value of -120 lands
        /// on row 0, before DensityYCorrection is applied.
        /// </summary>
        static int AMPLITUDE_UPPER = -60;
        static int AMPLITUDE_LOWER = -120;

        /// <summary>
        /// UpdateDensityMap swallows its first call and sets this to 1, so the chart is only drawn
        /// from the second call on. Because the field is public, resetting it to 0 skips the next
        /// draw.
        /// </summary>
        public static int Counter_DensityUpdates = 0;


        //--------------------------------------------
        public static bool PrepDensityMap(CartesianChart lvChart)
        {
            try
            {
                // Turning easing off makes each refresh replace the chart at once instead of
                // animating between heat maps.
                lvChart.EasingFunction = null;
                lvChart.Background = new SolidColorBrush(new Avalonia.Media.Color(255, 11, 11, 11), 1);

                // Clearing first means a repeated call resets the map to zeros instead of
                // appending more rows.
                s_aadDensityMatrix.Clear();
                for (int r = 0; r < ROWS_DENSITY; r++)
                {
                    List<double> by = new List<double>();
                    s_aadDensityMatrix.Add(by);
                }
                //--------------------------------------------
                for (int r = 0; r < ROWS_DENSITY; r++)
                {
                    for (int c = 0; c < COLS_DENSITY; c++)
                    {
                        s_aadDensityMatrix[r].Add(0);
                    }
                }

                //--------------------------------------------
                //CARTESIAN AXIS
                Axis cartesianAxisX = new()
                {

                    Name = "X-Axis",
                    NamePaint = new SolidColorPaint(SKColors.Transparent),
                    TextSize = 14,
                    Padding = new Padding(5, 0, 10, 0),
                    LabelsPaint = new SolidColorPaint(SKColors.Transparent),
                    SeparatorsPaint = new SolidColorPaint
                    {
                        Color = SKColors.Transparent,
                        StrokeThickness = 0.25f
                    },
                    ZeroPaint = new SolidColorPaint
                    {
                        Color = SKColors.Transparent,
                        StrokeThickness = 2f
                    },
                    TicksPaint = new SolidColorPaint
                    {
                        Color = SKColors.Transparent,
                        StrokeThickness = 1.5f
                    },
                    SubticksPaint = new SolidColorPaint
                    {
                        Color = SKColors.Transparent,
                        StrokeThickness = 1F
                    }
                };
               

                //--------------------------------------------
                //VERTICAL AXIS
                Axis cartesianAxisY = new()
                {
                    Name = "Y-Axis",
                    NamePaint = new SolidColorPaint(SKColors.Transparent),
                    TextSize = 0,
                    Padding = new Padding(5, 30, 15, 0),
                    LabelsPaint = new SolidColorPaint(SKColors.Transparent),
                    SeparatorsPaint = new SolidColorPaint
                    {
                        Color = SKColors.Transparent,
                        StrokeThickness = 0.25f
                    },
                    ZeroPaint = new SolidColorPaint
                    {
                        Color = SKColors.Transparent,
                        StrokeThickness = 2f
                    },
                    TicksPaint = new SolidColorPaint
                    {
                        Color = SKColors.Transparent,
                        StrokeThickness = 1.5f
                    },
                    SubticksPaint = new SolidColorPaint
                    {
                        Color = SKColors.Transparent,
                        StrokeThickness = 1F
                    }
                };
                //--------------------------------------------

                lvChart.XAxes = new List<Axis> { cartesianAxisX };
                // Every paint on both axes is transparent, so the heat cells fill the plot with no
                // visible labels, ticks or grid.
                lvChart.YAxes = new List<Axis> { cartesianAxisY };

                // On the very first use this call is swallowed by the Counter_DensityUpdates
                // guard. On later calls it draws the freshly zeroed matrix.
                UpdateDensityMap(lvChart);
            }
            catch (Exception ex)
            {
                // Any failure is logged with its file and line, and false tells the caller the
                // chart was not prepared.
                Support.MyException(__FILE__(), __LINE__(), ex.Message);
                return false;
            }
            return true;
        }
        //--------------------------------------------
        public static bool PrepSpectrumTrace(CartesianChart lvChart)
        {
            // The same dark background and disabled animation as the density map keep the two
            // charts visually consistent.
            lvChart.EasingFunction = null;
            lvChart.Background = new SolidColorBrush(new Avalonia.Media.Color(255, 11, 11, 11), 1);

            //--------------------------------------------
            //CARTESIAN AXIS
            Axis cartesianAxisX = new()
            {
                MinLimit = Settings.CurrentStartFreqMHz,
                MaxLimit = Settings.CurrentStopFreqMHz,
                Name = "Frequency (MHz)",
                NamePaint = new SolidColorPaint(s_gray1),
                TextSize = 12,
                Padding = new Padding(5, 15, 5, 5),
                LabelsPaint = new SolidColorPaint(s_gray),
                SeparatorsPaint = new SolidColorPaint
                {
                    Color = s_gray,
                    StrokeThickness = 0.25f
                },
                ZeroPaint = new SolidColorPaint
                {
                    Color = s_gray1,
                    StrokeThickness = 2f
                },
                TicksPaint = new SolidColorPaint
                {
                    Color = s_gray,
                    StrokeThickness = 1.5f
                },
                SubticksPaint = new SolidColorPaint
                {
                    Color = s_gray,
                    StrokeThickness = 1F
                }
            };
            //--------------------------------------------
            //VERTICAL AXIS
            Axis cartesianAxisY = new()
            {
                MinLimit = Subscan.Defaultscale_MinY,
                MaxLimit = Subscan.Defaultscale_MaxY,
                Name = "Signal Strength (dB)",
                NamePaint = new SolidColorPaint(s_gray1),
                TextSize = 12,
                Padding = new Padding(5, 0, 15, 0),
                LabelsPaint = new SolidColorPaint(s_gray),
                SeparatorsPaint = new SolidColorPaint
                {
                    Color = s_gray,
                    StrokeThickness = 0.25f
                },
                ZeroPaint = new SolidColorPaint
                {
                    Color = s_gray1,
                    StrokeThickness = 2f
                },
                TicksPaint = new SolidColorPaint
                {
                    Color = s_gray,
                    StrokeThickness = 1.5f
                },
                SubticksPaint = new SolidColorPaint
                {
                    Color = s_gray,
                    StrokeThickness = 1F
                }
            };
            //--------------------------------------------

            cartesianAxisX.NameTextSize = 14;
            // This replaces the NamePaint from the initializer, so the axis title is drawn in
            // s_gray with the Roboto font at size 14.
            cartesianAxisX.NamePaint = new SolidColorPaint
            {
                Color = s_gray,
                FontFamily = "Roboto",
                SKFontStyle = new SKFontStyle(SKFontStyleWeight.Normal, SKFontStyleWidth.Normal, SKFontStyleSlant.Upright)
            };

            cartesianAxisY.NameTextSize = 14;
            cartesianAxisY.NamePaint = new SolidColorPaint
            {
                Color = s_gray,
                FontFamily = "Roboto",
                SKFontStyle = new SKFontStyle(SKFontStyleWeight.Normal, SKFontStyleWidth.Normal, SKFontStyleSlant.Upright)
            };

            // The method has no exception handling, so a failure reading the settings propagates
            // to the caller. Otherwise it returns true.
            lvChart.XAxes = new List<Axis> { cartesianAxisX };
            lvChart.YAxes = new List<Axis> { cartesianAxisY };

            return true;
        }
        //--------------------------------------------
        public static bool ShowDensityMap(
            CartesianChart lvChart)
        {
            // area is sized to the condensed list, but the later loop indexes it by column up to
            // COLS_DENSITY.
            int n = Chart.listAmplitudesDBM_CondensedAveraged.Count;
            int iRow = 0;
            int iCol = 0;

            double[] area = new double[Chart.listAmplitudesDBM_CondensedAveraged.Count];

            try
            {
                // This checks the averaged trace list rather than the condensed one. When that
                // list is empty, the matrix is left untouched and nothing is redrawn.
                if (Chart.AveragedTraceAmplitudesDBM.Count == 0)
                {
                    return false;
                }

                for (int i = 0; i < n; i++)
                {
                    double bDB = (double)Settings.CurrentBaselineDB!;
                    try
                    {
                        bDB = Chart.listAmplitudesDBM_CondensedAveraged[i];
                    }
                    catch (Exception ex)
                    {
                        Support.MyException(__FILE__(), __LINE__(), ex.Message);
                        return false;
                    }
                    double bas = (double)Settings.CurrentBaselineDB!;
                    double top = (bas + 50)
                        ;
                    double DBM_MIN_REFERENCE = -120;
                    double DBM_MAX_REFERENCE = -60;
                    // This linear map sends the baseline to -120 and baseline+50 to -60, a scale
                    // of 60/50 = 1.2. For example, with a baseline of -30 and a reading of -5: (25
                    // × 60 / 50) - 120 = -90.
                    double dV_new = ((bDB - bas) * (DBM_MAX_REFERENCE - DBM_MIN_REFERENCE) / (top - bas)) + DBM_MIN_REFERENCE;
                    area[i] = dV_new;

                    // Readings outside the window are pinned to the edges. For example, with a
                    // baseline of -30, a reading of -40 maps to -132 and is stored as -120.
                    if (dV_new < AMPLITUDE_LOWER)
                    {
                        area[i] = AMPLITUDE_LOWER;
                    }
                    else if (dV_new > AMPLITUDE_UPPER)
                    {
                        area[i] = AMPLITUDE_UPPER;
                    }
                }


                //--------------------------------------------
                // fade some
                //--------------------------------------------
                for (int r = 0; r < ROWS_DENSITY; r++)
                { //Decay 
                    //--------------------------------------------
                    for (iCol = 0; iCol < COLS_DENSITY; iCol++)
                    { //Decay 
                        // Each call fades every cell by 2, floored at 0. A cell hit once (+8)
                        // returns to zero after four sweeps without new hits.
                        s_aadDensityMatrix[r][iCol] -= 2;
                        if (s_aadDensityMatrix[r][iCol] < 0)
                        {
                            s_aadDensityMatrix[r][iCol] = 0;
                        }
                    }
                }


                //--------------------------------------------
                // load in new points
                //--------------------------------------------
                for (iCol = 0; iCol < COLS_DENSITY; iCol++)
                {
                        //--------------------------------------------
                        int iiRow = (int)area[iCol];

                        // The cast truncates toward zero, so -90.7 becomes row value -90. These
                        // clamps repeat the range already applied when area was filled.
                        if (iiRow < AMPLITUDE_LOWER)
                        {
                            iiRow = AMPLITUDE_LOWER;
                        }
                        else if (iiRow > AMPLITUDE_UPPER)
                        {
                            iiRow = AMPLITUDE_UPPER;
                        }
                        //--------------------------------------------
                        double bas = (double)Settings.CurrentBaselineDB;
                        double top = (bas + 50)
                            ;

                        double DBM_MIN_REFERENCE = -120;
                        double DBM_MAX_REFERENCE = -60;

                        // The threshold is mapped with the same baseline formula so it can be
                        // compared with the mapped amplitudes. For example, a baseline of -30 and
                        // a threshold of -20 give (10 × 1.2) - 120 = -108. A column mapped to -90
                        // passes this test; one at -115 does not.
                        double dV_new = ((Settings.CurrentThresholdDBM.Value - bas) * (DBM_MAX_REFERENCE - DBM_MIN_REFERENCE) / (top - bas)) + DBM_MIN_REFERENCE;
                        //--------------------------------------------
                        if (iiRow >= dV_new)
                        {
                            // This shifts the -120..-60 range to rows 0..60 and adds the device's
                            // vertical correction. For example, -90 with no correction gives row
                            // 30.
                            iRow = iiRow - AMPLITUDE_LOWER + (int)Device.DensityYCorrection;

                            // The upper bound works out to 60, matching ROWS_DENSITY. A value
                            // clamped to -60 gives row 60 before correction and is skipped unless
                            // DensityYCorrection moves it lower.
                            if (iRow >= 0 && iRow < -1 * AMPLITUDE_UPPER)
                            {
                                int iiCol = iCol;

                                try
                                {
                                    // The centre row and up to two rows on each side get +8,
                                    // forming a five-row band. A cell hit every sweep gains a net
                                    // 6 per call, since it also loses 2 to the fade.
                                    s_aadDensityMatrix[iRow][iiCol] += 8;
                                }
                                catch (Exception ex)
                                {
                                    string sNo = $"*** ERROR: {ex.Message.ToString()}";
                                    Support.MyException(__FILE__(), __LINE__(), ex.Message);
                                    return false;
                                }

                                try
                                {
                                    // The edge checks drop neighbours that fall outside the
                                    // matrix, so near row 0 or row 59 the band is cut short
                                    // instead of throwing.
                                    if (iRow < ROWS_DENSITY - 2)
                                    {
                                        s_aadDensityMatrix[iRow + 2][iiCol] += 8;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    string sNo = $"*** ERROR: {ex.Message.ToString()}";
                                    Support.MyException(__FILE__(), __LINE__(), ex.Message);
                                    return false;
                                }

                                try
                                {
                                    if (iRow < ROWS_DENSITY - 1)
                                    {
                                        s_aadDensityMatrix[iRow + 1][iiCol] += 8;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    string sNo = $"*** ERROR: {ex.Message.ToString()}";
                                    Support.MyException(__FILE__(), __LINE__(), ex.Message);
                                    return false;
                                }

                                try
                                {
                                    if (iRow > 0)
                                    {
                                        s_aadDensityMatrix[iRow - 1][iiCol] += 8;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    string sNo = $"*** ERROR: {ex.Message.ToString()}";
                                    Support.MyException(__FILE__(), __LINE__(), ex.Message);
                                    return false;
                                }

                                try
                                {
                                    if (iRow > 1)
                                    {
                                        s_aadDensityMatrix[iRow - 2][iiCol] += 8;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    string sNo = $"*** ERROR: {ex.Message.ToString()}";
                                    Support.MyException(__FILE__(), __LINE__(), ex.Message);
                                    return false;
                                }
                            }
                        }
                }
                // The heat series is rebuilt only after all decay and new hits for this sweep have
                // been applied. Its own result is not checked.
                UpdateDensityMap(lvChart);
            }
            catch (Exception ex)
            {
                string sNo = $"*** ERROR: {ex.Message.ToString()}";
                Support.MyException(__FILE__(), __LINE__(), ex.Message);
                return false;
            }

            return true;
        }
        //--------------------------------------------
        private static bool UpdateDensityMap(CartesianChart lvChart)
        {
            // One weighted point per cell: 60 rows times COLS_DENSITY columns, filled row by row.
            Point[] pack = new Point[COLS_DENSITY * ROWS_DENSITY];
            int iRow = 0;
            int iCol = 0;
            int w = 0;
            int ptIndex = 0;

            try
            {
                // The first call only counts itself and returns false, leaving the chart without a
                // heat series.
                if (Counter_DensityUpdates == 0)
                {
                    Counter_DensityUpdates++;
                    return false;
                }

                lvChart.EasingFunction = null;

                // The six stops run from near-black for cold cells, through blue and green, to red
                // for the hottest. The series spreads them across the range of weights present.
                HeatSeries<Point> series = new()
                {
                    HeatMap = new[] {
                    SKColor.Parse("060606").AsLvcColor(),
                    SKColor.Parse("202a44").AsLvcColor(),
                    SKColor.Parse("0000ff").AsLvcColor(),
                    SKColor.Parse("00ff00").AsLvcColor(),
                    SKColor.Parse("fedb00").AsLvcColor(),
                    SKColor.Parse("ff0000").AsLvcColor()
                }
                };

                for (iRow = 0; iRow < ROWS_DENSITY; iRow++)
                {
                    for (int cc = 0; cc < COLS_DENSITY; cc++)
                    {
                        iCol = cc;
                        iRow = iRow;
                        // The weight is truncated to an integer. X is the column and Y is the row,
                        // so row 0 (the lowest amplitude) is drawn at the bottom.
                        w = (int)s_aadDensityMatrix[iRow][cc];

                        pack[ptIndex++] = (new Point(iCol, iRow, w));
                    }
                }
                series.Values = pack;
                // A negative padding lets neighbouring cells overlap slightly, so no background
                // shows between them.
                series.PointPadding = new LiveChartsCore.Drawing.Padding(-1);

                // The whole series is replaced on each redraw rather than updated in place.
                lvChart.Series = new HeatSeries<Point>[] { series };
            }
            catch (Exception ex)
            {
                string sNo = $"*** ERROR: {ex.Message}";
                Support.MyException(__FILE__(), __LINE__(), ex.Message);
                return false;
            }

            return true;
        }
        //-------------------------------------
        public static void UpdateSpectrumTrace(CartesianChart lvChart)
        {
            try
            {
                // With no averaged trace yet, the chart keeps whatever series it already shows.
                if (Chart.AveragedTraceAmplitudesDBM.Count == 0)
                {
                    return;
                }
                //--------------------------------------------
                //LINE
                LineSeries<ObservablePoint> lines = new();

                try
                {
                    // The point count comes from the frequency list, and the amplitude list is
                    // read at the same index. If the amplitude list is shorter, the inner catch
                    // returns quietly and the chart is not updated.
                    int numSweeps = Chart.listFreqsMHz_CondensedAveraged.Count;

                    ObservablePoint[] collection = new ObservablePoint[numSweeps];
                    try
                    {
                        //--------------------------------------------
                        //NOTE: This sweeps up the Condensed Sweep ARRAY list
                        for (int i = 0; i < numSweeps; ++i)
                        {
                            double dFreq = Chart.listFreqsMHz_CondensedAveraged[i];
                            double dValue = Chart.listAmplitudesDBM_CondensedAveraged[i];
                            collection[i] = new ObservablePoint(dFreq, dValue);
                        }
                    }
                    catch (Exception)
                    {
                        return;
                    }

                    lines.Values = collection;
                    // Fill and point markers are removed, so the trace is a plain one-pixel lime
                    // line.
                    lines.Fill = null;
                    lines.GeometryFill = null;
                    lines.GeometryStroke = null;

                    lines.Stroke = new SolidColorPaint(SKColors.Lime)
                    {
                        StrokeThickness = 1
                    };

                    // The tooltip shows the frequency with two decimals and the level with none.
                    // For example, 101.5 MHz at -42.3 dB reads "101.50, -42".
                    lines.YToolTipLabelFormatter =
                        (chartPoint) =>
                            $"{chartPoint.Coordinate.SecondaryValue.ToString("F2")}, {chartPoint.Coordinate.PrimaryValue.ToString("F0")}";
                }
                catch (Exception ex)
                {
                    Support.MyException(__FILE__(), __LINE__(), ex.Message);
                    return;
                }
                //--------------------------------------------
                //THRESHOLD LINE
                var thresholdSeries = new LineSeries<ObservablePoint>();

                try
                {
                    // Mode 0 draws the threshold across the current sweep range, while the three
                    // monitored modes use the monitored range. The int casts truncate, so 88.7 MHz
                    // becomes 88. Any other mode returns before the series are assigned, leaving
                    // the old ones on screen.
                    if ((int)Settings.CurrentScanMode == 0)
                    {
                        Charts.CreateThresholdLineSeries(ref thresholdSeries,
                            (int)Settings.CurrentStartFreqMHz, (int)Settings.CurrentStopFreqMHz);
                    }
                    else if (ScanMode.SmartFreqs == Settings.CurrentScanMode)
                    {
                        Charts.CreateThresholdLineSeries(ref thresholdSeries,
                            (int)Settings.MonitoredStartFreqMHz, (int)Settings.MonitoredStopFreqMHz);
                    }
                    else if (ScanMode.MonitoredFreqs == Settings.CurrentScanMode)
                    {
                        Charts.CreateThresholdLineSeries(ref thresholdSeries,
                            (int)Settings.MonitoredStartFreqMHz, (int)Settings.MonitoredStopFreqMHz);
                    }
                    else if (ScanMode.MonitoredBands == Settings.CurrentScanMode)
                    {
                        Charts.CreateThresholdLineSeries(ref thresholdSeries,
                            (int)Settings.MonitoredStartFreqMHz, (int)Settings.MonitoredStopFreqMHz);
                    }
                    else
                    {
                        //IGNORE
                        return;
                    }
                }
                catch (Exception ex)
                {
                    Support.MyException(__FILE__(), __LINE__(), ex.Message);
                    return;
                }
                // The trace and threshold line are installed together, replacing everything
                // previously on this chart.
                lvChart.Series = new ISeries[] { lines, thresholdSeries };

            }
            catch (Exception ex)
            {
                // Errors thrown outside the inner handlers are logged, and the chart keeps its
                // previous series.
                Support.MyException(__FILE__(), __LINE__(), ex.Message);
                return;
            }
        }
    }
}
