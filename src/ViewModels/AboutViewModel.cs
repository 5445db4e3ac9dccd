/*
 * Cancel closes the about box window held in AppData, if one is set, then signals the token
 * exposed by CancellationToken.
 */
using System.Threading;
using Avalonia.Controls;
using FenraLia.Models;

namespace FenraLia.ViewModels
{
    public class AboutViewModel:  ViewModelBase
    {
        public void Cancel()
        {
                if(Models.AppData.m_AboutBox != null)
                {
                    Models.AppData.m_AboutBox.Close();
                }


            this._cts.Cancel();
        }

        /// <summary>
        /// Created once per view model, so after Cancel the token stays cancelled.
        /// </summary>
        CancellationTokenSource _cts = new CancellationTokenSource();

        public CancellationToken CancellationToken => _cts.Token;

        public AboutViewModel() {}

    }
}
