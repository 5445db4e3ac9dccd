using System.Collections.ObjectModel;
using LiveChartsCore;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Painting;
using SkiaSharp;

namespace FenraLia.Models;

/// <summary>
/// The history chart of a monitored row: the last COLS_AMPLITUDES scans as columns, red above
/// the threshold and green below it.
/// </summary>
public static class AmplitudeHistory
{
    public static (ISeries[], Axis[], Axis[]) Create(ObservableCollection<int?> aboveThresholdPoints, ObservableCollection<int?> belowThresholdPoints, int iColumns)
    {
        ISeries[] series =
        {
            new ColumnSeries<int?> { Values = aboveThresholdPoints, Fill = new SolidColorPaint(SKColors.Red), Padding = 0, IsHoverable = false },
            new ColumnSeries<int?> { Values = belowThresholdPoints, Fill = new SolidColorPaint(SKColors.Green), Padding = 0, IsHoverable = false },
        };
        Axis[] xAxes = { new Axis { MinLimit = -0.5, MaxLimit = iColumns - 0.5, IsVisible = false } };
        Axis[] yAxes = { new Axis { MinLimit = 0, MaxLimit = 5, IsVisible = false } };
        return (series, xAxes, yAxes);
    }
}
