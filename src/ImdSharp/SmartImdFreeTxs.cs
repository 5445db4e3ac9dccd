using FenraLia.Models;

namespace ImdSharp;

/// <summary>
/// Greedy intermod-free transmitter sets in candidate order, in three tiers of stringency. Every
/// picked frequency keeps ulMaxIm3Hz from every other one. Strictest: no third-order product
/// (2f1-f2 or f1+f2-f3) of the picked set falls within ulMaxIm3Hz of a picked frequency.
/// Moderate: the same with two-tone products only. Lenient: two-tone products keep half of it.
/// </summary>
public class SmartImdFreeTxs
{
    public ulong[] RankedStrictestTxs { get; private set; } = Array.Empty<ulong>();
    public ulong[] RankedModerateTxs { get; private set; } = Array.Empty<ulong>();
    public ulong[] RankedLenientTxs { get; private set; } = Array.Empty<ulong>();

    public static SmartImdFreeTxs Calculate(ulong[] candidatesHz, ulong ulMaxIm3Hz)
    {
        long gap = (long)ulMaxIm3Hz;
        List<long> left = candidatesHz.Select(u => (long)u).ToList();
        SortedSet<long> picked = new SortedSet<long>(), twoTone = new SortedSet<long>(), threeTone = new SortedSet<long>();

        return new SmartImdFreeTxs
        {
            RankedStrictestTxs = PickTier(left, picked, twoTone, threeTone, gap, gap),
            RankedModerateTxs = PickTier(left, picked, twoTone, null, gap, gap),
            RankedLenientTxs = PickTier(left, picked, twoTone, null, gap, gap / 2),
        };
    }

    /// <summary>
    /// Picks from the candidates left, checked against the products of all frequencies picked so
    /// far; threeTone null leaves out the three-tone products.
    /// </summary>
    static ulong[] PickTier(List<long> left, SortedSet<long> picked, SortedSet<long> twoTone, SortedSet<long> threeTone, long gap, long imGap)
    {
        List<long> tier = new List<long>();
        foreach (long c in left.ToList())
        {
            if (picked.Count >= Monitored.MAX_MONITORED_ITEMS) break;
            if (IsNear(picked, c, gap) || IsNear(twoTone, c, imGap) || (threeTone != null && IsNear(threeTone, c, imGap))) continue;

            List<long> newTwoTone = new List<long>(), newThreeTone = new List<long>();
            foreach (long a in picked)
            {
                newTwoTone.Add(2 * c - a);
                newTwoTone.Add(2 * a - c);
                if (threeTone == null) continue;
                foreach (long b in picked)
                    if (a < b) newThreeTone.AddRange(new[] { c + a - b, c + b - a, a + b - c });
            }
            if (newTwoTone.Concat(newThreeTone).Any(p => IsNear(picked, p, imGap) || Math.Abs(p - c) < imGap)) continue;

            picked.Add(c);
            twoTone.UnionWith(newTwoTone);
            threeTone?.UnionWith(newThreeTone);
            tier.Add(c);
            left.Remove(c);
        }
        return tier.Select(f => (ulong)f).ToArray();
    }

    /// <summary>True when the set holds a value less than distance from x (x itself at least).</summary>
    static bool IsNear(SortedSet<long> set, long x, long distance)
    {
        long d = Math.Max(distance, 1);
        return set.GetViewBetween(x - d + 1, x + d - 1).Count > 0;
    }
}
