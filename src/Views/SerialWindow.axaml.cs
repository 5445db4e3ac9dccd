/*
 * A dialog that tests a serial port. Clicking the test button opens COM1 at 9600 baud, 8 data
 * bits, no parity and one stop bit, and writes a single byte. It stores the outcome in the shared
 * AppData.SerialStatus before closing. Cancel stores 0 and closes.
 */
using System;
using System.IO.Ports;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using MessageBox.Avalonia;
using FenraLia.Models;

namespace FenraLia.Views
{
    public class SerialWindow : Window
    {
        internal Button BtnTestSerial;
        public SerialWindow()
        {
            InitializeComponent();
        }
        
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
        
        /// <summary>
        /// Chooses the action from the sender's Name. A click from a control named neither
        /// "BtnTestSerial" nor "BtnCancel" does nothing and leaves the window open.
        /// </summary>
        public async void btn_OnClick(object sender, RoutedEventArgs e)
        {
            string? name = (sender as Button)?.Name;
            switch (name)
            {
                case "BtnTestSerial":
                    var serialPort = new SerialPort();
                    serialPort.PortName = "COM1";
                    serialPort.BaudRate = 9600;
                    serialPort.Parity = Parity.None;
                    serialPort.DataBits = 8;
                    serialPort.StopBits = StopBits.One;
                    
                    try
                    {
                        // If COM1 is absent or in use, the window closes with status 0, as on
                        // cancel; a sent test byte gives 1.
                        serialPort.Open();
                    }
                    catch (Exception ex)
                    {
                        AppData.SerialStatus = 0;
                        Close();
                        return;
                    }
                    
                    serialPort.Write("A");
                    // Releases the port before the window closes.
                    serialPort.Close();
                    AppData.SerialStatus = 1;
                    Close();
                    break;
                case "BtnCancel":
                    AppData.SerialStatus = 0;
                    Close();
                    break;
            }
        }
        /// <summary>
        /// Loads the XAML only when loadXaml is true, then looks up BtnTestSerial in the name
        /// scope. The field stays null if no such button is found.
        /// </summary>
        public void InitializeComponent(bool loadXaml = true, bool attachDevTools = true)
        {
            if (loadXaml)
            {
                AvaloniaXamlLoader.Load(this);
            }
            SerialWindow serialWindow = this;
            BtnTestSerial = serialWindow.FindNameScope()?.Find<Button>("BtnTestSerial");
        }
    }
}
