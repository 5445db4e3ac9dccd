// Stand-in for Avalonia.Common.Logger (not served by any registry): appends time-stamped lines
// to LogFilename; with no file name set nothing is written.
namespace Avalonia.Common;

public static class Logger
{
    public static string LogFilename { get; set; } = "";

    public static void Append(string strMessage)
    {
        if (string.IsNullOrEmpty(LogFilename)) return;
        lock (typeof(Logger))
            File.AppendAllText(LogFilename, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {strMessage}{Environment.NewLine}");
    }

    public static void Append(string strFile, int iLine, string strMessage)
        => Append($"File: {strFile}, Line: {iLine}, {strMessage}");
}
