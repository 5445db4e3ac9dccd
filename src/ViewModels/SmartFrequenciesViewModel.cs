/*
 * Builds and holds one static list of SmartFrequency rows, shared by every instance, from
 * Monitored.MonitoredFreqsMHz. PopulateFreqsOnly empties and rebuilds that list, skipping
 * stringency groups whose box is unchecked and colouring each row by group. ResetHistory clears
 * each row's amplitude history, and ModeStartStopMhz reports the lowest and highest frequency in
 * the list. Creating a new instance empties the shared list, so any rows it held are lost.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Threading;
using FenraLia.Models;
using FenraLia.Utilities;
using FenraLia.Views;

namespace FenraLia.ViewModels;

public class SmartFrequenciesViewModel : INotifyPropertyChanged
{
    public int ThresholdDbm => -80;

    private const int MinAmpDbm = -120; // DBm
    private const int MaxAmpDbm = 0; // DBm

    /// <summary>
    /// Volatile so a read on one thread sees the latest value written on another.
    /// </summary>
    private volatile bool _isScanning;

    public static ObservableCollection<SmartFrequency> SmartFrequencies { get; } = new();

    public SmartFrequenciesViewModel()
    {
        try
        {
            // The collection is static, so this clears the rows seen by every instance and every
            // bound view.
            SmartFrequencies.Clear();
            ResetHistory();
        }
        catch (Exception)
        {
            // ignored
        }
    }

    /// <summary>
    /// reset the monitored frequencies amplitude history so it doesn't bleed into the next set of visualiztion data
    /// </summary>
    public static void ResetHistory()
    {
        try
        {
            // The count is read once. If rows are removed during the loop, indexing throws, and
            // the handler below reports it.
            for (int e = SmartFrequencies.Count
                 , x = 0
                 ; x < e
                 ; x++)
            {
                SmartFrequencies[x].ResetAmplitudes();
            }
        }
        catch (Exception e)
        {
            Support.MyException(Support.__FILE__(), Support.__LINE__(), e.Message);
        }
    }
    
    public event PropertyChangedEventHandler? PropertyChanged;

    private void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public bool IsScanning
    {
        get => _isScanning;
        set
        {
            _isScanning = value;
            OnPropertyChanged(nameof(IsScanning));
        }
    }

    public Tuple<double, double> ModeStartStopMhz()
    {
        // Min and Max throw InvalidOperationException when the list is empty. For rows at 470.5
        // and 512.0 MHz this returns (470.5, 512.0).
        double e1 = (from monFreq in SmartFrequencies
            select monFreq.FrequencyMhz).Min();
        double results = (from monFreq in SmartFrequencies
            select monFreq.FrequencyMhz).Max();
        Tuple<double, double> tuple = new(e1, results);
        return tuple;
    }

    public static int PopulateFreqsOnly(bool bIsStrictestChecked
        , bool bIsModerateChecked
        , bool bIsLenientChecked
        , bool bClearAllRows = true)
    {
        var e = 0;
        try
        {
            // Clearing first means each call reflects only the current checkbox state. For
            // example, a Moderate frequency with its box checked becomes one DodgerBlue row.
            SmartFrequencies.Clear();
            for (int e1 = Monitored.MonitoredFreqsMHz.Count
                 , x = 0
                 ; x < e1
                 ; x++)
            {
                // The stringency group is looked up from the frequency's string form.
                Stringency stringencyType = Support.GetStringency(Monitored.MonitoredFreqsMHz[x].ToString());
                // Light green is the colour for any stringency not matched below. A stringency whose
                // box is unchecked adds no row.
                var foreColor = (ImmutableSolidColorBrush)Brushes.LightGreen;
                switch (stringencyType)
                {
                    case Stringency.Strictest:
                        if (!bIsStrictestChecked) continue;
                        foreColor = (ImmutableSolidColorBrush)Brushes.Orange;
                        break;
                    case Stringency.Moderate:
                        if (!bIsModerateChecked) continue;
                        foreColor = (ImmutableSolidColorBrush)Brushes.DodgerBlue;
                        break;
                    case Stringency.Lenient:
                        if (!bIsLenientChecked) continue;
                        foreColor = (ImmutableSolidColorBrush)Brushes.LightGreen;
                        break;
                }

                SmartFrequency newItem = new SmartFrequency()
                {
                    FrequencyMhz = Monitored.MonitoredFreqsMHz[x],
                    ForeColor = foreColor
                };
                SmartFrequencies.Add(newItem);
            }
        }
        catch (Exception e1)
        {
            Support.MyException(Support.__FILE__(), Support.__LINE__(), e1.Message);
        }

        return e;
    }
}
