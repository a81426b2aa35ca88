using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using SollaTro.App.Messaging;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Session;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Common;
using SollaTro.Core.Dto.TransferWithImage;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Entity.TransferWithImage;
using SollaTro.Core.Enums.Tasks;
using SollaTro.Core.Enums.TransferWithImage;
using Newtonsoft.Json;

namespace SollaTro.App.ViewModels.Main.TransferData.TransferWithImage;

public sealed partial class TransferWithImageTaskListViewModel : ViewModelBase, IRecipient<TransferWithImageProgressMessage>
{
    private const long ProgressThrottleMs = 500;
    private long _lastProgressAppliedAt;
    private static readonly TimeSpan PollInterval = TimeSpan.FromSeconds(30);
    private static readonly TimeSpan CleanupDelay = TimeSpan.FromMinutes(2);

    private readonly ITransferWithImageManager _manager;
    private readonly ISessionService _session;
    private readonly ILocalizationService _loc;

    private CancellationTokenSource? _pollCts;
    private CancellationTokenSource? _cleanupCts;

    public delegate Task<IReadOnlyList<FolderListingEntry>> ListDirectory(string path, bool inputDrive, CancellationToken cancellationToken);
    private ListDirectory? _listStorage;
    private ListDirectory? _listImage;

    /// <summary>Raised once per job when it reaches a terminal status.</summary>
    public event Action<JobTransferWithImageDto>? JobFinished;

    /// <summary>Number shown in the summary; "-" when there is nothing to show.</summary>
    [ObservableProperty]
    private string _summaryNumber = "-";

    /// <summary>Text shown next to the summary number.</summary>
    [ObservableProperty]
    private string _summaryText = string.Empty;
    [ObservableProperty]
    private TasksStatusEnum _summaryStatus;

    public bool IsEmpty => Jobs.Count == 0;

    private readonly HashSet<int> _dismissedJobIds = new();
    /// <summary>Once started, the loop ends when the job completes.</summary>
    private readonly HashSet<int> _folderWatches = new();

    public ObservableCollection<JobTransferWithImageDto> Jobs { get; } = new();

    public TransferWithImageTaskListViewModel(
        ITransferWithImageManager manager,
        ISessionService session,
        ILocalizationService loc,
        IMessenger? messenger = null)
    {
        _manager = manager;
        _session = session;
        _loc = loc;

        SummaryText = _loc["TransferData.Tasks.SummaryNothing"];
        Jobs.CollectionChanged += OnJobsCollectionChanged;
        (messenger ?? WeakReferenceMessenger.Default).RegisterAll(this);
    }

    /// <summary>Sets the directory listing callbacks used to track folder progress.</summary>
    public void UseDirectoryListings(ListDirectory? storage, ListDirectory? image)
    {
        _listStorage = storage;
        _listImage = image;
    }

    /// <summary>Progress push; may arrive on a worker thread, so it is applied on the UI thread.</summary>
    public void Receive(TransferWithImageProgressMessage message)
    {
        var progress = message.Progress.Message;
        // Relies on the enum order: Failure and every value after it count as terminal.
        var isTerminal = progress.Status >= JobTransferWithImageStatus.Failure;

        // Throttle non-terminal updates; terminal updates always pass.
        var now = Environment.TickCount64;
        // The window is shared by all jobs. A push for one job within 500 ms of a push for another
        // job is dropped unless it is terminal.
        if (!isTerminal && now - _lastProgressAppliedAt < ProgressThrottleMs)
            return;
        // Set before the job lookup, so a push for a job not yet listed still starts a new 500 ms
        // window.
        _lastProgressAppliedAt = now;

        void Apply()
        {
            var job = Jobs.FirstOrDefault(j => j.Id == message.Progress.Stage);
            if (job is null)
                return; // Not listed yet; the next poll adds it.

            job.MessageText = JsonConvert.SerializeObject(progress);
            RecomputeSummary();

            // Only a terminal push that also reports IsDone raises JobFinished; other terminal
            // pushes wait for a poll to report the status.
            if (!job.IsCleanedPathCopy && isTerminal && progress.IsDone)
            {
                job.IsCleanedPathCopy = true;
                JobFinished?.Invoke(job);
            }
        }

        if (Dispatcher.UIThread.CheckAccess()) Apply();
        else Dispatcher.UIThread.Post(Apply);
    }

