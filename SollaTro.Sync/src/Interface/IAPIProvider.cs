/*
 * Declares asynchronous calls that record a sync history entry from content and extension lists,
 * path, action, version, id, folder flag, total size and status, then change one entry's status or
 * size by id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SollaTro.Core.Sync.Enum;
using SollaTro.Core.Sync.Model;

namespace SollaTro.Sync.Interface
{
    interface IAPIProvider
    {
        Task UpdateHistoryLog(List<DetailFileHistory> lsContent, List<DetailFileExtensionHistory> lsExt, string CurrentPath, EnumDorvonexSyncHistory Action, string version, string id, bool isFolder, long totalSize, EnumStatusDorvonexSyncHistory status);

        Task UpdateStatusHistoryLog(string id, EnumStatusDorvonexSyncHistory status);

        Task UpdateSizeHistoryLog(string id, long status);
    }
}
