/*
 * Keeps the list of single monitored frequencies that the rest of the app reads and updates, seeds
 * it from a built-in table, and saves it to or loads it from a JSON file. The rows live in one
 * static collection shared by every instance and every static method, and constructing an instance
 * resets that collection to the defaults. Saving converts each row to a flat serialization type
 * holding selection, frequency and description and writes indented JSON. Loading deserializes that
 * shape through a helper that refills the shared collection, and the caller then rebuilds the
 * collection from a copy so bindings keep the same object.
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
    /// Instances hold only the scanning flag and its change event; the frequency list itself is
    /// static.
    /// </summary>
    public class MonitoredFrequenciesViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The property has no setter, so bindings always see one collection object. Every reset or
        /// load edits its contents with Clear and Add, which keeps ObservableCollection's change
        /// notifications flowing to bound views.
        /// </summary>
        public static ObservableCollection<MonitoredFrequency> MonitoredFrequencies { get; } = new ObservableCollection<MonitoredFrequency>();

        /// <summary>
        /// Volatile, so a value written on one thread is visible on others without a lock; it does
        /// not make read-then-write sequences atomic.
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
        /// Forty default rows, not sorted by frequency, with values from 470.00 to 583.20 MHz.
        /// Descriptions need not be unique: two rows share the same text, and the last ten all use
        /// the same placeholder.
        /// </summary>
        private static DefaultMonitoredFrequency[] _defaultMonitoredFrequencies =
        {
            new DefaultMonitoredFrequency ( 470.00, "Alma Mix" ),
            new DefaultMonitoredFrequency ( 480.80, "Boris Mix" ),
            new DefaultMonitoredFrequency ( 470.55, "Cyrus Mix" ),
            new DefaultMonitoredFrequency ( 504.15, "Dmitri Mix" ),
            new DefaultMonitoredFrequency ( 568.95, "Emil Mix" ),
            new DefaultMonitoredFrequency ( 471.20, "Bass" ),
            new DefaultMonitoredFrequency ( 507.20, "Felix Electric" ),
            new DefaultMonitoredFrequency ( 567.20, "Gustav" ),
            new DefaultMonitoredFrequency ( 470.15, "Cyrus Acoustic" ),
            new DefaultMonitoredFrequency ( 518.40, "Boris Banjo" ),
            new DefaultMonitoredFrequency ( 473.75, "Cyrus Mandolin" ),
            new DefaultMonitoredFrequency ( 474.00, "Boris Acoustic" ),
            new DefaultMonitoredFrequency ( 581.75, "Felix Acoustic" ),
            new DefaultMonitoredFrequency ( 513.60, "Boris Electric" ),
            new DefaultMonitoredFrequency ( 482.15, "Hilda Mix" ),
            new DefaultMonitoredFrequency ( 502.55, "Cue Mix" ),
            new DefaultMonitoredFrequency ( 513.20, "Ivo Mix" ),
            new DefaultMonitoredFrequency ( 582.15, "Tech Mix" ),
            new DefaultMonitoredFrequency ( 506.00, "Jonas Mix" ),
            new DefaultMonitoredFrequency ( 481.35, "Gustav Mix" ),
            new DefaultMonitoredFrequency ( 514.40, "Klara Headset Spare" ),
            new DefaultMonitoredFrequency ( 572.00, "Klara Handheld" ),
            new DefaultMonitoredFrequency ( 579.20, "IVO Vocal" ),
            new DefaultMonitoredFrequency ( 474.80, "Boris Vocal" ),
            new DefaultMonitoredFrequency ( 506.55, "Lena Vocal" ),
            new DefaultMonitoredFrequency ( 571.35, "Klara Headset Spare" ),
            new DefaultMonitoredFrequency ( 484.95, "Hilda Vocal" ),
            new DefaultMonitoredFrequency ( 503.60, "Klara Headset" ),
            new DefaultMonitoredFrequency ( 567.75, "Spare L3" ),
            new DefaultMonitoredFrequency ( 518.15, "Guest Headset" ),

            new DefaultMonitoredFrequency ( 583.20, "..." ),
            new DefaultMonitoredFrequency ( 572.40, "..." ),

            new DefaultMonitoredFrequency ( 582.00, "..." ),

            new DefaultMonitoredFrequency ( 474.95, "..." ),
            new DefaultMonitoredFrequency ( 513.35, "..." ),
            new DefaultMonitoredFrequency ( 568.55, "..." ),

            new DefaultMonitoredFrequency ( 578.15, "..." ),
            new DefaultMonitoredFrequency ( 570.95, "..." ),
            new DefaultMonitoredFrequency ( 502.80, "..." ),
            new DefaultMonitoredFrequency ( 486.00, "..." ),
        };

        /// <summary>
        /// Clearing first means constructing another instance never doubles the rows. Each table
        /// entry becomes one MonitoredFrequency with its amplitude starting at -130 dBm. Exceptions
        /// are swallowed, so a failure partway through keeps only the rows added before it.
        /// </summary>
        public MonitoredFrequenciesViewModel()
        {
            try
            {
                MonitoredFrequencies.Clear();

                int nNumRows = _defaultMonitoredFrequencies.Length;
                for (int i = 0; i < nNumRows; i++)
                {
                    MonitoredFrequencies.Add(new MonitoredFrequency()
                    {
                        FrequencyMhz = _defaultMonitoredFrequencies[i].FrequencyMhz,
                        Description = _defaultMonitoredFrequencies[i].Description,
                        AmplitudeDbm = -130,
                    });
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Because the list is unsorted, the span comes from the lowest and highest FrequencyMhz
        /// rather than from the first and last rows. With the defaults this is (470.00, 583.20),
        /// even though the last row is 486.00.
        /// </summary>
        public Tuple<double,double> ModeStartStopMhz()
        {
            try
            {
                var listFrequencies = MonitoredFrequencies;

                double dblStart = listFrequencies.Select(monFreq => monFreq.FrequencyMhz).Min();
                double dblStop = listFrequencies.Select(monFreq => monFreq.FrequencyMhz).Max();

                return new Tuple<double, double>(dblStart, dblStop);
            }
            catch (Exception)
            {
                // Min and Max throw on an empty collection, so an empty list, or any other
                // failure, yields a fixed span of 470 to 600 MHz.
                return new Tuple<double, double>(470, 600);
            }
        }

        /// <summary>
        /// Asks each row to clear its own amplitude history while leaving the rows in place; an
        /// exception is reported through Support.MyException with this file and line and is not
        /// rethrown.
        /// </summary>
        public static void ResetHistory()
        {
            try
            {
                int nNumRows = MonitoredFrequencies.Count;
                for (int i = 0; i < nNumRows; i++)
                {
                    MonitoredFrequencies[i].ResetAmplitudes();
                }
            }
            catch (Exception ex)
            {
                Support.MyException( Support.__FILE__(), Support.__LINE__(), ex.Message );
            }
        }

        /// <summary>
        /// Clears the selection flag on every row without touching frequency or description; errors
        /// are reported like those in ResetHistory.
        /// </summary>
        public static void ResetSelected()
        {
            try
            {
                int nNumRows = MonitoredFrequencies.Count;
                for (int i = 0; i < nNumRows; i++)
                {
                    MonitoredFrequencies[i].IsSelected = false;
                }
            }
            catch (Exception ex)
            {
                Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message);
            }
        }

        /// <summary>
        /// Asks for a path, converts each row to the serialization shape and writes indented JSON
        /// there. Amplitudes are not part of that shape, so they are never saved. Any failure along
        /// the way goes to Support.MyException rather than to the caller.
        /// </summary>
        public static async Task SaveMonitoredFrequencies()
        {
            try
            {
                var filter = new FileDialogFilter { Name = "Save Monitored Frequencies" };
                filter.Extensions = new List<string>() { "json" };

                var dlgSaveMonitoredFrequencies = new SaveFileDialog
                {
                    Title = "Save Monitored Frequencies (*.json)",
                    Directory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                    Filters = new List<FileDialogFilter>() { filter },
                    DefaultExtension = "json"
                };

                var strFilePathname = await dlgSaveMonitoredFrequencies.ShowAsync( AppData.m_MainWindow );

                // The dialog returns null when it is cancelled, and in that case no file is
                // touched.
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

                // Rows are converted in collection order, so a reload gives back the same unsorted
                // order the user had.
                List<DefaultMonitoredFrequency.MonitoredFrequency_ForSerialization> listMonitoredFrequencies_Out = new List<DefaultMonitoredFrequency.MonitoredFrequency_ForSerialization>();

                //// do the conversion
                foreach (MonitoredFrequency monFreqItem in MonitoredFrequencies)
                {
                    DefaultMonitoredFrequency.MonitoredFrequency_ForSerialization monFreqItem_ForSerialization = new DefaultMonitoredFrequency.MonitoredFrequency_ForSerialization();

                    monFreqItem_ForSerialization.IsSelected = monFreqItem.IsSelected;
                    monFreqItem_ForSerialization.FrequencyMhz = monFreqItem.FrequencyMhz;
                    monFreqItem_ForSerialization.Description = monFreqItem.Description;

                    listMonitoredFrequencies_Out.Add(monFreqItem_ForSerialization);
                }

                //// write out as json
                string strJson_ForSerialization = JsonSerializer.Serialize( listMonitoredFrequencies_Out, new JsonSerializerOptions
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
        /// Opens a single-file picker and replaces the shared list with the rows read from the
        /// chosen JSON file. Cancelling, an empty selection or a path that no longer exists all
        /// return with the list unchanged. Any exception from the dialog or the load becomes a
        /// message box naming the chosen path.
        /// </summary>
        public static async Task LoadMonitoredFrequencies()
        {
            var filter = new FileDialogFilter { Name = "Load Monitored Frequencies" };
            filter.Extensions = new List<string>() { "json" };

            string strFilePathname = "";

            try
            {
                var dlgLoadMonitoredFrequencies = new OpenFileDialog
                {
                    Title = "Load Monitored Frequencies (*.json)",
                    Directory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                    Filters = new List<FileDialogFilter>() { filter },
                    AllowMultiple = false,
                };

                var strResult = await dlgLoadMonitoredFrequencies.ShowAsync( AppData.m_MainWindow );

                if ( (strResult == null) || (strResult.Length == 0) )
                {
                    return;
                }

                // With AllowMultiple false, only the first entry can be present.
                strFilePathname = strResult[0];

				if (File.Exists( strFilePathname ))
                {
					FileInfo fileInfo = new FileInfo( strFilePathname );

                    // The helper hands back MonitoredFrequencies itself, already refilled, so its
                    // rows are copied here before the shared collection is cleared. Clearing first
                    // would empty the very collection being copied.
                    ObservableCollection<MonitoredFrequency> listNew = new ObservableCollection<MonitoredFrequency>();
                    listNew.Clear();

                    foreach ( MonitoredFrequency monFreq in LoadMonitoredFrequenciesFromFile( fileInfo ) )
                    {
                        listNew.Add( monFreq );
                    }

                    // Refilling from the copy ends with the same rows in the same order, and bound
                    // views keep the same collection object.
                    MonitoredFrequencies.Clear();

                    foreach ( MonitoredFrequency monFreq in listNew )
                    {
						MonitoredFrequencies.Add( monFreq );
                    }

                    return;
                }
            }
            catch (Exception)
            {
                // strFilePathname holds the picked path by now, so the message identifies the file
                // that failed.
                string strMsg = string.Format("ERROR: {0} is not a valid Monitored Frequencies file.", strFilePathname);
                Support.MyMessageBox("INVALID MONITORED FREQUENCIES", strMsg, 500, 800);
            }
        }

        /// <summary>
        /// Reads and deserializes the file, then rebuilds MonitoredFrequencies from the result and
        /// returns that shared collection. The Clear comes after deserialization, so malformed JSON
        /// throws before any row is removed. JSON property names have to match the serialization
        /// shape exactly, because JsonSerializer compares names case-sensitively by default.
        /// </summary>
        protected static ObservableCollection<MonitoredFrequency> LoadMonitoredFrequenciesFromFile(FileInfo fileInfo)
        {
			if ((fileInfo == null) || !fileInfo.Exists)
			{
                return (ObservableCollection<MonitoredFrequency>)Enumerable.Empty<MonitoredFrequency>();
			}

            try
            {
				//// get the data as json
				string strJson_FromFile = File.ReadAllText(fileInfo.FullName);

				//// convert the data form json
                var listMonitoredFrequency_ForSerialization = JsonSerializer.Deserialize<List<DefaultMonitoredFrequency.MonitoredFrequency_ForSerialization>>(strJson_FromFile);

				//// get rid of the old monitored frequencies
				MonitoredFrequencies.Clear();

				//// do the conversion
				foreach ( var item in listMonitoredFrequency_ForSerialization! )
				{
                    // The file supplies only selection, frequency and description; every other
                    // property keeps the value a new MonitoredFrequency starts with.
                    MonitoredFrequency monFreqItem = new MonitoredFrequency();

					monFreqItem.IsSelected = item.IsSelected;
					monFreqItem.FrequencyMhz = item.FrequencyMhz;
					monFreqItem.Description = item.Description;

					MonitoredFrequencies.Add( monFreqItem );
				}

				return MonitoredFrequencies;

			}
			catch
			{
                return (ObservableCollection<MonitoredFrequency>)Enumerable.Empty<MonitoredFrequency>();
            }
		}


	}
}
