using System.Diagnostics;
using System.Runtime.InteropServices;

namespace FenraLia.Utilities
{
    public class RtlSdr
    {
        /// <summary>
        /// Opens a terminal window of the platform it runs on, where the RTL-SDR tools can be
        /// installed and tried.
        /// </summary>
        public static void TestOpenTerminal()
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                Process.Start(new ProcessStartInfo("cmd.exe") { UseShellExecute = true });
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                Process.Start("open", "-a Terminal");
            else
                Process.Start("x-terminal-emulator");
        }
    }
}
