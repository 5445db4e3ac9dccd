/*
 * Binds the control panel's scan settings (start and stop MHz, threshold, baseline, mode flags and
 * device labels) and starts or stops a scan. A toggle click enters ToggleClicked, which takes one
 * of two paths. In monitored-frequency or monitored-band mode it builds a padded range from the
 * selected items and checks it. In full-span or smart mode it calls ValidateInputs. Either path
 * writes the range into Settings and the MyRtlSdr command line, and then ToggleScanning clears the
 * shared chart buffers and starts the background scan thread. StopScanning undoes this through the
 * static _viewModel, which must already point at the live instance when it is called.
 */
using System;
using System.Threading;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using FenraLia.Models;
using FenraLia.RTLSDRUtils;
using FenraLia.Utilities;
using FenraLia.Views;
using static FenraLia.Utilities.Support;

namespace FenraLia.ViewModels;

public class ControlPanelViewModel : INotifyPropertyChanged
{
    private bool _isMaxholdChecked;
    private bool _isSmartFrequencyMode;
    /// <summary>
    /// The spectrum analysis mode flag starts out true, while the maxhold and smart-frequency flags
    /// start out false.
    /// </summary>
    private bool _isSpectrumAnalysisMode = true;
    /// <summary>
    /// These two flags are volatile, so a read on any thread sees the latest write rather than a
    /// cached value.
    /// </summary>
    private volatile bool _isStartStopInputEnabled = true;
    private volatile bool _isScanning;

    /// <summary>
    /// The value is copied from Settings once, when the object is built. Plain auto-properties like
    /// this one raise no PropertyChanged, so a later assignment is not announced through this
    /// class's event.
    /// </summary>
    public double? ThresholdDbm { get; set; } = Settings.CurrentThresholdDBM;

    public double? BaselineDB { get; set; } = Settings.CurrentBaselineDB;

    /// <summary>
    /// The cast truncates toward zero and then adds one, so a Settings minimum of -120.5 gives
    /// -119. ValidateInputs still accepts values down to the Settings minimum itself. The ! only
    /// quiets the compiler, and .Value throws if the setting is null.
    /// </summary>
    public int MinThresholdDbm { get; set; } = (int)Settings.MinThresholdDBM!.Value + 1;

    public int MaxThresholdDbm { get; set; } = (int)Settings.MaxThresholdDBM!.Value;

    /// <summary>
    /// The device and version labels are taken once at construction and are not refreshed
    /// afterwards.
    /// </summary>
    public string SerialNumberUi { get; set; } = Device.SerialNumber;
    public string RadioModuleUi { get; set; } = Device.RadioModule;
    public string VersionUi { get; set; } = AppData.VersionNumber;

    public string ? BadDataPointsUi { get; set; } = "0";

    public string ? RelativeScoreUi { get; set; } = "0";

    /// <summary>
    /// These count labels are plain properties without change notification. Their strings already
    /// hold the caption together with the number.
    /// </summary>
    public string? CountFrequencySet { get; set; } = "Frequency Set: 0";
    public string? CountReserved { get; set; } = "Reserved Freqs: 0";

    public string? CountChannelBands { get; set;  } = "Channel Bands: 0";
    public string? CountLockoutBands { get; set;  } = "Lockout Bands: 0";

    public ControlPanelViewModel()
    {
    }

    #region USER INPUTS

    public bool IsMaxholdChecked
    {
        get => _isMaxholdChecked;
        set
        {
            _isMaxholdChecked = value;
            OnPropertyChanged();
        }
    }

    public bool IsSmartFrequencyMode
    {
        get => _isSmartFrequencyMode;
        set
        {
            _isSmartFrequencyMode = value;
            OnPropertyChanged();
        }
    }


    public bool IsSpectrumAnalysisMode
    {
        get => _isSpectrumAnalysisMode;
        set
        {
            _isSpectrumAnalysisMode = value;
            OnPropertyChanged();
        }
    }

    public bool IsStartStopInputEnabled
    {
        get => _isStartStopInputEnabled;
        set
        {
            _isStartStopInputEnabled = value;
            OnPropertyChanged();
        }
    }


