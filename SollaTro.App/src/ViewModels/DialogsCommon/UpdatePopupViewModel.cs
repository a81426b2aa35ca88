using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Services;
using SollaTro.App.Services.AppUpdate;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.WindowChrome;
using SollaTro.App.ViewModels.Common;
using SollaTro.App.ViewModels.Main.Machine;
using SollaTro.App.ViewModels.Main.TransferData;
using SollaTro.Core.Dto.Content;
using SollaTro.Core.Entity.Application;
using SollaTro.Core.Enums.Tasks;
using Microsoft.Extensions.DependencyInjection;

namespace SollaTro.App.ViewModels.DialogsCommon;

/// <summary>
/// Update popup — offers an available release. The user can be reminded later, skip it, open the
/// download page in the browser, or update right away. Updating downloads and installs the release
/// through <see cref="ISelfUpdateService"/> with per-stage progress; on success every remote desktop
/// tab is disconnected and the application exits (on Linux a relaunch is scheduled first).
/// </summary>
public sealed partial class UpdatePopupViewModel : DialogViewModelBase<bool>
{
    private const string DownloadPageUrl = "https://downloads.example/";
    private const string RelaunchExecutablePath = "/usr/bin/talbemex-gpu";

    private readonly ILocalizationService _loc;
    private readonly ISelfUpdateService _selfUpdate;
    private readonly RemoteDesktopSessionViewModel _rdpSession;
    private readonly IWindowChromeService _windowChrome;
    private readonly IDialogService _dialogs;
    private readonly IServiceProvider _services;
    private readonly TasksViewModel _tasks;
    private CancellationTokenSource? _cts;

    /// <param name="loc">Localization service backing <see cref="VersionText"/> and the status lines.</param>
    /// <param name="selfUpdate">Drives the update download/install with coarse per-stage progress.</param>
    /// <param name="rdpSession">Remote desktop tabs disconnected before the application exits.</param>
    /// <param name="windowChrome">Performs the actual application shutdown.</param>
    /// <param name="dialogs">Raises the tasks-running confirmation dialog shown before an actual update.</param>
    /// <param name="services">IoC container for resolving the confirmation ConfirmDialogViewModel transient.</param>
    /// <param name="tasks">The tasks collection — decides whether to ask about terminating running transfers first.</param>
    public UpdatePopupViewModel(
        ILocalizationService loc,
        ISelfUpdateService selfUpdate,
        RemoteDesktopSessionViewModel rdpSession,
        IWindowChromeService windowChrome,
        IDialogService dialogs,
        IServiceProvider services,
        TasksViewModel tasks)
    {
        _loc = loc;
        _selfUpdate = selfUpdate;
        _rdpSession = rdpSession;
        _windowChrome = windowChrome;
        _dialogs = dialogs;
        _services = services;
        _tasks = tasks;
    }

    /// <summary>The available release being offered (set via <see cref="Initialize"/>).</summary>
    public VersionInformation Version { get; private set; } = null!;

    /// <summary>Formatted version line shown under the heading.</summary>
    public string VersionText { get; private set; } = string.Empty;

    /// <summary>True while the update is downloading/installing after UpdateNow.</summary>
    [ObservableProperty] public partial bool IsUpdating { get; set; }

    /// <summary>True when the current progress has no determinable percent.</summary>
    [ObservableProperty] public partial bool IsIndeterminate { get; set; }

    /// <summary>0-100; only meaningful while downloading.</summary>
    [ObservableProperty] public partial double Percent { get; set; }

    /// <summary>The per-stage status line shown under the progress bar.</summary>
    [ObservableProperty] public partial string UpdateStatus { get; set; } = string.Empty;

    /// <summary>True if the last attempt ended in a failure.</summary>
    [ObservableProperty] public partial bool UpdateFailed { get; set; }

    public void Initialize(VersionInformation version)
    {
        Version = version;
        VersionText = string.Format(_loc["Dialogs.Update.VersionFormat"], version.Version);
    }

    [RelayCommand]
    private void RemindLater()
    {
        Close(false);
    }

    [RelayCommand]
    private void Skip()
    {
        Close(false);
    }

    [RelayCommand]
    private void OpenDownloadPage()
    {
        UrlLauncher.Open(DownloadPageUrl);
        // Opening the download page is the only path here that closes with true. A successful
        // update exits the application instead of closing.
        Close(true);
    }

    /// <summary>Cancels a running update, unless the offered release is marked important.</summary>
    [RelayCommand]
    private void Cancel()
    {
        // Important releases cannot be cancelled once updating has started.
        if (Version.Important)
            return;

        _cts?.Cancel();
    }

