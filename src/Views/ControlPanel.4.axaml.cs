using System;
using System.Linq;
using System.Runtime;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Media;
using Avalonia.Threading;
using MessageBox.Avalonia.Enums;
using SkiaSharp;
using FenraLia.Models;
using FenraLia.ViewModels;
using FenraLia.Utilities;

namespace FenraLia.Views;
    
public partial class ControlPanel : Window
{
    public ControlPanel()
    {
        InitializeComponent();
        // Registered as the current window so the reset dialog opens over this panel.
        App.CurrentWindow = this;
        this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        this.CantResize();

        button_MarkAreasOfInterest.Click += (sender, args) =>
        {
            AppData.m_ours_DelegateMarkInterest();
        };

        // The caption is the state. "Freeze List Box" freezes the log; "Lock List Box" or "Unlock
        // List Box" re-enables it. Changing a caption here or in the markup changes which branch
        // runs.
        button_FreezeTextLog.Click += (sender, args) =>
        {
            if (button_FreezeTextLog.Content.Equals("Lock List Box"))
            {
                UpdateCharts.ControlPanelForceRepaint();
                UpdateCharts.LockForceRepaint();
                button_FreezeTextLog.Content = "Freeze List Box";
                button_FreezeTextLog.Background = new SolidColorBrush(Colors.Green);
                spectrum_text_loggerBox.IsEnabled = true;
                spectrum_text_loggerBox.FontWeight = FontWeight.Medium;

                // scroll the list box to the bottom
                int count = spectrum_text_loggerBox.ItemCount;
                spectrum_text_loggerBox.ScrollIntoView(count - 1);
            }
            else if (button_FreezeTextLog.Content.Equals("Unlock List Box"))
            {
                UpdateCharts.ControlPanelForceRepaint();
                UpdateCharts.LockForceRepaint();
                button_FreezeTextLog.Content = "Freeze List Box";
                button_FreezeTextLog.Background = new SolidColorBrush(Colors.Green);
                spectrum_text_loggerBox.IsEnabled = true;
                spectrum_text_loggerBox.FontWeight = FontWeight.Medium;

                int count = spectrum_text_loggerBox.ItemCount;
                spectrum_text_loggerBox.ScrollIntoView(count - 1);
            }
            else
            {
                // scroll to the end of the list to see the latest info
                int count = spectrum_text_loggerBox.ItemCount;
                // Scroll to the newest entry before disabling, so the frozen view shows the latest
                // lines.
                spectrum_text_loggerBox.ScrollIntoView(count - 1);

                UpdateCharts.ControlPanelForceRepaint();
                UpdateCharts.LockForceRepaint();
                button_FreezeTextLog.Content = "Unlock List Box";
                button_FreezeTextLog.Background = new SolidColorBrush(Colors.Red);
                spectrum_text_loggerBox.IsEnabled = false;
                spectrum_text_loggerBox.FontWeight = FontWeight.Thin;
            }
        };

        // changing the initial color used to indicate state of the button
        button_FreezeTextLog.Background = new SolidColorBrush(Colors.Green);

        button_Reset.Click += async (sender, args) =>
        {
            // The task is discarded, so errors must be caught inside ResetCtrl_Click, not here.
            _ = ResetCtrl_Click();
        };

        spectrum_text_loggerBox.Background = new SolidColorBrush(Colors.Beige);

        button_RefreshTools.Click += (sender, args) =>
        {
            UpdateCharts.ControlPanelForceRepaint();
            UpdateCharts.LockForceRepaint();
        };
    }

    /// <summary>
    /// Clears each frequency's history, the mark filter and its counters, so the next spectrum
    /// analysis starts from zero.
    /// </summary>
    public static void ResetForSSA()
    {
        try
        {
            for (var e = SmartFrequenciesViewModel.SmartFrequencies.Count
                 , x = 0
                 ; x < e
                 ; x++)
            {
                SmartFrequenciesViewModel.SmartFrequencies[x].ResetHistory();
            }

            AppData.m_isMarkFilterEnabled = false;

            AppData.m_TestInFilterCount = 0;
            AppData.m_TestIsMarkFilteringCount = 0;
            AppData.m_cmdFilterCount = 0;
        }
        catch (Exception e)
        {
            Support.MyException(Support.__FILE__(), Support.__LINE__(), e.Message);
        }
    }

    public static void ResetList()
    {
        try
        {
            UpdateCharts.SpectrumTextLoggerClear(true);
        }
        catch (Exception e)
        {
            Support.MyException(Support.__FILE__(), Support.__LINE__(), e.Message);
        }
    }

    public async Task ResetCtrl_Click()
    {
        try
        {
            // show the reset window
            var resetWindow = new ResetWindow();
            // Not awaited: the method returns while the dialog is open, and only errors thrown
            // while opening reach the catch.
            resetWindow.ShowDialog(App.CurrentWindow); // Modal dialog
        }
        catch (Exception e)
        {
            Support.MyException(Support.__FILE__(), Support.__LINE__(), e.Message);
        }
    }
}
