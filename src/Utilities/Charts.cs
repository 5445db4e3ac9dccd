/*
 * Builds and refreshes LiveCharts views for an Avalonia UI: a one-row horizontal level gauge
 * colored against the current dBm threshold, a rolling dot timeline, and styled series for
 * monitored frequencies and a threshold line. The gauge and timeline methods replace a chart's
 * axes and series outright. The frequency and threshold-line methods instead fill series objects
 * the caller passes in. The timeline needs CreateTimecourse to run before UpdateTimecourse,
 * because the update expects exactly the two scatter series it builds, each backed by an
 * ObservableCollection<WeightedPoint>. Every method reads Settings.CurrentThresholdDBM at call
 * time, and the timeline is capped by s_iMAX_TIMECOURSE_DOTS.
 */
using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.Measure;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Avalonia;
using LiveChartsCore.SkiaSharpView.Painting;
using LiveChartsCore.SkiaSharpView.Painting.Effects;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FenraLia.Models;
using static FenraLia.Models.Monitored;

namespace FenraLia.Utilities
{
    /// <summary>
    /// Methods with a try block report exceptions through Support.MyException and return false.
    /// ShowHorizontalMonitoredFreq and CreateTimecourse have no such block, so any exception
    /// reaches the caller, and they return true whenever they finish.
    /// </summary>
    public class Charts
    {
        //====================================================================================
        public static bool ShowHorizontalMonitoredFreq(CartesianChart lvChart, double dValue, double dMinValue, double dMaxValue)
        {
            //--------------------------------------------
            double dCheckValue = dValue - dMinValue; //<- adjust scale for plot 0 point

            //-----------------------------------------------
            double maxX = Math.Abs(dMaxValue);
            // Both limits are taken as magnitudes for the axis below, which runs from maxX up to
            // minX. With dMinValue -120 and dMaxValue 0 the axis spans 0 to 120, and a reading of
            // -80 becomes a bar of length 40 after the shift above.
            double minX = Math.Abs(dMinValue);

            //-------------------------------------------
            const int iArraySize = 1;
            // Each series holds a single value because the gauge draws one row. Both rows set
            // IgnoresBarPosition, so they are drawn over each other rather than stacked.
            double[] doArrayInverted = new double[iArraySize];
            double[] doArrayNormal = new double[iArraySize];

            // The second bar is always minX long, which in the example above equals the full 0 to
            // 120 span, so it is drawn as a full-width band behind the level bar.
            doArrayInverted[0] = minX;
            // The level bar's length is the reading measured from dMinValue, not the raw dBm
            // value.
            doArrayNormal[0] = dCheckValue;

            //----------------------------------------No spectrum
            if (dValue < (double)-120)
            {
                //----------------------------------------
                var lineSeries_Spectrum = new RowSeries<double>
                {
                    IsHoverable = false,
                    Values = doArrayNormal,
                    Stroke = null,
                    Fill = new SolidColorPaint
                    {
                        Color = new SKColor(30, 30, 30, 30),
                        StrokeThickness = 10,
                        PathEffect = null  // Remove dots pattern from the line
                    },
                    IgnoresBarPosition = true
                };

                //----------------------------------------
                var lineSeries_SpectrumVertical = new RowSeries<double>
                {
                    IsHoverable = false,

                    Values = doArrayInverted,
                    Stroke = null,
                    Fill = new SolidColorPaint
                    {
                        Color = new SKColor(30, 30, 30, 30),
                        StrokeThickness = 10,
                        PathEffect = null  // Remove dots pattern from the line
                    },
                    IgnoresBarPosition = true
                };

                //---------------------------------Override with exception  
                lineSeries_Spectrum.Stroke = new SolidColorPaint(SKColors.Transparent, 5)
                {
                    PathEffect = null  // Remove dots pattern from the line
                };

                //---------------------------------
                lineSeries_SpectrumVertical.IgnoresBarPosition = true;

                //-----------------------------------------
                Axis xAxis = new Axis
                {
                    MinLimit = maxX,  // Define the limits for x-axis
                    MaxLimit = minX   // Define the limits for x-axis
                };

                //--------------------------------------
                Axis yAxis = new Axis
                {
                    IsVisible = false, // Set IsVisible to false for y-axis
                };

                //-------------------------------------
                lvChart.XAxes = new List<Axis>
                {
                    xAxis
                };

                //-------------------------------------
                lvChart.YAxes = new List<Axis>
                {
                    yAxis,
                };

                //-------------------------------------
                lvChart.Tooltip = null;
                // In this branch the reading is below -120, and the level bar's stroke is
                // transparent, leaving only the translucent fill. The three branches build the
                // same axes, fill and series and differ only in that stroke color. Each call
                // rebuilds everything from scratch rather than editing the chart's existing
                // series.
                lvChart.ZoomMode = ZoomAndPanMode.None;

                //-------------------------------------
                lvChart.Series = new RowSeries<double>[]
                {
                    lineSeries_Spectrum,
                    lineSeries_SpectrumVertical
                };
            }

            //--------------------------------------------------We have spectrum
            else
            {
                //--------------within threshold
                if (dValue <= Settings.CurrentThresholdDBM)
                {
                    //-----------------------------------------
                    var lineSeries_Spectrum = new RowSeries<double>
                    {
                        IsHoverable = false,

                        Values = doArrayNormal,
                        Stroke = null,
                        Fill = new SolidColorPaint
                        {
                            Color = new SKColor(30, 30, 30, 30),
                            StrokeThickness = 10,
                            PathEffect = null  // Remove dots pattern from the line
                        },

                        IgnoresBarPosition = true
                    };

                    //-----------------------------------------
                    var lineSeries_SpectrumVertical = new RowSeries<double>
                    {
                        IsHoverable = false,

                        Values = doArrayInverted,
                        Stroke = null,
                        Fill = new SolidColorPaint
                        {
                            Color = new SKColor(30, 30, 30, 30),
                            StrokeThickness = 10,
                            PathEffect = null  // Remove dots pattern from the line
                        },

                        IgnoresBarPosition = true
                    };


                    //---------------------------------Override with exception
                    lineSeries_Spectrum.Stroke = new SolidColorPaint(SKColors.Green, 5)
                    {
                        PathEffect = null  // Remove dots pattern from the line
                    };
                    

                    //---------------------------------
                    lineSeries_SpectrumVertical.IgnoresBarPosition = true;
                    

                    //-----------------------------
                    Axis xAxis = new Axis
                    {
                        MinLimit = maxX,  // Define the limits for x-axis
                        MaxLimit = minX   // Define the limits for x-axis
                    };

                    //-----------------------------
                    Axis yAxis = new Axis
                    {
                        IsVisible = false, // Set IsVisible to false for y-axis
                    };

                    //------------------------------
                    lvChart.XAxes = new List<Axis>
                {
                    xAxis
                };

                    //------------------------------
                    lvChart.YAxes = new List<Axis>
                {
                    yAxis,
                };

                    //------------------------------
                    lvChart.Tooltip = null;
                    // Reached for readings from -120 up to and including
                    // Settings.CurrentThresholdDBM, e.g. -90 with a threshold of -70. The level
                    // bar gets a green outline 5 wide.
                    lvChart.ZoomMode = ZoomAndPanMode.None;

                    //------------------------------
                    lvChart.Series = new RowSeries<double>[]
                    {
                        lineSeries_Spectrum,
                        lineSeries_SpectrumVertical
                    };
                }

                //-----------------------------outside threshold
                else
                {
                    //-----------------------------------------Note: Two RowSeries else it is not centered properly
                    var lineSeries_Spectrum = new RowSeries<double>()
                    {
                        IsHoverable = false,

                        Values = doArrayNormal,
                        Stroke = null,
                        Fill = new SolidColorPaint
                        {
                            Color = new SKColor(30, 30, 30, 30),
                            StrokeThickness = 10,
                            PathEffect = null  // Remove dots pattern from the line
                        },

                        IgnoresBarPosition = true
                    };

                    //-----------------------------------------Note: Two RowSeries else it is not centered properly
                    var lineSeries_SpectrumVertical = new RowSeries<double>()
                    {
                        IsHoverable = false,

                        Values = doArrayInverted,
                        Fill = new SolidColorPaint
                        {
                            Color = new SKColor(30, 30, 30, 30),
                            StrokeThickness = 10,
                            PathEffect = null  // Remove dots pattern from the line
                        },

                        IgnoresBarPosition = true
                    };


                    //---------------------------------Override with exception
                    lineSeries_Spectrum.Stroke = new SolidColorPaint(SKColors.Red, 5)
                    {
                        PathEffect = null  // Remove dots pattern from the line
                    };


                    //---------------------------------
                    lineSeries_SpectrumVertical.IgnoresBarPosition = true;


                    //-----------------------------
                    Axis xAxis = new Axis
                    {
                        MinLimit = maxX,  // Define the limits for x-axis
                        MaxLimit = minX   // Define the limits for x-axis
                    };

                    //-----------------------------
                    Axis yAxis = new Axis
                    {
                        IsVisible = false, // Set IsVisible to false for y-axis
                    };

                    //------------------------------
                    lvChart.XAxes = new List<Axis>
                    {
                        xAxis
                    };

                    //------------------------------
                    lvChart.YAxes = new List<Axis>
                    {
                        yAxis,
                    };

                    //------------------------------
                    lvChart.Tooltip = null;
                    // Reached for readings above the threshold, e.g. -50 against a threshold of
                    // -70, and the level bar gets a red outline. The method returns true in all
                    // three branches, so its result does not tell which color was chosen.
                    lvChart.ZoomMode = ZoomAndPanMode.None;

                    //------------------------------
                    lvChart.Series = new RowSeries<double>[]
                    {
                        lineSeries_Spectrum,
                        lineSeries_SpectrumVertical
                    };
                }
            }

            //-------------------------------
            return true;
        }
        //====================================================================================
        public static bool UpdateTimecourse(CartesianChart lvChart, double dValueAmplitude)
        {
            // Appends one dot per reading to the two scatter series made by CreateTimecourse. Once
            // the total count reaches s_iMAX_TIMECOURSE_DOTS after an append, it drops the oldest
            // dot, so a full timeline settles at 99 dots between calls. It then slides the hidden
            // X axis to follow the data.
            try
            {
                //-------------------
                double dValue = dValueAmplitude;

                //-------------------
                int iSize = lvChart.Series.Count();

                //----------------
                if (iSize != 2)
                {
                    // Any other series count means the chart was not set up by CreateTimecourse,
                    // so the reading is dropped and false is returned before anything is changed.
                    return false;
                }

                //-------------------
                ISeries iSeriesInside = lvChart.Series.ElementAt(0);
                // Index 0 is the above-threshold series and index 1 the at-or-below series, the
                // order CreateTimecourse assigns. Reordering the chart's series would file
                // readings under the wrong color.
                ISeries iSeriesOutside = lvChart.Series.ElementAt(1);

                //-------------------
                double dInsideMInX = Support.DotSeries_GetMinX(iSeriesInside);
                // The maxima decide where the new dot goes, so the timeline's X position keeps
                // counting across both series together.
                double dInsideMaxX = Support.DotSeries_GetMaxX(iSeriesInside);
                // The minimums are read before the append and serve below to find which series
                // holds the oldest dot.
                double dOutsideMInX = Support.DotSeries_GetMinX(iSeriesOutside);
                double dOutsideMaxX = Support.DotSeries_GetMaxX(iSeriesOutside);

                //-------------------
                LiveChartsCore.Defaults.WeightedPoint wpNow = new WeightedPoint();
                // The new dot goes one step right of the furthest dot in either series, e.g.
                // maxima 41 and 42 place it at 43. Because X only grows, index 0 of each
                // collection is that series' oldest dot, which is what the RemoveAt(0) calls below
                // rely on.
                wpNow.X = Math.Max(dInsideMaxX, dOutsideMaxX) + 1;
                // Y stays 0 so all dots sit on one line inside the fixed -1 to 1 Y range. Weight
                // 10 matches the dot made by CreateTimecourse.
                wpNow.Y = 0;
                wpNow.Weight = 10;

                //-------------------
                if (dValue > Settings.CurrentThresholdDBM)
                {
                    ((ObservableCollection<WeightedPoint>)iSeriesInside.Values).Add(wpNow);
                }
                else
                {
                    ((ObservableCollection<WeightedPoint>)iSeriesOutside.Values).Add(wpNow);
                }

                //-------------------
                int iCountValuesIn = ((ObservableCollection<WeightedPoint>)iSeriesInside.Values).Count();
                // The counts are taken after the append but before any removal. That same total
                // drives both the trimming and the axis choice further down.
                int iCountValuesOut = ((ObservableCollection<WeightedPoint>)iSeriesOutside.Values).Count();

                //-------------------
                if ((iCountValuesIn + iCountValuesOut) >= s_iMAX_TIMECOURSE_DOTS)
                {
                    // Only a series whose minimum is zero or more takes part in the comparison.
                    // When both qualify, the dot removed is the first of whichever series starts
                    // earlier, and a tie goes to the above-threshold series.
                    if ((dInsideMInX >= 0) && (dOutsideMInX >= 0))
                    {
                        // E.g. inside starting at 12 and outside at 10: 12 <= 10 fails, so the
                        // outside series loses its dot at X 10.
                        if (dInsideMInX <= dOutsideMInX)
                        {
                            ((ObservableCollection<WeightedPoint>)iSeriesInside.Values).RemoveAt(0);
                        }
                        else
                        {
                            ((ObservableCollection<WeightedPoint>)iSeriesOutside.Values).RemoveAt(0);
                        }
                    }
                    else if (dInsideMInX >= 0)
                    {
                        ((ObservableCollection<WeightedPoint>)iSeriesInside.Values).RemoveAt(0);
                    }
                    else if (dOutsideMInX >= 0)
                    {
                        ((ObservableCollection<WeightedPoint>)iSeriesOutside.Values).RemoveAt(0);
                    }
                }

                //---------------------------
                dInsideMInX = Support.DotSeries_GetMinX(iSeriesInside);
                // The minimums are read again because the removal may have moved the left edge of
                // the data.
                dOutsideMInX = Support.DotSeries_GetMinX(iSeriesOutside);

                //-------------------
                double dAxisMin = -1;
                // This initial value is replaced further down by dAxisMin plus the dot cap.
                double dAxisMax = -1;

                //-------------------
                if ((dInsideMInX >= 0) && (dOutsideMInX >= 0))
                {
                    // The window starts at the earlier of the two first dots, e.g. Math.Min(55,
                    // 57) gives 55. If neither minimum is zero or more, dAxisMin keeps its -1
                    // fallback.
                    dAxisMin = Math.Min(dInsideMInX, dOutsideMInX);
                }
                else if (dInsideMInX >= 0)
                {
                    // Only this series has a usable minimum, so its first dot alone sets the
                    // window start; the branch below does the same for the other series.
                    dAxisMin = dInsideMInX;
                }
                else if (dOutsideMInX >= 0)
                {
                    dAxisMin = dOutsideMInX;
                }

                //---------------------------
                dAxisMax = (dAxisMin + s_iMAX_TIMECOURSE_DOTS);

                //-------------------
                if ((iCountValuesIn + iCountValuesOut) >= s_iMAX_TIMECOURSE_DOTS)
                {
                    //-----------
                    dAxisMin = dAxisMin + 0.5;
                }
                else
                {
                    //-----------
                    dAxisMin = -1;
                }

                //-------------------
                Axis xAxis = new Axis
                {
                    MinLimit = dAxisMin,
                    MaxLimit = dAxisMax,
                };

                //-------------------
                Axis yAxis = new Axis
                {
                    MinLimit = -1,
                    MaxLimit = 1,
                };

                //-------------------
                xAxis.IsVisible = false;
                // The right limit is the window start plus 100, computed before the half-step
                // shift. A full timeline starting at 55 therefore shows 55.5 to 155. Before the
                // cap is reached, the left limit is reset to -1, so a timeline whose first dot is
                // at 0 keeps the -1 to 100 window CreateTimecourse sets.
                yAxis.IsVisible = false;

                //-------------------
                lvChart.XAxes = new List<Axis> { xAxis };
                // The axes are replaced with new objects on each call rather than having their
                // limits edited, and both stay hidden so only the dots show.
                lvChart.YAxes = new List<Axis> { yAxis };

                //-------------------
                lvChart.Series = new ISeries[]
                    {
                        iSeriesInside,
                        iSeriesOutside
                    };
            }
            //--------------------------
            catch (Exception ex)
            {
                // Reached for instance when a series' Values is not an
                // ObservableCollection<WeightedPoint>, since the casts then throw
                // InvalidCastException. An append or removal done before the throw is not undone.
                Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message);
                return false;
            }

