/*
 * Presents one sync job to the UI: Map builds it from a JobSyncEntity, and the Type, Status and
 * Progress setters each recompute derived display properties that raise change notifications.
 * Progress text goes through RcloneLogReader.Read, which yields a percent, a transfer detail and
 * the current file name. ApplyProgress turns these into progress text and then calls
 * ApplyDisplayName, which combines the stored file name with Name. Because ApplyDisplayName reads
 * Name, Name must be set before Progress for the label to come out right. Id, Name, CreatedAt,
 * InQueue, Type and Status raise no notification of their own.
 */
using System;
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using SollaTro.Core.Entity.Sync;
using SollaTro.Core.Enums.Sync;
using SollaTro.Core.Helper.Attributes;

namespace SollaTro.Core.Dto.Sync;

public class JobSyncDto : ObservableObject
{
    public int Id { get; set; }
    public string Name { get; set; }
    public DateTime CreatedAt { get; set; }

    private SyncJobType _type;
    /// <summary>
    /// Setting Type only refreshes TypeText; the Type value itself raises no change notification.
    /// </summary>
    public SyncJobType Type
    {
        get { return _type; }
        set
        {
            _type = value;
            ProcessType();
        }
    }
    private bool _inQueue;
    /// <summary>
    /// Plain flag; unlike most setters here it raises no change notification.
    /// </summary>
    public bool InQueue
    {
        get { return _inQueue; }
        set
        {
            _inQueue = value;
        }
    }
    
    private SyncJobStatus _status;
    /// <summary>
    /// Setting Status refreshes StatusText and the IsFailed, IsCompleted and IsRunning flags
    /// through ProcessStatus.
    /// </summary>
    [PropertiesMergeCompare]
    public SyncJobStatus Status
    {
        get { return _status; }
        set
        {
            _status = value;
            ProcessStatus();
        }
    }

    private string _typeText;
    public string TypeText
    {
        get { return _typeText; }
        set
        {
            _typeText = value;
            OnPropertyChanged();
        }
    }

    private string _statusText;
    public string StatusText
    {
        get { return _statusText; }
        set
        {
            _statusText = value;
            OnPropertyChanged();
        }
    }

    private string _progress;
    public string Progress
    {
        get { return _progress; }
        set
        {
            _progress = value;
            OnPropertyChanged(nameof(Progress));
            // The notification for the raw text is raised first. ApplyProgress then rebuilds the
            // percent, progress text, detail and display name from the same value.
            ApplyProgress(value);
        }
    }

    private string _progressText;
    public string ProgressText
    {
        get { return _progressText; }
        set
        {
            _progressText = value;
            OnPropertyChanged();
        }
    }

    private string _progressDetail;
    public string ProgressDetail
    {
        get { return _progressDetail; }
        private set
        {
            _progressDetail = value;
            OnPropertyChanged();
        }
    }

    private bool _hasPercent;
    public bool HasPercent
    {
        get { return _hasPercent; }
        private set
        {
            _hasPercent = value;
            OnPropertyChanged();
        }
    }

    private bool _hasProgressDetail;
    public bool HasProgressDetail
    {
        get { return _hasProgressDetail; }
        private set
        {
            _hasProgressDetail = value;
            OnPropertyChanged();
        }
    }

    private double _progressPercent;
    public double ProgressPercent
    {
        get { return _progressPercent; }
        private set
        {
            _progressPercent = value;
            OnPropertyChanged();
        }
    }

    private string _displayName;
    public string DisplayName
    {
        get { return _displayName; }
        private set
        {
            _displayName = value;
            OnPropertyChanged();
        }
    }

    private string _displayDetail;
    public string DisplayDetail
    {
        get { return _displayDetail; }
        private set
        {
            _displayDetail = value;
            OnPropertyChanged();
        }
    }

