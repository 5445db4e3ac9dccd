/*
 * Backs the main window: it owns one view model per scan mode, keeps static references to the main
 * window and its controls, and implements the menu and toolbar commands. Changing
 * SelectedModeIndex resets the display. It reads start, stop and baseline from the UI into
 * Settings, empties every chart trace list, prepares the new mode's spectrum trace and rebuilds
 * all charts. AddReferenceTrace parses a two-column CSV into the Chart reference lists, adopts its
 * frequency range and locks the start/stop inputs through IsValidReferenceTrace, and
 * RemoveReferenceTrace undoes this. The constructor must run first, because it publishes the
 * control panel view model statically for these steps.
 */
using Avalonia.Common;
using Avalonia.Controls;
using Avalonia.Media;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using FenraLia.Models;
using FenraLia.RTLSDRUtils;
using FenraLia.Utilities;
using FenraLia.Views;

namespace FenraLia.ViewModels
{
    /// <summary>
    /// Raises PropertyChanged for IsValidReferenceTrace, IsExistsLastTrace, IsExistsMaxhold and
    /// SelectedModeIndex, but not for IsScanModeEnabled.
    /// </summary>
    public class MainViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// True while a reference trace loaded by AddReferenceTrace is active; changed only through
        /// IsValidReferenceTrace so the UI side effects run.
        /// </summary>
        private bool _isValidReferenceTrace = false;
        private bool _isExistsLastTrace = false; // State variable indicating that a spectrum trace (view) has been created
        private bool _isExistsMaxhold = false; // State variable indicating that a maxhold trace 
        private bool _isScanModeEnabled = false;
        /// <summary>
        /// Receives ControlPanelViewModel's ValidateInputs result when a mode switch starts from
        /// index 0.
        /// </summary>
        private bool IsValidInputSettings = false;

        /// <summary>
        /// Points at the most recently constructed instance, since the constructor overwrites it
        /// every time.
        /// </summary>
        public static MainViewModel OurMainViewModel { get; set; } = null;
        /// <summary>
        /// Created once in the constructor and shared as ControlPanelViewModel._viewModel;
        /// IsValidReferenceTrace toggles its IsStartStopInputEnabled.
        /// </summary>
        public ControlPanelViewModel OurControlPanelViewModel { get; }

        /// <summary>
        /// These static UI references start null; AddReferenceTrace and RemoveReferenceTrace
        /// dereference _ourControlPanel without a check, so it must be set before they run.
        /// </summary>
        public static Window _ourMainWindow { get; set; } = null;
        public static ControlPanel _ourControlPanel { get; set; } = null;
        public static UserControl _ourMonitoredListBox { get; set; } = null;

        public static ItemsControl _ourListBox { get; set; } = null;
        public static Monitored _ourMonitored { get; set; } = null;

        #region Title
        private string BoldTitle = "FenraLia";
        private string RegularTitle = "-- RF SPECTRUM ANALYZER";
        #endregion Title

        #region ViewModels
        /// <summary>
        /// StartStopFromMode maps mode indexes 0 to 3 to these four view models in this order.
        /// </summary>
        public SpectrumAnalysisViewModel OurSpectrumAnalysisViewModel { get; } = new SpectrumAnalysisViewModel( );
        public SmartFrequenciesViewModel OurSmartFrequenciesViewModel { get; set; } = new SmartFrequenciesViewModel( );
        public MonitoredFrequenciesViewModel OurMonitoredFrequenciesViewModel { get; } = new MonitoredFrequenciesViewModel();
        public MonitoredBandsViewModel OurMonitoredBandsViewModel { get; } = new MonitoredBandsViewModel();
        #endregion ViewModels

