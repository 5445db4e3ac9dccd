/*
 * Holds process-wide static state for the desktop app. This includes the application lifetime, the
 * main view model and each secondary window paired with its view model. It also holds feature and
 * licensing flags, file names, hostnames and per-dialog status codes. Every member is static, so
 * all code in the process shares one copy with no locking. Each value keeps its initializer until
 * some caller assigns it. The window and view-model properties are nullable and start null, so
 * callers must check them before use.
 */
using static Avalonia.Common.Licensor;
using System.Runtime.InteropServices;
using Avalonia.Controls.ApplicationLifetimes;
using FenraLia.ViewModels;
using FenraLia.Views;

namespace FenraLia.Models;

public class AppData
{
    public static IClassicDesktopStyleApplicationLifetime? m_Desktop { get; set; }
    public static MainViewModel? OurDataContext { get; set; }

    public static bool IsAppExiting = false;
    public static bool IsPermittedToScan = false;
    public static bool IsTrialVersion = false;
    public static bool EnableCrosshairs = false;
    public static bool SupportsRemoteScanData = false;

    public static string VersionNumber = "00000";

    public static OSPlatform? OurOperatingSystemType { get; set; }

    public static MainWindow? m_MainWindow { get; set; }

    public static AboutBox? m_AboutBox { get; set; }
    public static AboutViewModel? m_AboutViewModel { get; set; }

    public static LicenseWindow? m_LicenseWindow { get; set; }
    public static LicenseViewModel? m_LicenseViewModel { get; set; }

    public static ConnectWindow? m_ConnectWindow { get; set; }
    public static ConnectViewModel? m_ConnectViewModel { get; set; }

    public static RtlSdrTools? m_RtlSdrToolsWindow { get; set; }
    public static RtlSdrToolsViewModel? m_RtlSdrToolsViewModel { get; set; }

    public static SerialWindow? m_SerialWindow { get; set; }
    public static SerialViewModel? m_SerialViewModel { get; set; }

    public static VersionWindow? m_VersionWindow { get; set; }
    public static VersionViewModel? m_VersionViewModel { get; set; }
    public static string WhichApp = "IntermodAnalyzer";
    public static string AmazonRegistrationFolder = "intermodanalyzer-keys-v3";

    public static WhichAWSAccount WhichAccount = WhichAWSAccount.Experimental;
    public static string ScanDataFolder = "";
    public static string LicenseKeyFolder = "";
    public static string Filename_LIC = "";
    public static string Filename_DEBUG = "";
    public static string Filename_LOG = "";
    public static string Filename_SERIALS = "";
    public static string Filename_DATA = "";
    /// <summary>
    /// Filename_SETTINGS is the only file name with a non-empty default; the other names start
    /// empty and must be assigned before they can serve as paths.
    /// </summary>
    public static string Filename_SETTINGS = "__REMOTE.SETTINGS.txt";
    public static bool DidLicensingSucceed = false;
    public static int MaxCountPerDay_Uploads = 100;

    /// <summary>
    /// Ten slots, each null until assigned.
    /// </summary>
    public static string[] Hostnames = new string[10];
    public static AppState OurAppState = AppState.IsStopped;

    /// <summary>
    /// All five status codes start at -1 and keep that value until other code stores a result.
    /// </summary>
    public static int RegistrationStatus = -1;
    public static int ConnectStatus = -1;
    public static int RtlSdrToolsStatus = -1;
    public static int SerialStatus = -1;
    public static int VersionStatus = -1;
}
