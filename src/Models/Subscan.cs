using System.Collections.Generic;

namespace FenraLia.Models;

public class Subscan
{
    public List<double> FrequenciesMHz = new List<double>();
    public List<double> AmplitudesDBM = new List<double>();
    public ulong ulStartFreqHz;
    public ulong ulStopFreqHz;
    /// <summary>
    /// idxStart and idxStop give where this subscan's points sit in the full trace arrays.
    /// </summary>
    public int idxStart; // the array idx where this subscan should be placed
    public int idxStop;   // the array idx where this subscan should be placed

    public static int UI_DELAY_MSEC = 5;
    /// <summary>
    /// Static, so one step size applies to every subscan at once.
    /// </summary>
    public static double ActualStepSizeHz { get; set; } = 25000;
    /// <summary>
    /// Starts at zero and is not derived from ActualStepSizeHz here; 25000 Hz would be 0.025 MHz.
    /// </summary>
    public static double ActualStepSizeMHz { get; set; } = 0.0;
    public static double Autoscale_MaxY = -10;
    /// <summary>
    /// Autoscale and default bounds both start at -50 to -10 dBm, so the chart looks the same until
    /// autoscaling changes them.
    /// </summary>
    public static double Autoscale_MinY = -50;
    public static bool ApplyAutoscaling = false;
    public static double Defaultscale_MaxY = -10;
    public static double Defaultscale_MinY = -50;
    public static bool Subscans_Have_Completed = false;
}
