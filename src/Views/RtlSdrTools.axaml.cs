/*
 * Window that loads its layout from XAML, puts the device serial number into txtSerialNumber when
 * it is built, and runs RtlSdr.TestOpenTerminal when the install button is clicked. A tunnelling
 * text-input handler on the window runs on each typed character. It resets the email, license key
 * and serial boxes to black, normal-weight text and empties lblStatus.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using System.Net.Mail;
using FenraLia.Models;
using FenraLia.Utilities;

namespace FenraLia.Views
{
    public class RtlSdrTools : Window
    {
        internal Avalonia.Controls.Button BtnInstalRtlSdr;
        internal Avalonia.Controls.Button BtnCancel;

        public RtlSdrTools()
        {
            InitializeComponent();
            // Tunnel routing lets the window receive text input before the focused text box
            // handles it, so the reset in ViewBlock_TextInput runs for typing in any of its boxes.
            this.AddHandler(TextInputEvent, ViewBlock_TextInput, Avalonia.Interactivity.RoutingStrategies.Tunnel);
            TextBox txtSerialNumber = this.FindControl<TextBox>("txtSerialNumber");
            // FindControl returns null when the XAML defines no control with that name, so the
            // serial is only written if the box exists.
            if (txtSerialNumber != null)
            {
                txtSerialNumber.Text = Device.SerialNumber;
            }
        }
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        /// <summary>
        /// Reports whether MailAddress accepts the string: any exception from its constructor, such
        /// as for null, empty or malformed text, yields false.
        /// </summary>
        private static bool IsValidEmailAddress(string strEmailAddress)
        {
            bool bValid = true;
            try
            {
                MailAddress m = new MailAddress(strEmailAddress);
            }
            catch
            {

                bValid = false;

            }

            return bValid;
        }

        public async void btn_OnClick(object sender, RoutedEventArgs e)
        {
            var s = sender as Button;


            // Only a button named "BtnInstalRtlSdr" triggers an action; clicks from any other name
            // match no case and do nothing.
            switch (s.Name)
            {
                case "BtnInstalRtlSdr":

                    RtlSdr.TestOpenTerminal();
                    break;
                
            }
        }
        private void ViewBlock_TextInput(object sender, TextInputEventArgs e)
        {
            TextBox txtEmail = this.FindControl<TextBox>("txtEmail");
            TextBox txtLicenseKey = this.FindControl<TextBox>("txtLicenseKey");
            TextBox txtSerialNumber = this.FindControl<TextBox>("txtSerialNumber");
            Label lblStatus = this.FindControl<Label>("lblStatus");
            // Each keystroke returns all three boxes to plain black, normal-weight text and blanks
            // the status label.
            txtEmail.Foreground = Brushes.Black;
            txtEmail.FontWeight = Avalonia.Media.FontWeight.Normal;

            txtLicenseKey.Foreground = Brushes.Black;
            txtLicenseKey.FontWeight = Avalonia.Media.FontWeight.Normal;

            txtSerialNumber.Foreground = Brushes.Black;
            txtSerialNumber.FontWeight = Avalonia.Media.FontWeight.Normal;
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


       /// <summary>
       /// XAML is loaded only when loadXaml is true; the null-conditional leaves both button fields
       /// null if no name scope is found.
       /// </summary>
       public void InitializeComponent(bool loadXaml = true, bool attachDevTools = true)
           {
               if (loadXaml) AvaloniaXamlLoader.Load(this);
               this.BtnInstalRtlSdr = this.FindNameScope()?.Find<Avalonia.Controls.Button>("BtnInstalRtlSdr");
               this.BtnCancel = this.FindNameScope()?.Find<Avalonia.Controls.Button>("BtnCancel");
           }
    }
}
