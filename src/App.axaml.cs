/*
 * Runs the desktop startup sequence once the Avalonia framework is ready. It detects the OS,
 * composes the license and log paths, and loads device limits and scan settings from an INI file
 * beside the executable into the static Device and Settings holders. It then creates the shared
 * view models and shows the main window. Next it checks for the receiver and tuner, offers trial
 * mode, and steps a splash screen through module loading and version checks. Registration runs
 * last and decides whether the app continues or all windows close. Most early exits return before
 * the base framework call is reached.
 */
using Avalonia;
using Avalonia.Common;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using ImdSharp;

using FenraLia.Models;
using FenraLia.Utilities;
using FenraLia.ViewModels;
using FenraLia.Views;

namespace FenraLia
{
    public partial class App : Avalonia.Application
    {
        /// <summary>
        /// Filled only by the online version check during startup. It stays empty when that check
        /// is skipped, which later makes the version comparison fall through to the plain success
        /// message.
        /// </summary>
        public static string LatestVersion { get; private set; } = "";
        public static string CurrentVersion { get; private set; } = "";

        public override void Initialize()
        {
            AvaloniaXamlLoader.Load(this);
        }
        
        /// <summary>
        /// Being async void, this method returns to Avalonia at its first await, so the remaining
        /// startup continues on the UI thread afterwards. Its try/catch blocks are the only place
        /// where exceptions from that work are handled.
        /// </summary>
        public override async void OnFrameworkInitializationCompleted()
        {
            // Under any other lifetime, all setup is skipped and only the base call at the end
            // runs.
            if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
                try
                {
                    // The driver's answer is kept only when neither of the two runtime checks
                    // below matches. Otherwise it is replaced, so the later log line reports
                    // UNKNOWN only for other platforms.
                    AppData.OurOperatingSystemType = USBSerialDriver.GetOperatingSystemType();
                    if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) AppData.OurOperatingSystemType = OSPlatform.Windows;
                    else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) AppData.OurOperatingSystemType = OSPlatform.OSX;

                    // The ref arguments are filled with the per-app folder and file paths. The log
                    // filename must be set from them before any Logger.Append call below.
                    MyLicensing.ComposePersistedLicenseKeyFolderAndFiles(AppData.WhichApp,
                                    ref AppData.LicenseKeyFolder,
                                    ref AppData.Filename_LIC, ref AppData.Filename_DEBUG,
                                    ref AppData.Filename_LOG, ref AppData.Filename_SERIALS);
                    AppData.VersionNumber = Assembly.GetEntryAssembly()?.GetName().Version.ToString();
                    Logger.LogFilename = AppData.Filename_LOG;

                    if (AppData.OurOperatingSystemType == OSPlatform.Windows) Logger.Append("Operating System: OSPlatform.Windows");
                    else if (AppData.OurOperatingSystemType == OSPlatform.OSX) Logger.Append("Operating System: OSPlatform.OSX");
                    else Logger.Append("Operating System: UNKNOWN");
                    Logger.Append("App Version: " + AppData.VersionNumber);

                    IniFile iniFile = new IniFile();
                    string? dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    // Returning here skips the main window and the base framework call entirely.
                    if (dir == null) return;
                    string inifilename = Path.Combine(dir, "INTERMODANALYZER.INI");

