/*
 * Tracks the selected index and holds default subscan bounds in MHz. Setting the index forces a
 * control panel repaint before raising PropertyChanged. Each constructed instance replaces the
 * static reference, so the static property points to the latest one.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using FenraLia.Utilities;

namespace FenraLia.ViewModels;

public class SpectrumAnalysisViewModel : INotifyPropertyChanged
{
    private volatile int _selectedIndex;
    public static SpectrumAnalysisViewModel? _ourSpectrumAnalysisViewModel { get; set; }

    public static double Subscan_ActualStartMHz { get; set; } = 470.0;
    public static double Subscan_ActualStopMHz { get; set; } = 600.0;
    public static double Subscan_ActualStepMHz { get; set; } = 1.0;

    public int SelectedIndex
    {
        get => _selectedIndex;
        set
        {
            _selectedIndex = value;
            // The repaint runs before bound views are notified of the new index.
            UpdateCharts.ControlPanelForceRepaint();

            OnPropertyChanged(nameof(SelectedIndex));
        }
    }

    public SpectrumAnalysisViewModel()
    {
        _ourSpectrumAnalysisViewModel = this;
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    private void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public Tuple<double, double> ModeStartStopMhz()
    {
        // Always returns (0, 0), whatever the settings.
        return new Tuple<double, double>(0.0, 0.0);
    }
}
