/*
 * Wraps MessageBox.Avalonia dialogs owned by AppData.m_MainWindow and supplies the caller-file and
 * caller-line helpers used in error text. ShowSimple picks its icon from the message text.
 * ShowSimpleYesNo maps the pressed button to a bool, and ShowWithExit closes the main window after
 * OK. ShowWithException and ShowCouldNotConnect only format text and pass it to ShowSimple.
 * Exceptions inside the dialog methods are logged and followed by Debugger.Break instead of being
 * rethrown.
 */
using System;
using System.Runtime.CompilerServices;
using MessageBox.Avalonia.DTO;
using MessageBox.Avalonia.Enums;

namespace FenraLia.Utilities
{
    public class MyMessageBox
    {

        // see https://learn.microsoft.com/en-us/dotnet/api/system.runtime.compilerservices.callerlinenumberattribute?view=net-7.0
        public static int __LINE__([System.Runtime.CompilerServices.CallerLineNumber] int lineNumber = 0)
        {
            // With the argument omitted, the compiler passes the caller's source line, so
            // __LINE__() yields the line it is written on.
            return lineNumber;
        }

        // see https://learn.microsoft.com/en-us/dotnet/api/system.runtime.compilerservices.callerfilepathattribute?view=net-7.0
        public static string __FILE__([System.Runtime.CompilerServices.CallerFilePath] string fileName = "")
        {
            // With the argument omitted, the compiler passes the caller's source file path as it
            // was at compile time.
            return fileName;
        }




        /// <summary>
        /// Shows an OK dialog and completes once it is closed.
        /// </summary>
        public static async System.Threading.Tasks.Task ShowSimple(string strTitle, string strMessage, int maxWidth = 500, int maxHeight = 800)
        {
            // Every dialog here is owned by the main window, so without one this method only logs,
            // breaks and returns without showing the message.
            if (null == FenraLia.Models.AppData.m_MainWindow)
            {
                Avalonia.Common.Logger.Append(string.Format("*** INTERNAL ERROR: {0}", nameof(MyMessageBox)));
                System.Diagnostics.Debugger.Break();
                return;
            }

            try
            {
                Icon eIcon = Icon.Error;

                // Matching is case-sensitive and looks only at the message, never the title.
                // Example: "Registration succeeded..." matches only "succeeded" and gets Success,
                // while "Registration failed..." matches nothing and keeps Error.
                if (strMessage.Contains("SUCCESS"))
                    eIcon = Icon.Success;
                else if (strMessage.Contains("TRIAL"))
                    eIcon = Icon.Info;
                else if (strMessage.Contains("succeeded"))
                {
                    eIcon = Icon.Success;
                }

                // MaxHeight is half of maxHeight with integer division. Example: the default 800
                // gives 400, and ShowCouldNotConnect's 1300 gives 650.
                var messageBoxStandardWindow = MessageBox.Avalonia.MessageBoxManager.GetMessageBoxStandardWindow(new MessageBoxStandardParams
                {
                    ButtonDefinitions = ButtonEnum.Ok,
                    ContentTitle = strTitle,
                    ContentMessage = strMessage,
                    Icon = eIcon,
                    WindowStartupLocation = Avalonia.Controls.WindowStartupLocation.CenterOwner,
                    CanResize = false,
                    MaxWidth = maxWidth,
                    MaxHeight = maxHeight / 2,
                    SizeToContent = Avalonia.Controls.SizeToContent.WidthAndHeight,
                    ShowInCenter = true,
                    Topmost = true,
                    ContentHeader = strTitle
                });

                if (null != messageBoxStandardWindow)
                {
                    await messageBoxStandardWindow.ShowDialog(FenraLia.Models.AppData.m_MainWindow);
                }
            }
            catch (Exception e)
            {
                Avalonia.Common.Logger.Append(string.Format("*** INTERNAL ERROR: {0}", e.Message));
                System.Diagnostics.Debugger.Break();
            }

            return;
        }


        /// <summary>
        /// Returns true only when Yes is pressed. No, closing the window, a missing main window or
        /// an exception all give false. Unlike ShowSimple, this method builds the dialog before
        /// checking for the main window.
        /// </summary>
        public static async System.Threading.Tasks.Task<bool> ShowSimpleYesNo(string strTitle, string strMessage, int maxWidth = 500, int maxHeight = 800)
        {
            try
            {
                var messageBoxStandardWindow = MessageBox.Avalonia.MessageBoxManager.GetMessageBoxStandardWindow(new MessageBoxStandardParams
                {
                    ButtonDefinitions = ButtonEnum.YesNo,
                    ContentTitle = strTitle,
                    ContentMessage = strMessage,
                    Icon = MessageBox.Avalonia.Enums.Icon.Question,
                    WindowStartupLocation = Avalonia.Controls.WindowStartupLocation.CenterOwner,
                    CanResize = false,
                    MaxWidth = maxWidth,
                    MaxHeight = maxHeight / 2,
                    SizeToContent = Avalonia.Controls.SizeToContent.WidthAndHeight,
                    ShowInCenter = true,
                    Topmost = true,
                    ContentHeader = strTitle
                });


                if (null == FenraLia.Models.AppData.m_MainWindow)
                {
                    Avalonia.Common.Logger.Append(string.Format("*** INTERNAL ERROR: {0}", nameof(MyMessageBox)));
                    System.Diagnostics.Debugger.Break();
                    return false;
                }


                var result = await messageBoxStandardWindow.ShowDialog(FenraLia.Models.AppData.m_MainWindow);

                if (result == ButtonResult.Yes)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                Avalonia.Common.Logger.Append(string.Format("*** INTERNAL ERROR: {0}", e.Message));
                System.Diagnostics.Debugger.Break();
                return false;
            }

            return false;
        }


