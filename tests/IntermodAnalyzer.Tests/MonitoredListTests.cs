/*
 * Exercises the editable monitored frequency and monitored band tables held by their view models,
 * and the amplitude history of a single band. Each table test adds and removes a row, saves
 * through the file picker, edits rows, loads the file back and checks that the saved values
 * return. It then loads a malformed file and expects the matching error dialog. The history test
 * uses a MonitoredBand built directly, without starting the app.
 */
using Avalonia.Headless.XUnit;
using FenraLia.Models;
using FenraLia.ViewModels;
using LiveChartsCore.SkiaSharpView;
using Xunit;
using static IntermodAnalyzer.Tests.TestApp;

namespace IntermodAnalyzer.Tests;

public class MonitoredListTests
{
    /// <summary>
    /// Each call makes its own temporary folder, so files from different tests do not share one.
    /// </summary>
    static string TempFile(string name) => Path.Combine(Directory.CreateTempSubdirectory().FullName, name);

    [AvaloniaFact]
    public void Monitored_frequencies_add_remove_save_and_load_back()
    {
        Start();
        MainViewModel main = MainViewModel.OurMainViewModel;
        var rows = MonitoredFrequenciesViewModel.MonitoredFrequencies;
        // The startup list holds 40 rows. A new row defaults to 470.0 MHz, and removing a row
        // brings the count back to 40.
        Assert.Equal(40, rows.Count);
        main.AddRowMonitoredFrequencies();
        Assert.Equal(470.0, rows[^1].FrequencyMhz);
        main.RemoveRowMonitoredFrequencies();
        Assert.Equal(40, rows.Count);

        rows[0].IsSelected = true;
        rows[1].Description = "Edited";
        string saved = TempFile("frequencies.json"), broken = TempFile("notes.json");
        main.SaveMonitoredFrequencies();
        PickFile(saved);
        // Waits for the save by pumping until the file exists.
        Assert.True(Pump(() => File.Exists(saved)));

        rows[0].IsSelected = false;
        rows[1].Description = "Changed";
        // Removes a row, so the reload must restore the row count as well as the edits.
        main.RemoveRowMonitoredFrequencies();
        main.LoadMonitoredFrequencies();
        PickFile(saved);
        Assert.True(Pump(() => rows.Count == 40));
        Assert.True(rows[0].IsSelected);
        Assert.Equal("Edited", rows[1].Description);
        // The last saved row, 486.00 MHz, is back in last place.
        Assert.Equal(486.00, rows[^1].FrequencyMhz);
        rows[0].IsSelected = false;

        // Plain text does not parse as the expected format, and after the load is refused all 40
        // rows remain.
        File.WriteAllText(broken, "470.000 Alma\n");
        main.LoadMonitoredFrequencies();
        PickFile(broken);
        Assert.Contains("is not a valid Monitored Frequencies file", Answer("INVALID MONITORED FREQUENCIES"));
        Assert.Equal(40, rows.Count);
    }

    [AvaloniaFact]
    public void Monitored_bands_add_remove_save_and_load_back()
    {
        Start();
        MainViewModel main = MainViewModel.OurMainViewModel;
        var rows = MonitoredBandsViewModel.MonitoredBands;
        int count = rows.Count;
        main.AddRowMonitoredBands();
        // A new band row defaults to 470–476 MHz.
        Assert.Equal((470.0, 476.0), (rows[^1].StartFrequencyMhz, rows[^1].StopFrequencyMhz));
        main.RemoveRowMonitoredBands();
        Assert.Equal(count, rows.Count);

        rows[2].IsSelected = true;
        string saved = TempFile("bands.json"), broken = TempFile("broken.json");
        main.SaveMonitoredBands();
        PickFile(saved);
        Assert.True(Pump(() => File.Exists(saved)));

        rows[2].IsSelected = false;
        main.AddRowMonitoredBands();
        main.LoadMonitoredBands();
        PickFile(saved);
        Assert.True(Pump(() => rows.Count == count));
        Assert.True(rows[2].IsSelected);
        Assert.Equal((482.0, 488.0, "DTV Channel 16"), (rows[2].StartFrequencyMhz, rows[2].StopFrequencyMhz, rows[2].Description));
        rows[2].IsSelected = false;

        File.WriteAllText(broken, "[{\"StartMhz\": \"low\"}]");
        main.LoadMonitoredBands();
        PickFile(broken);
        Assert.Contains("is not a valid Monitored Bands file", Answer("INVALID MONITORED BANDS"));
    }

    [Fact]
    public void History_keeps_the_last_scans_split_by_threshold_until_reset()
    {
        MonitoredBand band = new MonitoredBand();
        var above = (IEnumerable<int?>)((ColumnSeries<int?>)band.AmplitudeHistorySeries[0]).Values;
        var below = (IEnumerable<int?>)((ColumnSeries<int?>)band.AmplitudeHistorySeries[1]).Values;
        // Levels alternate between −40 and −39 and odd scans are flagged true. Five more scans
        // than the history holds force out its oldest entries.
        for (int i = 0; i < MonitoredBand.COLS_AMPLITUDES + 5; i++) band.AddAmplitude(-40 + i % 2, i % 2 == 1);

        Assert.Equal(-40, band.AmplitudeDbm);
        // Both series stay at COLS_AMPLITUDES entries, because each scan adds a value to one
        // series and null to the other, as the last two entries show.
        Assert.Equal(MonitoredBand.COLS_AMPLITUDES, above.Count());
        Assert.Equal(MonitoredBand.COLS_AMPLITUDES, below.Count());
        Assert.Equal(new int?[] { 5, null }, above.TakeLast(2));
        Assert.Equal(new int?[] { null, 5 }, below.TakeLast(2));

        // Reset empties both series and sets the scale from the baseline up to 40 dB above it.
        band.ResetAmplitudes();
        Assert.Empty(above);
        Assert.Empty(below);
        Assert.Equal((int)Settings.CurrentBaselineDB, band.MinAmplitudeDB);
        Assert.Equal((int)Settings.CurrentBaselineDB + 40, band.MaxAmplitudeDB);
    }
}
