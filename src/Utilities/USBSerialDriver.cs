/*
 * Finds the serial port or the installed driver for a USB-to-UART bridge device on Windows and
 * macOS. Each check first asks GetOperatingSystemType which platform is running. On Windows it
 * then reads fixed keys under HKEY_LOCAL_MACHINE. On macOS it starts a command-line tool (ls or
 * ioreg) and scans that tool's standard output line by line. Results come back through a ref
 * string that is written only when the method returns true, so callers should read it only after a
 * true result. Every exception is passed with source file, line and message to Support.MyException
 * and turned into false.
 */
using Avalonia;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.AccessControl;
namespace FenraLia.Utilities
{
    /// <summary>
    /// Static-only helper with no fields, so its methods share no state and can be called in any
    /// order.
    /// </summary>
    public class USBSerialDriver   //SiLabs CP2102N USB UART Bridge 
    {
        /// <summary>
        /// Returns Windows or OSX when the runtime reports that platform and null on any other, so
        /// callers comparing against either value get false there and fall through to their final
        /// return false.
        /// </summary>
        public static OSPlatform? GetOperatingSystemType()
        {
            OSPlatform? currentOs = null;

            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                currentOs = OSPlatform.Windows;
            }

            if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                currentOs = OSPlatform.OSX;
            }
            return (currentOs);
        }
        /// <summary>
        /// Reports whether the bridge is present as a serial port now and, if so, writes its device
        /// path or port name into strPortName.
        /// </summary>
        public static bool CheckLoadedSerialDrivers(ref string strPortName)
        {
            try
            {
                if (GetOperatingSystemType() == OSPlatform.Windows)
                {
                    const string strSubRegKey = @"SYSTEM\CurrentControlSet\Enum\USB\VID_10C4&PID_EA60";

                    using var regUsbSixPortAdapter = Registry.LocalMachine.OpenSubKey(strSubRegKey, RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.QueryValues | RegistryRights.EnumerateSubKeys);

                    const string strSubRegKey2 = @"HARDWARE\DEVICEMAP";
                    using RegistryKey? regDeviceMap = Registry.LocalMachine.OpenSubKey(strSubRegKey2, RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.QueryValues | RegistryRights.EnumerateSubKeys);
                    if (regDeviceMap == null)
                    {
                        return (false);
                    }
                    using RegistryKey? regSerialComm = regDeviceMap.OpenSubKey("SERIALCOMM", RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.QueryValues | RegistryRights.EnumerateSubKeys);
                    // Without DEVICEMAP or its SERIALCOMM subkey there is no list of registered
                    // ports to search, so both cases return false.
                    if (regSerialComm == null)
                    {
                        return (false);
                    }

                    try
                    {
                        // Only the value named \Device\Silabser0 is read; its data, converted to
                        // text, becomes the port name, and no other value in the key is looked at.
                        var serial0 = regSerialComm.GetValue("\\Device\\Silabser0");
                        if (serial0 != null)
                        {
                            strPortName = serial0.ToString();
                            return true;
                        }
                    }
                    catch (SecurityException ex)
                    {
                        Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message);
                        return (false);
                    }
                    catch (Exception ex)
                    {
                        Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message);
                        return (false);
                    }
                    // Reached when that value is absent from SERIALCOMM.
                    return (false);
                }

                if (GetOperatingSystemType() == OSPlatform.OSX)
                {
                    int deviceCount = 0;
                    int slabDeviceCount = 0;
                    // Fallback suffix, used only if a matching line is counted but not parsed, as
                    // when the match starts at column 0.
                    string strHexPortName = "0001";
                    // Lists /dev in long format; each output line ends with the entry name, which
                    // the loop below searches.
                    var proc = Process.Start(new ProcessStartInfo
                    {
                        FileName = "ls",
                        Arguments = "-al /dev",
                        RedirectStandardOutput = true,
                        UseShellExecute = false,
                        CreateNoWindow = true,
                        WindowStyle = ProcessWindowStyle.Hidden
                    });
                    // Reads until ls closes its output or a usable match is found; a null process
                    // from Process.Start skips the loop entirely.
                    while (proc != null && !proc.StandardOutput.EndOfStream)
                    {
                        var line = proc.StandardOutput.ReadLine();
                        if (line != null && line.Contains("cu.usbserial-"))
                        {
                            deviceCount++;
                            int startIndex = line.IndexOf("cu.usbserial-");
                            if (startIndex <= 0)
                                continue;
                            // 13 is the length of "cu.usbserial-", so for a line ending in
                            // cu.usbserial-1420 the substring is "1420" and the path built below
                            // is /dev/cu.usbserial-1420.
                            strHexPortName = line.Substring(startIndex + 13);
                            // Only the first parsed match is used.
                            break;
                        }
                        if (line != null && line.Contains("cu.SLAB_USBtoUART"))
                        {
                            slabDeviceCount++;
                        }
                    }
                    proc?.WaitForExit();
                    if (deviceCount > 0)
                    {
                        strPortName = $"/dev/cu.usbserial-{strHexPortName}";
                        return (true);
                    }
                    return (false);
                }
            }
            catch (Exception ex)
            {
                Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message);
                return (false);
            }
            return (false);
        }
        /// <summary>
        /// Reports whether a driver for the bridge is installed and writes a name for it into
        /// strDriverName: the device FriendlyName on Windows, the driver extension name on macOS.
        /// </summary>
        public static bool CheckInstalledSerialDrivers(ref string strDriverName)
        {
            try
            {
                int deviceCount = 0;
                if (GetOperatingSystemType() == OSPlatform.Windows)
                {
                    const string strSubRegKey = @"SYSTEM\CurrentControlSet\Enum\USB\VID_10C4&PID_EA60";

                    using var regUsbSixPortAdapter = Registry.LocalMachine.OpenSubKey(strSubRegKey, RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.QueryValues | RegistryRights.EnumerateSubKeys);
                    // No key for this device means there is no recorded instance to inspect.
                    if (regUsbSixPortAdapter == null)
                    {
                        return (false);
                    }

                    // Each subkey is one recorded instance of the device; the first one with a
                    // FriendlyName and a Device Parameters subkey decides the result.
                    foreach (string subKeyName in regUsbSixPortAdapter.GetSubKeyNames())
                    {
                        try
                        {
                            using var value = regUsbSixPortAdapter.OpenSubKey(subKeyName, RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.QueryValues | RegistryRights.EnumerateSubKeys);
                            if (value != null)
                            {
                                var portNameObject = value.GetValue("FriendlyName");
                                if (portNameObject != null)
                                {
                                    using var subKey = value.OpenSubKey("Device Parameters", RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.QueryValues);
                                    if (subKey != null)
                                    {
                                        // PortName must exist here: if it is absent, ToString on
                                        // null throws and the catch below returns false.
                                        subKey.GetValue("PortName").ToString();
                                        strDriverName = portNameObject.ToString();
                                        return (true);
                                    }
                                }
                            }
                        }
                        catch (SecurityException ex)
                        {
                            // An exception in any one instance ends the whole search with false
                            // instead of moving on to the next subkey.
                            Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message);
                            return (false);
                        }
                        catch (Exception ex)
                        {
                            Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message);
                            return (false);
                        }
                    }
                    return (false);
                }

                if (GetOperatingSystemType() == OSPlatform.OSX)
                {
                    // Lists installed system driver extensions; any line naming the serial
                    // driver's .dext bundle counts as installed.
                    var proc = Process.Start(new ProcessStartInfo
                    {
                        FileName = "ls",
                        Arguments = "-l /System/Library/DriverExtensions",
                        RedirectStandardOutput = true,
                        UseShellExecute = false,
                        CreateNoWindow = true,
                        WindowStyle = ProcessWindowStyle.Hidden
                    });
                    while (proc != null && !proc.StandardOutput.EndOfStream)
                    {
                        var line = proc.StandardOutput.ReadLine();
                        if (line != null && line.Contains("com.apple.DriverKit-AppleUSBSLCOM.dext"))
                        {
                            deviceCount++;
                        }
                    }
                    proc?.WaitForExit();
                    // With no match on macOS, control falls through to the final return false.
                    if (deviceCount > 0)
                    {
                        strDriverName = "com.apple.DriverKit-AppleUSBSLCOM.dext";
                        return (true);
                    }
                }
            }
            catch (Exception ex)
            {
                Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message);
                return (false);
            }
            return (false);
        }

        /// <summary>
        /// Asks the I/O registry for the serial driver's base name and suffix and builds
        /// /dev/cu.&lt;base&gt;-&lt;suffix&gt;; on platforms other than macOS it does nothing and
        /// returns false.
        /// </summary>
        public static bool MacOS_GetPortName(ref string strPortName)
        {
            try
            {
                string strBaseName = "";
                string strSuffix = "";
                char[] delimiters = { '=', '"' };   //Token Delimiters
                if (GetOperatingSystemType() == OSPlatform.OSX)
                {
                    var proc = Process.Start(new ProcessStartInfo
                    {
                        FileName = "ioreg",
                        Arguments = "-rc AppleUSBSLCOM",
                        RedirectStandardOutput = true,
                        UseShellExecute = false,
                        CreateNoWindow = true,
                        WindowStyle = ProcessWindowStyle.Hidden
                    });
                    while (proc != null && !proc.StandardOutput.EndOfStream)
                    {
                        var line = proc.StandardOutput.ReadLine();
                        if (line != null && line.Contains("IOTTYBaseName"))
                        {
                            // For an indented line such as "IOTTYBaseName" = "abc", splitting on =
                            // and the quote gives six tokens: the indent, the key, two single
                            // spaces, abc, and an empty tail, so index 4 holds the value.
                            string[] tokens = line.Split(delimiters);
                            // Lines with any other token count, such as values that themselves
                            // contain = or a quote, are ignored.
                            if (6 == tokens.Length)
                            {
                                // Later matching lines overwrite earlier ones, so when several
                                // entries are listed the last base name and the last suffix win.
                                strBaseName = tokens[4];
                                strBaseName.Trim();
                            }
                            continue;
                        }
                        if (line != null && line.Contains("IOTTYSuffix"))
                        {
                            string[] tokens = line.Split(delimiters);
                            if (6 == tokens.Length)
                            {
                                strSuffix = tokens[4];
                                strSuffix.Trim();
                            }
                            continue;
                        }
                    }
                    proc?.WaitForExit();
                    // Both parts need at least two characters; a part that never matched keeps its
                    // empty starting value and fails here.
                    if (strBaseName.Length < 2 || strSuffix.Length < 2)
                    {
                        return (false);
                    }

                    // For base name abc and suffix 12 this gives /dev/cu.abc-12.
                    strPortName = $"/dev/cu.{strBaseName}-{strSuffix}";
                    return (true);
                }

            }

            catch (Exception ex)
            {
                Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message);
                return (false);
            }
            return (false);
        }
    }
}
