using SollaTro.Core.Enums.TransferWithImage;

namespace SollaTro.Core.Entity.TransferWithImage;

/// <summary>
/// Progress of one image transfer job, as pushed in EventTransferWithImageObject.Message and
/// stored in the job's MessageText.
/// </summary>
public class ProgressJobEntity
{
    public int TotalFile { get; set; }
    public int FileTransferred { get; set; }
    public long TotalByte { get; set; }
    public long ByteTransferred { get; set; }
    public JobTransferWithImageStatus Status { get; set; }
    public int Type { get; set; }
    public string DesPath { get; set; }
    public bool IsDone { get; set; }
}