                    if (File.Exists(inifilename))
                    {
                        iniFile.FullPathname = inifilename;

                        string DeviceMinFreqMHz = iniFile.ReadValue("DeviceMinFreqMHz");
                        string DeviceMaxFreqMHz = iniFile.ReadValue("DeviceMaxFreqMHz");
                        string DeviceMinSpanMHz = iniFile.ReadValue("DeviceMinSpanMHz");
                        string DeviceMaxSpanMHz = iniFile.ReadValue("DeviceMaxSpanMHz");
                        string CurrentStartFreqMHz = iniFile.ReadValue("CurrentStartFreqMHz");
                        string CurrentStopFreqMHz = iniFile.ReadValue("CurrentStopFreqMHz");
                        string Arguments_RTLSDR = iniFile.ReadValue("Arguments_RTLSDR");
                        string ScanDataMode = iniFile.ReadValue("ScanDataMode");
                        string CorrectionDB = iniFile.ReadValue("CorrectionDB");
                        string DensityYCorrection = iniFile.ReadValue("DensityYCorrection");
                        string DefaultThreshold = iniFile.ReadValue("DefaultThreshold");
                        string DefaultBaseline = iniFile.ReadValue("DefaultBaseline");
                        string Hostname = iniFile.ReadValue("Hostname");

                        Logger.Append($"Found INI File: Start: {CurrentStartFreqMHz}, Stop: {CurrentStopFreqMHz}, rtl_power: {Arguments_RTLSDR}, ScanDataMode: {ScanDataMode}");

                        // Only the start and stop strings are checked for length. Any other value
                        // that fails to parse throws, and the outer catch logs it and returns
                        // before the main window exists.
                        if ((CurrentStartFreqMHz.Length >= 2) && (CurrentStopFreqMHz.Length >= 2))
                        {
                            Logger.Append("Valid INI file...");
                            // The INI holds dot-decimal numbers, whatever the locale.
                            double minFreqMHz = Convert.ToDouble(DeviceMinFreqMHz, CultureInfo.InvariantCulture);
                            double maxFreqMHz = Convert.ToDouble(DeviceMaxFreqMHz, CultureInfo.InvariantCulture);
                            double minSpanMHz = Convert.ToDouble(DeviceMinSpanMHz, CultureInfo.InvariantCulture);
                            double maxSpanMHz = Convert.ToDouble(DeviceMaxSpanMHz, CultureInfo.InvariantCulture);
                            double startFreqMHz = Convert.ToDouble(CurrentStartFreqMHz, CultureInfo.InvariantCulture);
                            double stopFreqMHz = Convert.ToDouble(CurrentStopFreqMHz, CultureInfo.InvariantCulture);
                            double correctionDB = Convert.ToDouble(CorrectionDB, CultureInfo.InvariantCulture);
                            double densityYCorrection = Convert.ToDouble(DensityYCorrection, CultureInfo.InvariantCulture);
                            double defaultThreshold = Convert.ToDouble(DefaultThreshold, CultureInfo.InvariantCulture);
                            double defaultBaseline = Convert.ToDouble(DefaultBaseline, CultureInfo.InvariantCulture);

                            Device.MinFrequencyMHz = minFreqMHz;
                            Device.MaxFrequencyMHz = maxFreqMHz;
                            Device.MinSpanMHz = minSpanMHz;
                            // One INI value sets both the high- and low-resolution maximum spans.
                            Device.MaxSpanMHz_HiRes = maxSpanMHz;
                            Device.MaxSpanMHz_LoRes = maxSpanMHz;
                            Device.CorrectionDB = correctionDB;
                            Device.DensityYCorrection = densityYCorrection;

                            Settings.CurrentStartFreqMHz = startFreqMHz;
                            Settings.CurrentStopFreqMHz = stopFreqMHz;
                            Settings.CurrentThresholdDBM = defaultThreshold;
                            Settings.CurrentBaselineDB = defaultBaseline;
                            // The monitored range starts out equal to the current sweep range.
                            Settings.MonitoredStartFreqMHz = startFreqMHz;
                            Settings.MonitoredStopFreqMHz = stopFreqMHz;
                            Settings.Hostname_Logfile = Hostname;

                            // Only a value containing "stdout" changes the mode. Any other value
                            // leaves the scan data mode at whatever it already was.
                            if (ScanDataMode.Contains("stdout")) RTLSDRUtils.MyRtlSdr.ScanDataMode = RTLSDRUtils.SCAN_DATA_MODE.stdout;
                            // CurrentBaselineDB was assigned just above, so reading .Value here
                            // follows from that assignment.
                            Support.AdjustBaseline(Settings.CurrentBaselineDB.Value);
                        }
                        else Logger.Append("*** ERROR: Invalid INI file...");
                    }
                    else Logger.Append("*** ERROR: Missing INI file...");
                    // Runs whether or not the INI was found or valid. With a missing or invalid
                    // INI, Device and Settings simply keep their prior values.
                    MyLicensing.ComposeRtlSdrScanDataFolder(AppData.WhichApp, ref AppData.ScanDataFolder);
                    RTLSDRUtils.MyRtlSdr.ScanDataFolder = AppData.ScanDataFolder;
                    Logger.Append($"ScanData Folder: {AppData.ScanDataFolder}");

