/*
 * Keeps a fixed-height history of spectrum rows in a static matrix and draws it as a scrolling
 * heat map on a LiveCharts Cartesian chart. Prep must run first: it calls ResetMatrix to fill
 * every row with the scale floor, hides the axis labels and draws the initial series. Each
 * ShowHeatmap call turns the condensed averaged amplitudes into one rescaled row, drops the oldest
 * row, inserts the new one on top and redraws. UpdateHeatmap rebuilds the whole series from the
 * shared matrix on every call.
 */
using System;
using Avalonia.Common;
using System.Collections.Generic;
using FenraLia.Models;

using SkiaSharp;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

using LiveChartsCore;
using LiveChartsCore.SkiaSharpView;

using FenraLia.RTLSDRUtils;

using Chart = FenraLia.Models.Chart;
namespace FenraLia.Utilities
{
    /// <summary>
    /// Show RF threshold as heat map
    /// </summary>
    public class ThresholdHeatmap
    {
        /// <summary>
        /// ShowHeatmap removes index ROWS_HEATMAP - 1 before inserting, so the matrix must already
        /// hold exactly this many rows, as ResetMatrix leaves it.
        /// </summary>
        private static int ROWS_HEATMAP = 200;
        /// <summary>
        /// Shared by all methods; row 0 is the newest scan and higher indices are older ones.
        /// </summary>
        private static List<List<double>> s_aadMaxMatrix = new List<List<double>>();

        /// <summary>
        /// Reset Threshold vara and drawing
        /// </summary>
        /// <returns></returns>
        public static int ResetMatrix()
        {
            // Each row gets this many columns at reset.
            int iNCOLS = MyRtlSdr.CONDENSED_SIZE_LORES;
            try
            {
                // Clearing first keeps repeated resets from stacking extra rows past ROWS_HEATMAP.
                s_aadMaxMatrix.Clear();

                for (int i = 0; i < ROWS_HEATMAP; i++)
                {
                    List<double> alMaxHold = new List<double>();

                    s_aadMaxMatrix.Add(alMaxHold);
                }

                // Every cell starts at Subscan.Defaultscale_MinY, the same floor ShowHeatmap uses
                // for below-threshold bins.
                for (int row = 0; row < ROWS_HEATMAP; row++)
                {
                    for (int col = 0; col < iNCOLS; col++)
                    {
                        s_aadMaxMatrix[row].Add(Subscan.Defaultscale_MinY);
                    }
                }
            }
            catch (Exception ex)
            {
                Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message);
                // On failure the column count is 0, so Prep then draws a series with no columns.
                return 0;
            }

