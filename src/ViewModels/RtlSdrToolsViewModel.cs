/*
 * Gives the RTL-SDR tools window a cancel action that closes that window and then the main window,
 * and exposes a cancellation token that code can watch for this cancel.
 */
using System.Threading;

using Avalonia.Controls.ApplicationLifetimes;

using FenraLia.Models;
using FenraLia.Utilities;

namespace FenraLia.ViewModels
{
    public class RtlSdrToolsViewModel : ViewModelBase
    {
		/// <summary>
		/// Only OnCancel signals this source, and once it is cancelled its token stays cancelled.
		/// </summary>
		private CancellationTokenSource _cts = new CancellationTokenSource();

		public RtlSdrToolsViewModel()
        {
        }

        public void OnCancel()
        {
            if (AppData.m_RtlSdrToolsWindow != null)
            {
                AppData.m_RtlSdrToolsWindow.Close();
            }

            if (AppData.m_MainWindow != null)
            {
                AppData.m_MainWindow.Close();
            }

            _cts.Cancel();
        }

        public CancellationToken CancellationToken
        {
            get => _cts.Token;
        }
    }
}
