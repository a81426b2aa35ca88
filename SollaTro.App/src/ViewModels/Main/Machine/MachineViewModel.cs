/*
 * Keeps the last server list in _all and rebuilds Machines from it on every search, status or
 * order change, so filtering needs no new request. Messages from the WeakReferenceMessenger keep
 * the list current: a list-changed message reloads it, and a realtime status message patches one
 * machine and may show the machine-ready popup. Machine commands open dialogs resolved fresh from
 * the service provider. Several commands reload afterwards, and each load or status change passes
 * _all to the remote session view model through SyncMachines.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.Messaging;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Session;
using SollaTro.App.ViewModels.Main.Machine.Dialogs;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Dto.Content.Machine;
using SollaTro.Core.Entity.Machine;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Enums.Rental;
using SollaTro.Core.Enums.Tasks;
using SollaTro.Core.Helper;

namespace SollaTro.App.ViewModels.Main.Machine;

/// <summary>
/// The "Machines" section (MachineListView): the rented machines from rental/machines, searched and
/// ordered on the client, and the machine commands (create, boot, shut down, restart, connect, and
/// the context menu: settings/rename, snapshots, software licence, reset, remove, renew/fixed rental,
/// deactivate; the machine-ready popup from realtime status).
/// </summary>
public sealed partial class MachineViewModel : ViewModelBase, ITabLifecycle, IRecipient<MachineListChangedMessage>,
    IRecipient<MachineImageProgressMessage>
{
    /// <summary>
    /// A null entry means no status filter. OFF is matched through IsOff rather than by exact
    /// status (see ApplyFilter).
    /// </summary>
    public static IReadOnlyList<MachineStatus?> FilterStatuses { get; } =
        [null, MachineStatus.RUNNING, MachineStatus.OFF];

    /// <summary>
    /// The first value is sent to the server as OrderBy and is also matched in ApplyFilter's
    /// switch. The second value is a localization key.
    /// </summary>
    public static IReadOnlyList<MachineOrderByOption> OrderByOptions { get; } =
    [
        new("A.CREATED_AT", "Machine.List.OrderByCreated"),
        new("A.NAME", "Machine.List.OrderByName"),
        new("A.STATUS", "Machine.List.OrderByStatus"),
    ];

    private readonly IRentalManager _rentalManager;
    private readonly ISessionService _session;
    private readonly IDialogService _dialogs;
    private readonly ILocalizationService _loc;
    private readonly IServiceProvider _services;
    /// <summary>
    /// Ids of the expanded rows. Because they are keyed by id, they survive reloads, and only
    /// ClearForSignOut empties them.
    /// </summary>
    private readonly HashSet<long> _expanded = [];
    /// <summary>
    /// The unfiltered list from the last successful load, replaced whole on each load. Machines is
    /// always a filtered, ordered copy of it.
    /// </summary>
    private List<MachineDto> _all = [];

    [ObservableProperty] [NotifyPropertyChangedFor(nameof(IsEmpty))] private int _totalCount;
    [ObservableProperty] private int _runningCount;
    [ObservableProperty] private string _keywordSearch = string.Empty;
    [ObservableProperty] private MachineStatus? _selectedStatus;
    [ObservableProperty] private string _selectedOrderBy = "A.CREATED_AT";
    [ObservableProperty] private bool _isAscending;
    [ObservableProperty] private bool _isGridView;

    public MachineViewModel(IRentalManager rentalManager, ISessionService session, IDialogService dialogs,
        ILocalizationService loc, IServiceProvider services)
    {
        _rentalManager = rentalManager;
        _session = session;
        _dialogs = dialogs;
        _loc = loc;
        _services = services;
        // Registers both Receive methods at once. The messenger holds the view model weakly.
        WeakReferenceMessenger.Default.RegisterAll(this);
    }

    public ObservableCollection<MachineDto> Machines { get; } = [];

    /// <summary>
    /// Neither IsBusy nor changes to Machines raise this property by themselves, so LoadAsync and
    /// ApplyFilter raise it by hand.
    /// </summary>
    public bool IsEmpty => !IsBusy && Machines.Count == 0;

    /// <summary>
    /// Read from the service provider on every access rather than stored in a field.
    /// </summary>
    public RemoteDesktopSessionViewModel Sessions => _services.GetRequiredService<RemoteDesktopSessionViewModel>();

    public void OnTabActivated() => _ = LoadAsync();

    /// <summary>
    /// Any sender of MachineListChangedMessage, such as the licence dialog, triggers a full reload
    /// without awaiting it.
    /// </summary>
    public void Receive(MachineListChangedMessage message) => _ = LoadAsync();

    /// <summary>
    /// A listed machine's realtime status: the row (and its open tabs) follow it; on running, the
    /// machine-ready popup, whose connect button connects it.
    /// </summary>
    public void Receive(MachineImageProgressMessage message)
    {
        // Posted to the UI thread because it touches _all, Machines and the sessions. It ignores
        // undefined status values, machines not in the list, and statuses that equal the current
        // one.
        Avalonia.Threading.Dispatcher.UIThread.Post(() =>
        {
            if (!Enum.IsDefined(message.Status) || _all.FirstOrDefault(m => m.Id == message.MachineId) is not { } changed
                || changed.Status == message.Status) return;
            changed.Status = message.Status;
            changed.IsMachineOnline = message.Online;
            ApplyFilter();
            Sessions.SyncMachines(_all);
        });
        // This check runs outside the first post, so every RUNNING message for a listed machine
        // queues the popup, even when the status was already RUNNING.
        if (message.Status != MachineStatus.RUNNING) return;
        Avalonia.Threading.Dispatcher.UIThread.Post(async () =>
        {
            // Not stacked over a dialog the user is in.
            if (_all.FirstOrDefault(m => m.Id == message.MachineId) is not { } machine || _dialogs is DialogService { CurrentDialog: not null }) return;
            // A true result from the ready dialog means its connect button was used. Connect then
            // either reuses an open tab or starts a new connection.
            var ready = _services.GetRequiredService<MachineReadyDialogViewModel>();
            ready.Initialize(machine);
            if (await _dialogs.ShowAsync(ready))
                await Connect(machine);
        });
    }

    public bool IsMachineExpanded(long machineId) => _expanded.Contains(machineId);

    [RelayCommand]
    private void ToggleExpand(MachineDto machine)
    {
        // Remove returns false when the id is absent, and then it is added. This toggles the row
        // in a single pass.
        if (!_expanded.Remove(machine.Id)) _expanded.Add(machine.Id);
        // Raised so that bindings ask IsMachineExpanded again. The collection itself does not
        // change.
        OnPropertyChanged(nameof(Machines));
    }

    /// <summary>
    /// Each of these changes refilters and reorders only on the client. An order change does not
    /// reload, even though LoadAsync sends the order to the server.
    /// </summary>
    partial void OnKeywordSearchChanged(string value) => ApplyFilter();
    partial void OnSelectedStatusChanged(MachineStatus? value) => ApplyFilter();
    partial void OnSelectedOrderByChanged(string value) => ApplyFilter();
    partial void OnIsAscendingChanged(bool value) => ApplyFilter();

    [RelayCommand]
    private Task Refresh() => LoadAsync();

    /// <summary>Loads the machine list; open remote sessions follow it (SyncMachines).</summary>
    public async Task LoadAsync()
    {
        // While busy, IsEmpty stays false, so the empty state is not shown during a load.
        IsBusy = true;
        try
        {
            // Both ServiceType and FilterBy are ALL, so status and keyword filtering stay local.
            // Order and direction follow the current selection.
            var request = new MachineListViewRequest
            {
                AccessToken = _session.AccessToken ?? string.Empty,
                DeviceInformation = DeviceInformationBuilder.Build(),
                ServiceType = ServiceType.ALL,
                FilterBy = MachineListFilterBy.ALL,
                OrderBy = SelectedOrderBy,
                DirectionSort = IsAscending ? "ASC" : "DESC",
            };
            var json = ExtractApiJson(await Task.Run(() => _rentalManager.MachineListView(request)));
            var response = TryDeserialize<ListMachineResponse>(json);
            // On failure, _all and Machines keep their previous contents. Only a notification is
            // shown.
            if (response?.Data is null)
            {
                Notify(_loc["Machine.List.LoadFailed"], NotificationLevel.Error);
                return;
            }

            // Entries that MachineDto.Map turns into null are dropped.
            _all = response.Data.Select(MachineDto.Map).Where(m => m is not null).ToList();
            ApplyFilter();
            Sessions.SyncMachines(_all);
        }
        finally
        {
            IsBusy = false;
            OnPropertyChanged(nameof(IsEmpty));
        }
    }

    /// <summary>
    /// Rebuilds Machines from _all. It filters by keyword, then by status, then orders by the
    /// selected key and direction.
    /// </summary>
    private void ApplyFilter()
    {
        IEnumerable<MachineDto> list = _all;
        // The keyword is trimmed and matched case-insensitively as a substring of Name, and a null
        // Name counts as empty. For example, " gpu " matches "My-GPU-01".
        if (!string.IsNullOrWhiteSpace(KeywordSearch))
            list = list.Where(m => (m.Name ?? string.Empty).Contains(KeywordSearch.Trim(), StringComparison.OrdinalIgnoreCase));
        if (SelectedStatus is { } status)
            list = list.Where(m => status == MachineStatus.OFF ? m.IsOff : m.Status == status);
        // Any order value other than NAME or STATUS sorts by CreatedAt. The key is typed object,
        // so the default comparer sorts null values first in ascending order.
        Func<MachineDto, object?> key = SelectedOrderBy switch
        {
            "A.NAME" => m => m.Name,
            "A.STATUS" => m => m.Status,
            _ => m => m.CreatedAt,
        };
        // IsAscending starts false, so the first view lists the newest machines first.
        list = IsAscending ? list.OrderBy(key) : list.OrderByDescending(key);

        // Clearing and re-adding raises one reset and then one add per machine on the collection.
        Machines.Clear();
        foreach (var machine in list)
            Machines.Add(machine);
        // Both counts come from _all, not from the filtered list. For example, with five machines
        // of which two are running, a filter showing three still leaves TotalCount 5 and
        // RunningCount 2.
        TotalCount = _all.Count;
        RunningCount = _all.Count(m => m.IsRunning);
        OnPropertyChanged(nameof(IsEmpty));
    }

    /// <summary>Create: pick a package, then the name, operating system and software image.</summary>
    [RelayCommand]
    private async Task Add()
    {
        // The package picker is resolved once and shown again on each loop. The details dialog is
        // resolved fresh every time.
        var select = _services.GetRequiredService<SelectPackageDialogViewModel>();
        while (true)
        {
            var package = await _dialogs.ShowAsync(select);
            if (package?.Package is null) return;
            var details = _services.GetRequiredService<CreateMachineDetailsDialogViewModel>();
            details.Initialize(package.Package);
            var result = await _dialogs.ShowAsync(details);
            // Only a result with Back true returns to the package picker. A null result or any
            // other result ends the flow.
            if (result is not { Back: true }) return;
        }
    }

    [RelayCommand]
    private async Task Boot(MachineDto machine)
    {
        // Boots with no confirmation. The outcome is reported through a notification only.
        var request = new BootMachineRequest
        {
            AccessToken = _session.AccessToken ?? string.Empty,
            DeviceInformation = DeviceInformationBuilder.Build(),
            MachineId = machine.Id,
        };
        var json = ExtractApiJson(await Task.Run(() => _rentalManager.BootMachine(request)));
        var response = TryDeserialize<BootMachineResponse>(json);
        // Success comes from Result. The "BALANCE_NOT_ENOUGH" message gets its own text, and every
        // other failure gets the general boot failure text.
        if (response?.Result == Core.Common.ExecutionResult.Status.Success)
            Notify(string.Format(_loc["Machine.Boot.StartedFormat"], machine.Name), NotificationLevel.Success);
        else
            Notify(response?.Message == "BALANCE_NOT_ENOUGH"
                ? _loc["Machine.Common.RentalBalanceNotEnough"]
                : _loc["Machine.Boot.Failed"], NotificationLevel.Error);
        // Reloads whatever the outcome was.
        await LoadAsync();
    }

    [RelayCommand]
    private async Task Shutdown(MachineDto machine)
    {
        var dialog = _services.GetRequiredService<ShutdownMachineDialogViewModel>();
        dialog.Initialize(machine);
        // Does not reload here. A confirmed shutdown only ends the machine's remote session if one
        // is active.
        if ((await _dialogs.ShowAsync(dialog))?.ShutDown == true)
            Sessions.DisconnectIfActive(machine.Id);
    }

    [RelayCommand]
    private async Task Restart(MachineDto machine)
    {
        var dialog = _services.GetRequiredService<RestartMachineDialogViewModel>();
        dialog.Initialize(machine);
        // Reloads only when the dialog reports that a restart was done.
        if ((await _dialogs.ShowAsync(dialog))?.Restarted == true)
            await LoadAsync();
    }

    /// <summary>
    /// Connect: Windows machines by remote desktop (the connect dialog picks the gateway and
    /// gives the connection), Ubuntu machines by SSH (terminal tab).
    /// </summary>
    [RelayCommand]
    private async Task Connect(MachineDto machine)
    {
        // An open tab for the machine is brought forward instead of opening a second connection.
        if (Sessions.TryActivateExistingTab(machine.Id)) return;
        if (machine.OperatingSystem == Core.Enums.Rental.OperatingSystem.UBUNTU)
        {
            var ssh = _services.GetRequiredService<ConnectSshDialogViewModel>();
            // The host is RemoteAddress, then IpAddress, then empty. A blank SshPort becomes "22".
            var host = machine.RemoteAddress ?? machine.IpAddress ?? string.Empty;
            var port = string.IsNullOrWhiteSpace(machine.SshPort) ? "22" : machine.SshPort;
            ssh.Initialize(host, port, machine.RemoteUser ?? string.Empty, machine.RemotePassword ?? string.Empty);
            // The connection is built from the host, port and credentials computed here. A port
            // string that is not a number, such as "abc", connects on 22.
            if ((await _dialogs.ShowAsync(ssh))?.Connect == true)
                Sessions.ConnectSsh(machine, new SshConnectionInfo(host, int.TryParse(port, out var p) ? p : 22,
                    machine.RemoteUser ?? string.Empty, machine.RemotePassword ?? string.Empty));
            return;
        }

        var dialog = _services.GetRequiredService<ConnectMachineDialogViewModel>();
        dialog.Initialize(machine);
        // A null result means the dialog was closed without a connection.
        if (await _dialogs.ShowAsync(dialog) is { } result)
            Sessions.Connect(machine, result.Connection);
    }

    /// <summary>
    /// The context menu entries of a machine. Clone needs it off, a package change off or saved
    /// (MachineConditions); an .rdp file is for Windows machines.
    /// </summary>
    public IReadOnlyList<MachineItemContextMenuDto> MenuItems(MachineDto machine) =>
    [
        Menu(machine, TypeMachineContextMenuEnum.SETTINGS),
        Menu(machine, machine.FixedRental ? TypeMachineContextMenuEnum.RENEWAL : TypeMachineContextMenuEnum.FIXED_RENTAL),
        .. machine.FixedRental ? [Menu(machine, TypeMachineContextMenuEnum.DEACTIVE)] : Array.Empty<MachineItemContextMenuDto>(),
        Menu(machine, TypeMachineContextMenuEnum.SNAPSHOT),
        Menu(machine, TypeMachineContextMenuEnum.CLONE, MachineConditions.IsShuttingDown.Contains(machine.Status)),
        Menu(machine, TypeMachineContextMenuEnum.CHANGE_PACKAGE, MachineConditions.CanChangeServicePackageStatus.Contains(machine.Status)),
        Menu(machine, TypeMachineContextMenuEnum.DOWNLOAD_RDP, machine.OperatingSystem != Core.Enums.Rental.OperatingSystem.UBUNTU),
        Menu(machine, TypeMachineContextMenuEnum.ACTIVATE_LICENSE),
        Menu(machine, TypeMachineContextMenuEnum.OPEN_PORT),
        Menu(machine, TypeMachineContextMenuEnum.RESET),
        Menu(machine, TypeMachineContextMenuEnum.REMOVE),
    ];

    /// <summary>
    /// MenuItems shows either RENEWAL or FIXED_RENTAL depending on FixedRental, and adds DEACTIVE
    /// only for fixed rentals. Items are enabled unless a condition is passed.
    /// </summary>
    private static MachineItemContextMenuDto Menu(MachineDto machine, TypeMachineContextMenuEnum type, bool enabled = true) =>
        new() { MachineId = machine.Id, TypeContextMenu = type, IsEnabled = enabled };

    [RelayCommand]
    private async Task MenuAction(MachineItemContextMenuDto item)
    {
        // The menu item carries only an id. A machine that left _all since the menu was built
        // makes the action do nothing.
        var machine = _all.FirstOrDefault(m => m.Id == item.MachineId);
        if (machine is null) return;
        switch (item.TypeContextMenu)
        {
            case TypeMachineContextMenuEnum.SETTINGS:
                await _dialogs.ShowAsync(_services.GetRequiredService<Services.Dialog.SettingsDialogWarmup>().Prepare(machine));
                break;
            case TypeMachineContextMenuEnum.RENEWAL:
            case TypeMachineContextMenuEnum.FIXED_RENTAL:
                var renew = _services.GetRequiredService<RenewMachineDialogViewModel>();
                renew.Initialize(machine);
                await _dialogs.ShowAsync(renew);
                break;
            case TypeMachineContextMenuEnum.DEACTIVE:
                var deactivate = _services.GetRequiredService<DeactivateMachineDialogViewModel>();
                deactivate.Initialize(machine);
                await _dialogs.ShowAsync(deactivate);
                break;
            case TypeMachineContextMenuEnum.SNAPSHOT:
                var snapshots = _services.GetRequiredService<SnapshotMachineDialogViewModel>();
                // The snapshot dialog is shown before its data loads and is awaited only after
                // loading, so it appears while the data is still loading.
                var shown = _dialogs.ShowAsync(snapshots);
                await snapshots.InitializeAsync(machine);
                await shown;
                break;
            case TypeMachineContextMenuEnum.CLONE:
                var clone = _services.GetRequiredService<CloneMachineDialogViewModel>();
                clone.Initialize(machine);
                await _dialogs.ShowAsync(clone);
                break;
            case TypeMachineContextMenuEnum.CHANGE_PACKAGE:
                // A package picked here goes straight to ChangePackage, which reloads the list
                // afterwards.
                if ((await _dialogs.ShowAsync(_services.GetRequiredService<SelectPackageDialogViewModel>()))?.Package is { } package)
                    await ChangePackage(machine, package.Id);
                break;
            case TypeMachineContextMenuEnum.DOWNLOAD_RDP:
                var download = _services.GetRequiredService<ConnectMachineDialogViewModel>();
                // Reuses the connect dialog, opened directly in its download mode.
                download.Initialize(machine, startInDownloadMode: true);
                await _dialogs.ShowAsync(download);
                break;
            case TypeMachineContextMenuEnum.ACTIVATE_LICENSE:
                var license = _services.GetRequiredService<SoftwareLicenseDialogViewModel>();
                license.Initialize(machine);
                await _dialogs.ShowAsync(license);
                break;
            case TypeMachineContextMenuEnum.OPEN_PORT:
                await _services.GetRequiredService<ExtraService.MenuExtraServiceViewModel>().AddServiceAsync(SollaTro.Core.Enums.Rental.ExtraService.ExtraServiceType.OPEN_PORT, machine);
                break;
            case TypeMachineContextMenuEnum.RESET:
                var reset = _services.GetRequiredService<ResetMachineDialogViewModel>();
                reset.Initialize(machine);
                await _dialogs.ShowAsync(reset);
                break;
            case TypeMachineContextMenuEnum.REMOVE:
                var remove = _services.GetRequiredService<RemoveMachineDialogViewModel>();
                remove.Initialize(machine);
                // Any non-null result counts as a completed removal and ends the machine's session
                // if one is active.
                if ((await _dialogs.ShowAsync(remove)) is not null)
                    Sessions.DisconnectIfActive(machine.Id);
                break;
        }
    }

    /// <summary>Moves the machine to the package picked in the package dialog (rental/change-package).</summary>
    private async Task ChangePackage(MachineDto machine, string packageId)
    {
        var request = new ChangeServicePackageRequest
        {
            AccessToken = _session.AccessToken ?? string.Empty,
            DeviceInformation = DeviceInformationBuilder.Build(),
            MachineId = machine.Id,
            PackageId = packageId,
        };
        // The same outcome mapping as Boot: success by Result, with a separate text for
        // BALANCE_NOT_ENOUGH.
        var response = TryDeserialize<BaseResponse>(ExtractApiJson(await Task.Run(() => _rentalManager.ChangePackageMachine(request))));
        if (response?.Result == Core.Common.ExecutionResult.Status.Success)
            Notify(string.Format(_loc["Machine.ChangePackage.SuccessFormat"], machine.Name), NotificationLevel.Success);
        else
            Notify(response?.Message == "BALANCE_NOT_ENOUGH"
                ? _loc["Machine.Common.RentalBalanceNotEnough"]
                : _loc["Machine.ChangePackage.Failed"], NotificationLevel.Error);
        // Reloads whether or not the change succeeded.
        await LoadAsync();
    }

    /// <summary>Report an issue about a machine (shown where MachineConditions.CanReportIssuesStatus allows it).</summary>
    [RelayCommand]
    private async Task ReportIssue(MachineDto machine)
    {
        var report = _services.GetRequiredService<ReportIssueDialogViewModel>();
        report.Initialize(machine);
        await _dialogs.ShowAsync(report);
    }

    public void ClearForSignOut()
    {
        // Emptying _all also makes later realtime messages and menu actions find no machine.
        // Resetting TotalCount raises IsEmpty through its notify attribute.
        _all = [];
        _expanded.Clear();
        Machines.Clear();
        TotalCount = RunningCount = 0;
    }
}
