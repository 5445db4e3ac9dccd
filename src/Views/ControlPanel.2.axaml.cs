/*
 * Reacts to the control panel's generation-lock checkbox and its buttons. SetGenLock stores the
 * lock state in Settings.IsGenLockChecked and restyles the Generate button. Locking also stops the
 * button taking pointer input, while unlocking calls OnGenerateAndDisplayFrequencySet(false).
 * btn_OnClick picks an action from the clicked button's Name, either generating, shuffling,
 * showing the frequency set or listing channel and lockout bands. Each action's exceptions go to
 * Support.MyException.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using System;
using FenraLia.Models;
using Avalonia.Threading;
using System.Text.Json;
using Avalonia.Media.Imaging;
using FenraLia.Utilities;
using ImdSharp;
using FenraLia.ViewModels;
using System.Diagnostics.Metrics;
using Avalonia.Collections;
using Avalonia.Controls.Primitives;
using SkiaSharp;
using Avalonia.Controls.Mixins;

namespace FenraLia.Views;

public partial class ControlPanel : UserControl
{
    public static double FrequencySetRelativeScore = 0;

    private static bool s_IsFirstTime_DispatcherTimer = true;

    public void SetGenLock(bool bIsLocked)
    {
        // Both lookups go through the shared MainViewModel._ourControlPanel instance, not this,
        // and both named controls must exist there or the property assignments below throw.
        var chkGenLock = MainViewModel._ourControlPanel.Find<CheckBox>("chkGenLock");
        var btn_Generate = MainViewModel._ourControlPanel.Find<Button>("btn_Generate");

        if (bIsLocked)
        {
            // Lock the frequency set
            chkGenLock.IsChecked = true;
            // The checkbox is set first, so IsChecked.Value here is the true just assigned and the
            // setting mirrors it.
            FenraLia.Models.Settings.IsGenLockChecked = chkGenLock.IsChecked.Value;
            btn_Generate.BorderBrush = Avalonia.Media.Brushes.DarkGray;
            btn_Generate.Background = Avalonia.Media.Brushes.Black;
            // This later BorderBrush assignment wins over the DarkGray one, so a locked button
            // ends up white-bordered on black.
            btn_Generate.BorderBrush = Avalonia.Media.Brushes.White;
            // With hit testing off, pointer clicks never reach the button, so btn_OnClick's
            // btn_Generate case can't be triggered by mouse while locked.
            btn_Generate.IsHitTestVisible = false;
        }
        else
        {
            // Unlock the frequency set
            chkGenLock.IsChecked = false;
            FenraLia.Models.Settings.IsGenLockChecked = chkGenLock.IsChecked.Value;
            btn_Generate.BorderBrush = Avalonia.Media.Brushes.White;

            // Cyan Blue Background
            btn_Generate.Background = new SolidColorBrush(Color.FromRgb(127, 152, 199));
            btn_Generate.BorderBrush = Avalonia.Media.Brushes.Transparent;

            btn_Generate.IsHitTestVisible = true;
            // Unlocking makes the same call as the Generate button, with false rather than the
            // Shuffle button's true.
            OnGenerateAndDisplayFrequencySet(false);
        }
    }

    public async void OnLockChanged(object sender, RoutedEventArgs e)
    {
        var chkGenLock = MainViewModel._ourControlPanel.Find<CheckBox>("chkGenLock");
        var btn_Generate = MainViewModel._ourControlPanel.Find<Button>("btn_Generate");

        // IsChecked is nullable, so .Value throws if the checkbox is ever in the indeterminate
        // state.
        SetGenLock(chkGenLock.IsChecked.Value);
    }


    public async void btn_OnClick(object sender, RoutedEventArgs e)
    {
        // The switch reads btn.Name, so sender must be a Button or the cast yields null and the
        // switch throws.
        var btn = sender as Button;

        var btn1 = this.Find<Button>("btnTest1");
        var btn2 = this.Find<Button>("btnTest2");

        switch (btn.Name)
        {
            case "btn_Generate":
                // Each case catches its own exceptions and reports file, line and message, so none
                // escape this async void handler.
                try {  OnGenerateAndDisplayFrequencySet(false); }
                catch (Exception ex) { Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message); }
                break;
            case "btn_Shuffle":
                try { OnGenerateAndDisplayFrequencySet(true); }
                catch (Exception ex) { Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message); }
                break;
            case "btnShowFrequencySet":
                try
                {
                    string sMessage = "";
                    // The text is built through the out parameter and then handed to the display
                    // call.
                    ComposeFrequencySetMessage(out sMessage);
                    DisplaySmartFrequencySet(sMessage);
                }
                catch (Exception ex) { Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message); }
                break;
            case "btnShowChannelBands":
                try
                {
                    String tempBands = "";
                    int numBands = Intermod.ChannelBandsList_LowerFreqMHz.Count;
                    for (int i = 0; i < numBands; i++)
                    {
                        // The upper list is indexed with the same i, so it needs at least as many
                        // entries as the lower list. The "#.000" format turns 470.5 into
                        // "470.500", but 0.5 into ".500" with no leading zero.
                        string s = String.Format("[{0}] {1}-{2} MHz", i, Intermod.ChannelBandsList_LowerFreqMHz[i].ToString("#.000"), Intermod.ChannelBandsList_UpperFreqMHz[i].ToString("#.000") );
                        tempBands += s + System.Environment.NewLine;
                    }
                    Imports.DisplayImportedCsvFile("Channel Bands", tempBands);
                }
                catch (Exception ex) { Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message); }
                break;
            case "btnShowLockoutBands":
                try
                {
                    String sTemp = "";
                    // Same listing as the channel bands, over the lockout band lists.
                    int numBands = Intermod.LockoutBandsList_LowerFreqMHz.Count;
                    for (int i = 0; i < numBands; i++)
                    {
                        string s = String.Format("[{0}] {1}-{2} MHz", i, Intermod.LockoutBandsList_LowerFreqMHz[i].ToString("#.000"), Intermod.LockoutBandsList_UpperFreqMHz[i].ToString("#.000"));
                            sTemp += s + System.Environment.NewLine;
                    }
                    Imports.DisplayImportedCsvFile("Lockout Bands", sTemp);
                }
                catch (Exception ex) { Support.MyException(Support.__FILE__(), Support.__LINE__(), ex.Message); }
                break;
            case "btnShowReservedFreqs":
                // No action here, so the event is just marked handled.
                break;
            default:
                // An unrecognised name is reported by replacing the clicked button's own content.
                btn.Content = "No clue which Button you are!";
                break;
        }
        // Marking the routed event handled stops it travelling further up the tree.
        e.Handled = true;
    }
}