    [RelayCommand]
    private async Task UpdateNow()
    {
        if (HasRunningTransfers())
        {
            var confirm = _services.GetRequiredService<ConfirmDialogViewModel>();
            confirm.Initialize(
                _loc["Dialogs.Update.TasksRunningConfirmTitle"],
                _loc["Dialogs.Update.TasksRunningConfirmMessage"],
                null, null, DialogIcon.Warning,
                false, false);
            var confirmed = await _dialogs.ShowAsync<bool>(confirm);
            // If the user declines, the popup stays open and no update state has been touched.
            if (!confirmed) return;
        }

        IsUpdating = true;
        // Clears the failure state from an earlier attempt, so a retry starts from 0 with no error
        // shown.
        UpdateFailed = false;
        Percent = 0;
        IsIndeterminate = false;
        UpdateStatus = _loc["Dialogs.Update.Starting"];
        // A previous source is cancelled before being replaced, so only the newest attempt keeps a
        // live token.
        _cts?.Cancel();
        _cts = new CancellationTokenSource();

        // Progress<T> captures the current synchronization context, so OnProgress runs on the
        // thread that invoked UpdateNow.
        var progress = new Progress<SelfUpdateProgress>(OnProgress);
        SelfUpdateResult result;
        try
        {
            result = await _selfUpdate.DownloadAndInstallAsync(progress, _cts.Token);
        }
        catch (OperationCanceledException)
        {
            // A thrown cancellation is treated like a Canceled result, so both paths close the
            // popup with false.
            result = SelfUpdateResult.Canceled;
        }

        switch (result)
        {
            case SelfUpdateResult.Success:
                UpdateStatus = _loc["Dialogs.Update.Relaunching"];
                // No percent is reported for exiting, so the bar switches to indeterminate.
                IsIndeterminate = true;
                RelaunchAndExit();
                break;
            case SelfUpdateResult.DownloadFailed:
                // Failures keep the popup open with IsUpdating cleared, so the user can retry.
                IsUpdating = false;
                UpdateFailed = true;
                UpdateStatus = _loc["Dialogs.Update.DownloadFailed"];
                break;
            case SelfUpdateResult.InstallFailed:
                IsUpdating = false;
                UpdateFailed = true;
                UpdateStatus = _loc["Dialogs.Update.InstallFailed"];
                break;
            case SelfUpdateResult.Canceled:
                IsUpdating = false;
                Close(false);
                break;
        }
    }

    private bool HasRunningTransfers()
    {
        // Paused, Pending and Scheduled tasks count as running too, so the user is asked even when
        // nothing is actively transferring.
        return _tasks.Tasks.Any(t => t.Status is StatusTaskEnum.WAITING or StatusTaskEnum.ANALYZING or StatusTaskEnum.RUNNING or StatusTaskEnum.STOPED);
    }

    private void OnProgress(SelfUpdateProgress progress)
    {
        // Progress<T> posts reports asynchronously, so some can arrive after Cancel or a failure.
        // Dropping them keeps a late stage from overwriting the state after a cancel or a failure.
        if (_cts?.IsCancellationRequested == true || !IsUpdating)
            return;

        switch (progress.Stage)
        {
            case SelfUpdateStage.Downloading:
                IsIndeterminate = !progress.PercentComplete.HasValue;
                // With an unknown size the bar is indeterminate and Percent falls back to 0. The
                // shown percent is truncated, so 99.7 displays as 99.
                Percent = progress.PercentComplete ?? 0;
                UpdateStatus = progress.PercentComplete is { } pct
                    ? string.Format(_loc["Dialogs.Update.Downloading"], (int)pct)
                    : _loc["Dialogs.Update.DownloadingUnknownSize"];
                break;
            case SelfUpdateStage.Installing:
                IsIndeterminate = true;
                UpdateStatus = _loc["Dialogs.Update.Installing"];
                break;
        }
    }

    /// <summary>
    /// Disconnects every remote desktop tab and exits the application. On Linux a shell is started
    /// first that waits for this process to end and then starts the installed executable again.
    /// </summary>
    private void RelaunchAndExit()
    {
        // Iterates over a snapshot, so Tabs can change while disconnecting without breaking the
        // loop.
        foreach (var tab in _rdpSession.Tabs.ToList())
        {
            tab.DisconnectCommand.Execute(null);
        }
        // The relaunch watcher must be started before ExitApplication, because once this process
        // ends nothing is left to start it.
        if (OperatingSystem.IsLinux())
        {
            ScheduleRelaunch();
        }
        _windowChrome.ExitApplication();
    }

    private static void ScheduleRelaunch()
    {
        var processId = Environment.ProcessId;
        // The shell polls every 0.2 s with kill -0 until this process id is gone, then exec
        // replaces the shell with the installed executable. This way the new instance starts only
        // after the current one has fully exited.
        var startInfo = new ProcessStartInfo("/bin/sh")
        {
            UseShellExecute = false,
            ArgumentList = { "-c", $"while kill -0 {processId} 2>/dev/null; do sleep 0.2; done; exec {RelaunchExecutablePath}" },
        };
        SessionEnvironment.ApplyTo(startInfo);
        Process.Start(startInfo);
    }
}
