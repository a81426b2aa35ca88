namespace TalbeMex.Core;

/// <summary>
/// Direction of a data transfer job.
/// </summary>
public enum DataTransferKind
{
    ZToImage = 3,
    ImageToZ,
    Delete,
    YToImage,
    ImageToY,
    ZToY,
    YToZ,
}