    /// <summary>
    /// The field is written first, so MainViewModel and the sibling view models read the new state.
    /// Starting a scan always locks the start/stop input. Stopping a scan unlocks it only when the
    /// main view model has no valid reference trace; otherwise the input stays locked. The scanning
    /// state is then pushed to the smart-frequency, monitored-frequency and monitored-band view
    /// models before this property's own notification is raised.
    /// </summary>
    public bool IsScanning
    {
        get => _isScanning;
        set
        {
            _isScanning = value;
            MainViewModel.OurMainViewModel.IsScanModeEnabled = _isScanning;

            if (_isScanning)
            {

                IsStartStopInputEnabled = false;
            }
            else
            {
                if (!_isScanning && !MainViewModel.OurMainViewModel.IsValidReferenceTrace)
                {

                    IsStartStopInputEnabled = true;
                }
            }

            MainViewModel.OurMainViewModel.OurSmartFrequenciesViewModel.IsScanning = _isScanning;

            MainViewModel.OurMainViewModel.OurMonitoredFrequenciesViewModel.IsScanning = _isScanning;
            MainViewModel.OurMainViewModel.OurMonitoredBandsViewModel.IsScanning = _isScanning;

            OnPropertyChanged();
        }
    }
    /// <summary>
    /// These are the backing values for StartFreqMHz and StopFreqMHz. They start from the current
    /// Settings range, and the casts throw if either setting is null.
    /// </summary>
    public double? _startMhz { get; set; } = (double)Settings.CurrentStartFreqMHz!;
    public double? _stopMhz { get; set; } = (double)Settings.CurrentStopFreqMHz!;
   
    /// <summary>
    /// These static bounds come from the device limits. Start and stop share the same minimum and
    /// maximum.
    /// </summary>
    public static double MinStartFreqMHz { get; set; } = Device.MinFrequencyMHz;
    public static double MaxStartFreqMHz { get; set; } = Device.MaxFrequencyMHz;
    public static double MinStopFreqMHz { get; set; } = Device.MinFrequencyMHz;
    public static double MaxStopFreqMHz { get; set; } = Device.MaxFrequencyMHz;


    #endregion

    # region PropertyChanged Event And ItsRaisers And Inputs Getters

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// CallerMemberName fills in the name of the calling property, which is why setters call this
    /// with no argument.
    /// </summary>
    private void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Each setter passes the new value together with the other end's current value into
    /// TryUpdateStartStop. An edit is therefore dropped while no RfExplorer is connected or either
    /// value is null.
    /// </summary>
    public double? StartFreqMHz
    {
        get => _startMhz;
        set => TryUpdateStartStop(value, _stopMhz);
    }


    public double? StopFreqMHz
    {
        get => _stopMhz;
        set => TryUpdateStartStop(_startMhz, value);
    }