                    Logger.Append("Check OnLoadRfeModule...");
                    // The module result is awaited before the view models and window are built,
                    // but it is only acted on after the main window is shown.
                    bool rfe_wasFound = await Support.OnLoadRfeModule();
                    AppData.m_AboutViewModel = new AboutViewModel();
                    AppData.m_ConnectViewModel = new ConnectViewModel();
                    AppData.m_LicenseViewModel = new LicenseViewModel();
                    AppData.m_SerialViewModel = new SerialViewModel();
                    AppData.m_VersionViewModel = new VersionViewModel();

                    Logger.Append("Create Splash screen...");
                    AppData.m_Desktop = desktop;
                    SplashScreenViewModel splashScreenVM = new SplashScreenViewModel();

                    // The main window is created and shown before the hardware checks. Even the
                    // early-return paths that call OnTestConnect leave it open.
                    desktop.MainWindow = new MainWindow
                    {
                        DataContext = new MainViewModel(),
                    };
                    // The same window instance is stored in two static locations for other code to
                    // reach.
                    MainViewModel._ourMainWindow = (MainWindow)desktop.MainWindow;
                    AppData.m_MainWindow = (MainWindow)desktop.MainWindow;
                    Logger.Append("Show main window...");
                    desktop.MainWindow.Show();

                    Logger.Append("Check RFE module...");
                    // When no module is found, startup ends after OnTestConnect. Licensing, the
                    // splash screen and the base call are all skipped.
                    if (!rfe_wasFound)
                    {
                        await Support.OnTestConnect();
                        return;
                    }

                    Device.Found_RTLSDR_Receiver = true;
                    bool defaultTuner = Device.Found_RTL2832U_ChipSet;
                    // A receiver without the expected chipset is marked disconnected and handled
                    // the same way as a missing module.
                    if (!defaultTuner)
                    {
                        RTLSDRUtils.MyRtlSdr.IsConnected = false;
                        await Support.OnTestConnect();
                        return;
                    }
                    Device.Found_RafaelMicroR820T_Tuner = true;

                    bool isExists_LIC = File.Exists(AppData.Filename_LIC);
                    bool isExists_DEBUG = File.Exists(AppData.Filename_DEBUG);

                    Logger.Append("Check managed debugging...");
                    // With a debugger attached and no debug file present, the process exits with
                    // code -1.
                    if (System.Diagnostics.Debugger.IsAttached)
                        if (!isExists_DEBUG)
                        {
                            Environment.Exit(-1);
                            return;
                        }

                    Licensor.WhichAWSAccount whichAWSAccount = Licensor.WhichAWSAccount.ION;
                    bool canConnectToAmazonS3 = false;
                    // The cloud storage check is attempted only when an internet connection is
                    // detected. Otherwise it stays false, which disables both the trial prompt and
                    // the version check.
                    if (Licensor.CanConnectToInternet()) canConnectToAmazonS3 = await Licensor.CanAccessAmazonS3(whichAWSAccount);

                    AppData.IsTrialVersion = false;
                    Logger.Append("Check trial mode...");
                    // The trial prompt appears only when the app is online and no license file
                    // exists. Answering no leaves IsTrialVersion false for the registration step.
                    if (canConnectToAmazonS3 && !isExists_LIC)
                    {
                        string message = "Would you like to evaluate a Trial version of the application?  The Trial version allows 3 launches of the application per PC.\n\nOn the other hand, if you have a license key then press the 'NO' button.";
                        if (await MyMessageBox.ShowSimpleYesNo("TRIAL MODE", message, 500, 800))
                        {
                            AppData.IsTrialVersion = true;
                            AppData.RegistrationStatus = MyLicensing.CheckRegistrationStatus.TRIAL;
                        }
                    }

                    // The splash view model was created earlier, so the window only needs to be
                    // bound to it and shown.
                    SplashScreen splashScreen = new SplashScreen();
                    splashScreen.DataContext = splashScreenVM;
                    splashScreen.Show();

