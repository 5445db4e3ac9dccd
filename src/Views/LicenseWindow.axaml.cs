/*
 * A licence registration window that displays this device's serial number and collects an email
 * address and licence key. Submitting runs a chain of checks, each of which shows a message box
 * and returns early on failure: email format, key length, deactivation, serial-number match, then
 * whether the key is known to Licensor. When every check passes, it records the key joined with
 * the serial number through Licensor, stores the key through MyLicensing, sets
 * AppData.RegistrationStatus to 1 and closes. A tunnelling text-input handler restores the normal
 * styling of the fields as soon as the user types again.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using System;
using Avalonia.Input;
using Avalonia.Media;
using FenraLia.Models;
using Avalonia.Common;
using FenraLia.Utilities;

namespace FenraLia.Views
{
    public partial class LicenseWindow : Window
    {
        public LicenseWindow()
        {
            InitializeComponent();

            // Tunnel routing lets the window see text input before the focused TextBox does, so
            // typing into any field resets the red error styling.
            this.AddHandler(InputElement.TextInputEvent, ViewBlock_TextInput,
                           RoutingStrategies.Tunnel);
            var txtSerialNumber = this.FindControl<TextBox>("txtSerialNumber");
            // FindControl returns null when no control has that name, so each assignment is
            // guarded.
            if (txtSerialNumber != null) txtSerialNumber.Text = Device.SerialNumber;

            var Label_01 = this.FindControl<Label>("Label_01");
            // The EULA note is split across two labels, and Label_02 carries the rest of the
            // sentence.
            if (Label_01 != null) Label_01.Content = "NOTE: According to the EULA (End-User-License-Agreement) each PC requires";

            var Label_02 = this.FindControl<Label>("Label_02");
            if (Label_02 != null) Label_02.Content = "a separate license key.";
        }
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }



        /// <summary>
        /// This function will determine if an string is a valid email address.
        /// </summary>
        /// <param name="strEmailAddress">The string we want to test to see if it is a valid email address</param>
        /// <returns>Returns true if the address is valid</returns>
        private static bool IsValidEmailAddress(string strEmailAddress)
        {
            // The address counts as valid only if MailAddress can be constructed from it. Null,
            // empty or malformed input throws and yields false, while "a@b" passes.
            bool bValidAddress = true;
            try
            {
                System.Net.Mail.MailAddress address = new System.Net.Mail.MailAddress(strEmailAddress);
            }
            catch
            {
                bValidAddress = false;
            }

            return bValidAddress;
        }


        /// <summary>
        /// This handler can serve several buttons, but only the one named BtnSubmit runs the
        /// validation chain. Each failed check leaves the window open so the user can correct the
        /// input.
        /// </summary>
        public async void btn_OnClick(object sender, RoutedEventArgs e)
        {
            TextBox txtEmail = this.FindControl<TextBox>("txtEmail");
            TextBox txtLicenseKey = this.FindControl<TextBox>("txtLicenseKey");
            TextBox txtSerialNumber = this.FindControl<TextBox>("txtSerialNumber");
            Label lblStatus = this.FindControl<Label>("lblStatus");

            string strWhichApp = "IntermodAnalyzer";
            string strLicenseKeyFolder = "intermodanalyzer-keys-v3";
            Licensor.WhichAWSAccount eWhichAccount = Licensor.WhichAWSAccount.norbeto;
            bool bEmail = IsValidEmailAddress(txtEmail.Text);
            // The serial number is read once per click and used for both the mismatch check and
            // the stored object name.
            string strAttachedSerialNumber = Device.SerialNumber;


            if (txtLicenseKey.Text != null)
            {
                // This lookup runs whenever a key has been typed, before the button name is
                // checked, and its result is not used here.
                await Licensor.GetObject(Licensor.WhichAWSAccount.norbeto, strLicenseKeyFolder, txtLicenseKey.Text);
            }

            //remove the local registration file
            if (System.IO.File.Exists(AppData.Filename_LIC)) System.IO.File.Delete(AppData.Filename_LIC);

            // For any other button the handler ends after the lookup above and the local file
            // deletion.
            if ((sender as Button).Name == "BtnSubmit")
            {
                if (!IsValidEmailAddress(txtEmail.Text))
                {
                    string strMsg = "";
                    if (txtEmail.Text == null || txtEmail.Text.Length == 0)
                    {
                        strMsg = $"'<empty>' is not a valid eMail address.  Please enter a valid address.";
                    }
                    else
                    {
                        strMsg = $"'{txtEmail.Text}' is not a valid eMail address.  Please enter a valid address.";
                    }
                    // The typed text is replaced with a message shown in red bold. Typing again
                    // restores the style but not the original text.
                    txtEmail.Foreground = Brushes.Red;
                    txtEmail.FontWeight = Avalonia.Media.FontWeight.Bold;
                    txtEmail.Text = "Invalid eMail address";

                    await MyMessageBox.ShowSimple("INVALID EMAIL", strMsg, 500, 800);
                    return;
                }

                // The template is 15 characters long, and a null key counts as length 0.
                // "INTERMOD-ABC123" (15) passes, while "ABC" (3) is rejected.
                int iCount = "INTERMOD-XXXXXX".Length;
                int number = txtLicenseKey.Text?.Length ?? 0;
                if (iCount != number)
                {
                    string strMsg = $"'{txtLicenseKey.Text}' is not a valid license key.  Please enter a valid license key.";
                    await MyMessageBox.ShowSimple("INVALID LICENSE KEY", strMsg, 500, 800);
                    return;

                }

                if (txtLicenseKey.Text != null && txtLicenseKey.Text.Length > 6)
                {
                    // Licensor decides whether the key has been deactivated. A deactivated key
                    // stops registration here.
                    if (await Licensor.IsDeactivated(Licensor.WhichAWSAccount.norbeto, txtLicenseKey.Text))
                    {
                        string strMsg = $"The license key {txtLicenseKey.Text} has been deactivated. Please enter a valid license key.";
                        await MyMessageBox.ShowSimple("DEACTIVATED LICENSE KEY", strMsg, 500, 800);
                        return;
                    }
                }

                // A stored serial number of 6 characters or fewer, including an empty one, is
                // treated as no association, so the check passes. A longer one must equal this
                // device's serial number.
                if (Licensor.AssociatedSerialNumber.Length > 6 && Licensor.AssociatedSerialNumber != strAttachedSerialNumber)
                {
                    string strMsg = $"The S/N {strAttachedSerialNumber} of the attached device doesn't match with the S/N {Licensor.AssociatedSerialNumber} associated with this license key. Each license key can be associated with only one PC." +
                                    $"  Please enter the correct license key or purchase a new license key for this PC.";
                    await MyMessageBox.ShowSimple("WRONG S/N", strMsg, 500, 800);
                    // Registration is marked as 0 before returning, so a mismatch also clears any
                    // earlier registered state.
                    AppData.RegistrationStatus = 0;

                    return;
                }


                if (txtLicenseKey.Text == null)
                {
                    var strMsg = $"Please enter a valid license key.";
                    txtLicenseKey.Foreground = Brushes.Red;
                    txtLicenseKey.FontWeight = Avalonia.Media.FontWeight.Bold;
                    txtLicenseKey.Text = "Invalid license key";

                    await MyMessageBox.ShowSimple("INVALID LICENSE KEY", strMsg, 500, 800);
                    return;
                }

                if (txtLicenseKey.Text != null)
                {
                    // GetObject returning false means the key is not recognised, so the field is
                    // flagged and the window stays open.
                    bool mbreturn = await Licensor.GetObject(eWhichAccount, strLicenseKeyFolder, txtLicenseKey.Text);
                    if (!mbreturn)
                    {
                        var strMsg = $"The license key {txtLicenseKey.Text} is not valid.  Please enter a valid license key.";

                        txtLicenseKey.Foreground = Brushes.Red;
                        txtLicenseKey.FontWeight = Avalonia.Media.FontWeight.Bold;
                        txtLicenseKey.Text = "Invalid license key";

                        await MyMessageBox.ShowSimple("INVALID LICENSE KEY", strMsg, 500, 800);
                        return;
                    }


                }



                //if the code made it here we are ready to go with a license key
                if (txtLicenseKey.Text != null)
                {
                    //the exist_if object is created with the license key and our S/N seperated by a "."
                    string output = $"{txtLicenseKey.Text}.{strAttachedSerialNumber}";


                    // For key "INTERMOD-ABC123" on a device with serial "SN42", the object name is
                    // "INTERMOD-ABC123.SN42".
                    await Licensor.CreateObject(eWhichAccount, strLicenseKeyFolder, output);


                    // The app name "IntermodAnalyzer" and the key are handed to MyLicensing so the
                    // registration is kept locally.
                    MyLicensing.CreateAndStore(strWhichApp, txtLicenseKey.Text);

                    // Updating the associated serial number here means a later submit in this
                    // session compares against this device.
                    Licensor.AssociatedSerialNumber = strAttachedSerialNumber;
                    AppData.RegistrationStatus = 1;

                    // The window closes only on this fully successful path.
                    Close();
                }
            }
        }


        /// <summary>
        /// The controls are looked up again on every keystroke because the class keeps no fields
        /// for them.
        /// </summary>
        private void ViewBlock_TextInput(object sender, TextInputEventArgs e)
        {
            TextBox txtEmail = this.FindControl<TextBox>("txtEmail");
            TextBox txtLicenseKey = this.FindControl<TextBox>("txtLicenseKey");
            TextBox txtSerialNumber = this.FindControl<TextBox>("txtSerialNumber");
            Label lblStatus = this.FindControl<Label>("lblStatus");

            txtEmail.Foreground = Brushes.Black;
            txtEmail.FontWeight = Avalonia.Media.FontWeight.Normal;
            txtLicenseKey.Foreground = Brushes.Black;
            txtLicenseKey.FontWeight = Avalonia.Media.FontWeight.Normal;
            txtSerialNumber.Foreground = Brushes.Black;
            txtSerialNumber.FontWeight = Avalonia.Media.FontWeight.Normal;
            // Clearing the status label together with the styles lets old error feedback disappear
            // on the first new keystroke.
            lblStatus.Content = "";
        }

        private void txtEmail_KeyPressDown(object sender, KeyEventArgs e)
        {
            TextBox txtEmail = this.FindControl<TextBox>("txtEmail");
            TextBox txtLicenseKey = this.FindControl<TextBox>("txtLicenseKey");
            TextBox txtSerialNumber = this.FindControl<TextBox>("txtSerialNumber");
        }
        private void txtLicenseKey_KeyPressDown(object sender, KeyEventArgs e)
        {
            TextBox txtEmail = this.FindControl<TextBox>("txtEmail");
            TextBox txtLicenseKey = this.FindControl<TextBox>("txtLicenseKey");
            TextBox txtSerialNumber = this.FindControl<TextBox>("txtSerialNumber");
        }
        private void txtSerialNumber_KeyPressDown(object sender, KeyEventArgs e)
        {
            TextBox txtEmail = this.FindControl<TextBox>("txtEmail");
            TextBox txtLicenseKey = this.FindControl<TextBox>("txtLicenseKey");
            TextBox txtSerialNumber = this.FindControl<TextBox>("txtSerialNumber");
        }
    }
}
