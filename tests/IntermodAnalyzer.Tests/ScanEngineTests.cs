/*
 * Tests the scan pipeline from rtl_power-style text rows to traces, charts and table levels. Row
 * builds text lines, MyRtlSdr.ParseRow turns them into Subscan objects, Scan.GuiSubscans collects
 * them, and MyRtlSdr.CloseSweep turns them into a trace. CloseSweep fills the static Chart lists
 * that the averaged, max-hold, condensed, waterfall, density and table code read. Because that
 * state is shared, ResetTraces restores a 470–475 MHz range and empty traces before the tests that
 * count sweeps. The UI tests start and stop scans through the control panel toggle and look for
 * the rtl_power process under /proc.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Headless.XUnit;
using FenraLia.Models;
using FenraLia.RTLSDRUtils;
using FenraLia.ViewModels;
using FenraLia.Utilities;
using FenraLia.Views;
using LiveChartsCore.Defaults;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Avalonia;
using Xunit;
using static IntermodAnalyzer.Tests.TestApp;
using Chart = FenraLia.Models.Chart;

namespace IntermodAnalyzer.Tests;

public class ScanEngineTests
{
    /// <summary>
    /// Fields are date, time, low and high edge in Hz, a 25 kHz bin step and a sample count, then
    /// one level per bin; 100 bins fill the 2.5 MHz between the edges.
    /// </summary>
    static string Row(double lowMHz, IEnumerable<double> levels)
        => $"2026-12-13, 10:00:00, {lowMHz * 1e6:0}, {(lowMHz + 2.5) * 1e6:0}, 25000.00, 10, " + string.Join(", ", levels);

    /// <summary>One sweep of 470 to 475 MHz at one level, with a carrier at 471 MHz when asked.</summary>
    static void Sweep(double level, bool carrier = false)
    {
        // Two rows of 100 bins make one 200-point sweep. Bin 40 of the first row sits at 470 + 40
        // × 0.025 = 471.0 MHz.
        foreach (double low in new[] { 470.0, 472.5 })
        {
            double[] levels = Enumerable.Repeat(level, 100).ToArray();
            if (carrier && low == 470.0) levels[40] = -20;
            Scan.GuiSubscans.Add(MyRtlSdr.ParseRow(Row(low, levels)));
        }
        MyRtlSdr.CloseSweep();
    }

    static void ResetTraces()
    {
        (MyRtlSdr.CurrentStartFreqMHz, MyRtlSdr.CurrentStopFreqMHz) = (470, 475);
        // Every trace list, the history and the completed count are static and shared between
        // tests, so all are cleared here.
        foreach (var list in new[] { Chart.GuiTraceFrequenciesMHz, Chart.GuiTraceAmplitudesDBM, Chart.MaxholdFrequenciesMHz, Chart.MaxholdTraceAmplitudesDBM })
            list.Clear();
        Chart.PrevTraces_AmplitudesDBM.Clear();
        Chart.Count_CompletedTraces = 0;
    }

    static bool RtlPowerRunning()
        => Directory.GetDirectories("/proc").Any(d => File.Exists(d + "/cmdline") && File.ReadAllText(d + "/cmdline").Contains("rtl_power\0-f"));

    static void Toggle(bool on)
    {
        ToggleButton toggle = MainViewModel._ourControlPanel.Find<ToggleButton>("StartStopToggleButton");
        toggle.IsChecked = on;
        // Setting IsChecked does not run the button's command, so the command is executed directly
        // with its parameter. A stop then waits until no rtl_power process is left.
        toggle.Command.Execute(toggle.CommandParameter);
        if (!on) Assert.True(Pump(() => !RtlPowerRunning()));
    }

    static void SelectMode(int index) => AppData.m_MainWindow.Find<TabControl>("ModeTabs").SelectedIndex = index;

    [Fact]
    public void Rows_parse_into_subscans_and_bad_rows_count_their_bins()
    {
        // The 2 dB correction is added to every level, so −40.0 becomes −38.0.
        Device.CorrectionDB = 2;
        Settings.Count_BadDataPoints = 0;
        Subscan subscan = MyRtlSdr.ParseRow("2026-12-13, 10:00:00, 470000000, 470100000, 25000.00, 10, -40.0, -41.5, -39.0, -38.25");
        Device.CorrectionDB = 0;
        // Bin frequencies follow from the low edge and the 25 kHz step.
        Assert.Equal(new[] { 470.0, 470.025, 470.05, 470.075 }, subscan.FrequenciesMHz);
        Assert.Equal(new[] { -38.0, -39.5, -37.0, -36.25 }, subscan.AmplitudesDBM);

        // A row with a nan level, an unreadable edge or no fields at all returns null. The
        // bad-point count rises by the levels each row carries, 3 and 2, and by 1 for the text
        // line.
        Assert.Null(MyRtlSdr.ParseRow("2026-12-13, 10:00:00, 470000000, 470100000, 25000.00, 10, -40.0, nan, -39.0"));
        Assert.Null(MyRtlSdr.ParseRow("2026-12-13, 10:00:00, 470000000, x, 25000.00, 10, -40.0, -41.0"));
        Assert.Null(MyRtlSdr.ParseRow("rtl_power: tuner error"));
        Assert.Equal(3 + 2 + 1, Settings.Count_BadDataPoints);
        Settings.Count_BadDataPoints = 0;
    }

    [Fact]
    public void Sweeps_become_traces_averaged_over_the_last_iterations()
    {
        ResetTraces();
        AppData.IsPermittedToScan = true;
        try
        {
            Sweep(-50, carrier: true);
            // Six sweeps in all: −50 with the carrier, then −49 up to −45.
            for (int k = 1; k < 6; k++) Sweep(-50 + k);
        }
        finally { AppData.IsPermittedToScan = false; }

        Assert.Equal(200, Chart.GuiTraceFrequenciesMHz.Count);
        Assert.Equal(470.0, Chart.GuiTraceFrequenciesMHz[0], 6);
        Assert.Equal(474.975, Chart.GuiTraceFrequenciesMHz[^1], 6);
        Assert.Equal(Chart.NTraceIterations, Chart.PrevTraces_AmplitudesDBM.Count);
        // −46.5 is the mean of the last four sweeps, −48, −47, −46 and −45, so the earlier sweeps
        // no longer count toward the average.
        Assert.Equal(-46.5, Chart.AveragedTraceAmplitudesDBM[0], 6);
        Assert.Equal(-46.5, MyRtlSdr.MinAmplitudeAveragedTrace, 6);
        // Max hold keeps the highest reading at each bin: −45 at bin 0, and the −20 carrier from
        // the first sweep at bin 40.
        Assert.Equal(-45, Chart.MaxholdTraceAmplitudesDBM[0], 6);
        Assert.Equal(-20, Chart.MaxholdTraceAmplitudesDBM[40], 6);
        Assert.Equal(MyRtlSdr.CONDENSED_SIZE_LORES, Chart.listAmplitudesDBM_CondensedAveraged.Count);
        Assert.Equal(MyRtlSdr.CONDENSED_SIZE_LORES, Chart.listFreqsMHz_CondensedCurrent.Count);
        Assert.Equal(6, Chart.Count_CompletedTraces);
        // Closing a sweep empties the subscan buffer.
        Assert.Empty(Scan.GuiSubscans);
        Assert.True(Subscan.Subscans_Have_Completed);
    }

    [Fact]
    public void Condensed_frequencies_are_padded_on_the_raster_past_the_trace_end()
    {
        List<double> frequencies = Enumerable.Range(0, 250).Select(i => 470 + i * 0.025).ToList();
        List<double> condensed = DataCondensor.CreateCondensedList(frequencies, MyRtlSdr.CONDENSED_SIZE_LORES, ListDataType.FreqMHz);
        // Each condensed point moves on by three raw bins, 0.075 MHz, and points past the last raw
        // bin keep the same step.
        Assert.Equal(Enumerable.Range(0, MyRtlSdr.CONDENSED_SIZE_LORES).Select(k => 470 + k * 0.075), condensed, (a, b) => Math.Abs(a - b) < 1e-6);
    }

    [Fact]
    public void Table_rows_take_the_peak_near_their_own_frequency_and_none_outside_the_trace()
    {
        ResetTraces();
        AppData.IsPermittedToScan = true;
        Sweep(-50, carrier: true);
        AppData.IsPermittedToScan = false;
        var lists = new[] { Monitored.MonitoredFreqsMHz, Monitored.StrictestFreqsMHz, Monitored.ModerateFreqsMHz, Monitored.LenientFreqsMHz };
        List<double>[] saved = lists.Select(l => l.ToList()).ToArray();
        try
        {
            foreach (var list in lists) list.Clear();
            Monitored.MonitoredFreqsMHz.AddRange(new[] { 470.5, 471.0, 480.0 });
            Monitored.StrictestFreqsMHz.Add(470.5);
            Monitored.ModerateFreqsMHz.Add(471.0);
            Monitored.LenientFreqsMHz.Add(480.0);

            // With these flags the strictest row at 470.5 is left out, leaving only 471 and 480.
            var rows = Monitored.CreateTableData(false, true, true);
            Assert.Equal(new[] { "471", "480" }, rows.Select(r => r.MonitoredFreqMHz));
            // The 471 row reads the −20 carrier, and 480 MHz lies beyond the 475 MHz end of the
            // trace, so it gets −9999.
            Assert.Equal(-20, rows[0].MonitoredAmplitudeDBM);
            Assert.Equal(-9999, rows[1].MonitoredAmplitudeDBM);
        }
        finally
        {
            for (int k = 0; k < lists.Length; k++) { lists[k].Clear(); lists[k].AddRange(saved[k]); }
        }
    }

    static List<WeightedPoint> HeatPoints(CartesianChart chart) => ((HeatSeries<WeightedPoint>)chart.Series.Single()).Values.Cast<WeightedPoint>().ToList();

    [AvaloniaFact]
    public void Waterfall_rows_keep_each_column_own_reading_and_take_a_wider_width()
    {
        (Settings.CurrentBaselineDB, Settings.CurrentThresholdDBM) = (-50, -30);
        CartesianChart chart = new CartesianChart();
        // Prep sets up the single heat series that HeatPoints reads back.
        Waterfall.Prep(chart);
        Chart.AveragedTraceAmplitudesDBM = Enumerable.Repeat(-50.0, 600).ToList();
        Chart.listAmplitudesDBM_CondensedAveraged = Enumerable.Repeat(-50.0, 150).ToList();
        Chart.listAmplitudesDBM_CondensedAveraged[10] = -20;

        Assert.True(Waterfall.Show(chart));
        List<WeightedPoint> points = HeatPoints(chart);
        // 150 condensed columns times 200 rows.
        Assert.Equal(150 * 200, points.Count);
        // In row 0 the hottest point is column 10, the only column given −20 dBm.
        Assert.Equal(10, points.Where(p => p.Y == 0).MaxBy(p => p.Weight).X);
    }

    [AvaloniaFact]
    public void Density_hit_heats_five_rows_of_its_own_column_once()
    {
        (Settings.CurrentBaselineDB, Settings.CurrentThresholdDBM) = (-50, -30);
        CartesianChart chart = new CartesianChart();
        DensityChart.PrepDensityMap(chart);
        // Set before ShowDensityMap runs. The −25 dBm hit in column 10 is then expected to heat
        // rows 28 to 32 with weight 8 each, and nothing else.
        DensityChart.Counter_DensityUpdates = 1;
        Chart.AveragedTraceAmplitudesDBM = Enumerable.Repeat(-50.0, 400).ToList();
        Chart.listAmplitudesDBM_CondensedAveraged = Enumerable.Repeat(-50.0, MyRtlSdr.CONDENSED_SIZE_LORES).ToList();
        Chart.listAmplitudesDBM_CondensedAveraged[10] = -25;

        Assert.True(DensityChart.ShowDensityMap(chart));
        // -25 dBm lies 25 dB above the baseline: row 30 of 60.
        Assert.Equal(new[] { (10.0, 28.0, 8.0), (10, 29, 8), (10, 30, 8), (10, 31, 8), (10, 32, 8) },
            HeatPoints(chart).Where(p => p.Weight > 0).Select(p => ((double)p.X, (double)p.Y, (double)p.Weight)).OrderBy(p => p.Item2));
    }

    [AvaloniaFact]
    public void Narrow_monitored_band_reads_the_level_of_its_trace_point()
    {
        Start();
        ResetTraces();
        AppData.IsPermittedToScan = true;
        Sweep(-50, carrier: true);
        AppData.IsPermittedToScan = false;
        MonitoredBand band = MonitoredBandsViewModel.MonitoredBands[0];
        (double start, double stop) = (band.StartFrequencyMhz, band.StopFrequencyMhz);
        (band.StartFrequencyMhz, band.StopFrequencyMhz, band.IsSelected) = (471.025, 471.025, true);
        try
        {
            Wait(UpdateCharts.PlotMonitoredBands(true));
            Assert.Equal(-20, band.AmplitudeDbm);
        }
        finally
        {
            (band.StartFrequencyMhz, band.StopFrequencyMhz, band.IsSelected) = (start, stop, false);
            // Clears the band's history so that other tests see none of these readings.
            band.ResetAmplitudes();
        }
    }

    [AvaloniaFact]
    public void Start_in_spectrum_analysis_draws_the_sweeps_of_the_stand_in_and_stop_ends_it()
    {
        Start();
        UseReceiverStandIn(true);
        SelectMode(0);
        ControlPanel panel = MainViewModel._ourControlPanel;
        // A 470–480 MHz range gives 400 points at 25 kHz, which is checked once two sweeps have
        // completed.
        panel.Find<NumericUpDown>("NumStartFreq").Value = 470;
        panel.Find<NumericUpDown>("NumStopFreq").Value = 480;
        Chart.Count_CompletedTraces = 0;

        Toggle(true);
        Assert.True(Pump(() => Chart.Count_CompletedTraces >= 2, 20000), "no sweep completed");
        Assert.True(RtlPowerRunning());
        // The start frequency control is disabled while scanning and enabled again after the stop.
        Assert.False(panel.Find<NumericUpDown>("NumStartFreq").IsEnabled);
        Assert.Equal(400, Chart.GuiTraceFrequenciesMHz.Count);
        Assert.InRange(Chart.GuiTraceAmplitudesDBM.Max(), -30, -5);
        Assert.InRange(Chart.AveragedTraceAmplitudesDBM.Min(), -50, -40);
        Assert.NotEmpty(SpectrumAnalysisView.OurSpectrumChart.Series);
        Assert.NotEmpty(SpectrumAnalysisView.OurWaterfallChart.Series);
        Assert.NotEmpty(SpectrumAnalysisView.OurThresholdHeatmap.Series);

        Toggle(false);
        int completed = Chart.Count_CompletedTraces;
        // Waiting after the stop with a condition that never holds shows that no further sweep
        // completes.
        Pump(() => false, 2500);
        Assert.False(RtlPowerRunning());
        Assert.Equal(completed, Chart.Count_CompletedTraces);
        Assert.True(panel.Find<NumericUpDown>("NumStartFreq").IsEnabled);
        UseReceiverStandIn(false);
    }

    [AvaloniaFact]
    public void Scans_in_the_list_modes_show_the_level_of_each_scanned_row()
    {
        Start();
        UseReceiverStandIn(true);
        MainViewModel._ourControlPanel.Find<NumericUpDown>("NumStartFreq").Value = 470;
        MainViewModel._ourControlPanel.Find<NumericUpDown>("NumStopFreq").Value = 480;
        try
        {
            SelectMode(1);
            Toggle(true);
            Assert.True(Pump(() => SmartFrequenciesViewModel.SmartFrequencies.All(f => f.AmplitudeDbm > -48 && f.ProgressColor != null), 20000));
            // Rows above the threshold turn red and all others turn green.
            Assert.All(SmartFrequenciesViewModel.SmartFrequencies, f => Assert.Equal(f.AmplitudeDbm > Settings.CurrentThresholdDBM ? Avalonia.Media.Colors.Red : Avalonia.Media.Colors.Green, f.ProgressColor.Color));
            Toggle(false);

            SelectMode(2);
            MonitoredFrequency picked = MonitoredFrequenciesViewModel.MonitoredFrequencies.First(f => f.FrequencyMhz == 504.15);
            MonitoredFrequency other = MonitoredFrequenciesViewModel.MonitoredFrequencies.First(f => f.FrequencyMhz == 470.0);
            picked.IsSelected = true;
            Toggle(true);
            Assert.True(Pump(() => picked.AmplitudeDbm > -48, 20000));
            // Scanning the 504.15 MHz row sets the start 2 MHz below it, at 502.15, and the
            // unselected 470.0 row ends with a different level.
            Assert.Equal(502.15, Settings.CurrentStartFreqMHz.Value, 6);
            Assert.NotEqual(picked.AmplitudeDbm, other.AmplitudeDbm);
            Toggle(false);
            picked.IsSelected = false;

            SelectMode(3);
            MonitoredBand band = MonitoredBandsViewModel.MonitoredBands[1];
            band.IsSelected = true;
            Toggle(true);
            Assert.True(Pump(() => band.AmplitudeDbm > -48, 20000));
            Toggle(false);
            band.IsSelected = false;

            // With nothing selected in this mode, starting shows NONE SELECTED and scanning stays
            // off.
            Toggle(true);
            Assert.Contains("Please select one or more monitored frequencies.", Answer("NONE SELECTED"));
            Assert.False(ControlPanelViewModel._viewModel.IsScanning);
        }
        finally
        {
            // Stops any scan still running and returns to mode 0 even if an assert failed.
            Toggle(false);
            SelectMode(0);
            UseReceiverStandIn(false);
        }
    }

    [AvaloniaFact]
    public void Traces_export_after_a_sweep_and_load_back_as_the_reference()
    {
        Start();
        ResetTraces();
        MainViewModel main = MainViewModel.OurMainViewModel;
        string folder = Directory.CreateTempSubdirectory().FullName;
        string last = Path.Combine(folder, "last.csv"), maxhold = Path.Combine(folder, "maxhold.csv"), broken = Path.Combine(folder, "broken.csv");

        main.ExportLastTrace();
        // Before any sweep the export is refused.
        Assert.Contains("The last spectrum trace is not valid", Answer("ERROR: INVALID SPECTRUM TRACE"));

        AppData.IsPermittedToScan = true;
        Sweep(-50, carrier: true);
        Sweep(-48);
        AppData.IsPermittedToScan = false;
        main.ExportLastTrace();
        PickFile(last);
        main.ExportMaxholdTrace();
        PickFile(maxhold);
        Assert.True(Pump(() => File.Exists(last) && File.Exists(maxhold)));
        string[] lastRows = File.ReadAllLines(last), maxholdRows = File.ReadAllLines(maxhold);
        Assert.Equal(200, lastRows.Length);
        // The last trace is the −48 sweep, and max hold keeps the −20 carrier at 471 MHz in row
        // 40.
        Assert.Equal("470,-48", lastRows[0]);
        Assert.Equal("471,-20", maxholdRows[40]);

        main.AddReferenceTrace();
        PickFile(maxhold);
        // Loading the max-hold file as the reference renames the tab to Reference and disables the
        // start frequency control.
        Assert.True(Pump(() => main.IsValidReferenceTrace));
        Assert.Equal(200, Chart.ReferenceFrequenciesMHz.Count);
        Assert.Equal("Reference", SpectrumAnalysisView._ourSpectrumAnalysisView.Find<TabItem>("DeltaOrRefernce").Header);
        Assert.False(MainViewModel._ourControlPanel.Find<NumericUpDown>("NumStartFreq").IsEnabled);

        // Three columns per row make the file invalid as a trace.
        File.WriteAllText(broken, "470,-50,3\n");
        main.AddReferenceTrace();
        PickFile(broken);
        Assert.Contains("is not a valid spectrum trace", Answer("INVALID CSV FILE"));

        // Removing the reference clears it, brings back the Delta header and enables the start
        // frequency control again.
        main.RemoveReferenceTrace();
        Assert.False(main.IsValidReferenceTrace);
        Assert.Empty(Chart.ReferenceFrequenciesMHz);
        Assert.Equal("Delta", SpectrumAnalysisView._ourSpectrumAnalysisView.Find<TabItem>("DeltaOrRefernce").Header);
        Assert.True(MainViewModel._ourControlPanel.Find<NumericUpDown>("NumStartFreq").IsEnabled);
        (Settings.CurrentStartFreqMHz, Settings.CurrentStopFreqMHz) = (470, 600);
    }
}
