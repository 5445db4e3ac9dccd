/*
 * Prepares candidate transmitter frequencies for the intermod calculation and logs the module
 * settings when it loads. PrepCandidates first rejects any channel band that lies wholly inside a
 * lockout band. It then walks the current start-to-stop range in Subscan.ActualStepSizeHz steps. A
 * point is kept when it is inside a channel band and outside every lockout band. The result is
 * stored in aulCandidatesHz, shuffled in place if requested.
 */
using Avalonia.Common;
using FenraLia.Models;

namespace ImdSharp;

/// <summary>
/// PrepCandidates returns only NoError, Internal_Error or
/// Conflict_Between_Channel_Bands_and_LockoutBands.
/// </summary>
public enum ErrorCode
{
    NoError,
    Unknown,
    Internal_Error,
    Prep_Dynamic_Frequencies,
    Conflict_Between_Channel_Bands_and_LockoutBands,
    Conflict_Between_Reserved_Frequencies_and_Lockout_Bands,
    Conflict_Between_Reserved_Frequencies_and_Channel_Bands,
}

public enum ServiceMode { Smart_NoImport, Smart_WithImport }

/// <summary>
/// Prepares the candidate transmitter frequencies: the 25 kHz raster of the current range, kept
/// inside the imported channel bands and outside the lockout bands.
/// </summary>
public class IntermodCalculator
{
    /// <summary>
    /// Imported intermod amplitudes; nothing imports any, so the no-import mode is taken.
    /// </summary>
    public List<double> IMA_AmplitudesDBM { get; } = new List<double>();

    /// <summary>
    /// Empty until PrepCandidates succeeds; each success replaces the whole array, in raster order
    /// or shuffled.
    /// </summary>
    public ulong[] aulCandidatesHz = Array.Empty<ulong>();

    public static void OnLoadModule()
    {
        Logger.Append($"IMD module loaded: {Subscan.ActualStepSizeHz} Hz raster, at most {Monitored.MAX_MONITORED_ITEMS} frequencies");
    }

    public ErrorCode PrepCandidates(bool bUseChannelBands, bool bShuffleCandidates, bool bUseReservedFrequencies, ServiceMode eServiceMode, ref string strCombResponsibility)
    {
        List<double> chLow = Intermod.ChannelBandsList_LowerFreqMHz, chHigh = Intermod.ChannelBandsList_UpperFreqMHz;
        List<double> loLow = Intermod.LockoutBandsList_LowerFreqMHz, loHigh = Intermod.LockoutBandsList_UpperFreqMHz;

        // Only a channel band wholly inside a lockout band is a conflict, and only the first such
        // pair is reported. Channel 450–451 MHz inside lockout 449–452 fails. With lockout
        // 450.5–452 it passes, and the raster loop below drops just the points from 450.5 to 451.
        for (int i = 0; i < chLow.Count; i++)
            for (int j = 0; j < loLow.Count; j++)
                if (loLow[j] <= chLow[i] && chHigh[i] <= loHigh[j])
                {
                    strCombResponsibility = $"Channel band {chLow[i]}-{chHigh[i]} MHz lies within lockout band {loLow[j]}-{loHigh[j]} MHz";
                    return ErrorCode.Conflict_Between_Channel_Bands_and_LockoutBands;
                }

        // On this path aulCandidatesHz keeps its previous contents and strCombResponsibility is
        // left unchanged.
        if (Settings.CurrentStartFreqMHz == null || Settings.CurrentStopFreqMHz == null) return ErrorCode.Internal_Error;
        ulong ulStartHz = (ulong)Math.Round(Settings.CurrentStartFreqMHz.Value * 1e6);
        ulong ulStopHz = (ulong)Math.Round(Settings.CurrentStopFreqMHz.Value * 1e6);
        ulong ulStepHz = (ulong)Subscan.ActualStepSizeHz;

        List<ulong> candidates = new List<ulong>();
        // The stop frequency is inclusive. With start 450 MHz, stop 450.1 MHz and a 25000 Hz step,
        // the loop yields 450.000, 450.025, 450.050, 450.075 and 450.100 MHz.
        for (ulong f = ulStartHz; f <= ulStopHz; f += ulStepHz)
        {
            double dMHz = f / 1e6;
            // With no channel bands every raster point counts as inside one. Band edges are
            // inclusive on both sides.
            bool bInChannelBand = chLow.Count == 0;
            for (int i = 0; i < chLow.Count && !bInChannelBand; i++)
                bInChannelBand = chLow[i] <= dMHz && dMHz <= chHigh[i];
            bool bInLockoutBand = false;
            for (int j = 0; j < loLow.Count && !bInLockoutBand; j++)
                bInLockoutBand = loLow[j] <= dMHz && dMHz <= loHigh[j];
            if (bInChannelBand && !bInLockoutBand) candidates.Add(f);
        }

        aulCandidatesHz = candidates.ToArray();
        // Shuffles the stored array in place, after it has been built.
        if (bShuffleCandidates) Monitored.m_RandomGenerator.Shuffle(aulCandidatesHz);
        return ErrorCode.NoError;
    }
}
