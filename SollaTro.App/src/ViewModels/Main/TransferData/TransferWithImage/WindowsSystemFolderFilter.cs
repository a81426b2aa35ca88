/*
 * Adjusts listings read from a mounted Windows system image before they are shown.
 * MarkProtectedFolders expands KnownFolderTypes over ProtectedRoots plus the account name into
 * full paths and updates matching items in place. RemoveHidden builds its own set of profile paths
 * to drop and returns a new filtered list, leaving its input untouched. Path and volume-name
 * matches ignore case. The two methods share only the static tables, so callers may use either or
 * both in any order.
 */
using System.Collections.Generic;
using System.Linq;
using SollaTro.Core.Dto.Content.TreeFolder;
using SollaTro.Core.Enums.Explorer;

namespace SollaTro.App.ViewModels.Main.TransferData.TransferWithImage;

/// <summary>
/// Windows System Image-specifics for transfer-with-image explorers:
///  - <see cref="MarkProtectedFolders"/> — flags the known folders of the account and
///    of the protected profiles, and tags the account's own profile folder;
///  - <see cref="RemoveHidden"/> — hides profile shell subfolders and hidden volume roots
///    entirely.
/// Paths are full image paths (e.g. "/Users/username/Desktop").
/// </summary>
public static class WindowsSystemFolderFilter
{
    /// <summary>
    /// Maps a profile subfolder name to its Windows folder type; each key is joined to every scoped
    /// profile as "/Users/{profile}/{key}".
    /// </summary>
    private static readonly Dictionary<string, TypeItemWindowsEnum> KnownFolderTypes =
        new()
        {
            ["Desktop"] = TypeItemWindowsEnum.Desktop,
            ["Documents"] = TypeItemWindowsEnum.Document,
            ["Contacts"] = TypeItemWindowsEnum.Contact,
            ["Downloads"] = TypeItemWindowsEnum.Download,
            ["Favorites"] = TypeItemWindowsEnum.Favorite,
            ["Links"] = TypeItemWindowsEnum.Link,
            ["Music"] = TypeItemWindowsEnum.Music,
            ["Pictures"] = TypeItemWindowsEnum.Picture,
            ["Saved Games"] = TypeItemWindowsEnum.SaveGame,
            ["Searches"] = TypeItemWindowsEnum.Search,
            ["Videos"] = TypeItemWindowsEnum.Video,
            ["3D Objects"] = TypeItemWindowsEnum.ModelA3d,
            ["OneDrive"] = TypeItemWindowsEnum.OneDrive
        };

    /// <summary>
    /// Profiles whose known folders are marked Protected in addition to those of the account
    /// itself.
    /// </summary>
    private static readonly string[] ProtectedRoots =
        ["Administrator", "All Users", "Default", "Public", "PC"];

    /// <summary>
    /// Entries containing a slash, such as "Documents/My Music", match nested paths because whole
    /// path strings are compared, not single names.
    /// </summary>
    private static readonly string[] HiddenSubfolderNames =
    [
        "AppData", "Application Data", "Cookies", "Local Settings",
        "My Documents", "NetHood", "PrintHood", "Recent", "SendTo",
        "Start Menu", "Templates", "Documents/My Music",
        "Documents/My Pictures", "Documents/My Videos"
    ];

    private const string UsersPrefix = "/Users";

    /// <summary>
    /// Profiles whose shell subfolders are removed; RemoveHidden appends the account name to this
    /// list.
    /// </summary>
    private static readonly string[] HiddenSubfolderRoots =
        ["Administrator", "Public", "PC"];

    /// <summary>
    /// These names are removed only for entries that sit directly under the volume root; see
    /// IsHiddenVolumeRootEntry.
    /// </summary>
    private static readonly HashSet<string> HiddenVolumeRootNames =
        new(System.StringComparer.OrdinalIgnoreCase)
        {
            "$Recycle.Bin", "System Volume Information", "Recovery", "Boot",
            "Windows", "Program Files", "Program Files (x86)", "ProgramData",
            "Documents and Settings", "pagefile.sys", "hiberfil.sys",
            "swapfile.sys", "DumpStack.log.tmp", "Scripts", "AMD", "inetpub",
            "PerfLogs"
        };

    /// <summary>Marks the current account's known folders and protected profiles.</summary>
    public static void MarkProtectedFolders(
        IEnumerable<CloudItemDto> items, string username)
    {
        // If username equals one of the protected roots, the indexer below rewrites the same keys
        // with the same values instead of throwing.
        string[] scope = ProtectedRoots.Append(username).ToArray();
        Dictionary<string, TypeItemWindowsEnum> known =
            new(System.StringComparer.OrdinalIgnoreCase);
        foreach (string user in scope)
        {
            foreach ((string folder, TypeItemWindowsEnum type) in KnownFolderTypes)
            {
                known[$"{UsersPrefix}/{user}/{folder}"] = type;
            }
        }

        var profileFolderPath = $"{UsersPrefix}/{username}";

        foreach (CloudItemDto item in items)
        {
            if (string.IsNullOrEmpty(item.Path))
            {
                continue;
            }

            // Example: "/users/PC/desktop" matches "/Users/PC/Desktop" and becomes Protected with
            // type Desktop. The account's own profile folder only gets type CurrentUser and keeps
            // its status.
            if (known.TryGetValue(item.Path, out TypeItemWindowsEnum type))
            {
                item.Status = StatusItemEnum.Protected;
                item.TypeItemWindows = type;
            }
            else if (System.StringComparer.OrdinalIgnoreCase
                         .Equals(item.Path, profileFolderPath))
            {
                item.TypeItemWindows = TypeItemWindowsEnum.CurrentUser;
            }
        }
    }

    /// <summary>
    /// Removes entries that must never be offered for transfer: desktop.ini and
    /// ntuser files, special profiles and profile shell folders, and hidden
    /// volume roots.
    /// </summary>
    public static List<CloudItemDto> RemoveHidden(
        IEnumerable<CloudItemDto> items, string username)
    {
        // Besides the fixed special profiles, "/Users/$" followed by the account name is removed.
        HashSet<string> hiddenPaths =
            new(System.StringComparer.OrdinalIgnoreCase)
            {
                "/Users/All Users",
                "/Users/Default",
                "/Users/Default User",
                "/Users/$" + username
            };

        foreach (string root in HiddenSubfolderRoots.Append(username))
        {
            foreach (string name in HiddenSubfolderNames)
            {
                hiddenPaths.Add($"{UsersPrefix}/{root}/{name}");
            }
        }

        // desktop.ini and ntuser.ini are matched exactly and case-sensitively, while any name
        // beginning with "ntuser.dat" in any case, such as "NTUSER.DAT.LOG1", is dropped. An item
        // with a null name passes these three checks.
        return items.Where(x =>
            x.Name != "desktop.ini"
            && x.Name != "ntuser.ini"
            && x.Name?.StartsWith(
                "ntuser.dat", System.StringComparison.OrdinalIgnoreCase) != true
            && !IsHiddenVolumeRootEntry(x)
            && !hiddenPaths.Contains(x.Path)).ToList();
    }

    private static bool IsHiddenVolumeRootEntry(CloudItemDto item)
    {
        if (string.IsNullOrEmpty(item.Name) || string.IsNullOrEmpty(item.Path))
        {
            return false;
        }

        if (!HiddenVolumeRootNames.Contains(item.Name))
        {
            return false;
        }

        // "/Windows" is removed but "/Data/Windows" is kept, because the path must equal "/" plus
        // the name.
        return System.StringComparer.OrdinalIgnoreCase
            .Equals(item.Path, "/" + item.Name);
    }
}
