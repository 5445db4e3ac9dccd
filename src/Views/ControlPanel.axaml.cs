/*
 * Code-behind for the control panel. It binds named controls from its XAML, registers itself with
 * the main view model, and runs a repeating timer that asks the chart utilities to repaint the
 * panel. The update helpers copy device data and settings into the inputs and count labels. During
 * a scan, the panel and the main window's menu bar switch between a greyed, non-clickable look and
 * an active one. Generating a frequency set prepares candidates with the intermod calculator,
 * passes them to the smart calculation, and rebuilds the shared Monitored lists and relative score
 * from the three ranked tiers before refreshing the smart-frequency and spectrum charts.
 */
using System;
using Avalonia.Controls;
using Avalonia.Threading;
using Avalonia.Markup.Xaml;
using Avalonia.Input.Platform;
using Avalonia.Media;
using ImdSharp;
using static FenraLia.Utilities.SpectrumChart;
using FenraLia.Models;
using static FenraLia.Utilities.Support;
using static FenraLia.Utilities.UpdateCharts;
using FenraLia.Utilities;
using MessageBox.Avalonia.Enums;
using MessageBox.Avalonia.DTO;
using FenraLia.ViewModels;
using MessageBox.Avalonia;

namespace FenraLia.Views
{
    public partial class ControlPanel : UserControl
    {
        /// <summary>
        /// Result of the most recent smart calculation. It is assigned right after
        /// SmartImdFreeTxs.Calculate and before the empty-set check, so a calculation that yields
        /// no frequencies still replaces it. It stays null until the first generation reaches that
        /// point, which OnGenerateAndDisplayFrequencySet tests for.
        /// </summary>
        SmartImdFreeTxs smartImdFreeTxs;
        /// <summary>
        /// References to the named XAML controls, filled once in the constructor. The update and
        /// scan helpers work only through these, so a control renamed in the markup leaves its
        /// reference null and the first use of it throws.
        /// </summary>
        private NumericUpDown _numStartFreq { get; set; }
        private NumericUpDown _numStopFreq { get; set; }
        private NumericUpDown _numThreshold { get; set; }
        private NumericUpDown _numBaseline { get; set; }
        private Label _lblSerialNumber { get; set; }
        private Label _lblRadioModule { get; set; }
        private Label _lblVersion { get; set; }
        private Label _lblBadDataPoints { get; set; }
        private Label _lblMinFreq { get; set; }
        private Label _lblMaxFreq { get; set; }
        private CheckBox _chkGenLock { get; set; }
        private Button _btnGenerate { get; set; }
        private Button _btnShowFrequencySet { get; set; }
        private Button _btnShowChannelBands { get; set; }
        private Button _btnShowLockoutBands { get; set; }
        private Label _lblCountFrequencySet { get; set; }
        private Label _lblCountChannelBands { get; set; }
        private Label _lblCountLockoutBands { get; set; }
        private Label _lblRelativeScore { get; set; }
      
        /// <summary>
        /// Static so that the static tick handler can reach it to change the interval; it is shared
        /// by every ControlPanel instance.
        /// </summary>
        private static DispatcherTimer _dispatcherTimer { get; set; }

