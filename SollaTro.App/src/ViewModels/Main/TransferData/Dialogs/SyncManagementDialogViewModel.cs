/*
 * Holds the sync jobs shown in a light-dismissible dialog, filled by Load and emptied on sign-out.
 * Its refresh command awaits the reload delegate given to AttachReload. ShowTopProgress combines
 * the refresh flag with any running job, so it is re-announced when either changes.
 */
using Avalonia;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Services.Localization;
using SollaTro.Core.Dto.Sync;
using System.Collections.ObjectModel;

namespace SollaTro.App.ViewModels.Main.TransferData.Dialogs;

public sealed partial class SyncManagementDialogViewModel : DialogViewModelBase<bool>
{
    public override bool CanLightDismiss => true;
    public override Thickness DialogCardPadding => new(0);
    public string Title => _loc["TransferData.SyncStatus.ManagementTitle"];
    public string CompletedText => _loc["TransferData.SyncStatus.AllJobsCompleted"];
    public ObservableCollection<JobSyncDto> Jobs { get; } = new();

    private readonly ILocalizationService _loc;
    private Func<Task>? _reload;

    [ObservableProperty]
    private bool _isEmpty = true;
    [ObservableProperty]
    private bool _isRefreshing;

    public SyncManagementDialogViewModel(ILocalizationService loc)
    {
        _loc = loc;
    }

    public void AttachReload(Func<Task> reload) => _reload = reload;

    public void ClearForSignOut()
    {
        Jobs.Clear();
        IsEmpty = true;
    }

    public void Load(IEnumerable<JobSyncDto> jobs)
    {
        Jobs.Clear();
        foreach (var job in jobs)
            Jobs.Add(job);
        IsEmpty = Jobs.Count == 0;
        // ShowTopProgress reads Jobs, and adding items raises no change for it, so it is announced
        // here once the list is replaced.
        OnPropertyChanged(nameof(ShowTopProgress));
    }

    partial void OnIsRefreshingChanged(bool value) => OnPropertyChanged(nameof(ShowTopProgress));
    public bool ShowTopProgress => IsRefreshing || Jobs.Any(job => job.IsRunning);

    [RelayCommand]
    private async Task RefreshJobs()
    {
        // Nothing happens until a reload is attached, and a click during a running reload is
        // ignored, so reloads never overlap.
        if (_reload is null || IsRefreshing) return;
        IsRefreshing = true;
        try
        {
            await _reload();
        }
        finally
        {
            // Cleared in finally so a failing reload still stops the progress indicator, while its
            // exception propagates.
            IsRefreshing = false;
        }
    }

    [RelayCommand]
    private void CloseDialog() => Close(false);
}
