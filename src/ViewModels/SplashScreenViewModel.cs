/*
 * Exposes a bindable splash message and a cancellation token. Cancel first shows a cancelling
 * message, then signals the token to any code observing it.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace FenraLia.ViewModels;

public class SplashScreenViewModel : INotifyPropertyChanged
{
    private string _splashMessage = "Starting application...";
    readonly CancellationTokenSource _cts = new CancellationTokenSource();

    public event PropertyChangedEventHandler? PropertyChanged;

    private void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    public string SplashMessage
    {
        get => _splashMessage;
        set
        {
            _splashMessage = value;
            OnPropertyChanged(nameof(SplashMessage));
        }
    }

    public void Cancel()
    {
        // The message is set before cancelling, so bound views show it as cancellation starts.
        SplashMessage = "Cancelling...";
        _cts.Cancel();
    }

    public CancellationToken CancellationToken => _cts.Token;
}
