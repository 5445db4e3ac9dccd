/*
 * Starts the Avalonia desktop app with platform detection and trace logging; it shuts down when
 * the main window closes.
 */
using Avalonia;

namespace FenraLia;

class Program
{
    [STAThread]
    public static void Main(string[] args) => BuildAvaloniaApp().StartWithClassicDesktopLifetime(args, Avalonia.Controls.ShutdownMode.OnMainWindowClose);

    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<App>().UsePlatformDetect().LogToTrace();
}