            // The column count is returned so Prep can size the first series to match the rows
            // just built.
            return iNCOLS;
        }/// <summary>
         /// Prep the chart (need to do only once)
         /// </summary>
         /// <param name="lvChart"></param>
         /// <returns></returns>
        public static bool Prep(LiveChartsCore.SkiaSharpView.Avalonia.CartesianChart lvChart)
        {
            try
            {
                //** UPDATE MATRIX
                int iNCOLS = ResetMatrix();

                //** AXIS ATTRIB

                LiveChartsCore.SkiaSharpView.Axis xAxis = new LiveChartsCore.SkiaSharpView.Axis
                {
                    LabelsPaint = new LiveChartsCore.SkiaSharpView.Painting.SolidColorPaint(SkiaSharp.SKColors.Transparent),
                    Padding = new LiveChartsCore.Drawing.Padding(5, 0, 5, 0)
                };

                // Both axes get transparent labels, so only the coloured cells are visible.
                LiveChartsCore.SkiaSharpView.Axis yAxis = new LiveChartsCore.SkiaSharpView.Axis
                {
                    LabelsPaint = new LiveChartsCore.SkiaSharpView.Painting.SolidColorPaint(SkiaSharp.SKColors.Transparent),
                };

                lvChart.XAxes = new List<LiveChartsCore.SkiaSharpView.Axis> { xAxis };
                lvChart.YAxes = new List<LiveChartsCore.SkiaSharpView.Axis> { yAxis };

                #region UPDATE HEAT MAP

                // Draws the freshly reset matrix so the chart starts filled with floor values.
                UpdateHeatmap(lvChart, iNCOLS);//** UPDATE HEATMAP SERIES

                #endregion

            }//try {
            catch (Exception ex)
            {
                Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Show heat map
        /// </summary>
        /// <param name="lvChart"></param>
        /// <returns></returns>
        public static bool ShowHeatmap(LiveChartsCore.SkiaSharpView.Avalonia.CartesianChart lvChart)
        {
            // Row width here comes from the current condensed list.
            int iNCOLS = Chart.listAmplitudesDBM_CondensedAveraged.Count;

            // With no averaged trace yet, it returns false and leaves the matrix and chart
            // unchanged.
            if (Chart.AveragedTraceAmplitudesDBM.Count == 0) return false;

            try
            {
                List<double> alMaxHold = new List<double>();

                #region FOR EACH FREQUENCY BIN SCANNED

                for (int iColHeatmap = 0; iColHeatmap < iNCOLS; iColHeatmap++)
                {
                    double dCurrentAmplitudeDB_01 = (double)Settings.CurrentBaselineDB;

                    try
                    {
                        dCurrentAmplitudeDB_01 = Chart.listAmplitudesDBM_CondensedAveraged[iColHeatmap];
                    }
                    catch (Exception ex)
                    {
                        Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message);
                        return false;
                    }

                    // Each column takes the next bin's value, so column 0 shows bin 1; the last
                    // column keeps its own value.
                    if (iColHeatmap < iNCOLS - 1)
                    {
                        dCurrentAmplitudeDB_01 = Chart.listAmplitudesDBM_CondensedAveraged[iColHeatmap + 1];
                    }

                    // Values under the scale floor are raised to it.
                    if (dCurrentAmplitudeDB_01 < Subscan.Defaultscale_MinY) dCurrentAmplitudeDB_01 = Subscan.Defaultscale_MinY;

                    // Bins under the current threshold are forced to the floor, so only
                    // above-threshold signals show up as colour.
                    if (dCurrentAmplitudeDB_01 < Settings.CurrentThresholdDBM) dCurrentAmplitudeDB_01 = Subscan.Defaultscale_MinY;

                    #region TRANSLATE SCALE TO YAXIS

                    // Maps the range baseline to baseline + 50 dB linearly onto -50 to -10. With
                    // baseline -100, an amplitude of -75 gives (25 * 40 / 50) - 50 = -30.
                    double dXAxis = (double)Settings.CurrentBaselineDB + 50;
                    double dLastYAxis = (double)Settings.CurrentBaselineDB;

                    double dYAxisMaxDB = (double)-10.0;
                    double dYAxisMinDB = (double)-50.0;

                    // SCALE LINEARLY
                    double dLinearized = (dCurrentAmplitudeDB_01 - dLastYAxis) * (dYAxisMaxDB - dYAxisMinDB) / (dXAxis - dLastYAxis) + dYAxisMinDB;

                    #endregion

                    alMaxHold.Add(dLinearized);

                }//for (int iColHeatmap = 0; iColHeatmap < iNCOLS; iColHeatmap++) {
                #endregion

                // Removing the oldest row and then inserting at index 0 keeps the count at
                // ROWS_HEATMAP and shifts every older row down by one.
                try
                {
                    // SHIFT MATRIX
                    s_aadMaxMatrix.RemoveAt(ROWS_HEATMAP - 1);
                }
                catch (Exception ex)
                {
                    Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message);
                    return false;
                }

                try
                {
                    s_aadMaxMatrix.Insert(0, alMaxHold);
                }
                catch (Exception ex)
                {
                    Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message);
                    return false;
                }

                #region UPDATE HEATMAP SERIES

                UpdateHeatmap(lvChart, iNCOLS);

                #endregion

            }//try {
            catch (Exception ex)
            {
                Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message);
                return false;
            }

            return true;
        }

        #region PRIVATE

        private static bool UpdateHeatmap(LiveChartsCore.SkiaSharpView.Avalonia.CartesianChart lvChart, int iNCOLS)
        {
            // One weighted point per cell, laid out row by row.
            LiveChartsCore.Defaults.WeightedPoint[] heatValues = new LiveChartsCore.Defaults.WeightedPoint[iNCOLS * ROWS_HEATMAP];
            int x = 0, y = 0, z = 0, index = 0;


            try
            {
                // A null easing function turns off animation, so each redraw appears at once.
                lvChart.EasingFunction = null;

                // Cell colour runs from black at the lowest weight to red at the highest.
                LiveChartsCore.SkiaSharpView.HeatSeries<LiveChartsCore.Defaults.WeightedPoint> heatSeries =
                    new LiveChartsCore.SkiaSharpView.HeatSeries<LiveChartsCore.Defaults.WeightedPoint>
                    {
                        HeatMap = new[] { new SKColor(0, 0, 0).AsLvcColor(), new SKColor(255, 0, 0).AsLvcColor() },
                    };

                for (int row = 0; row < ROWS_HEATMAP; row++)
                {
                    for (int col = 0; col < iNCOLS; col++)
                    {
                        x = col;
                        y = row;
                        // The cast truncates toward zero, so -30.7 becomes weight -30.
                        z = (int)s_aadMaxMatrix[row][col];

                        heatValues[index++] = new LiveChartsCore.Defaults.WeightedPoint(x, y, z);
                    }
                }

                heatSeries.Values = heatValues;
                // Negative padding lets neighbouring cells overlap, leaving no gaps between them.
                heatSeries.PointPadding = new LiveChartsCore.Drawing.Padding(-1, -1, -1, -1);

                // Replaces the chart's series entirely on each update rather than changing points
                // in place.
                lvChart.Series = new[] { heatSeries };
            }
            catch (Exception e)
            {
                // Errors here go to Logger instead of Support.MyException, and the method returns
                // false.
                Logger.Append($"*** ERROR: {e.Message}");
                return false;
            }

            return true;
        }

        #endregion
    }//public class ThresholdHeatmap {
}
