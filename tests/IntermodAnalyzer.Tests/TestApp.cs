using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless;
using Avalonia.Interactivity;
using Avalonia.Dialogs;
using Avalonia.Dialogs.Internal;
using Avalonia.Threading;
using System.Reflection;
using Avalonia.VisualTree;
using FenraLia;
using FenraLia.Models;
using Xunit;

[assembly: AvaloniaTestApplication(typeof(IntermodAnalyzer.Tests.TestApp))]
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: AvaloniaTestIsolation(AvaloniaTestIsolationLevel.PerAssembly)]

namespace IntermodAnalyzer.Tests;

/// <summary>
/// The program's App on the headless platform. Started once the way Program starts it (no
/// receiver on PATH, so the connect window comes up), all tests share its main window.
/// </summary>
public static class TestApp
{
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<App>().UseSkia().UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false }).UseManagedSystemDialogs()
        .AfterSetup(_ => s_uiContext = SynchronizationContext.Current);

    public static readonly string StubFolder = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/rtl-sdr"));
    static readonly string s_plainPath = Environment.GetEnvironmentVariable("PATH");
    static ClassicDesktopStyleApplicationLifetime s_lifetime;
    static readonly List<Window> s_windows = new();
    static SynchronizationContext s_uiContext;

    public static void UseReceiverStandIn(bool bUse)
        => Environment.SetEnvironmentVariable("PATH", bUse ? StubFolder + ":" + s_plainPath : string.Join(":", s_plainPath.Split(':').Where(p => !File.Exists(Path.Combine(p, "rtl_test")))));

    /// <summary>
    /// Runs App's start-up as the desktop lifetime does (the headless session set up the App
    /// without one), without a receiver on PATH, once; it ends at the connect window.
    /// </summary>
    public static void Start()
    {
        // The test runs the program's async void methods as the dispatcher does, outside its
        // own synchronization context (which would wait for them to end).
        SynchronizationContext.SetSynchronizationContext(s_uiContext);
        if (s_lifetime == null)
        {
            // The file dialogs open in the documents folder, so the home of the run has one.
            string home = Directory.CreateTempSubdirectory().FullName;
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);
            UseReceiverStandIn(false);
            s_lifetime = new ClassicDesktopStyleApplicationLifetime { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            Window.WindowOpenedEvent.AddClassHandler(typeof(Window), (window, _) => s_windows.Add((Window)window));
            typeof(Application).GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                .First(f => f.FieldType == typeof(IApplicationLifetime)).SetValue(Application.Current, s_lifetime);
            Application.Current.OnFrameworkInitializationCompleted();
        }
        Assert.True(Pump(() => AppData.m_ConnectWindow?.IsVisible == true, 30000), "no connect window");
    }

    /// <summary>Runs the UI jobs until the condition holds; false on timeout.</summary>
    public static bool Pump(Func<bool> until, int timeoutMs = 10000)
    {
        var end = DateTime.Now.AddMilliseconds(timeoutMs);
        while (DateTime.Now < end)
        {
            Dispatcher.UIThread.RunJobs();
            if (until()) return true;
            Thread.Sleep(10);
        }
        Dispatcher.UIThread.RunJobs();
        return until();
    }

    public static void Wait(Task task, int timeoutMs = 10000) => Assert.True(Pump(() => task.IsCompleted, timeoutMs), "task did not complete");

    /// <summary>The open window whose text holds the words, e.g. a message box.</summary>
    public static Window FindWindow(string text, int timeoutMs = 10000)
    {
        Window found = null;
        Pump(() => (found = s_windows.LastOrDefault(w => w.IsVisible && w != AppData.m_MainWindow && Texts(w).Any(t => t.Contains(text)))) != null, timeoutMs);
        Assert.True(found != null, $"no window shows '{text}': " + string.Join(" | ", s_windows.Where(w => w.IsVisible && w != AppData.m_MainWindow).Select(w => string.Join("/", Texts(w)))));
        return found;
    }

    public static IEnumerable<string> Texts(Visual root)
        => root.GetVisualDescendants().Select(v => v switch { TextBlock t => t.Text, ContentControl c => c.Content as string, _ => null })
               .Where(t => t != null).Append((root as Window)?.Title ?? "");

    public static void Click(Window window, string buttonText)
    {
        Button button = window.GetVisualDescendants().OfType<Button>().First(b => (b.Content as string) == buttonText || b.Name == buttonText);
        button.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        if (button.Command?.CanExecute(button.CommandParameter) == true) button.Command.Execute(button.CommandParameter);
        Dispatcher.UIThread.RunJobs();
    }

    /// <summary>Answers the message box that shows the words with the button, and returns its text.</summary>
    public static string Answer(string text, string buttonText = "OK")
    {
        Window box = FindWindow(text);
        string all = string.Join("\n", Texts(box));
        Click(box, buttonText);
        return all;
    }

    /// <summary>Picks the file in the file dialog that is open (Avalonia's own, as on a plain X11 desktop); null cancels it.</summary>
    public static void PickFile(string path)
    {
        ManagedFileChooserViewModel chooser = null;
        Assert.True(Pump(() => (chooser = s_windows.Where(w => w.IsVisible).Select(w => (w.Content as StyledElement)?.DataContext)
            .OfType<ManagedFileChooserViewModel>().FirstOrDefault()) != null), "no file dialog");
        if (path == null) { chooser.Cancel(); Dispatcher.UIThread.RunJobs(); return; }
        chooser.Navigate(Path.GetDirectoryName(path), null);
        chooser.FileName = Path.GetFileName(path);
        Pump(() => chooser.Items.Any(i => i.Path == path), 2000);
        var item = chooser.Items.FirstOrDefault(i => i.Path == path);
        if (item != null) chooser.SelectSingleFile(item);
        else chooser.Ok();
        Dispatcher.UIThread.RunJobs();
    }
}
