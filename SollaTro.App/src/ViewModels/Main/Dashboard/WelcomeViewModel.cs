using CommunityToolkit.Mvvm.ComponentModel;
using SollaTro.App.Services.Session;

namespace SollaTro.App.ViewModels.Main.Dashboard;

/// <summary>The dashboard's greeting: the signed-in user's name, read again on each activation.</summary>
public sealed partial class WelcomeViewModel : ViewModelBase
{
    private readonly ISessionService _session;

    [ObservableProperty] private string _userName = string.Empty;

    public WelcomeViewModel(ISessionService session)
    {
        _session = session;
        Refresh();
    }

    public void Refresh() => UserName = _session.IsLoggedIn ? _session.Username : string.Empty;
}