    private void OnJobsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        RecomputeSummary();
        OnPropertyChanged(nameof(IsEmpty));
    }

    /// <summary>Updates the summary by priority: running, waiting, failed, completed.</summary>
    private void RecomputeSummary()
    {
        if (Jobs.Count == 0)
        {
            SummaryNumber = "-";
            SummaryText = _loc["TransferData.Tasks.SummaryNothing"];
            SummaryStatus = TasksStatusEnum.INIT;
            return;
        }

        var running = CountByStatus(JobTransferWithImageStatus.Running);
        var waiting = CountByStatus(JobTransferWithImageStatus.Waiting);
        // Cancelled and skipped jobs count as failed in the summary.
        var failed = CountByStatus(JobTransferWithImageStatus.Failure)
                     + CountByStatus(JobTransferWithImageStatus.Cancel)
                     + CountByStatus(JobTransferWithImageStatus.SkipBecauseExistingPath);
        var done = CountByStatus(JobTransferWithImageStatus.Done);

        // Example: 2 running and 1 failed shows "2" with PartialFailure, since running takes
        // priority.
        if (running > 0)
        {
            SummaryNumber = running.ToString();
            SummaryText = _loc["TransferData.Tasks.SummaryRunning"];
            SummaryStatus = failed > 0 ? TasksStatusEnum.RUNNING_WITH_ERROR : TasksStatusEnum.RUNNING;
        }
        else if (waiting > 0)
        {
            SummaryNumber = waiting.ToString();
            SummaryText = _loc["TransferData.Tasks.SummaryWaiting"];
            SummaryStatus = TasksStatusEnum.WAITING;
        }
        else if (failed > 0)
        {
            SummaryNumber = failed.ToString();
            SummaryText = _loc["TransferData.Tasks.SummaryFailed"];
            SummaryStatus = TasksStatusEnum.FAILED;
        }
        else if (done > 0)
        {
            SummaryNumber = done.ToString();
            SummaryText = _loc["TransferData.Tasks.SummaryCompleted"];
            SummaryStatus = TasksStatusEnum.COMPLETED;
        }
        else
        {
            SummaryNumber = "-";
            SummaryText = _loc["TransferData.Tasks.SummaryNothing"];
            SummaryStatus = TasksStatusEnum.INIT;
        }
    }

    private int CountByStatus(JobTransferWithImageStatus status) =>
        Jobs.Count(j => j.Status == status);

    /// <summary>Adds a job to the list before the server reports it.</summary>
    public void AddOptimistic(JobTransferWithImageDto job)
    {
        // Newest jobs go first, in the same way as jobs added by polling.
        Jobs.Insert(0, job);
        EnsureFolderWatch(job);
    }

    /// <summary>Starts polling, replacing any running poll loop.</summary>
    public void StartPolling()
    {
        // Cancelling the old token ends its loop at its next delay, so only one loop keeps
        // polling.
        _pollCts?.Cancel();
        var cts = new CancellationTokenSource();
        _pollCts = cts;
        // Without this, the first data would arrive only after the 30-second delay.
        _ = RefreshAsync(); // Query immediately
        _ = PollLoopAsync(cts.Token);
    }

    public void StopPolling()
    {
        _pollCts?.Cancel();
    }

    public void StartCleanupTimer()
    {
        _cleanupCts?.Cancel();
        var cts = new CancellationTokenSource();
        _cleanupCts = cts;
        _ = CleanupAfterDelayAsync(cts.Token);
    }

    public void StopCleanupTimer()
    {
        _cleanupCts?.Cancel();
    }

    private async Task CleanupAfterDelayAsync(CancellationToken ct)
    {
        try
        {
            await Task.Delay(CleanupDelay, ct);
        }
        catch (OperationCanceledException)
        {
            return;
        }

        // Cleared locally before the server delete, and the ids are dismissed, so the jobs stay
        // hidden even if the delete fails.
        ClearCompleted();

        try
        {
            var request = new BaseRequest { AccessToken = _session.AccessToken ?? string.Empty };
            await Task.Run(() => _manager.DeleteAllJobTransferDone(request));
        }
        catch (Exception)
        {
            // Cleanup failures are non-fatal.
        }
    }

    private async Task PollLoopAsync(CancellationToken ct)
    {
        while (!ct.IsCancellationRequested)
        {
            try
            {
                // Delay throws when cancelled, which ends the loop. RefreshAsync handles its own
                // errors.
                await Task.Delay(PollInterval, ct);
                await RefreshAsync();
            }
            catch (OperationCanceledException)
            {
                break;
            }
        }
    }

    [RelayCommand]
    private async Task RefreshAsync()
    {
        try
        {
            var request = new BaseRequest { AccessToken = _session.AccessToken ?? string.Empty };
            var result = await Task.Run(() => _manager.GetTransferWithImageJobByToken(request));
            var raw = ViewModelBase.ExtractApiJson(result);
            // No usable response leaves the current list unchanged.
            if (raw is null) return;

            var response = JsonConvert.DeserializeObject<GetJobTransferWithImageResponse>(raw);
            // A missing Data list leaves the list unchanged. Polling only adds and updates; it
            // never removes jobs.
            var entities = response?.Data ?? new List<JobTransferWithImageEntity>();

            foreach (var entity in entities)
            {
                // Dismissed jobs stay hidden even while the server still returns them.
                if (_dismissedJobIds.Contains(entity.Id)) continue;

                var existing = Jobs.FirstOrDefault(j => j.Id == entity.Id);
                if (existing is not null)
                {
                    // Byte/file counts monotonically: an older poll committed after a newer
                    // Progress push must not rewind the displayed counts.
                    if (entity.TotalFile > existing.TotalFile) existing.TotalFile = entity.TotalFile;
                    if (entity.FileTransferred > existing.FileTransferred)
                        existing.FileTransferred = entity.FileTransferred;
                    if (entity.TotalByte > existing.TotalByte) existing.TotalByte = entity.TotalByte;
                    if (entity.ByteTransferred > existing.ByteTransferred)
                        existing.ByteTransferred = entity.ByteTransferred;

                    // The poll could commit a lagged Waiting after a Progress push already
                    // showed Running; a job with shown progress is still running at most.
                    var status = entity.Status;
                    // Example: a push already showed 3 files; a poll still reporting Waiting is
                    // shown as Running.
                    if (status == JobTransferWithImageStatus.Waiting &&
                        (existing.FileTransferred > 0 || existing.ByteTransferred > 0))
                        status = JobTransferWithImageStatus.Running;
                    existing.Status = status;
                    // The poll overwrites the message text set by the latest push.
                    existing.MessageText = entity.MessageText;
                    existing.LastModifiedAt = entity.LastModifiedAt;
                    EnsureFolderWatch(existing);
                    // Polling also reports terminal transitions for jobs without a progress push.
                    if (!existing.IsCleanedPathCopy && existing.Status >= JobTransferWithImageStatus.Done)
                    {
                        existing.IsCleanedPathCopy = true;
                        JobFinished?.Invoke(existing);
                    }
                }
                else
                {
                    var dto = JobTransferWithImageDto.Map(entity);
                    if (dto is not null)
                    {
                        // Jobs first seen already finished are marked reported, so they never
                        // raise JobFinished.
                        dto.IsCleanedPathCopy = dto.Status >= JobTransferWithImageStatus.Done;
                        Jobs.Insert(0, dto);
                        EnsureFolderWatch(dto);
                    }
                }
            }

            RecomputeSummary();
        }
        catch (Exception)
        {
            // Polling failures keep the current state; the next poll retries.
        }
    }

    /// <summary>Removes all jobs; later polls do not add them again.</summary>
    public void ClearAll()
    {
        foreach (var job in Jobs)
            _dismissedJobIds.Add(job.Id);

        Jobs.Clear();
        RecomputeSummary();
    }

    [RelayCommand]
    public void ClearCompleted()
    {
        RemoveJobs(status => status == JobTransferWithImageStatus.Done);
    }

    [RelayCommand]
    private void ClearFailed()
    {
        RemoveJobs(status => status is JobTransferWithImageStatus.Failure
            or JobTransferWithImageStatus.Cancel
            or JobTransferWithImageStatus.SkipBecauseExistingPath);
    }

    private void RemoveJobs(Func<JobTransferWithImageStatus, bool> match)
    {
        // Iterates backwards so RemoveAt does not shift indices that have not been visited yet.
        for (var i = Jobs.Count - 1; i >= 0; i--)
        {
            if (match(Jobs[i].Status))
            {
                // Recorded so that later polls do not add the job back.
                _dismissedJobIds.Add(Jobs[i].Id);
                Jobs.RemoveAt(i);
            }
        }
    }

    /// <summary>Raised to show a job's destination folder.</summary>
    public event Action<JobTransferWithImageDto>? ShowInFolderRequested;

    [RelayCommand]
    private void ShowInFolder(JobTransferWithImageDto job)
    {
        ShowInFolderRequested?.Invoke(job);
    }

    [RelayCommand]
    private async Task Retry(JobTransferWithImageDto job)
    {
        try
        {
            var request = new RetryJobTransferWithImageRequest
            {
                AccessToken = _session.AccessToken ?? string.Empty,
                JobId = job.Id
            };
            await Task.Run(() => _manager.RetryJobTransferWithImage(request));
            // Set before EnsureFolderWatch, which skips terminal statuses, and before the watch
            // loop, which runs only while Waiting or Running.
            job.Status = JobTransferWithImageStatus.Waiting;
            job.IsCleanedPathCopy = false;
            // Without this, Add in EnsureFolderWatch returns false for the same id and no new
            // watch starts.
            _folderWatches.Remove(job.Id); // the previous watch may have ended
            EnsureFolderWatch(job);
            RecomputeSummary();
        }
        catch (Exception)
        {
            // On failure, the next poll updates the status.
        }
    }

    /// <summary>
    /// For folder jobs, starts monitoring once: computes total items and bytes and
    /// publishes the destination folder's live counts to the job.
    /// </summary>
    private void EnsureFolderWatch(JobTransferWithImageDto job)
    {
        // No storage listing or an id of zero or below means no watch.
        if (_listStorage is null || job.Id <= 0)
            return;
        if (job.Status is JobTransferWithImageStatus.Done or JobTransferWithImageStatus.Failure
            or JobTransferWithImageStatus.Cancel or JobTransferWithImageStatus.SkipBecauseExistingPath)
            return;
        if (!FolderCopyProgress.HasFolder(job.Data))
            return;
        // One watch per job id; further calls for the same id do nothing.
        if (!_folderWatches.Add(job.Id))
            return;
        _ = WatchFolderAsync(job);
    }

    /// <summary>Watches the destination folders on storage; the source is listed from the image or storage depending on the job type.</summary>
    private async Task WatchFolderAsync(JobTransferWithImageDto job)
    {
        try
        {
            var fromImage = job.Type is JobTransferWithImageType.CopyImageToStorage
                or JobTransferWithImageType.CopyImageToLocal;
            // Image-to-storage and image-to-local jobs list their source from the image; all other
            // types list it from storage. Destinations are always listed from storage.
            var listSource = fromImage ? _listImage : _listStorage;
            if (listSource is null)
                return;

            var items = FolderCopyProgress.ReadItems(job.Data);

            // Totals: selected files count 1, each selected folder counts its tree
            // (source on the listing side, existing destination contents on storage).
            long totalFiles = 0, totalBytes = 0;
            var folders = new List<(string Destination, long ExistingFiles, long ExistingBytes)>();
            foreach (var item in items)
            {
                // Single files add 1 to the file total and nothing to the byte total. Example: two
                // files and a folder holding 10 files of 5 MB give 12 files and 5 MB.
                if (!item.IsFolder)
                {
                    totalFiles++;
                    continue;
                }

                var destination = FolderCopyProgress.DestinationPath(item.Source, item.DestinationDirectory);
                // The destination is measured before the source so that later counts can be taken
                // relative to what was already there. Example: 4 existing files and 10 found now
                // give 6 copied.
                var existing = await CountTreeAsync(_listStorage, destination, inputDrive: false);
                folders.Add((destination, existing.Files, existing.Bytes));

                var source = await CountTreeAsync(listSource, item.Source, inputDrive: !fromImage);
                totalFiles += source.Files;
                totalBytes += source.Bytes;
            }

            // The status is changed on this same object by polls and Retry. The loop ends when the
            // job leaves Waiting or Running, is removed from the list, or polling stops.
            while (job.Status is JobTransferWithImageStatus.Waiting or JobTransferWithImageStatus.Running
                   && Jobs.Contains(job) && _pollCts is { IsCancellationRequested: false })
            {
                long copiedFiles = 0, copiedBytes = 0;
                foreach (var folder in folders)
                {
                    var destination = await CountTreeAsync(_listStorage, folder.Destination, inputDrive: false);
                    copiedFiles += FolderCopyProgress.TransferredFiles(destination.Files, folder.ExistingFiles);
                    // A merged destination folder holds pre-existing files,
                    // so bytes are counted above their size.
                    copiedBytes += Math.Max(0, destination.Bytes - folder.ExistingBytes);
                }

                PublishFolderProgress(job, totalFiles, copiedFiles, totalBytes, copiedBytes);

                // Not cancellable; a watch stops only through the loop condition.
                await Task.Delay(TimeSpan.FromSeconds(2));
            }
        }
        catch (Exception)
        {
            // Folder monitoring is best-effort; the final summary Poll covers the outcome.
        }
        finally
        {
            // Lets a later poll start the watch again.
            _folderWatches.Remove(job.Id);
        }
    }

    private void PublishFolderProgress(JobTransferWithImageDto job, long totalFiles, long copiedFiles, long totalBytes, long copiedBytes)
    {
        void Apply()
        {
            FolderCopyProgress.Apply(job, totalFiles, copiedFiles, totalBytes, copiedBytes);
            RecomputeSummary();
        }

        if (Dispatcher.UIThread.CheckAccess()) Apply();
        else Dispatcher.UIThread.Post(Apply);
    }

    /// <summary>Recursive file and byte count; visited paths are skipped to avoid cycles and double counting.</summary>
    private static async Task<(long Files, long Bytes)> CountTreeAsync(ListDirectory list, string path, bool inputDrive)
    {
        // Case-insensitive, so paths that differ only in case are walked once.
        var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        async Task<(long Files, long Bytes)> Walk(string directory)
        {
            // A blank path or one already walked counts as zero. A folder entry with no path falls
            // back to its parent, which is already in the set, so that subfolder adds nothing
            // rather than looping.
            if (string.IsNullOrWhiteSpace(directory) || !seen.Add(directory))
                return (0, 0);

            IReadOnlyList<FolderListingEntry> entries;
            try
            {
                // A failed listing counts as empty. During the watch loop this shows fewer copied
                // items for that round.
                entries = await list(directory, inputDrive, CancellationToken.None);
            }
            catch (Exception)
            {
                return (0, 0);
            }

            long files = 0, bytes = 0;
            foreach (var item in entries)
            {
                if (item.IsFolder)
                {
                    // Some storages do not return a full path for listings - fall back to the parent path.
                    var (childFiles, childBytes) = await Walk(
                        string.IsNullOrWhiteSpace(item.Path) ? directory : item.Path);
                    files += childFiles;
                    bytes += childBytes;
                }
                else
                {
                    files++;
                    // Negative sizes are treated as zero.
                    bytes += Math.Max(0, item.Size);
                }
            }
            return (files, bytes);
        }

        return await Walk(path);
    }
}
