/*
 * Reads and writes the CSV files behind the app's frequency planning: a Smart Frequency Set split
 * into Strictest, Moderate and Lenient sections, channel and lockout band lists written as
 * "lower-upper" MHz lines, and spectrum traces written as "MHz,dBm" rows. Each import opens a
 * single-file dialog over the main window, checks the path and size, and parses lines with the
 * invariant culture into shared static lists on Intermod or Monitored. It then asks the shared
 * ControlPanel to regenerate or relabel, and shows the result in a popup. Exports read those
 * lists, or the Chart trace lists, and write numbers with a dot decimal separator, so
 * ImportFrequencySet can read back what ExportFrequencySet writes. The import and export methods
 * wrap their file work in try/catch blocks that report through Support.MyException instead of
 * throwing.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Input.Platform;
using MessageBox.Avalonia;
using MessageBox.Avalonia.DTO;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using FenraLia.Models;
using FenraLia.RTLSDRUtils;
using FenraLia.ViewModels;
using FenraLia.Views;

namespace FenraLia.Utilities
{
    /// <summary>
    /// Holds only static members, so it keeps no state of its own; everything it loads or saves
    /// lives in the static lists of Intermod, Monitored and Chart.
    /// </summary>
    public class Imports
    {
        /// <summary>
        /// Maximum allowable size limit (in Bytes) for any input CSV file.
        /// The largest *.csv files used by an end user are:
        /// ChannelBands:  max concievable size ~= 200 bands * (2+1+2+4) * 2 = 2 KB
        /// LockoutBands:  max concievable size ~= 200 bands * (2+1+2+4) * 2 = 2 KB
        /// SpectrumTrace: max concievable size ~= 10,000 pts * (7+1+4) * 2 =  260 KB
        /// So 400 KB should be far more than enough in any case - and should guard against someone
        /// (acidently or maliciously) trying to open up an overly-large file.
        /// </summary>
        public static Int64 MaxAllowedFileSizeBytes = 400000;

        /// <summary>
        /// Max allowable length (in chars) for one line of any input CSV file.
        /// The longest lines are expected to be:
        /// (7 + 1 + 7) Mhz * 2 = 32
        /// </summary>
        private static int MaxLineLength = 20;


        /// <summary>
        /// Remove the imported Channel Bands and regenerate the frequency set.
        /// </summary>
        /// <returns></returns>
        public static async Task RemoveChannelBands()
        {
            // Any failure, including the cast of the shared control panel, is reported through
            // Support.MyException and the method simply returns.
            try
            {
                // The lower and upper lists are parallel, with index i of each forming one band,
                // so they are always cleared together to keep them aligned.
                Intermod.ChannelBandsList_LowerFreqMHz.Clear();
                Intermod.ChannelBandsList_UpperFreqMHz.Clear();

                // MainViewModel._ourControlPanel is cast to ControlPanel; if it holds another
                // type, the cast throws and the catch below reports it.
                ControlPanel ourControlPanel = (ControlPanel)MainViewModel._ourControlPanel;
                // Labels are refreshed only when OnGenerateFrequencySet reports success with true;
                // on false the cleared lists stay cleared and the labels are left as they were.
                if (ourControlPanel.OnGenerateFrequencySet(false))
                {
                    ourControlPanel.UpdateControlPanelLabels();
                }
            }
            catch (Exception ex) { Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message); }
        }


        /// <summary>
        /// Remove the imported Lockout Bands and regenerate the frequency set.
        /// </summary>
        /// <returns></returns>
        public static async Task RemoveLockoutBands()
        {
            try
            {
                // Same parallel-list rule as the channel bands: both edges go together, so a
                // band's lower and upper edges never drift to different indexes.
                Intermod.LockoutBandsList_LowerFreqMHz.Clear();
                Intermod.LockoutBandsList_UpperFreqMHz.Clear();

                ControlPanel ourControlPanel = (ControlPanel)MainViewModel._ourControlPanel;
                // Regeneration now runs without lockout bands; the labels are refreshed only if it
                // returns true.
                if (ourControlPanel.OnGenerateFrequencySet(false))
                {
                    ourControlPanel.UpdateControlPanelLabels();
                }
            }
            catch (Exception ex) { Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message); }
        }



        /// <summary>
        /// Diagnostic utility for debugging imported data from a *.csv file.
        /// </summary>
        /// <param name="strTitle"></param>
        /// <param name="strMessage"></param>
        public static async void DisplayImportedCsvFile(string strTitle, string strMessage)
        {
            // Because the method is async void, callers cannot await it or catch its exceptions,
            // so any failure of the dialog must be caught here.
            try
            {
                // The popup is capped at 800 px wide and 800 / 2 = 400 px high; the message's
                // first line is a run of spaces followed by a newline, so the imported text starts
                // on the second line.
                int maxPopupHeightPx = 800;
                int maxPopupWidthPx = 800;

                // Message Box popup config:
                var popupOpts = new MessageBoxStandardParams
                {
                    ButtonDefinitions = MessageBox.Avalonia.Enums.ButtonEnum.Ok,
                    ContentTitle = strTitle,
                    ContentMessage = "                                                               " + Environment.NewLine  + strMessage,

                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    CanResize = false,
                    MaxWidth = maxPopupWidthPx,
                    MaxHeight = maxPopupHeightPx / 2,
                    ShowInCenter = true,
                    Topmost = true,
                };

                // Pop up the Message Box:
                await MessageBoxManager
                    .GetMessageBoxStandardWindow(popupOpts)
                    .ShowDialog(AppData.m_MainWindow!);
            }
            catch (Exception ex) { Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message); }
        }


        /// <summary>
        /// Shows the imported frequency values from a user-specified *.csv file
        /// </summary>
        /// <returns></returns>
        public static async Task ImportFrequencySet()
        {
            // Declared outside the try block because it is reused after the catch to build the
            // final popup text.
            string strPopupMessage;

            try
            {
                var filter = new FileDialogFilter();
                filter.Name = "Frequency Set file";
                filter.Extensions = new List<string> { "csv" };
                var dlg = new OpenFileDialog
                {
                    Title = "Import Frequency Set (*.csv)",
                    Directory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                    AllowMultiple = false,
                    Filters = new List<FileDialogFilter> { filter },
                };

                // ShowAsync returns the chosen paths, or null when the dialog is cancelled;
                // AllowMultiple is false, so only res[0] is used.
                var res = await dlg.ShowAsync(AppData.m_MainWindow!);


                // A cancelled dialog returns before anything is cleared, so the current monitored
                // lists stay as they were.
                if (res == null || res.Length == 0)
                {
                    return;
                }
                FileInfo? fi = null;

                // Sanity check that the file size is reasonable:
                string strFilePathname = res[0];
                // If the chosen path no longer exists, parsing is skipped and control falls
                // through to the label update and the popup of the current, unchanged lists.
                if (File.Exists(strFilePathname))
                {
                    fi = new FileInfo(strFilePathname);

                    // Reject the file if it is too large (might be a malicious attempt to import a very large file):
                    if (false == strFilePathname.Contains(".csv"))
                    {
                        // Contains looks for ".csv" anywhere in the full path, not only at its
                        // end; when it is absent the import stops before any list is cleared.
                        string strPopupMessage2 = string.Format("{0} is not a valid *.csv file...", strFilePathname);
                        Support.MyMessageBox("INVALID CSV FILE", strPopupMessage2);
                        return;
                    }
                    // Files larger than MaxAllowedFileSizeBytes (400,000 bytes) are rejected
                    // before they are opened or any list is cleared.
                    if (fi.Length > MaxAllowedFileSizeBytes)
                    {
                        string strPopupMessage2 = string.Format("{0} is not a valid Frequency Set file...", strFilePathname);
                        Support.MyMessageBox("INVALID CSV FILE", strPopupMessage2);
                        return;
                    }

                    //Clear imported list:
                    Monitored.MonitoredFreqsMHz.Clear();
                    // MonitoredFreqsMHz holds every imported value, and each value also goes into
                    // exactly one section list, so all four are cleared together; a later
                    // rejection or parse error leaves only the values read before it.
                    Monitored.StrictestFreqsMHz.Clear();
                    Monitored.ModerateFreqsMHz.Clear();
                    Monitored.LenientFreqsMHz.Clear();

                    // The using declaration disposes the reader at the end of the enclosing if
                    // block, including on each early return.
                    using var reader = new StreamReader(strFilePathname);

                    // for each line of text in the file:
                    bool bFoundHeader = false;
                    // At most one section flag is true at a time; each marker line sets its own
                    // flag and clears the others, and the header line clears all three.
                    bool bSectionStrictest = false;
                    bool bSectionModerate = false;
                    bool bSectionLenient = false;
                    int iCounter_LineId = 0;
                    var line = "";
                    // ReadLineAsync returns null at end of file, which ends the loop; line endings
                    // are stripped from each line.
                    while ((line = await reader.ReadLineAsync()) != null)
                    {
                        // Reject the file if any line is obscenely long...
                        //  (Note: The asterisk multiplication factor is arbitrarily specified in the interest of avoiding the recognition of bad input files at the wrong end.
                        if (line.Length > MaxLineLength * 2)
                        {
                            // The limit here is MaxLineLength * 2 = 40 characters and it applies
                            // to every line, including marker lines such as
                            // ";[Moderate_Stringency]" (22 characters), which would fail the
                            // 20-character band limit.
                            string strPopupMessage2 = string.Format("{0} is not a valid Frequency Set file...", strFilePathname);
                            Support.MyMessageBox("INVALID CSV FILE", strPopupMessage2);
                            return;
                        }

                        iCounter_LineId++;
                        // Markers are matched with Contains and tested before the ';' filter
                        // below, so the ";"-prefixed marker lines that ExportFrequencySet writes
                        // are still recognised.
                        if (line.Contains("[Smart_Frequency_Set]"))
                        {
                            bFoundHeader = true;
                            bSectionStrictest = false;
                            bSectionModerate = false;
                            bSectionLenient = false;
                        }
                        else if (line.Contains("[Strictest_Stringency]"))
                        {
                            bSectionStrictest = true;
                            bSectionModerate = false;
                            bSectionLenient = false;
                        }
                        else if (line.Contains("[Moderate_Stringency]"))
                        {
                            bSectionStrictest = false;
                            bSectionModerate = true;
                            bSectionLenient = false;
                        }
                        else if (line.Contains("[Lenient_Stringency]"))
                        {
                            bSectionStrictest = false;
                            bSectionModerate = false;
                            bSectionLenient = true;
                        }
                        else if (!line.Contains(';') && !line.Contains('\t') && line.Length >= 1)
                        {
                            // Lines containing ';' or a tab, and empty lines, fall through
                            // silently, so ';' marks comment lines. A value line is accepted only
                            // after the header and inside a section. double.Parse with the
                            // invariant culture turns "146.520" into 146.52, and text that is not
                            // a number throws FormatException, which the outer catch reports,
                            // skipping the label update and the popup.
                            if (true == bFoundHeader && true == bSectionStrictest)
                            {
                                string str = line;
                                // The line is parsed once for the combined list and again for the
                                // section list, so both receive the same value.
                                Monitored.MonitoredFreqsMHz.Add(double.Parse(str, CultureInfo.InvariantCulture));
                                Monitored.StrictestFreqsMHz.Add(double.Parse(str, CultureInfo.InvariantCulture));
                            }
                            else if (true == bFoundHeader && true == bSectionModerate)
                            {
                                string str = line;
                                Monitored.MonitoredFreqsMHz.Add(double.Parse(str, CultureInfo.InvariantCulture));
                                Monitored.ModerateFreqsMHz.Add(double.Parse(str, CultureInfo.InvariantCulture));
                            }
                            else if (true == bFoundHeader && true == bSectionLenient)
                            {
                                string str = line;
                                Monitored.MonitoredFreqsMHz.Add(double.Parse(str, CultureInfo.InvariantCulture));
                                Monitored.LenientFreqsMHz.Add(double.Parse(str, CultureInfo.InvariantCulture));
                            }
                            else
                            {
                                // Reached for a value line that comes before the header, or after
                                // the header but before any section marker, since the header
                                // clears all section flags.
                                strPopupMessage = string.Format("{0} is not a valid Smart Frequency Set file...", strFilePathname);
                                Support.MyMessageBox("INVALID SMART FREQUENCY SET", strPopupMessage);
                                return;
                            }

                           
                            // Reject the file if excessive frequencies...
                            //  (Note: The subtraction by 10 is arbitrarily specified in the interest of leaving some headroom below the
                            //      maximum number of monitored items.
                            if (Monitored.MonitoredFreqsMHz.Count > Monitored.MAX_MONITORED_ITEMS - 10)
                            {
                                // The count is checked after the value is added, so the list
                                // already holds the value over the limit when the import stops.
                                // For example, if MAX_MONITORED_ITEMS were 100, the 91st value
                                // would trigger this.
                                strPopupMessage = string.Format("The imported Smart Frequency Set is too large...               ");
                                Support.MyMessageBox("INVALID SMART FREQUENCY SET", strPopupMessage);
                                return;
                            }
                        }
                    }
                }

                // Reached after a complete parse or when the file was missing. Unlike the band
                // imports, no OnGenerateFrequencySet call is made here: the labels are refreshed
                // and SetGenLock(true) is called.
                ControlPanel ourControlPanel = (ControlPanel)MainViewModel._ourControlPanel;
                ourControlPanel.UpdateControlPanelLabels();
                ourControlPanel.SetGenLock(true);
            }
            catch (Exception ex) { Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message); return; }


            // Clear the chart:
            SpectrumChart.ShowEmpty(SpectrumAnalysisView.OurSpectrumChart);


            // Show to the user:
            strPopupMessage = "";
            // ComposeFrequencySetMessage appends to the ref string, which is why it was reset to
            // empty just before; the popup appears only when the try block finished without an
            // early return.
            ComposeFrequencySetMessage(ref strPopupMessage);
            // Awaited, so this method completes only after the user closes the popup, including
            // any clipboard copy chosen there.
            await DisplaySmartFrequencySet(strPopupMessage);

        }


        /// <summary>
        /// Shows the imported band edge values from a user-specified *.csv file
        /// </summary>
        /// <returns></returns>
        public static async Task ImportChannelBands()
        {

            try
            {
                var filter = new FileDialogFilter();
                filter.Name = "Channel Bands file";
                filter.Extensions = new List<string> { "csv" };
                var dlg = new OpenFileDialog
                {
                    Title = "Import Channel Bands (*.csv)",
                    Directory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                    AllowMultiple = false,
                    Filters = new List<FileDialogFilter> { filter },
                };

                var res = await dlg.ShowAsync(AppData.m_MainWindow!);

                // Cancelling returns before the clear on the next lines, so the current channel
                // bands survive a cancelled dialog.
                if (res == null || res.Length == 0)
                {
                    return;
                }
                // The old bands are dropped once a file is chosen; cancelling the dialog keeps them.
                Intermod.ChannelBandsList_LowerFreqMHz.Clear();
                Intermod.ChannelBandsList_UpperFreqMHz.Clear();
                FileInfo? fi = null;

                // Sanity check that the file size is reasonable:
                string strFilePathname = res[0];
                // If the path no longer exists, the lists stay empty and regeneration below runs
                // with no channel bands.
                if (File.Exists(strFilePathname))
                {
                    fi = new FileInfo(strFilePathname);

                    // Reject the file if it is too large (might be a malicious attempt to import a very large file):
                    if (false == strFilePathname.Contains(".csv"))
                    {
                        // Like the other imports, this checks for ".csv" anywhere in the path; the
                        // old bands are already cleared at this point, so the method returns with
                        // no channel bands loaded.
                        string strPopupMessage = string.Format("{0} is not a valid *.csv file...", strFilePathname);
                        Support.MyMessageBox("INVALID CSV FILE", strPopupMessage);
                        return;
                    }
                    // Oversized files are rejected here, after the old bands were cleared and
                    // without regenerating.
                    if (fi.Length > MaxAllowedFileSizeBytes)
                    {
                        string strPopupMessage = string.Format("{0} is not a valid Channel Bands file...", strFilePathname);
                        Support.MyMessageBox("INVALID CSV FILE", strPopupMessage);
                        return;
                    }


                    using var reader = new StreamReader(strFilePathname);

                    // For each line of text in the file:
                    int iCounter_LineId = 0;
                    var line = "";
                    while ((line = await reader.ReadLineAsync()) != null)
                    {
                        // Comment lines containing ';' or a tab, and empty lines, are skipped
                        // before the length check, so they may be any length; the Smart Frequency
                        // Set import checks length first.
                        if (!line.Contains(';') && !line.Contains('\t') && line.Length >= 1)
                        {
                            // Reject the file if any line is obscenely long...
                            if (line.Length > MaxLineLength)
                            {
                                // The limit is MaxLineLength = 20 characters; "146.000-148.000" is
                                // 15 characters and fits.
                                string strPopupMessage = string.Format("{0} is not a valid Channel Bands file...", strFilePathname);
                                Support.MyMessageBox("INVALID CSV FILE", strPopupMessage);
                                return;
                            }

                            iCounter_LineId++;
                            
                            // Splitting on '-' gives the two edges: "146.000-148.000" becomes
                            // ["146.000", "148.000"]. One value gives a single part, and an extra
                            // '-' such as a minus sign gives three or more parts; both are
                            // rejected. Lower-before-upper order is not checked in this method.
                            string[] words = line.Split('-');
                            if (2 == words.Count())
                            {                                
                                Intermod.ChannelBandsList_LowerFreqMHz.Add(double.Parse(words[0], CultureInfo.InvariantCulture));
                                Intermod.ChannelBandsList_UpperFreqMHz.Add(double.Parse(words[1], CultureInfo.InvariantCulture));
                            }
                            else
                            {
                                // Returning here skips regeneration, and bands parsed from earlier
                                // lines stay in the lists.
                                string strPopupMessage = string.Format("{0} is not a valid Channel Bands file...", strFilePathname);
                                Support.MyMessageBox("INVALID CSV FILE", strPopupMessage);
                                return;
                            }
                        }
                    }

                }

                // Reconfigure the UI:
                ControlPanel ourControlPanel = (ControlPanel)MainViewModel._ourControlPanel;
                // Regeneration uses the new bands. If it returns false, the bands are cleared and
                // the method returns before the popup, so a set that failed to generate is not
                // kept.
                if (ourControlPanel.OnGenerateFrequencySet(false))
                {
                    ourControlPanel.UpdateControlPanelLabels();
                }
                else                    
                {
                    // Cleanup on error:
                    Intermod.ChannelBandsList_LowerFreqMHz.Clear();
                    Intermod.ChannelBandsList_UpperFreqMHz.Clear();
                    return;
                }
                
            }
            catch (Exception ex) { Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message); return; }


            // Show to the user:
            try
            {
                string strPopupMessage = "";
                // Counts come from the lower list; the upper list has the same length because
                // every accepted line added to both.
                int iTotalobjects = Intermod.ChannelBandsList_LowerFreqMHz.Count;
                for (int i = 0; i < iTotalobjects; i++)
                {
                    // The "#.000" format drops a zero integer part, so 146 shows as "146.000" but
                    // 0.5 shows as ".500".
                    string strMessage = string.Format("[{0}] {1}-{2} MHz", i,
                        Intermod.ChannelBandsList_LowerFreqMHz[i].ToString("#.000"), Intermod.ChannelBandsList_UpperFreqMHz[i].ToString("#.000"));
                    strPopupMessage = strPopupMessage + strMessage + Environment.NewLine;
                }
                // DisplayImportedCsvFile is async void, so this call returns at once, without
                // waiting for the popup.
                DisplayImportedCsvFile("Channel Bands", strPopupMessage);
            }
            catch (Exception ex) { Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message); }

        }




        /// <summary>
        /// Shows the imported Lockout values from a user-specified *.csv file
        /// </summary>
        /// <returns></returns>
        public static async Task ImportLockoutBands()
        {
            // Declared outside the try block so the display loop after the catch can build the
            // message in it.
            string strPopupMessage;

            try
            {
                var filter = new FileDialogFilter();
                filter.Name = "Lockout Bands file";
                filter.Extensions = new List<string> { "csv" };
                var dlg = new OpenFileDialog
                {
                    Title = "Import Lockout Bands (*.csv)",
                    Directory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                    AllowMultiple = false,
                    Filters = new List<FileDialogFilter> { filter },
                };

                var res = await dlg.ShowAsync(AppData.m_MainWindow!);

                // As with channel bands, a cancelled dialog keeps the existing lockout bands
                // because the clear comes after this check.
                if (res == null || res.Length == 0)
                {
                    return;
                }
                // The old bands are dropped once a file is chosen; cancelling the dialog keeps them.
                Intermod.LockoutBandsList_LowerFreqMHz.Clear();
                Intermod.LockoutBandsList_UpperFreqMHz.Clear();
                FileInfo? fi = null;


                // Sanity check that the file size is reasonable:
                string strFilePathname = res[0];
                // A missing file leaves the lockout lists empty; regeneration still runs below.
                if (File.Exists(strFilePathname))
                {
                    fi = new FileInfo(strFilePathname);

                    // Reject the file if it is too large (might be a malicious attempt to import a very large file):
                    if (false == strFilePathname.Contains(".csv"))
                    {
                        string strPopupMessage2 = string.Format("{0} is not a valid *.csv file...", strFilePathname);
                        Support.MyMessageBox("INVALID CSV FILE", strPopupMessage2);
                        return;
                    }
                    if (fi.Length > MaxAllowedFileSizeBytes)
                    {
                        string strPopupMessage2 = string.Format("{0} is not a valid Lockout Bands file...", strFilePathname);
                        Support.MyMessageBox("INVALID CSV FILE", strPopupMessage2);
                        return;
                    }


                    using var reader = new StreamReader(strFilePathname);

                    // For each line of text in the file:
                    int iCounter_LineId = 0;
                    var line = "";
                    while ((line = await reader.ReadLineAsync()) != null)
                    {
                        // Lines with ';' or a tab, and empty lines, are skipped before the
                        // 20-character length check.
                        if (!line.Contains(';') && !line.Contains('\t') && line.Length >= 1)
                        {
                            // Reject the file if any line is obscenely long...
                            if (line.Length > MaxLineLength)
                            {
                                string strPopupMessage2 = string.Format("{0} is not a valid Lockout Bands file...", strFilePathname);
                                Support.MyMessageBox("INVALID CSV FILE", strPopupMessage2);
                                return;
                            }

                            iCounter_LineId++;
                       
                            // Same "lower-upper" format as channel bands: exactly one '-' is
                            // required, and each side is parsed with the invariant culture.
                            string[] words = line.Split('-');
                            if (2 == words.Count())
                            {                               
                                Intermod.LockoutBandsList_LowerFreqMHz.Add(double.Parse(words[0], CultureInfo.InvariantCulture));
                                Intermod.LockoutBandsList_UpperFreqMHz.Add(double.Parse(words[1], CultureInfo.InvariantCulture));
                            }
                            else
                            {
                                string strPopupMessage2 = string.Format("{0} is not a valid Lockout Bands file...", strFilePathname);
                                Support.MyMessageBox("INVALID CSV FILE", strPopupMessage2);
                                return;
                            }
                        }
                    }

                }

                // Reconfigure the UI:
                ControlPanel ourControlPanel = (ControlPanel)MainViewModel._ourControlPanel;
                // On a false result, the lockout bands just loaded are cleared and the popup is
                // skipped.
                if (ourControlPanel.OnGenerateFrequencySet(false))
                {
                    ourControlPanel.UpdateControlPanelLabels();
                }
                else
                {
                    // Cleanup on error:
                    Intermod.LockoutBandsList_LowerFreqMHz.Clear();
                    Intermod.LockoutBandsList_UpperFreqMHz.Clear();
                    return;
                }

            }
            catch (Exception ex) { Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message); return; }

            // Show to the user:
            strPopupMessage = "";
            // This display section sits outside the try block, so an exception here is not
            // reported through Support.MyException.
            int iTotalobjects = Intermod.LockoutBandsList_LowerFreqMHz.Count;
            for (int i = 0; i < iTotalobjects; i++)
            {
                string strMessage = string.Format("[{0}] {1}-{2} MHz", i,
                    Intermod.LockoutBandsList_LowerFreqMHz[i].ToString("#.000"), Intermod.LockoutBandsList_UpperFreqMHz[i].ToString("#.000"));
                // Each band becomes a line such as "[0] 146.000-148.000 MHz", numbered from zero.
                strPopupMessage  = strPopupMessage + strMessage + Environment.NewLine;
            }
            DisplayImportedCsvFile("Lockout Bands", strPopupMessage);
        }






        /// <summary>
        /// Export Standard and User Monitored frequencies to a csv file
        /// </summary>
        /// <returns></returns>
        public static async Task ExportFrequencySet()
        {
            try
            {
                var filter = new FileDialogFilter();
                filter.Name = "Smart Frequency Set file";
                filter.Extensions = new List<string> { "csv" };
                var dlg = new SaveFileDialog
                {
                    Title = "Export Smart Frequency Set (*.csv)",
                    Directory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                    Filters = new List<FileDialogFilter> { filter },
                };
                // The save dialog returns the chosen path, or null when cancelled, in which case
                // nothing is written.
                string? result = await dlg.ShowAsync(AppData.m_MainWindow!);

                if (result == null)
                {
                    return;
                }
                result = Support.AppendFileExtension(result, ".csv");


                // Preserve the decimal seps used by Invariant culture ("0.5") and convert it to the Regional decimal sep ("0,5 in Sweden")
                CultureInfo currCulture = (CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();
                // The current thread's culture is cloned, its decimal separator is set to ".", and
                // it is installed on the thread, so the later ToString("0.000") writes 146.52 as
                // "146.520" even where the region uses a comma. The change stays on the thread
                // after this method returns.
                currCulture.NumberFormat.NumberDecimalSeparator = ".";
                Thread.CurrentThread.CurrentCulture = currCulture;
                if (false == currCulture.NumberFormat.NumberDecimalSeparator.Equals("."))
                {
                    string strBodyMsg = ("Regional Settings are incorrect for reading CSV files.  The current setting uses commas (,) instead of dots (.) for the frequency values.  Please refer to this link for additional information:" + '\n' + "http://vendor-support.example/faqs/region-decimal/");
                    Support.MyMessageBox("ERROR: DECIMAL SEPARATOR", strBodyMsg);
                    return;
                }


                //Delete previous file if exports
                string strSaveFileNamePath = result;

                // The writer below opens in append mode, so the existing file is deleted first;
                // without this, the new set would be added after the old contents.
                if (File.Exists(strSaveFileNamePath))
                {
                    File.Delete(strSaveFileNamePath);
                }


                using (StreamWriter outputFile = new StreamWriter(strSaveFileNamePath, true)) //Allow Append=true 
                {
                    // The header is always written with a ';' prefix; the import finds it with
                    // Contains before its ';' comment filter.
                    outputFile.WriteLine(";" + "[Smart_Frequency_Set]");

                    // Strictest freq set
                    if (Monitored.StrictestFreqsMHz.Count > 0)
                    {
                        // A section marker is written only when its list has values, so empty
                        // sections are left out of the file entirely.
                        outputFile.WriteLine(";" + "[Strictest_Stringency]");
                        foreach (var entry in Monitored.StrictestFreqsMHz)
                        {
                            // The "0.000" format keeps a leading zero and three decimals, such as
                            // 0.5 giving "0.500", which double.Parse with the invariant culture
                            // reads back as 0.5.
                            string val = entry.ToString("0.000");
                            outputFile.WriteLine(string.Format("{0}", val));
                        }
                    }


                    // Moderate freq set
                    if (Monitored.ModerateFreqsMHz.Count > 0)
                    {
                        outputFile.WriteLine(";" + "[Moderate_Stringency]");
                        foreach (var entry in Monitored.ModerateFreqsMHz)
                        {
                            string val = entry.ToString("0.000");
                            outputFile.WriteLine(string.Format("{0}", val));
                        }
                    }


                    // Lenient freq set
                    if (Monitored.LenientFreqsMHz.Count > 0)
                    {
                        outputFile.WriteLine(";" + "[Lenient_Stringency]");
                        foreach (var entry in Monitored.LenientFreqsMHz)
                        {
                            string val = entry.ToString("0.000");
                            outputFile.WriteLine(string.Format("{0}", val));
                        }
                    }

                }
            }
            catch (Exception ex) { Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message); }


        }


        /// <summary>
        /// Export the last spectrum trace or maxhold to a csv file
        /// </summary>
        /// <returns></returns>
        public static async Task ExportSpectrumTrace(bool bExportMaxhold)
        {
            try
            {
                var filter = new FileDialogFilter();
                filter.Name = "Spectrum Trace file";
                filter.Extensions = new List<string> { "csv" };
                var dlg = new SaveFileDialog
                {
                    Title = "Export Spectrum Trace (*.csv)",
                    Directory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                    Filters = new List<FileDialogFilter> { filter },
                    DefaultExtension = "csv"
                };
                // DefaultExtension is set here as well as passing the path through
                // Support.AppendFileExtension below.
                string? result = await dlg.ShowAsync(AppData.m_MainWindow!);

                if (result == null)
                {
                    return;
                }
                result = Support.AppendFileExtension(result, ".csv");


                // Preserve the decimal seps used by Invariant culture ("0.5") and convert it to the Regional decimal sep ("0,5 in Sweden")
                CultureInfo currCulture = (CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();
                // Same culture switch as ExportFrequencySet, so numbers formatted later on this
                // thread use "." as the decimal separator.
                currCulture.NumberFormat.NumberDecimalSeparator = ".";
                Thread.CurrentThread.CurrentCulture = currCulture;
                if (false == currCulture.NumberFormat.NumberDecimalSeparator.Equals("."))
                {
                    string strBodyMsg = "Regional Settings are incorrect for reading CSV files.  The current setting uses commas (,) instead of dots (.) for the frequency values.  Please refer to this link for additional information:" + '\n' + "http://vendor-support.example/faqs/region-decimal/";
                    Support.MyMessageBox("ERROR: DECIMAL SEPARATOR", strBodyMsg);
                    return;
                }

                //Check data first
                if (Chart.GuiTraceFrequenciesMHz.Count < MyRtlSdr.CONDENSED_SIZE_LORES)
                {
                    // The check uses the count of GuiTraceFrequenciesMHz against
                    // MyRtlSdr.CONDENSED_SIZE_LORES even when the maxhold trace is the one being
                    // exported.
                    string strBodyMsg = "The last spectrum trace is not valid.  It is necessary to acquire at least one spectrum trace before attempting to export a spectrum trace as a *.csv file.";
                    Support.MyMessageBox("ERROR: INVALID SPECTRUM TRACE", strBodyMsg);
                    return;
                }

                //Delete previous file if exports
                string strSaveFileNamePath = result;
                if (File.Exists(strSaveFileNamePath))
                {
                    File.Delete(strSaveFileNamePath);
                }


                //CSV file specified, store in array
                int ROW_SIZE = 14000;
                // The arrays have a fixed capacity of 14,000 points. A longer trace throws
                // IndexOutOfRangeException in the copy loops, which the catch reports, and by then
                // the old file has already been deleted.
                long[] numbers_frequencyHz = new long[ROW_SIZE];
                int[] numbers_amplitudesDbm = new int[ROW_SIZE];
                double[] numbers_amplitudesMicroV = new double[ROW_SIZE];
                int write_ptr = 0;



                // bExportMaxhold chooses between the last GUI trace and the maxhold trace; both
                // copy branches fill the same arrays the same way.
                if (bExportMaxhold == false)
                {
                    // Write frequency to array:
                    foreach (double dfreq_MHz in FenraLia.Models.Chart.GuiTraceFrequenciesMHz)
                    {

                        // Convert Frequency to Hz
                        Int64 i64FrequencyHz = (Int64)(Convert.ToDecimal(dfreq_MHz) * 1000000);

                        // The value passes through decimal, which Convert.ToDecimal rounds to 15
                        // significant digits, so 146.52 MHz becomes 146520000 Hz before the Int64
                        // cast truncates any remaining fraction.
                        numbers_frequencyHz[write_ptr] = i64FrequencyHz;
                        write_ptr++;

                    }

                    // Write amplitude to array
                    write_ptr = 0;
                    foreach (double dAmplitudeDbm in FenraLia.Models.Chart.GuiTraceAmplitudesDBM)
                    {
                        // The cast to int truncates toward zero, so -65.8 dBm is stored as -65.
                        // When this loop ends, write_ptr equals the amplitude count, and that
                        // count becomes the number of rows written.
                        numbers_amplitudesDbm[write_ptr] = (int)(Convert.ToDecimal(dAmplitudeDbm));
                        write_ptr++;
                    }
                }


                else if (bExportMaxhold == true)
                {
                    // Write frequency to array:
                    foreach (double dfreq_MHz in FenraLia.Models.Chart.MaxholdFrequenciesMHz)
                    {
                        // Convert Frequency to Hz
                        Int64 i64FrequencyHz = (Int64)(Convert.ToDecimal(dfreq_MHz) * 1000000);

                        // Frequencies are converted the same way as in the GUI-trace branch;
                        // write_ptr is reset before the amplitude loop, so the amplitude count
                        // decides how many rows are written.
                        numbers_frequencyHz[write_ptr] = i64FrequencyHz;
                        write_ptr++;

                    }

                    // Write amplitude to array
                    write_ptr = 0;
                    foreach (double dAmplitudeDbm in FenraLia.Models.Chart.MaxholdTraceAmplitudesDBM)
                    {
                        // When this loop ends, write_ptr holds the maxhold amplitude count, which
                        // is passed to the writer as iNBuckets.
                        numbers_amplitudesDbm[write_ptr] = (int)(Convert.ToDecimal(dAmplitudeDbm));
                        write_ptr++;
                    }
                }


                // Write out the *.csv file:
                CsvFile_IAS_WriteSpectrumTrace(strSaveFileNamePath, numbers_frequencyHz, numbers_amplitudesDbm, write_ptr);
            }
            catch (Exception ex) { Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message); }

        }




        /// <summary>
        /// Decimal division avoids binary rounding: 146520000 Hz divided by 1,000,000 gives exactly
        /// 146.52 MHz.
        /// </summary>
        public static decimal ConvertHzToMHz(long i64FreqInHz)
        {
            decimal i64FreqInMHz = (Convert.ToDecimal(i64FreqInHz) / 1000000);

            return i64FreqInMHz;
        }



        /// <summary>
        /// Accepts an array of integers for frequency values Hz and an array of integers for amplitude values dBm.
        /// CSV file egs:
        /// 3287920, -65
        /// 3317980, -65
        /// </summary>
        /// <param name="strCsvFilename"></param>
        /// <param name="ai64FrequencyValuesHz"></param>
        /// <param name="aiAmplitudeValues_dBm"></param>
        /// <param name="iNBuckets"></param>
        /// <returns></returns>
        public static bool CsvFile_IAS_WriteSpectrumTrace(string strCsvFilename,
            Int64[] ai64FrequencyValuesHz,
            int[] aiAmplitudeValues_dBm,
            int iNBuckets)
        {
            // Preserve the decimal seps used by Invariant culture ("0.5") and convert it to the Regional decimal sep ("0,5 in Sweden")
            CultureInfo currCulture = (CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();
            // Forces "." as the decimal separator on the current thread, so the MHz values
            // formatted below cannot contain a comma that would collide with the comma between
            // columns.
            currCulture.NumberFormat.NumberDecimalSeparator = ".";
            Thread.CurrentThread.CurrentCulture = currCulture;
            if (false == currCulture.NumberFormat.NumberDecimalSeparator.Equals("."))
            {
                string strBodyMsg = "Regional Settings are incorrect for reading CSV files.  The current setting uses commas (,) instead of dots (.) for the frequency values.  Please refer to this link for additional information:" + '\n' + "http://vendor-support.example/faqs/region-decimal/";
                Avalonia.Common.Logger.Append(string.Format("{1}\n\n{0}", strBodyMsg, "ERROR -- Wrong Decimal Separator [REGION_ERR_1994]"));
                return false;
            }



            try
            {
                // Rows are built in memory and written in one call, so the file is created only
                // after every row has been formatted.
                var csv = new StringBuilder();

                string strNextObject = "";
                // iNBuckets must not exceed the length of either array; a larger count throws, and
                // the catch returns false without writing.
                for (int i = 0; i < iNBuckets; i++)
                {
                    decimal fFrequencyInMHz = ConvertHzToMHz(ai64FrequencyValuesHz[i]);

                    // Each row is "MHz,dBm" with no header line, for example 146520000 Hz and -65
                    // giving "146.52,-65".
                    strNextObject = string.Format("{0},{1}",
                        fFrequencyInMHz, aiAmplitudeValues_dBm[i]);

                    csv.AppendLine(strNextObject);
                }

                // File.WriteAllText creates the file or overwrites an existing one with the full
                // text.
                File.WriteAllText(strCsvFilename, csv.ToString());

            }
            catch (Exception ex)
            {
                // Write and formatting failures are reported and turned into a false return;
                // callers get true only after the file was written.
                Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message);
                return false;
            }

            return true;
        }


        /// <summary>
        /// Shows the Smart Frequency Set upon completion
        /// </summary>
        /// <returns></returns>
        public static async Task DisplaySmartFrequencySet(string strMessage)
        {
            // The popup is capped at 500 px wide and 800 / 2 = 400 px high, with Yes/No buttons
            // where Yes means copying the set to the clipboard.
            int maxPopupHeightPx = 800;
            int maxPopupWidthPx = 500;

            // Message Box popup config:
            var popupOpts = new MessageBoxStandardParams
            {
                ButtonDefinitions = MessageBox.Avalonia.Enums.ButtonEnum.YesNo,
                ContentTitle = "Smart Frequency Set",
                ContentMessage = "Smart Frequency Set  (Press 'Yes' to CopyToClipBoard')      " + Environment.NewLine + strMessage,

                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                CanResize = false,
                MaxWidth = maxPopupWidthPx,
                MaxHeight = maxPopupHeightPx / 2,
                ShowInCenter = true,
                Topmost = true,
            };

            // Pop up the Message Box:
            var response = await MessageBoxManager
                .GetMessageBoxStandardWindow(popupOpts)
                .ShowDialog(AppData.m_MainWindow!);

            // If Copy To ClipBoard = "Yes" is pressed:
            if (response == MessageBox.Avalonia.Enums.ButtonResult.Yes)
            {
                // Only a Yes answer copies; the clipboard text is the title, a blank line, then
                // the same message shown in the popup.
                await TopLevel.GetTopLevel(AppData.m_MainWindow).Clipboard.SetTextAsync("Smart Frequency Set" + Environment.NewLine + Environment.NewLine + strMessage);
            }
        }



        /// <summary>
        /// Combine the imported frequencies for the message box
        /// </summary>
        /// <returns></returns>
        public static void ComposeFrequencySetMessage(ref string strMessage)
        {
            // Numbering restarts at 1 for each section, so every section begins its list at "[1]".
            int num = 0;
            num = 1;
            // Each section heading is always added, even when its list is empty, so the message
            // always shows all three stringency headings.
            strMessage = strMessage + Environment.NewLine + "Strictest Stringency" + Environment.NewLine;
            foreach (var entry in Monitored.StrictestFreqsMHz)
            {
                // Each entry reads like "[1] 146.520 MHz"; the "#.000" format shows a value below
                // 1 without its leading zero, such as ".500".
                string val = string.Format("[{0}] {1} MHz", num++, entry.ToString("#.000"));
                strMessage = strMessage + val + Environment.NewLine;
            }

            num = 1;
            strMessage = strMessage + Environment.NewLine + "Moderate Stringency" + Environment.NewLine;
            foreach (var entry in Monitored.ModerateFreqsMHz)
            {
                // Moderate entries are numbered from 1 again, independent of the Strictest count
                // above.
                string val = string.Format("[{0}] {1} MHz", num++, entry.ToString("#.000"));
                strMessage = strMessage + val + Environment.NewLine;
            }

            num = 1;
            strMessage = strMessage + Environment.NewLine + "Lenient Stringency" + Environment.NewLine;
            foreach (var entry in Monitored.LenientFreqsMHz)
            {
                // Lenient entries follow the same format; the finished text is left in the ref
                // argument for the caller to display.
                string val = string.Format("[{0}] {1} MHz", num++, entry.ToString("#.000"));
                strMessage = strMessage + val + Environment.NewLine;
            }

        }



    }
}
