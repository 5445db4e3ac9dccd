/*
 * Builds the window that reports an RTL-SDR connection attempt. The constructor loads the XAML
 * layout and shows the device serial number tagged with the host OS. When the device is not
 * connected, it fills a message block with troubleshooting steps chosen by the first hardware
 * check that fails. Windows messages add a driver-installation step that other platforms omit. A
 * static helper opens a URL with the platform's default handler, and the cancel button handler
 * records a zero connect status before closing this window and every other window.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using FenraLia.Models;
using FenraLia.RTLSDRUtils;
using FenraLia.Utilities;
using FenraLia.ViewModels;

namespace FenraLia.Views;

public class ConnectWindow : Window
{
    internal TextBlock? txtDeviceSerial,
                        txtConnectMessage;
    internal Button? BtnCancel;

    public ConnectWindow()
    {
        // Must run before the FindControl lookups below, because the named text blocks exist only
        // after the XAML has been loaded into this window.
        InitializeComponent();

        var txtSN  = this.FindControl<TextBlock>("txtDeviceSerial");
        var txtMsg = this.FindControl<TextBlock>("txtConnectMessage");

        var isWindows = RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
        var isMacOS   = RuntimeInformation.IsOSPlatform(OSPlatform.OSX);

        //--> When in connect workspace we need to display the serial number output during the NAME command
        string strSN = MyRtlSdr.GetSerialNumber();

        // Any platform that is neither Windows nor macOS is labelled Linux, so the label falls
        // through to "(Linux)" for every other host.
        if(isWindows == true)
            txtSN.Text = $"Device S/N: {strSN} (Windows)"; 
        else if(isMacOS == true)
            txtSN.Text = $"Device S/N: {strSN} (MacOS)";
        else
            txtSN.Text = $"Device S/N: {strSN} (Linux)";

        /*
         * Provide tips for sorting out connection issues
         *
         * 	(1) Check that an RTLSDR USB dongle is securely attached to your PC
         *  (2) Zadig WinUSB software driver not installed correctly
         */

        if (isWindows == true)
        {
            //--> Software NOT installed correctly (no fall back to discern specific problems!)
            if (MyRtlSdr.IsConnected == false)
            {
                // The three hardware checks run from most general to most specific, and the first
                // one that is false sets the message and returns, so later checks never overwrite
                // it. When the device reports connected, none of them run and the message keeps
                // whatever text the layout loaded.
                if (Device.Found_RTLSDR_Receiver == false)
                {
                    txtMsg.Text = $"{"(1) Check that an RTLSDR USB dongle is securely attached to your PC."}" +
                        $"\n\n{"(2) The WinUSB software driver was not properly installed.  When running the setup program for this application " +
                        $"you were prompted to use the Zadig utility (http://zadig.akeo.ie/) to install the WinUSB driver for RTLSDR devices."}";


                    return;
                }

                // Reached only when a receiver was found, so the message adds the chipset
                // requirement as a third tip after the attachment and driver tips.
                if (Device.Found_RTL2832U_ChipSet == false)
                {
                    txtMsg.Text = $"{"(1) Check that an RTLSDR USB dongle is securely attached to your PC."}" +
                        $"\n\n{"(2) The WinUSB software driver was not properly installed.  When running the setup program for this application " +
                        $"you were prompted to use the Zadig utility (http://zadig.akeo.ie/) to install the WinUSB driver for RTLSDR devices."}" +
                        $"\n\n{"(3) The The application requires an RTLSDR receiver using the RealTek RTL2832U ADC chipset."}";


                    return;
                }

                // Reached only when both the receiver and the chipset were found, so a missing
                // tuner is the remaining cause reported.
                if (Device.Found_RafaelMicroR820T_Tuner == false)
                {
                    txtMsg.Text = $"{"(1) Check that an RTLSDR USB dongle is securely attached to your PC."}" +
                        $"\n\n{"(2) The WinUSB software driver was not properly installed.  When running the setup program for this application " +
                        $"you were prompted to use the Zadig utility (http://zadig.akeo.ie/) to install the WinUSB driver for RTLSDR devices."}" +
                        $"\n\n{"(3) The The application requires an RTLSDR receiver using the Rafael Micro R820T tuner."}";


                    return;
                }
            }
        }
        else
        {
            //--> Software NOT installed correctly (no fall back to discern specific problems!)
            if (MyRtlSdr.IsConnected == false)
            {
                // Non-Windows platforms use the same check order but drop the driver tip, so the
                // hardware requirements are numbered (2) instead of (3).
                if (Device.Found_RTLSDR_Receiver == false)
                {
                    txtMsg.Text = $"{"(1) Check that an RTLSDR USB dongle is securely attached to your PC."}" +
                        $"\n\n\n";


                    return;
                }

                if (Device.Found_RTL2832U_ChipSet == false)
                {
                    txtMsg.Text = $"{"(1) Check that an RTLSDR USB dongle is securely attached to your PC."}" +
                        $"\n\n{"(2) The The application requires an RTLSDR receiver using the RealTek RTL2832U ADC chipset."}";

                    return;
                }

                if (Device.Found_RafaelMicroR820T_Tuner == false)
                {
                    // This is the last check, so it needs no return: the constructor ends here
                    // either way.
                    txtMsg.Text = $"{"(1) Check that an RTLSDR USB dongle is securely attached to your PC."}" +
                        $"\n\n{"(2) The The application requires an RTLSDR receiver using the Rafael Micro R820T tuner."}";
                }
            }
        }
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }

    /// <summary>
    /// Opens url with the host's default handler. It uses shell execution on Windows, the xdg-open
    /// command on Linux and the open command on macOS. On any other platform it does nothing.
    /// </summary>
    public static void OpenBrowser(string url)
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            Process.Start("xdg-open", url);
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            Process.Start("open", url);
        }
    }

    public async void btn_OnClick(object sender, RoutedEventArgs e)
    {
        // Buttons are told apart by their Name, so a sender that is not a Button, or that has no
        // name, gives null and matches no branch.
        string? name = (sender as Button)?.Name;

        //--> Cancel the connect workspace and return to the first workspace...
        if (name == "BtnCancel")
        {
            //--> Tells parent to quit!
            AppData.ConnectStatus = 0;
            // ConnectStatus is already 0 when the window closes, so whatever reads it after the
            // close sees the cancelled state.
            this.Close();

            //--> When connecting via the terminal app we need to close all Touchstone windows when cancel function is triggered
            //    Otherwise the output window will remain open in MacOS
            Support.CloseAllWindows();
        }
    }
}
