/*
 * Supplies the data objects behind the monitoring widgets. Monitored holds a static table of
 * per-frequency rows. Its first construction fills that table with placeholder rows, and
 * CreateTableData later rebuilds it from the chart trace, the Settings threshold and the
 * stringency filters. MonitoredBand, MonitoredFrequency and SmartFrequency share one pattern. Two
 * equally long buffers of nullable points record whether each new amplitude was above or below
 * threshold; they are trimmed to COLS_AMPLITUDES and handed to AmplitudeHistory.Create for
 * plotting. Their property setters raise PropertyChanged for binding.
 */
#pragma warning disable IDE1006 // Naming Styles
#pragma warning disable IDE0017 // Simplify object initialization

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using LiveChartsCore;
using LiveChartsCore.SkiaSharpView;
using FenraLia.Utilities;

namespace FenraLia.Models;

#region Monitored Functions

/// <summary>
/// One row of the monitored-frequency table; the static members hold the shared table, the
/// frequency lists and the per-frequency lookup results that CreateTableData reads and writes.
/// </summary>
public class Monitored
{
    public Monitored()
    {
        // Only the first instance sets up shared state. OurMonitored is assigned before
        // CreateEmptyTableData runs because that method constructs Monitored rows itself, and
        // those rows must skip this block instead of entering it again.
        if (Monitored.OurMonitored == null)
        {
            Monitored.OurMonitored = this;

            CreateEmptyTableData();
            // Equals MAX_MONITORED_ITEMS, 136, right after the placeholder table is built.
            Count_CurrentMonitoredItems = Monitored.tableData.Count;
        }
    }

    public static Monitored OurMonitored { set; get; }

    public static int Count_CurrentMonitoredItems = 0;

    public static bool IsInitialized_TableItems = false;

    /// <summary>
    /// 17 × 8 gives the 136 placeholder rows that CreateEmptyTableData creates.
    /// </summary>
    public static int MAX_MONITORED_ITEMS = 17 * 8;

    /// <summary>
    /// One entry per MonitoredFreqsMHz item, in the same order. It holds the trace index matched to
    /// that frequency, or -1 when the frequency lies outside the trace. Stored as double but cast
    /// to int when used as an index.
    /// </summary>
    public static List<double> IndicesOfMonitoredFreqsInTraceData = new();
    /// <summary>
    /// Parallel to IndicesOfMonitoredFreqsInTraceData: the highest trace amplitude in a window
    /// around each index, or -9999 for an index of -1.
    /// </summary>
    public static List<double> NeighborhoodMaxAmplitudes = new();

    public static System.Random m_RandomGenerator = new();

    /// <summary>
    /// The frequencies, in MHz, that CreateTableData turns into rows; their order fixes the order
    /// of both lookup lists.
    /// </summary>
    public static List<double> MonitoredFreqsMHz = new();
    public static List<double> StrictestFreqsMHz = new();
    public static List<double> ModerateFreqsMHz = new();
    public static List<double> LenientFreqsMHz = new();

    public static RectangularSection[] section_MonitoredFreq { get; set; }
    public static RectangularSection[] section_Blank { get; set; }

    /// <summary>
    /// Backing field of TableData. Both table builders replace it with a new collection instead of
    /// editing it, so code still holding the old instance keeps seeing the old rows.
    /// </summary>
    public static ObservableCollection<Monitored> tableData = new();

    public static ObservableCollection<Monitored> TableData
    {
        get { return tableData; }
        set { tableData = value; }
    }

    private string monitoredFreqMHz = "500";

    public string MonitoredFreqMHz
    {
        get { return monitoredFreqMHz; }
        set { monitoredFreqMHz = value; }
    }

    private string strMonitoredAmplitudeDBM = "-90";

    public string StrMonitoredAmplitudeDBM
    {
        get { return strMonitoredAmplitudeDBM; }
        set { strMonitoredAmplitudeDBM = value; }
    }

    private int monitoredAmplitudeValue = -90;