        /// <summary>
        /// Registers the instance, sets the frequency limits from the device, creates the control
        /// panel view model and resets all charts over the current settings range.
        /// </summary>
        public MainViewModel()
        {
            OurMainViewModel = this;

            // A static flag ensures AddReferenceTrace's sibling AppData.OurDataContext is claimed
            // only by the first instance ever built, while OurMainViewModel always follows the
            // newest.
            if (m_bIsFirstTime_MainViewModel == true)
            {
                m_bIsFirstTime_MainViewModel = false;
                AppData.OurDataContext = this;
            }

            // Start and stop fields get the same limits: the full device range.
            ControlPanelViewModel.MinStartFreqMHz = Device.MinFrequencyMHz;
            ControlPanelViewModel.MaxStartFreqMHz = Device.MaxFrequencyMHz;

            ControlPanelViewModel.MinStopFreqMHz = Device.MinFrequencyMHz;
            ControlPanelViewModel.MaxStopFreqMHz = Device.MaxFrequencyMHz;

            // GUI 
            //
            OurControlPanelViewModel = new ControlPanelViewModel();
            // SelectedModeIndex and AddReferenceTrace reach the control panel through this static,
            // so it has to be assigned before either runs.
            ControlPanelViewModel._viewModel = OurControlPanelViewModel; // This enables access to member functions

            // Reads the current start and stop through .Value, so both must already hold values
            // when the view model is built.
            PrepCharts.ResetAll(Settings.CurrentStartFreqMHz.Value, Settings.CurrentStopFreqMHz.Value, true);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so setters call this without an
        /// argument.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// On every assignment the setter relabels the Delta/Reference tab and sets the start/stop
        /// input state; only a changed value is stored and notified.
        /// </summary>
        public bool IsValidReferenceTrace
        {
            get
            {
                return (_isValidReferenceTrace);
            }
            set
            {
                // The tab is looked up on the static spectrum analysis view by the exact name
                // written here, so that view must exist and the name must match it.
                TabItem _tabDeltaReference = SpectrumAnalysisView._ourSpectrumAnalysisView.Find<TabItem>("DeltaOrRefernce");
                // A loaded reference locks start/stop input so the range taken from the file stays
                // fixed.
                if (value == true)
                {
                    _tabDeltaReference.Header = "Reference";
                    OurControlPanelViewModel.IsStartStopInputEnabled = false;
                }
                else
                {
                    _tabDeltaReference.Header = "Delta";
                    OurControlPanelViewModel.IsStartStopInputEnabled = true;
                }

                // The early return comes after the UI updates, so a repeated assignment still
                // refreshes the header and input state.
                if (_isValidReferenceTrace == value) return;
                _isValidReferenceTrace = value;
                // SelectedIndex becomes 3 on every change, whether the reference is being added or
                // removed.
                SpectrumAnalysisViewModel._ourSpectrumAnalysisViewModel.SelectedIndex = 3;
                OnPropertyChanged();
            }
        }// IsValidReferenceTrace

        public bool IsExistsLastTrace // State variable indicating that a spectrum trace (view) has been created
        {
            get
            {
                return (_isExistsLastTrace);
            }
            set
            {
                // Skipping equal values keeps bindings from being notified without a real change.
                if (_isExistsLastTrace == value) return;
                _isExistsLastTrace = value;
                OnPropertyChanged();
            }
        } // IsExistsLastTrace

        public bool IsExistsMaxhold // State variable indicating that a maxhold trace 
        {
            get
            {
                return (_isExistsMaxhold);
            }
            set
            {
                if (_isExistsMaxhold == value) return;
                _isExistsMaxhold = value;
                OnPropertyChanged();
            }
        }// IsExistsMaxhold

        /// <summary>
        /// Unlike the other flags, this setter stores the value without raising PropertyChanged, so
        /// bound views are not told of changes.
        /// </summary>
        public bool IsScanModeEnabled
        {
            get
            {
                return (_isScanModeEnabled);
            }

            set
            {
                if (_isScanModeEnabled == value) return;
                _isScanModeEnabled = value;
            }
        }// IsScanModeEnabled

        /// <summary>
        /// Only writes a log entry; no state changes.
        /// </summary>
        public void ScanModeChanged()
        {
            Avalonia.Common.Logger.Append("ScanModeChanged");
        }

        private int _selectedModeIndex;
        /// <summary>
        /// A mode change runs a full reset, and the order of steps matters: the new value is stored
        /// before any mode-specific work reads Settings.CurrentScanMode.
        /// </summary>
        public int SelectedModeIndex
        {
            get
            {
                return _selectedModeIndex;
            }

            set
            {
                // Any exception in the sequence shows an INVALID SCANMODE message; steps already
                // done, such as the stored index and mode, stay in effect.
                try
                {
                    // This reads the getter, which still holds the mode being left, so validation
                    // runs only when switching away from index 0, not when switching to it.
                    if (SelectedModeIndex == 0)
                    {
                        IsValidInputSettings = ControlPanelViewModel._viewModel.ValidateInputs();
                    }

                    // The cast does not check the range; an index outside 0 to 3 still sets the
                    // mode, and StartStopFromMode returns (0.0, 0.0) for it.
                    _selectedModeIndex = value;
                    Settings.CurrentScanMode = (ScanMode)value;

                    // Listeners are notified before the chart reset below, so they see the new
                    // index while charts still hold the old mode's data.
                    OnPropertyChanged();

                    // Controls "channel pick" visibility
                    //
                    if (ScanMode.SpectrumAnalysis == Settings.CurrentScanMode)
                    {
                        ControlPanelViewModel._viewModel.IsSpectrumAnalysisMode = true;
                    }
                    else
                    {
                        ControlPanelViewModel._viewModel.IsSpectrumAnalysisMode = false;
                    }

                    // Controls "stacked band ComboBox" visibility
                    //
                    if (ScanMode.SmartFreqs == Settings.CurrentScanMode)
                    {
                        ControlPanelViewModel._viewModel.IsSmartFrequencyMode = true;
                    }
                    else
                    {
                        ControlPanelViewModel._viewModel.IsSmartFrequencyMode = false;
                    }

                    // Start, stop and baseline come from the UI controls, not from the target
                    // mode's view model.
                    Settings.CurrentStartFreqMHz = Support.FromUI_GetStartFreqMHz();
                    Settings.CurrentStopFreqMHz = Support.FromUI_GetStopFreqMHz();
                    Settings.CurrentBaselineDB = Support.FromUI_GetBaselineDB();

                    // The purpose is to show the last used start & stop frequency when switching between modes
                    //
                    Settings.MonitoredStartFreqMHz = Settings.CurrentStartFreqMHz;
                    Settings.MonitoredStopFreqMHz = Settings.CurrentStopFreqMHz;

                    // Last, averaged, maxhold and previous traces are emptied so no data from the
                    // old mode is drawn in the new one; the reference lists are not touched.
                    Chart.GuiTraceFrequenciesMHz.Clear();
                    Chart.GuiTraceAmplitudesDBM.Clear();

                    Chart.AveragedFrequenciesMHz.Clear();
                    Chart.AveragedTraceAmplitudesDBM.Clear();

                    Chart.MaxholdFrequenciesMHz.Clear();
                    Chart.MaxholdTraceAmplitudesDBM.Clear(); // Only valid for scan mode = SpectrumAnalysis

                    Chart.PrevTraces_AmplitudesDBM.Clear();

                    // Only the three non-spectrum modes reset their history and prepare a spectrum
                    // trace here; spectrum analysis mode gets just the ResetAll below.
                    if (ScanMode.SmartFreqs == Settings.CurrentScanMode)
                    {
                        SmartFrequenciesViewModel.ResetHistory(); // re-initialize PrevSpectrum[]

                        MonitoredTrace.PrepSpectrumTrace(SmartFrequenciesView.OurLvcSpectrumChart,
                                                         Settings.CurrentStartFreqMHz.Value,
                                                         Settings.CurrentStopFreqMHz.Value);
                        MonitoredTrace.UpdateSpectrumTrace(SmartFrequenciesView.OurLvcSpectrumChart, false);
                        // Only the smart frequency branch follows up with SpectrumChart.Update2.
                        SpectrumChart.Update2(SmartFrequenciesView.OurLvcSpectrumChart, false, false, false, false, true, true);
                    }
                    else if (ScanMode.MonitoredFreqs == Settings.CurrentScanMode)
                    {
                        // Monitored modes also clear their selection before the history reset.
                        MonitoredFrequenciesViewModel.ResetSelected();
                        MonitoredFrequenciesViewModel.ResetHistory(); // re-initialize PrevSpectrum[]

                        MonitoredTrace.PrepSpectrumTrace(MonitoredFrequenciesView.OurLvcSpectrumChart,
                                                         Settings.CurrentStartFreqMHz.Value,
                                                         Settings.CurrentStopFreqMHz.Value);
                        MonitoredTrace.UpdateSpectrumTrace(MonitoredFrequenciesView.OurLvcSpectrumChart, false);
                    }
                    else if (ScanMode.MonitoredBands == Settings.CurrentScanMode)
                    {
                        MonitoredBandsViewModel.ResetSelected();
                        MonitoredBandsViewModel.ResetHistory(); // re-initialize PrevSpectrum[]

                        MonitoredTrace.PrepSpectrumTrace(MonitoredBandsView.OurLvcSpectrumChart,
                                                         Settings.CurrentStartFreqMHz.Value,
                                                         Settings.CurrentStopFreqMHz.Value);
                        MonitoredTrace.UpdateSpectrumTrace(MonitoredBandsView.OurLvcSpectrumChart, false);
                    }

                    // Runs for every mode after the mode-specific step and rebuilds all charts
                    // over the start and stop just read from the UI.
                    PrepCharts.ResetAll(Settings.CurrentStartFreqMHz.Value, Settings.CurrentStopFreqMHz.Value, true);

                    Tuple<double, double> startStopMhz = StartStopFromMode(_selectedModeIndex);

                    // The control panel is repainted last, after all chart state has been reset.
                    UpdateCharts.ControlPanelForceRepaint();
                }
                catch (Exception ex)
                {
                    Support.MyMessageBox("INVALID SCANMODE", ex.Message, 500, 800);
                }
            }
        }

        // Frequency selection depending on mode
        //
        private Tuple<double, double> StartStopFromMode(int modeIndex)
        {
            Tuple<double, double> startStopMhz = null;
            // Indexes 0 to 3 select the spectrum analysis, smart frequency, monitored frequency
            // and monitored band view models; any other index yields (0.0, 0.0).
            switch (modeIndex)
            {
                case 0: startStopMhz = OurSpectrumAnalysisViewModel.ModeStartStopMhz(); break;
                case 1: startStopMhz = OurSmartFrequenciesViewModel.ModeStartStopMhz(); break;
                case 2: startStopMhz = OurMonitoredFrequenciesViewModel.ModeStartStopMhz(); break;
                case 3: startStopMhz = OurMonitoredBandsViewModel.ModeStartStopMhz(); break;
                default: startStopMhz = new Tuple<double, double>(0.0, 0.0); break;
            }
            return (startStopMhz);
        }// StartStopFromMode

        /// <summary>
        /// Stops the MyRtlSdr process before closing all windows; nothing is awaited, so both calls
        /// run synchronously.
        /// </summary>
        public async void OnExit()
        {
            MyRtlSdr.StopRtlPowerProcess();
            Support.CloseAllWindows( );
        }

        /// <summary>
        /// Goes through OpenBrowser, so nothing opens on systems other than Windows, Linux and
        /// macOS.
        /// </summary>
        public async void OnlineDocumentation()
        {
            OpenBrowser("https://docs.example/IntermodAnalyzer/IntermodAnalyzer.htm");
        }//OnlineDocumentation

        /// <summary>
        /// Opens the version window through OnCheckVersion.
        /// </summary>
        public void CheckForUpdates()
        {
            OnCheckVersion();
        }//CheckForUpdates

        // https://docs.avaloniaui.net/docs/reference/controls/dialogs/notification
        // https://github.com/AvaloniaUI/Avalonia/issues/5078
        //
        public async void DiagnosticLogging()
        {
            string sLogFilename = Logger.LogFilename;
            string msg = string.Format("Do you wish to enable diagnostic data logging?  A log file is created at {0}.", sLogFilename);
            // The method suspends here until the yes/no dialog returns.
            bool answer = await MyMessageBox.ShowSimpleYesNo("DIAGNOSTIC LOGGING", msg, 500, 800);
            // The flag is cleared first and set only on yes, so answering no turns logging off
            // even when it was on.
            Settings.EnableDiagnosticDataLogging = false;
            if (answer == true)
            {
                Settings.EnableDiagnosticDataLogging = true;
            }
        }//DiagnosticLogging

        /// <summary>
        /// Opens the log in Notepad on Windows and in TextEdit on macOS; other systems get nothing.
        /// Only the macOS branch waits for the editor to exit.
        /// </summary>
        public async void ViewLogFile()
        {
            string sLogFilename = Logger.LogFilename;
            // The branch follows AppData.OurOperatingSystemType, while OpenBrowser queries
            // RuntimeInformation directly.
            if (OSPlatform.Windows == AppData.OurOperatingSystemType)
            {
                using Process p = Process.Start("notepad.exe", sLogFilename);
            }
            else if (OSPlatform.OSX == AppData.OurOperatingSystemType)
            {
                // https://stackoverflow.com/questions/506935/how-to-open-a-text-file-from-c-sharp
                //
                using var app = new Process
                {
                    StartInfo = new ProcessStartInfo
                    {
                        FileName = "open",
                        Arguments = "-a TextEdit \"" + sLogFilename + "\"",
                        RedirectStandardOutput = false,
                        UseShellExecute = false,
                        CreateNoWindow = true,
                        WindowStyle = ProcessWindowStyle.Hidden,
                    }//StartInfo
                };

                // The quotes around the filename keep a path with spaces as one argument to open.
                using var p = Process.Start(app.StartInfo);
                // Process.Start can return null when no new process starts, so exit is awaited
                // only for a real process.
                if (p != null) await p.WaitForExitAsync( );
            }
        }//ViewLogFile

        public void AboutCommand()
        {
            OnAboutBox();
        }

        /// <summary>
        /// Each call creates a new AboutBox bound to the shared AppData.m_AboutViewModel and
        /// overwrites AppData.m_AboutBox with it.
        /// </summary>
        public void OnAboutBox( )
        {
            var view = new AboutBox();
            view.DataContext = AppData.m_AboutViewModel;
            AppData.m_AboutBox = view;
            view.Show( );
        }

        /// <summary>
        /// Follows the same pattern as OnAboutBox, using the version window and
        /// AppData.m_VersionViewModel.
        /// </summary>
        public void OnCheckVersion( )
        {
            var view = new VersionWindow();
            view.DataContext = AppData.m_VersionViewModel;
            AppData.m_VersionWindow = view;
            view.Show();
        }

        /// <summary>
        /// This and the next three methods forward to the static save and load methods of the
        /// monitored frequency and band view models.
        /// </summary>
        public void SaveMonitoredFrequencies()
        {
            MonitoredFrequenciesViewModel.SaveMonitoredFrequencies();
        }

        public void SaveMonitoredBands( )
        {
            MonitoredBandsViewModel.SaveMonitoredBands( );
        }

        public void LoadMonitoredFrequencies()
        {
            MonitoredFrequenciesViewModel.LoadMonitoredFrequencies();
        }

        public void LoadMonitoredBands( )
        {
            MonitoredBandsViewModel.LoadMonitoredBands( );
        }

        /// <summary>
        /// Appends a placeholder row at 470.0 MHz, -130 dBm, with a red brush.
        /// </summary>
        public void AddRowMonitoredFrequencies()
        {
            MonitoredFrequenciesViewModel.MonitoredFrequencies.Add(new MonitoredFrequency()
            {
                FrequencyMhz            = 470.0,
                Description             = "...",
                AmplitudeDbm            = -130,
                ProgressColor           = new SolidColorBrush(Colors.Red, 1.0)
            }) ;
        }

        /// <summary>
        /// Only the last row is removed; an empty list is left as is.
        /// </summary>
        public void RemoveRowMonitoredFrequencies()
        {
            var count = MonitoredFrequenciesViewModel.MonitoredFrequencies.Count;
            if (count > 0)
            {
                MonitoredFrequenciesViewModel.MonitoredFrequencies.RemoveAt(count - 1);
            }
        }

        // ------------------------------------ MonitoredBands -----------------------------------------

        public void AddRowMonitoredBands()
        {
            // The placeholder band spans 470.0 to 476.0 MHz, 6 MHz wide.
            MonitoredBandsViewModel.MonitoredBands.Add(new MonitoredBand()
            {
                StartFrequencyMhz       = 470.0,
                StopFrequencyMhz        = 476.0,
                Description             = "...",
                AmplitudeDbm            = -130,
                ProgressColor           = new SolidColorBrush(Colors.Red, 1.0)
            });
        }

        /// <summary>
        /// As with frequencies, only the last band is removed, and only when one exists.
        /// </summary>
        public void RemoveRowMonitoredBands()
        {
            var count = MonitoredBandsViewModel.MonitoredBands.Count;
            if (count > 0)
            {
                MonitoredBandsViewModel.MonitoredBands.RemoveAt(count - 1);
            }
        }

        // Saving the FenraLia spectrum analyzer trace as a csv file
        //
        public async void ExportLastTrace( )
        {
            try
            { 
                // A list shorter than CONDENSED_SIZE_LORES counts as no trace; for example, the
                // lists emptied by a mode switch block export until a new trace arrives.
                if (Chart.GuiTraceFrequenciesMHz.Count < MyRtlSdr.CONDENSED_SIZE_LORES)
                {
                    string msg = "The last spectrum trace is not valid.  It is necessary to acquire at least one spectrum trace before attempting to export a spectrum trace as a *.csv file.";
                    Support.MyMessageBox("ERROR: INVALID SPECTRUM TRACE", msg, 500, 800);
                    return;
                }
                // false selects the last trace; ExportMaxholdTrace passes true.
                await Imports.ExportSpectrumTrace(false);
            }
            catch (Exception ex)
            {
                // Export failures are reported with this file and line through Support.MyException
                // instead of propagating.
                Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message);
            }
        }//ExportLastTrace

