/*
 * Static helpers for a spectrum-scanning desktop app. The first group sets up demo series on a
 * LiveCharts CartesianChart. The trace helpers resample, average and max-hold amplitude data that
 * lives in Chart's static lists, reading settings from Settings and AppData. Other methods read
 * the control panel's numeric fields, detect the radio and its driver, open and close windows, and
 * show message boxes. Errors go through MyException, which logs, shows a box and can upload the
 * log file; __FILE__ and __LINE__ supply the caller's source location for those reports.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using MessageBox.Avalonia;
using MessageBox.Avalonia.DTO;
using MessageBox.Avalonia.Enums;
using Avalonia.Controls;
using FenraLia.Models;
using Avalonia.Common;
using System.Collections.ObjectModel;  // ObservableCollection<>
using FenraLia.Views;
using FenraLia.ViewModels;
using Avalonia;
using System.IO;
using System.Reflection;
using System.Net.Http;
using Avalonia.Platform;
using SkiaSharp;
using MessageBox.Avalonia.BaseWindows.Base;
using Avalonia.Threading;
using System.Net.Mail;
using LiveChartsCore;   // ISeries

using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Painting;

using Chart = FenraLia.Models.Chart;
namespace FenraLia.Utilities;

/// <summary>
/// Holds only static members, so every chart, trace list and window it touches is shared
/// program-wide state rather than per-instance data.
/// </summary>
public class Support
{

  //-------------------------------------------------------------------------
  public static bool ShowSimpleLinesXY(LiveChartsCore.SkiaSharpView.Avalonia.CartesianChart lvChart)
  {
    // With no easing function the chart skips its transition animation, so the new series appears
    // immediately.
    lvChart.EasingFunction = null;

    //------------------------------------------------
    LiveChartsCore.Defaults.ObservablePoint[] values1 = new LiveChartsCore.Defaults.ObservablePoint[50];
    // Builds a random walk. Random.Next excludes its upper bound, so each x step is in -90..99 and
    // each y step in -9000..9999. For example, steps of +40 and then -10 give x values 40 and 30.
    Random r = new Random();
    var sample1ValueX = 0;
    var sample1ValueY = 0;
    for (var i = 0; i < 50; i++)
    {
      sample1ValueX += r.Next(-90, 100);
      sample1ValueY += r.Next(-9000, 10000);

      values1[i] = new LiveChartsCore.Defaults.ObservablePoint(sample1ValueX, sample1ValueY);
    }

    //------------------------------------------------
     Avalonia.Point[] values2 = new Avalonia.Point[50];
    r = new Random();
    var sample2ValueX = 0;
    var sample2ValueY = 0;
    for (var i = 0; i < 50; i++)
    {
      sample2ValueX += r.Next(-90, 100);
      sample2ValueY += r.Next(-9000, 10000);

      values2[i] = new Avalonia.Point(sample2ValueX, sample2ValueY);
    }

    //------------------------------------------------
    List<Avalonia.Point> values3 = new List<Avalonia.Point>();
    values3.Add(new Avalonia.Point(0, 2.3));
    values3.Add(new Avalonia.Point(1, 2.0));
    values3.Add(new Avalonia.Point(2, 3.1));
    values3.Add(new Avalonia.Point(3, 1.3));
    values3.Add(new Avalonia.Point(4, 0.5));
    values3.Add(new Avalonia.Point(5, 3.8));
    values3.Add(new Avalonia.Point(6, 7.3));
    values3.Add(new Avalonia.Point(7, 2.4));
    values3.Add(new Avalonia.Point(8, 1.2));
    values3.Add(new Avalonia.Point(9, 0.1));

    //------------------------------------------------
    var lineSeries = new LiveChartsCore.SkiaSharpView.LineSeries<LiveChartsCore.Defaults.ObservablePoint>
    {
      Values = values1
    };

    // Replaces whatever series the chart had with a single line series over values1.
    lvChart.Series = new LiveChartsCore.SkiaSharpView.LineSeries<LiveChartsCore.Defaults.ObservablePoint>[]
    {
        lineSeries
    };

    return true;
  }

  //-------------------------------------------------------------------------
  public static bool ShowThresholdPlusDots(LiveChartsCore.SkiaSharpView.Avalonia.CartesianChart lvChart)
  {
    //------------------------------------------------
    LiveChartsCore.Defaults.ObservablePoint[] values1 = new LiveChartsCore.Defaults.ObservablePoint[2];
    // The two endpoints share the threshold as y, so the series draws a horizontal line from the
    // start frequency to the stop frequency.
    values1[0] = new LiveChartsCore.Defaults.ObservablePoint(
      Settings.CurrentStartFreqMHz, 
      Settings.CurrentThresholdDBM);
    values1[1] = new LiveChartsCore.Defaults.ObservablePoint(
      Settings.CurrentStopFreqMHz, 
      Settings.CurrentThresholdDBM);

    //------------------------------------------------
    var lineSeries = new LiveChartsCore.SkiaSharpView.LineSeries<LiveChartsCore.Defaults.ObservablePoint>
    {
      Values = values1,
      Fill = null,
      GeometryFill = null,
      GeometryStroke = null,
      GeometrySize = 0,
      LineSmoothness = 0,
      Stroke = new SolidColorPaint(SKColors.Yellow)
      {
        StrokeThickness = 1
      }
    };

    //------------------------------------------------
    Random r = new Random();
    // Places 8 dots on the threshold line at random whole-MHz x positions. The limits are
    // truncated to int and the stop value is excluded, so a 100.7–105.9 range gives x in 100..104.
    // Random.Next throws if the start exceeds the stop.
    var lstDots = new ObservableCollection<LiveChartsCore.Defaults.WeightedPoint>();
    for (int i = 0; i < 8; i++)
    {
      var x = r.Next((int)Settings.CurrentStartFreqMHz, (int)Settings.CurrentStopFreqMHz);
      var y = Settings.CurrentThresholdDBM;
      var z = 10;
      lstDots.Add(new LiveChartsCore.Defaults.WeightedPoint(x, y, z));
    }

    var scatterSeries = new LiveChartsCore.SkiaSharpView.ScatterSeries<LiveChartsCore.Defaults.WeightedPoint>
    {
      Values = lstDots
    };
    // Setting GeometrySize and MinGeometrySize to the same value draws every dot at 10 pixels,
    // whatever weight it carries.
    scatterSeries.GeometrySize = 10;
    scatterSeries.MinGeometrySize = 10;
    scatterSeries.Fill = new LiveChartsCore.SkiaSharpView.Painting.SolidColorPaint(SKColors.OrangeRed);

    // An ISeries array is needed because it mixes a line series and a scatter series; the scatter
    // is listed second, so its dots draw over the line.
    lvChart.Series = new LiveChartsCore.ISeries[]
    {
      lineSeries, scatterSeries
    };

    return true;
  }

  //-------------------------------------------------------------------------
  public static bool ShowVerticalBarsBackground(LiveChartsCore.SkiaSharpView.Avalonia.CartesianChart lvChart)
  {
    // samples1 is a constant full-height column behind each bar. samples2 holds random integers
    // 0..9, which fit under the 0..10 Y limits set below.
    Random r = new Random();
    double[] samples1 = new double[50];
    double[] samples2 = new double[50];
    for (var i = 0; i < 50; i++)
    {
      samples1[i] = 10;
      samples2[i] = r.Next(0, 10);
    }

    // The translucent grey columns are not hoverable, so tooltips report only the blue data bars.
    var series1 = new LiveChartsCore.SkiaSharpView.ColumnSeries<double>
      {
        IsHoverable = false,
        Values = samples1,
        Stroke = null,
        Fill = new LiveChartsCore.SkiaSharpView.Painting.SolidColorPaint(new SKColor(30, 30, 30, 30)),
        IgnoresBarPosition = true
      };

    // IgnoresBarPosition on both series makes them share one slot per index, so each blue bar
    // draws on top of its grey background column instead of beside it.
    var series2 = new LiveChartsCore.SkiaSharpView.ColumnSeries<double>
    {
      Values = samples2,
      Stroke = null,
      Fill = new LiveChartsCore.SkiaSharpView.Painting.SolidColorPaint(SKColors.CornflowerBlue),
      IgnoresBarPosition = true
    };

    // The order matters: series1 is first, so it is drawn underneath series2.
    lvChart.Series = new LiveChartsCore.SkiaSharpView.ColumnSeries<double>[] { series1, series2 };

    var yAxis = new LiveChartsCore.SkiaSharpView.Axis
    {
      MinLimit = 0,
      MaxLimit = 10
    };

		// Fixing Y to 0..10 makes the constant value 10 fill the full plot height.
		lvChart.YAxes = new List<LiveChartsCore.SkiaSharpView.Axis> { yAxis };

    return true;
  }

  //-------------------------------------------------------------------------
  public static bool ShowHorizontalBarsBackground(LiveChartsCore.SkiaSharpView.Avalonia.CartesianChart lvChart)
  {
    // Every array length and axis limit below derives from this count, so changing it keeps them
    // in step.
    var samplesCount = 50;

    Random r = new Random();
    var samples1 = new double[samplesCount];
    var samples2 = new double[samplesCount];
    for (var i = 0; i < samplesCount; i++)
    {
      samples1[i] = 10;
      samples2[i] = r.Next(0, 10);
    }

    // Same layered background as the vertical version, but RowSeries draws horizontal bars, one
    // row per sample.
    var series1 = new LiveChartsCore.SkiaSharpView.RowSeries<double>
      {
        IsHoverable = false,
        Values = samples1,
        Stroke = null,
        Fill = new LiveChartsCore.SkiaSharpView.Painting.SolidColorPaint(new SKColor(30, 30, 30, 30)),
        IgnoresBarPosition = true
      };

    var series2 = new LiveChartsCore.SkiaSharpView.RowSeries<double>
      {
        Values = samples2,
        Stroke = null,
        Fill = new LiveChartsCore.SkiaSharpView.Painting.SolidColorPaint(SKColors.CornflowerBlue),
        IgnoresBarPosition = true
      };

		// Series order again puts the grey rows beneath the blue ones.
		lvChart.Series = new LiveChartsCore.SkiaSharpView.RowSeries<double>[] { series1, series2 };

    // ------------------------------------------------------------------------------
    lvChart.ZoomMode = LiveChartsCore.Measure.ZoomAndPanMode.Both;

    // The X limits run 0..50, which is the samples count.
    var xAxis = new LiveChartsCore.SkiaSharpView.Axis {        MinLimit = 0,        MaxLimit = samplesCount,      };
    // samplesCount/10 is integer division, so the Y window is 1..5 and about five of the 50 rows
    // show at first. ZoomMode Both, set above, lets the user pan to the rest.
    var yAxis = new LiveChartsCore.SkiaSharpView.Axis { MinLimit = 1,      MaxLimit = samplesCount/10,      };

		lvChart.XAxes = new List<LiveChartsCore.SkiaSharpView.Axis> { xAxis };
		lvChart.YAxes = new List<LiveChartsCore.SkiaSharpView.Axis> { yAxis };

    return true;
  }

  //===========================================================================
  public static LiveChartsCore.SkiaSharpView.RectangularSection[] Sections { get; set; }

	//-------------------------------------------------------------------------
	public static void OnTestNone()
  {
    var actualCount = Monitored.TableData.Count;

    //====================================
    Monitored record = new Monitored();

    //------------------
    record = null; 

    Monitored.TableData.Add(record);

    actualCount = Monitored.TableData.Count;
  }

  //==========================================================
  public static void ApplyLinearInterpolation(ulong stepFreqHz, List<double> RawscanX, List<double> RawscanY)
  {
    // When scanning is not permitted, Chart's GUI lists are left untouched.
    if (!AppData.IsPermittedToScan)
    {
      return;
    }

    // current
    int size = RawscanX.Count;

    // Empty input returns before the Clear calls below, so the previously displayed trace stays.
    if (size == 0)
    {
      return;
    }

    //------------------------
    double[] XRaw = new double[size];
    double[] YRaw = new double[size];

		// These are min/max sentinels: start begins far above and stop far below any real
		// frequency in Hz, so the first sample replaces both.
		double dStartFreqHz = 9.99e+11;
		double dStopFreqHz = -9.99e+11;

    // The raw scan is copied into the GUI lists first, and the loop below reads from them. If
    // interpolation throws, the display keeps this raw copy.
    FenraLia.Models.Chart.GuiTraceFrequenciesMHz.Clear();
    FenraLia.Models.Chart.GuiTraceAmplitudesDBM.Clear();

    FenraLia.Models.Chart.GuiTraceFrequenciesMHz.AddRange(RawscanX);
    FenraLia.Models.Chart.GuiTraceAmplitudesDBM.AddRange(RawscanY);

    try
    {
      for (int i = 0; i < size; i++)
      {
        // Converting to Hz puts the x values in the same unit as stepFreqHz.
        XRaw[i] = Chart.GuiTraceFrequenciesMHz[i] * 1E6; // currently MHz -> Hz
        YRaw[i] = Chart.GuiTraceAmplitudesDBM[i];  // unchanged

        if (XRaw[i] > dStopFreqHz)
        {
          dStopFreqHz = XRaw[i];
        }

        if (XRaw[i] < dStartFreqHz)
        {
          dStartFreqHz = XRaw[i];
        }
      }

      // using MathNet
      var interpolatedDataXY = MathNet.Numerics.Interpolation.LinearSpline.InterpolateSorted(XRaw, YRaw);

      double desiredStepHz = stepFreqHz;

      // The point count is floor(1 + span/step). For example, 100.0–100.5 MHz with a 100000 Hz
      // step gives 5e5/1e5 + 1 = 6 points: 100.0, 100.1 … 100.5 MHz. When the step does not divide
      // the span, the last point stops short of the stop frequency.
      double[] XInterpolated =
        Enumerable.Range(0, (int)(1 + (dStopFreqHz - dStartFreqHz) / desiredStepHz)).
        Select(x => dStartFreqHz + desiredStepHz * x).ToArray();
      double[] YInterpolated =
        XInterpolated.Select(x => interpolatedDataXY.Interpolate(x)).ToArray();

      // --------------- xfer back -------------
      FenraLia.Models.Chart.GuiTraceFrequenciesMHz.Clear();
      FenraLia.Models.Chart.GuiTraceAmplitudesDBM.Clear();
      for (int i = 0; i < XInterpolated.Length; i++)
      {
        FenraLia.Models.Chart.GuiTraceFrequenciesMHz.Add(XInterpolated[i] / 1E6); // current: Hz -> MHz
        FenraLia.Models.Chart.GuiTraceAmplitudesDBM.Add(YInterpolated[i]);
      }
    }
    catch (Exception ex)
    {
      // The error is written to the log here, and MyException logs it again with this location and
      // shows a message box.
      Logger.Append(ex.Message.ToString());
      MyException(__FILE__(), __LINE__(), ex.Message.ToString());
    }
  }

  //-------------------------------------------------------------------------
  public static void ApplyLinearInterpolation_CondensedAveraged(ulong stepFreqHz)
  {
		if (!AppData.IsPermittedToScan)
		{
			return;
		}

		// current
		int size = Chart.listFreqsMHz_CondensedAveraged.Count; 

    //------------------------
    var XRaw = new double[size];
    var YRaw = new double[size];

    double dStartFreqHz = 9.99e+11;
    double dStopFreqHz = -9.99e+11;

    try
    {
      for (int i = 0; i < size; i++)
      {
        // The amplitude list must be at least as long as the frequency list, or this index throws
        // into the catch.
        XRaw[i] = Chart.listFreqsMHz_CondensedAveraged[i] * 1E6; // currently MHz -> Hz
        YRaw[i] = Chart.listAmplitudesDBM_CondensedAveraged[i];  // unchanged

        if (XRaw[i] > dStopFreqHz)
        {
          dStopFreqHz = XRaw[i];
        }

        if (XRaw[i] < dStartFreqHz)
        {
          dStartFreqHz = XRaw[i];
        }
      }

      // using MathNet
      var interpolatedDataXY = MathNet.Numerics.Interpolation.LinearSpline.InterpolateSorted(XRaw, YRaw);

      double desiredStepHz = stepFreqHz;

      double[] XInterpolated =
        Enumerable.Range(0, (int)(1 + (dStopFreqHz - dStartFreqHz) / desiredStepHz)).
        Select(x => dStartFreqHz + desiredStepHz * x).ToArray();
      double[] YInterpolated =
        XInterpolated.Select(x => interpolatedDataXY.Interpolate(x)).ToArray();


      // --------------- xfer back -------------
      Chart.listFreqsMHz_CondensedAveraged.Clear();
      Chart.listAmplitudesDBM_CondensedAveraged.Clear();

      // The output length is fixed at CONDENSED_SIZE_LORES, not XInterpolated.Length. The grid
      // must hold at least that many points; otherwise indexing throws after the Clear calls,
      // leaving the lists partly filled and the error reported.
      for (int i = 0; i < RTLSDRUtils.MyRtlSdr.CONDENSED_SIZE_LORES; i++)
      {
        Chart.listFreqsMHz_CondensedAveraged.Add(XInterpolated[i] / 1E6); // current: Hz -> MHz
        Chart.listAmplitudesDBM_CondensedAveraged.Add(YInterpolated[i]);
      }
    }
    catch (Exception ex)
    {
      Logger.Append(ex.Message.ToString());
      MyException(__FILE__(), __LINE__(), ex.Message.ToString());
    }
  }

	//-------------------------------------------------------------------------
	public static void ApplyLinearInterpolation_CondensedCurrent(ulong stepFreqHz)
	{
		// Identical to the averaged variant, but it works on the condensed current lists.
		if (!AppData.IsPermittedToScan)
		{
			return;
		}

		// current
		int size = Chart.listFreqsMHz_CondensedCurrent.Count; 

		//------------------------
		var XRaw = new double[size];
		var YRaw = new double[size];

		double dStartFreqHz = 9.99e+11;
		double dStopFreqHz = -9.99e+11;

		try
		{
			for (int i = 0; i < size; i++)
			{
				// The current frequency and amplitude lists are read by the same index, so they
				// must be the same length.
				XRaw[i] = Chart.listFreqsMHz_CondensedCurrent[i] * 1E6; // currently MHz -> Hz
				YRaw[i] = Chart.listAmplitudesDBM_CondensedCurrent[i];  // unchanged

				if (XRaw[i] > dStopFreqHz)
				{
					dStopFreqHz = XRaw[i];
				}

				if (XRaw[i] < dStartFreqHz)
				{
					dStartFreqHz = XRaw[i];
				}
			}

			// using MathNet
			var interpolatedDataXY = MathNet.Numerics.Interpolation.LinearSpline.InterpolateSorted(XRaw, YRaw);

			double desiredStepHz = stepFreqHz;

			double[] XInterpolated =
				Enumerable.Range(0, (int)(1 + (dStopFreqHz - dStartFreqHz) / desiredStepHz)).
				Select(x => dStartFreqHz + desiredStepHz * x).ToArray();
			double[] YInterpolated =
				XInterpolated.Select(x => interpolatedDataXY.Interpolate(x)).ToArray();


			// --------------- xfer back -------------
			Chart.listFreqsMHz_CondensedCurrent.Clear();
			Chart.listAmplitudesDBM_CondensedCurrent.Clear();

			// As in the averaged variant, exactly CONDENSED_SIZE_LORES points are copied back, so
			// the grid must have at least that many.
			for (int i = 0; i < RTLSDRUtils.MyRtlSdr.CONDENSED_SIZE_LORES; i++)
			{
				Chart.listFreqsMHz_CondensedCurrent.Add(XInterpolated[i] / 1E6); // current: Hz -> MHz
				Chart.listAmplitudesDBM_CondensedCurrent.Add(YInterpolated[i]);
			}
		}
		catch (Exception ex)
		{
			Logger.Append(ex.Message.ToString());
			MyException(__FILE__(), __LINE__(), ex.Message.ToString());
		}
	}

	//===========================================================================
	public static RfExplorer OurRfExplorer { get; set; }
  public static async Task<bool> OnLoadRfeModule()
  {
    try
    {
      // The RfExplorer object is created before detection, so OurRfExplorer is non-null even when
      // the method returns false.
      OurRfExplorer = new RfExplorer();

      // Determine which type of scanner is being used:  RfExplorer or RTLSDR.
      RTLSDRUtils.MyRtlSdr.IsConnected = RTLSDRUtils.MyRtlSdr.CheckForDevice();

      RTLSDRUtils.MyRtlSdr.IsNonlaggingRtlPower = RTLSDRUtils.MyRtlSdr.CheckForNonlaggingRtlPower();

      // Both a connected device and the CheckForNonlaggingRtlPower result are required. If either
      // is missing, the method returns false and the Device fields keep their old values.
      if (RTLSDRUtils.MyRtlSdr.IsConnected && RTLSDRUtils.MyRtlSdr.IsNonlaggingRtlPower)
      {
        Models.Device.RadioModule = "RTL2832U";
				Logger.Append($"Radio Module: {Models.Device.RadioModule}");

				Logger.Append($"OnLoadRfeModule::RadioModule: {Models.Device.RadioModule}");

        // The serial number read from the RTL device is stored on both the RfExplorer object and
        // Models.Device.
        OurRfExplorer.SerialNumber = RTLSDRUtils.MyRtlSdr.GetSerialNumber();
        Models.Device.SerialNumber = OurRfExplorer.SerialNumber;
				Logger.Append($"OnLoadRfeModule::Serial #: {Models.Device.SerialNumber}");
      }
      else
      {
        return false;
      }
    }
    catch (Exception ex)
    {
      // __FILE__() and __LINE__() are evaluated here, so the log names this file and line, not the
      // failing callee.
      Logger.Append($"*** ERROR: OnLoadRfeModule: File:{__FILE__()}, Line{__LINE__()}: {ex.Message.ToString()}");

      return false;
    }
    return true;
  }

  //===========================================================================
  public static async Task<bool> RfExplorer_LcdOnOff(int iOnOff)
  {
    try
    {
      // A null OurRfExplorer means OnLoadRfeModule has not run; the method then reports false
      // without touching the display.
      if (OurRfExplorer == null)
      {
        return false;
      }

      // Only 0 turns the LCD off; any other value, including negatives, turns it on.
      if (iOnOff == 0)
      {
        OurRfExplorer.LcdOff();
      }
      else
      {
        OurRfExplorer.LcdOn();
      }
    }
    catch (Exception ex)
    {
      return true;
    }
    return true;
  }

  //===========================================================================
  public static async Task ErrorMessage_RFExplorer_CouldNotConnect()
  {
		// Paragraphs are separated by blank lines built from the platform newline, so the text
		// wraps the same way on each OS.
		var crlf = Environment.NewLine;

		var strMsg = $"The application failed to detect an RF Explorer device -- the most common " +
      $"causes are mentioned below...";

    var strMsg_1 = $"(1) Please check that the Silicon Labs USB driver is properly installed. The " +
      $"latest CP210x VCP Windows and Mac OSX drivers can be downloaded from here:{crlf}" +
      $"https://www.silabs.com/developers/usb-to-uart-bridge-vcp-drivers?tab=downloads";

    var strMsg_2 = $"(2) Please try a different USB cable -- they are not " +
      $"all created equal.  An RF Explorer device requires that a cable support BOTH " +
      $"power and data.  This is the most common problem.";

    var strMsg_3 = $"(3) Using the built-in LCD Menu, check that the baud rate is set " +
      $"to 500 Kbps (and not 2.4 Kbps).";

		var strMsgAll =
			crlf + strMsg + crlf + crlf +
			strMsg_1 + crlf + crlf +
			strMsg_2 + crlf + crlf +
			strMsg_3 + crlf;

		// MyMessageBox_WithExit closes the main window when OK is pressed, so this message also
		// ends the session.
		await MyMessageBox_WithExit("CONNECTION FAILED", strMsgAll, 500, 800);
  }

  //-------------------------------------------------------------------------
  public static async Task ErrorMessage_RFExplorer_InvalidSweepSteps(int iSweepSteps)
  {
		var crlf = Environment.NewLine;

    // The expected count of 112 appears only in the message text; this method does not check
    // iSweepSteps.
    var strMsg = $"There should be 112 sweep steps per scan -- however, your device " +
      $"reports {iSweepSteps}.";

    var strMsg_1 = $"Please check 'Sweep Points' using the RF Explorer for Windows application.";

    var strMsgAll =
      crlf + strMsg + crlf + crlf +
      strMsg_1 + crlf;

		// As with the connection error, pressing OK closes the main window.
		await MyMessageBox_WithExit("INVALID SWEEP STEPS", strMsgAll, 500, 800);
	}

  //===========================================================================
  public static List<double> ComputeAveragedTraceAmplitudes()
  {
    var averagedAmplitudesDBM = new List<double>();

    var nHistoryCount = Chart.PrevTraces_AmplitudesDBM.Count;

    // With fewer than two history traces there is nothing to average, so a copy of the latest GUI
    // trace is returned.
    switch (nHistoryCount)
    {
      case 0:
      case 1:
        averagedAmplitudesDBM = new List<double>(Chart.GuiTraceAmplitudesDBM); // latest
        break;

      default:
        var nTraceCount = Chart.GuiTraceAmplitudesDBM.Count;  // trace frequencies in MHz
        var nHocCount = nHistoryCount;

        // The copy only sizes the result; every entry is overwritten by the loop.
        averagedAmplitudesDBM = new List<double>(Chart.GuiTraceAmplitudesDBM);  // initialize (copy)
        // Each point is the mean of that index across all history traces; the current GUI trace
        // counts only if it is already in the history. For example, history values -80 and -70 dBm
        // give -75. Every history trace needs at least nTraceCount entries.
        for (var i = 0; i < nTraceCount; i++)
        {
          Double dSumAmplitudesDBM = 0;
          for (int j = 0; j < nHocCount; j++)
          {
            dSumAmplitudesDBM += Chart.PrevTraces_AmplitudesDBM[j][i];
          }
          // linear
          var dAverageAmplitudesDBM = dSumAmplitudesDBM / nHocCount;
          averagedAmplitudesDBM[i] = dAverageAmplitudesDBM;
        }
        break;
      }

    return averagedAmplitudesDBM;
  }

  //===========================================================================
  public static List<double> ComputeMaxholdTraceAmplitudes()
  {
    var maxholdAmplitudesDBM = new List<double>();

    var nHistoryCount = Chart.PrevTraces_AmplitudesDBM.Count;

    // With fewer than two history traces, the current trace is also the max-hold result.
    switch (nHistoryCount)
    {
      case 0:
      case 1:
        maxholdAmplitudesDBM = new List<double>(Chart.GuiTraceAmplitudesDBM); // latest
        break;

      default:
        var nTraceCount = Chart.GuiTraceAmplitudesDBM.Count;       // trace frequencies in MHz

        // The result starts as the stored max-hold trace and takes the pointwise maximum with the
        // current trace. For example, a held -60 and a current -55 give -55.
        // Chart.MaxholdTraceAmplitudesDBM is read but not updated here, so the caller must store
        // the result for the hold to persist.
        maxholdAmplitudesDBM = new List<double>(Chart.MaxholdTraceAmplitudesDBM);  // initialize (copy)
        for (var i = 0; i < nTraceCount; i++)
        {
          var dPrefMax = Math.Max(
            Chart.MaxholdTraceAmplitudesDBM[i],
            Chart.GuiTraceAmplitudesDBM[i]);
          maxholdAmplitudesDBM[i] = dPrefMax;
        }
        break;
    }

    return maxholdAmplitudesDBM;
  }

  //===========================================================================
  public static double FromUI_GetStartFreqMHz()
  {
    double dData = 0;
    try
    {
      // If the control panel is null, the control is not found or its value is null, an exception
      // is thrown. MyException reports it, and the method returns 0.
      var ctrl = MainViewModel._ourControlPanel;  // active ControlPanelView object

      var numctrl = ctrl.Find<NumericUpDown>("NumStartFreq")!;

      // NumericUpDown.Value is a nullable decimal, cast here to double.
      dData = (double)numctrl.Value!;
    }
    catch (Exception OhNo)
    {
      MyException(__FILE__(), __LINE__(), OhNo.Message.ToString());
      return dData;
    }

    return dData;
  }

  //===========================================================================
  public static double FromUI_GetStopFreqMHz()
  {
    double dData = 0;
    try
    {
      var ctrl = MainViewModel._ourControlPanel;  // active ControlPanelView object
      // Same lookup as the start frequency, using the "NumStopFreq" control; any failure returns
      // 0.
      var numctrl = ctrl.Find<NumericUpDown>("NumStopFreq")!;
      dData = (double)numctrl.Value!;
    }
    catch (Exception OhNo)
    {
      MyException(__FILE__(), __LINE__(), OhNo.Message.ToString());
      return dData;
    }

    return dData;
  }

  //===========================================================================
  public static double FromUI_GetThresholdDB()
  {
    double dData = 0;
    try
    {
      // Same lookup pattern against "NumThreshold"; any failure returns 0.
      var ctrl = MainViewModel._ourControlPanel;  // active ControlPanelView object

      var numctrl = ctrl.Find<NumericUpDown>("NumThreshold")!;

      dData = (double)numctrl.Value!;
    }
    catch (Exception OhNo)
    {
      MyException(__FILE__(), __LINE__(), OhNo.Message.ToString());
      return dData;
    }

    return dData;
  }

  //=========================================================================== 
  public static double FromUI_GetBaselineDB()
  {
    double dData = 0;
    try
    {
      // Same lookup pattern against "NumBaseline"; any failure returns 0.
      var ctrl = MainViewModel._ourControlPanel;  // active ControlPanelView object

      var numctrl = ctrl.Find<NumericUpDown>("NumBaseline")!;

      dData = (double)numctrl.Value!;
    }
    catch (Exception OhNo)
    {
      MyException(__FILE__(), __LINE__(), OhNo.Message.ToString());
      return dData;
    }

    return dData;
  }

  //=========================================================================== 
  public static void AdjustBaseline(double dBaselineDB)
  {
    // Sets min and max DB for grid.
    try 
    {
			// For real-time scan.
			Subscan.Autoscale_MinY = dBaselineDB;
			// The display window spans 40 dB up from the baseline. For example, a baseline of -100
			// gives -100 to -60 dB.
			Subscan.Autoscale_MaxY = Subscan.Autoscale_MinY + 40;

      // For user-selected freq range.
			Subscan.Defaultscale_MinY = dBaselineDB;
			// The user-selected-range scale gets the same 40 dB window, so both views stay
			// aligned.
			Subscan.Defaultscale_MaxY = Subscan.Defaultscale_MinY + 40;

			// For RTL-SDR.
      RTLSDRUtils.MyRtlSdr.MIN_DB = dBaselineDB;

			// For Chart.cs.
      Settings.CurrentBaselineDB = dBaselineDB;
    }
    catch (Exception ex)
    {
      // Any exception is swallowed, so some of the settings above may already have changed.
      return;
    }

    return;
  }

  //===========================================================================
  public static bool AreSimilar(double dActual, double dExpected, double dEpsilon)
  {
		// The test is inclusive: 10.0 and 10.5 with epsilon 0.5 count as similar. A negative
		// epsilon makes the result always false.
		if (Math.Abs(dActual - dExpected) <= dEpsilon)
    {
      return true;
    }
    return false;
  }

  //===========================================================================
  public static string AppendFileExtension(
      string strFilename,
      string strExtension)
  {
    var nFilename = strFilename.Length;
    var nExtension = strExtension.Length;
    // Matches the extension at the end of the name only, so "a.log.bak" with ".log" becomes
    // "a.log.bak.log".
    if (strFilename.EndsWith(strExtension))
    {
      if (strFilename.EndsWith(strExtension))
      {
        return strFilename;
      }
    }
    // A name without the extension gets it appended as is: "scan" with ".csv" becomes "scan.csv".
    return $"{strFilename}{strExtension}";
  }

  //===========================================================================
  public static bool CheckForInternetConnection()
  {
    try
    {
      // Sends one ICMP echo with a 32-byte buffer and a 1000 ms timeout. Any exception, such as no
      // network or no permission to ping, counts as no connection.
      using var ping = new Ping();
      var host = "8.8.8.8";
      var buffer = new byte[32];
      var timeout = 1000;
      var pingOptions = new PingOptions();
      var reply = ping.Send(host, timeout, buffer, pingOptions);

      return (reply.Status == IPStatus.Success);
    }
    catch (Exception)
    {
      return false;
    }
  }

  //===========================================================================
  public static bool CheckDriverInstalled_Silabs()
  {
    bool bDriverIsPresent = false;  // assume false until proven otherwise

    try
    {
			// Only Windows and macOS are checked; on any other OS the result stays false.
			if (AppData.OurOperatingSystemType == OSPlatform.Windows)
      {
        var start = new ProcessStartInfo
        {
          FileName = "driverquery.exe",
          RedirectStandardOutput = true,
          UseShellExecute = false,
          CreateNoWindow = true, // hide command window
          WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden, // don't show a command window
        };

        using (var proc = Process.Start(start))
        {
          if (proc != null)
          {
            // The output is read to the end before WaitForExit. This order avoids a deadlock when
            // the child fills the redirected output pipe.
            var result = proc.StandardOutput.ReadToEnd();

            proc.WaitForExit();

            // The driver counts as present if its name appears anywhere in the driverquery
            // listing.
            if (result.Contains("silabser"))
            {
              bDriverIsPresent = true;
            }
          }
        }
      }
      else if (AppData.OurOperatingSystemType == OSPlatform.OSX)
      {
        // On macOS, presence is judged by a matching device node in the /dev listing.
        var start = new ProcessStartInfo
        {
          FileName = "ls",
          Arguments = "-al /dev",
          RedirectStandardOutput = true,
          UseShellExecute = false,
          CreateNoWindow = true, // hide command window
          WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden, // don't show a command window
        };

				using (var proc = Process.Start(start))
				{
	        if (proc != null)
	        {
	          var result = proc.StandardOutput.ReadToEnd();

	          proc.WaitForExit();

	          if (result.Contains("tty.SLAB_USB"))
	          {
	            bDriverIsPresent = true;
	          }
	        }
				}
			}
		}
    catch (Exception ex)
    {
      // A failure to start or read the process is reported through MyException and treated as not
      // installed.
      MyException(__FILE__(), __LINE__(), ex.Message.ToString());

      return false;
    }

    return bDriverIsPresent;
  }

  //===========================================================================
  public static async Task OnTestConnect()
  {
    // The window is shown without blocking. The loop then polls once per second until
    // ConnectStatus changes from -1, so it ends only when code elsewhere sets another value.
    ConnectWindow window = new ConnectWindow
    {
      DataContext = AppData.m_ConnectViewModel
    };

    AppData.m_ConnectWindow = window; // for future reference (from ConnectViewModel)

    // ConnectStatus is reset to -1 before Show so a value left from an earlier run cannot end the
    // wait at once.
    AppData.ConnectStatus = -1;
    window.Show();

    do
    {
      await Task.Delay(1000);
    } while (-1 == AppData.ConnectStatus);
  }

  //===========================================================================
  public static async Task OnInstallRtlSdr()
  {
    // Same show-then-poll pattern as OnTestConnect, waiting on RtlSdrToolsStatus instead.
    RtlSdrTools window = new RtlSdrTools
    {
      DataContext = AppData.m_RtlSdrToolsViewModel
    };

    AppData.m_RtlSdrToolsWindow = window; // for future reference (from RtlSdrToolsViewModel)

    // The reset before Show makes the loop wait for a fresh result.
    AppData.RtlSdrToolsStatus = -1;
    window.Show();

    do
    {
      await Task.Delay(1000);
    } while (-1 == AppData.RtlSdrToolsStatus);
  }

  //===========================================================================
  public static void CloseAllWindows()
  {
    // Each window is closed only if it exists and is visible. The main window is closed first,
    // then the auxiliary windows.
    if (AppData.m_MainWindow != null)
    {
      if (AppData.m_MainWindow.IsVisible)
      {
        AppData.m_MainWindow.Close();
      }
    }


    if (AppData.m_AboutBox != null)
    {
      if (AppData.m_AboutBox.IsVisible)
      {
        AppData.m_AboutBox.Close();
      }
    }

    if (AppData.m_ConnectWindow != null)
    {
      if (AppData.m_ConnectWindow.IsVisible)
      {
        AppData.m_ConnectWindow.Close();
      }
    }

    if (AppData.m_LicenseWindow != null)
    {
      if (AppData.m_LicenseWindow.IsVisible)
      {
        AppData.m_LicenseWindow.Close();
      }
    }

    if (AppData.m_VersionWindow != null)
    {
      if (AppData.m_VersionWindow.IsVisible)
      {
        AppData.m_VersionWindow.Close();
      }
    }
  }

  //=============================================================================
  public static ISeries[] Series { get; set; }

  //===========================================================================
  public static int __LINE__([CallerLineNumber] int lineNumber = 0) => lineNumber;
  /// <summary>
  /// The Caller attributes make the compiler fill in the calling site's line number and source
  /// path, so __LINE__() and __FILE__() with no arguments report where they were called.
  /// </summary>
  public static string __FILE__([CallerFilePath] string fileName = "") => fileName;

  //-------------------------------------------------------------------------
  public static async void MyMessageBox(
    string strTitle, 
    string strMessage,
    int maxWidth = 500, 
    int maxHeight = 800)
  {
    // async void means callers cannot await this box, so code after a call keeps running while the
    // box is open. Any exception is caught here.
    try
    {
      // The message is logged before display, so it is recorded even if the box cannot be shown.
      Logger.Append(strMessage);

      var messageBox = new MessageBox.Avalonia.DTO.MessageBoxStandardParams
      {
        ButtonDefinitions = ButtonEnum.Ok,
      };

      messageBox.ContentTitle = strTitle;
      messageBox.ContentMessage = strMessage;
      messageBox.Icon = Icon.Error;
      messageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
      messageBox.CanResize = false;
      messageBox.MaxWidth = maxWidth;
      // Only half of maxHeight is applied: the default 800 becomes 400.
      messageBox.MaxHeight = maxHeight / 2;
      messageBox.SizeToContent = SizeToContent.WidthAndHeight;
      messageBox.ShowInCenter = true;
      messageBox.Topmost = true;

      var boxWindow =
        MessageBox.Avalonia.MessageBoxManager
          .GetMessageBoxStandardWindow(messageBox);

      // Without a main window to own the dialog, the box is not shown. The method logs, breaks
      // into an attached debugger and returns.
      if (AppData.m_MainWindow == null)
      {
        Logger.Append($"*** INTERNAL ERROR: {nameof(MyMessageBox)}");
        Debugger.Break();

        return;
      }

      await boxWindow.ShowDialog(AppData.m_MainWindow);
    }
    catch (Exception ex)
    {
      Logger.Append($"*** INTERNAL ERROR: {ex.Message}");
      Debugger.Break();
    }
  }

  /// <summary>
  /// Returns a Task, so callers can await until the user dismisses the box, unlike MyMessageBox.
  /// </summary>
  public static async Task MyMessageBox_WithExit(
    string strTitle,
    string strMessage,
    int maxWidth = 500,
    int maxHeight = 800)
  {
    try
    {
      Logger.Append(strMessage);

      var messageBox = new MessageBox.Avalonia.DTO.MessageBoxStandardParams
      {
        ButtonDefinitions = ButtonEnum.Ok,
      };

      messageBox.ContentTitle = strTitle;
      messageBox.ContentMessage = strMessage;
      messageBox.Icon = Icon.Error;
      messageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
      messageBox.CanResize = false;
      messageBox.MaxWidth = maxWidth;
      messageBox.MaxHeight = maxHeight / 2;
      messageBox.SizeToContent = SizeToContent.WidthAndHeight;
      messageBox.ShowInCenter = true;
      messageBox.Topmost = true;

      // Only an Ok result closes the main window; any other result leaves it open.
      if (
          await
          MessageBox.Avalonia.MessageBoxManager
            .GetMessageBoxStandardWindow(messageBox)
              .ShowDialog(AppData.m_MainWindow)
          == MessageBox.Avalonia.Enums.ButtonResult.Ok)
      {
        AppData.m_MainWindow.Close();
      }
    }
    catch (Exception ex)
    {
      Logger.Append($"*** INTERNAL ERROR: {ex.Message}");
      Debugger.Break();
    }
  }

  //===========================================================================
  public static void MyException(string strFile, int iLine, string strException)
  {
    // The log entry comes first and is independent of the message box, which is fire-and-forget
    // because MyMessageBox is async void.
    Logger.Append(strFile, iLine, strException);

    string strMsg = $"File: {strFile}, \nLine: {iLine}, \nError: {strException}";
    // The message puts file, line and error on separate lines.
    MyMessageBox("INTERNAL ERROR", strMsg, 500, 800);

		//* Upload Logfile?
		if (Settings.Hostname_Logfile_IsAvailable)
    {
      // The upload task is not awaited, so reporting returns at once. The uploaded object is named
      // with the "BAD-" prefix, and UploadLogfileToFtpServer swallows its own errors.
      UploadLogfileToFtpServer("BAD");
    }
  }

  //===========================================================================
  public static Stringency GetStringency(string strMonitoredFreqMHz)
  {
    // double.Parse follows the current culture and throws on text that is not a number.
    double dMonitoredFreqMHz = double.Parse(strMonitoredFreqMHz);

    //* Iterate to see if this frequency is 'strictest'.
    foreach (var freqMHz in Monitored.StrictestFreqsMHz)
    {
      // Matching uses exact double equality, so "100.0" matches 100 but a value differing in the
      // last digit does not.
      if (freqMHz == dMonitoredFreqMHz)
      {
        return Stringency.Strictest;
      }
    }

    //* Iterate to see if this frequency is 'moderate'.
    foreach (var freqMHz in Monitored.ModerateFreqsMHz)
    {
      if (freqMHz == dMonitoredFreqMHz)
      {
        return Stringency.Moderate;
      }
    }

    //* Iterate to see if this frequency is 'lenient'.
    foreach (var freqMHz in Monitored.LenientFreqsMHz)
    {
      if (freqMHz == dMonitoredFreqMHz)
      {
        return Stringency.Lenient;
      }
    }

    // A frequency found in none of the three lists is Unknown.
    return Stringency.Unknown;
  }

  //===========================================================================
  public static double DotSeries_GetMinX(ISeries dotSeries)
  {
    var dMinX = -1.0;  // on error

    try
    {
      // Values must be an ObservableCollection of WeightedPoint, as built in
      // ShowThresholdPlusDots. Any other type throws an invalid cast, which returns -1.
      if (((ObservableCollection<LiveChartsCore.Defaults.WeightedPoint>)dotSeries.Values!).Count() < 1)
      {
        return dMinX;
      }

      // This returns the first point's X, which is the smallest only when points were added in
      // ascending X order. A null X throws and yields -1.
      dMinX = (double)((ObservableCollection<LiveChartsCore.Defaults.WeightedPoint>)dotSeries.Values!).ElementAt(0).X!;
    }
    catch (Exception ex)
    {
      Logger.Append(ex.Message.ToString());
      dMinX = -1.0;  // on error
    }

    return dMinX;
  }

  //===========================================================================
  public static double DotSeries_GetMaxX(ISeries dotSeries)
  {
    var dMaxX = -1.0;  // on error

    try
    {
      // Same collection-type requirement as DotSeries_GetMinX; an empty series returns -1.
      var nCount = ((ObservableCollection<LiveChartsCore.Defaults.WeightedPoint>)dotSeries.Values!).Count();
      if (nCount < 1)
      {
        return dMaxX;
      }

      // The last point's X is the largest only when points were added in ascending X order.
      dMaxX = (double)((ObservableCollection<LiveChartsCore.Defaults.WeightedPoint>)dotSeries.Values!).ElementAt(nCount - 1).X!;
    }
    catch (Exception ex)
    {
      Logger.Append(ex.Message.ToString());
      dMaxX = -1.0;  // on error
    }

    return dMaxX;
  }

  //------------------------------------------------------
  public static double ComputeRescaledAmplitude(double xDBM)
  {
    // Maps -120..0 dBm linearly onto 0..100. For example, -60 gives 50 and -30 gives 75; inputs
    // outside that range fall below 0 or above 100.
    var dResult = ((xDBM - -120) / 120.0) * 100;

    return dResult;
  }

  //===========================================================================
  public static double ComputeRescaledThresholdWidth(double xDBM)
  {
    // The distance from the minimum threshold. The divisor below uses the minimum truncated to
    // int.
    var dScalingFactor =
      (xDBM - (double)Settings.MinThresholdDBM!);

    var dResult =
      dScalingFactor / Math.Abs((int)Settings.MinThresholdDBM) * -360;

    // totalWidth(380)-359.xx == 20.xx (initialized value)
    // 20.xx - fabs(dResult) == dResult out of 360

    var dWidth = 380 - Math.Abs(dResult);
    // If MinThresholdDBM is -120, then -120 dBm gives 380, -60 gives 380 - 180 = 200, and 0 gives
    // 380 - 360 = 20.
    return dWidth;
  }

  //===========================================================================
  public static async Task UploadLogfileToFtpServer(string strPrefix = "")
  {
    try
    {
      // The method returns quietly when no log server is available or no log file exists.
      if (!Settings.Hostname_Logfile_IsAvailable)
      {
        return;
      }

      if (!File.Exists(AppData.Filename_LOG))
      {
        return;
      }

      //------------------------------------------------
      string strObjectName = "";
      // A non-empty prefix is joined with a hyphen, as in "BAD-" from MyException; otherwise the
      // name is the license key plus ".log".
      if (strPrefix.Length > 0)
      {
        strObjectName = $"{strPrefix}-{Avalonia.Common.Licensor.AssociatedLicenseKey}.log";
      }
      else
      {
        strObjectName = $"{Avalonia.Common.Licensor.AssociatedLicenseKey}.log";
      }

      MyFTP ftp = new MyFTP();

      // Deleting any existing object first lets the upload replace it.
      if (await MyFTP.DoesFileExist(strObjectName, "logfiles"))
      {
        await MyFTP.DeleteFile(strObjectName, "logfiles");
      }

      // The second check means the upload runs only if the old object is really gone. If the
      // delete failed, nothing is uploaded.
      if (!await MyFTP.DoesFileExist(strObjectName, "logfiles"))
      {
        await MyFTP.UploadFileAsync(AppData.Filename_LOG, strObjectName, "logfiles");
      }
    }
    catch (Exception ex)
    {
    }
  }
}
