/*
 * Holds the state of a dashboard cashback highlight that a view binds to: whether it shows, its
 * text, its name, its colours and a countdown in seconds. The constructor registers the instance
 * with the given messenger, or with the default weak-reference messenger when none is given. It
 * also starts a background loop that lowers TimeLeft by one each second. Each dashboard server
 * status message hides the highlight. ClearForSignOut hides it, clears its text and zeroes the
 * countdown, but keeps the colours.
 */
namespace SollaTro.App.ViewModels.Main.Dashboard;

using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using SollaTro.App.Services.Session;
using SollaTro.Core.Business.Interface;

public sealed partial class CreditbackHighlightViewModel : ViewModelBase,
    CommunityToolkit.Mvvm.Messaging.IRecipient<Messaging.DashboardServerStatusMessage>
{
    private readonly ICreditbackManager _creditbackManager;
    private readonly ISessionService _session;

    [ObservableProperty] private bool _isCashbackVisible;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(TimeLeftDisplay))]
    private long _timeLeft;

    /// <summary>
    /// Shows only the hours, minutes and seconds part: 3725 seconds gives 01:02:05. Every change to
    /// TimeLeft also raises a change notice for this property.
    /// </summary>
    public string TimeLeftDisplay => TimeSpan.FromSeconds(TimeLeft).ToString(@"hh\:mm\:ss");

    [ObservableProperty] private string _cashbackMessage = string.Empty;
    [ObservableProperty] private string _cashbackName = string.Empty;
    [ObservableProperty] private string _cashbackBackgroundColor = "#BAA110";
    [ObservableProperty] private string _cashbackTextColor = "#FFFFFF";

    public CreditbackHighlightViewModel(
        ICreditbackManager creditbackManager,
        ISessionService session,
        CommunityToolkit.Mvvm.Messaging.IMessenger? messenger = null)
    {
        _creditbackManager = creditbackManager;
        _session = session;
        (messenger ?? CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default).RegisterAll(this);
        _ = CountdownLoopAsync();
    }

    public void Receive(Messaging.DashboardServerStatusMessage message) => _ = Refresh();

    public void ClearForSignOut()
    {
        IsCashbackVisible = false;
        CashbackMessage = string.Empty;
        CashbackName = string.Empty;
        TimeLeft = 0;
    }

    private Task Refresh()
    {
        IsCashbackVisible = false;
        return Task.CompletedTask;
    }

    private async Task CountdownLoopAsync()
    {
        while (true)
        {
            await Task.Delay(TimeSpan.FromSeconds(1));
            // The loop keeps waking each second for the life of the instance, but the count stops
            // at zero and never goes negative.
            if (TimeLeft > 0)
            {
                TimeLeft--;
            }
        }
    }
}
