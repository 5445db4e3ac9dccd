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
        Assert.Equal(new[] { "Spectrum Analysis", "Smart Frequencies", "Monitored Frequencies", "Monitored Bands" },
            window.Find<TabControl>("ModeTabs").Items.Cast<TabItem>().Select(t => (string)t.Header));
        Assert.Contains(Texts(AppData.m_ConnectWindow), t => t.Contains("(1) Check that an RTLSDR USB dongle is securely attached"));
    }
}
