/*
 * Holds one transfer task's state for a data-bound view and turns raw numbers into display text,
 * colours and context-menu availability. Progress arrives either as per-file Detail rows summed by
 * Calculate or as pre-summed counters passed to ApplyProgress. Both paths feed PublishProgress,
 * which sets Size, Transferred and Percent, then derives Status by a fixed priority. Setters
 * cascade: Size picks the unit that Transferred is formatted in, Transferred recomputes the
 * remaining-time estimate from Speed, Percent refreshes the running label, and a changed Status
 * restyles the progress block and toggles the eight menu entries. CalculateSpeed keeps a byte and
 * timestamp baseline between calls and smooths Speed with a moving average, which the estimate
 * then uses.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SollaTro.Core.Dto.Content.Tasks;
using SollaTro.Core.Enums.Explorer;
using SollaTro.Core.Enums.Tasks;
using SollaTro.Core.Helper.Enum;
using SollaTro.Core.Helper.Unit;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SollaTro.Core.Dto.Content
{
    public class TaskItemDto : BaseContentDto
    {
        /// <summary>
        /// _status starts at the enum's default value and the constructor runs no status
        /// processing, so labels, colours and menu flags stay unset until Status is first assigned
        /// a different value.
        /// </summary>
        private StatusTaskEnum _status;

        /// <summary>
        /// CalculateSpeed stores bytes per second here; the Speed setter has no equality check, so
        /// every assignment reformats SpeedHumanReadable.
        /// </summary>
        private long _speed;
        private string _speedHumanReadable;

        private double _percent;
        
        private long _size;
        private string _sizeHumanReadable;

        private long _transferred;
        /// <summary>
        /// Starts as "0.00" so the view has text before the first Transferred value arrives.
        /// </summary>
        private string _transferredHumanReadable = "0.00";

        private string _progressTextStatus; // Done, Waiting, Completed
        private string _progressBackground; // Background of Progress
        private string _progressForeground; // Foreground of Progress
        private string _showActionName; // Show in folder, ...
        private string _statusFileTransfer; // 0 Completed
        private string _statusFileFailedTransfer; // Failed 3 of 20 files
        private string _totalFileTransfer; // 0/1000 files

        /// <summary>
        /// Eight entries in a fixed order; each TypeContextMenu assignment runs
        /// TaskItemContextMenuDto.ProcessDefault, which fills in Name and the separator flag.
        /// </summary>
        private ObservableCollection<TaskItemContextMenuDto> _contextMenu = new ObservableCollection<TaskItemContextMenuDto>
            {
                new TaskItemContextMenuDto
                {
                    TypeContextMenu = TypeTaskContextMenuEnum.PAUSE,
                    Icon = "IconPause"
                },

                new TaskItemContextMenuDto
                {
                    TypeContextMenu = TypeTaskContextMenuEnum.RESUME,
                    Icon = "IconResume"
                },

                new TaskItemContextMenuDto
                {
                    TypeContextMenu = TypeTaskContextMenuEnum.CANCEL,
                    Icon = "IconCancel"
                },

                new TaskItemContextMenuDto
                {
                    TypeContextMenu = TypeTaskContextMenuEnum.RETRY,
                    Icon = "IconRefresh"
                },

                new TaskItemContextMenuDto
                {
                    TypeContextMenu = TypeTaskContextMenuEnum.CLEAR_COMPLETED,
                    Icon = "IconClear"
                },

                new TaskItemContextMenuDto
                {
                    TypeContextMenu = TypeTaskContextMenuEnum.CLEAR_FAILED,
                    Icon = "IconClear"
                },

                new TaskItemContextMenuDto
                {
                    TypeContextMenu = TypeTaskContextMenuEnum.MOVE_UP,
                    Icon = "IconMoveUp"
                },

                new TaskItemContextMenuDto
                {
                    TypeContextMenu = TypeTaskContextMenuEnum.MOVE_DOWN,
                    Icon = "IconMoveDown"
                },
            };
        /// <summary>
        /// Per-file rows that Calculate sums. Replacing the list raises a notification, but adding
        /// rows does not, and nothing recalculates until Calculate is called.
        /// </summary>
        private List<TaskDetailDto> _detail = new List<TaskDetailDto>();
        private List<TaskDetailFolderDto> _detailFolder = new List<TaskDetailFolderDto>();

        /// <summary>
        /// Unit parsed from the formatted Size text and reused to format Transferred, so that Size
        /// and Transferred read in the same unit; Size must be set before Transferred for the two
        /// to agree.
        /// </summary>
        private UnitTypeEnum _unitType;
        
        /// <summary>
        /// Remaining-time text written by ProcessEstimated; ProcessUi clears it to null for every
        /// non-running status it handles.
        /// </summary>
        private string _estimated;

        private long _lastTransferedBytes;
        private long _lastTimestampTransfered;

        /// <summary>
        /// Stamps CreatedAt in UTC and back-links each default menu entry to this task; entries
        /// assigned later through the ContextMenu setter are not linked here.
        /// </summary>
        public TaskItemDto()
        {
            CreatedAt = DateTime.UtcNow;
            foreach (var item in ContextMenu)
            {
                item.Item = this;
            }
        }

        public int Index { get; set; }

        public string TargetPath { get; set; }
        public string TargetPathRaw { get; set; }

        public TypeTaskEnum TypeTask { get; set; }
        public int NumberVersionExist { get; set; }

        public long Speed
        {
            get => _speed;
            set
            {
                _speed = value;
                // ProcessUi sets this text to null for ended or idle statuses; the next Speed
                // assignment fills it again.
                SpeedHumanReadable = ConvertSpeedToHumanReadable.Convert(value);
            }
        }
        public double Percent
        {
            get => _percent;
            set
            {
                if (_percent == value)
                    return;

                _percent = value;
                OnPropertyChanged(nameof(Percent));

                // While running, a new percentage rewrites only ProgressTextStatus, for example
                // 37.5 on a download gives "Downloading... (37.5%)", without restyling the
                // progress block.
                if (_status == StatusTaskEnum.RUNNING)
                    RefreshRunningProgressText();
            }
        }

        /// <summary>
        /// No equality check here: every assignment reformats the text in the unit chosen by Size
        /// and recomputes Estimated from the current Speed, so Speed should be updated before
        /// Transferred if the estimate is to use the latest rate.
        /// </summary>
        public long Transferred
        {
            get => _transferred;
            set
            {
                _transferred = value;
                ProcessTransferredHumanReadable(value);
                ProcessEstimated(value);
            }
        }

        public DateTime CreatedAt { get; set; }

        public StatusTaskEnum Status
        {
            get => _status;
            set
            {
                // Assigning the same status returns early, so ProcessStatus (labels, colours, menu
                // flags) runs only on an actual change.
                if (_status == value)
                    return;

                _status = value;
                OnPropertyChanged(nameof(Status));
                ProcessStatus();
            }
        }

        public string SpeedHumanReadable
        {
            get => _speedHumanReadable;
            set
            {
                if (_speedHumanReadable == value)
                    return;

                _speedHumanReadable = value;
                OnPropertyChanged(nameof(SpeedHumanReadable));
            }
        }

        public string TransferredHumanReadable
        {
            get => _transferredHumanReadable;
            set
            {
                if (_transferredHumanReadable == value)
                    return;

                _transferredHumanReadable = value;
                OnPropertyChanged(nameof(TransferredHumanReadable));
            }
        }

        public ObservableCollection<TaskItemContextMenuDto> ContextMenu
        {
            get => _contextMenu;
            set
            {
                _contextMenu = value;
                OnPropertyChanged(nameof(ContextMenu));
            }
        }

        public List<TaskDetailDto> Detail
        {
            get => _detail;
            set
            {
                _detail = value;
                OnPropertyChanged(nameof(Detail));
            }
        }

        public List<TaskDetailFolderDto> DetailFolder
        {
            get => _detailFolder;
            set
            {
                _detailFolder = value;
                OnPropertyChanged(nameof(DetailFolder));
            }
        }

        public long Size
        {
            get => _size;
            set
            {
                // Only a changed size reformats SizeHumanReadable and re-picks _unitType; an
                // unchanged size keeps the previous unit.
                if (_size == value)
                    return;

                _size = value;
                OnPropertyChanged(nameof(Size));
                ProcessTotalSizeHumanReadable(value);
            }
        }
        public string SizeHumanReadable
        {
            get => _sizeHumanReadable;
            set
            {
                if (_sizeHumanReadable == value)
                    return;

                _sizeHumanReadable = value;
                OnPropertyChanged(nameof(SizeHumanReadable));
            }
        }

        public string ProgressTextStatus
        {
            get => _progressTextStatus;
            set
            {
                if (_progressTextStatus == value)
                    return;

                _progressTextStatus = value;
                OnPropertyChanged(nameof(ProgressTextStatus));
            }
        }
        public string ProgressBackground
        {
            get => _progressBackground;
            set
            {
                _progressBackground = value;
                OnPropertyChanged(nameof(ProgressBackground));
            }
        }
        public string ProgressForeground
        {
            get => _progressForeground;
            set
            {
                _progressForeground = value;
                OnPropertyChanged(nameof(ProgressForeground));
            }
        }
        public string ShowActionName
        {
            get => _showActionName;
            set
            {
                _showActionName = value;
                OnPropertyChanged(nameof(ShowActionName));
            }
        }
        public string StatusFileTransfer
        {
            get => _statusFileTransfer;
            set
            {
                _statusFileTransfer = value;
                OnPropertyChanged(nameof(StatusFileTransfer));
            }
        }
        public string StatusFileFailedTransfer
        {
            get => _statusFileFailedTransfer;
            set
            {
                _statusFileFailedTransfer = value;
                OnPropertyChanged(nameof(StatusFileFailedTransfer));
            }
        }
        public string TotalFileTransfer
        {
            get => _totalFileTransfer;
            set
            {
                _totalFileTransfer = value;
                OnPropertyChanged(nameof(TotalFileTransfer));
            }
        }

        public string Estimated
        {
            get => _estimated;
            set
            {
                if (_estimated == value)
                    return;

                _estimated = value;
                OnPropertyChanged(nameof(Estimated));
            }
        }

        /// <summary>
        /// Bytes transferred at the last speed sample. Used to compute progress delta.
        /// </summary>
        public long LastTransferedBytes
        {
            get => _lastTransferedBytes;
            set { _lastTransferedBytes = value; OnPropertyChanged(nameof(LastTransferedBytes)); }
        }

        /// <summary>
        /// Timestamp (Unix ms) of the last speed sample. Used to compute elapsed time delta.
        /// </summary>
        public long LastTimestampTransfered
        {
            get => _lastTimestampTransfered;
            set { _lastTimestampTransfered = value; OnPropertyChanged(nameof(LastTimestampTransfered)); }
        }

        /// <summary>
        /// Computed on every read and never announced through a change notification; task types
        /// other than the three listed give an empty string.
        /// </summary>
        public string TypeTaskHumanReadable
        {
            get
            {
                var typeTaskHumanReadable = string.Empty;
                switch (TypeTask)
                {
                    case TypeTaskEnum.DOWNLOAD:
                        typeTaskHumanReadable = "Download";
                        break;

                    case TypeTaskEnum.UPLOAD:
                        typeTaskHumanReadable = "Upload";
                        break;

                    case TypeTaskEnum.MOVE_TO:
                        typeTaskHumanReadable = "Move to";
                        break;
                }

                return typeTaskHumanReadable;
            }
        }

        /// <summary>
        /// Sums bytes and counts statuses over Detail, then hands off to PublishProgress. A row
        /// whose status is outside the seven listed, such as CANCELLED, adds its bytes and counts
        /// toward the total, but falls into no bucket. Example: rows completed 100/100, running
        /// 50/200 and failed 0/100 give totalBytes 400 and transferred 150, so Percent is 37.5. The
        /// texts read "1 file", "1 file" and "3 files", and Status becomes RUNNING.
        /// </summary>
        public void Calculate()
        {
            var total = Detail.Count;
            var countCompleted = 0;
            var countFailed = 0;
            long totalBytes = 0;
            long transferredBytes = 0;
            var countRunning = 0;
            var countRetrying = 0;
            var countAnalyzing = 0;
            var countStoped = 0;
            var countWaiting = 0;

            foreach (var item in Detail)
            {
                totalBytes += item.TotalBytes;
                transferredBytes += item.TransferedBytes;

                switch (item.Status)
                {
                    case StatusTaskEnum.COMPLETED:
                        countCompleted += 1;
                        break;

                    case StatusTaskEnum.FAILED:
                        countFailed += 1;
                        break;

                    case StatusTaskEnum.STOPED:
                        countStoped += 1;
                        break;

                    case StatusTaskEnum.RUNNING:
                        countRunning += 1;
                        break;
                    
                    case StatusTaskEnum.WAITING:
                        countWaiting += 1;
                        break;

                    case StatusTaskEnum.RETRYING:
                        countRetrying += 1;
                        break;

                    case StatusTaskEnum.ANALYZING:
                        countAnalyzing += 1;
                        break;
                }
            }

            PublishProgress(total, countCompleted, countFailed,
                totalBytes, transferredBytes,
                countRunning, countRetrying, countAnalyzing, countStoped, countWaiting);
        }

        /// <summary>
        /// Applies already aggregated progress counters to this dto. Like
        /// <see cref="Calculate"/>, the derived status is left untouched when the task
        /// has been cancelled.
        /// </summary>
        public void ApplyProgress(
            long transferredBytes, long totalBytes,
            int countFile, int countCompleted, int countFailed,
            int countRunning, int countRetrying, int countAnalyzing, int countStoped, int countWaiting)
        {
            // countFile plays the role that Detail.Count plays in Calculate; the Detail list
            // itself is neither read nor changed.
            PublishProgress(countFile, countCompleted, countFailed, totalBytes, transferredBytes,
                countRunning, countRetrying, countAnalyzing, countStoped, countWaiting);
        }

        // Shared tail of Calculate() and ApplyProgress(): writes the aggregated
        // counters into this dto and updates the derived Status (unless the task
        // was cancelled).
        private void PublishProgress(
            int countFile, int countCompleted, int countFailed,
            long totalBytes, long transferredBytes,
            int countRunning, int countRetrying, int countAnalyzing, int countStoped, int countWaiting)
        {
            // The plural is used only above one, so zero reads "0 file"; the failed text is empty
            // when nothing failed.
            StatusFileTransfer =  countCompleted > 1 ? $"{countCompleted} files" : $"{countCompleted} file";
            StatusFileFailedTransfer =  countFailed == 0 ? string.Empty :
                countFailed > 1 ? $"{countFailed} files" : $"{countFailed} file";
            TotalFileTransfer = countFile > 1 ? $"{countFile} files" : $"{countFile} file";

            // Set first because its setter picks the unit that the Transferred setter formats in,
            // and the estimate computed by that setter reads Size.
            Size = totalBytes;

            // With no files or zero total bytes the task counts as 100%, and Transferred keeps its
            // previous value; this branch also avoids a division by zero.
            if (countFile == 0 || totalBytes == 0)
                Percent = 100;
            else
            {
                Transferred = transferredBytes;
                // Capped so that an overshoot shows as 100: 150 of 400 bytes gives 37.5, while 450
                // of 400 would give 112.5 and is stored as 100.
                var percent = (transferredBytes * 100.0) / totalBytes;
                Percent = percent >= 100 ? 100 : percent;
            }

            // After cancellation, counters, size and percent keep updating, but Status stays
            // CANCELLED, so its styling and menu flags are not overwritten.
            if (Status == StatusTaskEnum.CANCELLED)
                return;

            ApplyDerivedStatus(countRunning, countRetrying, countAnalyzing, countStoped, countWaiting, countFailed);
        }

        // Single rule for deriving task status from progress counters. The priority
        // ordering must stay fixed (Running > Retrying > Analyzing > Stopping > Waiting
        // > Failed > Completed) since an active transfer always wins over an idle state.
        private void ApplyDerivedStatus(
            int countRunning, int countRetrying, int countAnalyzing, int countStoped, int countWaiting, int countFailed)
        {
            // Only the first matching count decides; for example, one running and five failed
            // files yield RUNNING. Waiting counts map to RUNNING, so this derivation never
            // produces WAITING. COMPLETED also covers the case where every count is zero,
            // including a task with no files.
            if (countRunning > 0)
                Status = StatusTaskEnum.RUNNING;
            else if (countRetrying > 0)
                Status = StatusTaskEnum.RETRYING;
            else if (countAnalyzing > 0)
                Status = StatusTaskEnum.ANALYZING;
            else if (countStoped > 0)
                Status = StatusTaskEnum.STOPED;
            else if (countWaiting > 0)
                Status = StatusTaskEnum.RUNNING; // Waiting for start (display as Running)
            else if (countFailed > 0)
                Status = StatusTaskEnum.FAILED;
            else
                Status = StatusTaskEnum.COMPLETED;
        }

        /// <summary>
        /// A positive lastTimestampTransfered is used as the sample time in Unix milliseconds;
        /// otherwise the local clock is read. A LastTimestampTransfered of zero means there is no
        /// baseline yet: that call records one and reports zero speed, so setting it back to zero
        /// restarts sampling.
        /// </summary>
        public void CalculateSpeed(long transferredNow, long lastTimestampTransfered)
        {
            var currentTimeMs = lastTimestampTransfered > 0
                ? lastTimestampTransfered
                : DateTimeOffset.Now.ToUnixTimeMilliseconds();

            if (LastTimestampTransfered == 0)
            {
                LastTimestampTransfered = currentTimeMs;
                LastTransferedBytes = transferredNow;
                Speed = 0;
                return;
            }

            // A sample timed no later than the baseline, less than 100 ms after it, or with no new
            // bytes leaves both the baseline and Speed untouched. The next sample therefore
            // measures over the longer gap, and Speed keeps its last value instead of dropping to
            // zero.
            if (currentTimeMs > LastTimestampTransfered)
            {
                var elapsedMs = currentTimeMs - LastTimestampTransfered;
                if (elapsedMs >= 100 && transferredNow > LastTransferedBytes)
                {
                    // Example: a baseline of 1,000,000 bytes at 10,000 ms and a sample of
                    // 1,500,000 bytes at 10,500 ms give 500,000 × 1000 / 500 = 1,000,000 B/s. With
                    // a previous Speed of 600,000, the average becomes (1,800,000 + 1,000,000) / 4
                    // = 700,000. Integer division truncates both steps.
                    var instantSpeed = (transferredNow - LastTransferedBytes) * 1000 / elapsedMs;
                    // Exponential moving average — smooths out spikes and dips
                    Speed = Speed == 0 ? instantSpeed : (Speed * 3 + instantSpeed) / 4;
                    LastTimestampTransfered = currentTimeMs;
                    LastTransferedBytes = transferredNow;
                }
            }
        }
        
        /// <summary>
        /// Called only from the Status setter after a real change, so styling and menu flags always
        /// follow the stored status.
        /// </summary>
        private void ProcessStatus()
        {
            ProcessUi();
            ProcessMenuContext();
        }

        /// <summary>
        /// Refreshes only the transient in-flight progress string — kept separate from
        /// <see cref="ProcessUi"/> so a frequent Percent change doesn't re-style the whole
        /// progress block (background/foreground/labels).
        /// </summary>
        private void RefreshRunningProgressText()
        {
            string action;
            switch (TypeTask)
            {
                case TypeTaskEnum.DOWNLOAD: action = "Downloading"; break;
                case TypeTaskEnum.UPLOAD: action = "Uploading"; break;
                case TypeTaskEnum.MOVE_TO: action = "Moving"; break;
                default: action = "Unknown"; break;
            }

            // One decimal place, with the decimal separator of the current culture; an unlisted
            // task type reads "Unknown... (x%)".
            ProgressTextStatus = $"{action}... ({Percent:0.0}%)";
        }
        
        /// <summary>
        /// Each ended or idle status clears the speed and estimate text, while RUNNING keeps them
        /// and shows the live percentage. ANALYZING has no case, so entering it leaves the previous
        /// labels and colours in place. WAITING can only be reached through a direct Status
        /// assignment, because the derived status never produces it.
        /// </summary>
        private void ProcessUi()
        {
            switch (Status)
            {
                case StatusTaskEnum.COMPLETED:
                    {
                        SpeedHumanReadable = null;
                        Estimated = null;
                        ProgressTextStatus = $"Completed";
                        ProgressBackground = "#75B943";
                        ProgressForeground = "#2c2c2e";

                        // Only FOLDER and FILE set ShowActionName; any other item type keeps the
                        // previous text.
                        switch (TypeItem)
                        {
                            case TypeItemEnum.FOLDER:
                                ShowActionName = "Open folder";
                                break;

                            case TypeItemEnum.FILE:
                                ShowActionName = "Show in folder";
                                break;
                        }
                        break;
                    }

                case StatusTaskEnum.RUNNING:
                    {
                        RefreshRunningProgressText();
                        ProgressBackground = "#75B943";
                        ProgressForeground = "#2c2c2e";
                        break;
                    }

                case StatusTaskEnum.STOPED:
                    {
                        SpeedHumanReadable = null;
                        Estimated = null;
                        ProgressTextStatus = $"Stoped";
                        ProgressBackground = "#ff9500";
                        ProgressForeground = "#2c2c2e";
                        break;
                    }

                case StatusTaskEnum.WAITING:
                    {
                        SpeedHumanReadable = null;
                        Estimated = null;
                        ProgressTextStatus = $"Waiting...";
                        ProgressBackground = "#cccccc";
                        ProgressForeground = "#2c2c2e";
                        break;
                    }

                case StatusTaskEnum.FAILED:
                    {
                        SpeedHumanReadable = null;
                        Estimated = null;
                        ProgressTextStatus = $"Failed";
                        ProgressBackground = "#F15A59";
                        ProgressForeground = "#2c2c2e";
                        break;
                    }

                case StatusTaskEnum.CANCELLED:
                    {
                        SpeedHumanReadable = null;
                        Estimated = null;
                        ProgressTextStatus = $"Cancelled";
                        ProgressBackground = "#cccccc";
                        ProgressForeground = "#2c2c2e";
                        break;
                    }

                case StatusTaskEnum.RETRYING:
                    {
                        SpeedHumanReadable = null;
                        Estimated = null;
                        ProgressTextStatus = $"Retrying...";
                        ProgressBackground = "#cccccc";
                        ProgressForeground = "#2c2c2e";
                        break;
                    }
            }
        }
        
        /// <summary>
        /// Starts from all eight menu types, enables the subset allowed for the current status and
        /// disables the rest. Example: STOPED enables Resume, Cancel and both Clear entries, and
        /// disables Pause, Retry, Move up and Move down. A status with no case, such as ANALYZING,
        /// leaves the allowed set empty, so every entry is disabled. Both Clear entries are
        /// available in every listed status except RETRYING.
        /// </summary>
        protected void ProcessMenuContext()
        {
            var listIndex = new List<int> { (int)TypeTaskContextMenuEnum.PAUSE,
                (int)TypeTaskContextMenuEnum.RESUME, (int)TypeTaskContextMenuEnum.CANCEL, 
                (int)TypeTaskContextMenuEnum.RETRY, (int)TypeTaskContextMenuEnum.CLEAR_COMPLETED,
                (int)TypeTaskContextMenuEnum.CLEAR_FAILED, (int)TypeTaskContextMenuEnum.MOVE_UP,
                (int)TypeTaskContextMenuEnum.MOVE_DOWN
            };

            var listIndexDefault = new List<int>();
            
            switch(Status)
            {
                // ---- Active (click → Pause, Cancel) ----
                case StatusTaskEnum.RUNNING:
                    listIndexDefault.AddRange(new List<int> { (int)TypeTaskContextMenuEnum.PAUSE,
                        (int)TypeTaskContextMenuEnum.CANCEL, (int)TypeTaskContextMenuEnum.CLEAR_COMPLETED,
                        (int)TypeTaskContextMenuEnum.CLEAR_FAILED});
                    break;
                // Waiting: click → Cancel, swap
                case StatusTaskEnum.WAITING:
                    listIndexDefault.AddRange(new List<int> {
                        (int)TypeTaskContextMenuEnum.CANCEL, (int)TypeTaskContextMenuEnum.CLEAR_COMPLETED,
                        (int)TypeTaskContextMenuEnum.CLEAR_FAILED, (int)TypeTaskContextMenuEnum.MOVE_UP,
                        (int)TypeTaskContextMenuEnum.MOVE_DOWN});
                    break;

                case StatusTaskEnum.RETRYING:
                    listIndexDefault.AddRange(new List<int> { (int)TypeTaskContextMenuEnum.CANCEL});
                    break;

                case StatusTaskEnum.STOPED:
                    listIndexDefault.AddRange(new List<int> { (int)TypeTaskContextMenuEnum.RESUME,
                        (int)TypeTaskContextMenuEnum.CANCEL, (int)TypeTaskContextMenuEnum.CLEAR_COMPLETED, 
                        (int)TypeTaskContextMenuEnum.CLEAR_FAILED});
                    break;

                // ---- Ended (click → Retry, Clear) ----
                case StatusTaskEnum.COMPLETED:
                    listIndexDefault.AddRange(new List<int> { (int)TypeTaskContextMenuEnum.CLEAR_COMPLETED,
                        (int)TypeTaskContextMenuEnum.CLEAR_FAILED});
                    break;
                
                case StatusTaskEnum.FAILED:
                    listIndexDefault.AddRange(new List<int> { (int)TypeTaskContextMenuEnum.RETRY,
                        (int)TypeTaskContextMenuEnum.CLEAR_COMPLETED, (int)TypeTaskContextMenuEnum.CLEAR_FAILED});
                    break;

                case StatusTaskEnum.CANCELLED:
                    listIndexDefault.AddRange(new List<int> { (int)TypeTaskContextMenuEnum.RETRY,
                        (int)TypeTaskContextMenuEnum.CLEAR_COMPLETED, (int)TypeTaskContextMenuEnum.CLEAR_FAILED});
                    break;
            }

            // Except removes the allowed types and leaves those to switch off, so the disable and
            // enable loops below never touch the same entry.
            var listDisableIndex = listIndex.Except(listIndexDefault).ToList();

            foreach (var disableIndex in listDisableIndex)
            {
                MenuEntry(disableIndex).IsEnabled = false;
            }

            foreach (var enableIndex in listIndexDefault)
            {
                MenuEntry(enableIndex).IsEnabled = true;
            }
        }

        // The collection has no START entry, so its positions are one off the enum values: look up by type.
        private TaskItemContextMenuDto MenuEntry(int type) => ContextMenu.First(m => (int)m.TypeContextMenu == type);

        /// <summary>
        /// index is a TypeTaskContextMenuEnum value, not a position. Passing START, or any type
        /// missing from ContextMenu, makes First throw InvalidOperationException. The change lasts
        /// only until the next status change reruns ProcessMenuContext.
        /// </summary>
        public void SetEnableContextMenu(int index, bool isEnable)
        {
            MenuEntry(index).IsEnabled = isEnable;
        }

        private void ProcessTotalSizeHumanReadable(long value)
        {
            var unitStr = ConvertByteToHumanReadable.Convert(value);

            // Takes the last two characters of the formatted text, trimmed so that a one-letter
            // unit after a space, as in " B", still parses. If parsing fails, result holds the
            // enum's default value, and Transferred is then formatted in that unit.
            Enum.TryParse(unitStr.Substring(unitStr.Length - 2).Trim(), out UnitTypeEnum result);
            _unitType = result;
            SizeHumanReadable = unitStr;
        }

        private void ProcessTransferredHumanReadable(long value)
        {
            var str = ConvertTo.ConvertByteTo(_unitType, value);
            TransferredHumanReadable = str;
        }

        /// <summary>
        /// Remaining seconds are (Size − transferred) / Speed in integer division, so fractions are
        /// dropped. Example: Size 10,000,000, transferred 4,000,000 and Speed 50,000 give 120 s,
        /// shown as "2m 0s"; 90,000 s would show as "1d 1h 0m 0s". A zero speed, or less than one
        /// whole second left, gives "-".
        /// </summary>
        private void ProcessEstimated(long value)
        {
            var estimated = "-";
            if (Speed != 0)
            {
                var fromSeconds = TimeSpan.FromSeconds((Size - value) / Speed);
                if (fromSeconds.TotalDays < 1)
                {
                    if (fromSeconds.Hours == 0 && fromSeconds.Minutes == 0 && fromSeconds.Seconds == 0)
                    {
                        estimated = "-";
                    }
                    else if (fromSeconds.Hours == 0 && fromSeconds.Minutes == 0)
                    {
                        estimated = $"{fromSeconds.Seconds}s";
                    }
                    else if (fromSeconds.Hours == 0)
                    {
                        estimated = $"{fromSeconds.Minutes}m {fromSeconds.Seconds}s";
                    }
                    else
                    {
                        estimated = $"{fromSeconds.Hours}h {fromSeconds.Minutes}m {fromSeconds.Seconds}s";
                    }
                }
                else
                {
                    estimated = $"{(int)Math.Floor(fromSeconds.TotalDays)}d {fromSeconds.Hours}h {fromSeconds.Minutes}m {fromSeconds.Seconds}s";
                }
            }

            Estimated = estimated;
        }
    }
}
