using System.ComponentModel;
using System.Net.NetworkInformation;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using SollaTro.App.Services.Localization;
using SollaTro.Sync;

namespace SollaTro.App.Services.Network;

/// <summary>
/// Window-wide Wi-Fi/Ethernet/offline indicator shared by every upload and every download.
/// Availability events are only a wake-up; each wake-up classifies current operational state,
/// gateway presence and name/type, then the pure stabilizer requires two equal immediate
/// samples before UI and authorization observe the new link. The periodic poll covers radio,
/// carrier, gateway and adapter signals that do not always raise a usable availability event.
/// </summary>
public sealed partial class NetworkStatusService : ObservableObject, IDisposable
{
    [ObservableProperty]
    private bool _isConnected = true;

    [ObservableProperty]
    private bool _isEthernet = true;

    [ObservableProperty]
    private bool _isWireless;

    [ObservableProperty]
    private bool _isDisconnected;

    [ObservableProperty]
    private string _label = string.Empty;

    [ObservableProperty]
    private bool _isBannerVisible;

    [ObservableProperty]
    private string _bannerText = string.Empty;

    private readonly ILocalizationService _loc;
    private readonly NetworkLinkStabilizer _link = new("Disconnected");
    private bool _wasConnected = true;
    private bool _started;
    private CancellationTokenSource? _hideBanner;
    private CancellationTokenSource? _poll;

    public NetworkStatusService(ILocalizationService loc)
    {
        _loc = loc;
        _loc.PropertyChanged += OnLocalizationChanged;
    }

    /// <summary>
    /// The link is back after having been lost: the page resumes delivery by itself — there is
    /// no retry for the person to hunt for, and the same applies to every file after this one.
    /// </summary>
    public event Action? LinkRestored;

    public void Start()
    {
        if (_started)
        {
            return;
        }

        _started = true;

        // No stabilization on the way in: a card that is already connected must be reported
        // connected the moment the page opens, not a poll or two later.
        if (TryClassify(false, out var kind))
        {
            // Reset rather than Observe so the first reading shows at once; if classification
            // fails here, the initial "Disconnected" stays as Shown while the properties keep
            // their connected defaults until a change is confirmed.
            _link.Reset(kind);
            Apply(kind, announce: false);
        }

        NetworkChange.NetworkAvailabilityChanged += OnAvailabilityChanged;
        NetworkChange.NetworkAddressChanged += OnAddressChanged;
        _poll = new CancellationTokenSource();
        _ = PollAsync(_poll.Token);
    }

    public void Dispose()
    {
        NetworkChange.NetworkAvailabilityChanged -= OnAvailabilityChanged;
        NetworkChange.NetworkAddressChanged -= OnAddressChanged;
        _poll?.Cancel();
        _hideBanner?.Cancel();
        _loc.PropertyChanged -= OnLocalizationChanged;
    }

    /// <summary>
    /// 500 ms is the visible tick that reads no different from an immediate swap;
    /// NetworkChange is told the same thing a moment sooner when the OS raises it.
    /// </summary>
    private async Task PollAsync(CancellationToken token)
    {
        using var timer = new PeriodicTimer(TimeSpan.FromMilliseconds(500));

        try
        {
            while (await timer.WaitForNextTickAsync(token).ConfigureAwait(false))
            {
                // A failed read is skipped rather than fed in as Disconnected, so a transient API
                // error cannot count as a sample.
                if (TryClassify(false, out var kind))
                {
                    // Observe runs on the UI thread, so the stabilizer state is only touched from
                    // one thread even though the timer and the NetworkChange events fire
                    // elsewhere.
                    Dispatch(() => Observe(kind, announce: true));
                }
            }
        }
        catch (OperationCanceledException)
        {
        }
    }

    private void OnLocalizationChanged(object? sender, PropertyChangedEventArgs e) =>
        RefreshLabels();

