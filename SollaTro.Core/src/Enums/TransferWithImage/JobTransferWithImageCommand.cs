/*
 * Image transfer commands in declaration order, from MOUNT 1 through COPY_Y_TO_Z 9.
 */
namespace SollaTro.Core.Enums.TransferWithImage;
public enum JobTransferWithImageCommand
{
    MOUNT = 1,
    DISMOUNT,
    COPY_Z_TO_IMAGE,
    COPY_IMAGE_TO_Z,
    DELETE,
    COPY_Y_TO_IMAGE,
    COPY_IMAGE_TO_Y,
    COPY_Z_TO_Y,
    COPY_Y_TO_Z,
}
