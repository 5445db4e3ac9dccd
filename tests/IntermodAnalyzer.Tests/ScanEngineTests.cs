using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Headless.XUnit;
using FenraLia.Models;
using FenraLia.RTLSDRUtils;
using FenraLia.ViewModels;
using FenraLia.Views;
using Xunit;
using static IntermodAnalyzer.Tests.TestApp;
using Chart = FenraLia.Models.Chart;

namespace IntermodAnalyzer.Tests;

public class ScanEngineTests
{
    static string Row(double lowMHz, IEnumerable<double> levels)
        => $"2026-12-13, 10:00:00, {lowMHz * 1e6:0}, {(lowMHz + 2.5) * 1e6:0}, 25000.00, 10, " + string.Join(", ", levels);

    /// <summary>One sweep of 470 to 475 MHz at one level, with a carrier at 471 MHz when asked.</summary>
    static void Sweep(double level, bool carrier = false)
    {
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
        toggle.Command.Execute(toggle.CommandParameter);
        if (!on) Assert.True(Pump(() => !RtlPowerRunning()));
    }

    static void SelectMode(int index) => AppData.m_MainWindow.Find<TabControl>("ModeTabs").SelectedIndex = index;

    [Fact]
    public void Rows_parse_into_subscans_and_bad_rows_count_their_bins()
    {
        Device.CorrectionDB = 2;
        Settings.Count_BadDataPoints = 0;
        Subscan subscan = MyRtlSdr.ParseRow("2026-12-13, 10:00:00, 470000000, 470100000, 25000.00, 10, -40.0, -41.5, -39.0, -38.25");
        Device.CorrectionDB = 0;
        Assert.Equal(new[] { 470.0, 470.025, 470.05, 470.075 }, subscan.FrequenciesMHz);
        Assert.Equal(new[] { -38.0, -39.5, -37.0, -36.25 }, subscan.AmplitudesDBM);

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
            for (int k = 1; k < 6; k++) Sweep(-50 + k);
        }
        finally { AppData.IsPermittedToScan = false; }

        Assert.Equal(200, Chart.GuiTraceFrequenciesMHz.Count);
        Assert.Equal(470.0, Chart.GuiTraceFrequenciesMHz[0], 6);
        Assert.Equal(474.975, Chart.GuiTraceFrequenciesMHz[^1], 6);
        Assert.Equal(Chart.NTraceIterations, Chart.PrevTraces_AmplitudesDBM.Count);
        Assert.Equal(-46.5, Chart.AveragedTraceAmplitudesDBM[0], 6);
        Assert.Equal(-46.5, MyRtlSdr.MinAmplitudeAveragedTrace, 6);
        Assert.Equal(-45, Chart.MaxholdTraceAmplitudesDBM[0], 6);
        Assert.Equal(-20, Chart.MaxholdTraceAmplitudesDBM[40], 6);
        Assert.Equal(MyRtlSdr.CONDENSED_SIZE_LORES, Chart.listAmplitudesDBM_CondensedAveraged.Count);
        Assert.Equal(MyRtlSdr.CONDENSED_SIZE_LORES, Chart.listFreqsMHz_CondensedCurrent.Count);
        Assert.Equal(6, Chart.Count_CompletedTraces);
        Assert.Empty(Scan.GuiSubscans);
        Assert.True(Subscan.Subscans_Have_Completed);
    }

    [AvaloniaFact]
    public void Start_in_spectrum_analysis_draws_the_sweeps_of_the_stand_in_and_stop_ends_it()
    {
        Start();
        UseReceiverStandIn(true);
        SelectMode(0);
        ControlPanel panel = MainViewModel._ourControlPanel;
        panel.Find<NumericUpDown>("NumStartFreq").Value = 470;
        panel.Find<NumericUpDown>("NumStopFreq").Value = 480;
        Chart.Count_CompletedTraces = 0;

        Toggle(true);
        Assert.True(Pump(() => Chart.Count_CompletedTraces >= 2, 20000), "no sweep completed");
        Assert.True(RtlPowerRunning());
        Assert.False(panel.Find<NumericUpDown>("NumStartFreq").IsEnabled);
        Assert.Equal(400, Chart.GuiTraceFrequenciesMHz.Count);
        Assert.InRange(Chart.GuiTraceAmplitudesDBM.Max(), -30, -5);
        Assert.InRange(Chart.AveragedTraceAmplitudesDBM.Min(), -50, -40);
        Assert.NotEmpty(SpectrumAnalysisView.OurSpectrumChart.Series);
        Assert.NotEmpty(SpectrumAnalysisView.OurWaterfallChart.Series);
        Assert.NotEmpty(SpectrumAnalysisView.OurThresholdHeatmap.Series);

        Toggle(false);
        int completed = Chart.Count_CompletedTraces;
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
            Assert.All(SmartFrequenciesViewModel.SmartFrequencies, f => Assert.Equal(f.AmplitudeDbm > Settings.CurrentThresholdDBM ? Avalonia.Media.Colors.Red : Avalonia.Media.Colors.Green, f.ProgressColor.Color));
            Toggle(false);

            SelectMode(2);
            MonitoredFrequency picked = MonitoredFrequenciesViewModel.MonitoredFrequencies.First(f => f.FrequencyMhz == 504.15);
            MonitoredFrequency other = MonitoredFrequenciesViewModel.MonitoredFrequencies.First(f => f.FrequencyMhz == 470.0);
            picked.IsSelected = true;
            Toggle(true);
            Assert.True(Pump(() => picked.AmplitudeDbm > -48, 20000));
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

            Toggle(true);
            Assert.Contains("Please select one or more monitored frequencies.", Answer("NONE SELECTED"));
            Assert.False(ControlPanelViewModel._viewModel.IsScanning);
        }
        finally
        {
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
        Assert.Equal("470,-48", lastRows[0]);
        Assert.Equal("471,-20", maxholdRows[40]);

        main.AddReferenceTrace();
        PickFile(maxhold);
        Assert.True(Pump(() => main.IsValidReferenceTrace));
        Assert.Equal(200, Chart.ReferenceFrequenciesMHz.Count);
        Assert.Equal("Reference", SpectrumAnalysisView._ourSpectrumAnalysisView.Find<TabItem>("DeltaOrRefernce").Header);
        Assert.False(MainViewModel._ourControlPanel.Find<NumericUpDown>("NumStartFreq").IsEnabled);

        File.WriteAllText(broken, "470,-50,3\n");
        main.AddReferenceTrace();
        PickFile(broken);
        Assert.Contains("is not a valid spectrum trace", Answer("INVALID CSV FILE"));

        main.RemoveReferenceTrace();
        Assert.False(main.IsValidReferenceTrace);
        Assert.Empty(Chart.ReferenceFrequenciesMHz);
        Assert.Equal("Delta", SpectrumAnalysisView._ourSpectrumAnalysisView.Find<TabItem>("DeltaOrRefernce").Header);
        Assert.True(MainViewModel._ourControlPanel.Find<NumericUpDown>("NumStartFreq").IsEnabled);
        (Settings.CurrentStartFreqMHz, Settings.CurrentStopFreqMHz) = (470, 600);
    }
}
