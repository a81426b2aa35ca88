/*
 * Mounts a machine's image by its numeric id and works on its files through path-based operations:
 * listing, creating directories, renaming and deleting. MachineId and IsMounted expose the current
 * mount state without a call, while IsMountedAsync checks a given machine id. Every asynchronous
 * method takes an optional cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SollaTro.App.Services.Sync;

public interface IImageMountProvider
{
    int MachineId { get; }
    bool IsMounted { get; }

    Task<bool> MountAsync(int machineId, CancellationToken cancellationToken = default);
    Task<bool> IsMountedAsync(int machineId, CancellationToken cancellationToken = default);
    Task UnmountAsync(CancellationToken cancellationToken = default);
    Task<IReadOnlyList<MountedImageFile>> ListAsync(string path, CancellationToken cancellationToken = default);
    Task CreateDirectoryAsync(string path, CancellationToken cancellationToken = default);
    Task RenameAsync(string path, string newName, CancellationToken cancellationToken = default);
    Task DeleteAsync(string path, CancellationToken cancellationToken = default);
}
