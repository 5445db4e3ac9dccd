/*
 * Closes the license and main windows when the user cancels, then signals cancellation through a
 * token that other code can read from CancellationToken.
 */
using System.Net.Mail;
using System.Runtime.CompilerServices;
using System.Threading;
using FenraLia.Models;
using FenraLia.Utilities;
using FenraLia.Views;
namespace FenraLia.ViewModels
{
    public class LicenseViewModel : ViewModelBase
    {
        private CancellationTokenSource _cts = new CancellationTokenSource( );

        public void OnCancel( )
        {
            if (AppData.m_LicenseWindow != null) AppData.m_LicenseWindow.Close( );
            if (AppData.m_MainWindow != null) AppData.m_MainWindow.Close( );
            // Cancellation is signalled only after both windows have been asked to close.
            _cts.Cancel( );
        }

        public CancellationToken CancellationToken => _cts.Token;

        public LicenseViewModel( )
        {
        }
    }
}
