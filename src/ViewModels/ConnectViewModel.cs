/*
 * OnCancel closes the connect window and the main window held in AppData, skipping any that is
 * null, then cancels the exposed token.
 */
using System.Threading;
using Avalonia.Controls;
using FenraLia.Models;

namespace FenraLia.ViewModels
{
    public class ConnectViewModel:  ViewModelBase
    {
        public void OnCancel()
        {
            if(Models.AppData.m_ConnectWindow!=null)
                    Models.AppData.m_ConnectWindow.Close();
            if (Models.AppData.m_MainWindow != null)
                Models.AppData.m_MainWindow.Close();  
            
            // Runs after both closes; the source is never replaced, so the token stays cancelled.
            this._cts.Cancel();
        }

        CancellationTokenSource _cts = new CancellationTokenSource();

        public CancellationToken CancellationToken => _cts.Token;

        public ConnectViewModel() {}

    }
}
