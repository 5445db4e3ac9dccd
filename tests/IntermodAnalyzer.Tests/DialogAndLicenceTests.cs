/*
 * Drives the app's dialogs, the diagnostic logging prompt, the trial and licence windows and the
 * log upload, using helpers imported from TestApp. Each test calls Start, triggers a flow, answers
 * or reads the dialog it raises by title, and waits on the returned task. Static settings a test
 * changes are put back at its end so later tests see their defaults. The upload test runs a
 * pyftpdlib server on a free loopback port and checks the file that arrives in its served folder.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Avalonia.Common;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using FenraLia.Models;
using FenraLia.Utilities;
using FenraLia.ViewModels;
using FenraLia.Views;
using Xunit;
using static IntermodAnalyzer.Tests.TestApp;

namespace IntermodAnalyzer.Tests;

public class DialogAndLicenceTests
{
    [AvaloniaFact]
    public void Yes_no_box_returns_only_the_yes_answer()
    {
        Start();
        Task<bool> yes = MyMessageBox.ShowSimpleYesNo("QUESTION", "Proceed?");
        Answer("Proceed?", "Yes");
        Wait(yes);
        Assert.True(yes.Result);

        Task<bool> no = MyMessageBox.ShowSimpleYesNo("QUESTION", "Proceed?");
        Answer("Proceed?", "No");
        Wait(no);
        Assert.False(no.Result);

        Task<bool> closed = MyMessageBox.ShowSimpleYesNo("QUESTION", "Proceed?");
        // Closing the window without pressing either button must still finish the task, and with
        // false, just as No does.
        FindWindow("Proceed?").Close();
        Wait(closed);
        Assert.False(closed.Result);
    }

    [AvaloniaFact]
    public void Diagnostic_logging_is_enabled_only_on_yes()
    {
        Start();
        MainViewModel.OurMainViewModel.DiagnosticLogging();
        Answer("Do you wish to enable diagnostic data logging?", "No");
        Assert.False(Settings.EnableDiagnosticDataLogging);
        MainViewModel.OurMainViewModel.DiagnosticLogging();
        Answer("Do you wish to enable diagnostic data logging?", "Yes");
        Assert.True(Settings.EnableDiagnosticDataLogging);
        // Put back because Settings is static and shared with the other tests.
        Settings.EnableDiagnosticDataLogging = false;
    }

    [AvaloniaFact]
    public void Trial_is_ended_and_a_well_formed_licence_key_is_refused()
    {
        Start();
        Task<MyLicensing.Foo> trial = MyLicensing.HandleTrialPeriod(null);
        // With a null argument the trial check reports the launch limit, and once the dialog is
        // answered the returned Foo's Result is false.
        Assert.Contains("The trial period has ended with 3 launches", Answer("TRIAL ENDED"));
        Wait(trial);
        Assert.False(trial.Result.Result);

        // Clearing the trial flag lets HandleRegistration open the licence window.
        AppData.IsTrialVersion = false;
        Task<MyLicensing.Foo> registration = MyLicensing.HandleRegistration(null);
        Assert.True(Pump(() => AppData.m_LicenseWindow?.IsVisible == true));
        LicenseWindow licence = AppData.m_LicenseWindow;
        TextBox email = licence.FindControl<TextBox>("txtEmail"), key = licence.FindControl<TextBox>("txtLicenseKey");

        email.Text = "not an address";
        Click(licence, "BtnSubmit");
        Assert.Contains("is not a valid eMail address", Answer("INVALID EMAIL"));

        email.Text = "tester@example.com";
        key.Text = "INTERMOD-1";
        Click(licence, "BtnSubmit");
        // "INTERMOD-1" fails the key format check, while the next key passes it and is refused
        // only as not valid, so the two messages differ.
        Assert.Contains("'INTERMOD-1' is not a valid license key", Answer("INVALID LICENSE KEY"));

        key.Text = "INTERMOD-ABC123";
        Click(licence, "BtnSubmit");
        Assert.Contains("The license key INTERMOD-ABC123 is not valid", Answer("INVALID LICENSE KEY"));
        // A condition that never holds makes Pump run for its whole timeout, so any late change to
        // the status can show before the checks below.
        Pump(() => false, 1500);
        Assert.Equal(-1, AppData.RegistrationStatus);
        // The registration task is still pending while the window is open, so the window is closed
        // here.
        Assert.False(registration.IsCompleted);
        licence.Close();
    }

    [AvaloniaFact]
    public void Log_is_uploaded_through_support_to_the_ftp_server_on_this_machine()
    {
        Start();
        string served = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(served, "logfiles"));
        // Binding to port 0 lets the system choose a free port, which is read back and released so
        // the FTP server can take it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        using Process server = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"-m pyftpdlib -i 127.0.0.1 -p {port} -w -d {served}") { RedirectStandardError = true, RedirectStandardOutput = true });
        try
        {
            string host = $"127.0.0.1:{port}";
            Task<bool> found = null;
            // Each pass starts a probe if none is running. A probe that ends false is dropped by
            // setting found to null, which also makes the comparison false, so the next pass
            // starts a new probe until one succeeds or 10000 runs out.
            Assert.True(Pump(() => (found ??= MyFTP.IsValidHostname(host, "logfiles")).IsCompleted && (found.Result || (found = null) != null), 10000));
            Settings.Hostname_Logfile_IsAvailable = found.Result;
            MyFTP.MY_FTP_HOSTNAME = host;

            AppData.Filename_LOG = Logger.LogFilename = Path.Combine(served, "IntermodAnalyzer.LOG");
            // ScanModeChanged writes a log line, which gives the log file content to upload.
            MainViewModel.OurMainViewModel.ScanModeChanged();
            Wait(Support.UploadLogfileToFtpServer("GOOD"));

            // The uploaded file takes the name passed to UploadLogfileToFtpServer, "GOOD", with
            // "-.log" added, inside the logfiles folder.
            string uploaded = Path.Combine(served, "logfiles", "GOOD-.log");
            Assert.True(File.Exists(uploaded));
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3} ScanModeChanged", File.ReadAllText(uploaded));
        }
        finally
        {
            Logger.LogFilename = AppData.Filename_LOG = "";
            Settings.Hostname_Logfile_IsAvailable = false;
            server.Kill();
        }
    }
}
