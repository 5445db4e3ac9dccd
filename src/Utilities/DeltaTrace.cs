/*
 * Draws an RTL-SDR spectrum comparison on a LiveCharts CartesianChart: a stored reference trace,
 * the running average, and green and red bars for how far the current sweep sits above or below
 * the reference. PrepSpectrumTrace sets up the axes and should run first, since the other methods
 * only replace the chart's series. ShowReference and Update both fill the two static reference
 * lists, condensing the chart's stored reference to REQUESTED_CONDENSED_SIZE_LORES points. Update
 * reuses those lists on later calls and rebuilds them only while they are empty. On bad data these
 * methods log, set Settings.LastErrorCode or report the exception, then return without touching
 * the chart's series.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Common;
using Avalonia.Controls;
using Avalonia.Media;
using LiveChartsCore.Defaults;
using LiveChartsCore.Drawing;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Avalonia;
using LiveChartsCore.SkiaSharpView.Painting;
using SkiaSharp;
using MathNet.Numerics;
using Avalonia.Controls.Shapes;
using Avalonia.Interactivity;
using FenraLia.Models;
using FenraLia.Utilities;
using FenraLia.RTLSDRUtils;
using System.Text.Json;
using LiveChartsCore.Kernel;
using Avalonia.Threading;

namespace FenraLia.Utilities;

public class DeltaTrace
{
    // some know SkiaSharp constants to be the default color
    static readonly SKColor s_gray = new SKColor(195, 195, 195);
    static readonly SKColor s_gray1 = new SKColor(160, 160, 160);
    static readonly SKColor s_gray2 = new SKColor(90, 90, 90);
    static readonly SKColor s_dark3 = new (60, 60, 60);
    static readonly SKColor s_crosshair = new (255, 171, 145);

    /// <summary>
    /// Replaces the chart's axes with one frequency X axis and one dB Y axis. The X range comes
    /// from the current start and stop frequencies and the Y range from the Subscan default scale.
    /// It always returns true.
    /// </summary>
    public static bool PrepSpectrumTrace(CartesianChart lvChart)
    {
        // With no easing function, each series change is drawn directly rather than animated from
        // the previous frame.
        lvChart.EasingFunction = null;

        // Declare a custom color and stores it in a Brush class to use it in the background of the chart:
        lvChart.Background = new SolidColorBrush(new Color(0x00, 0x0b, 0x0b, 0x0b), 1);


        // Separator lines are given a transparent paint, so no grid is drawn; only ticks,
        // subticks, labels and the zero line show on this axis.
        var newXAxis =  new Axis
        {
            MinLimit = Settings.CurrentStartFreqMHz,
            MaxLimit = Settings.CurrentStopFreqMHz,
            Name = "Frequency (MHz)",
            NamePaint = new SolidColorPaint(s_gray1),
            TextSize = 12,
            Padding = new LiveChartsCore.Drawing.Padding(35, 15, 5, 5),
            LabelsPaint = new SolidColorPaint(s_gray),


            // make the separator lines transparent
            SeparatorsPaint = new SolidColorPaint { Color = SKColors.Transparent, StrokeThickness = 0.25f },

            ZeroPaint = new SolidColorPaint(s_gray1) { StrokeThickness = 2 },
            TicksPaint = new SolidColorPaint(s_gray) { StrokeThickness = 1.5f },
            SubticksPaint = new SolidColorPaint(s_gray) { StrokeThickness = 1 },




        };

        // These two limits also drive the bar logic in Update, where a maximum of zero or below
        // turns the delta bars around.
        double max = Subscan.Defaultscale_MaxY;
        double min = Subscan.Defaultscale_MinY;


        // Labels, ticks, subticks and the zero line on this axis are all painted transparent, so
        // the dB scale shows only its name, with no numbers.
        var newYAxis = new Axis
        {
            MinLimit = min,
            MaxLimit = max,
            IsInverted = false,

            Name = "Signal Strength (dB)",
            NamePaint = new SolidColorPaint(s_gray1),

            TextSize = 12,
            Padding = new LiveChartsCore.Drawing.Padding(5, 0, 15, 0),
            LabelsPaint = new SolidColorPaint(SKColors.Transparent),

            // use a transparent color for the separator lines
            SeparatorsPaint = new SolidColorPaint { Color = SKColors.Transparent, StrokeThickness = 0.25f },

            ZeroPaint = new SolidColorPaint { Color = SKColors.Transparent, StrokeThickness = 2 },
            TicksPaint = new SolidColorPaint { Color = SKColors.Transparent, StrokeThickness = 1.5f },
            SubticksPaint = new SolidColorPaint { Color = SKColors.Transparent, StrokeThickness = 1 },

        };


        // Name paint and size are set after construction; this Roboto paint replaces the NamePaint
        // given in the initializer above.
        newXAxis.NameTextSize = 14;
        newXAxis.NamePaint = new SolidColorPaint(s_gray)
        {
            FontFamily = "Roboto",
            SKFontStyle = new SKFontStyle(
            SKFontStyleWeight.Normal,
            SKFontStyleWidth.Normal,
            SKFontStyleSlant.Upright)
        };

        newYAxis.NameTextSize = 14;
        newYAxis.NamePaint = new SolidColorPaint(s_gray)
        {
            FontFamily = "Roboto",
            SKFontStyle = new SKFontStyle(
            SKFontStyleWeight.Normal,
            SKFontStyleWidth.Normal,
            SKFontStyleSlant.Upright)
        };

        // Assigning new lists replaces any axes the chart already had, and the Y limits are fixed
        // until this method runs again.
        lvChart.XAxes = new List<Axis>() { newXAxis };

        lvChart.YAxes = new List<Axis>() { newYAxis };

        return true;
    }

    /// <summary>
    /// shows reference trace on left (in light gray)
    /// </summary>
    public static void ShowReference(CartesianChart lvChart)
    {
        // With no stored reference there is nothing to draw, and the cached lists and the chart
        // keep their current contents.
        if (Chart.ReferenceTraceAmplitudesDBM.Count == 0)
        {
            return;
        }

        // The cached lists are cleared and then replaced by new condensed lists, so Update will
        // use this reference on its next call.
        _referenceTraceAmplitudesDBM.Clear();
        _referenceFrequenciesMHz.Clear();
        _referenceTraceAmplitudesDBM = DataCondensor.CreateCondensedList(Chart.ReferenceTraceAmplitudesDBM, MyRtlSdr.REQUESTED_CONDENSED_SIZE_LORES, ListDataType.AmpDB);

        // The condensed list must have exactly the requested number of points, because later loops
        // index the amplitude and frequency lists side by side.
        if (_referenceTraceAmplitudesDBM.Count != MyRtlSdr.REQUESTED_CONDENSED_SIZE_LORES)
        {
            Logger.Append("*** ERROR: OnSweepReceived: Bad data: _referenceTraceAmplitudesDBM");
            Settings.LastErrorCode = ErrorCodes.BadData;
            return;
        }

        // Frequencies are condensed to the same point count as the amplitudes, so index i refers
        // to the same bin in both lists.
        _referenceFrequenciesMHz = DataCondensor.CreateCondensedList(Chart.ReferenceFrequenciesMHz, MyRtlSdr.REQUESTED_CONDENSED_SIZE_LORES, ListDataType.FreqMHz);

        if (_referenceFrequenciesMHz.Count != MyRtlSdr.REQUESTED_CONDENSED_SIZE_LORES)
        {
            Logger.Append("*** ERROR: OnSweepReceived: Bad data: _referenceFrequenciesMHz");
            Settings.LastErrorCode = ErrorCodes.BadData;
            return;
        }

        var newSeries2 = new LineSeries<ObservablePoint>();
        try
        {

            var iiiLen = _referenceTraceAmplitudesDBM.Count;
            var values2 = new ObservablePoint[iiiLen];

            try
            {
                // Each point pairs a condensed frequency with its amplitude raised by 65, so here
                // the reference is drawn 65 dB above its stored value. In Update the same trace is
                // drawn with no offset.
                for (int i = 0; i < iiiLen; i++)
                {
                    double x2 = _referenceFrequenciesMHz[i];
                    double y2 = _referenceTraceAmplitudesDBM[i] + 65;


                    values2[i] = new ObservablePoint(x2, y2);
                }
            }
            catch (Exception)
            {
                // cancel
                return;
            }

            newSeries2.Values = values2;

            // The same translucent gray (alpha 80) fills under the curve and outlines it, so the
            // reference reads as a faint backdrop behind the other traces.
            newSeries2.Fill = new SolidColorPaint { Color = new SKColor(150, 150, 150, 80) };
            newSeries2.GeometryFill = null;
            newSeries2.GeometryStroke = null;
            newSeries2.Stroke = new SolidColorPaint(new SKColor(150, 150, 150, 80)) { StrokeThickness = 1 };

            // ref
            newSeries2.YToolTipLabelFormatter =
            (chartPoint) =>
            {
                return "";
            };


        }
        catch (Exception ex)
        {
            Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message);
            return;
        }

        // The chart is left showing only the reference trace; any average or delta series from an
        // earlier Update are dropped.
        lvChart.Series = new LiveChartsCore.ISeries[] { newSeries2 };

        return;
    }

    /// <summary>
    /// Formats a value to three decimals, e.g. 98.5 gives "98.500".
    /// </summary>
    Func<double, string> formatFunc = (double x) => $"{x:0.000}";

    /// <summary>
    /// full update: the reference at left (light gray), the running average (lime green),
    /// and the positive and negative deltas of the current trace against the reference
    /// </summary>
    public static void Update(CartesianChart lvChart)
    {
        // Nothing is drawn until an averaged trace exists, because on the first run that trace
        // becomes the reference.
        if (Chart.AveragedTraceAmplitudesDBM.Count == 0)
        {
            return;
        }

        try
        {


            // The reference is built only while the cached list is empty. Once it is filled, later
            // calls reuse it unchanged until ShowReference replaces it or other code clears it.
            if (_referenceTraceAmplitudesDBM.Count == 0)
            {
                if (Chart.ReferenceFrequenciesMHz.Count > 0) // ok, we already have stored the reference as a curve ... let's copy it to our reference list
                {
                    _referenceTraceAmplitudesDBM.Clear();
                    _referenceFrequenciesMHz.Clear();

                    _referenceTraceAmplitudesDBM = DataCondensor.CreateCondensedList(Chart.ReferenceTraceAmplitudesDBM, MyRtlSdr.REQUESTED_CONDENSED_SIZE_LORES, ListDataType.AmpDB);

                    // The amplitude list is emptied on failure so that the next call takes this
                    // branch again and retries the condensing, rather than plotting a reference of
                    // the wrong length.
                    if (_referenceTraceAmplitudesDBM.Count != MyRtlSdr.REQUESTED_CONDENSED_SIZE_LORES)
                    {
                        // Emptied, so the next call condenses the reference again.
                        _referenceTraceAmplitudesDBM.Clear();
                        Logger.Append("*** ERROR: OnSweepReceived: Bad data: _referenceTraceAmplitudesDBM");
                        Settings.LastErrorCode = ErrorCodes.BadData;
                        return;
                    }

                    _referenceFrequenciesMHz = DataCondensor.CreateCondensedList(Chart.ReferenceFrequenciesMHz, MyRtlSdr.REQUESTED_CONDENSED_SIZE_LORES, ListDataType.FreqMHz);

                    if (_referenceFrequenciesMHz.Count != MyRtlSdr.REQUESTED_CONDENSED_SIZE_LORES)
                    {
                        // Only the amplitude list needs to be emptied here, because the empty
                        // check at the top of this block looks only at the amplitudes.
                        _referenceTraceAmplitudesDBM.Clear();
                        Logger.Append("*** ERROR: OnSweepReceived: Bad data: _referenceFrequenciesMHz");
                        Settings.LastErrorCode = ErrorCodes.BadData;
                        return;
                    }

                }
                else // we have never set the ref .. this is the first time. So, let's set them up
                {
                    // With no stored reference, the current condensed average is copied point by
                    // point and becomes the baseline for all later deltas.
                    _referenceTraceAmplitudesDBM.Clear();
                    _referenceFrequenciesMHz.Clear();


                    for (int ii = 0; ii < Chart.listAmplitudesDBM_CondensedAveraged.Count; ii++)
                    {
                        _referenceTraceAmplitudesDBM.Add(Chart.listAmplitudesDBM_CondensedAveraged[ii]);
                        _referenceFrequenciesMHz.Add(Chart.listFreqsMHz_CondensedAveraged[ii]);
                    }
                }
            }



            #region reference (left trace, light gray)
            var newSeries2 = new LineSeries<ObservablePoint>();

            try
            {

                // X values come from the averaged frequency list, not from the cached reference
                // frequencies, so the reference count must not exceed the averaged count. If it
                // does, indexing throws and the catch below ends the update.
                var iiiLen = _referenceTraceAmplitudesDBM.Count;
                var values2 = new ObservablePoint[iiiLen];

                try
                {
                    for (int i = 0; i < iiiLen; i++)
                    {
                        double x2 = Chart.listFreqsMHz_CondensedAveraged[i];
                        double y2 = _referenceTraceAmplitudesDBM[i] + 0;


                        values2[i] = new ObservablePoint(x2, y2);
                    }
                }
                catch (Exception)
                {
                    // cancel
                    return;
                }

                newSeries2.Values = values2;

                newSeries2.Fill = new SolidColorPaint { Color = new SKColor(150, 150, 150, 80) };
                newSeries2.GeometryFill = null;
                newSeries2.GeometryStroke = null;
                newSeries2.Stroke = new SolidColorPaint(new SKColor(150, 150, 150, 80)) { StrokeThickness = 1 };

                // ref
                newSeries2.YToolTipLabelFormatter =
                (chartPoint) =>
                {
                    return "";
                };


            }
            catch (Exception ex)
            {
                Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message);
                return;
            }
            #endregion


            #region average trace in lime green
            var newSeries3 = new LineSeries<ObservablePoint>();

            try
            {

                // One point is made per averaged frequency bin; the amplitude list must have at
                // least as many entries.
                var iiiLen = Chart.listFreqsMHz_CondensedAveraged.Count;
                var values2 = new ObservablePoint[iiiLen];

                try
                {
                    for (int i = 0; i < iiiLen; i++)
                    {
                        double x2 = Chart.listFreqsMHz_CondensedAveraged[i];
                        double y2 = Chart.listAmplitudesDBM_CondensedAveraged[i] + 0;


                        values2[i] = new ObservablePoint(x2, y2);
                    }
                }
                catch (Exception)
                {
                    // cancel
                    return;
                }

                newSeries3.Values = values2;

                newSeries3.Fill = null;
                newSeries3.GeometryFill = null;
                newSeries3.GeometryStroke = null;
                newSeries3.Stroke = new SolidColorPaint(SKColors.Lime) { StrokeThickness = 1 };

                // SecondaryValue is X (frequency) and PrimaryValue is Y (dB), so a point at 98.5
                // MHz and -42.3 dB shows as "98.50, -42".
                newSeries3.YToolTipLabelFormatter =
                (chartPoint) =>
                {
                    return chartPoint.Coordinate.SecondaryValue.ToString("F2") + ", " + chartPoint.Coordinate.PrimaryValue.ToString("F0");
                };


            }
            catch (Exception ex)
            {
                Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message);
                return;
            }

            #endregion

            #region delta positive (lime)

            var newSeries4 = new ColumnSeries<ObservablePoint>();
            try
            {

                // The current sweep is compared bin by bin with the cached reference, so the
                // reference must hold at least as many points as the current condensed list.
                var iiiLen = Chart.listFreqsMHz_CondensedCurrent.Count;
                var values2 = new ObservablePoint[iiiLen];

                try
                {
                    for (int i = 0; i < iiiLen; i++)
                    {
                        double x2 = Chart.listFreqsMHz_CondensedCurrent[i];


                        // The positive delta is drawn at twice its size. Example: current -40 dB
                        // against a reference of -45 gives y = 5 and a bar of height 10. If the Y
                        // maximum is -20 or lower, the bar is instead drawn at -20 - 10 = -30.
                        double y = Chart.listAmplitudesDBM_CondensedCurrent[i] - _referenceTraceAmplitudesDBM[i];
                        double y2 = 0.0;

                        if (y > 0)
                        {
                            if (Subscan.Defaultscale_MaxY <= 0) // flip the bar
                            {
                                y2 = (Subscan.Defaultscale_MaxY - Math.Abs(2 * y));
                            }
                            else
                            {
                                y2 = 0.0 + Math.Abs(2 * y);
                            }


                        }
                        else
                        {
                            // Bins at or below the reference get a zero-height bar, so they show
                            // only in the red series.
                            y2 = 0;
                        }

                        values2[i] = new ObservablePoint(x2, y2);

                    }
                }
                catch (Exception)
                {
                    // cancel
                    return;
                }

                newSeries4.Values = values2;

                newSeries4.Fill = null;
                // No fill and a zero maximum bar width leave only the lime stroke of each column
                // to be painted.
                newSeries4.MaxBarWidth = 0;


                newSeries4.Stroke = new SolidColorPaint(SKColors.Lime) { StrokeThickness = 1 };


                newSeries4.YToolTipLabelFormatter =
                (chartPoint) =>
                {
                    return "";
                };

            }
            catch (Exception ex)
            {
                Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message);
                return;
            }
            #endregion

            #region delta negative (red)

            var newSeries5 = new ColumnSeries<ObservablePoint>();
            try
            {

                var iiiLen = Chart.listFreqsMHz_CondensedCurrent.Count;
                var values2 = new ObservablePoint[iiiLen];

                try
                {
                    for (int i = 0; i < iiiLen; i++)
                    {
                        double x2 = Chart.listFreqsMHz_CondensedCurrent[i];


                        // Same difference as the positive bars; only bins below the reference give
                        // a bar. Example: current -50 dB against a reference of -45 gives y = -5
                        // and a bar of -10.
                        double y = Chart.listAmplitudesDBM_CondensedCurrent[i] - _referenceTraceAmplitudesDBM[i];
                        double y2 = 0.0;

                        if (y < 0)
                        {
                            // When the Y maximum is zero or below, both colors use the same form,
                            // maximum minus twice the gap, so red and green bars grow the same way
                            // and differ only in color.
                            if (Subscan.Defaultscale_MaxY <= 0) // flip the bar
                            {
                                y2 = (Subscan.Defaultscale_MaxY - Math.Abs(2 * y));
                            }
                            else
                            {
                                y2 = 0.0 - Math.Abs(2 * y);
                            }

                        }
                        else
                        {
                            y2 = 0;
                        }

                        values2[i] = new ObservablePoint(x2, y2);

                    }
                }
                catch (Exception)
                {
                    // cancel
                    return;
                }

                newSeries5.Values = values2;

                newSeries5.Fill = null;
                newSeries5.MaxBarWidth = 0;


                newSeries5.Stroke = new SolidColorPaint(SKColors.IndianRed) { StrokeThickness = 1 };


                newSeries5.YToolTipLabelFormatter =
                (chartPoint) =>
                {
                    return "";
                };

            }
            catch (Exception ex)
            {
                Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message);
                return;
            }
            #endregion


            // The four series are assigned together only after all of them are built, so a failure
            // in any section leaves the previous display whole.
            lvChart.Series = new LiveChartsCore.ISeries[] { newSeries2, newSeries3, newSeries4, newSeries5 }; // ref as light gray, average, delta from current and ref

        }
        catch (Exception ex)
        {
            Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message);
            return;
        }

    }

    /// <summary>
    /// Condensed reference amplitudes shared by ShowReference and Update. While empty, Update
    /// rebuilds them from the stored reference or from the current average.
    /// </summary>
    public static List<double> _referenceTraceAmplitudesDBM = new();
    /// <summary>
    /// Condensed reference frequencies kept in step with the amplitudes; Update reads plot
    /// positions from the averaged frequency list instead.
    /// </summary>
    public static List<double> _referenceFrequenciesMHz = new();

}
