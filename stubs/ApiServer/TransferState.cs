// Part of the backend stand-in (see Program.cs): the transfer-with-image jobs, in memory. A job is what the
// client created; only a test's /_test/ call moves its progress (the stand-in copies nothing into an image).
namespace ApiServer;

public sealed class TransferJob
{
    // Job states the client reads (001 JobTransferWithImageStatus): NONE 0 waiting, PROCESSING 1, SUCCEED 2.
    public const int Waiting = 0, Done = 2;

    public int Id { get; init; }
    public int UserId { get; init; }
    public int MachineId { get; init; }
    public int Type { get; init; }
    public string Data { get; init; } = "[]";
    public int Status { get; set; } = Waiting;
    public int TotalFile { get; set; }
    public int FileTransferred { get; set; }
    public long TotalByte { get; set; }
    public long ByteTransferred { get; set; }
    public DateTime CreatedAt { get; init; } = DateTime.UtcNow;
    public DateTime LastModifiedAt { get; set; } = DateTime.UtcNow;
}

// A machine's image as the image-mount routes show it: mounted or not, and its entries by full path.
public sealed class MachineImage
{
    public bool Mounted { get; set; }
    public SortedDictionary<string, (bool IsDirectory, long Size, DateTime ModifiedUtc)> Entries { get; } = new(StringComparer.Ordinal);
}

// A sync job the client asked for (a finished upload's "sync INPUT to Z" history entry); only a test's
// /_test/sync-progress call moves it, as the machine's sync agent would report it.
public sealed class SyncJob
{
    // 001 SyncJobType.SYNC_INPUT_TO_Z; 001 SyncJobStatus: NOT_INIT 0 (queued), PROCESSING 3, SUCCEEDED 4.
    public const int InputToZ = 20;

    public int Id { get; init; }
    public int UserId { get; init; }
    public string Path { get; init; } = "/";
    public int Status { get; set; }
    public string Progress { get; set; } = "";
    public DateTime CreatedAt { get; init; } = DateTime.UtcNow;
}

public sealed class TransferState
{
    public List<TransferJob> Jobs { get; } = [];
    public List<SyncJob> SyncJobs { get; } = [];
    public Dictionary<int, MachineImage> Images { get; } = [];

    public MachineImage Image(int machineId) => Images.TryGetValue(machineId, out var image) ? image : Images[machineId] = new MachineImage();
}
