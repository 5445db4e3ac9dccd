/*
 * Describes the attached receiver through static properties shared by the whole process: identity,
 * frequency limits, correction values, span limits and detection flags. Defaults stand until a
 * caller overwrites them, so 400 to 700 MHz bounds a device that has not been updated. The three
 * Found_ flags start false.
 */
namespace FenraLia.Models;

public class Device
{
    public static string SerialNumber { get; set; } = "N/A";
    public static string RadioModule { get; set; } = "UNKNOWN";
    public static double MinFrequencyMHz { get; set; } = 400.0;
    public static double MaxFrequencyMHz { get; set; } = 700.0;

    public static double CorrectionDB { get; set; } = 0.0;
    public static double DensityYCorrection { get; set; } = 0.0;
    public static double SweepPoints { get; set; } = 0;

    public static string Mode { get; set; } = "UNKNOWN";
    public static double MinSpanMHz { get; set; } = 10.0;
    public static double MaxSpanMHz_HiRes { get; set; } = 300;
    public static double MaxSpanMHz_LoRes { get; set; } = 300;

    public static bool Found_RTLSDR_Receiver { get; set; } = false;
    public static bool Found_RTL2832U_ChipSet { get; set; } = false;
    public static bool Found_RafaelMicroR820T_Tuner { get; set; } = false;
}
