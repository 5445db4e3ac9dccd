/*
 * Drives an RTL-SDR receiver through the rtl_test and rtl_power tools. RunTool runs short commands
 * with a timeout, which device detection, the serial number lookup and the -S check rely on. A
 * background worker calls ScanAndParse whenever scanning is permitted. It reads rtl_power rows
 * either from stdout or by tailing a CSV file, and hands each row to OnRow. OnRow parses the row
 * into a Subscan and adds it to Scan.GuiSubscans under _subscanLock. When a subscan reaches the
 * stop frequency, CloseSweep rebuilds the trace lists, and the chart for the current scan mode is
 * then redrawn on the UI thread.
 */
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;
using Avalonia.Common;
using Avalonia.Threading;
using LiveChartsCore.Defaults;
using FenraLia.Models;
using FenraLia.Utilities;
using Chart = FenraLia.Models.Chart;

namespace FenraLia.RTLSDRUtils;

/// <summary>
/// stdout: the rows are read from rtl_power's output; file: rtl_power writes a CSV file in
/// ScanDataFolder and the rows are read from it as they arrive.
/// </summary>
public enum SCAN_DATA_MODE { file, stdout }

/// <summary>
/// Finds the RTL-SDR receiver with rtl_test, runs rtl_power and turns its rows into subscans
/// and, once a sweep reaches the stop frequency, into the traces the charts draw.
/// </summary>
public class MyRtlSdr
{
    /// <summary>One rtl_power hop: 100 bins of 25 kHz, a 2.5 MHz subscan.</summary>
    public const int REQUESTED_CONDENSED_SIZE_LORES = 100;
    /// <summary>
    /// The point count of every condensed list, and the divisor in CondensedStepHz.
    /// </summary>
    public const int CONDENSED_SIZE_LORES = REQUESTED_CONDENSED_SIZE_LORES;

    /// <summary>
    /// The rtl_power arguments; in file mode ScanAndParse appends the quoted CSV path.
    /// </summary>
    public static string CmdLine_RtlScanner { get; set; } = "";
    public static double CurrentStartFreqMHz { get; set; }
    /// <summary>
    /// Serves both as the sweep-closing limit in OnRow and as the exclusive upper bound of the
    /// trace points in CloseSweep.
    /// </summary>
    public static double CurrentStopFreqMHz { get; set; }
    public static double MIN_DB { get; set; } = -50;
    public static double MinAmplitudeAveragedTrace { get; set; } = -50;
    public static bool IsConnected { get; set; }
    public static bool IsNonlaggingRtlPower { get; set; }
    public static SCAN_DATA_MODE ScanDataMode { get; set; } = SCAN_DATA_MODE.file;
    public static string ScanDataFolder { get; set; } = "";

    /// <summary>
    /// Guards Scan.GuiSubscans. OnRow holds it while adding a subscan and closing the sweep, and
    /// GetValuesFromAccumulatingSubscans holds it while reading the list.
    /// </summary>
    public static readonly object _subscanLock = new object();

    private static Process _rtlPower;
    /// <summary>
    /// Volatile because StopRtlPowerProcess sets it from another thread while the worker's read
    /// loops poll it.
    /// </summary>
    private static volatile bool _stopRequested;