            //-------------------------
            return true;
        }
        //====================================================================================
        public static bool CreateTimecourse(CartesianChart lvChart, double dValueAmplitude)
        {
            //-------------------------
            double dNow = (double)dValueAmplitude;

            //-------------------------
            ObservableCollection<WeightedPoint> val_amplitude_inside = new ObservableCollection<WeightedPoint>();
            // Builds the two-series timeline that UpdateTimecourse extends: index 0 holds readings
            // above the threshold in orange-red, and index 1 holds readings at or below it in
            // green. Observable collections let the later adds and removals reach the chart
            // without replacing Values.
            ObservableCollection<WeightedPoint> val_amplitude_outside = new ObservableCollection<WeightedPoint>();

            //-------------------------
            WeightedPoint wpNow = new WeightedPoint();
            // The first reading sits at X 0, the left end of the initial window.
            wpNow.X = 0;
            wpNow.Y = 0;
            wpNow.Weight = 10;

            //-------------------------
            if (dNow <= Settings.CurrentThresholdDBM)
            {
                // A reading exactly at the threshold counts as at-or-below, the same split
                // UpdateTimecourse makes with its greater-than test.
                val_amplitude_outside.Add(wpNow);

            }
            else
            {
                val_amplitude_inside.Add(wpNow);
            }

            //----------------------Add initial dot as orange-red colored dot
            var dotSeries_Inside = new ScatterSeries<WeightedPoint>
            {
                Values = val_amplitude_inside,
                GeometrySize = 10,
                MinGeometrySize = 10,
                Fill = new SolidColorPaint(SKColors.OrangeRed),
                IsHoverable = false,
            };

            //----------------------Add initial dot as green colored dot
            var dotSeries_Outside = new ScatterSeries<WeightedPoint>
            {
                Values = val_amplitude_outside,
                GeometrySize = 10,
                MinGeometrySize = 10,
                Fill = new SolidColorPaint(SKColors.Green),
                IsHoverable = false,
            };

            //------------------
            Axis xAxis = new Axis
            {
                MinLimit = -1,
                MaxLimit = 100,
            };

            //------------------
            Axis yAxis = new Axis
            {
                MinLimit = -1,
                MaxLimit = 1,
            };

            //------------------
            xAxis.IsVisible = false;
            // The X window from -1 to 100 leaves room for the 100-dot cap before UpdateTimecourse
            // starts sliding it. Both axes are hidden.
            yAxis.IsVisible = false;

            //------------------
            lvChart.XAxes = new List<Axis> { xAxis };
            lvChart.YAxes = new List<Axis> { yAxis };

            //------------------
            lvChart.Tooltip = null;
            // With tooltip and zoom off, the user cannot pan the timeline away from the window
            // this code controls.
            lvChart.ZoomMode = LiveChartsCore.Measure.ZoomAndPanMode.None;

            //------------------
            lvChart.Series = new ISeries[]
            {
                dotSeries_Inside,
                dotSeries_Outside
            };

            // Always true, since nothing here is caught.
            return true;
        }
        //====================================================================================
        public static bool CreateFrequencySetCollectionSeriesPoints(ref ScatterSeries<WeightedPoint> dotSeries_Strictest, ref ScatterSeries<WeightedPoint> dotSeries_Moderate, ref ScatterSeries<WeightedPoint> dotSeries_Lenient)
        {
            //---------------------
            try
            {
                //--------------------
                ObservableCollection<WeightedPoint> strictestValues = new ObservableCollection<WeightedPoint>();
                // Fills the three caller-supplied scatter series with one dot per monitored
                // frequency. Each dot is placed at its frequency on X and the current threshold on
                // Y, the same height as the line CreateThresholdLineSeries builds.
                ObservableCollection<WeightedPoint> moderateValues = new ObservableCollection<WeightedPoint>();
                ObservableCollection<WeightedPoint> lenientValues = new ObservableCollection<WeightedPoint>();

                //--------------------
                foreach (double dValue in MonitoredFreqsMHz)
                {
                    //---------------
                    double dFreqMHz = (double)dValue;
                    // Y is the threshold rather than a measured power, so a changed
                    // Settings.CurrentThresholdDBM shows only after this method runs again.
                    double? maxPower = Settings.CurrentThresholdDBM;
                    int? weight = 10;

                    //---------------
                    Stringency s = Support.GetStringency(dValue.ToString());

                    //---------------
                    switch (s)
                    {
                        //------------
                        case Stringency.Strictest:
                            {
                                // The stringency lookup receives the frequency's default
                                // ToString() text, which follows the current culture's number
                                // format, so a decimal frequency may be written with a comma under
                                // some cultures.
                                strictestValues.Add(new WeightedPoint(dFreqMHz, maxPower, weight));
                                break;
                            }
                        //------------
                        case Stringency.Moderate:
                            {
                                moderateValues.Add(new WeightedPoint(dFreqMHz, maxPower, weight));
                                break;
                            }
                        //------------
                        case Stringency.Lenient:
                            {
                                lenientValues.Add(new WeightedPoint(dFreqMHz, maxPower, weight));
                                break;
                            }
                        //------------
                        default:
                            {
                                // A stringency not matched above is filed with the lenient dots,
                                // so every frequency lands in exactly one of the three
                                // collections.
                                lenientValues.Add(new WeightedPoint(dFreqMHz, maxPower, weight));
                                break;
                            }
                    }
                }

                //--------------------
                if (Settings.IsStrictestChecked)
                {
                    // An unchecked class gets null Values instead of an empty collection. Its
                    // styling is still applied below, but it draws no dots.
                    dotSeries_Strictest.Values = strictestValues;
                }
                else
                {
                    dotSeries_Strictest.Values = null;
                }

                //--------------------
                dotSeries_Strictest.MinGeometrySize = 6;
                // All three classes use size 6 and are told apart only by color.
                dotSeries_Strictest.GeometrySize = 6;
                dotSeries_Strictest.Stroke = new SolidColorPaint() { Color = SKColors.OrangeRed, StrokeThickness = 1 }; //<- red
                dotSeries_Strictest.Fill = new SolidColorPaint(SKColors.OrangeRed);


                //--------------------
                if (Settings.IsModerateChecked)
                {
                    dotSeries_Moderate.Values = moderateValues;

                }
                else
                {
                    dotSeries_Moderate.Values = null;
                }

                //--------------------
                dotSeries_Moderate.MinGeometrySize = 6;
                dotSeries_Moderate.GeometrySize = 6;
                dotSeries_Moderate.Stroke = new SolidColorPaint() { Color = SKColors.DodgerBlue, StrokeThickness = 1 }; //<- lightblue
                dotSeries_Moderate.Fill = new SolidColorPaint(SKColors.DodgerBlue);


                //--------------------
                if (Settings.IsLenientChecked)
                {
                    dotSeries_Lenient.Values = lenientValues;
                }
                else
                {
                    dotSeries_Lenient.Values = null;
                }


                //--------------------
                dotSeries_Lenient.MinGeometrySize = 6;
                dotSeries_Lenient.GeometrySize = 6;
                dotSeries_Lenient.Stroke = new SolidColorPaint() { Color = SKColors.LightGreen, StrokeThickness = 1 }; //<- lightgreen
                dotSeries_Lenient.Fill = new SolidColorPaint(SKColors.LightGreen);

            }
            //----------------------
            catch (Exception ex)
            {
                Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message);
                return false;
            }

