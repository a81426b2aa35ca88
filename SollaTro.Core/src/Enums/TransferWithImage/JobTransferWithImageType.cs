namespace SollaTro.Core.Enums.TransferWithImage;

/// <summary>
/// Starts at 3 so each value equals the matching JobTransferWithImageCommand.
/// </summary>
public enum JobTransferWithImageType
{
    COPY_Z_TO_IMAGE = 3,
    COPY_IMAGE_TO_Z,
    DELETE,
    COPY_Y_TO_IMAGE,
    COPY_IMAGE_TO_Y,
    COPY_Z_TO_Y,
    COPY_Y_TO_Z,
    // The app's names for the jobs that copy out of the image.
    CopyImageToStorage = COPY_IMAGE_TO_Z,
    CopyImageToLocal = COPY_IMAGE_TO_Y
}
