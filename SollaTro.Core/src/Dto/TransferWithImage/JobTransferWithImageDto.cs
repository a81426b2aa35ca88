/*
 * Tracks a background copy or delete job for display, turning raw job data and JSON progress
 * messages into counts, percentages, status text, colors and a retry menu entry. The property
 * setters drive the work: setting Data parses the job's item list, Type sets the direction label,
 * MessageText merges progress, and Status or Percent refresh the status text and colors. Map
 * assigns Type before Data and Data before MessageText, because ProcessData reads Type and sets
 * _knownFileTotal, which ProcessProgress then uses. Inside ProcessProgress, TotalFile,
 * FileTransferred, TotalByte and ByteTransferred only rise, so a stale message cannot lower the
 * progress shown.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SollaTro.Core.Dto.Content.Tasks;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.TransferWithImage;
using SollaTro.Core.Enums.Tasks;
using SollaTro.Core.Enums.TransferWithImage;
using SollaTro.Core.Helper.Attributes;
using SollaTro.Core.Helper.Enum;
using SollaTro.Core.Helper.Unit;
using Newtonsoft.Json;
using System.Collections.ObjectModel;

namespace SollaTro.Core.Dto.TransferWithImage
{
    public class JobTransferWithImageDto : ObservableObject
    {
        /// <summary>
        /// Set from the unit at the end of whichever byte text was formatted last, total or
        /// transferred.
        /// </summary>
        private UnitTypeEnum _unitType;

        private JobTransferWithImageType _type;

        private JobTransferWithImageStatus _status;

        private string _typeText;

        private int _totalFile;

        private int _fileTransferred;

        private long _totalByte;

        private long _byteTransferred;

        private bool _inQueue;

        private double _percent;

        private string _countFoldersHumanReadable;

        private string _countFilesHumanReadable;

        private string _progressTextStatus;

        private string _progressBackground;

        private string _progressForeground;

        private string _data;

        private string _destination;

        private string _messageText;

        private DateTime _lastModifiedAt;

        private bool _isCleanedPathCopy;

        /// <summary>
        /// Largest number of entries seen in a Data list that has no folder entries; it acts as a
        /// floor for TotalFile, so a progress message reporting fewer files cannot shrink the
        /// total.
        /// </summary>
        private int _knownFileTotal;

        public int Id { get; set; }

        public int HangfireJobId { get; set; }

        public DateTime? CreatedAt { get; set; }

        /// <summary>
        /// Setting Data reparses it at once, so Type must already be set for Destination to come
        /// out right.
        /// </summary>
        public string Data
        {
            get => _data;
            set
            {
                _data = value;
                ProcessData();
            }
        }

        public JobTransferWithImageType Type
        {
            get => _type;
            set
            {
                _type = value;
                ProcessType();
            }
        }

        /// <summary>
        /// Every Percent change reruns ProcessStatus, which keeps the "Copying... (x%)" text
        /// current after ProcessProgress has set Status earlier.
        /// </summary>
        public double Percent
        {
            get => _percent;
            set
            {
                _percent = value;
                OnPropertyChanged("Percent");
                ProcessStatus();
            }
        }

        public bool InQueue
        {
            get { return _inQueue; }
            set { _inQueue = value; }
        }

        [PropertiesMergeCompare]
        public JobTransferWithImageStatus Status
        {
            get => _status;
            set
            {
                _status = value;
                OnPropertyChanged("Status");
                ProcessStatus();
            }
        }

        public bool IsCleanedPathCopy
        {
            get { return _isCleanedPathCopy; }
            set { _isCleanedPathCopy = value; }
        }

        public string TypeText
        {
            get => _typeText;
            set
            {
                _typeText = value;
                OnPropertyChanged("TypeText");
            }
        }

        public int TotalFile
        {
            get => _totalFile;
            set
            {
                _totalFile = value;
                OnPropertyChanged("TotalFile");
            }
        }

        public int FileTransferred
        {
            get => _fileTransferred;
            set
            {
                _fileTransferred = value;
                OnPropertyChanged("FileTransferred");
            }
        }

        /// <summary>
        /// Each assignment reformats TotalByteHumanReadable and updates _unitType.
        /// </summary>
        public long TotalByte
        {
            get => _totalByte;
            set
            {
                _totalByte = value;
                OnPropertyChanged("TotalByte");
                ProcessTotalByteHumanReadable(value);
            }
        }

        public long ByteTransferred
        {
            get => _byteTransferred;
            set
            {
                _byteTransferred = value;
                OnPropertyChanged("ByteTransferred");
                ProcessByteTransferredHumanReadable(value);
            }
        }

        public string ByteTransferredHumanReadable
        {
            get => _byteTransferredHumanReadable;
            set
            {
                _byteTransferredHumanReadable = value;
                OnPropertyChanged("ByteTransferredHumanReadable");
            }
        }

        public string TotalByteHumanReadable
        {
            get => _totalByteHumanReadable;
            set
            {
                _totalByteHumanReadable = value;
                OnPropertyChanged("TotalByteHumanReadable");
            }
        }

        public string ProgressTextStatus
        {
            get => _progressTextStatus;
            set
            {
                _progressTextStatus = value;
                OnPropertyChanged("ProgressTextStatus");
            }
        }

        public string ProgressBackground
        {
            get => _progressBackground;
            set
            {
                _progressBackground = value;
                OnPropertyChanged("ProgressBackground");
            }
        }

        public string ProgressForeground
        {
            get => _progressForeground;
            set
            {
                _progressForeground = value;
                OnPropertyChanged("ProgressForeground");
            }
        }

        public string CountFilesHumanReadable
        {
            get
            {
                return _countFilesHumanReadable;
            }
            set
            {
                _countFilesHumanReadable = value;
                OnPropertyChanged(nameof(CountFilesHumanReadable));
            }
        }

        public string CountFoldersHumanReadable
        {
            get
            {
                return _countFoldersHumanReadable;
            }
            set
            {
                _countFoldersHumanReadable = value;
                OnPropertyChanged(nameof(CountFoldersHumanReadable));
            }
        }

        public string Destination
        {
            get => _destination;
            set
            {
                _destination = value;
                OnPropertyChanged("Destination");
            }
        }

        /// <summary>
        /// Setting MessageText runs ProcessProgress, which can change TotalFile, FileTransferred,
        /// TotalByte, ByteTransferred, Status and Percent in turn.
        /// </summary>
        public string MessageText
        {
            get => _messageText;
            set
            {
                _messageText = value;
                OnPropertyChanged("MessageText");
                ProcessProgress();
            }
        }

        public DateTime LastModifiedAt
        {
            get => _lastModifiedAt;
            set
            {
                _lastModifiedAt = value;
                OnPropertyChanged("LastModifiedAt");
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

        /// <summary>
        /// The list starts with a single RETRY entry that ProcessStatus addresses as
        /// ContextMenu[0]; if ContextMenu were replaced with an empty collection, setting any
        /// status with a case there would throw.
        /// </summary>
        private ObservableCollection<TaskItemContextMenuDto> _contextMenu = new ObservableCollection<TaskItemContextMenuDto>
        {
            new TaskItemContextMenuDto
            {
                TypeContextMenu = TypeTaskContextMenuEnum.RETRY,
                Icon = "IconRefresh",
            }
        };

        /// <summary>
        /// Both texts read "0.00" until the matching byte property is first set.
        /// </summary>
        private string _totalByteHumanReadable = "0.00";

        private string _byteTransferredHumanReadable = "0.00";

        /// <summary>
        /// Returns null for a null entity. The order of assignments matters: Status comes first, so
        /// its ProcessStatus sees Percent 0; Type comes before Data so Destination resolves; and
        /// MessageText comes last so progress merges into the copied counts and into the file total
        /// taken from Data.
        /// </summary>
        public static JobTransferWithImageDto Map(JobTransferWithImageEntity result)
        {
            if (result == null) return null;

            return new JobTransferWithImageDto
            {
                Id = result.Id,
                HangfireJobId = result.HangfireJobId,
                Status = result.Status,
                Type = result.Type,
                CreatedAt = result.CreatedAt,
                LastModifiedAt = result.LastModifiedAt,
                TotalFile = result.TotalFile,
                FileTransferred = result.FileTransferred,
                TotalByte = result.TotalByte,
                ByteTransferred = result.ByteTransferred,
                Data = result.Data,
                MessageText = result.MessageText,
            };
        }

        /// <summary>
        /// Deserializes Data as a list of copy requests and derives two labels: entries with
        /// SourceIsFolder count toward CountFoldersHumanReadable, and the rest toward
        /// CountFilesHumanReadable. A count of 1 shows that entry's name through SingleItemLabel, a
        /// larger count shows text such as "3 Folders", and 0 clears the label.
        /// </summary>
        private void ProcessData()
        {
            var deserializeObject = JsonConvert.DeserializeObject<List<AddJobCopyDataRequest>>(Data);

            var totalFolder = deserializeObject.Where(x => !x.SourceIsFolder).Count();

            var totalFile = deserializeObject.Where(x => x.SourceIsFolder).Count();

            CountFoldersHumanReadable = totalFile == 1
                ? SingleItemLabel(deserializeObject.First(x => x.SourceIsFolder).SourceFile, "1 Folder")
                : $"{totalFile} Folder" + (totalFile > 1 ? "s" : "");

            CountFilesHumanReadable = totalFolder == 1
                ? SingleItemLabel(deserializeObject.First(x => !x.SourceIsFolder).SourceFile, "1 File")
                : $"{totalFolder} File" + (totalFolder > 1 ? "s" : "");

            // A zero count would otherwise produce "0 Folder" or "0 File", so these lines blank
            // that label.
            if (totalFile == 0)
                CountFoldersHumanReadable = string.Empty;

            if (totalFolder == 0)
                CountFilesHumanReadable = string.Empty;

            // Only a list with no folder entries raises _knownFileTotal, because then every entry
            // is a file; for example, 5 entries with no folders set it to 5 and lift TotalFile to
            // at least 5.
            if (totalFile == 0 && totalFolder > _knownFileTotal)
                _knownFileTotal = totalFolder;

            if (_knownFileTotal > TotalFile)
                TotalFile = _knownFileTotal;

            // Destination comes from the first entry only; an empty list stops here and leaves
            // Destination unchanged.
            if (deserializeObject.Count <= 0) return;

            switch (Type)
            {
                case JobTransferWithImageType.COPY_Z_TO_IMAGE:
                case JobTransferWithImageType.COPY_Y_TO_IMAGE:
                    // Each copy type prefixes the first entry's DestFile with the target drive
                    // letter; DELETE, and any type without a case, leave Destination unchanged.
                    Destination = "C:" + deserializeObject[0].DestFile;
                    break;

                case JobTransferWithImageType.COPY_IMAGE_TO_Z:
                    Destination = "Z:" + deserializeObject[0].DestFile;
                    break;

                case JobTransferWithImageType.COPY_IMAGE_TO_Y:
                    Destination = "Y:" + deserializeObject[0].DestFile;
                    break;

                case JobTransferWithImageType.COPY_Z_TO_Y:
                    Destination = "Y:" + deserializeObject[0].DestFile;
                    break;

                case JobTransferWithImageType.COPY_Y_TO_Z:
                    Destination = "Z:" + deserializeObject[0].DestFile;
                    break;

                case JobTransferWithImageType.DELETE:
                    break;
            }
        }

        /// <summary>
        /// Returns the last path segment, ignoring surrounding whitespace and trailing separators
        /// of either kind: " /docs/report.pdf/ " gives "report.pdf", while "/" trims to an empty
        /// string and yields the fallback.
        /// </summary>
        private static string SingleItemLabel(string sourcePath, string fallback)
        {
            if (string.IsNullOrWhiteSpace(sourcePath))
                return fallback;

            var normalized = sourcePath.Trim().TrimEnd('/', '\\');
            var lastSeparator = normalized.LastIndexOfAny(new[] { '/', '\\' });
            var name = lastSeparator >= 0
                ? normalized[(lastSeparator + 1)..]
                : normalized;

            return string.IsNullOrEmpty(name) ? fallback : name;
        }

        /// <summary>
        /// Merges a JSON progress message into the job: each total takes the largest of the current
        /// value, the message's value and (for files) _knownFileTotal, the transferred counts only
        /// move up, and then Status and Percent are recomputed. A null MessageText, or a message
        /// that deserializes to null, leaves everything untouched.
        /// </summary>
        private void ProcessProgress()
        {
            if (MessageText == null)
                return;

            var progress = JsonConvert.DeserializeObject<ProgressJobEntity>(MessageText);
            if (progress == null)
                return;

            TotalFile = Math.Max(TotalFile, Math.Max(progress.TotalFile, _knownFileTotal));
            TotalByte = Math.Max(TotalByte, progress.TotalByte);

            if (progress.FileTransferred > FileTransferred)
                FileTransferred = progress.FileTransferred;
            if (progress.ByteTransferred > ByteTransferred)
                ByteTransferred = progress.ByteTransferred;

            var normalizedStatus = progress.Status;
            // A message that still reports NONE after some files or bytes have moved is shown as
            // PROCESSING rather than Queued.
            if (normalizedStatus == JobTransferWithImageStatus.NONE &&
                (FileTransferred > 0 || ByteTransferred > 0))
            {
                normalizedStatus = JobTransferWithImageStatus.PROCESSING;
            }

            Status = normalizedStatus;

            // On SUCCEED the file count is raised to the total, so the percentage below reaches
            // 100.
            if (Status == JobTransferWithImageStatus.SUCCEED && TotalFile > FileTransferred)
                FileTransferred = TotalFile;

            // File counts take precedence over bytes: 1 of 4 files gives 25, while 4 of 4 gives
            // 100 and also forces SUCCEED, whatever status the message carried.
            if (TotalFile > 0)
            {
                var percent = (double)FileTransferred * 100 / TotalFile;
                if (percent >= 100)
                {
                    Status = JobTransferWithImageStatus.SUCCEED;
                    Percent = 100;
                }
                else
                {
                    Percent = percent;
                }
            }
            else if (TotalByte > 0)
            {
                // Used only when no file total is known; for example, 512 of 2048 bytes gives 25.
                var percent = (double)(ByteTransferred * 100) / TotalByte;
                if (percent >= 100)
                {
                    Status = JobTransferWithImageStatus.SUCCEED;
                    Percent = 100;
                }
                else
                {
                    Percent = percent;
                }
            }
            else if (Status > JobTransferWithImageStatus.PENDING)
            {
                Percent = 100;
            }
            else
            {
                Percent = 0;
            }

            // Failure states set Percent to 100 however far the copy got; ProcessStatus then keeps
            // the failure text and the red background.
            if (Status == JobTransferWithImageStatus.FAILED ||
                Status == JobTransferWithImageStatus.EXCEPT ||
                Status == JobTransferWithImageStatus.NOT_ENOUGH_SPACE)
            {
                Percent = 100;
            }
        }

        /// <summary>
        /// Maps each copy direction to a "(From:) to (To:)" label; DELETE and any other type give
        /// an empty TypeText.
        /// </summary>
        private void ProcessType()
        {
            var type = string.Empty;

            switch (Type)
            {
                case JobTransferWithImageType.COPY_Z_TO_IMAGE:
                    type = $"(Z:) to (C:)";
                    break;

                case JobTransferWithImageType.COPY_IMAGE_TO_Z:
                    type = $"(C:) to (Z:)";
                    break;

                case JobTransferWithImageType.COPY_Y_TO_IMAGE:
                    type = $"(Y:) to (C:)";
                    break;

                case JobTransferWithImageType.COPY_IMAGE_TO_Y:
                    type = $"(C:) to (Y:)";
                    break;

                case JobTransferWithImageType.COPY_Z_TO_Y:
                    type = $"(Z:) to (Y:)";
                    break;

                case JobTransferWithImageType.COPY_Y_TO_Z:
                    type = $"(Y:) to (Z:)";
                    break;
            }

            TypeText = type;
        }

        /// <summary>
        /// Sets the status text, the colors and whether the RETRY entry is enabled; only FAILED,
        /// EXCEPT and NOT_ENOUGH_SPACE enable retry. Statuses without a case, such as PENDING,
        /// leave the previous values in place.
        /// </summary>
        private void ProcessStatus()
        {
            switch (Status)
            {
                case JobTransferWithImageStatus.NONE:
                    ProgressTextStatus = "Queued";
                    ProgressBackground = "#cccccc";
                    ProgressForeground = "#2c2c2e";
                    ContextMenu[0].IsEnabled = false;
                    break;

                case JobTransferWithImageStatus.PROCESSING:
                    // Percent is formatted to one decimal place with the current culture, so 25
                    // shows as "Copying... (25.0%)" where the decimal separator is a period.
                    ProgressTextStatus = "Copying... (" + string.Format("{0:0.0}", Percent) + "%)";
                    ProgressBackground = "#19B5FE";
                    ProgressForeground = "#2c2c2e";
                    ContextMenu[0].IsEnabled = false;
                    break;

                case JobTransferWithImageStatus.SUCCEED:
                    ProgressTextStatus = "Completed";
                    ProgressBackground = "#75B943";
                    ProgressForeground = "#2c2c2e";
                    ContextMenu[0].IsEnabled = false;
                    break;

                case JobTransferWithImageStatus.FAILED:
                    ProgressTextStatus = "Failed";
                    ProgressBackground = "#ff3b30";
                    ProgressForeground = "#2c2c2e";
                    ContextMenu[0].IsEnabled = true;
                    break;

                case JobTransferWithImageStatus.EXCEPT:
                    ProgressTextStatus = "Error";
                    ProgressBackground = "#ff3b30";
                    ProgressForeground = "#2c2c2e";
                    ContextMenu[0].IsEnabled = true;
                    break;

                case JobTransferWithImageStatus.NOT_ENOUGH_SPACE:
                    ProgressTextStatus = "Not enough space";
                    ProgressBackground = "#ff3b30";
                    ProgressForeground = "#2c2c2e";
                    ContextMenu[0].IsEnabled = true;
                    break;
            }
        }

        /// <summary>
        /// Formats the byte count, then trims its last two characters and parses them as a unit
        /// name into _unitType; if parsing fails, TryParse leaves the enum's default value.
        /// </summary>
        private void ProcessByteTransferredHumanReadable(long value)
        {
            var humanReadable = ConvertByteToHumanReadable.Convert(value);
            var unitType = humanReadable.Substring(humanReadable.Length - 2).Trim();
            Enum.TryParse(unitType, out UnitTypeEnum tempUnitType);
            _unitType = tempUnitType;

            this.ByteTransferredHumanReadable = humanReadable;
        }

        /// <summary>
        /// Follows the same steps as ProcessByteTransferredHumanReadable, so _unitType reflects
        /// whichever of the two byte properties was set last.
        /// </summary>
        private void ProcessTotalByteHumanReadable(long value)
        {
            var humanReadable = ConvertByteToHumanReadable.Convert(value);
            var unitType = humanReadable.Substring(humanReadable.Length - 2).Trim();
            Enum.TryParse(unitType, out UnitTypeEnum tempUnitType);
            _unitType = tempUnitType;

            this.TotalByteHumanReadable = humanReadable;
        }
    }
}
