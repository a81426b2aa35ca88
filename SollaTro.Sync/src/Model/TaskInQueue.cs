/*
 * A queued transfer that bundles the transfer object, destination folder, transfer type and server
 * type.
 */
using SollaTro.Core.Sync.Enum;
using SollaTro.Core.Sync.Model;

namespace SollaTro.Sync.Model
{
    public class TaskInQueue
    {
        public TransferObject TransferObject { get; set; }

        public string FolderDestination { get; set; }

        public EnumTypeTranfer TypeTranfer { get; set; }

        public EnumTranferServerType TranferServerType { get; set; }
    }
}
