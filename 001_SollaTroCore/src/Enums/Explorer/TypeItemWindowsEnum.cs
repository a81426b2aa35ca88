namespace SollaTro.Core.Enums.Explorer;

/// <summary>
/// Known Windows user folder an item maps to. NONE is zero and the default.
/// </summary>
public enum TypeItemWindowsEnum
{
    NONE,
    CONTACTS,
    DESKTOP,
    DOCUMENTS,
    DOWNLOADS,
    FAVORITES,
    LINKS,
    MUSIC,
    PICTURES,
    SAVED_GAMES,
    SEARCHES,
    VIDEOS,
    THREE_D_OBJECT,
    USER,
    ONE_DRIVE,
}