            //---------------------
            return true;
        }
        //====================================================================================
        public static bool CreateThresholdLineSeries(ref LineSeries<ObservablePoint> lineSeries_Threshold, int iMinLimitX, int iMaxLimitX)
        {
            // Turns the caller's line series into a horizontal segment at the current threshold
            // from iMinLimitX to iMaxLimitX. E.g. limits 400 and 500 with a threshold of -70 give
            // the points (400, -70) and (500, -70).
            try
            {
                //-----------------
                lineSeries_Threshold.Values = new ObservablePoint[]
                {
                            new ObservablePoint(iMinLimitX,Settings.CurrentThresholdDBM),
                            new ObservablePoint(iMaxLimitX,Settings.CurrentThresholdDBM)
                };
                // With no area fill and markers of size zero without paint, only the line itself
                // is drawn. LineSmoothness 0 keeps the two points joined by a straight segment.
                lineSeries_Threshold.Fill = null;
                lineSeries_Threshold.GeometryFill = null;
                lineSeries_Threshold.GeometryStroke = null;
                lineSeries_Threshold.GeometrySize = 0;
                lineSeries_Threshold.LineSmoothness = 0;
                lineSeries_Threshold.Stroke = new SolidColorPaint(SKColors.Yellow) { StrokeThickness = 0.5f };
            }
            //----------------------
            catch (Exception ex)
            {
                // Reached for instance when the passed series is null; the error is reported and
                // false returned.
                Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message);
                return false;
            }

            //---------------------
            return true;
        }
        //====================================================================================
        public static bool CreateFrequencySetCollectionSeriesBars(ref ColumnSeries<ObservablePoint> barSeries_Strictest, ref ColumnSeries<ObservablePoint> barSeries_Moderate, ref ColumnSeries<ObservablePoint> barSeries_Lenient)
        {
            //---------------------
            try
            {
                //--------------------
                ObservableCollection<ObservablePoint> dCollect_Strictest = new ObservableCollection<ObservablePoint>();
                // Uses the same stringency partition as CreateFrequencySetCollectionSeriesPoints,
                // but builds column series of plain points with no weight. Each bar's value is the
                // current threshold at its frequency.
                ObservableCollection<ObservablePoint> dCollect_Moderate = new ObservableCollection<ObservablePoint>();
                ObservableCollection<ObservablePoint> dCollect_Lenient = new ObservableCollection<ObservablePoint>();

                //--------------------
                foreach (double dValue in MonitoredFreqsMHz)
                {
                    //---------------
                    double dFreqMHz = dValue;
                    double? maxPower = Settings.CurrentThresholdDBM;

                    //---------------
                    Stringency s = Support.GetStringency(dValue.ToString());

                    //---------------
                    switch (s)
                    {
                        //------------
                        case Stringency.Strictest:
                            {
                                dCollect_Strictest.Add(new ObservablePoint(dFreqMHz, maxPower));
                                break;
                            }
                        //------------
                        case Stringency.Moderate:
                            {
                                dCollect_Moderate.Add(new ObservablePoint(dFreqMHz, maxPower));
                                break;
                            }
                        //------------
                        case Stringency.Lenient:
                            {
                                dCollect_Lenient.Add(new ObservablePoint(dFreqMHz, maxPower));
                                break;
                            }
                        //------------
                        default:
                            {
                                dCollect_Lenient.Add(new ObservablePoint(dFreqMHz, maxPower));
                                break;
                            }
                    }
                }

                //--------------------
                if (Settings.IsStrictestChecked)
                {
                    // Unchecked classes get null Values, as in the dot version, so their bars are
                    // not drawn.
                    barSeries_Strictest.Values = dCollect_Strictest;
                }
                else
                {
                    barSeries_Strictest.Values = null;
                }

                //--------------------
                barSeries_Strictest.Stroke = new SolidColorPaint() { Color = SKColors.OrangeRed, StrokeThickness = 1 }; //<- red
                barSeries_Strictest.Fill = new SolidColorPaint(SKColors.OrangeRed);
                // ScalesYAt 1 binds these bars to the Y axis at index 1 of the chart's YAxes, not
                // the first one.
                barSeries_Strictest.ScalesYAt = 1;

                //--------------------
                if (Settings.IsModerateChecked)
                {
                    barSeries_Moderate.Values = dCollect_Moderate;

                }
                else
                {
                    barSeries_Moderate.Values = null;
                }

                //--------------------
                barSeries_Moderate.Stroke = new SolidColorPaint() { Color = SKColors.DodgerBlue, StrokeThickness = 1 }; //<- lightblue
                barSeries_Moderate.Fill = new SolidColorPaint(SKColors.DodgerBlue);
                barSeries_Moderate.ScalesYAt = 1;

                //--------------------
                if (Settings.IsLenientChecked)
                {
                    barSeries_Lenient.Values = dCollect_Lenient;
                }
                else
                {
                    barSeries_Lenient.Values = null;
                }


                //--------------------
                barSeries_Lenient.Stroke = new SolidColorPaint() { Color = SKColors.LightGreen, StrokeThickness = 1 }; //<- lightgreen
                // Lenient bars keep only their light-green outline with no fill, unlike the filled
                // strictest and moderate bars.
                barSeries_Lenient.Fill = null;
                barSeries_Lenient.ScalesYAt = 1;

            }
            //----------------------
            catch (Exception ex)
            {
                // Any failure while building or styling the bars is reported, and false is
                // returned. Series already changed keep those changes.
                Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message);
                return false;
            }

            //---------------------
            return true;
        }
        //====================================================================================
        private static int s_iMAX_TIMECOURSE_DOTS = 100;
    }
}