    public int MonitoredAmplitudeValue
    {
        get { return monitoredAmplitudeValue; }
        set { monitoredAmplitudeValue = value; }
    }

    private double monitoredAmplitudeDBM = -90;

    public double MonitoredAmplitudeDBM
    {
        get { return monitoredAmplitudeDBM; }
        set { monitoredAmplitudeDBM = value; }
    }

    private int rescaledAmplitudeValue = 30;

    public int RescaledAmplitudeValue
    {
        get { return rescaledAmplitudeValue; }
        set { rescaledAmplitudeValue = value; }
    }

    private bool isEnabled = true;

    public bool IsEnabled
    {
        get { return isEnabled; }
        set { isEnabled = value; }
    }

    private Avalonia.Media.IBrush foregroundProgressBar = Avalonia.Media.Brushes.Green;

    public Avalonia.Media.IBrush ForegroundProgressBar
    {
        get { return foregroundProgressBar; }
        set { foregroundProgressBar = value; }
    }

    private int rescaledThresholdWidth = 10;

    public int RescaledThresholdWidth
    {
        get { return rescaledThresholdWidth; }
        set { rescaledThresholdWidth = value; }
    }

    /// <summary>
    /// Placeholder rows are numbered 0 to 135 here, while every row built by CreateTableData gets
    /// 0.
    /// </summary>
    private int tabIndex = 0;

    public int TabIndex
    {
        get
        { return tabIndex; }
        set
        {
            tabIndex = value;
        }
    }

