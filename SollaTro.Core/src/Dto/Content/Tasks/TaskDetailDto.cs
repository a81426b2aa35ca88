/*
 * Describes one file inside a transfer task: its paths, status, byte counts and a failure code
 * whose text the FailedCode setter keeps in step. TaskItemDto.Calculate sums TotalBytes and
 * TransferedBytes and counts Status across these rows.
 */
using SollaTro.Core.Enums.Tasks;
using SollaTro.Core.Sync.Enum;

namespace SollaTro.Core.Dto.Content.Tasks
{
    public class TaskDetailDto
    {
        /// <summary>
        /// Writing this field directly skips ProcessFailedString, so FailedString keeps its
        /// previous text until FailedCode is set or ProcessFailedString is called.
        /// </summary>
        public EnumFailedCode _failedCode;

        public string LocalId { get; set; }
        public string Path { get; set; }
        public string TargetPath { get; set; }
        public string TargetPathRaw { get; set; }
        public StatusTaskEnum Status { get; set; }
        public double Percent { get; set; }
        public long TotalBytes { get; set; }
        public long TransferedBytes { get; set; }
        public long Speed { get; set; }
        public int NumberVersionExist { get; set; }
        
        public EnumFailedCode FailedCode
        {
            get => _failedCode;
            set
            {
                _failedCode = value;
                ProcessFailedString();
            }
        }
        public string FailedString { get; set; }

        /// <summary>
        /// NULL and any code not listed both map to the generic unknown-error text.
        /// </summary>
        public void ProcessFailedString()
        {
            switch(FailedCode)
            {
                case EnumFailedCode.DISCONNECTED_NETWORK:
                    FailedString = "Lost connection";
                    break;

                case EnumFailedCode.FILE_IN_USE:
                    FailedString = "File is locked by another process";
                    break;

                case EnumFailedCode.FILE_NOT_EXIST:
                    FailedString = "File does not exist";
                    break;

                case EnumFailedCode.NULL:
                default:
                    FailedString = "An unknown error";
                    break;
            }
        }
    }
}