                    splashScreenVM.SplashMessage = "Searching for an RTLSDR USB dongle...";
                    Logger.Append(splashScreenVM.SplashMessage);
                    await Task.Delay(1000);
                    splashScreenVM.SplashMessage = $"Found {Device.RadioModule} -- connecting to device...";
                    Logger.Append(splashScreenVM.SplashMessage);
                    await Task.Delay(2000);
                    splashScreenVM.SplashMessage = "Loading IMD module...";
                    IntermodCalculator.OnLoadModule();
                    // This is the only delay tied to the splash cancellation token. Cancelling
                    // throws TaskCanceledException, which the outer catch handles, leaving the
                    // main window open.
                    await Task.Delay(2000, splashScreenVM.CancellationToken);
                    splashScreenVM.SplashMessage = "Validating registration...";
                    Logger.Append(splashScreenVM.SplashMessage);
                    await Task.Delay(2000);
                    if (canConnectToAmazonS3)
                    {
                        splashScreenVM.SplashMessage = "Check for newer version...";
                        Logger.Append(splashScreenVM.SplashMessage);
                        CurrentVersion = AppData.VersionNumber;
                        LatestVersion = await VersionWindow.CheckLatestVersion();
                        await Task.Delay(2000);
                    }

                    MyFTP myFTP = new MyFTP();
                    // When the configured log host checks out, it replaces the static FTP
                    // hostname. The log upload after successful registration also depends on this
                    // flag.
                    Settings.Hostname_Logfile_IsAvailable = await MyFTP.IsValidHostname(Settings.Hostname_Logfile, "logfiles");

                    if (Settings.Hostname_Logfile_IsAvailable)
                        MyFTP.MY_FTP_HOSTNAME = Settings.Hostname_Logfile;

                    // These control panel calls run only after MainViewModel has been constructed
                    // and the hardware checks have passed.
                    MainViewModel._ourControlPanel.OnGenerateFrequencySet(false);
                    MainViewModel._ourControlPanel.UpdateControlPanelUI();

                    try
                    {
                        Logger.Append("Check licensing: 101");
                        using MyLicensing.Foo foo = await MyLicensing.HandleRegistration(splashScreen);
                        Logger.Append("Check licensing: 102");
                        if (foo.Result)
                        {
                            Logger.Append("Check licensing: 103");
                            // Data and settings file paths are composed only after registration
                            // succeeds.
                            MyLicensing.ComposeScanDataFolderAndFiles(AppData.WhichApp,
                                                                      ref AppData.LicenseKeyFolder,
                                                                      ref AppData.Filename_DATA,
                                                                      ref AppData.Filename_SETTINGS, ref AmazonStats.Filename_STATS);
                            Logger.Append("Check licensing: 106");
                            splashScreen.Close();

                            Logger.Append("Check latest version...");
                            // If either string fails to parse, for instance an empty LatestVersion
                            // when offline, the plain success message is shown.
                            if ((Version.TryParse(CurrentVersion, out Version current)) && (Version.TryParse(LatestVersion, out Version latest)) && (latest > current))
                            {
                                Logger.Append("Connection success #1...");
                                string message = $"New version ({LatestVersion}) available. Check for updates under 'Help' menu.";
                                string body = $"Registration succeeded...                                          \n\n{message}";
                                await MyMessageBox.ShowSimple("SUCCESS", body, 500, 800);
                            }
                            else
                            {
                                Logger.Append("Connection success #2...");
                                await MyMessageBox.ShowSimple("SUCCESS", "Registration succeeded...                                          ", 500, 800);
                            }
                            AppData.DidLicensingSucceed = true;
                        }
                        else if (!foo.Result)
                        {
                            splashScreen.Close();
                            Logger.Append("Registration failed...");
                            await MyMessageBox.ShowSimple("FAIL", "Registration failed...                                          ", 500, 800);
                            Support.CloseAllWindows();
                            return;
                        }
                        if (Settings.Hostname_Logfile_IsAvailable)
                            Support.UploadLogfileToFtpServer("GOOD");
                    }
                    catch (Exception e)
                    {
                        // Unlike the outer handler, this one also closes every window, so a
                        // licensing exception ends the app's visible UI.
                        Support.MyException(Support.__FILE__(), Support.__LINE__(), e.Message);
                        Support.CloseAllWindows();
                        return;
                    }
                }
                catch (Exception e)
                {
                    // This handler logs the error and returns without closing windows. A failure
                    // after the main window was shown therefore leaves that window open.
                    Support.MyException(Support.__FILE__(), Support.__LINE__(), e.Message);
                    return;
                }
            // Reached only after successful registration or under a non-desktop lifetime.
            base.OnFrameworkInitializationCompleted();
        }
    }
}