        public ControlPanel()
        {
            // Must run before any FindControl call, because the named controls exist only once the
            // XAML has been loaded.
            InitializeComponent();

            // Anybody that needs to interface with ControlPanel has a unique persistent reference to ControlPanel
            MainViewModel._ourControlPanel = this;

            // Each string must equal the Name given in the XAML; FindControl returns null when no
            // control of that name and type exists.
            _numStartFreq = this.FindControl<NumericUpDown>("NumStartFreq");
            _numStopFreq = this.FindControl<NumericUpDown>("NumStopFreq");
            _numThreshold = this.FindControl<NumericUpDown>("NumThreshold");
            _numBaseline = this.FindControl<NumericUpDown>("NumBaseline");
            _lblSerialNumber = this.FindControl<Label>("lblSerialNumber");
            _lblRadioModule = this.FindControl<Label>("lblRadioModule");
            _lblVersion = this.FindControl<Label>("lblVersion");
            _lblBadDataPoints = this.FindControl<Label>("lblBadDataPoints");
            _lblMinFreq = this.FindControl<Label>("lblMinFreq");
            _lblMaxFreq = this.FindControl<Label>("lblMaxFreq");
            _chkGenLock = this.FindControl<CheckBox>("chkGenLock");
            _btnGenerate = this.FindControl<Button>("btn_Generate");
            _btnShowFrequencySet = this.FindControl<Button>("btnShowFrequencySet");
            _btnShowChannelBands = this.FindControl<Button>("btnShowChannelBands");
            _btnShowLockoutBands = this.FindControl<Button>("btnShowLockoutBands");
            _lblCountFrequencySet = this.FindControl<Label>("lblCountFrequencySet");
            _lblCountChannelBands = this.FindControl<Label>("lblCountChannelBands");
            _lblCountLockoutBands = this.FindControl<Label>("lblCountLockoutBands");
            _lblRelativeScore = this.FindControl<Label>("lblRelativeScore");

            // Create a DispatcherTimer and set its interval to 10 seconds
            _dispatcherTimer = new DispatcherTimer();
            // The handler is static and ignores its sender and arguments, which is what allows the
            // direct call below.
            _dispatcherTimer.Tick += DispatcherTimer_Tick;
            _dispatcherTimer.Interval = new TimeSpan(0, 0, 10);

            // Start the timer
            _dispatcherTimer.Start();

            // Runs the first tick right away instead of waiting 10 seconds, so the panel repaints
            // at construction. On that first pass the interval drops to 2 seconds, so later
            // repaints come every 2 seconds.
            DispatcherTimer_Tick(_dispatcherTimer, new EventArgs());

        }

        /// <summary>
        /// Repaints the control panel on every tick. The first-time flag is a static that is not
        /// declared in this class. Only the pass that finds it true shortens the interval, and it
        /// is cleared first, so the shortening happens once.
        /// </summary>
        public static void DispatcherTimer_Tick ( object? sender, EventArgs e )
        {
            #region First Time Initialization Only
            if ( s_IsFirstTime_DispatcherTimer == true ) {
                s_IsFirstTime_DispatcherTimer = false;
                _dispatcherTimer.Interval = new TimeSpan(0, 0, 2);

            }
            #endregion
            #region For Every Time

            UpdateCharts.ControlPanelForceRepaint();
            #endregion
        }

        #region UI Helpers
        /// <summary>
        /// Copies the open device's identity and frequency limits, plus the current settings, into
        /// the panel. Both frequency inputs take the device's minimum and maximum as their bounds.
        /// For example, a device reporting 30 to 3000 MHz limits start and stop to that range. It
        /// ends by refreshing the count labels.
        /// </summary>
        public void UpdateControlPanelUI ()
        {
            // Called when a device is open
            _lblSerialNumber.Content = Device.SerialNumber;
            _lblRadioModule.Content = Device.RadioModule;
            _lblVersion.Content = AppData.VersionNumber;
            _lblBadDataPoints.Content = string.Format("{0}", Settings.Count_BadDataPoints);
            _lblMinFreq.Content = Device.MinFrequencyMHz;
            _lblMaxFreq.Content = Device.MaxFrequencyMHz;
            // The settings values are cast to decimal because that is the type the NumericUpDown
            // value is given here.
            _numStartFreq.Value = (decimal)Settings.CurrentStartFreqMHz.Value;
            _numStartFreq.Minimum = (decimal)(Device.MinFrequencyMHz);
            _numStartFreq.Maximum = (decimal)(Device.MaxFrequencyMHz);
            _numStopFreq.Value = (decimal)Settings.CurrentStopFreqMHz.Value;
            _numStopFreq.Minimum = (decimal)(Device.MinFrequencyMHz);
            _numStopFreq.Maximum = (decimal)(Device.MaxFrequencyMHz);
            _numThreshold.Value = (decimal)Settings.CurrentThresholdDBM.Value;
            _numBaseline.Value = (decimal)Settings.CurrentBaselineDB.Value;

            UpdateControlPanelLabels();
        }

