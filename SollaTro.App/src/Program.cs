using Avalonia;
using Avalonia.Controls;
using SollaTro.App.Services;
using SollaTro.App.Services.WindowChrome;
using SollaTro.Core.Common;

namespace SollaTro.App;

internal static class Program
{
    /// <summary>Holds the single-instance lock for the life of the process; the composition serves it.</summary>
    internal static WindowChromeService? Chrome { get; private set; }

    [STAThread]
    public static int Main(string[] args)
    {
        SessionEnvironment.Capture();
        LoggingBootstrap.Configure();

        Chrome = new WindowChromeService();
        if (!Chrome.AcquireSingleInstanceLock())
        {
            // Another instance runs: it is asked to show its window, and this one ends.
            Chrome.TryNotifyExistingInstance();
            return 0;
        }

        // The tray and minimize-to-tray hide the window, so only an explicit exit ends the program.
        return BuildAvaloniaApp().StartWithClassicDesktopLifetime(args, ShutdownMode.OnExplicitShutdown);
    }

    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<App>().UsePlatformDetect().WithInterFont().LogToTrace();
}