        public async void ExportMaxholdTrace()
        {
            try
            { 
                // The maxhold lists are also emptied on every mode switch, so this check fails
                // again after one.
                if (Chart.MaxholdFrequenciesMHz.Count < MyRtlSdr.CONDENSED_SIZE_LORES)
                {
                    string msg = "The last MaxHold trace is not valid.  It is necessary to acquire at least one MaxHold spectrum trace before attempting to export a spectrum trace as a *.csv file.";
                    Support.MyMessageBox("ERROR: INVALID MAXHOLD SPECTRUM TRACE", msg, 500, 800);
                    return;
                }
                await Imports.ExportSpectrumTrace(true);
            }
            catch (Exception ex)
            {
                Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message);
            }
        }//ExportMaxholdTrace

        /// <summary>
        /// Lets the user pick a CSV file and parses it into the reference lists. After checking the
        /// length, it adopts the file's range as start and stop, locks the frequency inputs and
        /// redraws the charts.
        /// </summary>
        public async void AddReferenceTrace()
        {
            string strFilePathname = "";
            try
            {
                var filters = new FileDialogFilter();
                filters.Name = "Reference Trace file";
                filters.Extensions = new List<string>() { "csv" };

                var dlg = new OpenFileDialog();
                dlg.Title = "Reference Trace File (*.csv)";
                dlg.Directory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                dlg.AllowMultiple = false;
                dlg.Filters = new List<FileDialogFilter>() { filters };

                string [] result = await dlg.ShowAsync(AppData.m_MainWindow);
                // Nothing further happens on cancel or an empty selection, so the loaded reference
                // stays.
                if ((result == null) || (result.Length == 0)) return;

                // The previous reference is cleared once a file is chosen.
                Chart.ReferenceFrequenciesMHz.Clear();
                Chart.ReferenceTraceAmplitudesDBM.Clear();

                strFilePathname = result[0];

                // If the chosen file no longer exists, parsing is skipped and the empty lists fail
                // the length check below, which shows the invalid trace message.
                if (File.Exists(strFilePathname))
                {
                    FileInfo fileInfo = new FileInfo(strFilePathname);
                    string line; // Null line indicates EOF
                    int iCounter_LineId = 0;
                    using (StreamReader reader = new StreamReader(strFilePathname))
                    {
                        while ((line = await reader.ReadLineAsync()) != null)
                        {
                            // Empty lines and lines with a semicolon or tab are skipped silently
                            // rather than rejected.
                            if ((line.Contains(';') == false) && (line.Contains('\t') == false) && (line.Length >= 1))
                            {
                                iCounter_LineId++;
                                string[] fields = line.Split(',');

                                // Each accepted line must split into exactly two comma fields,
                                // frequency then amplitude: "470.5,-92.3" is added, while
                                // "470.5,-92.3,1" stops the import with a message and leaves the
                                // rows read so far in the lists.
                                if (2 == fields.Count())
                                {
                                    // The invariant culture makes the dot the decimal separator
                                    // whatever the system locale; a malformed number throws and
                                    // ends in the catch below.
                                    Chart.ReferenceFrequenciesMHz.Add(double.Parse(fields[0], CultureInfo.InvariantCulture));
                                    Chart.ReferenceTraceAmplitudesDBM.Add(double.Parse(fields[1], CultureInfo.InvariantCulture));
                                }
                                else
                                {
                                    string msg = string.Format("ERROR: {0} is not a valid spectrum trace.", strFilePathname);
                                    Support.MyMessageBox("INVALID CSV FILE", msg, 500, 800);
                                    return;
                                }// if
                            }// If
                        }//while
                    }// using
                }// If

                // Check that the number of records is a multiple of the condensed trace size
                //
                int nLine = Chart.ReferenceFrequenciesMHz.Count;
                // With integer operands this division truncates, so x matches the exact quotient y
                // only for a whole multiple: with a size of 100, 250 lines give 2 against 2.5 and
                // are rejected, while 300 lines give 3 and 3.
                double x = nLine / MyRtlSdr.CONDENSED_SIZE_LORES;
                double y = ((double)(nLine)) / ((double)(MyRtlSdr.CONDENSED_SIZE_LORES));
                // A rejected file returns before any setting or control changes, so start, stop
                // and the input lock keep their earlier state.
                if ((nLine < MyRtlSdr.CONDENSED_SIZE_LORES) || (x != y))
                {
                    string msg = string.Format("ERROR: {0} is not a valid spectrum trace.", strFilePathname);
                    Support.MyMessageBox("INVALID CSV FILE", msg, 500, 800);
                    return;
                }
                // Auto update start & stop
                //
                Settings.CurrentStartFreqMHz = Chart.ReferenceFrequenciesMHz[0]; // "Start frequency
                // Stop is the last listed frequency plus 1; points from 470.0 to 697.9 give start
                // 470.0 and stop 698.9.
                Settings.CurrentStopFreqMHz  = Chart.ReferenceFrequenciesMHz[nLine - 1] + 1;      // "Stop frequency

                // The int casts truncate to whole MHz for the control panel, so 470.6 shows as 470
                // while Settings keeps 470.6.
                ControlPanelViewModel._viewModel.StartFreqMHz = (int)Settings.CurrentStartFreqMHz.Value;
                ControlPanelViewModel._viewModel.StopFreqMHz = (int)Settings.CurrentStopFreqMHz.Value;

                // Found by name on the static control panel; a missing control makes the next
                // lines throw into the catch.
                NumericUpDown aNumStartFreq = _ourControlPanel.FindControl<NumericUpDown>("NumStartFreq");
                NumericUpDown aNumStopFreq = _ourControlPanel.FindControl<NumericUpDown>("NumStopFreq");

                // Disable for the freq start-stop edit into, replace with get dat from current trace
                aNumStartFreq.IsEnabled = false; aNumStartFreq.BorderBrush = Brushes.DarkGray;
                aNumStopFreq.IsEnabled  = false; aNumStopFreq.BorderBrush = Brushes.DarkGray;
                // Setting the flag also disables start/stop input on the control panel view model
                // and renames the tab to Reference.
                this.IsValidReferenceTrace = true;

                // The charts are rebuilt over the file's range before the reference is drawn on
                // the delta chart.
                PrepCharts.ResetAll(Settings.CurrentStartFreqMHz.Value, Settings.CurrentStopFreqMHz.Value, true);

                DeltaTrace.ShowReference(SpectrumAnalysisView.OurDeltaChart);

                // The static field is typed UserControl, so the cast is needed to reach
                // ControlPanel members; a control of another type throws and is reported as an
                // invalid trace.
                ControlPanel ourControlPanel = (ControlPanel) _ourControlPanel ;

                // Force repaint of all charts
                //
                if (ourControlPanel.OnGenerateFrequencySet(false) == true)
                {
                    // The labels are refreshed only when OnGenerateFrequencySet reports success.
                    ourControlPanel.UpdateControlPanelLabels();
                }

            } catch (Exception ex)
            {
                // Every failure here, including dialog errors, parse errors and missing controls,
                // is reported as an invalid trace; strFilePathname is still empty if the failure
                // comes before a file is chosen.
                string msg = string.Format("ERROR: {0} is not a valid spectrum trace.", strFilePathname);
                Support.MyMessageBox("INVALID CSV TRACE", msg, 500, 800);
            }
            return;

        }//AddReferenceTrace

        /// <summary>
        /// Undoes AddReferenceTrace: it clears the lists, drops the flag and re-enables the inputs.
        /// Settings still hold the range taken from the file, so the charts reset over that range.
        /// </summary>
        public async void RemoveReferenceTrace()
        {
            Chart.ReferenceFrequenciesMHz.Clear();
            Chart.ReferenceTraceAmplitudesDBM.Clear();

            this.IsValidReferenceTrace = false;

            NumericUpDown aNumStartFreq = _ourControlPanel.FindControl<NumericUpDown>("NumStartFreq");
            NumericUpDown aNumStopFreq = _ourControlPanel.FindControl<NumericUpDown>("NumStopFreq");

            // Enable the freq start-stop edit again
            aNumStartFreq.IsEnabled = true; aNumStartFreq.BorderBrush = Brushes.White;
            // White borders replace the dark gray set while the reference was loaded.
            aNumStopFreq.IsEnabled =  true;  aNumStopFreq.BorderBrush = Brushes.White;

            PrepCharts.ResetAll(Settings.CurrentStartFreqMHz.Value, Settings.CurrentStopFreqMHz.Value, true);

            // Empty charts are shown after ResetAll, replacing the reference display.
            SpectrumChart.ShowEmptyCharts();
        }//RemoveReferenceTrace

        /// <summary>
        /// Chooses the launcher from the runtime OS: shell execute on Windows, xdg-open on Linux,
        /// open on macOS; any other system does nothing.
        /// </summary>
        public static void OpenBrowser(string url)
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                Process.Start("xdg-open", url);
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                Process.Start("open", url);
        }//OpenBrowser

        /// <summary>
        /// These seven wrappers await the static Imports methods; because they are async void, a
        /// caller cannot await them or catch their exceptions.
        /// </summary>
        public async void ImportChannelBands()
        {
            await Imports.ImportChannelBands( );
        }

        public async void ImportLockoutBands()
        {
            await Imports.ImportLockoutBands( );
        }

        /// <summary>
        /// Unlike ExportLastTrace, this exports the last trace without the minimum-length check.
        /// </summary>
        public async void ExportSpectrumTrace() 
        {
            await Imports.ExportSpectrumTrace(false);
        }

        public async void ExportFrequencySet( )
        {
            await Imports.ExportFrequencySet( );
        }

        public async void ImportSmartFreqSet()
        {
            await Imports.ImportFrequencySet( );
        }

        public async void RemoveChannelBands()
        {
            await Imports.RemoveChannelBands( );
        }

        public async void RemoveLockoutBands()
        {
            await Imports.RemoveLockoutBands( );
        }

        ////////////////////////////////////////////////////////////////////////////////
        private static bool m_bIsFirstTime_MainViewModel = true;
    }//class
}
