/*
 * Holds the shared static list of Subscan pieces that make up the displayed scan.
 */
using System.Collections.Generic;

namespace FenraLia.Models;

public class Scan
{
    public static List<Subscan> GuiSubscans = new List<Subscan>();
}
