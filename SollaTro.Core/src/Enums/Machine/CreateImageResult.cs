/*
 * Image creation outcome: SUCCESS is 1 and LIMIT_IMAGE is 2, so 0 is unnamed.
 */
namespace SollaTro.Core.Enums.Machine;

public enum CreateImageResult
{
    SUCCESS = 1,
    LIMIT_IMAGE
}