        /// <summary>
        /// Rebuilds the four status labels from shared state: the monitored frequency count, the
        /// counts of the channel and lockout band lower-frequency lists, and the relative score in
        /// its default ToString form, such as 10 or 7.5.
        /// </summary>
        public void UpdateControlPanelLabels ()
        {
            _lblCountFrequencySet.Content = string.Format("Frequency Set: {0}", Monitored.MonitoredFreqsMHz.Count);
            _lblCountChannelBands.Content = string.Format("Channel Bands: {0}", Intermod.ChannelBandsList_LowerFreqMHz.Count);
            _lblCountLockoutBands.Content = string.Format("Lockout Bands: {0}", Intermod.LockoutBandsList_LowerFreqMHz.Count);
            _lblRelativeScore.Content = string.Format("{0}", FrequencySetRelativeScore.ToString());
        }

        /// <summary>
        /// Switches the panel between scan and idle states. Passing true greys out the main
        /// window's menu bar and every input and button here and makes them ignore the pointer.
        /// Passing false restores them, except that start and stop frequency stay disabled while a
        /// valid reference trace exists, and Generate stays inert while the frequency set is
        /// locked.
        /// </summary>
        public void DisableUiDuringScan ( bool bDisable )
        {
            // The main window must contain a NativeMenuBar named MenuBar; the ! operators below
            // rely on it, so a missing bar throws on first use.
            NativeMenuBar? oNmb = AppData.m_MainWindow.Find<NativeMenuBar>("MenuBar");

            if ( bDisable ) {
                // -----------------------------------------------------------------------------
                // Top Menu Bar
                #region Top Menu Bar
                oNmb!.Foreground = Brushes.DarkGray;
                oNmb!.IsHitTestVisible = false;
                #endregion

                // -----------------------------------------------------------------------------
                // Left Command Panel
                #region Left Command Panel
                _numStartFreq.IsEnabled = false;
                _numStartFreq.BorderBrush = Brushes.DarkGray;
                _numStopFreq.IsEnabled = false;
                _numStopFreq.BorderBrush = Brushes.DarkGray;
                _numThreshold.IsEnabled = false;
                _numThreshold.BorderBrush = Brushes.DarkGray;
                _numBaseline.IsEnabled = false;
                _numBaseline.BorderBrush = Brushes.DarkGray;
                // The numeric inputs are disabled outright, but the check box and buttons stay
                // enabled and only stop taking pointer input, so their greyed look is set by hand.
                _chkGenLock.Foreground = Brushes.DarkGray;
                _chkGenLock.IsHitTestVisible = false;
                _btnGenerate.BorderBrush = Brushes.DarkGray;
                _btnGenerate.Background = Brushes.Black;
                // Of the two BorderBrush assignments, the later one is the value that stays, so
                // the border ends White; each button below follows the same pattern.
                _btnGenerate.BorderBrush = Brushes.White;
                _btnGenerate.IsHitTestVisible = false;
                _btnShowFrequencySet.Foreground = Brushes.DarkGray;
                _btnShowFrequencySet.BorderBrush = Brushes.DarkGray;
                _btnShowFrequencySet.Background = Brushes.Black;
                _btnShowFrequencySet.BorderBrush = Brushes.White;
                _btnShowFrequencySet.IsHitTestVisible = false;
                _btnShowChannelBands.Foreground = Brushes.DarkGray;
                _btnShowChannelBands.BorderBrush = Brushes.DarkGray;
                _btnShowChannelBands.Background = Brushes.Black;
                _btnShowChannelBands.BorderBrush = Brushes.White;
                _btnShowChannelBands.IsHitTestVisible = false;
                _btnShowLockoutBands.Foreground = Brushes.DarkGray;
                _btnShowLockoutBands.BorderBrush = Brushes.DarkGray;
                _btnShowLockoutBands.Background = Brushes.Black;
                _btnShowLockoutBands.BorderBrush = Brushes.White;
                _btnShowLockoutBands.IsHitTestVisible = false;
                #endregion
            }

            else {
                // -----------------------------------------------------------------------------
                // Top Menu Bar
                #region Top Menu Bar
                oNmb!.Foreground = Brushes.DodgerBlue;
                oNmb!.IsHitTestVisible = true;
                #endregion

                // -----------------------------------------------------------------------------
                // Left Command Panel
                #region Left Command Panel
                MainViewModel oMainViewModel = MainViewModel.OurMainViewModel;

                // Start and stop frequency are re-enabled only when there is no valid reference
                // trace; otherwise they keep their disabled state.
                if ( oMainViewModel.IsValidReferenceTrace == false ) {
                    _numStartFreq.IsEnabled = true;
                    _numStartFreq.BorderBrush = Brushes.White;
                    _numStopFreq.IsEnabled = true;
                    _numStopFreq.BorderBrush = Brushes.White;
                }

                _numThreshold.IsEnabled = true;
                _numThreshold.BorderBrush = Brushes.White;
                _numBaseline.IsEnabled = true;
                _numBaseline.BorderBrush = Brushes.White;
                _chkGenLock.Foreground = Brushes.White;
                _chkGenLock.IsHitTestVisible = true;

                // While the frequency set is locked, Generate keeps the black, non-clickable look
                // from the scan, so the lock also blocks generation through this button.
                if ( Settings.IsGenLockChecked == false ) {
                    _btnGenerate.BorderBrush = Brushes.White;
                    // The same fill colour is given to the Show buttons below to mark them as
                    // active.
                    _btnGenerate.Background = new SolidColorBrush(Color.FromRgb(127, 152, 199),1.0);
                    _btnGenerate.BorderBrush = Brushes.Transparent;
                    _btnGenerate.IsHitTestVisible = true;
                }

                _btnShowFrequencySet.Foreground = Brushes.White;
                _btnShowFrequencySet.BorderBrush = Brushes.White;
                _btnShowFrequencySet.Background = new SolidColorBrush(Color.FromRgb(127, 152, 199), 1.0);
                _btnShowFrequencySet.BorderBrush = Brushes.Transparent;
                _btnShowFrequencySet.IsHitTestVisible = true;
                _btnShowChannelBands.Foreground = Brushes.White;
                _btnShowChannelBands.BorderBrush = Brushes.White;
                _btnShowChannelBands.Background = new SolidColorBrush (Color.FromRgb (127, 152, 199), 1.0);
                _btnShowChannelBands.BorderBrush = Brushes.Transparent;
                _btnShowChannelBands.IsHitTestVisible = true;
                _btnShowLockoutBands.Foreground = Brushes.White;
                _btnShowLockoutBands.BorderBrush = Brushes.White;
                _btnShowLockoutBands.Background = new SolidColorBrush (Color.FromRgb (127, 152, 199), 1.0);
                _btnShowLockoutBands.BorderBrush = Brushes.Transparent;
                _btnShowLockoutBands.IsHitTestVisible = true;
                #endregion
            }
        }

