/*
 * Runs the program's start-up once on the headless platform through TestApp.Start, then checks the
 * shared main window: the initial frequency range and hostname, the four mode tabs, and the
 * connect window's hints. It also checks that selecting a tab sets Settings.CurrentScanMode, and
 * that ValidateInputs refuses bad values with a message box and puts the control back to its
 * Settings value. All tests use the same window, so values changed in one test stay in later ones.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using FenraLia.Models;
using FenraLia.ViewModels;
using FenraLia.Views;
using Xunit;
using static IntermodAnalyzer.Tests.TestApp;

namespace IntermodAnalyzer.Tests;

public class StartTests
{
    [AvaloniaFact]
    public void Start_without_receiver_shows_main_window_with_ini_range_four_tabs_and_connect_hints()
    {
        Start();
        MainWindow window = AppData.m_MainWindow;
        Assert.True(window.IsVisible);
        Assert.NotNull(window.Find<NativeMenuBar>("MenuBar"));
        Assert.Equal(470m, MainViewModel._ourControlPanel.Find<NumericUpDown>("NumStartFreq").Value);
        Assert.Equal(600m, MainViewModel._ourControlPanel.Find<NumericUpDown>("NumStopFreq").Value);
        Assert.Equal("127.0.0.1", Settings.Hostname_Logfile);
        Assert.Equal(new[] { "Spectrum Analysis", "Smart Frequencies", "Monitored Frequencies", "Monitored Bands" },
            window.Find<TabControl>("ModeTabs").Items.Cast<TabItem>().Select(t => (string)t.Header));
        Assert.Contains(Texts(AppData.m_ConnectWindow), t => t.Contains("(1) Check that an RTLSDR USB dongle is securely attached"));
    }

    [AvaloniaFact]
    public void Switching_tabs_sets_the_scan_mode()
    {
        Start();
        TabControl tabs = AppData.m_MainWindow.Find<TabControl>("ModeTabs");
        // Index 3 is "Monitored Bands" in the tab order asserted in the first test, and index 1 is
        // "Smart Frequencies".
        tabs.SelectedIndex = 3;
        Assert.Equal(ScanMode.MonitoredBands, Settings.CurrentScanMode);
        tabs.SelectedIndex = 1;
        Assert.Equal(ScanMode.SmartFreqs, Settings.CurrentScanMode);
        tabs.SelectedIndex = 0;
        Assert.Equal(ScanMode.SpectrumAnalysis, Settings.CurrentScanMode);
    }

    [AvaloniaFact]
    public void Invalid_threshold_or_start_above_stop_is_refused_with_its_message()
    {
        Start();
        NumericUpDown threshold = MainViewModel._ourControlPanel.Find<NumericUpDown>("NumThreshold");
        NumericUpDown start = MainViewModel._ourControlPanel.Find<NumericUpDown>("NumStartFreq");
        bool accepted = true;

        // 50 lies above the 10 dBm upper bound that the message states.
        threshold.Value = 50;
        accepted = ControlPanelViewModel._viewModel.ValidateInputs();
        Assert.False(accepted);
        // Answer waits for the box showing the heading, clicks OK, and returns all its text, so
        // the body can be checked.
        Assert.Contains("A valid threshold value is between -60 dBm and 10 dBm", Answer("INVALID THRESHOLD VALUE"));
        Assert.Equal((decimal)Settings.CurrentThresholdDBM, threshold.Value);

        // 650 is above the 600 MHz stop value set at start-up.
        start.Value = 650;
        accepted = ControlPanelViewModel._viewModel.ValidateInputs();
        Assert.False(accepted);
        Assert.Contains("The Start frequency is greater than the Stop frequency", Answer("INVALID FREQUENCIES"));
        Assert.Equal((decimal)Settings.CurrentStartFreqMHz, start.Value);
    }
}