    /// <summary>
    /// Rebuilds the table from the current GUI trace in two passes. First, when the trace has
    /// points, each monitored frequency is located in Chart.GuiTraceFrequenciesMHz and the peak
    /// amplitude near that index is found. Then every frequency whose stringency box is checked
    /// becomes a row, coloured by comparing that peak with Settings.CurrentThresholdDBM. The new
    /// collection becomes TableData and is returned.
    /// </summary>
    public static ObservableCollection<Monitored> CreateTableData(bool bIsStrictestChecked, bool bIsModerateChecked, bool bIsLenientChecked)
    {
        ObservableCollection<Monitored> oc = new();
        // Overwritten for every row before it is read, so this starting value never reaches the
        // table.
        double amplitude = -80;

        // With an empty trace both lookup lists keep whatever an earlier call left in them, and
        // the row loop below reads NeighborhoodMaxAmplitudes as it stands.
        if (Chart.GuiTraceFrequenciesMHz.Count > 0)
        {
            // Cleared first, because each monitored frequency then adds exactly one entry, whether
            // matched, matched by the fallback, or -1.
            IndicesOfMonitoredFreqsInTraceData.Clear();

            foreach (double item in Monitored.MonitoredFreqsMHz)
            {
                bool bIsFound = false;

                // Takes the first i whose neighbours bracket the frequency: trace[max(i-1,0)] <= f
                // <= trace[i+1]. With trace 100, 101, 102, 103 and f = 101.5, i = 0 fails
                // (100..101) and i = 1 matches (100..102), giving index 1. The bracketing test
                // only works when the trace frequencies ascend, and i never reaches the last
                // index.
                for (int i = 0; i < Chart.GuiTraceFrequenciesMHz.Count - 1; i++)
                {
                    var ii = i - 1;

                    if (ii < 0)
                    {
                        ii = 0;
                    }

                    var min = ii;


                    var jj = i + 1;

                    if (jj > Chart.GuiTraceFrequenciesMHz.Count - 1)
                    {
                        jj = Chart.GuiTraceFrequenciesMHz.Count - 1;
                    }

                    var max = jj;

                    if (Chart.GuiTraceFrequenciesMHz[min] <= item &&
                        Chart.GuiTraceFrequenciesMHz[max] >= item)
                    {
                        IndicesOfMonitoredFreqsInTraceData.Add(i);

                        bIsFound = true;
                        break;
                    }
                }

                // Fallback for a frequency that no window bracketed. It is compared in whole Hz
                // with the last trace frequency, rounded to 0.01 MHz, and accepted if within
                // 100,000 Hz (0.1 MHz). With a last point of 103.004 MHz (103,000,000 Hz) and f =
                // 103.05 MHz, the gap is about 50,000 Hz, so f maps to the last index.
                if (!bIsFound)
                {
                    var joe = Math.Round(Chart.GuiTraceFrequenciesMHz[Chart.GuiTraceFrequenciesMHz.Count - 1], 2);
                    var bob = joe * 1000000;
                    // The ulong casts truncate to whole Hz; both are then compared as long so the
                    // difference can be negative before Math.Abs.
                    var sally = (ulong)bob;

                    var ali = item * 1000000;
                    var abdullah = (ulong)ali;
                    if (Math.Abs((long)sally - (long)abdullah) < 100000)
                    {
                        IndicesOfMonitoredFreqsInTraceData.Add(Chart.GuiTraceFrequenciesMHz.Count - 1);
                        bIsFound = true;
                    }
                }

                if (!bIsFound)
                {
                    // -1 keeps the list aligned with MonitoredFreqsMHz and marks the frequency as
                    // outside the trace.
                    IndicesOfMonitoredFreqsInTraceData.Add(-1);
                }
            }

            NeighborhoodMaxAmplitudes.Clear();

            // Scans from eight points before the index up to seven after, because the loop stops
            // before maxValue, clamped at both ends of the trace. Index 20 scans 12 to 27, and
            // index 3 scans 0 to 10. GuiTraceAmplitudesDBM must be at least as long as the
            // frequency list.
            foreach (var item in IndicesOfMonitoredFreqsInTraceData)
            {
                var minValue = (int)item - 8;

                if (minValue < 0)
                {
                    minValue = 0;
                }

                int maxValue = (int)item + 8;

                if (maxValue > Chart.GuiTraceFrequenciesMHz.Count - 1)
                {
                    maxValue = Chart.GuiTraceFrequenciesMHz.Count - 1;
                }

                // A frequency outside the trace (index -1) gets an empty window.
                if (item < 0)
                {
                    maxValue = minValue;
                }

                // Stays -9999 when the window is empty, which is what an index of -1 produces.
                double val = -9999;

                for (int i = minValue; i < maxValue; i++)
                {
                    // Strict greater-than keeps the first of equal peaks, though only the value is
                    // stored.
                    if (Chart.GuiTraceAmplitudesDBM[i] > val)
                    {
                        val = Chart.GuiTraceAmplitudesDBM[i];
                    }
                }

                NeighborhoodMaxAmplitudes.Add(val);
            }
        }

        int nnn = -1;

        // nnn advances for every frequency, filtered or not, so it stays the frequency's index
        // into NeighborhoodMaxAmplitudes.
        foreach (double item in Monitored.MonitoredFreqsMHz)
        {
            nnn++;

            // Stringency comes from the frequency's text form. A value outside the three cases
            // falls through the switch and always gets a row.
            Stringency stringency = Support.GetStringency(item.ToString());

            switch (stringency)
            {
                case Stringency.Strictest:
                    if (bIsStrictestChecked == false)
                    {
                        continue;
                    }
                    break;
                case Stringency.Moderate:
                    if (bIsModerateChecked == false)
                    {
                        continue;
                    }
                    break;
                case Stringency.Lenient:
                    if (bIsLenientChecked == false)
                    {
                        continue;
                    }
                    break;
            }

            // A frequency with no neighborhood entry, for instance when no lookup has ever run, is
            // shown at -130 dBm.
            if (NeighborhoodMaxAmplitudes.Count > nnn)
            {
                amplitude = NeighborhoodMaxAmplitudes[nnn];
            }
            else
            {
                amplitude = -130;
            }

            Avalonia.Media.IBrush brush1 = null;

            // A reading equal to the threshold still counts as green; only a higher one turns red.
            if (amplitude <= Settings.CurrentThresholdDBM)
            {
                brush1 = Avalonia.Media.Brushes.Green;
            }
            else
            {
                brush1 = Avalonia.Media.Brushes.Red;
            }

            // MonitoredAmplitudeValue truncates toward zero while the "#0" text rounds, so -72.6
            // dBm becomes -72 in the number and "-73" in the string. The threshold width is the
            // same for every row, since it depends only on the current threshold.
            oc.Add(new Monitored()
                   {
                       TabIndex                         = 0,
                       MonitoredFreqMHz                 = item.ToString(),
                       MonitoredAmplitudeValue          = (int)(amplitude),
                       MonitoredAmplitudeDBM            = amplitude,
                       StrMonitoredAmplitudeDBM         = $"{amplitude.ToString("#0")}",
                       RescaledAmplitudeValue           = (int)(Support.ComputeRescaledAmplitude(amplitude)),
                       ForegroundProgressBar            = brush1,
                       IsEnabled                        = true,
                       RescaledThresholdWidth           = (int)(Support.ComputeRescaledThresholdWidth((double)Settings.CurrentThresholdDBM)),
                   });
        }

        // Replaces the shared collection. No PropertyChanged is raised, since Monitored does not
        // implement INotifyPropertyChanged.
        Monitored.TableData = oc;

        int cnt = Monitored.TableData.Count;

        return Monitored.TableData;
    }

