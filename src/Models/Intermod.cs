/*
 * Stores channel and lockout bands as parallel static lists of lower and upper MHz edges; index i
 * in both lists of a pair together describes one band.
 */
using System.Collections.Generic;

namespace FenraLia.Models;

public class Intermod
{
    public static List<double> ChannelBandsList_LowerFreqMHz = new List<double>();
    public static List<double> ChannelBandsList_UpperFreqMHz = new List<double>();

    public static List<double> LockoutBandsList_LowerFreqMHz = new List<double>();
    public static List<double> LockoutBandsList_UpperFreqMHz = new List<double>();
}
