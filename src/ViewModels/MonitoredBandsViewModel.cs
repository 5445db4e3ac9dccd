/*
 * Keeps the list of monitored frequency bands that the rest of the app reads and updates, seeds it
 * from a built-in table, and saves it to or loads it from a JSON file. The list lives in one
 * static collection, so every instance and every static method work on the same rows. Building a
 * new instance throws away whatever was there and restores the defaults. Saving goes through a
 * save dialog and a flat serialization type that keeps only selection, start, stop and
 * description. Loading reads that shape back through a helper that refills the shared collection,
 * and the caller then rebuilds the collection from a copy.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading.Tasks;

using Avalonia.Controls;
using Avalonia.Media;

using ImdSharp;

using MessageBox.Avalonia;

using FenraLia.Models;
using FenraLia.Utilities;

namespace FenraLia.ViewModels
{
    /// <summary>
    /// Instances carry only the scanning flag and its change event; all band data is static and
    /// shared between instances.
    /// </summary>
    public class MonitoredBandsViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the caller's name when the argument is left out, but
        /// IsScanning passes its name explicitly, so both forms raise the same event.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The property has no setter, so bindings always hold the same collection object. Loads
        /// and resets change its contents in place with Clear and Add rather than replacing it,
        /// which keeps ObservableCollection's change notifications reaching whatever is bound to
        /// it.
        /// </summary>
        public static ObservableCollection<MonitoredBand> MonitoredBands { get; } = new ObservableCollection<MonitoredBand>();

        /// <summary>
        /// Volatile, so a write on one thread is visible to readers on other threads without a
        /// lock; it covers visibility only, not read-then-write sequences.
        /// </summary>
        private volatile bool _isScanning;

        public bool IsScanning
        {
            get { return _isScanning; }
            set
            {
                _isScanning = value;
                OnPropertyChanged("IsScanning");
            }
        }

        /// <summary>
        /// Built-in table of 28 rows: 22 consecutive 6 MHz slots for channels 14 through 35, each
        /// starting where the previous one stops, running from 470 to 602 MHz. Six more rows follow
        /// that repeat the 470-476 range with an empty description.
        /// </summary>
        private static DefaultMonitoredBand[] _defaultMonitoredBands =
        {
            //// Channel 14     470-476
            new DefaultMonitoredBand(470, 476, "DTV Channel 14"),
			        //// Channel 15     476-482
			        new DefaultMonitoredBand(476, 482, "DTV Channel 15"),
			        //// Channel 16     482-488
			        new DefaultMonitoredBand(482, 488, "DTV Channel 16"),
			        //// Channel 17     488-494
			        new DefaultMonitoredBand(488, 494, "DTV Channel 17"),
			        //// Channel 18     494-500
			        new DefaultMonitoredBand(494, 500, "DTV Channel 18"),
			        //// Channel 19     500-506
			        new DefaultMonitoredBand(500, 506, "DTV Channel 19"),
			        //// Channel 20     506-512
			        new DefaultMonitoredBand(506, 512, "DTV Channel 20"),
			        //// Channel 21     512-518
			        new DefaultMonitoredBand(512, 518, "DTV Channel 21"),
			        //// Channel 22     518-524
			        new DefaultMonitoredBand(518, 524, "DTV Channel 22"),
			        //// Channel 23     524-530
			        new DefaultMonitoredBand(524, 530, "DTV Channel 23"),
			        //// Channel 24     530-536
			        new DefaultMonitoredBand(530, 536, "DTV Channel 24"),
			        //// Channel 25     536-542
			        new DefaultMonitoredBand(536, 542, "DTV Channel 25"),
			        //// Channel 26     542-548
			        new DefaultMonitoredBand(542, 548, "DTV Channel 26"),
			        //// Channel 27     548-554
			        new DefaultMonitoredBand(548, 554, "DTV Channel 27"),
			        //// Channel 28     554-560
			        new DefaultMonitoredBand(554, 560, "DTV Channel 28"),
			        //// Channel 29     560-566
			        new DefaultMonitoredBand(560, 566, "DTV Channel 29"),
			        //// Channel 30     566-572
			        new DefaultMonitoredBand(566, 572, "DTV Channel 30"),
			        //// Channel 31     572-578
			        new DefaultMonitoredBand(572, 578, "DTV Channel 31"),
			        //// Channel 32     578-584
			        new DefaultMonitoredBand(578, 584, "DTV Channel 32"),
			        //// Channel 33     584-590
			        new DefaultMonitoredBand(584, 590, "DTV Channel 33"),
			        //// Channel 34     590-596
			        new DefaultMonitoredBand(590, 596, "DTV Channel 34"),
			        //// Channel 35     596-602
			        new DefaultMonitoredBand(596, 602, "DTV Channel 35"),

			        new DefaultMonitoredBand(470, 476, ""),
			        new DefaultMonitoredBand(470, 476, ""),
			        new DefaultMonitoredBand(470, 476, ""),
			        new DefaultMonitoredBand(470, 476, ""),
			        new DefaultMonitoredBand(470, 476, ""),
			        new DefaultMonitoredBand(470, 476, ""),
        };

        /// <summary>
        /// Clearing first means repeated construction never doubles the rows. Each table row then
        /// becomes one MonitoredBand with its amplitude starting at -130 dBm. Any exception is
        /// swallowed, so a failure partway through leaves only the rows added so far.
        /// </summary>
        public MonitoredBandsViewModel()
        {
            try
            {
                MonitoredBands.Clear();

                int nNumRows = _defaultMonitoredBands.Length;
                for (int i = 0; i < nNumRows; i++)
                {
                    MonitoredBands.Add(new MonitoredBand()
                    {
                        StartFrequencyMhz = _defaultMonitoredBands[i].StartFrequencyMhz,
                        StopFrequencyMhz = _defaultMonitoredBands[i].StopFrequencyMhz,
                        Description = _defaultMonitoredBands[i].Description,
                        AmplitudeDbm = -130,
                    });
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Covers the whole list by taking the lowest start and the highest stop across all rows,
        /// so the bands need not be sorted or adjacent. With the defaults this gives (470, 602).
        /// Callers need a non-empty collection, because Min and Max throw InvalidOperationException
        /// on an empty sequence.
        /// </summary>
        public Tuple<double, double> ModeStartStopMhz()
        {
            double dblStart = MonitoredBands.Select(monBand => monBand.StartFrequencyMhz).Min();
            double dblStop = MonitoredBands.Select(monBand => monBand.StopFrequencyMhz).Max();

            return new Tuple<double, double>(dblStart, dblStop);
        }

        /// <summary>
        /// Asks every row to clear its own amplitude history while the rows themselves stay in
        /// place. Any exception is reported through Support.MyException with this file and line
        /// rather than rethrown.
        /// </summary>
        public static void ResetHistory()
        {
            try
            {
                int nNumRows = MonitoredBands.Count;
                for (int i = 0; i < nNumRows; i++)
                {
                    MonitoredBands[i].ResetAmplitudes();
                }
            }
            catch (Exception ex)
            {
                Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message);
            }
        }

        /// <summary>
        /// Clears the selection flag on every row and leaves frequencies and descriptions as they
        /// are; errors are reported the same way as in ResetHistory.
        /// </summary>
        public static void ResetSelected()
        {
            try
            {
                int nNumRows = MonitoredBands.Count;
                for (int i = 0; i < nNumRows; i++)
                {
                    MonitoredBands[i].IsSelected = false;
                }
            }
            catch (Exception ex)
            {
                Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message);
            }
        }
        /// <summary>
        /// Asks for a target path, converts each row to the serialization shape and writes the
        /// result as indented JSON. Amplitude values are not part of that shape, so they are never
        /// saved. Dialog, file and serializer failures all go to Support.MyException instead of
        /// reaching the caller.
        /// </summary>
        public static async Task SaveMonitoredBands()
        {
            try
            {
                var filter = new FileDialogFilter { Name = "Save Monitored Bands" };
                filter.Extensions = new List<string>() { "json" };

                var dlgSaveMonitoredBands = new SaveFileDialog
                {
                    Title = "Save Monitored Bands (*.json)",
                    Directory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                    Filters = new List<FileDialogFilter>() { filter },
                    DefaultExtension = "json"
                };

                var strFilePathname = await dlgSaveMonitoredBands.ShowAsync(AppData.m_MainWindow);

                // A null result means the dialog was cancelled, and nothing is written.
                if (strFilePathname == null)
                {
                    return;
                }

				//// Add the .json extension, if not already there.
                strFilePathname = Support.AppendFileExtension(strFilePathname, ".json");

                //// Delete the file if it already exists.
                if (File.Exists(strFilePathname))
                {
                    File.Delete(strFilePathname);
                }

                // Rows are converted in collection order, so a later load restores the bands in
                // the same order they had when saved.
                List<DefaultMonitoredBand.MonitoredBand_ForSerialization> listMonitoredBands_Out = new List<DefaultMonitoredBand.MonitoredBand_ForSerialization>();

                //// do the conversion
                foreach (MonitoredBand monBandItem in MonitoredBands)
                {
                    DefaultMonitoredBand.MonitoredBand_ForSerialization monBandItem_ForSerialization = new DefaultMonitoredBand.MonitoredBand_ForSerialization();

                    monBandItem_ForSerialization.IsSelected = monBandItem.IsSelected;
                    monBandItem_ForSerialization.StartMhz = monBandItem.StartFrequencyMhz;
                    monBandItem_ForSerialization.StopMhz = monBandItem.StopFrequencyMhz;
                    monBandItem_ForSerialization.Description = monBandItem.Description;

                    listMonitoredBands_Out.Add(monBandItem_ForSerialization);
                }

                //// write out as json
                string strJson_ForSerialization = JsonSerializer.Serialize(listMonitoredBands_Out, new JsonSerializerOptions
                {
                    WriteIndented = true,
                });

				File.WriteAllText(strFilePathname, strJson_ForSerialization);
            }
            catch (Exception ex)
            {
                Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message);
            }
        }

        /// <summary>
        /// Lets the user pick one JSON file and replaces the shared list with its rows. Cancelling
        /// or an empty selection returns with the list unchanged, and so does a picked path that no
        /// longer exists. An exception while showing the dialog or reading the file becomes a
        /// message box naming the chosen path instead of propagating.
        /// </summary>
        public static async Task LoadMonitoredBands()
        {
            var filter = new FileDialogFilter { Name = "Load Monitored Bands" };
            filter.Extensions = new List<string>() { "json" };

            string strFilePathname = "";

            try
            {
                var dlgLoadMonitoredBands = new OpenFileDialog
                {
                    Title = "Load Monitored Bands (*.json)",
                    Directory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                    Filters = new List<FileDialogFilter>() { filter },
                    AllowMultiple = false,
                };

                var strResult = await dlgLoadMonitoredBands.ShowAsync(AppData.m_MainWindow);

                if ((strResult == null) || (strResult.Length == 0))
                {
                    return;
                }

                // AllowMultiple is false, so only the first entry can be present.
                strFilePathname = strResult[0];

                if (File.Exists(strFilePathname))
                {
                    FileInfo fileInfo = new FileInfo(strFilePathname);

                    // The helper returns the shared collection itself after refilling it, so its
                    // rows are copied into this separate list first. Clearing MonitoredBands
                    // before copying would leave nothing to copy.
                    ObservableCollection<MonitoredBand> listNew = new ObservableCollection<MonitoredBand>();
                    listNew.Clear();

                    foreach (MonitoredBand monBand in LoadMonitoredBandsFromFile(fileInfo))
                    {
                        listNew.Add(monBand);
                    }

                    // Clearing and refilling from the copy ends with the same rows in the same
                    // order, while bindings keep the same collection object.
                    MonitoredBands.Clear();

                    foreach (MonitoredBand monBand in listNew)
                    {
                        MonitoredBands.Add(monBand);
                    }

                    return;
                }
            }
            catch (Exception)
            {
                // By this point strFilePathname holds the picked path, so the message names the
                // file that failed.
                string strMsg = string.Format("ERROR: {0} is not a valid Monitored Bands file.", strFilePathname);
                Support.MyMessageBox("INVALID MONITORED BANDS", strMsg, 500, 800);
            }
        }

        /// <summary>
        /// Reads the file, deserializes it into the serialization shape, rebuilds MonitoredBands
        /// from it and returns that shared collection. Deserialization runs before the Clear, so
        /// text that isn't valid JSON throws first and leaves the current rows untouched. JSON
        /// property names must match the saved shape exactly, because JsonSerializer matches names
        /// case-sensitively by default.
        /// </summary>
        protected static ObservableCollection<MonitoredBand> LoadMonitoredBandsFromFile(FileInfo fileInfo)
        {
            if ((fileInfo == null) || !fileInfo.Exists)
            {
                return (ObservableCollection<MonitoredBand>)Enumerable.Empty<MonitoredBand>();
            }

            try
            {
                //// get the data as json
                string strJson_FromFile = File.ReadAllText(fileInfo.FullName);

                //// convert the data form json
                var listMonitoredBand_ForSerialization = JsonSerializer.Deserialize<List<DefaultMonitoredBand.MonitoredBand_ForSerialization>>(strJson_FromFile);

                //// get rid of the old monitored frequencies
                MonitoredBands.Clear();

                //// do the conversion
                foreach (var item in listMonitoredBand_ForSerialization!)
                {
                    // Only selection, start, stop and description come from the file; every other
                    // property keeps the value a new MonitoredBand starts with.
                    MonitoredBand monBandItem = new MonitoredBand();

                    monBandItem.IsSelected = item.IsSelected;
                    monBandItem.StartFrequencyMhz = item.StartMhz;
                    monBandItem.StopFrequencyMhz = item.StopMhz;
                    monBandItem.Description = item.Description;

                    MonitoredBands.Add(monBandItem);
                }

                return MonitoredBands;
            }
            catch
            {
                return (ObservableCollection<MonitoredBand>)Enumerable.Empty<MonitoredBand>();
            }
        }
    }
}
