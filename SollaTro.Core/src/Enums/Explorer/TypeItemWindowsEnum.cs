/*
 * Windows special-folder kinds for explorer items; NONE is 0 and is therefore the default value.
 */
namespace SollaTro.Core.Enums.Explorer;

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

    // Aliases: the names WindowsSystemFolderFilter (006) uses, same values.
    Contact = CONTACTS, Desktop = DESKTOP, Document = DOCUMENTS, Download = DOWNLOADS, Favorite = FAVORITES, Link = LINKS,
    /// <summary>
    /// Because each alias shares a value, a switch can't list both spellings of one member as
    /// separate cases.
    /// </summary>
    Music = MUSIC, Picture = PICTURES, SaveGame = SAVED_GAMES, Search = SEARCHES, Video = VIDEOS, ModelA3d = THREE_D_OBJECT,
    CurrentUser = USER, OneDrive = ONE_DRIVE,
}
