namespace FenraLia.Models;

/// <summary>
/// The tab order of the main window; FullSpan, FullBand, RangeFrequencies, SingleSweep and
/// Calibrate are the other names the chart modules use for the Spectrum Analysis mode.
/// </summary>
public enum ScanMode
{
    SpectrumAnalysis = 0,
    SmartFreqs = 1,
    MonitoredFreqs = 2,
    MonitoredBands = 3,
    FullSpan = SpectrumAnalysis,
    FullBand = SpectrumAnalysis,
    RangeFrequencies = SpectrumAnalysis,
    SingleSweep = SpectrumAnalysis,
    Calibrate = SpectrumAnalysis,
}

public enum ResolutionMode { HiRes, AutoResolution }

public enum ErrorCodes { None, BadData }

public enum AppState { IsStopped }

public enum ListDataType { AmpDB, FreqMHz }

public enum Stringency { Strictest, Moderate, Lenient, Unknown }
