// Stand-ins for the small members of the Avalonia.Common library (not served by any registry):
// Encryptor.ProductCode, AmazonStats.Filename_STATS and S3Utils' caller-info helpers.
using System.Runtime.CompilerServices;

namespace Avalonia.Common;

public static class Encryptor
{
    public static string ProductCode { get; set; } = "";
}

public static class AmazonStats
{
    public static string Filename_STATS = "";
}

public static class S3Utils
{
    public static string __FILE__([CallerFilePath] string fileName = "") => fileName;

    public static int __LINE__([CallerLineNumber] int lineNumber = 0) => lineNumber;
}