        #endregion

        /// <summary>
        /// Builds a new frequency set and publishes it, returning true only when every step
        /// succeeds. Any failure shows an error box and returns false. Failures before the
        /// Monitored lists are cleared leave the lists, the score and the charts as they were.
        /// bShuffleCandidates is passed straight through to candidate preparation.
        /// </summary>
        public bool OnGenerateFrequencySet ( bool bShuffleCandidates = false )
        {
            IntermodCalculator? oIntermodCalculator;

            // Did the End-User lock the FrequencySet?
            if ( Settings.IsGenLockChecked == true ) {
                string strMessage = "The frequency set is locked -- uncheck the 'Lock Frequency Set' check box...              ";
                MyMessageBox ( "INTERMOD ERROR", strMessage, 500, 800 );
                return false;
            }

            #region Construct Intermod Object
            // A fresh calculator is made on each call, so no candidates carry over from an earlier
            // generation.
            oIntermodCalculator = new IntermodCalculator();
            #endregion

            #region Generate Candidates (Unsorted)

            ErrorCode errorCode = ErrorCode.NoError;
            String strCombResponsibility = "";

            // The service mode depends on the calculator's amplitude list. With Count 0 the
            // candidates are prepared in Smart_NoImport mode; with one or more entries they use
            // Smart_WithImport. strCombResponsibility is passed by reference and not read
            // afterwards here.
            if ( oIntermodCalculator.IMA_AmplitudesDBM.Count == 0 ) {
                errorCode = oIntermodCalculator.PrepCandidates ( true, bShuffleCandidates, false, ServiceMode.Smart_NoImport, ref strCombResponsibility );
            }
            else {
                errorCode = oIntermodCalculator.PrepCandidates ( true, bShuffleCandidates, false, ServiceMode.Smart_WithImport, ref strCombResponsibility );
            }
            #endregion

            #region Generate Candidates (Sorted)


            string strMessage2 = "";
            // Only ErrorCode.NoError falls through to the smart calculation. Unknown is reported
            // as internal error 102, and Prep_Dynamic_Frequencies and any unlisted code as 103.
            // The three conflict codes and Internal_Error each get their own message.
            if ( errorCode != ErrorCode.Unknown ) {

                switch ( errorCode ) {

                    #region Careful Here
                    case ErrorCode.Prep_Dynamic_Frequencies:
                        #region 
                        strMessage2 = "Internal Error 103...                                            ";
                        MyMessageBox ( "INTERMOD ERROR", strMessage2, 500, 800 );
                        return false;

                    #endregion

                    #region Proceed
                    case ErrorCode.NoError:
                        #region 
                        break;
                    #endregion

                    #region IMA Serrors
                    case ErrorCode.Conflict_Between_Channel_Bands_and_LockoutBands:
                        #region 
                        strMessage2 = "Conflict between Channel Bands and Lockout Bands...              ";
                        MyMessageBox ( "INTERMOD ERROR", strMessage2, 500, 800 );
                        return false;
                    #endregion

                    case ErrorCode.Internal_Error:
                        #region 
                        strMessage2 = "Internal Error 101...                                            ";
                        MyMessageBox ( "INTERMOD ERROR", strMessage2, 500, 800 );
                        return false;
                    #endregion

                    case ErrorCode.Conflict_Between_Reserved_Frequencies_and_Lockout_Bands:
                        #region 
                        strMessage2 = "Conflict between Reserved Frequencies and Lockout Bands...       ";
                        MyMessageBox ( "INTERMOD ERROR", strMessage2, 500, 800 );
                        return false;
                    #endregion

                    case ErrorCode.Conflict_Between_Reserved_Frequencies_and_Channel_Bands:
                        #region 
                        strMessage2 = "Conflict between Reserved Frequencies and Channel Bands...       ";
                        MyMessageBox ( "INTERMOD ERROR", strMessage2, 500, 800 );
                        return false;
                        #endregion

                    default:
                        #region 
                        strMessage2 = "Internal Error 103...                                            ";
                        MyMessageBox ( "INTERMOD ERROR", strMessage2, 500, 800 );
                        return false;
                        #endregion
                    #endregion
                    #endregion
                    #endregion
                }

            } else {
                strMessage2 = "Internal Error 102...                                            ";
                MyMessageBox ( "INTERMOD ERROR", strMessage2, 500, 800 );
                return false;
            }
            #endregion
            #region Calculate Smart Answer Generation for Sorted Candidates
            ulong ulMaxIm3Hz = 299000;
            // The calculation runs on the candidate array the calculator prepared, and its result
            // goes into the field before it is checked.
            smartImdFreeTxs = SmartImdFreeTxs.Calculate(oIntermodCalculator.aulCandidatesHz, ulMaxIm3Hz);

            // All three tiers being empty means no usable frequency. This check returns before the
            // Monitored lists are cleared, so the previous set stays listed and counted.
            if ( ( smartImdFreeTxs.RankedStrictestTxs.Length == 0 ) && ( smartImdFreeTxs.RankedModerateTxs.Length == 0 ) && ( smartImdFreeTxs.RankedLenientTxs.Length == 0 ) ) {
                string strMessage = "Frequency Set size is '0'.  Please check Lockout Bands and Start/Stop frequency range...       ";
                MyMessageBox ( "INTERMOD ERROR", strMessage, 500, 800 );
                return false;
            }

            // The combined list and the three per-tier lists are emptied together and the score is
            // reset. After the loops, MonitoredFreqsMHz holds the strictest, moderate and lenient
            // entries in that order.
            Monitored.MonitoredFreqsMHz.Clear();
            Monitored.StrictestFreqsMHz.Clear();
            Monitored.ModerateFreqsMHz.Clear();
            Monitored.LenientFreqsMHz.Clear();
            FrequencySetRelativeScore = 0.0;

            foreach ( ulong u in smartImdFreeTxs.RankedStrictestTxs ) {
                // Converts Hz to MHz, rounded to three decimals with midpoints away from zero:
                // 462562500 Hz gives 462.5625, which is stored as 462.563.
                double dbFreqMHz = Math.Round(((double)u) / 1000000, 3, MidpointRounding.AwayFromZero);
                Monitored.MonitoredFreqsMHz.Add(dbFreqMHz);
                Monitored.StrictestFreqsMHz.Add(dbFreqMHz);
                // Each tier adds a fixed weight per frequency: 2.0, 1.5 or 1.0. For example, 3
                // strictest, 2 moderate and 1 lenient give 6 + 3 + 1 = 10.
                FrequencySetRelativeScore += 2.0;
            }
            foreach ( ulong u in smartImdFreeTxs.RankedModerateTxs ) {
                double dbFreqMHz = Math.Round(((double)u) / 1000000, 3, MidpointRounding.AwayFromZero);
                Monitored.MonitoredFreqsMHz.Add(dbFreqMHz);
                Monitored.ModerateFreqsMHz.Add(dbFreqMHz);
                FrequencySetRelativeScore += 1.5;
            }
            foreach ( ulong u in smartImdFreeTxs.RankedLenientTxs ) {
                double dbFreqMHz = Math.Round(((double)u) / 1000000, 3, MidpointRounding.AwayFromZero);
                Monitored.MonitoredFreqsMHz.Add(dbFreqMHz);
                Monitored.LenientFreqsMHz.Add(dbFreqMHz);
                FrequencySetRelativeScore += 1.0;
            }
            // These write the same four labels that UpdateControlPanelLabels writes, but look the
            // controls up by name again instead of using the stored references.
            this.FindControl<Label>("lblCountFrequencySet").Content = string.Format("Frequency Set: {0}", Monitored.MonitoredFreqsMHz.Count);
            this.FindControl<Label>("lblCountChannelBands").Content = string.Format("Channel Bands: {0}", Intermod.ChannelBandsList_LowerFreqMHz.Count);
            this.FindControl<Label>("lblCountLockoutBands").Content = string.Format("Lockout Bands: {0}", Intermod.LockoutBandsList_LowerFreqMHz.Count);
            this.FindControl<Label>("lblRelativeScore").Content = string.Format("{0}", FrequencySetRelativeScore.ToString());
            #endregion

            #region Populate Smart Frequencies
            // The three stringency check boxes are passed on, so those settings decide which tiers
            // reach the smart-frequency view; that view's chart is updated next.
            SmartFrequenciesViewModel.PopulateFreqsOnly(Settings.IsStrictestChecked, Settings.IsModerateChecked, Settings.IsLenientChecked, true);
            Update(SmartFrequenciesView.OurLvcSpectrumChart, false, true, false, false, true, false);
            #endregion

            #region Update Spectrum Analysis Chart
            // The chart is fetched again from the live SpectrumAnalysisView and stored in its
            // static before the update, so the update works on the chart currently in that view.
            SpectrumAnalysisView.OurSpectrumChart = SpectrumAnalysisView._ourSpectrumAnalysisView.Find<LiveChartsCore.SkiaSharpView.Avalonia.CartesianChart>("LvChart1");
            Update(SpectrumAnalysisView.OurSpectrumChart, false, true, false, false, true, false);
            #endregion
            return true;
        }

