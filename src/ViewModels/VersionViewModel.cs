/*
 * Cancelling closes the version window if one is open, then signals the token to anything watching
 * it.
 */
using System.Threading;
using MessageBox.Avalonia.Enums;
using FenraLia.Models;
using FenraLia.Utilities;
using FenraLia.Views;

namespace FenraLia.ViewModels
{
    public class VersionViewModel : ViewModelBase
    {
        private CancellationTokenSource _cts = new();

        /// <summary>
        /// clean up if new splash is called
        /// </summary>
        public void OnCancel()
        {
            AppData.m_VersionWindow?.Close();
            _cts.Cancel();
        }

        public CancellationToken CancellationToken => _cts.Token;
    }
}
