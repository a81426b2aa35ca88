// Build placeholder, compiled only while the main shell (ViewModels/Main, Views/Main) is left out of
// the build: see SollaTro.App.csproj. It stands for ViewModels/Main/MainShellViewModel.cs with the
// members NavigationService calls, and starts the session services on entry as that class does.
// It goes when the main shell joins the build.
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.Services.Session;
using SollaTro.Core.Realtime;

namespace SollaTro.App.ViewModels.Main;

public sealed class MainShellViewModel(IServiceProvider services, ISessionService session) : ViewModelBase
{
    public HeaderPlaceholder Header { get; } = new();

    public void ResetForNewSession()
    {
        if (!session.IsLoggedIn)
            return;
        services.GetRequiredService<SessionTokenRefreshService>().Start();
        _ = services.GetRequiredService<IRealtimeService>().ConnectAsync(session.UserId, session.AccessToken);
    }

    public sealed class HeaderPlaceholder
    {
        public void ResetForNewSession() { }
    }
}
