/*
 * Keeps the spectrum chart's trace data in static lists shared by all callers. These cover the
 * current, averaged, max-hold and reference traces, plus previous traces and condensed per-channel
 * values. Each trace is a frequency list with a matching amplitude list, so code pairing them by
 * index needs both lists the same length.
 */
using System.Collections.Generic;

namespace FenraLia.Models;

public class Chart
{
    public static List<double> GuiTraceFrequenciesMHz = new List<double>();
    public static List<double> GuiTraceAmplitudesDBM = new List<double>();

    public static List<double> AveragedFrequenciesMHz = new List<double>();
    public static List<double> AveragedTraceAmplitudesDBM = new List<double>();

    public static List<double> MaxholdFrequenciesMHz = new List<double>();
    public static List<double> MaxholdTraceAmplitudesDBM = new List<double>();

    public static List<double> ReferenceFrequenciesMHz = new List<double>();
    public static List<double> ReferenceTraceAmplitudesDBM = new List<double>();


    // ---------------------------------

    public static int NTraceIterations = 4;  
    /// <summary>
    /// Starts at 0 and runs alongside NTraceIterations, which defaults to 4.
    /// </summary>
    public static int Count_CompletedTraces = 0;

    /// <summary>
    /// Each element is a whole trace's amplitude array, so the list grows by one array per stored
    /// trace.
    /// </summary>
    public static List<double[]> PrevTraces_AmplitudesDBM = new List<double[]>();

    public static List<double>   listAmplitudesDBM_CondensedAveraged = new List<double>();   // an amplitude for each of the condensed ch set elements.
    public static List<double>   listFreqsMHz_CondensedAveraged = new List<double>();

    public static List<double>   listAmplitudesDBM_CondensedCurrent = new List<double>();   // an amplitude for each of the condensed ch set elements.
    public static List<double>   listFreqsMHz_CondensedCurrent = new List<double>();
}
