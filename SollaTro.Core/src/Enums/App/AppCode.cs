/*
 * Application codes take the implicit values 0 to 3, so reordering them changes their values.
 */
namespace SollaTro.Core.Enums.App;

public enum AppCode
{
    TALBEMEX_GPU,
    TALBEMEX_SUPPORT,
    CHIP_RENDER,
    CHIP_SUPPORT
}
