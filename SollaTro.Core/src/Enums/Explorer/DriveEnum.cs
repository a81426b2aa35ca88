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

    // Aliases: spellings the sync engine (002) uses, same values.
    Input = STORAGE,
    Output = OUTPUT,
}
