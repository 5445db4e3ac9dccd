using Avalonia.Controls;
using Avalonia.Interactivity;
using FenraLia.ViewModels;
using Avalonia.Controls.Presenters;
using Avalonia.Media;

namespace FenraLia.Views
{
    public partial class SpectrumAnalysisView : UserControl
    {
        public SpectrumAnalysisView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rebinds both list boxes to their current sources; call this after a source collection is
        /// replaced.
        /// </summary>
        public void ResetListBoxes()
        {
            spectrum_check_filterBox.ItemsSource = CheckFilterViewModel.MyCheckFilterItems;
            spectrum_check_loggerBox.ItemsSource = SpectrumCheckLogger;
        }
        
        private void RadioButton_Spectrum_StrictestChecked(object? sender, RoutedEventArgs e)
        {
            // The returned task is discarded, so the handler doesn't wait for the boundary change
            // or see its exceptions.
            _ = SpectrumBoundaryViewModel.ChangeBoundaries_Strictest();
        }

        private void RadioButton_Spectrum_ModerateChecked(object? sender, RoutedEventArgs e)
        {
            _ = SpectrumBoundaryViewModel.ChangeBoundaries_Moderate();
        }

        private void RadioButton_Spectrum_LenientChecked(object? sender, RoutedEventArgs e)
        {
            _ = SpectrumBoundaryViewModel.ChangeBoundaries_Lenient();
        }
     }
}