    /// <summary>
    /// Both pipes are read asynchronously before waiting, so a tool with a lot of output cannot
    /// block on a full pipe. The result is stdout followed by stderr. Both a 10 s timeout (which
    /// kills the process tree) and a failure to start give "".
    /// </summary>
    private static string RunTool(string strFileName, string strArguments)
    {
        try
        {
            using Process process = Process.Start(new ProcessStartInfo(strFileName, strArguments)
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true,
            });
            Task<string> stdout = process.StandardOutput.ReadToEndAsync();
            Task<string> stderr = process.StandardError.ReadToEndAsync();
            if (!process.WaitForExit(10000))
            {
                process.Kill(true);
                return "";
            }
            return stdout.Result + stderr.Result;
        }
        catch (Exception ex)
        {
            Logger.Append($"*** ERROR: {strFileName}: {ex.Message}");
            return "";
        }
    }

    /// <summary>Runs "rtl_test -t"; true when it lists a device.</summary>
    public static bool CheckForDevice()
    {
        string listing = RunTool("rtl_test", "-t");
        // "Found 1 device(s):" gives 1 and true; "Found 0 device" fails the count test, so every
        // Device flag becomes false.
        Match found = Regex.Match(listing, @"Found (\d+) device");
        bool bFound = found.Success && int.Parse(found.Groups[1].Value) > 0;
        Device.Found_RTLSDR_Receiver = bFound;
        // The multiline anchor restricts the chipset match to the line listing device 0. The tuner
        // check below searches the whole listing.
        Device.Found_RTL2832U_ChipSet = bFound && Regex.IsMatch(listing, @"^\s*0:.*RTL283[28]", RegexOptions.Multiline);
        Device.Found_RafaelMicroR820T_Tuner = bFound && listing.Contains("R820T");
        return bFound;
    }

    /// <summary>The "SN:" of the listed device, "N/A" when there is none.</summary>
    public static string GetSerialNumber()
    {
        // Runs rtl_test again and reads device 0's line only. A line containing "SN: 1234" gives
        // "1234".
        Match sn = Regex.Match(RunTool("rtl_test", "-t"), @"^\s*0:.*SN:\s*(\S+)", RegexOptions.Multiline);
        return sn.Success ? sn.Groups[1].Value : "N/A";
    }

    /// <summary>True when the installed rtl_power takes -S: its usage text lists it.</summary>
    public static bool CheckForNonlaggingRtlPower()
    {
        // -S must stand at a line start or follow whitespace or "[", and be followed by a word
        // boundary. "[-S]" matches; "-Sx" and "--S" do not.
        return Regex.IsMatch(RunTool("rtl_power", "-h"), @"(^|[\s\[])-S\b", RegexOptions.Multiline);
    }

    public static void StopRtlPowerProcess()
    {
        // The flag is set before the kill, so the read loops stop even if rtl_power has already
        // exited or the kill throws.
        _stopRequested = true;
        try
        {
            if (_rtlPower != null && !_rtlPower.HasExited) _rtlPower.Kill();
        }
        catch (Exception ex)
        {
            Logger.Append($"*** ERROR: StopRtlPowerProcess: {ex.Message}");
        }
    }

    /// <summary>The points of the sweep in progress.</summary>
    public static ObservablePoint[] GetValuesFromAccumulatingSubscans()
    {
        // Holding the lock keeps OnRow from adding or clearing subscans during the copy. The
        // points come out in subscan order.
        lock (_subscanLock)
            return Scan.GuiSubscans.SelectMany(s => s.FrequenciesMHz.Zip(s.AmplitudesDBM, (f, a) => new ObservablePoint(f, a))).ToArray();
    }

    /// <summary>
    /// The scan worker: waits while scanning is not permitted, then runs rtl_power until it ends
    /// or a stop ends it, and waits again.
    /// </summary>
    public static void ThreadProc_ScanAndParse()
    {
        // A background thread does not keep the process alive after the windows close.
        Thread.CurrentThread.IsBackground = true;
        while (!AppData.IsAppExiting)
        {
            // Polls every 50 ms until scanning is permitted or the app exits.
            if (!AppData.IsPermittedToScan)
            {
                Thread.Sleep(50);
                continue;
            }
            try
            {
                ScanAndParse();
            }
            catch (Exception ex)
            {
                // A failed run is logged, and after the pause below the loop tries again.
                Logger.Append($"*** ERROR: ThreadProc_ScanAndParse: {ex.Message}");
            }
            // A stop ends rtl_power before it forbids scanning; the pause lets it do both.
            Thread.Sleep(500);
        }
    }

    private static void ScanAndParse()
    {
        string strArguments = CmdLine_RtlScanner;
        string strFilename = Path.Combine(ScanDataFolder, "rtl_power.csv");
        if (ScanDataMode != SCAN_DATA_MODE.stdout)
        {
            // Deleting the previous run's CSV keeps the tail loop from replaying its rows. The
            // path is quoted so spaces in the folder survive.
            File.Delete(strFilename);
            strArguments += $" \"{strFilename}\"";
        }
        Logger.Append($"rtl_power {strArguments}");
        // Clears a stop left over from the previous run before the new process starts.
        _stopRequested = false;

        _rtlPower = Process.Start(new ProcessStartInfo("rtl_power", strArguments)
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
            CreateNoWindow = true,
        });
        // stderr is drained and discarded so that its pipe cannot fill and stall rtl_power.
        _rtlPower.ErrorDataReceived += (s, e) => { };
        _rtlPower.BeginErrorReadLine();

        // ReadLine blocks, so the stop and permission checks run only between rows; null means
        // rtl_power closed stdout.
        if (ScanDataMode == SCAN_DATA_MODE.stdout)
        {
            string row;
            while (!_stopRequested && AppData.IsPermittedToScan && (row = _rtlPower.StandardOutput.ReadLine()) != null) OnRow(row);
        }
        else
        {
            // pending carries an unfinished last line across reads. Reading "a\nb\nc" hands a and
            // b to OnRow and keeps "c" until its newline arrives.
            string pending = "";
            FileStream stream = null;
            while (true)
            {
                // Exit is sampled before reading, so rows written just before exit are still read
                // once before the loop ends.
                bool bExited = _rtlPower.HasExited;
                if (stream == null && File.Exists(strFilename))
                    stream = new FileStream(strFilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
                if (stream != null)
                {
                    using StreamReader reader = new StreamReader(stream, leaveOpen: true);
                    pending += reader.ReadToEnd();
                    string[] rows = pending.Split('\n');
                    pending = rows[^1];
                    foreach (string row in rows[..^1]) OnRow(row);
                }
                if (bExited || _stopRequested || !AppData.IsPermittedToScan) break;
                Thread.Sleep(100);
            }
            stream?.Dispose();
        }
        // Ends and waits for rtl_power so the next run does not start while this one still holds
        // the file or device.
        if (!_rtlPower.HasExited) _rtlPower.Kill();
        _rtlPower.WaitForExit();
    }

    private static void OnRow(string row)
    {
        // Rows after a stop or a permission change, and blank rows, are dropped.
        if (!AppData.IsPermittedToScan || _stopRequested || row.Trim().Length == 0) return;
        if (Settings.EnableDiagnosticDataLogging) Logger.Append(row);

        Subscan subscan = ParseRow(row);
        if (subscan == null) return;

        bool bSweepClosed;
        lock (_subscanLock)
        {
            Scan.GuiSubscans.Add(subscan);
            // With stop 470 MHz and a 25000 Hz step, a subscan ending at 469975000 Hz gives
            // 469975000 + 25000 >= 470000000, so the sweep closes.
            bSweepClosed = subscan.ulStopFreqHz + (ulong)Subscan.ActualStepSizeHz >= (ulong)Math.Round(CurrentStopFreqMHz * 1e6);
            // Runs inside the lock because CloseSweep reads and clears Scan.GuiSubscans.
            if (bSweepClosed) CloseSweep();
        }

        // Runs outside the lock, and Wait holds the worker until the chart is redrawn, so rows are
        // handled one redraw at a time.
        Dispatcher.UIThread.InvokeAsync(() => Settings.CurrentScanMode switch
        {
            ScanMode.SmartFreqs => UpdateCharts.PlotSmartFrequencies(),
            ScanMode.MonitoredFreqs => UpdateCharts.PlotMonitoredFrequencies(),
            ScanMode.MonitoredBands => UpdateCharts.PlotMonitoredBands(),
            _ => UpdateCharts.PlotSpectrumAnalysis(),
        }).Wait();
    }

    /// <summary>
    /// One rtl_power row: date, time, Hz low, Hz high, Hz step, samples, dB, dB, ... A row that
    /// does not parse gives null, and its bins are counted as bad data points.
    /// </summary>
    public static Subscan ParseRow(string row)
    {
        string[] fields = row.Split(',').Select(f => f.Trim()).ToArray();
        CultureInfo inv = CultureInfo.InvariantCulture;
        // dB fields are parsed before the checks, so the bad-data count can use their number; a
        // text or infinite value becomes NaN and rejects the row.
        double[] dB = fields.Skip(6).Select(f => double.TryParse(f, NumberStyles.Float, inv, out double d) && double.IsFinite(d) ? d : double.NaN).ToArray();
        if (fields.Length < 7 || !ulong.TryParse(fields[2], inv, out ulong ulLowHz) || !ulong.TryParse(fields[3], inv, out ulong ulHighHz)
            || !double.TryParse(fields[4], NumberStyles.Float, inv, out double dStepHz) || dStepHz <= 0 || dB.Any(double.IsNaN))
        {
            // A rejected row adds at least 1: a row with only 5 fields has no dB values and still
            // adds 1.
            Settings.Count_BadDataPoints += Math.Max(1, dB.Length);
            return null;
        }

        Subscan subscan = new Subscan { ulStartFreqHz = ulLowHz, ulStopFreqHz = ulHighHz };
        for (int i = 0; i < dB.Length; i++)
        {
            // Bin i sits at low + i × step. With low 450000000 Hz and step 25000 Hz, bin 3 is
            // 450.075 MHz. Each amplitude is shifted by Device.CorrectionDB.
            subscan.FrequenciesMHz.Add((ulLowHz + i * dStepHz) / 1e6);
            subscan.AmplitudesDBM.Add(dB[i] + Device.CorrectionDB);
        }
        return subscan;
    }

    /// <summary>
    /// Turns the subscans of a sweep into the trace, the kept previous traces, the averaged,
    /// max-hold and condensed lists; then clears the subscans and flags the completed sweep.
    /// </summary>
    public static void CloseSweep()
    {
        ulong ulStepHz = (ulong)Subscan.ActualStepSizeHz;
        // Keeps points from the start frequency up to, but not including, the stop frequency.
        // Where subscans overlap, the first point at a frequency wins. The rest are sorted by
        // frequency.
        List<(double f, double a)> points = Scan.GuiSubscans
            .SelectMany(s => s.FrequenciesMHz.Zip(s.AmplitudesDBM, (f, a) => (f, a)))
            .Where(p => p.f >= CurrentStartFreqMHz && p.f < CurrentStopFreqMHz)
            .GroupBy(p => p.f).Select(g => g.First()).OrderBy(p => p.f).ToList();
        // The subscans are cleared even when fewer than 2 points remain, so such a sweep is
        // dropped without counting.
        Scan.GuiSubscans.Clear();
        if (points.Count < 2) return;

        Support.ApplyLinearInterpolation(ulStepHz, points.Select(p => p.f).ToList(), points.Select(p => p.a).ToList());

        // Chart.GuiTraceAmplitudesDBM is copied into the history, which keeps at most
        // NTraceIterations traces and drops the oldest first.
        Chart.PrevTraces_AmplitudesDBM.Add(Chart.GuiTraceAmplitudesDBM.ToArray());
        while (Chart.PrevTraces_AmplitudesDBM.Count > Chart.NTraceIterations) Chart.PrevTraces_AmplitudesDBM.RemoveAt(0);

        // Computed after the history update; the averaged and max-hold lists reuse the current
        // trace's frequencies.
        List<double> averaged = Support.ComputeAveragedTraceAmplitudes();
        Chart.AveragedTraceAmplitudesDBM.Clear();
        Chart.AveragedTraceAmplitudesDBM.AddRange(averaged);
        Chart.AveragedFrequenciesMHz.Clear();
        Chart.AveragedFrequenciesMHz.AddRange(Chart.GuiTraceFrequenciesMHz);

        List<double> maxhold = Support.ComputeMaxholdTraceAmplitudes();
        Chart.MaxholdTraceAmplitudesDBM.Clear();
        Chart.MaxholdTraceAmplitudesDBM.AddRange(maxhold);
        Chart.MaxholdFrequenciesMHz.Clear();
        Chart.MaxholdFrequenciesMHz.AddRange(Chart.GuiTraceFrequenciesMHz);

        // Each condensed frequency list is built before its interpolation call, since its step
        // comes from that list.
        Chart.listAmplitudesDBM_CondensedCurrent = DataCondensor.CreateCondensedList(Chart.GuiTraceAmplitudesDBM, CONDENSED_SIZE_LORES, ListDataType.AmpDB);
        Chart.listFreqsMHz_CondensedCurrent = DataCondensor.CreateCondensedList(Chart.GuiTraceFrequenciesMHz, CONDENSED_SIZE_LORES, ListDataType.FreqMHz);
        Support.ApplyLinearInterpolation_CondensedCurrent(CondensedStepHz(Chart.listFreqsMHz_CondensedCurrent));
        Chart.listAmplitudesDBM_CondensedAveraged = DataCondensor.CreateCondensedList(Chart.AveragedTraceAmplitudesDBM, CONDENSED_SIZE_LORES, ListDataType.AmpDB);
        Chart.listFreqsMHz_CondensedAveraged = DataCondensor.CreateCondensedList(Chart.AveragedFrequenciesMHz, CONDENSED_SIZE_LORES, ListDataType.FreqMHz);
        Support.ApplyLinearInterpolation_CondensedAveraged(CondensedStepHz(Chart.listFreqsMHz_CondensedAveraged));

        MinAmplitudeAveragedTrace = Chart.AveragedTraceAmplitudesDBM.Min();
        Chart.Count_CompletedTraces++;
        // Set last, after every list above has been rebuilt.
        Subscan.Subscans_Have_Completed = true;
    }

    /// <summary>The whole-Hz step that spreads CONDENSED_SIZE_LORES points over the list's span.</summary>
    private static ulong CondensedStepHz(List<double> listFreqsMHz)
    {
        // For a span of 450 to 452.5 MHz: 2500000 / 99 = 25252.5, floored to 25252 Hz. Fewer than
        // 2 points, or a step under 1, gives 1.
        if (listFreqsMHz.Count < 2) return 1;
        return Math.Max(1, (ulong)Math.Floor((listFreqsMHz.Max() - listFreqsMHz.Min()) * 1e6 / (CONDENSED_SIZE_LORES - 1)));
    }
}