    /// <summary>
    /// Fills the table with MAX_MONITORED_ITEMS disabled, transparent rows at -240 dBm with
    /// frequency "0", numbered by TabIndex. This gives a fixed set of rows before any trace data is
    /// used.
    /// </summary>
    public static ObservableCollection<Monitored> CreateEmptyTableData()
    {
        ObservableCollection<Monitored> oc = new();

        double amplitude = -80;

        for (int ii = 0, MAX = MAX_MONITORED_ITEMS; ii < MAX; ii++)
        {
            amplitude = -240;

            Avalonia.Media.IBrush brush1 = Avalonia.Media.Brushes.Transparent;

            // Each new Monitored() runs the constructor again, which does nothing further once
            // OurMonitored is set.
            oc.Add(new Monitored()
                   {
                       TabIndex = ii,
                       MonitoredFreqMHz                 = "0",
                       MonitoredAmplitudeValue          = (int)(amplitude),
                       MonitoredAmplitudeDBM            = amplitude,
                       StrMonitoredAmplitudeDBM         = $"{amplitude.ToString()}",
                       RescaledAmplitudeValue           = (int)(Support.ComputeRescaledAmplitude(amplitude)),
                       ForegroundProgressBar            = brush1,
                       IsEnabled                        = false,
                       RescaledThresholdWidth           = (int)(Support.ComputeRescaledThresholdWidth((double)Settings.CurrentThresholdDBM)),
                   });
        }

        Monitored.TableData = oc;

        int cnt = Monitored.TableData.Count;

        return oc;
    }
}

/// <summary>
/// Data context for the passband-monitor widget.
/// </summary>
public class MonitoredBand : INotifyPropertyChanged
{
    // size of display buffer
    public static int COLS_AMPLITUDES = 100;

    /// <summary>
    /// Creates both point buffers first, because AmplitudeHistory.Create receives them together
    /// with COLS_AMPLITUDES and returns the series and both axes.
    /// </summary>
    public MonitoredBand()
    {
        (_aboveThresholdPoints, _belowThresholdPoints) = (new ObservableCollection<int?>(), new ObservableCollection<int?>());
        (AmplitudeHistorySeries, XAxes, YAxes) = AmplitudeHistory.Create(_aboveThresholdPoints, _belowThresholdPoints, COLS_AMPLITUDES);
    }

    // buffer for amplitudes above threshold
    private readonly ObservableCollection<int?> _aboveThresholdPoints;

    // buffer for amplitudes below threshold
    private readonly ObservableCollection<int?> _belowThresholdPoints;

    // latest amplitude measurement
    private int? _amplitudeDbm;

    // OnPropertyChanged notifier
    public event PropertyChangedEventHandler PropertyChanged;

    // check if selected in passband list
    public bool IsSelected { get; set; }

    // lower frequency of passband
    public double StartFrequencyMhz { get; set; }

