using CommunityToolkit.Mvvm.ComponentModel;
using SollaTro.App.ViewModels;
using SollaTro.App.ViewModels.Main;
using SollaTro.App.ViewModels.Starter;
using SollaTro.Core;
using SollaTro.Sync;
using TalbeMex.Core;
using Microsoft.Extensions.DependencyInjection;

namespace SollaTro.App.Services.Navigation;

public sealed partial class NavigationService : ObservableObject, INavigationService
{
    private readonly IServiceProvider _services;

    [ObservableProperty]
    private ViewModelBase? _currentViewModel;

    public NavigationService(IServiceProvider services)
    {
        _services = services;
    }

    public void NavigateToStarter()
    {
        var starter = _services.GetRequiredService<StarterContainerViewModel>();
        starter.ShowLogin(true);
        starter.Activate();
        starter.CheckForUpdateOnOpened();
        // Set after activation so the bound view receives a starter that is already prepared.
        CurrentViewModel = starter;
    }

    public void NavigateToMain()
    {
        // This only reaches the starter shown earlier if the container returns the same instance
        // on each resolve.
        _services.GetRequiredService<StarterContainerViewModel>().Deactivate();

        // Reset the shell and its header each time the main screen is entered,
        // so nothing carries over from the previous session.
        var shell = _services.GetRequiredService<MainShellViewModel>();
        shell.Header.ResetForNewSession();
        shell.ResetForNewSession();

        // Nothing should be left hanging in the queue from a previous session
        // ---- discard any stale pending job(s).
        var coordinator = _services.GetRequiredService<SyncInputJobCoordinator>();
        coordinator.Flush();

        // Assigned last so the change notification fires only after the shell is reset and the
        // queue is flushed.
        CurrentViewModel = shell;
    }
}