    /// <summary>
    /// The method assigns and announces both ends, start first. It does not check ordering or
    /// range; that is left to ValidateInputs when the scan starts.
    /// </summary>
    public void TryUpdateStartStop(double? startMhz, double? stopMhz)
    {
        // nothing is connected
        if (Support.OurRfExplorer == null)
            return;

        if (!startMhz.HasValue || !stopMhz.HasValue)
        {
            return;
        }

        try
        {

            _startMhz = startMhz;
            OnPropertyChanged(nameof(StartFreqMHz));

            _stopMhz = stopMhz;
            OnPropertyChanged(nameof(StopFreqMHz));
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// This static instance is what StopScanning uses to clear IsScanning, because a static method
    /// has no instance of its own.
    /// </summary>
    public static ControlPanelViewModel _viewModel { get; set; }

    #endregion

    #region MAIN SCAN METHODS  

    /// <summary>
    /// ToggleScanning creates a thread only while this field is null, so that path starts at most
    /// one thread for as long as the field stays set.
    /// </summary>
    public static Thread ThrdScanAndParse = null;

    /// <summary>
    /// The external rtl power process is stopped first. The method then clears IsScanning, unchecks
    /// the toggle, revokes scan permission, re-enables the menu and the panel, repaints, and
    /// finally marks that a last trace and a maxhold trace exist. Any exception along the way is
    /// swallowed, so a failure partway through leaves the later steps undone.
    /// </summary>
    public static void StopScanning()
    {
        try
        {
            // The lookups go by control name, so these strings must match the names declared in
            // the view.
            UserControl ctrlPnl1 = MainViewModel._ourControlPanel.Find<UserControl>("CtrlPnl1");
            ToggleButton? startStopToggleButton = ctrlPnl1.Find<ToggleButton>("StartStopToggleButton");

            MyRtlSdr.StopRtlPowerProcess();


            _viewModel.IsScanning = false;

            startStopToggleButton.IsChecked = false;

            AppData.IsPermittedToScan = false;

            MainViewModel._ourMainWindow.Find<NativeMenuBar>("MenuBar").IsEnabled
                = true;

            ((ControlPanel)MainViewModel._ourControlPanel).DisableUiDuringScan(false);

            // Repaint when scan stops
            UpdateCharts.ControlPanelForceRepaint();

            MainViewModel.OurMainViewModel.IsExistsLastTrace = true;
            MainViewModel.OurMainViewModel.IsExistsMaxhold = true;
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// The start/stop decision comes from the toggle's own IsChecked state rather than from the
    /// parameter. Unchecked means stop. Checked means validate for the current scan mode, configure
    /// Settings and MyRtlSdr, and then hand the subscan count and interval to ToggleScanning.
    /// </summary>
    public async void ToggleClicked(object is_checked)
    {
        UserControl ctrlPnl1 = MainViewModel._ourControlPanel.Find<UserControl>("CtrlPnl1");
        ToggleButton? startStopToggleButton = ctrlPnl1.Find<ToggleButton>("StartStopToggleButton");
        var cboResolution = ctrlPnl1.Find<ComboBox>("CboResolution");
        // Resolution is forced to HiRes before any validation, so ValidateInputs checks spans on
        // this path against the HiRes limit, not the Auto Resolution limit.
        Settings.CurrentResolutionMode = ResolutionMode.HiRes;

        // This span and the single average are the defaults passed on for full-span and smart
        // modes. The monitored branch replaces both. The casts throw if either Settings frequency
        // is null.
        double span_mhz = (double)Settings.CurrentStopFreqMHz - (double)Settings.CurrentStartFreqMHz;
        var maxAverages = 1;

        if (startStopToggleButton.IsChecked == true)
        {

            //---
            // Perform input validations for MonitoredFreqs and MonitoredBands (because ValidateInputs() 
            // below doesn't apply). Any issue is reported without proceeding into scanning and the
            // scan is just set to OFF.
            //
            if ((Settings.CurrentScanMode == ScanMode.MonitoredFreqs) ||
                (Settings.CurrentScanMode == ScanMode.MonitoredBands))
            {

                // Pick proper start/stop frequencies from user-selected monitored frequencies
                int ctr = 0;
                // Both start as sentinels: any selected frequency below 99999 replaces min, and
                // any above -1 replaces max.
                double min = 99999, max = -1;

                if (Settings.CurrentScanMode == ScanMode.MonitoredFreqs)
                {
                    // The history of the previous monitored run is cleared before the new range is
                    // built.
                    MonitoredFrequenciesViewModel.ResetHistory();

                    var aList = MonitoredFrequenciesViewModel.MonitoredFrequencies;

                    for (int idx = 0, n = aList.Count; idx < n; idx++)
                    {
                        if (aList[idx].IsSelected)
                        {
                            ctr++;
                            // For single frequencies each selected value can set both ends. For
                            // bands, the lowest band start sets min and the highest band stop sets
                            // max.
                            if (aList[idx].FrequencyMhz < min)
                                min = aList[idx].FrequencyMhz;

                            if (aList[idx].FrequencyMhz > max)
                                max = aList[idx].FrequencyMhz;
                        }
                    }
                }
                else if (Settings.CurrentScanMode == ScanMode.MonitoredBands)
                {
                    MonitoredBandsViewModel.ResetHistory();

                    var aList = MonitoredBandsViewModel.MonitoredBands;

                    for (int idx = 0, n = aList.Count; idx < n; idx++)
                    {
                        if (aList[idx].IsSelected)
                        {
                            ctr++;

                            if (aList[idx].StartFrequencyMhz < min)
                                min = aList[idx].StartFrequencyMhz;

                            if (aList[idx].StopFrequencyMhz > max)
                                max = aList[idx].StopFrequencyMhz;
                        }
                    }
                }
                else
                {
                    IsScanning = false;
                    startStopToggleButton.IsChecked = false;
                    return;
                }

                // With nothing selected, min stays 99999 and max stays -1, so this check comes
                // before the settings take the padded range.
                if (ctr == 0)
                {
                    var msg1 = "Please select one or more monitored frequencies.";
                    MyMessageBox("NONE SELECTED", msg1, 500, 800);
                    IsScanning = false;
                    startStopToggleButton.IsChecked = false;
                    return;
                }

                // Pad the selection by 2 MHz on each side, so selections at 100 and 105 MHz scan
                // 98 to 107 MHz.
                Settings.MonitoredStartFreqMHz = min - 2;
                Settings.MonitoredStopFreqMHz = max + 2;

                Settings.CurrentStartFreqMHz = Settings.MonitoredStartFreqMHz;
                Settings.CurrentStopFreqMHz = Settings.MonitoredStopFreqMHz;
                Settings.CurrentThresholdDBM = ThresholdDbm;

                //---

                if (Settings.MonitoredStartFreqMHz >= Settings.MonitoredStopFreqMHz)
                {
                    var msg4 = "ERROR: The monitored Start frequency is greater than the monitored Stop frequency.";

                    MyMessageBox("INVALID FREQUENCIES", msg4, 500, 800);
                    IsScanning = false;
                    startStopToggleButton.IsChecked = false;
                    return;
                }

                // Because of the 2 MHz padding, selecting a frequency within 2 MHz of the device's
                // lower or upper limit fails this check, even though the frequency itself is
                // supported.
                if (Settings.MonitoredStartFreqMHz < Device.MinFrequencyMHz ||
                    Settings.MonitoredStopFreqMHz > Device.MaxFrequencyMHz)
                {
                    var msg4 = "ERROR: Not all monitored frequencies are supported by the active radio module.";

                    MyMessageBox("UNSUPPORTED FREQUENCY(S)", msg4, 500, 800);
                    IsScanning = false;
                    startStopToggleButton.IsChecked = false;
                    return;
                }


                // The span is measured after padding. Selections at 100 and 105 MHz give a 9 MHz
                // span, which must not exceed the HiRes maximum.
                if ((Settings.MonitoredStopFreqMHz - Settings.MonitoredStartFreqMHz) >
                    Device.MaxSpanMHz_HiRes)
                {
                    var msg2 = $"ERROR: The maximum span is limited to {Device.MaxSpanMHz_HiRes} MHz.";

                    MyMessageBox("INVALID SPAN", msg2, 500, 800);
                    IsScanning = false;
                    startStopToggleButton.IsChecked = false;
                    return;
                }


                // For the padded 98 to 107 MHz example this produces "-f 98M:107M:" followed by
                // the configured rtl-sdr arguments.
                MyRtlSdr.CmdLine_RtlScanner = $"-f {Settings.MonitoredStartFreqMHz}M:" +
                                              $"{Settings.MonitoredStopFreqMHz}M:{Settings.Arguments_RTLSDR}";
                
                MyRtlSdr.CurrentStartFreqMHz = (double)Settings.MonitoredStartFreqMHz;
                MyRtlSdr.CurrentStopFreqMHz = (double)Settings.MonitoredStopFreqMHz;
                // The baseline becomes the scanner's lower dB value, and the cast throws if the
                // baseline is null.
                MyRtlSdr.MIN_DB = (double)Settings.CurrentBaselineDB;

                if (Settings.CurrentScanMode == ScanMode.MonitoredFreqs)
                {
                    // The monitored chart is prepared for the padded range before its first
                    // update, so the chart and the scanner agree on the frequency axis.
                    MonitoredTrace.PrepSpectrumTrace(MonitoredFrequenciesView.OurLvcSpectrumChart,
                        (double)Settings.MonitoredStartFreqMHz!, (double)Settings.MonitoredStopFreqMHz);


                    await SpectrumChart.Update(MonitoredFrequenciesView.OurLvcSpectrumChart,
                        false,
                        false,
                        false,
                        false,
                        false,
                        true);
                }
                else if (Settings.CurrentScanMode == ScanMode.MonitoredBands)
                {
                    MonitoredTrace.PrepSpectrumTrace(MonitoredBandsView.OurLvcSpectrumChart,
                        (double)Settings.MonitoredStartFreqMHz!, (double)Settings.MonitoredStopFreqMHz);

                    await SpectrumChart.Update(MonitoredBandsView.OurLvcSpectrumChart, false,
                        false, false,
                        false, false, true);
                }

                // The padded span is split into 25 kHz bins, grouped by CONDENSED_SIZE_LORES,
                // truncated, and then one is added. For example, a 9 MHz span gives 360 bins; with
                // a hypothetical size of 100 that is 3.6, which truncates to 3, giving 4. The
                // matching interval is 25 kHz times CONDENSED_SIZE_LORES, so 2.5 MHz in that case.
                // .Value throws if either Settings frequency is null.
                maxAverages = (int)((Settings.MonitoredStopFreqMHz - Settings.MonitoredStartFreqMHz) * 1E6 / 25000 /
                                    MyRtlSdr.CONDENSED_SIZE_LORES).Value + 1;
                span_mhz = (25 * 1000 * MyRtlSdr.CONDENSED_SIZE_LORES) / 1E6;
            }
            else if (Settings.CurrentScanMode == ScanMode.FullSpan ||
                     Settings.CurrentScanMode == ScanMode.SmartFreqs)
            {
                // ValidateInputs reads the panel's NumericUpDown controls rather than this view
                // model. On success it has already pushed the range to the device, stored it in
                // Settings and reset the spectrum chart.
                bool status1 = ValidateInputs();

                // Validate inputs, bail out if not ok
                if (!status1)
                {
                    IsScanning = false;
                    startStopToggleButton.IsChecked = false;
                    return;
                }

                // Args following inputs validation
                Settings.CurrentStartFreqMHz = StartFreqMHz;
                Settings.CurrentStopFreqMHz = StopFreqMHz;
                Settings.CurrentThresholdDBM = ThresholdDbm;
                MyRtlSdr.CmdLine_RtlScanner = $"-f {Settings.CurrentStartFreqMHz}M:" +
                                              $"{Settings.CurrentStopFreqMHz}M:{Settings.Arguments_RTLSDR}";
                MyRtlSdr.CurrentStartFreqMHz = (double)Settings.CurrentStartFreqMHz;
                MyRtlSdr.CurrentStopFreqMHz = (double)Settings.CurrentStopFreqMHz;


                // Reset graphs (if necessary)
                if (Settings.CurrentScanMode == ScanMode.FullSpan)
                {
                    PrepCharts.ResetAll((double)Settings.CurrentStartFreqMHz!,
                        (double)Settings.CurrentStopFreqMHz!, false);
                }
                else if (Settings.CurrentScanMode == ScanMode.SmartFreqs)
                {
                    // Smart mode additionally clears its own history before the same chart reset
                    // that full-span mode uses.
                    SmartFrequenciesViewModel.ResetHistory();

                    PrepCharts.ResetAll((double)Settings.CurrentStartFreqMHz!,
                        (double)Settings.CurrentStopFreqMHz!, false);
                }
            }
            //---

            ToggleScanning(maxAverages, span_mhz);
        }
        else
        {
            StopScanning();
        }
    }

    /// <summary>
    /// The order matters here. Error state and the panel are reset first, then the menu and panel
    /// are locked. After that, scan permission is granted and every buffer and chart is emptied and
    /// prepared. IsScanning is set true, which locks the toggle and notifies the sibling view
    /// models, and only then is the scan thread started.
    /// </summary>
    public async void ToggleScanning(int iNSubscans, double dIntervalMHz)
    {
        _ = DateTime.Now;
        
        // Reset errors flag and counter
        Settings.LastErrorCode = ErrorCodes.None;
        // The error code and bad data point counter are reset before UpdateControlPanelUI, so the
        // panel shows zero for the new run.
        Settings.Count_BadDataPoints = 0;
        ((ControlPanel)MainViewModel._ourControlPanel).UpdateControlPanelUI();


        UserControl ctrlPnl1 = MainViewModel._ourControlPanel.Find<UserControl>("CtrlPnl1");
        ToggleButton startStopToggleButton = ctrlPnl1.Find<ToggleButton>("StartStopToggleButton");

        // The menu stays disabled for the whole scan, and StopScanning re-enables it.
        MainViewModel._ourMainWindow.Find<NativeMenuBar>("MenuBar").IsEnabled 
        = false;


        ((ControlPanel)MainViewModel._ourControlPanel).DisableUiDuringScan(true);

        try
        {
            // Permission is granted before the scan thread exists, and StopScanning revokes it.
            AppData.IsPermittedToScan = true;


            // Erase main bin
            Chart.Count_CompletedTraces = 0;

            // Every trace buffer is emptied, including maxhold, the previous traces and the delta
            // chart's reference, so the new run starts with no data left from an earlier one.
            Chart.GuiTraceFrequenciesMHz.Clear();
            Chart.GuiTraceAmplitudesDBM.Clear();

            Chart.AveragedFrequenciesMHz.Clear();
            Chart.AveragedTraceAmplitudesDBM.Clear();

            Chart.MaxholdFrequenciesMHz.Clear();
            Chart.MaxholdTraceAmplitudesDBM.Clear();

            Chart.PrevTraces_AmplitudesDBM.Clear();

            DeltaTrace._referenceFrequenciesMHz.Clear();
            DeltaTrace._referenceTraceAmplitudesDBM.Clear();

            // The baseline entered in the UI becomes the scanner's minimum averaged amplitude and
            // is also passed to AdjustBaseline.
            MyRtlSdr.MinAmplitudeAveragedTrace = Support.FromUI_GetBaselineDB();

            Support.AdjustBaseline(MyRtlSdr.MinAmplitudeAveragedTrace);

            SpectrumChart.ShowEmptyCharts();

            SpectrumChart.ShowEmpty(SpectrumAnalysisView.OurSpectrumChart, true);

            DeltaTrace.PrepSpectrumTrace(SpectrumAnalysisView.OurDeltaChart);

            DensityChart.PrepDensityMap(SpectrumAnalysisView.OurDensityChart);

            Waterfall.Prep(SpectrumAnalysisView.OurWaterfallChart);

            ThresholdHeatmap.Prep(SpectrumAnalysisView.OurThresholdHeatmap);

            DensityChart.Counter_DensityUpdates = 0;
         
            // Autoscale returns to the default Y range, just as it does at the end of
            // ValidateInputs.
            Subscan.Autoscale_MinY = Subscan.Defaultscale_MinY;
            Subscan.Autoscale_MaxY = Subscan.Defaultscale_MaxY;

            // The completion flag is cleared before IsScanning turns on, so the new run does not
            // start with it already set.
            Subscan.Subscans_Have_Completed = false;
            IsScanning = true;

            //
            // Non graph function sets here
            //
            if (IsScanning)
            {
                // The thread is created, named and started only when none is held yet.
                if (ThrdScanAndParse == null)
                {
                    ThrdScanAndParse = new Thread(MyRtlSdr.ThreadProc_ScanAndParse);
                    ThrdScanAndParse.Name = "ThrdScanAndParse";
                    ThrdScanAndParse.Start();
                }
            }
        }
        catch (Exception e)
        {
            // Any failure during setup is reported with this file and line through MyException.
            MyException(Support.__FILE__(), __LINE__(), e.Message);
        }
    }

    /// <summary>
    /// The checks run in a fixed order: app exiting, controls found, values present, threshold
    /// range, device range, start below stop, minimum span, Auto Resolution span, and HiRes span.
    /// Each user-facing failure shows a message, restores the offending controls from Settings and
    /// returns false. On success the range goes to the device in Hz and into Settings, the GUI
    /// trace is cleared, the frequency set is regenerated and the spectrum chart is reset.
    /// </summary>
    public bool ValidateInputs()
    {
        if (AppData.IsAppExiting)
        {
            return false;
        }

        try
        {
            var ctrlPnl1 = MainViewModel._ourControlPanel.Find<UserControl>("CtrlPnl1");
            // When a control is missing, the method returns false without showing a message.
            if (ctrlPnl1 == null)
            {
                return false;
            }

            var numStartFreq = ctrlPnl1.FindControl<NumericUpDown>("NumStartFreq");

            var numStopFreq = ctrlPnl1.FindControl<NumericUpDown>("NumStopFreq");

            var numThreshold = ctrlPnl1.FindControl<NumericUpDown>("NumThreshold");

            var numBaseline = ctrlPnl1.FindControl<NumericUpDown>("NumBaseline");

            if (numStartFreq == null || numStopFreq == null || numThreshold == null || numBaseline == null)
            {
                return false;
            }

            // A NumericUpDown left empty has a null Value, which is caught here before the double
            // casts below.
            if (numStartFreq.Value is null || numStopFreq.Value is null || numThreshold.Value is null ||
                numBaseline.Value is null)
            {
                var msgbox3 = string.Format($"ERROR: Invalid input value(s).");

                MyMessageBox("INVALID INPUT VALUE(S)", msgbox3, 500, 800);

                // Restoring casts the Settings values to decimal, so a null setting throws and is
                // handled by the catch, which reports it and returns false.
                numStartFreq.Value = (decimal)Settings.CurrentStartFreqMHz;
                numStopFreq.Value = (decimal)Settings.CurrentStopFreqMHz;
                numThreshold.Value = (decimal)Settings.CurrentThresholdDBM!;
                numBaseline.Value = (decimal)Settings.CurrentBaselineDB!;
                return false;
            }

            double startFreq = (double)numStartFreq.Value;
            double stopFreq = (double)numStopFreq.Value;
            double threshold = (double)numThreshold.Value;
            var baseline = (double)numBaseline.Value;
            var span = stopFreq - startFreq;

            //---
            if (threshold < Settings.MinThresholdDBM || threshold > Settings.MaxThresholdDBM)
            {
                var msg2 = string.Format($"ERROR: Invalid threshold value. A valid threshold value is between " +
                                    $"{Settings.MinThresholdDBM} dBm and {Settings.MaxThresholdDBM} dBm.");

                MyMessageBox("INVALID THRESHOLD VALUE", msg2, 500, 800);
                numThreshold.Value = (decimal)Settings.CurrentThresholdDBM!;
                return false;
            }
            //---


            if (startFreq > Device.MaxFrequencyMHz || startFreq < Device.MinFrequencyMHz ||
                stopFreq > Device.MaxFrequencyMHz || stopFreq < Device.MinFrequencyMHz)
            {
                var msg2 = string.Format($"ERROR: Invalid frequency range. The supported frequency " +
                                         $"range is: {Device.MinFrequencyMHz} MHz through " +
                                         $"{Device.MaxFrequencyMHz} MHz.");

                MyMessageBox("INVALID FREQUENCY RANGE", msg2, 500, 800);

                numStartFreq.Value = (decimal)Settings.CurrentStartFreqMHz!;
                numStopFreq.Value = (decimal)Settings.CurrentStopFreqMHz!;
                return false;
            }

            //---
            if (startFreq >= stopFreq)
            {
                var msg2 = "ERROR: The Start frequency is greater than the Stop frequency.";
                
                MyMessageBox("INVALID FREQUENCIES", msg2, 500, 800);

                numStartFreq.Value = (decimal)Settings.CurrentStartFreqMHz!;
                numStopFreq.Value = (decimal)Settings.CurrentStopFreqMHz!;
                return false;
            }
            //---

            //---
            if (startFreq < Device.MinFrequencyMHz || stopFreq > Device.MaxFrequencyMHz)
            {
                var msg2 = "ERROR: Start / Stop frequencies are not supported by the active radio module.";

                MyMessageBox("UNSUPPORTED FREQUENCY(S)", msg2, 500, 800);

                numStartFreq.Value = (decimal)Settings.CurrentStartFreqMHz!;
                numStopFreq.Value = (decimal)Settings.CurrentStopFreqMHz!;
                return false;
            }
            //---


            if (span < Device.MinSpanMHz)
            {
                var msg2 = string.Format($"ERROR: Invalid span. The minimum span is: {Device.MinSpanMHz} MHz.");
                
                MyMessageBox("INVALID SPAN", msg2, 500, 800);

                numStartFreq.Value = (decimal)Settings.CurrentStartFreqMHz!;
                numStopFreq.Value = (decimal)Settings.CurrentStopFreqMHz!;
                return false;
            }
            //---
            if ((int)Settings.CurrentResolutionMode == (int)ResolutionMode.AutoResolution &&
                span > Device.MaxSpanMHz_LoRes)
            {
                var msg2 = string.Format($"ERROR: Invalid span. The maximum span for Auto Resolution " +
                                         $"is limited to {Device.MaxSpanMHz_LoRes} MHz.");
                
                MyMessageBox("INVALID SPAN", msg2, 500, 800);

                numStartFreq.Value = (decimal)Settings.CurrentStartFreqMHz!;
                numStopFreq.Value = (decimal)Settings.CurrentStopFreqMHz!;
                return false;
            }

            if (Settings.CurrentResolutionMode == ResolutionMode.HiRes && 
                span > Device.MaxSpanMHz_HiRes)
            {
                var msg2 = string.Format($"ERROR: Invalid span. The maximum span for High Resolution " +
                                         $"is limited to {Device.MaxSpanMHz_HiRes} MHz.");

                MyMessageBox("INVALID SPAN", msg2, 500, 800);

                numStartFreq.Value = (decimal)Settings.CurrentStartFreqMHz!;
                numStopFreq.Value = (decimal)Settings.CurrentStopFreqMHz!;
                return false;
            }
            
            // MHz is converted to whole Hz, with the fraction truncated by the cast, so 98.5 MHz
            // becomes 98,500,000.
            var longstartFreq = (ulong)(startFreq * 1E6); // Hz.
            var longstopFreq = (ulong)(stopFreq * 1E6); // Hz.

            Support.OurRfExplorer.SetStartStop(longstartFreq, longstopFreq);


            //---
            Settings.CurrentThresholdDBM = threshold;

            Settings.CurrentStartFreqMHz = startFreq;
            Settings.CurrentStopFreqMHz = stopFreq;
            //---


            //---
            // Reset graphs
            Chart.GuiTraceFrequenciesMHz.Clear();
            Chart.GuiTraceAmplitudesDBM.Clear();

            var ctrl = ((ControlPanel)MainViewModel._ourControlPanel);
            // The frequency set is regenerated without the flag, and the panel labels are
            // refreshed only when generation reports success.
            if (ctrl.OnGenerateFrequencySet(false))
            {
                ctrl.UpdateControlPanelLabels();
            }

            // The spectrum chart is emptied first and then redrawn through Update2 with the
            // current flag set.
            SpectrumChart.ShowEmpty(SpectrumAnalysisView.OurSpectrumChart, true);
            SpectrumChart.Update2(SpectrumAnalysisView.OurSpectrumChart,
                false, false, false, false, true, false);
            //---

            Subscan.Autoscale_MinY = Subscan.Defaultscale_MinY;
            Subscan.Autoscale_MaxY = Subscan.Defaultscale_MaxY;

            return true;
        }
        catch (Exception e)
        {
            // Any exception, including one from a null Settings value during a cast, is reported
            // and makes validation fail.
            MyException(Support.__FILE__(), __LINE__(), e.Message);

            return false;
        }
    }

    #endregion
}
