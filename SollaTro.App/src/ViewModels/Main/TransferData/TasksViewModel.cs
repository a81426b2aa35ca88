/*
 * Keeps one TaskItemDto row for each queued upload or download and builds the sync engine's
 * TransferObject jobs from local files or from cloud listings. Engine() gets the engine from the
 * provider and moves the transfer-event subscription whenever the instance changes. Events are
 * posted to the UI thread and folded into rows by Apply. After each change, Summarize derives the
 * overall status, counts and texts from the row statuses and raises Changed. Apply raises Finished
 * on a job's final event. _drives and _finished are keyed by job id and emptied together by
 * ClearForSignOut.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.Services;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.FilePicker;
using SollaTro.App.Services.Network;
using SollaTro.App.Services.Sync;
using SollaTro.App.ViewModels.Main.TransferData.Dialogs;
using SollaTro.Core.Dto.Content;
using SollaTro.Core.Dto.Content.Tasks;
using SollaTro.Core.Dto.Content.TreeFolder;
using SollaTro.Core.Enums.Explorer;
using SollaTro.Core.Enums.Tasks;
using SollaTro.Core.Sync.Enum;
using SollaTro.Core.Sync.Model;
using SollaTro.Sync.Event;
using SollaTro.Sync.Interface;

namespace SollaTro.App.ViewModels.Main.TransferData;

/// <summary>
/// The transfer task list: one row per queued upload or download, fed by the sync engine's
/// transfer events; its context menu and row actions pause, resume, cancel, retry, clear and
/// reorder jobs through the engine.
/// </summary>
public sealed partial class TasksViewModel : ViewModelBase
{
    private readonly ISyncEngineProvider _engines;
    private readonly IServiceProvider _services;
    /// <summary>
    /// The engine whose tranferEvent this list handles; null until the first Engine() call and
    /// again after sign-out.
    /// </summary>
    private ITalbemexSyncAppProvider? _subscribed;
    /// <summary>
    /// A running job number, raised by one for each job; it becomes the job's Index, which
    /// MoveUpDownTask later swaps.
    /// </summary>
    private int _index;
    // The drive each task reads or writes (cancel and retry need it).
    private readonly Dictionary<string, DriveEnum> _drives = new();
    /// <summary>
    /// Ids whose final event has been applied; any later events for them are ignored.
    /// </summary>
    private readonly HashSet<string> _finished = new();

    public ObservableCollection<TaskItemDto> Tasks { get; } = new();

    public ObservableCollection<object> SelectedTasks { get; } = new();

    /// <summary>
    /// Status, ActiveCount and the texts below are recomputed by Summarize from all rows.
    /// </summary>
    [ObservableProperty] private TasksStatusEnum _status;
    [ObservableProperty] private int _activeCount;
    [ObservableProperty] private string _statusText = "Nothing";
    [ObservableProperty] private string? _completedText;
    [ObservableProperty] private string? _failedText;

    /// <summary>Raised after each change of a task's progress or of the list.</summary>
    public event Action? Changed;

    /// <summary>Raised when a task's final event (completed, failed, stopped) arrives.</summary>
    public event Action<TaskItemDto>? Finished;

    public bool IsEmpty => Tasks.Count == 0;

    public TasksViewModel(ISyncEngineProvider engines, IServiceProvider services)
    {
        _engines = engines;
        _services = services;
        // Every add, remove or move of a row refreshes IsEmpty and the summary.
        Tasks.CollectionChanged += (_, _) => { OnPropertyChanged(nameof(IsEmpty)); Summarize(); };
    }

    private ITalbemexSyncAppProvider Engine()
    {
        var engine = _engines.GetOrCreate();
        // When the provider returns a different instance, the handler moves to it, so only the
        // current engine's events reach OnTransfer.
        if (!ReferenceEquals(engine, _subscribed))
        {
            if (_subscribed is not null) _subscribed.tranferEvent -= OnTransfer;
            engine.tranferEvent += OnTransfer;
            _subscribed = engine;
        }
        return engine;
    }

    /// <summary>
    /// False, after the firewall warning, when the SFTP host does not answer: no transfer is queued then.
    /// </summary>
    private async Task<bool> SftpReachableAsync()
    {
        // A reachable host returns true at once; otherwise the warning dialog is shown and awaited
        // before false is returned.
        if (await _services.GetRequiredService<ISftpConnectivityChecker>().IsReachableAsync(CancellationToken.None))
            return true;
        await _services.GetRequiredService<IDialogService>().ShowAsync(_services.GetRequiredService<NetworkWarningDialogViewModel>());
        return false;
    }

    /// <summary>Queues the upload of local files and folders into <paramref name="destination"/> of INPUT.</summary>
    public async Task UploadAsync(IEnumerable<string> localPaths, string destination)
    {
        // The reachability check runs for every upload, including retries.
        if (!await SftpReachableAsync()) return;
        var jobs = new List<TransferObject>();
        foreach (var path in localPaths)
        {
            // Paths that are neither an existing folder nor an existing file are skipped.
            var isFolder = Directory.Exists(path);
            if (!isFolder && !File.Exists(path)) continue;
            var job = NewJob(path, destination, isFolder, DriveEnum.Input, true);
            // A local folder C:\data\scans uploaded into "/in" targets "/in/scans"; a single file
            // goes straight into "/in".
            var target = isFolder ? Combine(destination, Path.GetFileName(path)) : destination;
            if (isFolder)
            {
                // Each subfolder is recorded with the cloud folder that its parent maps to and
                // whether it is empty, so empty folders are part of the job too.
                foreach (var dir in Directory.EnumerateDirectories(path, "*", SearchOption.AllDirectories))
                    job.DetailFolder!.Add(new TaskDetailFolderDto { Path = dir, TargetPath = Target(target, path, Path.GetDirectoryName(dir)!), TargetPathRaw = Target(target, path, Path.GetDirectoryName(dir)!), IsEmpty = !Directory.EnumerateFileSystemEntries(dir).Any() });
                // Each file targets its parent folder mapped under the upload target:
                // C:\data\scans\a\x.png goes to "/in/scans/a".
                foreach (var file in Directory.EnumerateFiles(path, "*", SearchOption.AllDirectories))
                    job.Detail!.Add(Detail(file, Target(target, path, Path.GetDirectoryName(file)!), new FileInfo(file).Length));
            }
            else
                job.Detail!.Add(Detail(path, destination, new FileInfo(path).Length));
            jobs.Add(job);
        }
        // Nothing is sent when every path was skipped; rows for accepted paths were already added
        // by NewJob.
        if (jobs.Count == 0) return;
        await Engine().UploadManuals_MultipleFiles(jobs, destination);
    }

    /// <summary>Queues the download of cloud items (files or folders) into a local folder.</summary>
    public async Task DownloadAsync(IEnumerable<CloudItemDto> items, string localFolder)
    {
        if (!await SftpReachableAsync()) return;
        var engine = Engine();
        var jobs = new List<TransferObject>();
        foreach (var item in items)
        {
            var isInput = item.DriveType == DriveEnum.Input;
            var isFolder = item.TypeItem == TypeItemEnum.FOLDER;
            var job = NewJob(item.Path, localFolder, isFolder, item.DriveType, false);
            if (isFolder)
            {
                var root = Path.Combine(localFolder, item.Name);
                // The folder's files come from the engine's GetListFiles while the job is built;
                // downloads list files only, so DetailFolder stays empty.
                foreach (var file in engine.GetListFiles(item.Path, isInput))
                {
                    // For item "/out/run" holding "/out/run/sub/x.csv", the remainder "sub/x.csv"
                    // gives the folder "sub", so the file lands in localFolder/run/sub.
                    var relative = Path.GetDirectoryName(file.Path[item.Path.Length..].TrimStart('/')) ?? string.Empty;
                    job.Detail!.Add(Detail(file.Path, Path.Combine(root, relative), file.Size));
                }
            }
            else
                job.Detail!.Add(Detail(item.Path, localFolder, item.Size));
            jobs.Add(job);
        }
        if (jobs.Count == 0) return;
        await engine.DownloadManuals_MultipleFiles(jobs, localFolder);
    }

    /// <summary>
    /// Creates the job and its row together. Both share the id, the index and the same Detail and
    /// DetailFolder lists, so files added to the job afterwards also appear on the row.
    /// </summary>
    private TransferObject NewJob(string path, string target, bool isFolder, DriveEnum drive, bool upload)
    {
        var job = new TransferObject
        {
            Id = Guid.NewGuid().ToString(), Index = ++_index, Path = path, TargetPath = target, TargetPathRaw = target,
            IsFolder = isFolder, TypeItem = isFolder ? TypeItemEnum.FOLDER : TypeItemEnum.FILE, DriveType = drive,
            Detail = new List<TaskDetailDto>(), DetailFolder = new List<TaskDetailFolderDto>(),
        };
        var row = new TaskItemDto
        {
            Id = job.Id, Index = job.Index, Path = path, Name = NameOf(path), TargetPath = target, TargetPathRaw = target,
            TypeTask = upload ? TypeTaskEnum.UPLOAD : TypeTaskEnum.DOWNLOAD, TypeItem = job.TypeItem,
            Detail = job.Detail, DetailFolder = job.DetailFolder,
        };
        row.Status = StatusTaskEnum.WAITING;
        // The drive is kept per id for CancelAsync and RetryAsync, which read it back with
        // GetValueOrDefault.
        _drives[job.Id] = drive;
        Tasks.Add(row);
        return job;
    }

    private static TaskDetailDto Detail(string path, string target, long size)
        => new() { Path = path, TargetPath = target, TargetPathRaw = target, TotalBytes = size, Status = StatusTaskEnum.WAITING };

    /// <summary>
    /// Trailing separators are trimmed first, so "/out/run/" still yields "run".
    /// </summary>
    private static string NameOf(string path) => Path.GetFileName(path.TrimEnd('/', Path.DirectorySeparatorChar));

    /// <summary>
    /// Combine("/", "a") gives "/a" and Combine("/in/", "a") gives "/in/a".
    /// </summary>
    private static string Combine(string folder, string name) => folder == "/" ? "/" + name : folder.TrimEnd('/') + "/" + name;

    private static string Target(string target, string root, string dir)
    {
        var relative = Path.GetRelativePath(root, dir).Replace(Path.DirectorySeparatorChar, '/');
        // The root folder itself maps to the target unchanged.
        return relative == "." ? target : target + "/" + relative;
    }

    /// <summary>
    /// Engine events may be raised on any thread; each one is handled on the UI thread, where the
    /// rows live.
    /// </summary>
    private void OnTransfer(object? sender, TranferEventArgs args)
        => Dispatcher.UIThread.Post(() => Apply(args));

    /// <summary>Folds one engine event into its task row.</summary>
    internal void Apply(TranferEventArgs args)
    {
        // Events for rows no longer in the list, such as cleared or retried rows, are ignored.
        var task = Tasks.FirstOrDefault(t => t.Id == args.EventId);
        // A progress event raised from another thread can arrive after the job's final one.
        if (task is null || _finished.Contains(task.Id)) return;
        // When the event carries a detail list, it replaces the row's own.
        if (args.TaskDetailDtos is { } detail) task.Detail = detail;
        // A row cancelled from here keeps CANCELLED whatever the engine still reports; only the
        // summary is refreshed.
        if (task.Status == StatusTaskEnum.CANCELLED) { Summarize(); return; }
        var final = args.Status is EnumStatusTranfer.COMPLETED or EnumStatusTranfer.ERROR or EnumStatusTranfer.STOP;
        if (final)
            _finished.Add(task.Id);

        // With aggregate counts, the row takes the engine's totals and speed; otherwise the row's
        // own Calculate is used.
        if (args.HasAggregates)
        {
            task.ApplyProgress(args.AggregatedTransferred, args.AggregatedTotal, args.CountFiles, args.CountCompleted, args.CountFailed,
                args.CountRunning, args.CountRetrying, args.CountAnalyzing, args.CountStopped, args.CountWaiting);
            task.CalculateSpeed(args.AggregatedTransferred, args.LastTimestampTransfered);
        }
        else
            task.Calculate();
        // Files can read as done before their last bytes are counted: only the final event ends a job.
        if (!final && task.Status is StatusTaskEnum.COMPLETED or StatusTaskEnum.FAILED)
            task.Status = StatusTaskEnum.RUNNING;

        // PAUSE shows as STOPED, STOP as CANCELLED and ERROR as FAILED. COMPLETED becomes FAILED
        // when any file detail failed, and any other event keeps the status set above. For
        // example, a COMPLETED event with 9 files done and 1 failed marks the row FAILED.
        task.Status = args.Status switch
        {
            EnumStatusTranfer.PAUSE => StatusTaskEnum.STOPED,
            EnumStatusTranfer.STOP => StatusTaskEnum.CANCELLED,
            EnumStatusTranfer.ERROR => StatusTaskEnum.FAILED,
            EnumStatusTranfer.COMPLETED => task.Detail.Any(d => d.Status == StatusTaskEnum.FAILED) ? StatusTaskEnum.FAILED : StatusTaskEnum.COMPLETED,
            _ => task.Status,
        };
        Summarize();
        // Finished fires once per job, because the id is now in _finished and later events stop at
        // the check above.
        if (final)
            Finished?.Invoke(task);
    }

    private void Summarize()
    {
        // Paused rows, marked STOPED, still count as active.
        ActiveCount = Tasks.Count(t => t.Status is StatusTaskEnum.RUNNING or StatusTaskEnum.WAITING or StatusTaskEnum.ANALYZING or StatusTaskEnum.RETRYING or StatusTaskEnum.STOPED);
        // Running or analysing rows come first, flagged as RUNNING_WITH_ERROR when any row failed.
        // Then come retrying, waiting, paused and failed, in that order. COMPLETED is the fallback
        // when none of these states is present. For example, one paused row and one failed row
        // give STOPED.
        Status = Tasks.Count == 0 ? TasksStatusEnum.INIT
            : Tasks.Any(t => t.Status is StatusTaskEnum.RUNNING or StatusTaskEnum.ANALYZING) ? (Tasks.Any(t => t.Status == StatusTaskEnum.FAILED) ? TasksStatusEnum.RUNNING_WITH_ERROR : TasksStatusEnum.RUNNING)
            : Tasks.Any(t => t.Status == StatusTaskEnum.RETRYING) ? TasksStatusEnum.RETRYING
            : Tasks.Any(t => t.Status == StatusTaskEnum.WAITING) ? TasksStatusEnum.WAITING
            : Tasks.Any(t => t.Status == StatusTaskEnum.STOPED) ? TasksStatusEnum.STOPED
            : Tasks.Any(t => t.Status == StatusTaskEnum.FAILED) ? TasksStatusEnum.FAILED
            : TasksStatusEnum.COMPLETED;
        StatusText = new TasksStatusDto { Status = Status }.StatusText;
        // The texts are null when their count is zero.
        var done = Tasks.Count(t => t.Status == StatusTaskEnum.COMPLETED);
        var failed = Tasks.Count(t => t.Status == StatusTaskEnum.FAILED);
        CompletedText = done == 0 ? null : $"{done} completed";
        FailedText = failed == 0 ? null : $"{failed} failed";
        Changed?.Invoke();
    }

    [RelayCommand]
    private async Task ContextMenu(TaskItemContextMenuDto? menu)
    {
        if (menu?.Item is not { } task) return;
        // A menu click acts on every selected row, or on the clicked one when it is not selected.
        var targets = SelectedTasks.OfType<TaskItemDto>().Contains(task) ? SelectedTasks.OfType<TaskItemDto>().ToList() : new List<TaskItemDto> { task };
        switch (menu.TypeContextMenu)
        {
            case TypeTaskContextMenuEnum.PAUSE: targets.ForEach(Pause); break;
            case TypeTaskContextMenuEnum.RESUME: targets.ForEach(Resume); break;
            case TypeTaskContextMenuEnum.CANCEL: foreach (var t in targets) await CancelAsync(t); break;
            case TypeTaskContextMenuEnum.RETRY: foreach (var t in targets) await RetryAsync(t); break;
            // Clearing failed rows also removes cancelled ones; both clear options ignore the
            // selection.
            case TypeTaskContextMenuEnum.CLEAR_COMPLETED: Clear(StatusTaskEnum.COMPLETED); break;
            case TypeTaskContextMenuEnum.CLEAR_FAILED: Clear(StatusTaskEnum.FAILED, StatusTaskEnum.CANCELLED); break;
            // Moves act on the clicked row only.
            case TypeTaskContextMenuEnum.MOVE_UP: Move(task, -1); break;
            case TypeTaskContextMenuEnum.MOVE_DOWN: Move(task, 1); break;
        }
    }

    public void Pause(TaskItemDto task)
    {
        // Only running or waiting rows pause, and the row shows STOPED at once, before any engine
        // event.
        if (task.Status is not (StatusTaskEnum.RUNNING or StatusTaskEnum.WAITING)) return;
        Engine().Pause(task.Id);
        task.Status = StatusTaskEnum.STOPED;
        Summarize();
    }

    public void Resume(TaskItemDto task)
    {
        if (task.Status != StatusTaskEnum.STOPED) return;
        Engine().Resume(task.Id);
        task.Status = StatusTaskEnum.RUNNING;
        Summarize();
    }

    public async Task CancelAsync(TaskItemDto task)
    {
        // Completed or already cancelled rows are left alone. The row is marked CANCELLED and
        // summarised before ProcessCancel runs, so Apply keeps that status.
        if (task.Status is StatusTaskEnum.COMPLETED or StatusTaskEnum.CANCELLED) return;
        var engine = Engine();
        engine.Stop(task.Id);
        task.Status = StatusTaskEnum.CANCELLED;
        Summarize();
        // ProcessCancel is told whether the job was on INPUT; an id missing from _drives reads as
        // default(DriveEnum).
        await engine.ProcessCancel(task, _drives.GetValueOrDefault(task.Id) == DriveEnum.Input);
    }

    /// <summary>Queues a failed or cancelled task again under a new id, for the files not yet done.</summary>
    public async Task RetryAsync(TaskItemDto task)
    {
        if (task.Status is not (StatusTaskEnum.FAILED or StatusTaskEnum.CANCELLED)) return;
        // The old row is removed first, so Apply ignores any late events for its id.
        Tasks.Remove(task);
        if (task.TypeTask == TypeTaskEnum.UPLOAD)
            await UploadAsync(new[] { task.Path }, task.TargetPathRaw);
        else
        {
            // The download is rebuilt from the row's path, name, type, size and stored drive, into
            // the same local folder.
            await DownloadAsync(new[] { new CloudItemDto { Path = task.Path, Name = task.Name, TypeItem = task.TypeItem, DriveType = _drives.GetValueOrDefault(task.Id), Size = task.Size } }, task.TargetPathRaw);
        }
    }

    /// <summary>Drops the signed-out user's tasks; the engine they ran on is reset at sign-out.</summary>
    public void ClearForSignOut()
    {
        // Unsubscribing first keeps events of the old engine away from the emptied list.
        if (_subscribed is not null) _subscribed.tranferEvent -= OnTransfer;
        _subscribed = null;
        Tasks.Clear();
        SelectedTasks.Clear();
        _drives.Clear();
        _finished.Clear();
    }

    private void Clear(params StatusTaskEnum[] statuses)
    {
        // The matching rows are copied first, because Tasks cannot be changed while it is being
        // enumerated.
        foreach (var t in Tasks.Where(t => statuses.Contains(t.Status)).ToList())
            Tasks.Remove(t);
    }

    private void Move(TaskItemDto task, int step)
    {
        var from = Tasks.IndexOf(task);
        var to = from + step;
        // A row only takes the place of an adjacent WAITING row, and only within the list.
        if (to < 0 || to >= Tasks.Count || Tasks[to].Status != StatusTaskEnum.WAITING) return;
        // The engine must accept the swap first; then the two rows exchange their Index values and
        // their positions. For example, rows with Index 4 and 5 at positions 1 and 2: moving the
        // second one up gives it Index 4 at position 1.
        if (!Engine().MoveUpDownTask(task.Index, Tasks[to].Index)) return;
        (task.Index, Tasks[to].Index) = (Tasks[to].Index, task.Index);
        Tasks.Move(from, to);
    }

    /// <summary>The row's link: a finished download opens (or selects) what it wrote.</summary>
    [RelayCommand]
    private void TaskAction(TaskItemDto? task)
    {
        // Only completed downloads have a link; other rows do nothing.
        if (task is null || task.Status != StatusTaskEnum.COMPLETED || task.TypeTask != TypeTaskEnum.DOWNLOAD) return;
        LocalFolderReveal.TryOpen(task.TargetPathRaw, task.Name, task.TypeItem == TypeItemEnum.FOLDER);
    }

    [RelayCommand]
    private async Task ShowError(TaskItemDto? task)
    {
        if (task is null) return;
        // The detail dialog may ask for a retry, and RetryAsync then checks that against the row's
        // status.
        var dialog = _services.GetRequiredService<TaskDetailDialogViewModel>();
        dialog.Initialize(task);
        var result = await _services.GetRequiredService<IDialogService>().ShowAsync(dialog);
        if (result?.RetryRequested == true)
            await RetryAsync(task);
    }

    /// <summary>Downloads the explorer's selected items into a folder the user picks.</summary>
    [RelayCommand]
    private async Task Download(object? selectedItems)
    {
        // The parameter is the bound selection; entries that are not CloudItemDto are dropped, and
        // an empty result ends the command.
        var items = (selectedItems as IEnumerable)?.OfType<CloudItemDto>().ToList();
        if (items is not { Count: > 0 }) return;
        var folder = await _services.GetRequiredService<IFilePickerService>().OpenFolderAsync();
        if (string.IsNullOrEmpty(folder)) return;
        await DownloadAsync(items, folder);
    }
}
