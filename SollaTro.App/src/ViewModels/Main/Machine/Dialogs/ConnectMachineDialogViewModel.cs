/*
 * Backs a dialog that turns a rented machine and a chosen gateway and protocol into remote-desktop
 * connection info, or saves an .rdp file for that machine. Each entry point (Initialize,
 * LoadForRetryAsync, ConnectAutomaticallyAsync) first sets Machine and the mode, then fills
 * Gateways from the catalog's cached or fetched snapshot and picks SelectedGateway. The Connect
 * commands then go through FetchConnectionInfoAsync. The VIETNAM code gets a server-issued .rdp
 * file that is parsed. Any other code gets a direct host and port resolved from the gateway's
 * Domain. WebRTC wraps an RDP fallback, and Linux always forces the Vietnam gateway.
 */
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TalbeMex.Core;
using SollaTro.App.Services;
using SollaTro.App.Services.Clipboard;
using SollaTro.App.Services.FileSave;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Session;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Common;
using SollaTro.Core.Dto.Content.Machine;
using SollaTro.Core.Entity.Machine;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Helper;
using Newtonsoft.Json;

namespace SollaTro.App.ViewModels.Main.Machine.Dialogs;

/// <summary>
/// Remote-connect dialog. Lets the user pick a gateway and protocol, then either
/// resolves the connection info for the remote session or saves an .rdp file.
/// </summary>
public sealed partial class ConnectMachineDialogViewModel : DialogViewModelBase<ConnectMachineDialogResult>
{
    private readonly IRentalManager _rentalManager;
    private readonly ISessionService _session;
    private readonly IFileSaveService _fileSave;
    private readonly ILocalizationService _loc;
    private readonly IClipboardService _clipboard;
    private readonly RemoteGatewayCatalog _gateways;
    /// <summary>
    /// Gateway codes compared case-insensitively after trimming; VIETNAM is the only route that
    /// asks the server for an .rdp file.
    /// </summary>
    private const string VietnamGatewayCode = "VIETNAM";
    /// <summary>
    /// Domain given to synthesized Vietnam gateway entries, and filled into an existing Vietnam
    /// entry whose Domain is blank.
    /// </summary>
    private const string VietnamPingDomain = "203.0.113.36";
    private const string SeoulGatewayCode = "AP-NORTHEAST-2";
    private const string GlobalGatewayCode = "AP-SOUTHEAST-1";

    [ObservableProperty]
    private MachineDto? _machine;

