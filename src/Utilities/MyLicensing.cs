/*
 * Decides whether the application may run, either by counting trial launches or by checking a
 * persisted license key against an Amazon S3 bucket through Licensor, and builds the per-OS folder
 * and file paths for the key and for scan data. HandleRegistration sends trial builds to
 * HandleTrialPeriod. Otherwise it reads the local key file, probes connectivity, and checks
 * validity, deactivation and the device serial number. It falls back to a license window whose
 * outcome arrives through AppData.RegistrationStatus. The Compose methods fill the static path
 * fields through ref parameters, and CreateAndStore and Delete compose those paths themselves
 * before touching files. Problems are reported to the user through MyMessageBox dialogs.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Net.NetworkInformation;
using System.Linq.Expressions;
using FenraLia.Views;
using Avalonia;
using Avalonia.Common;
using System.Runtime.InteropServices;
using FenraLia.Models;
using FenraLia.ViewModels;
using Avalonia.Collections;
using Avalonia.Threading;
using SkiaSharp;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore;
using ImdSharp;
using LiveChartsCore.Drawing;
using MessageBox.Avalonia.Enums;
using Avalonia.Controls;

namespace FenraLia.Utilities
{
    public class MyLicensing
    {
        /// <summary>
        /// Shared path state written by the _I compose wrappers; both wrappers overwrite
        /// LicenseKeyFolder, and for the same app name they put the same RTLSDR/&lt;app&gt; folder
        /// there.
        /// </summary>
        public static string LicenseKeyFolder = "";
        public static string Filename_LIC = "";
        public static string Filename_INFO = "";
        public static string Filename_DEBUG = "";
        public static string Filename_LOG = "";
        public static string Filename_SERIALS = "";

        /// <summary>
        /// Scan-data paths filled by ComposeScanDataFolderAndFiles_I; the data file name is built
        /// from Licensor's associated key and serial number as they stand at the moment of
        /// composing.
        /// </summary>
        public static string Filename_Data = "";
        public static string Filename_Settings = "";
        public static string Filename_Stats = "";

        /// <summary>
        /// Runs the whole registration flow without a splash screen and reports the outcome; in
        /// trial mode a failed check exits the process inside HandleRegistration before either
        /// dialog here can appear.
        /// </summary>
        public static async Task OnTestLicense()
        {
            using (Foo rcFalse = await MyLicensing.HandleRegistration(null))
            {
                if (rcFalse.Result)
                {
                    // ShowSimple gives this dialog the Success icon because the message contains
                    // "succeeded".
                    await FenraLia.Utilities.MyMessageBox.ShowSimple("SUCCESS", "Registration succeeded...", 500, 800);
                }
                else if (rcFalse.Result != true)
                {
                    // None of ShowSimple's keywords occur in this text, so the dialog keeps the
                    // Error icon.
                    await FenraLia.Utilities.MyMessageBox.ShowSimple("FAIL", "Registration failed...", 500, 800);
                }
            }
        }



        /// <summary>Handle registration for trial or normal license key</summary>
        public static async Task<Foo> HandleRegistration(SplashScreen splashScreen)
        {
            // Callers receive one of these two instances or the trial result, so Result is the
            // only thing that distinguishes outcomes.
            Foo rcFalse = new Foo();
            rcFalse.Result = false;
            Foo rcTrue = new Foo();
            rcTrue.Result = true;

            Foo rc = rcFalse;

            // Trial builds never reach the license-key checks; a false trial result closes all
            // windows and ends the process with exit code -1, so this branch only ever returns a
            // true result.
            if (FenraLia.Models.AppData.IsTrialVersion)
            {
                // Foo.Dispose has an empty body, so rc can still be returned after the using block
                // ends.
                using (rc = await HandleTrialPeriod(splashScreen))
                {
                    if (false == rc.Result)
                    {
                        FenraLia.Utilities.Support.CloseAllWindows();
                        System.Environment.Exit(-1);
                    }
                }
                return rc;
            }

            // The app name drives the local paths composed by Delete, and the folder name selects
            // where valid keys are looked up on the server.
            string strWhichApp = "IntermodAnalyzer";
            string strLicenseKeyFolder = "intermodanalyzer-keys-v3";
            Avalonia.Common.Licensor.WhichAWSAccount eWhichAccount = Avalonia.Common.Licensor.WhichAWSAccount.LorbeTroAccount;
            bool bCanConnectToInternet = false;
            bool bCanConnectToAmazonS3 = false;

            // S3 is only probed after the internet check passes, so bCanConnectToAmazonS3 can be
            // true only when bCanConnectToInternet is true.
            if (Avalonia.Common.Licensor.CanConnectToInternet())
            {
                bCanConnectToInternet = true;
                bCanConnectToAmazonS3 = await Avalonia.Common.Licensor.CanAccessAmazonS3(eWhichAccount);
            }

            // When the file is missing, strPersistedLicenseKey stays at length zero, so every
            // Length > 6 check below fails and the flow ends at the license window.
            bool bPersisted = File.Exists(FenraLia.Models.AppData.Filename_LIC);

            // The attached device's serial number, compared below with the serial that Licensor
            // associates with the key.
            string strAttachedSerialNumber = Device.SerialNumber;
            string strPersistedLicenseKey = "";

            if (bPersisted)
            {
                strPersistedLicenseKey = "";
                using (StreamReader sr = new StreamReader(FenraLia.Models.AppData.Filename_LIC))
                {
                    // Strips the line ending that CreateAndStore's WriteLine appended, so the key
                    // passed to Licensor carries no trailing CR or LF.
                    String text = sr.ReadToEnd().TrimEnd('\r', '\n').ToString();
                    strPersistedLicenseKey = text.TrimEnd('\r', '\n');
                }
            }


            // CASE 1) persisted license key exists - confirm it if we have Internet and Amazon access
            if (bCanConnectToInternet)
            {
                if (bCanConnectToAmazonS3)
                {
                    // Throughout this method a key of six characters or fewer counts as absent.
                    if (null != strPersistedLicenseKey && strPersistedLicenseKey.Length > 6)
                    {
                        // A false from GetObject means the key was not found in the key folder.
                        // The local key files are removed and the method returns false without
                        // offering the license window.
                        if (false == await Avalonia.Common.Licensor.GetObject(eWhichAccount, strLicenseKeyFolder, strPersistedLicenseKey))
                        {
                            // persisted license key was found to be INVALID
                            Delete(strWhichApp);

                            string str = string.Format("The persisted license key {0} is not valid.", strPersistedLicenseKey);

                            await MyMessageBox.ShowSimple("INVALID LICENSE KEY", str, 500, 800);
                            return rcFalse;
                        }
                    }
                }
            }


            // HANDLE NO INTERNET -- an internet connection is REQUIRED
            if (!bCanConnectToInternet) // CAN'T CONNECT TO INTERNET
            {
                // Registration cannot proceed offline. Even a first-time user with no key file
                // stops here before the license window is shown.
                string str = string.Format("The application needs to register the license key with the license server in the clouds -- however, there is no Internet connection.\n\nPlease connect to the Internet and use your license key to register the application.");

                await MyMessageBox.ShowSimple("NO INTERNET", str, 500, 800);
                return rcFalse;
            }

            // HANDLE NO SERVER -- an internet connection is REQUIRED
            if (!bCanConnectToAmazonS3)     // CAN CONNECT TO INTERNET, BUT CAN'T ACCESS AMAZON
            {
                string str = string.Format("The application needs to register the license key with the license server in the clouds -- however, the Amazon server is not currently available.\n\nPlease check again for access to the Amazon server and use your license key to register the application.");

                await MyMessageBox.ShowSimple("NO SERVER", str, 500, 800);
                return rcFalse;
            }


            // Set when the server reports the key deactivated. This skips the serial check and
            // lets control fall through to the license window, unlike the invalid-key case, which
            // returns at once.
            bool bDeactivated = false;

            // Both connectivity flags are known to be true here, because the two early returns
            // above handle the other cases.
            if (bCanConnectToInternet)
            {
                if (bCanConnectToAmazonS3)
                {
                    if (strPersistedLicenseKey.Length > 6)
                    {
                        if (await Avalonia.Common.Licensor.IsDeactivated(eWhichAccount, strPersistedLicenseKey))
                        {
                            // persisted license key was found to have been DEACTIVATED
                            Delete(strWhichApp);

                            string str = string.Format("The license key {0} has been deactivated.  Registration requires a valid license key.", strPersistedLicenseKey);

                            await MyMessageBox.ShowSimple("DEACTIVATED LICENSE", str, 500, 800);
                            bDeactivated = true;
                        }
                    }
                }
            }


            if (!bDeactivated && bCanConnectToInternet)
            {
                if (bCanConnectToAmazonS3)
                {
                    // The serial comparison needs all three values longer than six characters.
                    // Example: a persisted key with no device attached gives an empty attached
                    // serial, so the key files are deleted and the license window opens.
                    if (strPersistedLicenseKey.Length > 6 && Avalonia.Common.Licensor.AssociatedSerialNumber.Length > 6 && strAttachedSerialNumber.Length > 6)
                    {
                        // A mismatch keeps the key file and, after the dialog, falls through to
                        // the license window.
                        if (!Avalonia.Common.Licensor.AssociatedSerialNumber.Equals(strAttachedSerialNumber))
                        {
                            string str = string.Format("The serial number {0} for the attached device does not match with the license key {1}.  Each license key can be associated with only one PC.", strAttachedSerialNumber, strPersistedLicenseKey);

                            await MyMessageBox.ShowSimple("S/N MISMATCH", str, 500, 800);
                        }
                        else
                        {
                            // this is the first success exit point

                            FenraLia.Models.AppData.RegistrationStatus = 1;

                            // The only path that returns success without user interaction;
                            // RegistrationStatus is set to 1 just before it.
                            return rcTrue;
                        }
                    }
                    else
                    {
                        if (strPersistedLicenseKey.Length > 6)
                        {
                            Delete(strWhichApp);
                        }
                    }
                }
            }


            // The splash screen is hidden so the license window is not covered during the wait
            // below.
            if (null != splashScreen)
            {
                splashScreen.Hide();
            }


            // launch license key window
            LicenseWindow licenseWindowDlg = new LicenseWindow();
            // The window reaches the shared view model and AppData, and setting RegistrationStatus
            // to -1 before Show makes the loop below wait until the window side writes another
            // value.
            licenseWindowDlg.DataContext = FenraLia.Models.AppData.m_LicenseViewModel;
            FenraLia.Models.AppData.m_LicenseWindow = licenseWindowDlg;
            FenraLia.Models.AppData.RegistrationStatus = -1;
            licenseWindowDlg.Show();

            // Polls once per second with no timeout, so the task stays pending while the status is
            // -1. Afterwards only 1 counts as success; any other value, such as 0, gives the false
            // result.
            do
            {
                await Task.Delay(1000);
            } while (-1 == FenraLia.Models.AppData.RegistrationStatus);

            if (1 == FenraLia.Models.AppData.RegistrationStatus)
            {
                return rcTrue;
            }
            else
            {
                return rcFalse;
            }
        }

        /// <summary>
        /// Counts this PC's earlier launches as objects named &lt;serial&gt;.&lt;n&gt; in the trial
        /// folder and records one more object on each allowed launch, up to three. Each failure
        /// path hides the splash screen before its dialog and returns false.
        /// </summary>
        public static async Task<Foo> HandleTrialPeriod(SplashScreen splashScreen)
        {
            Foo rcFalse = new Foo();
            rcFalse.Result = false;
            Foo rcTrue = new Foo();
            rcTrue.Result = true;


            string strSerialFolder = "trial-intermodanalyzer";
            Avalonia.Common.Licensor.WhichAWSAccount eWhichAccount = Avalonia.Common.Licensor.WhichAWSAccount.LorbeTroAccount;
            bool bCanConnectToInternet = false;
            bool bCanConnectToAmazonS3 = false;

            if (Avalonia.Common.Licensor.CanConnectToInternet())
            {
                bCanConnectToInternet = true;
                bCanConnectToAmazonS3 = await Avalonia.Common.Licensor.CanAccessAmazonS3(eWhichAccount);
            }

            string strAttachedSerialNumber = Device.SerialNumber;



            if (!bCanConnectToInternet) // CAN'T CONNECT TO INTERNET
            {
                if (null != splashScreen)
                {
                    splashScreen.Hide();
                }

                string str = string.Format("The application needs to communicate with the trial server in the clouds -- however, there is no Internet connection.\n\nPlease connect to the Internet and try again.");

                await MyMessageBox.ShowSimple("NO INTERNET", str, 500, 800);
                return rcFalse;
            }


            if (!bCanConnectToAmazonS3)     // CAN CONNECT TO INTERNET, BUT CAN'T ACCESS AMAZON
            {
                if (null != splashScreen)
                {
                    splashScreen.Hide();
                }

                string str = string.Format("The application needs to communicate with the license server in the clouds -- however, the server is not currently available.\n\nPlease try again later.");

                await MyMessageBox.ShowSimple("NO SERVER", str, 500, 800);
                return rcFalse;
            }


            // Objects are listed for the attached serial number, and their count is taken as the
            // number of earlier trial launches.
            Avalonia.Common.Licensor.BucketList bucketList = await Avalonia.Common.Licensor.ListBucketContentsAsync(eWhichAccount, strSerialFolder, strAttachedSerialNumber);
            int iCount_Keys = bucketList.contents.Count;

            // Zero, one or two earlier launches let the trial continue; three or more end it.
            if (iCount_Keys >= 3)
            {
                if (null != splashScreen)
                {
                    splashScreen.Hide();
                }

                string str = string.Format("The trial period has ended with 3 launches of the application. {0}\n\nThank you for trying IntermodAnalyzer.",Device.SerialNumber);

                await MyMessageBox.ShowSimple("TRIAL ENDED", str, 500, 800);
                return rcFalse;
            }

            // Example: with two existing objects, iCount_Keys is 2, so the new object is
            // "<serial>.3" and the dialog reports 3 of 3 launches used. The next launch then finds
            // three objects and ends the trial.
            string strExt = (iCount_Keys + 1).ToString();
            string strKey = string.Format("{0}.{1}", strAttachedSerialNumber, strExt);

            await Avalonia.Common.Licensor.CreateObject(eWhichAccount, strSerialFolder, strKey);


            if (null != splashScreen)
            {
                splashScreen.Hide();
            }
            string s = string.Format("The trial period is active -- you have used {0} of 3 available application launches for this PC {1}.\n\nThank you for trying IntermodAnalyzer.", (iCount_Keys+1), Device.SerialNumber);

            await MyMessageBox.ShowSimple("TRIAL ACTIVE", s, 500, 800);
            return rcTrue;
        }


        /// <summary>
        /// Builds the RTLSDR/&lt;app&gt; folder under a root chosen per OS, creates it if it is
        /// missing, and derives the .LIC, .DEBUG, .LOG and .SERIALS paths from the app name. On any
        /// platform other than Windows and OSX, no ref argument is changed.
        /// </summary>
        public static void ComposePersistedLicenseKeyFolderAndFiles(
            string strWhichApp,
            ref string strLicenseKeyFolder,
            ref string strFilename_LIC,
            ref string strFilename_DEBUG,
            ref string strFilename_LOG,
            ref string strFilename_SERIALS)
        {
            if (FenraLia.Models.AppData.OurOperatingSystemType == OSPlatform.Windows)
            {
                // On Windows the machine-wide application data folder is used as the root, so the
                // key file is shared by all users.
                string strRoot = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                strLicenseKeyFolder = strRoot + "\\RTLSDR\\" + strWhichApp;
                if (!Directory.Exists(strLicenseKeyFolder))
                    Directory.CreateDirectory(strLicenseKeyFolder);

                strFilename_LIC = strLicenseKeyFolder + "\\" + strWhichApp + ".LIC";
                strFilename_DEBUG = strLicenseKeyFolder + "\\" + strWhichApp + ".DEBUG";
                strFilename_LOG = strLicenseKeyFolder + "\\" + strWhichApp + ".LOG";
                strFilename_SERIALS = strLicenseKeyFolder + "\\" + strWhichApp + ".SERIALS";
            }
            else if (FenraLia.Models.AppData.OurOperatingSystemType == OSPlatform.OSX)
            {
                string strRoot = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

                // Falls back when the local application data path is null, shorter than five
                // characters or missing: the MyDocuments path with "/Documents" appended becomes
                // the root.
                if (null == strRoot || strRoot.Length < 5 || !Directory.Exists(strRoot))
                    strRoot = System.Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/Documents";

                strLicenseKeyFolder = strRoot + "/RTLSDR/" + strWhichApp;

                if (!Directory.Exists(strLicenseKeyFolder))
                    Directory.CreateDirectory(strLicenseKeyFolder);

                strFilename_LIC = strLicenseKeyFolder + "/" + strWhichApp + ".LIC";
                strFilename_DEBUG = strLicenseKeyFolder + "/" + strWhichApp + ".DEBUG";
                strFilename_LOG = strLicenseKeyFolder + "/" + strWhichApp + ".LOG";
                strFilename_SERIALS = strLicenseKeyFolder + "/" + strWhichApp + ".SERIALS";
            }
        }


        /// <summary>
        /// Uses the same folder as the license files and names the data file
        /// "&lt;AssociatedLicenseKey&gt;.&lt;AssociatedSerialNumber&gt;.DATA.csv", with fixed names
        /// for the settings and stats files.
        /// </summary>
        public static void ComposeScanDataFolderAndFiles(
            string strWhichApp,
            ref string strLicenseKeyFolder,
            ref string strFilename_Data,
            ref string strFilename_SETTINGS,
            ref string strFilename_STATS)
        {
            if (FenraLia.Models.AppData.OurOperatingSystemType == OSPlatform.Windows)
            {
                string strRoot = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                strLicenseKeyFolder = strRoot + "\\RTLSDR\\" + strWhichApp;
                if (!Directory.Exists(strLicenseKeyFolder))
                    Directory.CreateDirectory(strLicenseKeyFolder);

                // Example: key ABC1234 and serial XYZ9876 give ABC1234.XYZ9876.DATA.csv in the
                // license folder.
                strFilename_Data = strLicenseKeyFolder + "\\" + string.Format("{0}.{1}.DATA.csv", Avalonia.Common.Licensor.AssociatedLicenseKey, Avalonia.Common.Licensor.AssociatedSerialNumber);
                strFilename_SETTINGS = strLicenseKeyFolder + "\\__REMOTE.SETTINGS.txt";
                strFilename_STATS = strLicenseKeyFolder + "\\AMAZON_STATS.txt";
            }
            else if (FenraLia.Models.AppData.OurOperatingSystemType == OSPlatform.OSX)
            {
                string strRoot = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

                if (null == strRoot || strRoot.Length < 5 || !Directory.Exists(strRoot))
                    strRoot = System.Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/Documents";

                strLicenseKeyFolder = strRoot + "/RTLSDR/" + strWhichApp;

                if (!Directory.Exists(strLicenseKeyFolder))
                    Directory.CreateDirectory(strLicenseKeyFolder);

                strFilename_Data = strLicenseKeyFolder + "/" + string.Format("{0}.{1}.DATA.csv", Avalonia.Common.Licensor.AssociatedLicenseKey, Avalonia.Common.Licensor.AssociatedSerialNumber);
                strFilename_SETTINGS = strLicenseKeyFolder + "/__REMOTE.SETTINGS.txt";
                strFilename_STATS = strLicenseKeyFolder + "/AMAZON_STATS.txt";
            }
        }


        /// <summary>
        /// Only composes and creates the folder, using the same per-OS roots and fallback as the
        /// two methods above.
        /// </summary>
        public static void ComposeRtlSdrScanDataFolder(string strWhichApp, ref string strScanDataFolder)
        {
            if (FenraLia.Models.AppData.OurOperatingSystemType == OSPlatform.Windows)
            {
                string strRoot = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                strScanDataFolder = strRoot + "\\RTLSDR\\" + strWhichApp;
                if (!Directory.Exists(strScanDataFolder))
                    Directory.CreateDirectory(strScanDataFolder);
            }
            else if (FenraLia.Models.AppData.OurOperatingSystemType == OSPlatform.OSX)
            {
                string strRoot = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                if (null == strRoot || strRoot.Length < 5 || !Directory.Exists(strRoot))
                    strRoot = System.Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/Documents";

                strScanDataFolder = strRoot + "/RTLSDR/" + strWhichApp;
                if (!Directory.Exists(strScanDataFolder))
                    Directory.CreateDirectory(strScanDataFolder);
            }
        }


        /// <summary>
        /// Passes this class's static fields by ref, so the composed paths land in the shared state
        /// that CreateAndStore and Delete read.
        /// </summary>
        public static void ComposePersistedLicenseKeyFolderAndFiles_I(string strWhichApp)
        {
            ComposePersistedLicenseKeyFolderAndFiles(strWhichApp, ref FenraLia.Utilities.MyLicensing.LicenseKeyFolder, ref FenraLia.Utilities.MyLicensing.Filename_LIC, ref FenraLia.Utilities.MyLicensing.Filename_DEBUG, ref FenraLia.Utilities.MyLicensing.Filename_LOG, ref FenraLia.Utilities.MyLicensing.Filename_SERIALS);
        }

        public static void ComposeScanDataFolderAndFiles_I(string strWhichApp)
        {
            ComposeScanDataFolderAndFiles(strWhichApp, ref FenraLia.Utilities.MyLicensing.LicenseKeyFolder, ref FenraLia.Utilities.MyLicensing.Filename_Data, ref FenraLia.Utilities.MyLicensing.Filename_Settings, ref FenraLia.Utilities.MyLicensing.Filename_Stats);
        }



        /// <summary>
        /// Stores the license key in the file "RTLSDR/&lt;product&gt;/&lt;product&gt;.LIC" under the common
        /// application data folder on Windows, or under the local application data folder on OSX.
        /// </summary>
        public static bool CreateAndStore(string strWhichApp, string strLicenseKey)
        {
            // Returns true unless the product code is too short or an exception occurs.
            bool result = true;

            try
            {
                // The app name is stored as the product code and read back for the check; a name
                // under three characters returns false before any file is touched.
                Encryptor.ProductCode = strWhichApp;
                if (Encryptor.ProductCode.Length < 3)
                    return false;


                ComposePersistedLicenseKeyFolderAndFiles_I(strWhichApp);

                if (!Directory.Exists(FenraLia.Utilities.MyLicensing.LicenseKeyFolder))
                    Directory.CreateDirectory(FenraLia.Utilities.MyLicensing.LicenseKeyFolder);


                if (File.Exists(FenraLia.Utilities.MyLicensing.Filename_LIC))
                    File.Delete(FenraLia.Utilities.MyLicensing.Filename_LIC);

                if (File.Exists(FenraLia.Utilities.MyLicensing.Filename_INFO))
                    File.Delete(FenraLia.Utilities.MyLicensing.Filename_INFO);




                // append is false, so the file is overwritten. WriteLine adds the line ending that
                // HandleRegistration trims when reading.
                using (StreamWriter sw = new StreamWriter(FenraLia.Utilities.MyLicensing.Filename_LIC, false))
                {
                    sw.WriteLine(strLicenseKey.ToString());
                }

            }
            catch (Exception e)
            {
                // The caller's file and line are captured here for the log entry. The error
                // dialog's task is not awaited, so false is returned while the dialog may still be
                // open.
                string strMsg = string.Format("ERROR: File:{0}, Line{1}, Message: {2}", FenraLia.Utilities.MyMessageBox.__FILE__(), FenraLia.Utilities.MyMessageBox.__LINE__(), e.Message);
                Avalonia.Common.Logger.Append(strMsg);
                MessageBox.Avalonia.MessageBoxManager.GetMessageBoxStandardWindow(
        "PERSIST ERROR",
        $"{strMsg}",
        ButtonEnum.Ok,
        Icon.None,
        Avalonia.Controls.WindowStartupLocation.CenterScreen).ShowDialog(AppData.m_MainWindow);
                result = false;
            }

            return result;
        }


        /// <summary>
        /// deletes the persisted license key files if present
        /// </summary>
        public static bool Delete(string strWhichApp)
        {
            // Composes the paths first so the static file names match strWhichApp. Files that do
            // not exist are skipped, and only an exception makes the result false.
            bool result = true;

            try
            {
                ComposePersistedLicenseKeyFolderAndFiles_I(strWhichApp);


                if (File.Exists(FenraLia.Utilities.MyLicensing.Filename_LIC))
                    File.Delete(FenraLia.Utilities.MyLicensing.Filename_LIC);

                if (File.Exists(FenraLia.Utilities.MyLicensing.Filename_INFO))
                    File.Delete(FenraLia.Utilities.MyLicensing.Filename_INFO);

                if (File.Exists(FenraLia.Utilities.MyLicensing.Filename_SERIALS))
                    File.Delete(FenraLia.Utilities.MyLicensing.Filename_SERIALS);

                result = true;
            }
            catch (Exception e)
            {
                string strMsg = string.Format("ERROR: File:{0}, Line{1}, Message: {2}", FenraLia.Utilities.MyMessageBox.__FILE__(), FenraLia.Utilities.MyMessageBox.__LINE__(), e.Message);
                Avalonia.Common.Logger.Append(strMsg);
                MessageBox.Avalonia.MessageBoxManager.GetMessageBoxStandardWindow(
        "PERSIST ERROR",
        $"{strMsg}",
        ButtonEnum.Ok,
        Icon.None,
        Avalonia.Controls.WindowStartupLocation.CenterScreen).ShowDialog(AppData.m_MainWindow);
                result = false;
            }

            return result;
        }


        public static class CheckRegistrationStatus
        {
            /// <summary>Beside -1 pending, 0 failed and 1 registered.</summary>
            public const int TRIAL = 2;
        }

        /// <summary>
        /// Result holder returned by the registration methods. Its Dispose body is empty, so the
        /// using blocks around it only scope the variable.
        /// </summary>
        public sealed class Foo : IDisposable
        {
            public bool Result;

            public Foo()
            {
                Result = false;
            }


            public void Dispose()
            {
            }
        }
    }
}
