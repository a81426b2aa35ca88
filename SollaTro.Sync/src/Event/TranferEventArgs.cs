/*
 * Carries the state of one transfer event: its paths, type, status and drive, its per-file task
 * details, and totals derived from a list of task details. FillAggregates sums that list's byte
 * counts into the aggregate fields and LastTransferedBytes, and tallies each item's status into
 * the per-status counters.
 */
using System;
using System.Collections.Generic;
using SollaTro.Core.Dto.Content.Tasks;
using SollaTro.Core.Enums.Explorer;
using SollaTro.Core.Enums.Tasks;
using SollaTro.Core.Sync.Enum;

namespace SollaTro.Sync.Event
{
    public class TranferEventArgs : EventArgs
    {
        public string EventId { get; set; }

        public string SourcePath { get; set; }

        public string DestinationPath { get; set; }

        public string DestinationPathRaw { get; set; }

        public bool IsFolder { get; set; }

        public EnumTypeTranfer Type { get; set; }

        public EnumStatusTranfer Status { get; set; }

        public DriveEnum DriveType { get; set; }

        /// <summary>
        /// FillAggregates reads only the list passed to it, not this property, so the totals may
        /// describe a different list.
        /// </summary>
        public List<TaskDetailDto> TaskDetailDtos { get; set; }

        public List<TaskDetailFolderDto> TaskDetailFolderDtos { get; set; }

        public long LastTransferedBytes { get; set; }

        public long LastTimestampTransfered { get; set; }

        /// <summary>
        /// False when FillAggregates received null. The aggregate fields are then not meaningful.
        /// </summary>
        public bool HasAggregates { get; set; }

        public long AggregatedTransferred { get; set; }

        public long AggregatedTotal { get; set; }

        public int CountFiles { get; set; }

        public int CountCompleted { get; set; }

        public int CountFailed { get; set; }

        public int CountRunning { get; set; }

        public int CountWaiting { get; set; }

        public int CountAnalyzing { get; set; }

        public int CountRetrying { get; set; }

        public int CountStopped { get; set; }

        public int NumberVersionExist { get; set; }

        /// <summary>
        /// Counters are incremented, not reset, so call this once per instance. Statuses without a
        /// case below count only toward CountFiles.
        /// </summary>
        public void FillAggregates(List<TaskDetailDto> detail)
        {
            // Set before the null check, so a null list marks the aggregates as absent but leaves
            // any earlier counter values in place.
            HasAggregates = detail != null;
            if (detail == null) return;

            // Assigned, not incremented, so it always equals this list's length. An empty list
            // gives zero here and zero sums.
            CountFiles = detail.Count;
            long transferredSum = 0;
            long totalSum = 0;
            // For items (10 of 100 bytes, COMPLETED) and (5 of 50 bytes, FAILED), the loop yields
            // 15 transferred, 150 total, one completed and one failed.
            for (var i = 0; i < detail.Count; i++)
            {
                var d = detail[i];
                transferredSum += d.TransferedBytes;
                totalSum += d.TotalBytes;
                switch (d.Status)
                {
                    case StatusTaskEnum.COMPLETED: CountCompleted++; break;
                    case StatusTaskEnum.FAILED: CountFailed++; break;
                    case StatusTaskEnum.RUNNING: CountRunning++; break;
                    case StatusTaskEnum.WAITING: CountWaiting++; break;
                    case StatusTaskEnum.ANALYZING: CountAnalyzing++; break;
                    case StatusTaskEnum.RETRYING: CountRetrying++; break;
                    case StatusTaskEnum.STOPED: CountStopped++; break;
                }
            }
            // The sums are kept in locals and assigned after the loop, so these properties are
            // replaced, while the status counters are added to.
            AggregatedTransferred = transferredSum;
            AggregatedTotal = totalSum;
            // LastTransferedBytes is overwritten with the summed total.
            LastTransferedBytes = transferredSum;
        }
    }
}