        /// <summary>
        /// Uses the Error icon regardless of the text, and after OK closes the main window if one
        /// is set.
        /// </summary>
        public static async System.Threading.Tasks.Task ShowWithExit(string strTitle, string strMessage, int maxWidth = 500, int maxHeight = 800)
        {
            try
            {
                var messageBoxStandardWindow = MessageBox.Avalonia.MessageBoxManager.GetMessageBoxStandardWindow(new MessageBoxStandardParams
                {
                    ButtonDefinitions = ButtonEnum.Ok,
                    ContentTitle = strTitle,
                    ContentMessage = strMessage,
                    Icon = Icon.Error,
                    WindowStartupLocation = Avalonia.Controls.WindowStartupLocation.CenterOwner,
                    CanResize = false,
                    MaxWidth = maxWidth,
                    MaxHeight = maxHeight / 2,
                    SizeToContent = Avalonia.Controls.SizeToContent.WidthAndHeight,
                    ShowInCenter = true,
                    Topmost = true
                });

                var x = await messageBoxStandardWindow.ShowDialog(FenraLia.Models.AppData.m_MainWindow);

                if (x == ButtonResult.Ok && null != FenraLia.Models.AppData.m_MainWindow)
                {
                    FenraLia.Models.AppData.m_MainWindow.Close();
                }
            }
            catch (Exception e)
            {
                Avalonia.Common.Logger.Append(string.Format("*** INTERNAL ERROR: {0}", e.Message));
                System.Diagnostics.Debugger.Break();
            }
        }


        public static async System.Threading.Tasks.Task ShowWithException(string strFile, int iLine, string strException)
        {
            // IMPORTANT: AppData.m_MainWindow MIGHT NOT EVEN BE SET !!!!!!!!!!!!!!!!!!!!!!!!
            //
            // IMPORTANT: AppData.m_MainWindow MIGHT NOT EVEN BE SET !!!!!!!!!!!!!!!!!!!!!!!!
            //
            // IMPORTANT: AppData.m_MainWindow MIGHT NOT EVEN BE SET !!!!!!!!!!!!!!!!!!!!!!!!
            //
            string str = string.Format("File: {0}, \nLine: {1}, \nError: {2}", strFile, iLine, strException);

            // If the main window is not set, ShowSimple logs only a generic internal-error entry,
            // so the file, line and error text in str are neither shown nor logged.
            await ShowSimple("INTERNAL ERROR", str);
        }

        /// <summary>
        /// Assembles an introduction and six numbered troubleshooting paragraphs and shows them in
        /// a wider, taller dialog.
        /// </summary>
        public static async System.Threading.Tasks.Task ShowCouldNotConnect()
        {
            string newLine = System.Environment.NewLine;
            string strTitle = "USB CONNECTION FAILED";
            string strMessage1 = "The application failed to detect an RF Explorer device -- the most common causes are mentioned below...";
            string strMessage2 = string.Format("(1) Please check that the Silicon Labs USB driver is properly installed. The latest CP210x VCP Windows and Mac OSXdrivers can be downloaded from here:{0}{1}",newLine, "https://www.silabs.com/developers/usb-to-uart-bridge-vcp-drivers?tab=downloads");
            string strMessage3 = string.Format("(2) Please try a different USB cable -- they are not all created equal.  An RF Explorer device requires that a cable support BOTH power and data.  This is the most common problem.");
            string strMessage4 = string.Format("(3) Another common problem is the USB cable is not securely attached to the device. Make sure the cable is pushed all the way in.");
            string strMessage5 = string.Format("(4) Using the built-in LCD Menu, check that the baud rate is set to 500 Kbps (and not 2.4 Kbps).");
            string strMessage6 = string.Format("(5) Make sure the device is in 'Scan' mode and NOT displaying the LCD menu.");
            string strMessage7 = string.Format("(6) On Windows, check that Device Manager sees the Silicon Labs CP210x USB driver under the 'Ports' node.\nOn MacOS, open a terminal window and run the command 'ls /dev/tty.SLAB'.  If the device is recognized\nthen the response should be '/dev/tty.SLAB_USBtoUART'");
            // The 21 placeholders {0} to {20} match the 21 arguments. The result has one newline
            // before the introduction, blank lines between paragraphs and one newline at the end.
            string strMessage = string.Format("{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}{10}{11}{12}{13}{14}{15}{16}{17}{18}{19}{20}",newLine,strMessage1,newLine,newLine,strMessage2,newLine,newLine,strMessage3,newLine,newLine,strMessage4,newLine,newLine,strMessage5,newLine,newLine,strMessage6,newLine,newLine,strMessage7,newLine); 
            
            // The 1200 width is used as the maximum width, and the 1300 height becomes a 650 cap
            // after ShowSimple halves it.
            await ShowSimple(strTitle, strMessage, 1200, 1300);
        }
    }
}