    [ObservableProperty]
    private GatewayStatusEntity? _selectedGateway;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsWebRtcSelected))]
    private RemoteProtocolChoice? _selectedProtocol;

    /// <summary>
    /// WebRTC is offered only when the signed-in username equals this value, ignoring case and
    /// surrounding spaces.
    /// </summary>
    private const string WebRtcUsername = "webrtcpilot";

    /// <summary>
    /// All three conditions must hold; download mode excludes WebRTC because only RDP can be
    /// written to a file.
    /// </summary>
    public bool IsWebRtcAvailable =>
        OperatingSystem.IsWindows() && !IsDownloadRdp &&
        string.Equals(_session.Username?.Trim(), WebRtcUsername, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Checks availability again, so a WebRTC choice left selected after switching to download mode
    /// still counts as not selected.
    /// </summary>
    public bool IsWebRtcSelected => IsWebRtcAvailable && SelectedProtocol?.Protocol == RemoteDesktopProtocol.WebRtcDirect;

    // Default false = connect mode; true = rdp-download mode.
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Title))]
    [NotifyPropertyChangedFor(nameof(IsWebRtcAvailable))]
    [NotifyPropertyChangedFor(nameof(IsWebRtcSelected))]
    private bool _isDownloadRdp;

    /// <summary>
    /// Recomputed on each read; the attribute on _isDownloadRdp raises the change notification when
    /// the mode flips.
    /// </summary>
    public string Title => IsDownloadRdp
        ? _loc["Machine.Connect.DownloadTitle"]
        : _loc["Machine.Connect.ConnectTitle"];

    /// <summary>
    /// Filled by ApplySnapshot; EnsureVietnamGateway appends to it and ChooseDefaultGateway may
    /// insert into it, so it can hold entries that no snapshot contained.
    /// </summary>
    public ObservableCollection<GatewayStatusEntity> Gateways { get; } = new();
    public ObservableCollection<RemoteProtocolChoice> Protocols { get; } = new();

    public ConnectMachineDialogViewModel(
        IRentalManager rentalManager,
        ISessionService session,
        IFileSaveService fileSave,
        ILocalizationService loc,
        IClipboardService clipboard,
        RemoteGatewayCatalog gateways)
    {
        _rentalManager = rentalManager;
        _session = session;
        _fileSave = fileSave;
        _loc = loc;
        _clipboard = clipboard;
        _gateways = gateways;
    }

    [RelayCommand]
    private async Task CopyRemotePassword()
    {
        // A null Machine or a blank password does nothing and shows no notification.
        var pwd = Machine?.RemotePassword;
        if (string.IsNullOrWhiteSpace(pwd))
            return;
        await _clipboard.SetTextAsync(pwd);
        Notify(_loc["Machine.Detail.RemotePasswordCopied"], Messaging.NotificationLevel.Info);
    }

    [RelayCommand]
    private void ToggleRemotePasswordVisibility() =>
        Machine?.ToggleRemotePasswordVisible();

    public void Initialize(
        MachineDto machine,
        bool startInDownloadMode = false)
    {
        // Order matters: IsDownloadRdp must be set before BuildProtocols, because
        // IsWebRtcAvailable reads it. Gateways load without being awaited; LoadGatewaysAsync
        // catches its own errors, so the discarded task does not fault silently.
        Machine = machine;
        IsDownloadRdp = startInDownloadMode;
        BuildProtocols();
        _ = LoadGatewaysAsync(null, true);
    }

    /// <summary>
    /// Connect mode without showing the dialog: loads the gateway list without
    /// region-based ordering and resolves the connection info for the default
    /// gateway selection.
    /// </summary>
    public async Task<RemoteDesktopConnectionInfo?> ConnectAutomaticallyAsync(MachineDto machine)
    {
        // BuildProtocols is not called here, so SelectedProtocol keeps its earlier value; if it
        // was never set, IsWebRtcSelected is false and the RDP path is used.
        Machine = machine;
        IsDownloadRdp = false;
        await LoadGatewaysAsync(null, false);

        return await FetchConnectionInfoAsync();
    }

    public async Task LoadForRetryAsync(MachineDto machine, string? preferredGatewayCode)
    {
        Machine = machine;
        IsDownloadRdp = false;
        BuildProtocols();
        // A preferredGatewayCode matching a listed NameCode wins over regional ordering in
        // PickGateway; an unknown code falls through to the normal choice.
        await LoadGatewaysAsync(preferredGatewayCode, true);
    }

    public Task<RemoteDesktopConnectionInfo?> ConnectSelectedGatewayAsync()
        => FetchConnectionInfoAsync();

    public static string PreferredGatewayCode(RemoteDesktopConnectionInfo connection)
    {
        // For a WebRTC connection the gateway is read from its embedded RDP fallback, when it has
        // one.
        var connectionInfo = connection.Protocol == RemoteDesktopProtocol.WebRtcDirect
            ? connection.RdpFallback ?? connection
            : connection;

        // An explicit GatewayCode wins; otherwise the host and gateway hostnames are mapped to
        // known codes. A connection that uses no gateway, or whose hostname is not recognised,
        // maps to the Vietnam code.
        if (!string.IsNullOrWhiteSpace(connectionInfo.GatewayCode))
            return connectionInfo.GatewayCode.Trim();
        if (string.Equals(connectionInfo.Host?.Trim(), "rdg.gateway.example", StringComparison.OrdinalIgnoreCase))
            return "GLOBAL-2";
        if (!connectionInfo.IsGateway || string.IsNullOrWhiteSpace(connectionInfo.GatewayHostname))
            return VietnamGatewayCode;

        return connectionInfo.GatewayHostname.Trim().ToLowerInvariant() switch
        {
            "rdpgw7.gateway.example" => SeoulGatewayCode,
            "rdpgw8.gateway.example" => GlobalGatewayCode,
            "rdpgw4.gateway.example" => "EU-WEST-1",
            "rdpgw6.gateway.example" => "SA-EAST-1",
            "rdpgw3.gateway.example" => "US-EAST-1",
            "rdpgw5.gateway.example" => "US-WEST-1",
            "rdpgw1.gateway.example" => "EU-CENTRAL-1",
            "rdpgw9.gateway.example" => "AP-SOUTH-1",
            _ => VietnamGatewayCode,
        };
    }

    private async Task LoadGatewaysAsync(string? preferredGatewayCode = null, bool selectByRegion = false)
    {
        // A cached snapshot is applied synchronously with no busy indicator, and no network wait
        // happens on that path.
        if (TryApplyCached(preferredGatewayCode, selectByRegion))
            return;

        try
        {
            IsBusy = true;

            var snapshot = await _gateways.GetAsync();
            if (snapshot is null)
            {
                // When the fetch fails or returns nothing, the dialog still ends up with a
                // selectable gateway: the Vietnam entry is added to Gateways if it is missing,
                // then selected.
                Notify(_loc["Machine.Connect.LoadGatewaysError"], Messaging.NotificationLevel.Error);
                EnsureVietnamGateway();
                SelectedGateway = EnsureVietnamGateway();
                return;
            }

            ApplySnapshot(snapshot, preferredGatewayCode, selectByRegion);
        }
        catch (Exception)
        {
            Notify(_loc["Machine.Connect.LoadGatewaysError"], Messaging.NotificationLevel.Error);
            EnsureVietnamGateway();
            SelectedGateway = EnsureVietnamGateway();
        }
        finally
        {
            IsBusy = false;
        }
    }

    private bool TryApplyCached(string? preferredGatewayCode, bool selectByRegion)
    {
        // False means no cached snapshot, and the caller then fetches one from the catalog.
        if (!_gateways.TryCopy(out var snapshot))
            return false;

        ApplySnapshot(snapshot, preferredGatewayCode, selectByRegion);
        // Warm is called only after the cached copy has been applied, so the dialog never waits on
        // it.
        _gateways.Warm();
        return true;
    }

    private void ApplySnapshot(RemoteGatewaySnapshot snapshot, string? preferredGatewayCode, bool selectByRegion)
    {
        Gateways.Clear();
        // Reordering works on a copy, so a preferred gateway moved first, or a Vietnam entry
        // inserted, changes only this dialog's list.
        var list = snapshot.Gateways.ToList();
        if (selectByRegion)
            PlacePreferredGatewayFirst(list, snapshot.CountryCode);
        foreach (var gateway in list)
            Gateways.Add(gateway);

        AppLog.Info(typeof(ConnectMachineDialogViewModel),
            $"Gateway list for machine {Machine?.Id} (machineOS={Machine?.OperatingSystem}, " +
            $"forceVietnam={ForceVietnamGateway}, country={snapshot.CountryCode}): " +
            string.Join(", ", Gateways.Select(g => g.NameCode + "/" + g.Name)));
        // The country code is passed only when selectByRegion is true; otherwise PickGateway skips
        // the country rule.
        SelectedGateway = PickGateway(preferredGatewayCode, selectByRegion ? snapshot.CountryCode : null, selectByRegion);
    }

    /// <summary>
    /// Checked at every selection and connect, so on Linux any user choice is replaced by the
    /// Vietnam gateway.
    /// </summary>
    private static bool ForceVietnamGateway => RuntimeInformation.IsOSPlatform(OSPlatform.Linux);

    private SollaTro.Core.Entity.Machine.GatewayStatusEntity? PickGateway(
        string? preferredGatewayCode, string? countryCode, bool selectByCountry)
    {
        // Priority order: an explicitly preferred code present in Gateways, then the Linux
        // override, then the country default, then the first listed gateway, then a synthesized
        // Vietnam entry. The last step means the result is never null.
        if (!string.IsNullOrWhiteSpace(preferredGatewayCode) &&
            Gateways.FirstOrDefault(g => string.Equals(g.NameCode?.Trim(), preferredGatewayCode.Trim(), StringComparison.OrdinalIgnoreCase))
            is { } preferred)
        {
            return preferred;
        }

        if (ForceVietnamGateway)
        {
            return EnsureVietnamGateway();
        }
        if (selectByCountry &&
            ChooseDefaultGateway(Gateways, countryCode) is { } gateway)
        {
            return gateway;
        }

        return Gateways.FirstOrDefault() ?? EnsureVietnamGateway();
    }

    public static GatewayStatusEntity? ChooseDefaultGateway(
        IList<GatewayStatusEntity> gateways, string? countryCode)
    {
        // Matching is on the normalized code, so "vnm", " VN " and "vn" all take the Vietnam
        // branch.
        var normalized = NormalizeCountry(countryCode);
        if (normalized == "VN")
        {
            var vietnam = gateways.FirstOrDefault(g => IsVietnamGateway(g.NameCode));
            if (vietnam is not null)
                return vietnam;
            // The list passed in is changed here: a Vietnam entry is inserted at index 0 when none
            // exists, and PlacePreferredGatewayFirst then finds it already first.
            vietnam = new GatewayStatusEntity
            {
                Name = "Vietnam",
                NameCode = VietnamGatewayCode,
                Description = "Vietnam",
                Country = "Vietnam",
                Domain = VietnamPingDomain,
                TimeDelay = 0,
            };
            gateways.Insert(0, vietnam);
            return vietnam;
        }

        if (normalized == "KR")
        {
            // For Korea: Seoul by code or name, then Global, then the first entry. Null is
            // returned only for an empty list.
            return FindGateway(gateways, SeoulGatewayCode, "Seoul")
                ?? FindGateway(gateways, GlobalGatewayCode, "Global")
                ?? (gateways.Count > 0 ? gateways[0] : null);
        }

        // Every other country, including an empty or null code, prefers Global, then the first
        // entry.
        return FindGateway(gateways, GlobalGatewayCode, "Global")
            ?? (gateways.Count > 0 ? gateways[0] : null);
    }

    public static void PlacePreferredGatewayFirst(IList<GatewayStatusEntity> gateways, string? countryCode)
    {
        var target = ChooseDefaultGateway(gateways, countryCode);
        if (target is null)
            return;

        // Searches by reference, not by code, so it finds exactly the instance
        // ChooseDefaultGateway returned.
        var index = -1;
        for (var i = 0; i < gateways.Count; i++)
        {
            if (ReferenceEquals(gateways[i], target))
            {
                index = i;
                break;
            }
        }
        // -1 (not found) and 0 (already first) both leave the list unchanged. Example: [Global,
        // Seoul] with country "KR" finds Seoul at index 1 and gives [Seoul, Global].
        if (index <= 0)
            return;

        gateways.RemoveAt(index);
        gateways.Insert(0, target);
    }

    private static GatewayStatusEntity? FindGateway(IList<GatewayStatusEntity> gateways, string code, string name)
    {
        // A NameCode match is tried on the whole list before any display-name match, so a gateway
        // with the right code beats an earlier one with the right name.
        var exact = gateways.FirstOrDefault(g =>
            string.Equals(g.NameCode?.Trim(), code, StringComparison.OrdinalIgnoreCase));
        if (exact is not null)
            return exact;
        return gateways.FirstOrDefault(g =>
            string.Equals(g.Name?.Trim(), name, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// A null code gives an empty string; any other code is returned trimmed and upper-cased, e.g.
    /// " us " becomes "US".
    /// </summary>
    private static string NormalizeCountry(string? countryCode) =>
        countryCode?.Trim().ToUpperInvariant() switch
        {
            "VN" or "VNM" => "VN",
            "KR" or "KOR" => "KR",
            var value => value ?? string.Empty,
        };

    private static bool IsVietnamGateway(string? gatewayCode) =>
        string.Equals(gatewayCode?.Trim(), VietnamGatewayCode, StringComparison.OrdinalIgnoreCase);

    private GatewayStatusEntity EnsureVietnamGateway()
    {
        // Reuses an existing Vietnam entry rather than adding a duplicate. Unlike
        // ChooseDefaultGateway, a new entry is appended at the end, not inserted first.
        var existing = Gateways.FirstOrDefault(g => IsVietnamGateway(g.NameCode));
        if (existing is not null)
        {
            if (string.IsNullOrWhiteSpace(existing.Domain))
                existing.Domain = VietnamPingDomain;
            return existing;
        }

        var vietnam = new GatewayStatusEntity
        {
            Name = "Vietnam",
            NameCode = VietnamGatewayCode,
            Description = "Vietnam",
            Country = "Vietnam",
            Domain = VietnamPingDomain,
            TimeDelay = 0,
        };
        Gateways.Add(vietnam);
        return vietnam;
    }

    private RemoteDesktopConnectionInfo? ConnectDirectGateway(GatewayStatusEntity gateway)
    {
        // The order here is IP, then remote, then backup address. DirectRdpFallback uses a
        // different order: remote, then backup, then IP.
        var machineAddress = FirstNonEmpty(
            Machine?.IpAddress,
            Machine?.RemoteAddress,
            Machine?.BackupRemoteAddress);

        if (!Global2Remote.TryDirectAddress(gateway.Domain, machineAddress, out var host, out var port))
        {
            // The message names the gateway by Name, or by NameCode when Name is blank.
            var region = string.IsNullOrWhiteSpace(gateway.Name) ? gateway.NameCode : gateway.Name;
            // Chooses between two errors: if the gateway Domain passes TryServerHost, the machine
            // address is blamed; otherwise the gateway's server is reported missing.
            var key = Global2Remote.TryServerHost(gateway.Domain, out _)
                ? "Machine.Connect.Global2AddressMissing"
                : "Machine.Connect.ServerGatewayMissing";
            Notify(string.Format(_loc[key], region), Messaging.NotificationLevel.Error);
            return null;
        }

        AppLog.Info(typeof(ConnectMachineDialogViewModel),
            $"{gateway.NameCode} connect machine {Machine?.Id} {host}:{port} from ip={machineAddress}");

        // The direct route carries no RD gateway settings, but it keeps the gateway code, which
        // PreferredGatewayCode later reads back.
        return RemoteConnectionFactory.FromRdp(
            host,
            port,
            Machine?.RemoteUser ?? string.Empty,
            isGateway: false,
            gatewayHostname: string.Empty,
            domain: string.Empty,
            gatewayCode: gateway.NameCode);
    }

    /// <summary>A machine that is off gets "start and connect" in place of "connect".</summary>
    public bool IsMachineRunning => Machine?.IsRunning ?? false;

    /// <summary>
    /// IsMachineRunning is computed from Machine, so the generated change hook has to raise its
    /// notification by hand.
    /// </summary>
    partial void OnMachineChanged(MachineDto? value) => OnPropertyChanged(nameof(IsMachineRunning));

    /// <summary>Boots the machine (rental/boot), then connects as Connect does.</summary>
    [RelayCommand]
    private async Task StartAndConnect()
    {
        // The dialog stays open on boot failure; only a response with Result Success goes on to
        // Connect.
        if (Machine is null)
            return;
        var request = new BootMachineRequest
        {
            AccessToken = _session.AccessToken ?? string.Empty,
            DeviceInformation = DeviceInformationBuilder.Build(),
            MachineId = Machine.Id,
        };
        // The blocking BootMachine call runs on a worker thread so the UI thread stays free.
        var boot = TryDeserialize<BootMachineResponse>(ExtractApiJson(await Task.Run(() => _rentalManager.BootMachine(request))));
        if (boot?.Result != ExecutionResult.Status.Success)
        {
            Notify(_loc["Machine.Boot.Failed"], Messaging.NotificationLevel.Error);
            return;
        }
        await Connect();
    }

    [RelayCommand]
    private async Task Connect()
    {
        var connection = await FetchConnectionInfoAsync();
        // A null result means a notification or log entry has already been produced, or no gateway
        // was selected. The dialog stays open so the user can pick another gateway.
        if (connection is null)
            return;
        Close(new ConnectMachineDialogResult(connection));
    }

    private async Task<RemoteDesktopConnectionInfo?> FetchConnectionInfoAsync()
    {
        if (Machine is null)
            return null;

        // The Linux override is applied again here, in case the selection changed after loading.
        if (ForceVietnamGateway)
        {
            SelectedGateway = EnsureVietnamGateway();
        }

        // The WebRTC path is checked before the null-gateway guard because it always uses the
        // Vietnam route for its fallback and ignores SelectedGateway.
        if (IsWebRtcSelected)
        {
            return await FetchWebRtcAsync();
        }

        if (SelectedGateway is null)
            return null;

        RemoteDesktopConnectionInfo? connection;
        try
        {
            // The finally block resets IsBusy even when FetchRdpAsync throws.
            IsBusy = true;
            connection = await FetchRdpAsync(SelectedGateway.NameCode);
        }
        finally
        {
            IsBusy = false;
        }
        return connection;
    }

    private void BuildProtocols()
    {
        Protocols.Clear();
        // RDP is always first and is selected on every rebuild, so a rebuild resets any earlier
        // WebRTC choice.
        Protocols.Add(new RemoteProtocolChoice(RemoteDesktopProtocol.Rdp, _loc["Machine.Connect.ProtocolRdp"]));
        if (IsWebRtcAvailable)
            Protocols.Add(new RemoteProtocolChoice(RemoteDesktopProtocol.WebRtcDirect, _loc["Machine.Connect.ProtocolWebRtc"]));
        SelectedProtocol = Protocols[0];
    }

    private async Task<RemoteDesktopConnectionInfo?> FetchWebRtcAsync()
    {
        try
        {
            IsBusy = true;
            // The RDP fallback is resolved before the session is created, so every failure path
            // below can return a usable RDP connection instead of null.
            var fallback = await FetchRdpAsync(VietnamGatewayCode) ?? DirectRdpFallback();
            var request = new CreateWebRtcSessionRequest
            {
                AccessToken = _session.AccessToken ?? string.Empty,
                DeviceInformation = DeviceInformationBuilder.Build(),
                MachineId = Machine!.Id,
            };
            var result = await Task.Run(() => _rentalManager.CreateWebRtcSession(request));
            var json = ExtractApiJson(result);
            // When session creation fails, the user gets a warning rather than an error, and RDP
            // goes ahead without WebRTC.
            if (json is null)
            {
                WebRtcDiagnostics.Warn($"create session failed machine={Machine.Id}");
                Notify(_loc["Machine.Connect.WebRtcFailed"], Messaging.NotificationLevel.Warning);
                return fallback;
            }

            var session = JsonConvert.DeserializeObject<CreateWebRtcSessionResponse>(json)?.Data;
            // A session counts as usable only with a non-empty SessionId and a non-blank Token.
            if (session is null || session.SessionId == Guid.Empty || string.IsNullOrWhiteSpace(session.Token))
            {
                WebRtcDiagnostics.Warn($"create session failed machine={Machine.Id}");
                Notify(_loc["Machine.Connect.WebRtcFailed"], Messaging.NotificationLevel.Warning);
                return fallback;
            }

            // Address and UDP port fall back to the RDP host and the default media port when the
            // session leaves them empty or zero. The fallback connection is embedded in the
            // result.
            var connection = RemoteConnectionFactory.FromWebRtc(
                string.IsNullOrWhiteSpace(session.Address) ? fallback.Host : session.Address,
                session.UdpPort > 0 ? session.UdpPort : WebRtcMediaPorts.DefaultUdpPort,
                fallback.Username,
                session.SessionId.ToString(),
                session.Token,
                Machine.Id,
                fallback);
            WebRtcDiagnostics.SessionCreated(connection);
            return connection;
        }
        finally
        {
            IsBusy = false;
        }
    }

    private async Task<RemoteDesktopConnectionInfo?> FetchRdpAsync(string gatewayCode)
    {
        // Only the Vietnam code goes to the server; every other code is resolved locally from the
        // gateway's Domain.
        if (!IsVietnamGateway(gatewayCode))
        {
            // The code is looked up in Gateways first. SelectedGateway is used only when its code
            // matches, which covers a selected gateway that is not in the list.
            var picked = Gateways.FirstOrDefault(g =>
                string.Equals(g.NameCode?.Trim(), gatewayCode?.Trim(), StringComparison.OrdinalIgnoreCase));
            if (picked is null)
            {
                if (string.Equals(SelectedGateway?.NameCode?.Trim(), gatewayCode?.Trim(), StringComparison.OrdinalIgnoreCase))
                    picked = SelectedGateway;
            }
            return picked is null ? null : ConnectDirectGateway(picked);
        }

        // Vietnam: download the .rdp from the server API and take its address,
        // username and gateway settings from the file.
        var fromRdpFile = await TryFetchRdpFromGatewayFileAsync(VietnamGatewayCode);
        // A parsed file is preferred; its host, user and domain come from the server rather than
        // from MachineDto.
        if (fromRdpFile is not null)
        {
            AppLog.Info(typeof(ConnectMachineDialogViewModel),
                $"Vietnam connect via .rdp host={fromRdpFile.Host}:{fromRdpFile.Port} user={fromRdpFile.Username}");
            return fromRdpFile;
        }

        AppLog.Warn(typeof(ConnectMachineDialogViewModel),
            $"Vietnam .rdp download failed for machine {Machine?.Id}; falling back to MachineDto addresses " +
            $"(remote={Machine?.RemoteAddress}, backup={Machine?.BackupRemoteAddress}, ip={Machine?.IpAddress})");
        // Because of this fallback, the Vietnam route never returns null once Machine is set.
        return DirectRdpFallback();
    }

    private async Task<RemoteDesktopConnectionInfo?> TryFetchRdpFromGatewayFileAsync(string gatewayCode)
    {
        if (Machine is null)
            return null;

        try
        {
            var request = new DownloadRdpFileRequest
            {
                AccessToken = _session.AccessToken ?? string.Empty,
                DeviceInformation = DeviceInformationBuilder.Build(),
                MachineId = Machine.Id,
                GatewayId = gatewayCode,
            };
            var result = await Task.Run(() => _rentalManager.DownloadRdpFile(request));
            var json = ExtractApiJson(result);
            if (json is null)
                return null;
            var response = JsonConvert.DeserializeObject<DownloadRdpFileResponse>(json);
            // A non-zero Result, missing Data or empty Data all count as failure, and the caller
            // falls back to MachineDto addresses.
            if (response is null || response.Result != 0 || response.Data is null || response.Data.Length == 0)
                return null;
            return ParseRdpFileConnection(response.Data, gatewayCode);
        }
        catch (Exception ex)
        {
            // Exceptions are logged and turned into null, so a bad download or parse leads to the
            // fallback rather than an error.
            AppLog.Warn(typeof(ConnectMachineDialogViewModel),
                $"Download/parse .rdp for {gatewayCode} failed: {ex.Message}");
            return null;
        }
    }

    /// <summary>
    /// Renderer .rdp files sometimes pass <c>username:s:TalbeMexGPU\user</c> which some
    /// Windows RDP clients mangle into a selected <c>DOMAIN\user</c> login.
    /// Keep gateway routing; drop the local-domain prefix from username.
    /// </summary>
    public static byte[] WithUsernameOnly(byte[] data)
    {
        // A null array becomes an empty one; an empty array is returned as it is.
        if (data is null || data.Length == 0)
            return data ?? Array.Empty<byte>();

        Encoding encoding;
        int bomLength = 0;
        // A UTF-16 BOM is detected and skipped for decoding, then written back below, since
        // GetBytes emits no preamble. Everything else is decoded as UTF-8.
        if (data.Length >= 2 && data[0] == 0xFF && data[1] == 0xFE)
        {
            encoding = Encoding.Unicode;
            bomLength = 2;
        }
        else if (data.Length >= 2 && data[0] == 0xFE && data[1] == 0xFF)
        {
            encoding = Encoding.BigEndianUnicode;
            bomLength = 2;
        }
        else
        {
            encoding = Encoding.UTF8;
        }

        var text = encoding.GetString(data, bomLength, data.Length - bomLength);

        // Multiline and case-insensitive: the first backslash-separated segment of each username
        // line is dropped. Example: "username:s:PC\alice" becomes "username:s:alice". "A\B\c"
        // loses only "A\".
        var updated = Regex.Replace(
            text,
            @"(?im)^(username:s:)[^\\\r\n]+\\([^\r\n]*)",
            "$1$2");
        // When nothing matched, the same array instance is returned, not a re-encoded copy.
        if (updated == text)
            return data;

        var payload = encoding.GetBytes(updated);
        if (bomLength == 0)
            return payload;

        // For both UTF-16 encodings the preamble equals the BOM detected above, so the output
        // keeps the input's byte order.
        var preamble = encoding.GetPreamble();
        var result = new byte[preamble.Length + payload.Length];
        Buffer.BlockCopy(preamble, 0, result, 0, preamble.Length);
        Buffer.BlockCopy(payload, 0, result, preamble.Length, payload.Length);
        return result;
    }

    /// <summary>
    /// Pulls <c>full address</c>, <c>username</c>, <c>domain</c> and the Gateway host
    /// out of a UTF-8 / UTF-16 .rdp file body and maps them to
    /// <c>RemoteDesktopConnectionInfo</c>. The Gateway is used only for
    /// non-Vietnam gateways whose file names a <c>gatewayhostname</c>.
    /// </summary>
    public static RemoteDesktopConnectionInfo? ParseRdpFileConnection(byte[] data, string gatewayCode)
    {
        // A file with no full address, or whose address has no host part, returns null. The caller
        // then falls back to MachineDto addresses.
        var content = DecodeRdpText(data);
        var fullAddress = ReadRdpSetting(content, "full address");
        if (string.IsNullOrWhiteSpace(fullAddress))
            return null;

        var (host, port) = SplitHostPort(fullAddress.Trim(), Global2Remote.DefaultRdpPort);
        if (string.IsNullOrWhiteSpace(host))
            return null;

        var username = ReadRdpSetting(content, "username") ?? string.Empty;
        var domain = ReadRdpSetting(content, "domain") ?? string.Empty;
        var gatewayHostname = ReadRdpSetting(content, "gatewayhostname") ?? string.Empty;
        // Gateway routing is turned off for the Vietnam code even when the file names a
        // gatewayhostname.
        var useGateway = !IsVietnamGateway(gatewayCode) && !string.IsNullOrWhiteSpace(gatewayHostname);
        return RemoteConnectionFactory.FromRdp(
            host,
            port,
            username,
            useGateway,
            gatewayHostname,
            domain,
            gatewayCode: null);
    }

    private static string DecodeRdpText(byte[] data)
    {
        // BOM-marked UTF-16 is decoded directly. Without a BOM, UTF-8 is tried, then UTF-16LE, and
        // the version containing "full address" is kept. If neither does, UTF-8 is used.
        if (data.Length >= 2 && data[0] == 0xFF && data[1] == 0xFE)
            return Encoding.Unicode.GetString(data);
        if (data.Length >= 2 && data[0] == 0xFE && data[1] == 0xFF)
            return Encoding.BigEndianUnicode.GetString(data);

        var utf8 = Encoding.UTF8.GetString(data);
        if (utf8.Contains("full address", StringComparison.OrdinalIgnoreCase))
            return utf8;

        var utf16 = Encoding.Unicode.GetString(data);
        return utf16.Contains("full address", StringComparison.OrdinalIgnoreCase) ? utf16 : utf8;
    }

    private static string? ReadRdpSetting(string content, string key)
    {
        // The first line whose key matches wins. The key must be followed directly by a colon, so
        // "domain" does not match a longer key that starts with it.
        foreach (var rawLine in content.Split(['\r', '\n'], StringSplitOptions.RemoveEmptyEntries))
        {
            var line = rawLine.Trim();
            var prefix = key + ":";
            if (!line.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                continue;
            // "key:s:value" -> value after the type marker
            var tail = line[prefix.Length..];
            // "username:s:bob" leaves tail "s:bob", and the text after its first colon, "bob", is
            // returned. A tail with no colon is returned whole.
            var colon = tail.IndexOf(':');
            if (colon < 0)
                return tail.Trim();
            return tail[(colon + 1)..].Trim();
        }
        return null;
    }

    private static (string Host, int Port) SplitHostPort(string fullAddress, int defaultPort)
    {
        var remaining = fullAddress.Trim();
        // Bracketed IPv6: "[::1]:3390" gives ("::1", 3390), and "[::1]" gives ("::1",
        // defaultPort).
        if (remaining.StartsWith('[') && remaining.Contains(']'))
        {
            var close = remaining.IndexOf(']');
            var ipv6 = remaining[1..close];
            return int.TryParse(remaining[(close + 1)..].TrimStart(':'), out var p6)
                ? (ipv6, p6) : (ipv6, defaultPort);
        }
        var lastColon = remaining.LastIndexOf(':');
        // The port is split off only when there is exactly one colon and it is not at index 0.
        // "host:3390" gives ("host", 3390), while a bare IPv6 such as "fe80::1" keeps the whole
        // string with defaultPort.
        if (lastColon > 0 && remaining.Count(c => c == ':') == 1 &&
            int.TryParse(remaining[(lastColon + 1)..], out var p))
        {
            return (remaining[..lastColon], p);
        }
        return (remaining, defaultPort);
    }

    private static string? FirstNonEmpty(params string?[] values)
    {
        foreach (var value in values)
        {
            // The value is returned trimmed. Null comes back only when every value is null, empty
            // or whitespace.
            if (!string.IsNullOrWhiteSpace(value))
                return value.Trim();
        }
        return null;
    }

    private RemoteDesktopConnectionInfo DirectRdpFallback()
    {
        // Requires Machine to be set. A port of zero or less falls back to the default RDP port.
        var port = Machine!.RemotePort > 0 ? Machine.RemotePort : Global2Remote.DefaultRdpPort;
        // When all three addresses are blank, the literal loopback address is used, so a
        // connection object is always built.
        var host = FirstNonEmpty(Machine.RemoteAddress, Machine.BackupRemoteAddress, Machine.IpAddress) ?? "127.0.0.1";
        return RemoteConnectionFactory.FromRdp(
            host,
            port,
            Machine.RemoteUser,
            isGateway: false,
            gatewayHostname: string.Empty,
            domain: string.Empty,
            gatewayCode: null);
    }

    // ---------- RDP download (rdp-download mode only) ----------

    [RelayCommand]
    private async Task DownloadRdpFile()
    {
        // Both a machine and a gateway are required. No notification is shown when either is
        // missing.
        if (Machine is null || SelectedGateway is null)
            return;

        try
        {
            IsBusy = true;
            // Non-Vietnam gateways get a locally built file from their direct address. Only
            // Vietnam downloads a file from the server.
            if (!IsVietnamGateway(SelectedGateway.NameCode))
            {
                await SaveDirectGatewayRdpAsync();
                return;
            }

            var request = new DownloadRdpFileRequest
            {
                AccessToken = _session.AccessToken ?? string.Empty,
                DeviceInformation = DeviceInformationBuilder.Build(),
                MachineId = Machine.Id,
                GatewayId = SelectedGateway.NameCode,
            };

            var result = await Task.Run(() => _rentalManager.DownloadRdpFile(request));
            var json = ExtractApiJson(result);
            if (json is null)
            {
                Notify(_loc["Machine.Common.ServerUnreachable"], Messaging.NotificationLevel.Error);
                return;
            }

            var response = JsonConvert.DeserializeObject<DownloadRdpFileResponse>(json);
            // Unlike TryFetchRdpFromGatewayFileAsync, an empty Data array is not rejected here and
            // is saved as an empty file.
            if (response is null || response.Result != 0 || response.Data is null)
            {
                Notify(_loc["Machine.Connect.DownloadFailed"], Messaging.NotificationLevel.Error);
                return;
            }

            // Only spaces in the machine name are replaced. Id 42, name "My PC", user "u1",
            // gateway "Vietnam" gives "42_My_PC_u1_Vietnam_talbeMexGPU.rdp".
            var fileName = $"{Machine.Id}_{Machine.Name?.Replace(" ", "_")}_{_session.Username}_{SelectedGateway.Name}_talbeMexGPU.rdp";
            // The username domain prefix is stripped before saving. Success is reported only when
            // SaveAsync returns true.
            if (await _fileSave.SaveAsync(fileName, WithUsernameOnly(response.Data)))
            {
                Notify(_loc["Machine.Connect.DownloadSuccess"], Messaging.NotificationLevel.Success);
            }
        }
        finally
        {
            IsBusy = false;
        }
    }

    private async Task SaveDirectGatewayRdpAsync()
    {
        // Resolves host and port the same way as ConnectDirectGateway and reports the same two
        // errors, but writes a file instead of returning connection info.
        var gateway = SelectedGateway;
        if (gateway is null)
            return;

        var machineAddress = FirstNonEmpty(
            Machine?.IpAddress,
            Machine?.RemoteAddress,
            Machine?.BackupRemoteAddress);

        if (!Global2Remote.TryDirectAddress(gateway.Domain, machineAddress, out var host, out var port))
        {
            var region = string.IsNullOrWhiteSpace(gateway.Name) ? gateway.NameCode : gateway.Name;
            var key = Global2Remote.TryServerHost(gateway.Domain, out _)
                ? "Machine.Connect.Global2AddressMissing"
                : "Machine.Connect.ServerGatewayMissing";
            Notify(string.Format(_loc[key], region), Messaging.NotificationLevel.Error);
            return;
        }

        var fileName = $"{Machine!.Id}_{Machine.Name?.Replace(" ", "_")}_{_session.Username}_{gateway.Name}_talbeMexGPU.rdp";
        var rdp = RdpFileBuilder.BuildDirectAddress($"{host}:{port}", Machine.RemoteUser, fileName);
        // The builder's FileName is used for saving. Content is encoded as UTF-8 without a BOM,
        // since GetBytes emits none.
        if (await _fileSave.SaveAsync(rdp.FileName, Encoding.UTF8.GetBytes(rdp.Content)))
            Notify(_loc["Machine.Connect.DownloadSuccess"], Messaging.NotificationLevel.Success);
    }

    /// <summary>
    /// Closing with null signals that no connection was chosen.
    /// </summary>
    [RelayCommand]
    private void Cancel() => Close(null);
}
