/*
 * Shows the running version and, on request, downloads an XML file, reads its version element and
 * displays the newest version. Every button click goes to btn_OnClick, which switches on the
 * sender's Name. Two buttons set AppData.VersionStatus to 0 and close the window, and one of them
 * first opens the download page through OpenBrowser. The check button runs CheckLatestVersion off
 * the UI thread and writes its result into the latest-version text block. Errors while reading are
 * logged and shown in a dialog over the main window.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Xml; 
using Avalonia;
using Avalonia.Common;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Threading;
using MessageBox.Avalonia;
using MessageBox.Avalonia.Enums;
using FenraLia.Models;
using FenraLia.Utilities;
using FenraLia.ViewModels;

namespace FenraLia.Views
{
    public class VersionWindow : Window
    {
        public VersionWindow()
        {
            InitializeComponent();
            var currentVersion = this.FindControl<TextBlock>("CurrentVersionTextBlock");
            currentVersion.Text = AppData.VersionNumber;
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        /// <summary>
        /// Picks the launcher by OS: shell execution on Windows, xdg-open on Linux, open on macOS;
        /// on any other platform nothing happens.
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
            var _progressBar = this.FindControl<ProgressBar>("progressBar");
            var _txtLatest = this.FindControl<TextBlock>("LatestVersionTextBlock");
            var _btnCheck = this.FindControl<Button>("BtnCheck");
            // Dispatch uses the Name set in the XAML, so renaming a button there drops its case,
            // and a sender that is not a Button throws here.
            switch ((sender as Button).Name)
            {
                case "btnLatestLink":
                    OpenBrowser("https://downloads.example/Downloads/Software.htm");
                    AppData.VersionStatus = 0;
                    Close();
                    break;
                case "BtnCancel":
                    AppData.VersionStatus = 0;
                    Close();
                    break;
                case "BtnCheck":
                    {
                        _progressBar.IsVisible = true;
                        // ConfigureAwait(true) keeps the continuation on the UI thread, which the
                        // control updates below need; the fixed 3000 ms delay keeps the progress
                        // bar visible before the request starts.
                        await Task.Delay(3000).ConfigureAwait(true);
                        var _latestversion = await CheckLatestVersion();
                        if (!string.IsNullOrEmpty(_latestversion))
                        {
                            _txtLatest.Text = _latestversion;
                        }
                        else
                        {
                            // CheckLatestVersion yields an empty string whenever no version was
                            // found, so a failed check shows 0.0.0.0.
                            _txtLatest.Text = "0.0.0.0";
                        }

                        // The button stays disabled afterwards, so each window allows one check.
                        _btnCheck.IsEnabled = false;
                        _progressBar.IsVisible = false;
                        break;
                    }
            }
        }

        public static async Task<string> CheckLatestVersion()
        {
            var strLatestVersion = "";
            try
            {
                // The lambda's return value is discarded; the result comes only from
                // strLatestVersion, which the lambda sets just when it finds a version, so every
                // other path yields the initial empty string.
                await Task.Run(() =>
                {
                    using var wc = new WebClient();
                    var xmlStr = "";
                    try
                    {
                        try
                        {
                            xmlStr = wc.DownloadString("https://downloads.example/IntermodAnalyzer-Version.xml");
                        }
                        catch (Exception)
                        {
                            return "";
                        }
                        using (var srt = new StringReader(xmlStr))
                        {
                            using var rdrt = XmlReader.Create(srt);
                            // MoveToContent skips the declaration and whitespace to the root
                            // element, which must be named theapp or nothing is read.
                            rdrt.MoveToContent();
                            if (rdrt.NodeType == XmlNodeType.Element && rdrt.Name == "theapp")
                            {
                                var element = "";
                                while (rdrt.Read())
                                {
                                    if (rdrt.NodeType == XmlNodeType.Element)
                                    {
                                        element = rdrt.Name;
                                    }
                                    else
                                    {
                                        if ((rdrt.NodeType == XmlNodeType.Text) && (rdrt.HasValue))
                                        {
                                            if (element == "version")
                                            {
                                                // Parsing through Version normalizes the text, so
                                                // 1.02.3 becomes 1.2.3; malformed text throws and
                                                // lands in the catch below.
                                                strLatestVersion = new Version(rdrt.Value).ToString();
                                                return strLatestVersion;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        return null;
                    }
                    catch (Exception ex)
                    {
                        var msg = $"ERROR: File:{S3Utils.__FILE__()}, Line{S3Utils.__LINE__()}, Message: {ex.Message}\n\nNot accessible due to invalid file permissions...";
                        Logger.Append(msg);
                        // The task runs off the UI thread, so the dialog is created on it.
                        Dispatcher.UIThread.Post(() => MessageBoxManager.GetMessageBoxStandardWindow("VERSION ERROR", msg, ButtonEnum.Ok, MessageBox.Avalonia.Enums.Icon.None, WindowStartupLocation.CenterScreen).ShowDialog(AppData.m_MainWindow));
                        return null;
                    }
                }).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                // Only exceptions thrown outside the inner handler reach here; they are reported
                // through Support instead of a dialog.
                var msg = $"ERROR: File:{S3Utils.__FILE__()}, Line{S3Utils.__LINE__()}, Message: {ex.Message}\n\nNot accessible due to invalid file permissions...";
                Support.MyException(Support.__FILE__(), Support.__LINE__(), msg);
                return strLatestVersion;
            }

            return strLatestVersion;
        }
    }
}