    private void OnAvailabilityChanged(object? sender, NetworkAvailabilityEventArgs e)
    {
        // On Windows an unavailable network is taken as offline at once, even if an adapter
        // still shows a stale gateway.
        var forceOffline = OperatingSystem.IsWindows() && !e.IsAvailable;

        if (TryClassify(forceOffline, out var kind))
        {
            Dispatch(() => Observe(kind, announce: true));
        }
    }

    private void OnAddressChanged(object? sender, EventArgs e)
    {
        if (TryClassify(false, out var kind))
        {
            Dispatch(() => Observe(kind, announce: true));
        }
    }

    private static bool TryClassify(bool forceOffline, out string kind)
    {
        try
        {
            kind = NetworkLinkClassifier.Classify(
                NetworkInterface.GetAllNetworkInterfaces(), forceOffline);
            return true;
        }
        catch (NetworkInformationException)
        {
            kind = NetworkLinkClassifier.Disconnected;
            return false;
        }
    }

    private void Observe(string kind, bool announce)
    {
        if (_link.Observe(kind))
        {
            Apply(kind, announce);
        }
    }

    private void Apply(string kind, bool announce)
    {
        var connected = kind != NetworkLinkClassifier.Disconnected;
        // The banner and LinkRestored react only to connected/offline flips; switching between
        // Ethernet and Wireless updates the label silently.
        var changed = connected != _wasConnected;
        _wasConnected = connected;

        // The transfer gate is set before the bound properties, so transfer logic sees the new
        // state no later than the UI does.
        SollaTro.Sync.TransferNetworkGate.IsOnline = connected;

        IsConnected = connected;
        IsEthernet = kind == NetworkLinkClassifier.Ethernet;
        IsWireless = kind == NetworkLinkClassifier.Wireless;
        IsDisconnected = !connected;
        Label = LabelFor(kind);

        if (!announce || !changed)
        {
            return;
        }

        // A pending hide from an earlier restore is cancelled so it cannot hide the new banner.
        _hideBanner?.Cancel();

        if (connected)
        {
            BannerText = _loc["TransferData.Network.Restored"];
            IsBannerVisible = true;
            var hide = new CancellationTokenSource();
            _hideBanner = hide;
            _ = HideBannerLaterAsync(hide.Token);
            // Raised after the banner is shown and only on a confirmed transition back from
            // offline, never on the initial reading.
            LinkRestored?.Invoke();
        }
        else
        {
            // While disconnected the banner stays.
            BannerText = _loc["TransferData.Network.Lost"];
            IsBannerVisible = true;
        }
    }

    private async Task HideBannerLaterAsync(CancellationToken token)
    {
        try
        {
            await Task.Delay(TimeSpan.FromSeconds(2), token).ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
            return;
        }

        Dispatch(() =>
        {
            // Rechecked on the UI thread: a cancel or a drop that arrives after the delay keeps
            // the banner visible.
            if (!token.IsCancellationRequested && IsConnected)
            {
                IsBannerVisible = false;
            }
        });
    }

    /// <summary>
    /// Rebuilt from the current flags instead of the last kind, so a language change never re-runs
    /// the stabilizer or the banner.
    /// </summary>
    private void RefreshLabels() => Dispatch(() =>
    {
        // Same status keys as LabelFor.
        Label = IsDisconnected
            ? _loc["TransferData.StatusBar.Disconnected"]
            : IsWireless
                ? _loc["TransferData.StatusBar.Wireless"]
                : _loc["TransferData.StatusBar.Ethernet"];

        if (IsBannerVisible)
        {
            BannerText = IsConnected
                ? _loc["TransferData.Network.Restored"]
                : _loc["TransferData.Network.Lost"];
        }
    });

    private string LabelFor(string kind) => kind switch
    {
        NetworkLinkClassifier.Wireless => _loc["TransferData.StatusBar.Wireless"],
        NetworkLinkClassifier.Disconnected => _loc["TransferData.StatusBar.Disconnected"],
        _ => _loc["TransferData.StatusBar.Ethernet"]
    };

    private static void Dispatch(Action action)
    {
        if (Dispatcher.UIThread.CheckAccess())
        {
            action();
        }
        else
        {
            Dispatcher.UIThread.Post(action);
        }
    }
}
