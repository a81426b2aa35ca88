/*
 * Upload selection kind: FOLDERS 0 is the default, and FILES is 1.
 */
namespace SollaTro.Core.Enums.Tasks;

public enum UploadTypeEnum
{
    FOLDERS,
    FILES
}
