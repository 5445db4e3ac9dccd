/*
 * Keeps a fixed-height scrolling waterfall of amplitude rows and draws it on a LiveCharts chart as
 * a heat series. ResetMatrix fills a shared static matrix with the default scale minimum. Prep
 * calls it, hides the axis labels and draws the first heatmap. Each Show call turns the latest
 * condensed averaged amplitudes into one row, drops the oldest row, inserts the new one at index 0
 * and rebuilds the whole series. The matrix is static, so every chart passed in shares it, and
 * Show returns false until the matrix holds its full row count.
 */
using System;
using System.Collections.Generic;
using LiveChartsCore.Defaults;
using LiveChartsCore.Drawing;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Avalonia;
using LiveChartsCore.SkiaSharpView.Painting;
using SkiaSharp;
using FenraLia.Models;
using FenraLia.RTLSDRUtils;

namespace FenraLia.Utilities
{
    public class Waterfall
    {
        private static readonly SKColor s_gray = new SKColor(195, 195, 195);

        private static readonly SKColor s_gray1 = new SKColor(160, 160, 160);

        private static readonly SKColor s_gray2 = new SKColor(90, 90, 90);

        private static readonly SKColor s_dark3 = new SKColor(60, 60, 60);

        private static readonly SKColor s_crosshair = new SKColor(255, 171, 145);

        /// <summary>
        /// Number of rows kept in the matrix, which is also the heatmap height in cells.
        /// </summary>
        static int ROWS_HEATMAP = 200;

        /// <summary>
        /// Outer index is row age, with 0 the newest row; each inner list holds one value per
        /// column.
        /// </summary>
        static List<List<double>> s_aadMaxMatrix = new List<List<double>>();



        /// <summary>
        /// Returns the column count it filled, or 0 if an exception is caught.
        /// </summary>
        public static int ResetMatrix()
        {
            int nPixels = MyRtlSdr.CONDENSED_SIZE_LORES;

            try
            {
                s_aadMaxMatrix.Clear();
                for (int i = 0; i < ROWS_HEATMAP; i++)
                {
                    List<double> alist = new List<double>();
                    s_aadMaxMatrix.Add(alist);
                }
                //populate with default values
                for (int i = 0; i < ROWS_HEATMAP; i++)
                {
                    for (int iX = 0; iX < nPixels; iX++)
                    {
                        s_aadMaxMatrix[i].Add(Subscan.Defaultscale_MinY);
                    }
                }
            }
            catch (Exception ex)
            { Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message); return (0); }
            return nPixels;
        }

