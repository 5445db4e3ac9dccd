/*
 * Stores the current scan settings as static properties shared by the whole process. These include
 * the frequency range, resolution and scan modes, receiver arguments, threshold limits, monitored
 * range and diagnostics switch. Several numeric values are nullable doubles, so readers must
 * handle null even though each starts with a value.
 */
namespace FenraLia.Models;

public class Settings
{
    /// <summary>
    /// The defaults give a 5 MHz span, from 400.0 to 405.0.
    /// </summary>
    public static double? CurrentStartFreqMHz { get; set; } = 400.0;
    public static double? CurrentStopFreqMHz { get; set; } = 405.0;

    public static ResolutionMode CurrentResolutionMode { get; set; } = ResolutionMode.HiRes;
    public static string Arguments_RTLSDR { get; set; } = "25K -g 36.4 -c 50% -i 1s -S";

    public static ScanMode CurrentScanMode { get; set; } = ScanMode.SpectrumAnalysis;

    public static string Hostname_Logfile { get; set; } = "203.0.113.10";
    public static bool Hostname_Logfile_IsAvailable { get; set; } = false;

    /// <summary>
    /// The -30.0 default threshold sits inside the -60.0 to 10.0 limits below.
    /// </summary>
    public static double? CurrentThresholdDBM { get; set; } = -30.0;
    public static double? CurrentBaselineDB { get; set; } = -50.0;

    public static string CurrentRadioModule { get; set; } = "RTLSDR";

    public static double? MinThresholdDBM { get; set; } = -60.0;
    public static double? MaxThresholdDBM { get; set; } = 10.0;

    public static double? MonitoredStartFreqMHz { get; set; } = 470;
    public static double? MonitoredStopFreqMHz { get; set; } = 600;

    /// <summary>
    /// GenLock starts unchecked while the other three checks start checked.
    /// </summary>
    public static bool IsGenLockChecked = false;
    public static bool IsStrictestChecked = true;
    public static bool IsModerateChecked = true;
    public static bool IsLenientChecked = true;

    public static ErrorCodes LastErrorCode { get; set; } = ErrorCodes.None;

    public static int Count_BadDataPoints { get; set; } = 0;

    public static bool EnableDiagnosticDataLogging { get; set; } = false;
}
