/*
 * Breadcrumb navigation controls, where UP takes the implicit value 3.
 */
namespace SollaTro.Core.Enums.Breadcrumb;

public enum ControlTypeEnum
{
    NEW_PATH = 0,
    BACK = 1,
    FORWARD = 2,
    UP
}
