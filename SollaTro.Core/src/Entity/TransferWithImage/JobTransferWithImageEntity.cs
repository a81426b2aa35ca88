/*
 * Holds one image-transfer job's state: its status and type, its creation and last-change times,
 * and its file and byte counters.
 */
using SollaTro.Core.Enums.TransferWithImage;

namespace SollaTro.Core.Entity.TransferWithImage;

/// <summary>
/// One image transfer job as listed by the server.
/// </summary>
public class JobTransferWithImageEntity
{
    public int Id { get; set; }
    public int HangfireJobId { get; set; }
    public JobTransferWithImageStatus Status { get; set; }
    public JobTransferWithImageType Type { get; set; }
    public DateTime? CreatedAt { get; set; }
    public DateTime LastModifiedAt { get; set; }
    /// <summary>
    /// FileTransferred against TotalFile and ByteTransferred against TotalByte give the job's
    /// progress.
    /// </summary>
    public int TotalFile { get; set; }
    public int FileTransferred { get; set; }
    public long TotalByte { get; set; }
    public long ByteTransferred { get; set; }
    public string Data { get; set; }
    public string MessageText { get; set; }
}
