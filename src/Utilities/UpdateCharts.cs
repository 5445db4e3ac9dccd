/*
 * Redraws the chart views after scan data arrive and forces Avalonia to repaint the window. Each
 * Plot method first refreshes its spectrum chart and calls ControlPanelForceRepaint. It does the
 * heavier work only when Subscan.Subscans_Have_Completed is set or a redraw is forced, and it
 * clears that shared flag, so whichever Plot method runs first after a sweep consumes it.
 * PlotSpectrumAnalysis updates every chart of its view and turns chart failures into
 * Settings.LastErrorCode = BadData, which its next call checks before plotting. The three list
 * views copy their collections into arrays from CreateArray, map each frequency or band edge onto
 * an index of Chart.GuiTraceFrequenciesMHz, take the peak of Chart.GuiTraceAmplitudesDBM there,
 * and write back an amplitude and a green or red colour judged against
 * Settings.CurrentThresholdDBM.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Avalonia.Media;
using Avalonia.Controls;
using Avalonia.Threading;
using Avalonia.Layout;

using FenraLia.Models;
using FenraLia.ViewModels;
using FenraLia.Views;

namespace FenraLia.Utilities
{
    public class UpdateCharts
    {
        /// <summary>
        /// Nudges the window into redrawing: it re-measures three numeric boxes on the control
        /// panel, flips the window background's alpha byte, then pumps queued dispatcher work at
        /// Render priority. It is awaited at the start and end of each Plot method, so every chart
        /// update is followed by a forced repaint.
        /// </summary>
        public static async Task ControlPanelForceRepaint()
        {
            try
            {
                if(MainViewModel._ourMainWindow is not null)
                {
                    // Each box is found by name and skipped if Find returns null, so a missing
                    // control leaves the other two still invalidated.
                    var control = MainViewModel._ourControlPanel.Find<NumericUpDown>("NumStartFreq");
                    if (control is not null)
                    {
                        control.InvalidateMeasure();
                    }

                    control = MainViewModel._ourControlPanel.Find<NumericUpDown>("NumStopFreq");
                    if (control is not null)
                    {
                        control.InvalidateMeasure();
                    }

                    control = MainViewModel._ourControlPanel.Find<NumericUpDown>("NumThreshold");
                    if (control is not null)
                    {
                        control.InvalidateMeasure();
                    }

                    // By changing the can resize property, we're allowing windows to render.
                    // Without this statement here, the resizing event number matching code never runs....
                    MainViewModel._ourMainWindow.CanResize = true;

                    // The following if statement forces window resizing events.
                    // It causes Avalonia to repaint the entire window continuously, 
                    // even if absolutely nothing has changed!!! Very wasteful of resources.
                    if (LastResizeVal == 0)
                    {
                        // Toggle trace: the first call goes 0 to 1 and sets alpha 0. Later calls
                        // alternate between -1 with alpha 1 and 1 with alpha 0. The background
                        // therefore changes on every call, so Avalonia always has a property
                        // change to render. The RGB bytes stay the same and only the alpha byte
                        // moves between 0 and 1.
                        LastResizeVal = 1;
                        MainViewModel._ourMainWindow.Background = new SolidColorBrush(new Color(0, 11, 11, 11), 1);
                    }
                    else if (LastResizeVal == 1)
                    {
                        LastResizeVal = -1;
                        MainViewModel._ourMainWindow.Background = new SolidColorBrush(new Color(1, 11, 11, 11), 1);
                    }
                    else if (LastResizeVal == -1)
                    {
                        LastResizeVal = 1;
                        MainViewModel._ourMainWindow.Background = new SolidColorBrush(new Color(0, 11, 11, 11), 1);
                    }

                    // Runs the dispatcher's queued jobs of Render priority and above now, so the
                    // invalidations and background change just queued are drawn before the caller
                    // continues.
                    Dispatcher.UIThread.RunJobs(DispatcherPriority.Render);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Three-state toggle for ControlPanelForceRepaint. It is 0 only until the first repaint
        /// and afterwards alternates between 1 and -1.
        /// </summary>
        private static double LastResizeVal = 0;

        /// <summary>
        /// Redraws the Spectrum Analysis view. A pending BadData error stops the scan and prompts
        /// the user instead of plotting. Without a completed sweep, only the main spectrum chart is
        /// refreshed.
        /// </summary>
        public async static Task PlotSpectrumAnalysis()
        {
            try
            {
                await UpdateCharts.ControlPanelForceRepaint();

                // LastErrorCode may have been set by a chart failure below during an earlier call,
                // so the error is handled one call after it happened and no chart is drawn on this
                // call.
                if (Settings.LastErrorCode == ErrorCodes.BadData)
                {
                    ControlPanelViewModel.StopScanning();

                    string LogFilename = Avalonia.Common.Logger.LogFilename;
                    string sMessage = "An error has been detected in the trace data. " +
                        "Please send the log file created at " + LogFilename + " to support@vendor.example" +
                        "\n\nDo you wish to enable diagnostic data logging?";
                    // The log upload happens before the dialog, so it does not depend on the
                    // user's answer.
                    if (Settings.Hostname_Logfile_IsAvailable)
                    {
                        Support.UploadLogfileToFtpServer("BAD");
                    }
                    var message = await MyMessageBox.ShowSimpleYesNo("BAD DATA", sMessage, 500, 800);
                    // Answering yes only turns diagnostic data logging on. Either way the method
                    // returns without plotting.
                    if (message)
                    {
                        Settings.EnableDiagnosticDataLogging = true;
                    }
                    return;
                }

                // Read once so that both branches pass the same max-hold state. Only this view
                // passes it to Update2; the other views pass false in that position.
                var IsMaxholdChecked = ControlPanelViewModel._viewModel.IsMaxholdChecked;

                if (Subscan.Subscans_Have_Completed)
                {
                    // Cleared at once so later calls skip this full redraw until the next sweep
                    // completes. This flag is also cleared by the three list-view plot methods.
                    Subscan.Subscans_Have_Completed = false;

                    // A nonzero bad-point count makes the control panel refresh its own UI before
                    // the charts are redrawn.
                    if(Settings.Count_BadDataPoints != 0)
                    {
                        MainViewModel._ourControlPanel!.UpdateControlPanelUI();
                    }

                    Support.AdjustBaseline(RTLSDRUtils.MyRtlSdr.MinAmplitudeAveragedTrace);

                    // Takes care of hiding or showing all keys relevant to Spectrum Chart
                    // Note: OurSpectrumChart.IsVisible is set in this function:
                    SpectrumChart.ShowEmptyCharts();

                    // Takes care of drawing an empty chart for when "OnlyShowConnectedSeries" is checked
                    SpectrumChart.ShowEmpty(SpectrumAnalysisView.OurSpectrumChart, true);

                    // The delta chart is prepared here, ahead of the spectrum, averaged and other
                    // charts, but only updated at the end, after all of them.
                    DeltaTrace.PrepSpectrumTrace(SpectrumAnalysisView.OurDeltaChart);

                    SpectrumChart.Update2(SpectrumAnalysisView.OurSpectrumChart, true, false, true, IsMaxholdChecked, true, false);
                    AveragedTrace.Update(SpectrumAnalysisView.OurAveragedTrace, false);

                    // A false return from any of the three map charts is only logged and recorded
                    // as BadData. Plotting carries on, and the next call stops the scan.
                    if (Waterfall.Show(SpectrumAnalysisView.OurWaterfallChart) == false)
                    {
                        Avalonia.Common.Logger.Append("*** ERROR: PlotSpectrumAnalysis: Bad data: Waterfall.Show");
                        Settings.LastErrorCode = ErrorCodes.BadData;
                    }

                    if (DensityChart.ShowDensityMap(SpectrumAnalysisView.OurDensityChart) == false)
                    {
                        Avalonia.Common.Logger.Append("*** ERROR: PlotSpectrumAnalysis: Bad data: DensityChart.ShowDensityMap");
                        Settings.LastErrorCode = ErrorCodes.BadData;
                    }
                    // The second spectrum chart is updated even when the density map reported a
                    // failure just above.
                    DensityChart.UpdateSpectrumTrace(SpectrumAnalysisView.OurSpectrumChart2);

                    if (ThresholdHeatmap.ShowHeatmap(SpectrumAnalysisView.OurThresholdHeatmap) == false)
                    {
                        Avalonia.Common.Logger.Append("*** ERROR: PlotSpectrumAnalysis: Bad data: ThresholdHeatmap.ShowHeatmap");
                        Settings.LastErrorCode = ErrorCodes.BadData;
                    }
                    ThresholdChart.UpdateTraces(SpectrumAnalysisView.OurThresholdChart);

                    DeltaTrace.Update(SpectrumAnalysisView.OurDeltaChart);
                    // Repaints again after the full chart set, since the repaint at the top ran
                    // before any of these charts changed.
                    await UpdateCharts.ControlPanelForceRepaint();

                    return;
                }
                else
                {
                    // Between completed sweeps only the main spectrum chart is redrawn, so partial
                    // data still appears while the other charts wait for the sweep.
                    SpectrumChart.Update2(SpectrumAnalysisView.OurSpectrumChart, true, false, true, IsMaxholdChecked, true, false);
                    await UpdateCharts.ControlPanelForceRepaint();
                    return;
                }
            }
            catch (Exception err)
            {
                // Any exception ends the redraw and is reported with its message. Charts updated
                // before the throw keep their new data.
                Support.MyException(Support.__FILE__(), Support.__LINE__(), err.Message);
            }
        }

        /// <summary>
        /// Builds an array with every slot holding a new T, so callers can set fields without null
        /// checks. A length of 0 gives an empty array, and a negative length throws when the array
        /// is allocated.
        /// </summary>
        public static T[] CreateArray<T>(int length) where T : new()
        {
            var array = new T[length];
            for (int n = 0; n < length; ++n)
            {
                array[n] = new T();
            }
            return array;
        }

        /// <summary>
        /// Updates each smart frequency with the peak trace amplitude near it and colours it
        /// against the threshold. The spectrum chart and a repaint run on every call, the peak
        /// search only after a completed sweep or when forced.
        /// </summary>
        public async static Task PlotSmartFrequencies(bool bForceRedraw = false)
        {
            try
            {
                SpectrumChart.Update2(SmartFrequenciesView.OurLvcSpectrumChart, true, false, true, false, true, false);

                await UpdateCharts.ControlPanelForceRepaint();

                if (Subscan.Subscans_Have_Completed || bForceRedraw)
                {
                    Subscan.Subscans_Have_Completed = false;

                    // Both counts are taken once, and every loop below is bounded by these copies
                    // rather than the live collections.
                    var n = Chart.GuiTraceFrequenciesMHz.Count;
                    var iSize = SmartFrequenciesViewModel.SmartFrequencies.Count;

                    // Need three arrays inside main array as the ViewModel.Count could change
                    // between the time the arrays are created and the second forloop below executes
                    // Note: Was getting weird bugs whenever the SmartFrequency.Count changed
                    // i.e. at beginning and end of a scan.
                    var ArrayList = CreateArray<DefaultSmartFrequency.SmartFrequency_ForComputations>(iSize);

                    //Loop around (n) points inside Chart.GuiTraceFrequenciesMHz
                    for (var i = 0; i < iSize; i++)
                    {
                        ArrayList[i] = new DefaultSmartFrequency.SmartFrequency_ForComputations();
                        ArrayList[i].FrequencyMhz = SmartFrequenciesViewModel.SmartFrequencies[i].FrequencyMhz;
                        // Floor of -130 kept for any entry whose frequency is not bracketed by the
                        // trace, including every entry when the trace has fewer than 3 points and
                        // the search loop never runs.
                        ArrayList[i].AmplitudeDbm = -130;
                    }

                    // Half-width of the peak window in trace points on each side of the matched
                    // index.
                    var NumDataPoints = 3;
                    //Loop around (iSize) times for each SmartFrequency
                    for (var i = 0; i < iSize; i++)
                    {
                        var SmartFrequenciesMHz = SmartFrequenciesViewModel.SmartFrequencies[i].FrequencyMhz;

                        var FoundIt = false;
                        // Skip first and last points in chart for error cases
                        //Loop around (n) points inside Chart.GuiTraceFrequenciesMHz
                        for (var a = 1; a < (n - 1); a++)
                        {
                            var prev = Chart.GuiTraceFrequenciesMHz[a - 1];
                            var next = Chart.GuiTraceFrequenciesMHz[a + 1];
                            // Picks the first index whose two neighbours bracket the frequency.
                            // With trace points 99, 100, 101, 102... MHz and a frequency of 102,
                            // the first bracketing index is a=2 (101 MHz), one step below an exact
                            // hit.
                            if (SmartFrequenciesMHz >= prev && SmartFrequenciesMHz <= next)
                            {
                                FoundIt = true;
                                ArrayList[i].idxCenter = a;
                                // With a=2 and a half-width of 3, the start becomes -1 and is
                                // clamped to 0. Near the end, with n=100 and a=98, the stop 101 is
                                // clamped to 99.
                                ArrayList[i].idxStart = a - NumDataPoints;
                                if (ArrayList[i].idxStart < 0)
                                {
                                    ArrayList[i].idxStart = 0;
                                }
                                ArrayList[i].idxStop = a + NumDataPoints;
                                if (ArrayList[i].idxStop > (n - 1))
                                {
                                    ArrayList[i].idxStop = n - 1;
                                }
                                break;
                            }
                        }
                        ArrayList[i].FoundIt = FoundIt;
                    }

                    for (var k = 0; k < iSize; k++)
                    {
                        if (ArrayList[k].FoundIt)
                        {
                            var max = -9999;
                            // The stop index is exclusive. For a=98 and n=100 the window reads
                            // indices 95 to 98, and for a=2 it reads 0 to 4.
                            for (var i = ArrayList[k].idxStart; i < ArrayList[k].idxStop; i++)
                            {
                                if (Chart.GuiTraceAmplitudesDBM[i] > max)
                                {
                                    // Each new peak is truncated toward zero as it is stored. With
                                    // -72.6 then -72.3, the first gives max -72, and -72.3 is not
                                    // above -72, so the result is -72.
                                    max = (int)Chart.GuiTraceAmplitudesDBM[i];
                                }
                            }
                            ArrayList[k].AmplitudeDbm = max;
                        }
                    }

                    //Loop around (iSize) times for each SmartFrequency
                    for (var i = 0; i < iSize; i++)
                    {
                        var dAmplitudeDb = ArrayList[i].AmplitudeDbm;

                        SolidColorBrush ProgressColor;
                        // An amplitude exactly equal to the threshold counts as green. Only values
                        // above the threshold turn red.
                        if (dAmplitudeDb <= Settings.CurrentThresholdDBM)
                        {
                            ProgressColor = new SolidColorBrush(Colors.Green, 1);
                        }
                        else
                        {
                            ProgressColor = new SolidColorBrush(Colors.Red, 1);
                        }

                        SmartFrequenciesViewModel.SmartFrequencies[i].AmplitudeDbm = ArrayList[i].AmplitudeDbm;
                        SmartFrequenciesViewModel.SmartFrequencies[i].ProgressColor = ProgressColor;

                        // cumulative plot garbage collection for this view
                        SmartFrequenciesViewModel.SmartFrequencies[i].AddAmplitude(ArrayList[i].AmplitudeDbm,
                            ArrayList[i].AmplitudeDbm > Settings.CurrentThresholdDBM);
                    }

                    await UpdateCharts.ControlPanelForceRepaint();
                }

            }
            catch (Exception err)
            {
                Support.MyException(Support.__FILE__(), Support.__LINE__(), err.Message);
            }
        }

        /// <summary>
        /// Same peak search as PlotSmartFrequencies for the monitored-frequency list, with a fixed
        /// half-width of 3. Only entries marked selected are written back, and the IsSelected value
        /// used is the one copied at the start.
        /// </summary>
        public async static Task PlotMonitoredFrequencies(bool bForceRedraw = false)
        {
            try
            {
                SpectrumChart.Update2(MonitoredFrequenciesView.OurLvcSpectrumChart, true, false, true, false, false, false);

                await UpdateCharts.ControlPanelForceRepaint();

                if (Subscan.Subscans_Have_Completed || bForceRedraw)
                {
                    Subscan.Subscans_Have_Completed = false;

                    var n = Chart.GuiTraceFrequenciesMHz.Count;
                    var iSize = MonitoredFrequenciesViewModel.MonitoredFrequencies.Count;

                    // Need three arrays inside subarray as the ViewModel.Count could change
                    // between the time the arrays are created and the second forloop below executes
                    // Note: Was getting weird bugs whenever the SmartFrequency.Count changed
                    // i.e. at beginning and end of a scan.
                    var ArrayList = CreateArray<DefaultMonitoredFrequency.MonitoredFrequency_ForComputations>(iSize);

                    //Loop around (n) points inside Chart.GuiTraceFrequenciesMHz
                    for (var i = 0; i < iSize; i++)
                    {
                        ArrayList[i] = new DefaultMonitoredFrequency.MonitoredFrequency_ForComputations();
                        ArrayList[i].FrequencyMhz = MonitoredFrequenciesViewModel.MonitoredFrequencies[i].FrequencyMhz;
                        // IsSelected and Description are copied with the frequency, so the
                        // write-back loop uses the selection as it was when this snapshot was
                        // taken.
                        ArrayList[i].IsSelected = MonitoredFrequenciesViewModel.MonitoredFrequencies[i].IsSelected;
                        ArrayList[i].Description = MonitoredFrequenciesViewModel.MonitoredFrequencies[i].Description;
                        ArrayList[i].AmplitudeDbm = -130;
                    }

                    //Loop around (iSize) times for each MonitoredFrequency
                    for (var i = 0; i < iSize; i++)
                    {
                        var MonitoredFrequenciesMHz = MonitoredFrequenciesViewModel.MonitoredFrequencies[i].FrequencyMhz;

                        var FoundIt = false;
                        // Skip first and last points in chart for error cases
                        //Loop around (n) points inside Chart.GuiTraceFrequenciesMHz
                        for (var a = 1; a < (n - 1); a++)
                        {
                            var prev = Chart.GuiTraceFrequenciesMHz[a - 1];
                            var next = Chart.GuiTraceFrequenciesMHz[a + 1];
                            if (MonitoredFrequenciesMHz >= prev && MonitoredFrequenciesMHz <= next)
                            {
                                FoundIt = true;
                                ArrayList[i].idxCenter = a;
                                ArrayList[i].idxStart = a - 3;
                                if (ArrayList[i].idxStart < 0)
                                {
                                    ArrayList[i].idxStart = 0;
                                }
                                ArrayList[i].idxStop = a + 3;
                                if (ArrayList[i].idxStop > (n - 1))
                                {
                                    ArrayList[i].idxStop = n - 1;
                                }
                                break;
                            }
                        }
                        ArrayList[i].FoundIt = FoundIt;
                    }

                    //Loop around (iSize) times for each MonitoredFrequency
                    for (var k = 0; k < iSize; k++)
                    {
                        if (ArrayList[k].FoundIt)
                        {
                            var max = -9999;
                            // Exclusive stop, as in the smart-frequency search: a match at a=1
                            // reads indices 0 to 3.
                            for (var i = ArrayList[k].idxStart; i < ArrayList[k].idxStop; i++)
                            {
                                if (Chart.GuiTraceAmplitudesDBM[i] > max)
                                {
                                    max = (int)Chart.GuiTraceAmplitudesDBM[i];
                                }
                            }
                            ArrayList[k].AmplitudeDbm = max;
                        }
                    }

                    //Loop around (iSize) times for each MonitoredFrequency
                    for (var i = 0; i < iSize; i++)
                    {
                        // Unselected entries keep their previous amplitude and colour and get no
                        // new history point.
                        if (ArrayList[i].IsSelected)
                        {
                            var dAmplitudeDb = ArrayList[i].AmplitudeDbm;

                            SolidColorBrush ProgressColor;
                            if (dAmplitudeDb <= Settings.CurrentThresholdDBM)
                            {
                                ProgressColor = new SolidColorBrush(Colors.Green, 1);
                            }
                            else
                            {
                                ProgressColor = new SolidColorBrush(Colors.Red, 1);
                            }

                            MonitoredFrequenciesViewModel.MonitoredFrequencies[i].AmplitudeDbm = ArrayList[i].AmplitudeDbm;
                            MonitoredFrequenciesViewModel.MonitoredFrequencies[i].ProgressColor = ProgressColor;

                            // cumulative plot garbage collection for this view
                            MonitoredFrequenciesViewModel.MonitoredFrequencies[i].AddAmplitude(ArrayList[i].AmplitudeDbm,
                                ArrayList[i].AmplitudeDbm > Settings.CurrentThresholdDBM);
                        }
                    }

                    await UpdateCharts.ControlPanelForceRepaint();
                }

            }
            catch (Exception err)
            {
                Support.MyException(Support.__FILE__(), Support.__LINE__(), err.Message);
            }
        }

        /// <summary>
        /// For each monitored band, finds the trace peak between its start and stop frequencies.
        /// Only selected bands are updated, and a band counts as found only when both edges map
        /// onto the trace.
        /// </summary>
        public async static Task PlotMonitoredBands(bool bForceRedraw = false)
        {
            try
            {
                SpectrumChart.Update2(MonitoredBandsView.OurLvcSpectrumChart, true, false, true, false, false, false);

                await UpdateCharts.ControlPanelForceRepaint();

                if (Subscan.Subscans_Have_Completed || bForceRedraw)
                {
                    Subscan.Subscans_Have_Completed = false;

                    var n = Chart.GuiTraceFrequenciesMHz.Count;
                    var iSize = MonitoredBandsViewModel.MonitoredBands.Count;

                    // Need three arrays inside subarray as the ViewModel.Count could change
                    // between the time the arrays are created and the second forloop below executes
                    // Note: Was getting weird bugs whenever the SmartFrequency.Count changed
                    // i.e. at beginning and end of a scan.
                    var ArrayList = CreateArray<DefaultMonitoredBand.MonitoredBand_ForComputations>(iSize);

                    //Loop around (n) points inside Chart.GuiTraceFrequenciesMHz
                    for (var i = 0; i < iSize; i++)
                    {
                        ArrayList[i] = new DefaultMonitoredBand.MonitoredBand_ForComputations();
                        ArrayList[i].StartMhz = MonitoredBandsViewModel.MonitoredBands[i].StartFrequencyMhz;
                        ArrayList[i].StopMhz = MonitoredBandsViewModel.MonitoredBands[i].StopFrequencyMhz;
                        ArrayList[i].IsSelected = MonitoredBandsViewModel.MonitoredBands[i].IsSelected;
                        ArrayList[i].Description = MonitoredBandsViewModel.MonitoredBands[i].Description;
                        ArrayList[i].AmplitudeDbm = -130;
                    }

                    //Loop around (iSize) times for each MonitoredBand
                    for (var i = 0; i < iSize; i++)
                    {
                        // Each band edge is mapped on its own with the same first-bracketing-index
                        // rule used for single frequencies. There is no window around the edges:
                        // the indices themselves bound the peak search.
                        var Band1 = MonitoredBandsViewModel.MonitoredBands[i].StartFrequencyMhz;

                        var FoundIt = false;
                        // Skip first and last points in chart for error cases
                        //Loop around (n) points inside Chart.GuiTraceFrequenciesMHz
                        for (var a = 1; a < (n - 1); a++)
                        {
                            var prev = Chart.GuiTraceFrequenciesMHz[a - 1];
                            var next = Chart.GuiTraceFrequenciesMHz[a + 1];
                            // With trace points 99, 100, 101... MHz, a start of 102 maps to index
                            // 2 (101 MHz) and a stop of 104 maps to index 4 (103 MHz). The peak is
                            // then taken over indices 2 to 4.
                            if (Band1 >= prev && Band1 <= next)
                            {
                                FoundIt = true;
                                ArrayList[i].idxStart = a;
                                break;
                            }
                        }
                        var Band2 = MonitoredBandsViewModel.MonitoredBands[i].StopFrequencyMhz;
                        var FoundIt2 = false;
                        // Skip first and last points in chart for error cases
                        //Loop around (n) points inside Chart.GuiTraceFrequenciesMHz
                        for (var a = 1; a < (n - 1); a++)
                        {
                            var prev = Chart.GuiTraceFrequenciesMHz[a - 1];
                            var next = Chart.GuiTraceFrequenciesMHz[a + 1];
                            if (Band2 >= prev && Band2 <= next)
                            {
                                FoundIt2 = true;
                                ArrayList[i].idxStop = a;
                                break;
                            }
                        }

                        // Both flags are bools, so & needs both edges to be bracketed. A band
                        // reaching past either end of the trace keeps the -130 floor.
                        ArrayList[i].FoundIt = FoundIt & FoundIt2;
                    }

                    //Loop around (iSize) times for each MonitoredBand
                    for (var k = 0; k < iSize; k++)
                    {
                        if (ArrayList[k].FoundIt)
                        {
                            var max = -9999;
                            // The stop index is inclusive, so a band whose edges map to one point
                            // reads that point. Only a stop below the start leaves -9999.
                            for (var i = ArrayList[k].idxStart; i <= ArrayList[k].idxStop; i++)
                            {
                                if (Chart.GuiTraceAmplitudesDBM[i] > max)
                                {
                                    max = (int)Chart.GuiTraceAmplitudesDBM[i];
                                }
                            }
                            ArrayList[k].AmplitudeDbm = max;
                        }
                    }

                    //Loop around (iSize) times for each MonitoredBand
                    for (var i = 0; i < iSize; i++)
                    {
                        if (ArrayList[i].IsSelected)
                        {
                            var dAmplitudeDb = ArrayList[i].AmplitudeDbm;

                            SolidColorBrush ProgressColor;
                            // Same threshold rule as the other views: at or below is green, above
                            // is red.
                            if (dAmplitudeDb <= Settings.CurrentThresholdDBM)
                            {
                                ProgressColor = new SolidColorBrush(Colors.Green, 1);
                            }
                            else
                            {
                                ProgressColor = new SolidColorBrush(Colors.Red, 1);
                            }

                            MonitoredBandsViewModel.MonitoredBands[i].AmplitudeDbm = ArrayList[i].AmplitudeDbm;
                            MonitoredBandsViewModel.MonitoredBands[i].ProgressColor = ProgressColor;

                            // cumulative plot garbage collection for this view
                            MonitoredBandsViewModel.MonitoredBands[i].AddAmplitude(ArrayList[i].AmplitudeDbm,
                                ArrayList[i].AmplitudeDbm > Settings.CurrentThresholdDBM);
                        }
                    }

                    await UpdateCharts.ControlPanelForceRepaint();
                }

            }
            catch (Exception err)
            {
                // An exception stops the remaining band updates. Bands already written in the
                // final loop keep their new values.
                Support.MyException(Support.__FILE__(), Support.__LINE__(), err.Message);
            }
        }
    }
}