    private bool _hasDisplayDetail;
    public bool HasDisplayDetail
    {
        get { return _hasDisplayDetail; }
        private set
        {
            _hasDisplayDetail = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Last file name parsed from Progress, or null when the log held no in-flight file line;
    /// ApplyDisplayName reads it.
    /// </summary>
    private string _currentFile;

    private bool _hasCurrentFile;
    public bool HasCurrentFile
    {
        get { return _hasCurrentFile; }
        private set
        {
            _hasCurrentFile = value;
            OnPropertyChanged();
        }
    }

    private bool _isRunning;
    public bool IsRunning
    {
        get { return _isRunning; }
        private set
        {
            _isRunning = value;
            OnPropertyChanged();
        }
    }

    private bool _isFailed;
    public bool IsFailed
    {
        get { return _isFailed; }
        private set
        {
            _isFailed = value;
            OnPropertyChanged();
        }
    }

    private bool _isCompleted;
    public bool IsCompleted
    {
        get { return _isCompleted; }
        private set
        {
            _isCompleted = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Returns null for a null entity. The Name is a drive prefix followed by the path left after
    /// the input-drive marker, or "/" when nothing remains. For example, "x_INPUT_TALBEMEX/scene" on
    /// SYNC_INPUT_TO_Z becomes "(Z:)/scene".
    /// </summary>
    public static JobSyncDto Map(JobSyncEntity result)
    {
        if (result == null)
        {
            return null;
        }

        // A null Param1 counts as empty, so Name falls back to the drive prefix plus "/".
        string trimPath = result.Param1 ?? string.Empty;
        var inputDriveName = "_INPUT_TALBEMEX";
        if (trimPath.Contains(inputDriveName)) 
        {
            // Keeps only what follows the first occurrence of the marker; a path without the
            // marker, such as "scene/a", is kept whole.
            trimPath = trimPath.Substring(trimPath.IndexOf(inputDriveName, StringComparison.Ordinal) + inputDriveName.Length);
        }

        // Types other than SYNC_INPUT_TO_Z and SYNC_OUTPUT_TO_S3 get no prefix, so a SYNC_TO_Z job
        // with Param1 "docs" is named "docs".
        var driveText = string.Empty;
        if (result.Type == SyncJobType.SYNC_INPUT_TO_Z)
        {
            driveText = "(Z:)"; 
        }
        else if (result.Type == SyncJobType.SYNC_OUTPUT_TO_S3)
        {
            driveText = "(Y:)";
        }
        // Initializer order matters here. The Status and Type setters run their text mapping
        // during this initializer. Name is assigned before Progress, so the ApplyDisplayName call
        // triggered by Progress sees the final name.
        return new JobSyncDto
        {
            Id = result.Id,
            Name = driveText + (string.IsNullOrEmpty(trimPath) ? "/" : trimPath),
            Status = result.Status,
            Type = result.Type,
            Progress = result.Progress,
            CreatedAt = result.CreatedAt
        };
    }

    private void ProcessType()
    {
        var typeText = string.Empty;
        switch (Type)
        {
            case SyncJobType.SYNC_TO_Z:
                typeText = "Cloud to Z drive";
                break;
            case SyncJobType.SYNC_TO_S3:
                typeText = "Z drive to cloud";
                break;
            case SyncJobType.SYNC_INPUT_TO_Z:
                typeText = "App => Machine";
                break;
            case SyncJobType.SYNC_OUTPUT_TO_S3:
                typeText = "Machine => App";
                break;
        }

        TypeText = typeText;
    }

    private void ProcessStatus()
    {
        // A status not listed in the switch leaves StatusText empty.
        var statusText = string.Empty;
        switch (Status)
        {
            case SyncJobStatus.NOT_INIT:
                statusText = "Queued";
                break;
            case SyncJobStatus.INITIALIZED:
                statusText = "Initialized";
                break;
            case SyncJobStatus.SCHEDULED:
                statusText = "Scheduled";
                break;
            case SyncJobStatus.PROCESSING:
                statusText = "Processing...";
                break;
            case SyncJobStatus.SUCCEEDED:
                statusText = "Completed";
                break;
            case SyncJobStatus.FAILED:
                statusText = "Failed";
                break;
            case SyncJobStatus.AWAITING:
                statusText = "Waiting...";
                break;
            case SyncJobStatus.CANCELED:
                statusText = "Canceled";
                break;
        }

        StatusText = statusText;

        // Exactly one flag ends up true: FAILED and CANCELED count as failed, and SUCCEEDED counts
        // as completed. Every other status, including NOT_INIT and AWAITING, counts as running.
        IsFailed = Status == SyncJobStatus.FAILED || Status == SyncJobStatus.CANCELED;
        IsCompleted = Status == SyncJobStatus.SUCCEEDED;
        IsRunning = !IsFailed && !IsCompleted;
    }

    // Rclone progress arrives either as a stats block with a percentage, a "Completed" summary
    // or plain text; each is reduced to a short, readable progress text.
    private void ApplyProgress(string value)
    {
        var summary = RcloneLogReader.Read(value);
        _currentFile = summary.FileName;

        // A stats block was found. For example, pct 2 gives ProgressText "2%", and the transfer
        // detail becomes ProgressDetail.
        if (summary.Percent is { } percent)
        {
            HasPercent = true;
            ProgressPercent = percent;
            ProgressText = percent.ToString(CultureInfo.InvariantCulture) + "%";
            ProgressDetail = summary.Detail ?? string.Empty;
            HasProgressDetail = !string.IsNullOrEmpty(ProgressDetail);
        }
        else if (!string.IsNullOrEmpty(value) && value.Contains("Completed", StringComparison.Ordinal))
        {
            HasPercent = false;
            ProgressPercent = 0;
            var text = value.Replace("Completed ", string.Empty);
            var open = text.IndexOf('(');
            if (open > 0) text = text.Substring(0, open);
            ProgressText = text.Trim();
            ProgressDetail = string.Empty;
            HasProgressDetail = false;
        }
        else
        {
            // Any other text, including null or empty, shows only its first non-blank line, with
            // no percent.
            HasPercent = false;
            ProgressPercent = 0;
            ProgressText = FirstLine(value);
            ProgressDetail = string.Empty;
            HasProgressDetail = false;
        }

        ApplyDisplayName();
    }

    // Whole-drive jobs have no source name, so the path column shows the drive root (for example
    // "(Z:)/"). Once a file is transferring, surface its name there as the primary label and keep
    // the drive context underneath.
    private void ApplyDisplayName()
    {
        var path = Name ?? string.Empty;
        var currentFile = _currentFile;

        // Counts as a drive root: an empty name, a bare or slash-ended drive token, or any name
        // ending in ":)/".
        var isDriveRoot = path.Length == 0 || path == "(Z:)/" || path == "(Y:)/" ||
                          path == "(Z:)" || path == "(Y:)" || path.EndsWith(":)/", StringComparison.Ordinal);

        // Three cases with file "a.exr": Name "(Z:)/" gives the label "a.exr" over "(Z:)/". Name
        // "(Z:)/scene" gives "(Z:)/scene" over "a.exr". Name "(Z:)/a.exr" already contains the
        // file (compared case-insensitively), so it shows alone with no detail.
        if (!string.IsNullOrEmpty(currentFile) && isDriveRoot)
        {
            DisplayName = currentFile;
            DisplayDetail = path;
        }
        else if (!string.IsNullOrEmpty(currentFile) &&
                 path.IndexOf(currentFile, StringComparison.OrdinalIgnoreCase) < 0)
        {
            DisplayName = string.IsNullOrEmpty(path) ? currentFile : path;
            DisplayDetail = currentFile;
        }
        else
        {
            DisplayName = path;
            DisplayDetail = string.Empty;
        }

        HasDisplayDetail = !string.IsNullOrEmpty(DisplayDetail);
        HasCurrentFile = !string.IsNullOrEmpty(currentFile);
    }

    /// <summary>
    /// Returns the first non-blank line, trimmed. Lines over 80 characters become their first 77
    /// characters plus "...", 80 in total, and null or whitespace input gives an empty string.
    /// </summary>
    private static string FirstLine(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return string.Empty;
        }

        // Splitting on both characters turns each CRLF into an empty piece, which the length check
        // skips.
        foreach (var line in value.Split('\n', '\r'))
        {
            var trimmed = line.Trim();
            if (trimmed.Length > 0)
            {
                return trimmed.Length <= 80 ? trimmed : trimmed.Substring(0, 77) + "...";
            }
        }

        return string.Empty;
    }
}
