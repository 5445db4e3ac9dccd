/*
 * Checks frequency set generation at three levels: SmartImdFreeTxs.Calculate on hand-picked and
 * bulk candidates, IntermodCalculator.PrepCandidates for range, shuffle, channel bands and lockout
 * bands, and the control panel and main view model flows that generate, show, copy, import and
 * export a set. The helper predicates compute two-tone (2a−b) and three-tone (a+b−c) products on
 * their own, so each tier can be checked against them. Channel bands, lockout bands, the start and
 * stop range and the gen-lock flag are static, so each test clears or restores them when it is
 * done.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using FenraLia.Models;
using FenraLia.ViewModels;
using FenraLia.Views;
using ImdSharp;
using Xunit;
using static IntermodAnalyzer.Tests.TestApp;

namespace IntermodAnalyzer.Tests;

public class FrequencySetTests
{
    /// <summary>
    /// Minimum spacing in Hz, 0.299 MHz. The strictest and moderate tiers keep their products at
    /// least this far from their members, and the lenient tier keeps them at least half as far.
    /// </summary>
    const ulong Gap = 299000;
    /// <summary>
    /// Turns offsets in MHz above 470 into whole Hz: MHz(0, 0.5) gives 470000000 and 470500000.
    /// </summary>
    static ulong[] MHz(params double[] offsets) => offsets.Select(o => (ulong)Math.Round((470 + o) * 1e6)).ToArray();

    /// <summary>
    /// True when every product lies at least distance Hz from every member. The casts to long let
    /// 2a−b fall below a member without unsigned wraparound.
    /// </summary>
    static bool KeepsAway(IEnumerable<long> products, ulong[] set, double distance)
        => products.All(p => set.All(f => Math.Abs(p - (long)f) >= distance));

    static IEnumerable<long> TwoTone(ulong[] set)
        => from a in set from b in set where a != b select 2 * (long)a - (long)b;

    /// <summary>
    /// a &lt; b counts each unordered pair once, and c must differ from both, because c equal to a
    /// would just give back b.
    /// </summary>
    static IEnumerable<long> ThreeTone(ulong[] set)
        => from a in set from b in set from c in set where a < b && c != a && c != b select (long)a + (long)b - (long)c;

    [Fact]
    public void Products_decide_the_tier_of_each_candidate()
    {
        // 471.0 is 2*470.5-470.0 (two-tone), 473.5 is 470.5+473.0-470.0 (three-tone),
        // 471.2 lies 0.2 MHz from that two-tone product, 470.55 is too close to 470.5.
        SmartImdFreeTxs txs = SmartImdFreeTxs.Calculate(MHz(0, 0.5, 0.55, 1.0, 3.0, 3.5, 1.2), Gap);
        // 470.0, 470.5 and 473.0 clear every product by the gap, while 470.55 and 471.0 appear in
        // no tier at all.
        Assert.Equal(MHz(0, 0.5, 3.0), txs.RankedStrictestTxs);
        // 473.5 sits on a three-tone product but clears every two-tone one, which puts it one tier
        // down.
        Assert.Equal(MHz(3.5), txs.RankedModerateTxs);
        // 471.2 is 0.2 MHz from the product at 471.0. That is under the 0.299 gap but over half of
        // it, 0.1495, so it lands in the last tier.
        Assert.Equal(MHz(1.2), txs.RankedLenientTxs);
    }

    [Fact]
    public void A_whole_range_keeps_spacing_products_and_the_cap()
    {
        // 2001 channels at 25 kHz spacing, from 470 MHz to 520 MHz with both ends included.
        ulong[] candidates = Enumerable.Range(0, 2001).Select(i => 470_000_000UL + (ulong)i * 25_000).ToArray();
        SmartImdFreeTxs txs = SmartImdFreeTxs.Calculate(candidates, Gap);
        ulong[] strictest = txs.RankedStrictestTxs, upToModerate = strictest.Concat(txs.RankedModerateTxs).ToArray();
        ulong[] all = upToModerate.Concat(txs.RankedLenientTxs).ToArray();

        Assert.Equal(candidates[0], strictest[0]);
        Assert.True(all.Length <= Monitored.MAX_MONITORED_ITEMS);
        Assert.True(txs.RankedLenientTxs.Length > 0);
        // Each member finds only itself within the gap, so no two members of the set are closer
        // than 0.299 MHz.
        Assert.All(all, f => Assert.Single(all, g => Math.Abs((long)f - (long)g) < (long)Gap));
        // The check loosens tier by tier: strictest against both kinds of product, strictest plus
        // moderate against two-tone only, and the whole set against two-tone at half the gap.
        Assert.True(KeepsAway(ThreeTone(strictest).Concat(TwoTone(strictest)), strictest, Gap));
        Assert.True(KeepsAway(TwoTone(upToModerate), upToModerate, Gap));
        Assert.True(KeepsAway(TwoTone(all), all, Gap / 2.0));

        ulong[] irregular = Enumerable.Range(0, 400).Select(i => 470_000_000UL + (ulong)(i * i * 7919 + i * 13)).ToArray();
        // With a 2 Hz gap the assert expects MAX_MONITORED_ITEMS, not spacing, to set the size of
        // the result.
        SmartImdFreeTxs dense = SmartImdFreeTxs.Calculate(irregular, 2);
        Assert.Equal(Monitored.MAX_MONITORED_ITEMS, dense.RankedStrictestTxs.Length + dense.RankedModerateTxs.Length + dense.RankedLenientTxs.Length);
    }

    [Fact]
    public void Candidates_follow_the_range_channel_and_lockout_bands()
    {
        (double? start, double? stop) = (Settings.CurrentStartFreqMHz, Settings.CurrentStopFreqMHz);
        try
        {
            (Settings.CurrentStartFreqMHz, Settings.CurrentStopFreqMHz) = (470, 471);
            IntermodCalculator calculator = new IntermodCalculator();
            string responsibility = "";

            Assert.Equal(ErrorCode.NoError, calculator.PrepCandidates(true, false, false, ServiceMode.Smart_NoImport, ref responsibility));
            // 470 to 471 MHz at 25 kHz gives 41 candidates in ascending order, with both ends
            // included.
            Assert.Equal(Enumerable.Range(0, 41).Select(i => 470_000_000UL + (ulong)i * 25_000), calculator.aulCandidatesHz);

            // With the second flag set, the same 41 values come back in a shuffled order, none
            // lost or repeated.
            calculator.PrepCandidates(true, true, false, ServiceMode.Smart_NoImport, ref responsibility);
            ulong[] shuffled = calculator.aulCandidatesHz;
            Assert.NotEqual(shuffled.Order(), shuffled);
            Assert.Equal(41, shuffled.Distinct().Count());

            Intermod.LockoutBandsList_LowerFreqMHz.Add(470.2); Intermod.LockoutBandsList_UpperFreqMHz.Add(470.4);
            Intermod.ChannelBandsList_LowerFreqMHz.Add(470.3); Intermod.ChannelBandsList_UpperFreqMHz.Add(470.6);
            // Candidates must lie inside the 470.3–470.6 channel band and outside the 470.2–470.4
            // lockout. That leaves eight values, 470.425 to 470.6, since 470.4 itself counts as
            // locked out.
            calculator.PrepCandidates(true, false, false, ServiceMode.Smart_NoImport, ref responsibility);
            Assert.Equal(MHz(0.425, 0.45, 0.475, 0.5, 0.525, 0.55, 0.575, 0.6), calculator.aulCandidatesHz);

            // This second lockout, 470.25–470.7, covers the whole channel band, so no candidate
            // can remain and the call reports a conflict.
            Intermod.LockoutBandsList_LowerFreqMHz.Add(470.25); Intermod.LockoutBandsList_UpperFreqMHz.Add(470.7);
            Assert.Equal(ErrorCode.Conflict_Between_Channel_Bands_and_LockoutBands,
                calculator.PrepCandidates(true, false, false, ServiceMode.Smart_NoImport, ref responsibility));
            // The responsibility text names both bands involved in the conflict.
            Assert.Contains("470.3-470.6", responsibility);
            Assert.Contains("470.25-470.7", responsibility);
        }
        finally
        {
            (Settings.CurrentStartFreqMHz, Settings.CurrentStopFreqMHz) = (start, stop);
            // Emptied so that later tests start with no bands.
            Intermod.LockoutBandsList_LowerFreqMHz.Clear(); Intermod.LockoutBandsList_UpperFreqMHz.Clear();
            Intermod.ChannelBandsList_LowerFreqMHz.Clear(); Intermod.ChannelBandsList_UpperFreqMHz.Clear();
        }
    }

    [AvaloniaFact]
    public void Generated_set_fills_the_panel_counts_smart_tab_and_show_dialog_copies_it()
    {
        Start();
        ControlPanel panel = MainViewModel._ourControlPanel;
        // One generation updates the Monitored lists, the count label and the smart tab rows
        // together, and the first smart row matches the first strictest frequency.
        Assert.True(panel.OnGenerateFrequencySet());
        int count = Monitored.MonitoredFreqsMHz.Count;
        Assert.True(count > 10);
        Assert.Equal($"Frequency Set: {count}", panel.Find<Label>("lblCountFrequencySet").Content);
        Assert.Equal(count, SmartFrequenciesViewModel.SmartFrequencies.Count);
        Assert.Equal(Monitored.StrictestFreqsMHz[0], SmartFrequenciesViewModel.SmartFrequencies[0].FrequencyMhz);

        // The show dialog lists the set by stringency, and after it is answered Yes the clipboard
        // holds its text, which is read back below.
        Click(AppData.m_MainWindow, "btnShowFrequencySet");
        Assert.Contains("Strictest Stringency", Answer("Smart Frequency Set", "Yes"));
        Task<string> clipboard = TopLevel.GetTopLevel(AppData.m_MainWindow).Clipboard.GetTextAsync();
        Wait(clipboard);
        string copied = clipboard.Result;
        Assert.StartsWith("Smart Frequency Set", copied);
        // Frequencies are written with three decimals and a MHz suffix.
        Assert.Contains($"{Monitored.StrictestFreqsMHz[0]:#.000} MHz", copied);
    }

    [AvaloniaFact]
    public void Locked_or_conflicting_set_is_refused_with_its_message()
    {
        Start();
        ControlPanel panel = MainViewModel._ourControlPanel;
        bool generated = true;
        Settings.IsGenLockChecked = true;
        generated = panel.OnGenerateFrequencySet();
        // Cleared before the asserts so that a failing assert cannot leave the lock on for other
        // tests.
        Settings.IsGenLockChecked = false;
        Assert.False(generated);
        Assert.Contains("The frequency set is locked", Answer("INTERMOD ERROR"));

        // A panel that has no set yet only shows the refusal.
        ControlPanel fresh = new ControlPanel();
        MainViewModel._ourControlPanel = panel;
        Settings.IsGenLockChecked = true;
        fresh.OnGenerateAndDisplayFrequencySet();
        Settings.IsGenLockChecked = false;
        Assert.Contains("The frequency set is locked", Answer("INTERMOD ERROR"));

        // The 479–482 lockout covers the whole 480–481 channel band, which gives the conflict
        // error. The bands are cleared before the asserts for the same reason as the gen lock.
        Intermod.ChannelBandsList_LowerFreqMHz.Add(480); Intermod.ChannelBandsList_UpperFreqMHz.Add(481);
        Intermod.LockoutBandsList_LowerFreqMHz.Add(479); Intermod.LockoutBandsList_UpperFreqMHz.Add(482);
        generated = panel.OnGenerateFrequencySet();
        Intermod.ChannelBandsList_LowerFreqMHz.Clear(); Intermod.ChannelBandsList_UpperFreqMHz.Clear();
        Intermod.LockoutBandsList_LowerFreqMHz.Clear(); Intermod.LockoutBandsList_UpperFreqMHz.Clear();
        Assert.False(generated);
        Assert.Contains("Conflict between Channel Bands and Lockout Bands", Answer("INTERMOD ERROR"));
    }

    [AvaloniaFact]
    public void Channel_and_lockout_bands_are_imported_shown_and_removed()
    {
        Start();
        string folder = Directory.CreateTempSubdirectory().FullName;
        string channels = Path.Combine(folder, "channels.csv"), lockouts = Path.Combine(folder, "lockouts.csv"), broken = Path.Combine(folder, "broken.csv");
        File.WriteAllText(channels, "470.000-480.000\n500.000-510.000\n");
        File.WriteAllText(lockouts, "475.000-476.000\n");
        // A colon in place of the hyphen makes this file invalid as a band list.
        File.WriteAllText(broken, "470.000:480.000\n");

        MainViewModel.OurMainViewModel.ImportChannelBands();
        PickFile(channels);
        // A successful import lists its bands numbered from [0], and that dialog is dismissed
        // before the next step.
        Answer("[1] 500.000-510.000 MHz");
        MainViewModel.OurMainViewModel.ImportLockoutBands();
        PickFile(lockouts);
        Answer("[0] 475.000-476.000 MHz");
        Assert.Equal("Channel Bands: 2", MainViewModel._ourControlPanel.Find<Label>("lblCountChannelBands").Content);
        // After both imports, every monitored frequency lies in a channel band and outside the
        // 475–476 lockout.
        Assert.All(Monitored.MonitoredFreqsMHz, f => Assert.True((f >= 470 && f < 475 || f > 476 && f <= 480) || (f >= 500 && f <= 510)));

        Click(AppData.m_MainWindow, "btnShowLockoutBands");
        Answer("[0] 475.000-476.000 MHz");

        // A cancelled import keeps the bands.
        MainViewModel.OurMainViewModel.ImportChannelBands();
        // PickFile(null) cancels the file dialog.
        PickFile(null);
        MainViewModel.OurMainViewModel.ImportLockoutBands();
        PickFile(null);
        Assert.Equal(2, Intermod.ChannelBandsList_LowerFreqMHz.Count);
        Assert.Single(Intermod.LockoutBandsList_LowerFreqMHz);

        MainViewModel.OurMainViewModel.ImportLockoutBands();
        PickFile(broken);
        Assert.Contains("is not a valid Lockout Bands file", Answer("INVALID CSV FILE"));

        MainViewModel.OurMainViewModel.RemoveChannelBands();
        MainViewModel.OurMainViewModel.RemoveLockoutBands();
        // Pump waits until both removals have taken effect.
        Pump(() => Intermod.ChannelBandsList_LowerFreqMHz.Count == 0 && Intermod.LockoutBandsList_LowerFreqMHz.Count == 0);
        Assert.Empty(Intermod.ChannelBandsList_LowerFreqMHz);
        Assert.Empty(Intermod.LockoutBandsList_LowerFreqMHz);
    }

    [AvaloniaFact]
    public void Exported_set_imports_back_locked_and_a_broken_file_is_refused()
    {
        Start();
        Assert.True(MainViewModel._ourControlPanel.OnGenerateFrequencySet());
        List<double> strictest = Monitored.StrictestFreqsMHz.ToList(), all = Monitored.MonitoredFreqsMHz.ToList();
        string folder = Directory.CreateTempSubdirectory().FullName;
        string exported = Path.Combine(folder, "set.csv"), broken = Path.Combine(folder, "broken.csv");

        MainViewModel.OurMainViewModel.ExportFrequencySet();
        PickFile(exported);
        // The export counts as done once the lenient section header appears in the file.
        Assert.True(Pump(() => File.Exists(exported) && File.ReadAllText(exported).Contains("[Lenient_Stringency]")));

        Monitored.MonitoredFreqsMHz.Clear();
        MainViewModel.OurMainViewModel.ImportSmartFreqSet();
        PickFile(exported);
        Answer("Smart Frequency Set", "No");
        Assert.Equal(all, Monitored.MonitoredFreqsMHz);
        Assert.Equal(strictest, Monitored.StrictestFreqsMHz);
        // The imported set comes back with gen lock on, and its tiers and full list match the
        // exported ones.
        Assert.True(Settings.IsGenLockChecked);

        File.WriteAllText(broken, "470.000\n");
        MainViewModel.OurMainViewModel.ImportSmartFreqSet();
        PickFile(broken);
        Assert.Contains("is not a valid Smart Frequency Set file", Answer("INVALID SMART FREQUENCY SET"));
        // Both the panel's lock and the static flag are cleared so that later generation tests are
        // not refused.
        MainViewModel._ourControlPanel.SetGenLock(false);
        Settings.IsGenLockChecked = false;
    }
}