        public void OnGenerateAndDisplayFrequencySet ( bool bShuffleCandidates = false )
        {
            // The return value is not checked, so the message below is built from smartImdFreeTxs
            // as it stands, which may still be the previous set; with no set yet nothing is shown.
            OnGenerateFrequencySet ( bShuffleCandidates );
            if ( smartImdFreeTxs == null ) return;
            
            string? strMessage = "";
            // The text is built in full before the dialog opens. DisplaySmartFrequencySet is async
            // void, so this method returns while the dialog is still open, and an exception inside
            // it does not come back here.
            ComposeFrequencySetMessage ( out strMessage );
            DisplaySmartFrequencySet ( strMessage );
        }

        #region Helpers
        /// <summary>
        /// Shows the composed text in a topmost Yes/No dialog centred on the main window. Yes
        /// copies the same text to the clipboard with a header line and a blank line in front.
        /// Height is capped at half of iMaxHeight: 800 / 2.0 = 400.
        /// </summary>
        private async void DisplaySmartFrequencySet ( string strMessage )
        {
            int iMaxWidth = 500;
            int iMaxHeight = 800;

            var messageBox = new MessageBoxStandardParams
            {
                ContentTitle = "Smart Frequency Set",
                ContentMessage = "Smart Frequency Set  (Press 'Yes' to CopyToClipBoard')      " + Environment.NewLine + strMessage,
                ButtonDefinitions = ButtonEnum.YesNo,

                WindowStartupLocation = Avalonia.Controls.WindowStartupLocation.CenterOwner,
                CanResize = false,
                MaxWidth = iMaxWidth,
                MaxHeight = iMaxHeight / 2.0,
                ShowInCenter = true,
                Topmost = true
            };

            var box = MessageBoxManager.GetMessageBoxStandardWindow(messageBox);
            var result = await box.ShowDialog(AppData.m_MainWindow);

            if ( result == ButtonResult.Yes ) {
                await TopLevel.GetTopLevel(AppData.m_MainWindow).Clipboard.SetTextAsync("Smart Frequency Set" + Environment.NewLine + Environment.NewLine + strMessage);
            }
        }

