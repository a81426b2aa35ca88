/*
 * Lists a machine's snapshots and lets the user create, modify, restore or remove them through
 * ISnapshotManager. InitializeAsync stores the machine and runs Refresh, which reloads the list
 * and then asks whether another snapshot may be created. One form serves both create and modify,
 * and _modifyingId decides which call it makes. Each write is reported through Report and followed
 * by Refresh, so the list and the create permission come from the server again. Restore and remove
 * first ask for confirmation in a separate dialog.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.Messaging;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Session;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Common;
using SollaTro.Core.Dto.Content.Machine;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Enums.Tasks;
using SollaTro.Core.Helper;

namespace SollaTro.App.ViewModels.Main.Machine.Dialogs;

/// <summary>
/// The machine menu's snapshot dialog: the machine's snapshots (machine-snapshot/{id}), whether a new
/// one may be taken (conditional/{id}), create, restore and remove through ISnapshotManager.
/// </summary>
public sealed partial class SnapshotMachineDialogViewModel : DialogViewModelBase<bool?>
{
    private readonly ISnapshotManager _snapshots;
    private readonly ISessionService _session;
    private readonly IDialogService _dialogs;
    private readonly ILocalizationService _loc;
    private readonly IServiceProvider _services;
    /// <summary>
    /// Set by InitializeAsync; Refresh and CreateSnapshot return early while it is null.
    /// </summary>
    private MachineDto? _machine;
    /// <summary>The snapshot the form modifies (row menu Modify), or null while it creates one.</summary>
    private int? _modifyingId;

    [ObservableProperty] private MachineDetailViewModel? _machineDetail;
    /// <summary>
    /// True while the create/modify form is shown.
    /// </summary>
    [ObservableProperty] private bool _isCreateMode;
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(IsEmpty))] private bool _isLoading;
    [ObservableProperty] private bool _canCreateSnapshot;
    [ObservableProperty] private string? _snapshotLimitMessage;
    [ObservableProperty] private string _snapshotName = string.Empty;
    [ObservableProperty] private string _snapshotDescription = string.Empty;

    public SnapshotMachineDialogViewModel(ISnapshotManager snapshots, ISessionService session, IDialogService dialogs,
        ILocalizationService loc, IServiceProvider services)
    {
        _snapshots = snapshots;
        _session = session;
        _dialogs = dialogs;
        _loc = loc;
        _services = services;
    }

    public ObservableCollection<SnapshotDto> Snapshots { get; } = [];

    public bool IsEmpty => !IsLoading && Snapshots.Count == 0;

    public Task InitializeAsync(MachineDto machine)
    {
        _machine = machine;
        MachineDetail = new MachineDetailViewModel(machine);
        return Refresh();
    }

    /// <summary>
    /// Puts the session token and device information on a request and returns the same object, so
    /// it can wrap an initializer inline.
    /// </summary>
    private T Stamp<T>(T request) where T : BaseRequest
    {
        request.AccessToken = _session.AccessToken ?? string.Empty;
        request.DeviceInformation = DeviceInformationBuilder.Build();
        return request;
    }

    [RelayCommand]
    private async Task Refresh()
    {
        if (_machine is null) return;
        IsLoading = true;
        try
        {
            var id = _machine.Id;
            var list = TryDeserialize<ListSnapshotMachineResponse>(ExtractApiJson(
                await Task.Run(() => _snapshots.GetSnapshotList(Stamp(new SnapshotListRequest { MachineId = id })))));
            // The list is cleared before refilling, so a failed list call leaves it empty rather
            // than showing old rows.
            Snapshots.Clear();
            foreach (var snapshot in list?.Data ?? []) Snapshots.Add(snapshot);

            // The permission check runs after the list call, one call at a time.
            var check = TryDeserialize<CheckConditionSnapshotMachineResponse>(ExtractApiJson(
                await Task.Run(() => _snapshots.CheckConditionalCreate(Stamp(new SnapshotCheckConditionalCreateRequest { MachineId = id })))));
            // Creating is allowed only on an explicit AllowedCreated of true; a missing reply
            // turns it off.
            CanCreateSnapshot = check?.Data?.AllowedCreated == true;
            // When creating is blocked, the server's message is shown, or the unreachable text
            // when there is no data.
            SnapshotLimitMessage = CanCreateSnapshot ? null : check?.Data?.MessageInfo ?? _loc["Machine.Common.ServerUnreachable"];
        }
        finally
        {
            IsLoading = false;
            OnPropertyChanged(nameof(IsEmpty));
        }
    }

    [RelayCommand]
    private void ShowCreate()
    {
        // Clearing _modifyingId makes the next save create a snapshot instead of updating the one
        // modified earlier.
        _modifyingId = null;
        IsCreateMode = true;
    }

    [RelayCommand]
    private void CancelCreate()
    {
        IsCreateMode = false;
        _modifyingId = null;
        // Clearing the fields and _modifyingId means the form opens empty next time.
        SnapshotName = SnapshotDescription = string.Empty;
    }

    [RelayCommand]
    private async Task CreateSnapshot()
    {
        if (_machine is null) return;
        // Both name and description are required, and text made only of whitespace counts as
        // empty.
        if (string.IsNullOrWhiteSpace(SnapshotName) || string.IsNullOrWhiteSpace(SnapshotDescription))
        {
            Notify(_loc["Machine.Snapshot.Required"], NotificationLevel.Warning);
            return;
        }
        // The same form saves a modified name and description (machine-snapshot/update).
        var saved = _modifyingId is { } id
            ? Report(await Task.Run(() => _snapshots.UpdateSnapshot(Stamp(new SnapshotUpdateRequest
                { Id = id, Name = SnapshotName.Trim(), Description = SnapshotDescription.Trim() }))), "Machine.Snapshot.Modified")
            : Report(await Task.Run(() => _snapshots.CreateSnapshot(Stamp(new SnapshotCreateRequest
                { MachineId = _machine.Id, Name = SnapshotName.Trim(), Description = SnapshotDescription.Trim() }))), "Machine.Snapshot.Created");
        // After a failed save the form keeps its text for another try; the list is refreshed in
        // both cases.
        if (saved)
            CancelCreate();
        await Refresh();
    }

    [RelayCommand]
    private async Task RestoreSnapshot(int id)
    {
        if (!await Confirm("Machine.Snapshot.RestoreTitle", "Machine.Snapshot.RestoreMessage")) return;
        var request = Stamp(new SnapshotRestoreRequest { Id = id });
        Report(await Task.Run(() => _snapshots.RestoreSnapshot(request)), "Machine.Snapshot.Restored");
        // The list is refreshed whether or not the restore succeeded.
        await Refresh();
    }

    /// <summary>The row menu (SnapshotDto.GetMenuContext): modify opens the form on the snapshot; remove asks first.</summary>
    [RelayCommand]
    private async Task ContextMenuItem(SnapshotContextMenuDto item)
    {
        // Modify only works for a snapshot still in the loaded list; it fills the form and marks
        // that id, so saving updates it instead of creating.
        if (item.TypeContextMenu == SnapshotContextMenuEnum.MODIFY && Snapshots.FirstOrDefault(s => s.Id == item.SnapshotId) is { } snapshot)
        {
            SnapshotName = snapshot.Name ?? string.Empty;
            SnapshotDescription = snapshot.Description ?? string.Empty;
            _modifyingId = snapshot.Id;
            IsCreateMode = true;
            return;
        }
        // Any other menu type does nothing, and so does a modify for a snapshot no longer in the
        // list.
        if (item.TypeContextMenu != SnapshotContextMenuEnum.REMOVE) return;
        if (!await Confirm("Machine.Snapshot.RemoveTitle", "Machine.Snapshot.RemoveMessage")) return;
        var request = Stamp(new SnapshotRemoveRequest { Id = item.SnapshotId });
        Report(await Task.Run(() => _snapshots.RemoveSnapshot(request)), "Machine.Snapshot.Removed");
        await Refresh();
    }

    /// <summary>
    /// This is the only place the dialog closes, and it always closes with null.
    /// </summary>
    [RelayCommand]
    private void Close() => Close(null);

    private async Task<bool> Confirm(string titleKey, string messageKey)
    {
        // The confirmation view model comes from the service provider and gets the localized title
        // and message before it is shown.
        var confirm = _services.GetRequiredService<ConfirmSnapshotActionDialogViewModel>();
        confirm.Initialize(_loc[titleKey], _loc[messageKey]);
        return await _dialogs.ShowAsync(confirm);
    }

    /// <summary>Shows the outcome of a write; only the "SUCCESS" message counts as done.</summary>
    private bool Report(ExecutionResult raw, string successKey)
    {
        var json = ExtractApiJson(raw);
        var response = TryDeserialize<BaseResponse>(json);
        // Success is judged by the reply's Message being exactly "SUCCESS", not by its Result; a
        // null json is reported as an unreachable server.
        var success = response?.Message == "SUCCESS";
        Notify(success ? _loc[successKey]
                : json is null ? _loc["Machine.Common.ServerUnreachable"] : _loc["Machine.Snapshot.Failed"],
            success ? NotificationLevel.Success : NotificationLevel.Error);
        return success;
    }
}