    // upper frequency of passband
    public double StopFrequencyMhz { get; set; }

    // description of passband
    public string Description { get; set; }

    /// <summary>
    /// Every set raises PropertyChanged, even when the value is unchanged.
    /// </summary>
    public int? AmplitudeDbm
    {
        get => _amplitudeDbm;
        set
        {
            _amplitudeDbm = value;
            OnPropertyChanged();
        }
    }

    private int? _minAmplitudeDB;
    public int? MinAmplitudeDB
    {
        get { return _minAmplitudeDB; }
        set 
        { 
            _minAmplitudeDB = value;
            OnPropertyChanged();
        }
    }

    private int? _maxAmplitudeDB;
    public int? MaxAmplitudeDB
    {
        get { return _maxAmplitudeDB; }
        set 
        { 
            _maxAmplitudeDB = value;
            OnPropertyChanged();
        }
    }

    private SolidColorBrush _progressColor { get; set; }
    public SolidColorBrush ProgressColor
    {
        get
        {
            return _progressColor;
        }

        set
        { 
            _progressColor = value;
            OnPropertyChanged();
        }
    }

    private ImmutableSolidColorBrush _foreColor { get; set; }
    public ImmutableSolidColorBrush ForeColor
    {
        get
        {
            return _foreColor;
        }

        set
        {
            _foreColor = value;
            OnPropertyChanged();
        }
    }

    // series collection for GUI plot binding
    public ISeries[] AmplitudeHistorySeries { get; }

    // graph x-axis
    public Axis[] XAxes { get; set; }

    // graph y-axis
    public Axis[] YAxes { get; set; }

    // add a new amplitude value
    public void AddAmplitude(int amplitudeDbm, bool aboveThreshold)
    {
        // The reading only updates AmplitudeDbm. The plotted point is always the fixed marker 5,
        // placed in the buffer matching aboveThreshold while the other buffer gets null. Both
        // buffers therefore grow by one and stay index-aligned, so each sample is a point in
        // exactly one series and a gap in the other.
        AmplitudeDbm = amplitudeDbm;

        if (aboveThreshold)
        {
            _belowThresholdPoints.Add(null);
            _aboveThresholdPoints.Add(5);
        }
        else
        {
            _aboveThresholdPoints.Add(null);
            _belowThresholdPoints.Add(5);
        }

        // Drops the oldest sample from both buffers together until the count is back to
        // COLS_AMPLITUDES. Checking one buffer is enough because every method here changes both
        // alike. With 100 columns, the 101st call removes the first sample. The static value is
        // read on every call, not only at construction.
        while (_aboveThresholdPoints.Count > COLS_AMPLITUDES)
        {
            _aboveThresholdPoints.RemoveAt(0);
            _belowThresholdPoints.RemoveAt(0);
        }
    }

    /// <summary>
    /// Sets the reading and lower bound to the baseline and the upper bound 40 dB above it; a
    /// baseline of -100 gives a range of -100 to -60. The int cast drops any fraction before the 40
    /// is added. Clearing both buffers keeps their lengths equal at zero.
    /// </summary>
    public void ResetAmplitudes()
    {
        AmplitudeDbm = (int)Settings.CurrentBaselineDB;
        MinAmplitudeDB = (int)Settings.CurrentBaselineDB;
        MaxAmplitudeDB = (int)Settings.CurrentBaselineDB + 40;

        _aboveThresholdPoints.Clear();
        _belowThresholdPoints.Clear();
    }

    // OnPropertyChanged notifier
    private void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        // The property name comes from CallerMemberName at each setter; with no subscriber nothing
        // happens.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}

/// <summary>
/// Data context for the frequency-monitor widget.
/// </summary>
public class MonitoredFrequency : INotifyPropertyChanged
{
    // size of display buffer
    public static int COLS_AMPLITUDES = 100;