        /// <summary>
        /// Builds one section per tier, each made of a blank line, a heading and numbered lines.
        /// Numbering restarts at 1 in each tier, and an empty tier still gets its heading. Values
        /// are formatted with "#.000", so 462550000 Hz becomes "[1] 462.550 MHz", and a value below
        /// 1 MHz has no leading zero, as in ".500". The field must be non-null here, which the
        /// caller checks.
        /// </summary>
        private void ComposeFrequencySetMessage(out string strMessage) {
            int i = 0;
            strMessage = "";
            i = 1;
            strMessage += Environment.NewLine + "Strictest Stringency" + Environment.NewLine;
            foreach (ulong ul in smartImdFreeTxs.RankedStrictestTxs)
            {
                double dbMHz = ((double)ul) / 1000000;
                string sz = string.Format("[{0}] {1} MHz", i++, dbMHz.ToString("#.000"));
                strMessage += sz + Environment.NewLine;
            }
            i = 1;
            strMessage += Environment.NewLine + "Moderate Stringency" + Environment.NewLine;
            foreach (ulong ul in smartImdFreeTxs.RankedModerateTxs)
            {
                double dbMHz = ((double)ul) / 1000000;
                string sz = string.Format("[{0}] {1} MHz", i++, dbMHz.ToString("#.000"));
                strMessage += sz + Environment.NewLine;
            }
            i = 1;
            strMessage += Environment.NewLine + "Lenient Stringency" + Environment.NewLine;
            foreach (ulong ul in smartImdFreeTxs.RankedLenientTxs)
            {
                double dbMHz = ((double)ul) / 1000000;
                string sz = string.Format("[{0}] {1} MHz", i++, dbMHz.ToString("#.000"));
                strMessage += sz + Environment.NewLine;
            }
        }

        #endregion
    }
}
