namespace SollaTro.Core.Enums.Explorer;

/// <summary>
/// Top-level drive shown in the explorer. Values follow declaration order.
/// </summary>
public enum DriveEnum
{
    STORAGE,
    OUTPUT,
    SOFTWARE,
    IMAGES,
}
