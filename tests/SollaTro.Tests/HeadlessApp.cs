using Avalonia;
using Avalonia.Controls;
using Avalonia.Themes.Fluent;
using Avalonia.Headless;
using Avalonia.Markup.Xaml.Styling;

[assembly: AvaloniaTestApplication(typeof(SollaTro.Tests.HeadlessApp))]

namespace SollaTro.Tests;

/// <summary>
/// The one Avalonia application of the test run (Avalonia starts once per process); tests reach it
/// through <see cref="HeadlessUnitTestSession.GetOrStartForAssembly"/>.
/// </summary>
public sealed class HeadlessApp : Application
{
    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<HeadlessApp>().UseHeadless(new AvaloniaHeadlessPlatformOptions());

    public override void Initialize()
    {
        Resources.MergedDictionaries.Add(new ResourceInclude(new Uri("avares://LoadingIndicators.Avalonia/"))
        {
            Source = new Uri("avares://LoadingIndicators.Avalonia/Themes/LoadingIndicators.axaml")
        });
    }

    public static Task Run(Action action) =>
        HeadlessUnitTestSession.GetOrStartForAssembly(typeof(HeadlessApp).Assembly).Dispatch(action, CancellationToken.None);

    /// <summary>Shows a view model in a headless window, its view found as the app finds it (ViewLocator).</summary>
    public static Window Show(object viewModel)
    {
        var window = new Window { Content = viewModel, DataTemplates = { new SollaTro.App.ViewLocator() }, Styles = { new FluentTheme() } };
        window.Show();
        return window;
    }

    /// <summary>Runs an async test body on the headless UI thread.</summary>
    public static Task OnUi(Func<Task> body) =>
        HeadlessUnitTestSession.GetOrStartForAssembly(typeof(HeadlessApp).Assembly)
            .Dispatch(async () => { await body(); return true; }, CancellationToken.None);

    public static async Task WaitUntil(Func<bool> condition, TimeSpan? timeout = null)
    {
        var end = DateTime.UtcNow + (timeout ?? TimeSpan.FromSeconds(10));
        while (!condition())
        {
            if (DateTime.UtcNow > end)
                throw new TimeoutException("The condition did not hold in time.");
            await Task.Delay(50);
        }
    }
}
