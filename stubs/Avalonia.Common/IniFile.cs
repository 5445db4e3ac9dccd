// Stand-in for Avalonia.Common.IniFile (not served by any registry): reads key=value lines.
namespace Avalonia.Common;

public class IniFile
{
    public string FullPathname { get; set; } = "";

    /// <summary>The trimmed value of the first "key=value" line, "" when the key is absent.</summary>
    public string ReadValue(string strKey)
    {
        foreach (string line in File.ReadAllLines(FullPathname))
        {
            int i = line.IndexOf('=');
            if (i > 0 && line.Substring(0, i).Trim() == strKey)
                return line.Substring(i + 1).Trim();
        }
        return "";
    }
}