        public static bool Prep(CartesianChart lvChart)
        {

            try
            {
                int iNCOLS = ResetMatrix();

                // Labels are painted transparent, so the axes are kept but show no text.
                Axis xAxis = new Axis
                {
                    LabelsPaint = new SolidColorPaint(SKColors.Transparent),
                    Padding = new Padding( 5, 0, 5, 0 ),
                };
                Axis yAxis = new Axis
                {
                LabelsPaint = new SolidColorPaint(SKColors.Transparent),
                };

                lvChart.XAxes = new List<Axis> { xAxis };
                lvChart.YAxes = new List<Axis> { yAxis };

                if (!UpdateHeatmap(lvChart, iNCOLS)) return (false);

            }
            catch (Exception ex)
            { Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message); return (false); }
            return (true);
        }

        public static bool Show(CartesianChart lvChart)
        {
            

            // The row width comes from the condensed averaged list, which may differ from the
            // width set in ResetMatrix. UpdateHeatmap reads that many columns from every stored
            // row, and a narrower old row shows the default scale minimum past its end.
            int iNCOLS = Chart.listAmplitudesDBM_CondensedAveraged.Count;
            // With no averaged trace yet, the matrix is left untouched and false is returned.
            if (Chart.AveragedTraceAmplitudesDBM.Count == 0) { return false; }
            try
            {

                List<double> alist = new List<double>();
                for (int i = 0; i < iNCOLS; i++)
                {
                    double baseline = Settings.CurrentBaselineDB.Value;

                    try
                    {
                        baseline = Chart.listAmplitudesDBM_CondensedAveraged[i];
                    }
                    catch (Exception ex)
                    { Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message); return false; }
                    // Readings are clamped only from below, so a reading above the color range is
                    // passed through unclamped.
                    if (baseline < Subscan.Defaultscale_MinY)
                        baseline = Subscan.Defaultscale_MinY;
                    double xmin = Settings.CurrentBaselineDB.Value;

                    double xmax = xmin + 50;

                    double ymin = -50;
                    double ymax = -10;

                    // Maps the reading linearly from the range [baseline, baseline+50] onto [-50,
                    // -10]. With a baseline of -100, a reading of -75 gives 25*40/50-50 = -30, and
                    // a reading of -40 gives -2, which lies outside the range.
                    double dColor = ((baseline - xmin) * (ymax - ymin)) / (xmax - xmin) + ymin;

                    alist.Add(dColor);
                }

                //remove the old entry
                try
                { s_aadMaxMatrix.RemoveAt(ROWS_HEATMAP - 1); }
                catch (Exception ex)
                { Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message); return false; }

                //add the new entry
                try
                {
                    // The removal above runs first, so the row count stays at ROWS_HEATMAP after
                    // the insert.
                    s_aadMaxMatrix.Insert(0, alist);
                }
                catch (Exception ex)
                {
                    Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message);
                    return false;
                }

                if (!UpdateHeatmap(lvChart, iNCOLS)) return (false);

            }
            catch (Exception ex)
            { Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message); return false; }
            return (true);
        }






        private static bool UpdateHeatmap(CartesianChart lvChart, int iNCOLS)
        {

            // Holds one point per cell, filled row by row.
            WeightedPoint[] values = new WeightedPoint[iNCOLS * ROWS_HEATMAP];

            int iCOL=0;
            int iROW = 0;
            int avg = 0;

            try
            {
                // A null easing function turns off animated transitions, so each rebuild replaces
                // the previous frame at once.
                lvChart.EasingFunction = null;

                int n = 0;
                // The gradient runs from black through dark blue, blue, green and yellow to red;
                // the series spreads its point weights across these six colors.
                var series = new HeatSeries<WeightedPoint>
                {
                    HeatMap = new[]
                    {
                    LiveChartsSkiaSharp.AsLvcColor(new SKColor(0,0,0)),  //index: 0
                    LiveChartsSkiaSharp.AsLvcColor(new SKColor(32,42,68)),   //index: 1
                    LiveChartsSkiaSharp.AsLvcColor(new SKColor(0,0,255)),   //index: 2
                    LiveChartsSkiaSharp.AsLvcColor(new SKColor(0,255,0)),   //index: 3
                    LiveChartsSkiaSharp.AsLvcColor( new SKColor(254, 219,0)), //index: 4
                    LiveChartsSkiaSharp.AsLvcColor(new SKColor(255,0,0))    //index: 5
                }
                };

                for (int y = 0; y < ROWS_HEATMAP; y++)
                    for (int x = 0; x < iNCOLS; x++)
                    {
                        iCOL = x;
                        iROW = y;
                        // Columns past the end of a shorter stored row get the default minimum.
                        // The cast to int truncates toward zero, so -30.7 becomes -30.
                        avg = (int)(x < s_aadMaxMatrix[y].Count ? s_aadMaxMatrix[y][x] : Subscan.Defaultscale_MinY);
                        // The column index is x, the row index is y and the cell value is the
                        // weight, so row 0, the newest, sits at y = 0.
                        values[n++] = new WeightedPoint(iCOL, iROW, avg);
                    }

                series.Values = values;

                // A padding of -1 on every side makes neighbouring cells meet without visible
                // gaps.
                series.PointPadding = new Padding(-1, -1, -1, -1);

                // The whole series is replaced on every update instead of being changed in place.
                lvChart.Series = new[]
                {
                    series
                };


            }
            catch (Exception ex)
            { Avalonia.Common.Logger.Append(string.Format("*** ERROR: {0}", ex.Message)); return (false); }



            return (true);
        }

    }
}
