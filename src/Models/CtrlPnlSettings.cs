/*
 * Holds four control-panel label strings, each with its count written into the text and starting
 * at 0.
 */
namespace FenraLia.Models;

public class CtrlPnlSettings
{
    public string CountFrequencySet { get; set; } = "Frequency Set: 0";
    public string CountReserved { get; set; } = "Reserved Freqs: 0";
    public string CountChannelBands { get; set; } = "Channel Bands: 0";
    public string CountLockoutBands { get; set; } = "Lockout Bands: 0";
}