    /// <summary>
    /// Same setup as MonitoredBand: buffers are created before AmplitudeHistory.Create receives
    /// them.
    /// </summary>
    public MonitoredFrequency()
    {
        (_aboveThresholdPoints, _belowThresholdPoints) = (new ObservableCollection<int?>(), new ObservableCollection<int?>());
        (AmplitudeHistorySeries, XAxes, YAxes) = AmplitudeHistory.Create(_aboveThresholdPoints, _belowThresholdPoints, COLS_AMPLITUDES);
    }

    // buffer for amplitudes above threshold
    private readonly ObservableCollection<int?> _aboveThresholdPoints;

    // buffer for amplitudes below threshold
    private readonly ObservableCollection<int?> _belowThresholdPoints;

    // latest amplitude measurement
    private int? _amplitudeDbm;

    // OnPropertyChanged notifier
    public event PropertyChangedEventHandler PropertyChanged;

    // check if selected in frequency list
    public bool IsSelected { get; set; }

    // monitored frequency
    public double FrequencyMhz { get; set; }

    // description of frequency
    public string Description { get; set; }

    /// <summary>
    /// Notifies on every set, even with an unchanged value.
    /// </summary>
    public int? AmplitudeDbm
    {
        get => _amplitudeDbm;
        set
        {
            _amplitudeDbm = value;
            OnPropertyChanged();
        }
    }

    private int? _minAmplitudeDB;
    public int? MinAmplitudeDB
    {
        get { return _minAmplitudeDB; }
        set
        {
            _minAmplitudeDB = value;
            OnPropertyChanged();
        }
    }

    private int? _maxAmplitudeDB;
    public int? MaxAmplitudeDB
    {
        get { return _maxAmplitudeDB; }
        set
        {
            _maxAmplitudeDB = value;
            OnPropertyChanged();
        }
    }

    private SolidColorBrush _progressColor { get; set; }
    public SolidColorBrush ProgressColor
    {
        get
        {
            return _progressColor;
        }

        set
        {
            _progressColor = value;
            OnPropertyChanged();
        }
    }

    private ImmutableSolidColorBrush _foreColor { get; set; }
    public ImmutableSolidColorBrush ForeColor
    {
        get
        {
            return _foreColor;
        }

        set
        {
            _foreColor = value;
            OnPropertyChanged();
        }
    }

    // series collection for GUI plot binding
    public ISeries[] AmplitudeHistorySeries { get; }

    // graph x-axis
    public Axis[] XAxes { get; set; }

    // graph y-axis
    public Axis[] YAxes { get; set; }

    // add a new amplitude value
    public void AddAmplitude(int amplitudeDbm, bool aboveThreshold)
    {
        // As in MonitoredBand, both buffers grow by one per call: marker 5 in the matching one,
        // null in the other.
        AmplitudeDbm = amplitudeDbm;

        if (aboveThreshold)
        {
            _belowThresholdPoints.Add(null);
            _aboveThresholdPoints.Add(5);
        }
        else
        {
            _aboveThresholdPoints.Add(null);
            _belowThresholdPoints.Add(5);
        }

        // Trims both buffers together; their equal length makes one count enough.
        while (_aboveThresholdPoints.Count > COLS_AMPLITUDES)
        {
            _aboveThresholdPoints.RemoveAt(0);
            _belowThresholdPoints.RemoveAt(0);
        }
    }

    /// <summary>
    /// Baseline of -100 gives bounds -100 to -60; clearing both buffers keeps them aligned.
    /// </summary>
    public void ResetAmplitudes()
    {
        AmplitudeDbm = (int)Settings.CurrentBaselineDB;
        MinAmplitudeDB = (int)Settings.CurrentBaselineDB;
        MaxAmplitudeDB = (int)Settings.CurrentBaselineDB + 40;

        _aboveThresholdPoints.Clear();
        _belowThresholdPoints.Clear();
    }

    // OnPropertyChanged notifier
    private void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}

/// <summary>
/// Data context for the smart-monitor widget.
/// </summary>
public class SmartFrequency : INotifyPropertyChanged
{
    // size of display buffer
    public static int COLS_AMPLITUDES = 100;

