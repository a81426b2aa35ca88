/*
 * Keeps the sync badge in step with the account's sync jobs. LoadAsync fetches the jobs off the UI
 * thread, maps them to JobSyncDto and sets IsSyncing when any job runs, which also raises
 * SyncStatusText. A disk-sync progress message posts LoadAsync onto the UI thread. While the
 * management dialog is open it is held in _dialog, so every reload, including the dialog's own
 * through AttachReload, pushes the fresh jobs into it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Avalonia.Threading;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.Messaging;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Session;
using SollaTro.App.ViewModels.Main.TransferData.Dialogs;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Dto.Sync;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Response;

namespace SollaTro.App.ViewModels;

/// <summary>
/// The sync badge (SyncStatusView): "Syncing" while one of the account's sync jobs (ISyncManager.GetJobSync)
/// runs, else "Synced"; a disk-sync progress event (UserDiskSyncProgressMessage) reads the jobs again. Its
/// button opens the sync-management dialog on the same jobs.
/// </summary>
public sealed partial class SyncStatusViewModel : ViewModelBase
{
    private readonly ISyncManager _sync;
    private readonly ISessionService _session;
    private readonly ILocalizationService _loc;
    private readonly IDialogService _dialogs;
    private readonly IServiceProvider _services;
    private SyncManagementDialogViewModel? _dialog;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(SyncStatusText))] private bool _isSyncing;

    public IReadOnlyList<JobSyncDto> Jobs { get; private set; } = [];
    public string SyncLabel => _loc["TransferData.SyncStatus.Label"];
    public string SyncStatusText => _loc[IsSyncing ? "SyncingLabel" : "SyncedLabel"];

    public SyncStatusViewModel(ISyncManager sync, ISessionService session, ILocalizationService loc, IDialogService dialogs, IServiceProvider services)
    {
        _sync = sync;
        _session = session;
        _loc = loc;
        _dialogs = dialogs;
        _services = services;
        // The handler reaches the view model through r rather than this, and Post runs the reload
        // on the UI thread, where IsSyncing's bindings live.
        WeakReferenceMessenger.Default.Register<SyncStatusViewModel, UserDiskSyncProgressMessage>(this, (r, m) => Dispatcher.UIThread.Post(() => _ = r.LoadAsync()));
    }

    /// <summary>Reads the account's sync jobs; the open dialog shows them too.</summary>
    public async Task LoadAsync()
    {
        var request = new GetJobSyncRequest { AccessToken = _session.AccessToken ?? string.Empty };
        var reply = TryDeserialize<GetJobSyncResponse>(ExtractApiJson(await Task.Run(() => _sync.GetJobSync(request))));
        // An unreachable server or an unparsable reply makes reply null, so the previous Jobs and
        // IsSyncing stay as they were.
        if (reply?.Data is null) return;
        Jobs = reply.Data.Select(JobSyncDto.Map).ToList();
        IsSyncing = Jobs.Any(j => j.IsRunning);
        _dialog?.Load(Jobs);
    }

    [RelayCommand]
    private async Task OpenSyncDetails()
    {
        _dialog = _services.GetRequiredService<SyncManagementDialogViewModel>();
        _dialog.AttachReload(LoadAsync);
        _dialog.Load(Jobs);
        // The refresh is not awaited, so the dialog opens at once on the cached jobs and updates
        // when the refresh finishes.
        _ = _dialog.RefreshJobsCommand.ExecuteAsync(null);
        await _dialogs.ShowAsync(_dialog);
        // Cleared once the dialog closes, so later loads stop updating it.
        _dialog = null;
    }
}