    /// <summary>
    /// Same buffer-then-chart setup as the other two widgets.
    /// </summary>
    public SmartFrequency()
    {
        (_aboveThresholdPoints, _belowThresholdPoints) = (new ObservableCollection<int?>(), new ObservableCollection<int?>());
        (AmplitudeHistorySeries, XAxes, YAxes) = AmplitudeHistory.Create(_aboveThresholdPoints, _belowThresholdPoints, COLS_AMPLITUDES);
    }

    // buffer for amplitudes above threshold
    private readonly ObservableCollection<int?> _aboveThresholdPoints;

    // buffer for amplitudes below threshold
    private readonly ObservableCollection<int?> _belowThresholdPoints;

    // latest amplitude measurement
    private int? _amplitudeDbm;

    // OnPropertyChanged notifier
    public event PropertyChangedEventHandler PropertyChanged;

    // monitored frequency
    public double FrequencyMhz { get; set; }

    /// <summary>
    /// Notifies on every set, even with an unchanged value.
    /// </summary>
    public int? AmplitudeDbm
    {
        get => _amplitudeDbm;
        set
        {
            _amplitudeDbm = value;
            OnPropertyChanged();
        }
    }

    private int? _minAmplitudeDB;
    public int? MinAmplitudeDB
    {
        get { return _minAmplitudeDB; }
        set
        {
            _minAmplitudeDB = value;
            OnPropertyChanged();
        }
    }

    private int? _maxAmplitudeDB;
    public int? MaxAmplitudeDB
    {
        get { return _maxAmplitudeDB; }
        set
        {
            _maxAmplitudeDB = value;
            OnPropertyChanged();
        }
    }

    private SolidColorBrush _progressColor { get; set; }
    public SolidColorBrush ProgressColor
    {
        get
        {
            return _progressColor;
        }

        set
        {
            _progressColor = value;
            OnPropertyChanged();
        }
    }

    private ImmutableSolidColorBrush _foreColor { get; set; }
    public ImmutableSolidColorBrush ForeColor
    {
        get
        {
            return _foreColor;
        }

        set
        {
            _foreColor = value;
            OnPropertyChanged();
        }
    }

    // series collection for GUI plot binding
    public ISeries[] AmplitudeHistorySeries { get; }

    // graph x-axis
    public Axis[] XAxes { get; set; }

    // graph y-axis
    public Axis[] YAxes { get; set; }

    // add a new amplitude value
    public void AddAmplitude(int amplitudeDbm, bool aboveThreshold)
    {
        // Each call adds marker 5 to one buffer and null to the other, keeping the two
        // index-aligned.
        AmplitudeDbm = amplitudeDbm;

        if (aboveThreshold)
        {
            _belowThresholdPoints.Add(null);
            _aboveThresholdPoints.Add(5);
        }
        else
        {
            _aboveThresholdPoints.Add(null);
            _belowThresholdPoints.Add(5);
        }

        // Removes the oldest sample from both buffers until COLS_AMPLITUDES remain.
        while (_aboveThresholdPoints.Count > COLS_AMPLITUDES)
        {
            _aboveThresholdPoints.RemoveAt(0);
            _belowThresholdPoints.RemoveAt(0);
        }
    }

    /// <summary>
    /// Resets to the baseline, with the upper bound 40 dB above it, and empties both buffers
    /// together.
    /// </summary>
    public void ResetAmplitudes()
    {
        AmplitudeDbm = (int)Settings.CurrentBaselineDB;
        MinAmplitudeDB = (int)Settings.CurrentBaselineDB;
        MaxAmplitudeDB = (int)Settings.CurrentBaselineDB + 40;

        _aboveThresholdPoints.Clear();
        _belowThresholdPoints.Clear();
    }

    // OnPropertyChanged notifier
    private void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
#endregion Monitored Functions

#region Title Functions

/// <summary>
/// Has no state or behaviour; its constructor does nothing.
/// </summary>
class Title
{
    public Title()
    {
    }
}
#endregion Title Functions 

#pragma warning restore IDE0017 // Simplify object initialization
#pragma warning restore IDE1006 // Naming Styles
