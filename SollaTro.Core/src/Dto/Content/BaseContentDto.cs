/*
 * Keeps one file-explorer entry's display fields in step with its raw fields. The Path setter
 * fills ParentName through GetParentFolder. The TypeItem, TypeItemWindows and FileExtension
 * setters each rerun ProcessIcon, and the FileExtension setter also reruns
 * ProcessFileTypeHumanReadable. For FILE entries, both of these read the shared
 * ProcessFileExtension table, which pairs each extension with a label and an icon name. Both
 * derived values read whatever TypeItem holds at that moment, so TypeItem should be assigned
 * before FileExtension for the label to match the type.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;

using SollaTro.Core.Enums.AppSupport;
using SollaTro.Core.Enums.Explorer;
using SollaTro.Core.Extensions;

namespace SollaTro.Core.Dto.Content;

/// <summary>
/// File explorer entry; setting the type or the extension recalculates Icon, and setting the
/// extension also recalculates the type label.
/// </summary>
public class BaseContentDto : Base
{
    private string _name;
    private string _path;
    private DateTime? _dateCreated;
    private DateTime? _dateModified;
    private TypeItemEnum _typeItem;
    private TypeItemWindowsEnum _typeItemWindows;
    private string _icon;
    private string _fileExtension;
    private string _fileTypeHumanReadable;

    /// <summary>
    /// Plain auto-property with no change notification, like ParentName.
    /// </summary>
    public string Id { get; set; }
    /// <summary>
    /// Setting Path also updates ParentName, but it raises no change notification for Path or
    /// ParentName.
    /// </summary>
    public string Path { get=>_path; set { this._path = value; GetParentFolder(value); } }
    /// <summary>
    /// The public setter lets callers overwrite ParentName directly, after which it need not match
    /// Path until Path is set again.
    /// </summary>
    public string ParentName { get;set; }
    public string Name { get=>_name; set { _name = value; OnPropertyChanged(nameof(Name)); } }
    public DateTime? DateCreated { get => _dateCreated; set { _dateCreated = value; OnPropertyChanged(nameof(DateCreated)); } }
    public DateTime? DateModified { get => _dateModified; set { _dateModified = value; OnPropertyChanged(nameof(DateModified)); } }
    /// <summary>
    /// The change notification for TypeItem fires before ProcessIcon runs, so listeners see the
    /// TypeItem change first and the Icon change second.
    /// </summary>
    public TypeItemEnum TypeItem { get => _typeItem; set { _typeItem = value; OnPropertyChanged(nameof(TypeItem)); ProcessIcon();} }
    public TypeItemWindowsEnum TypeItemWindows { get=>_typeItemWindows; set { _typeItemWindows = value; OnPropertyChanged(nameof(TypeItemWindows)); ProcessIcon(); } }

    public string Icon { get=>_icon; set { _icon = value; OnPropertyChanged(nameof(Icon)); } }

    /// <summary>
    /// The steps run as notify, then icon, then label. On a FOLDER entry the icon stays the folder
    /// icon and the label becomes the folder label whatever the extension is.
    /// </summary>
    public string FileExtension { get=>_fileExtension; set { _fileExtension = value; OnPropertyChanged(nameof(FileExtension));ProcessIcon();ProcessFileTypeHumanReadable(); } }

    public string FileTypeHumanReadable { get => _fileTypeHumanReadable; set { _fileTypeHumanReadable = value; OnPropertyChanged(nameof(FileTypeHumanReadable)); } }

    /// <summary>
    /// Gets the parent name from a '/'-separated path. A null path leaves ParentName unchanged.
    /// </summary>
    private void GetParentFolder(string path)
    {
        if(path is not null)
        {
            // Each branch below overwrites this initial value, so the empty string never reaches
            // ParentName.
            var sTmp = string.Empty;
            // Counts the separators; a single one means the entry sits directly under the root.
            var countPart = path.Split('/').Length - 1;

            // For example "/a" has one separator and gives "/", while "/a/b" gives "a".
            if (path == "/")
                sTmp = "/";

            else if (countPart == 1)
                sTmp = "/";
            else
                sTmp = System.IO.Directory.GetParent(path).Name;

            // ParentName is only written here, so it only changes for a non-null path.
            ParentName = sTmp;
        }
    }
    /// <summary>
    /// The Windows special-folder type takes priority over the general type when it is set.
    /// </summary>
    protected void ProcessIcon()
    {
        // The value stays null unless the try block runs to the end, and that null is what Icon
        // receives after an exception.
        string iconResourceName=null;
        try
        {
            // Both switches write into this temporary, and it is copied out only after both
            // finish, so a throw part way through never publishes a half-computed name.
            string iconResourceNameTemp = string.Empty;
            // First, process the general type item:
            switch (this.TypeItem)
            {
                case TypeItemEnum.DRIVE:
                    iconResourceNameTemp = "IconWindowsDrive";
                    break;
                case TypeItemEnum.DRIVE_INPUT:
                    iconResourceNameTemp = "ImageExtensionInputDrive";
                    break;
                case TypeItemEnum.DRIVE_OUTPUT:
                    iconResourceNameTemp = "ImageExtensionOutputDrive";
                    break;
                case TypeItemEnum.FOLDER:
                    iconResourceNameTemp = "ImageExtensionFolder";
                    break;
                case TypeItemEnum.FILE:
                    // Only the icon name is used here, but ProcessFileExtension also looks up the
                    // localized label. Because that lookup runs inside the try, a failure in it is
                    // also logged and ends with a null Icon.
                    iconResourceNameTemp = this.ProcessFileExtension().FileIconResourceName;
                    break;
                default:
                    // A type with no case here leaves an empty name, so Icon becomes empty rather
                    // than null.
                    break;
            }
            // Second, process the Windows Item:
            if (this.TypeItemWindows != TypeItemWindowsEnum.NONE)
            {
                // A value listed here replaces whatever the general switch chose. For example, a
                // FOLDER with DOCUMENTS gives "IconWindowsDocument", while a FILE with "pdf" and
                // NONE keeps "ImageExtensionPdf". A Windows value with no case here keeps the
                // general result.
                switch(this.TypeItemWindows)
                {
                    case TypeItemWindowsEnum.DESKTOP:
                        iconResourceNameTemp = "IconWindowsDesktop";
                        break;
                    case TypeItemWindowsEnum.DOWNLOADS:
                        iconResourceNameTemp = "IconWindowsDownload";
                        break;
                    case TypeItemWindowsEnum.DOCUMENTS:
                        iconResourceNameTemp = "IconWindowsDocument";
                        break;
                    case TypeItemWindowsEnum.VIDEOS:
                        iconResourceNameTemp = "IconWindowsVideos";
                        break;
                    case TypeItemWindowsEnum.THREE_D_OBJECT:
                        iconResourceNameTemp = "IconWindows3dObject";
                        break;
                    case TypeItemWindowsEnum.SEARCHES:
                        iconResourceNameTemp = "IconWindowsSearch";
                        break;
                    case TypeItemWindowsEnum.SAVED_GAMES:
                        iconResourceNameTemp = "IconWindowsSavedGame";
                        break;
                    case TypeItemWindowsEnum.PICTURES:
                        iconResourceNameTemp = "IconWindowsPicture";
                        break;
                    case TypeItemWindowsEnum.MUSIC:
                        iconResourceNameTemp = "IconWindowsMusic";
                        break;
                    case TypeItemWindowsEnum.LINKS:
                        iconResourceNameTemp = "IconWindowsLinks";
                        break;
                    case TypeItemWindowsEnum.FAVORITES:
                        iconResourceNameTemp = "IconWindowsFavorite";
                        break;
                    case TypeItemWindowsEnum.CONTACTS:
                        iconResourceNameTemp = "IconWindowsContact";
                        break;
                    case TypeItemWindowsEnum.USER:
                        iconResourceNameTemp = "IconWindowsUser";
                        break;
                }
            }
            iconResourceName = iconResourceNameTemp;
        }
        catch(Exception e)
        {
            // If an exception is thrown, Icon is set to null instead of keeping its old value.
            this.LogException(e);
        }
        // The Icon setter has no equality check, so every rerun raises a change notification even
        // when the name is unchanged.
        this.Icon = iconResourceName;
    }

    /// <summary>
    /// Not called from the TypeItem setter, so the label only follows TypeItem when FileExtension
    /// is set afterwards.
    /// </summary>
    public void ProcessFileTypeHumanReadable()
    {
        // Only FOLDER and FILE produce a label. The FileExtension value matters only in the FILE
        // case.
        switch (this.TypeItem)
        {
            case TypeItemEnum.FOLDER:
                this.FileTypeHumanReadable = Localization.Get("FolderFileTypeLabel");
                break;
            case TypeItemEnum.FILE:
                // A FILE whose FileExtension is null or empty matches no case in
                // ProcessFileExtension and gets the unknown label.
                this.FileTypeHumanReadable = this.ProcessFileExtension().FileTypeHumanReadable;
                break;
            default:
                // Drive types and any other type get a null label here, unlike ProcessIcon, which
                // leaves an empty icon name for types it does not list.
                this.FileTypeHumanReadable = null;
                break;
        }
    }
    /// <summary>
    /// The match is exact and case-sensitive, with no leading dot; "JPG" or ".jpg" falls into the
    /// unknown case.
    /// </summary>
    private ProcessFileExtensionReturn ProcessFileExtension()
    {
        // Each call builds a new result and does one localization lookup. Setting FileExtension on
        // a FILE entry therefore runs this twice, once for the icon and once for the label.
        switch (this.FileExtension)
        {
            case "exe":
                return new ProcessFileExtensionReturn()
                {
                    FileTypeHumanReadable = Localization.Get("ApplicationFileTypeLabel"),
                    FileIconResourceName = "IconWindowsApplication",
                };
            case "dll":
                return new ProcessFileExtensionReturn()
                {
                    FileTypeHumanReadable = Localization.Get("ApplicationExtensionFileTypeLabel"),
                    FileIconResourceName = "IconWindowsApplicationExtension",
                };
            // Both archive extensions share the same label and icon.
            case "zip":
            case "rar":
                return new ProcessFileExtensionReturn()
                {
                    FileTypeHumanReadable = Localization.Get("CompressedFileTypeLabel"),
                    FileIconResourceName = "IconWindowsCompressed",
                };
            case "iso":
                return new ProcessFileExtensionReturn()
                {
                    FileTypeHumanReadable = Localization.Get("DiscImageFileTypeLabel"),
                    FileIconResourceName = "IconWindowsDiscImage",
                };
            // Icons share the image icon with the picture formats below but have a separate label.
            case "ico":
                return new ProcessFileExtensionReturn()
                {
                    FileTypeHumanReadable = Localization.Get("IconFileTypeLabel"),
                    FileIconResourceName = "IconWindowsImage",
                };
            // Every spelling that should count as an image must appear here, because matching is
            // exact; "jpeg" and "tiff" are listed next to "jpg" and "tif" for that reason.
            case "tif":
            case "gif":
            case "jpg":
            case "bmp":
            case "png":
            case "jpeg":
            case "tiff":
            case "webp":
                return new ProcessFileExtensionReturn()
                {
                    FileTypeHumanReadable = Localization.Get("ImageFileTypeLabel"),
                    FileIconResourceName = "IconWindowsImage",
                };
            case "pdf":
                return new ProcessFileExtensionReturn()
                {
                    FileTypeHumanReadable = Localization.Get("PdfFileTypeLabel"),
                    FileIconResourceName = "ImageExtensionPdf",
                };
            case "txt":
                return new ProcessFileExtensionReturn()
                {
                    FileTypeHumanReadable = Localization.Get("TextFileTypeLabel"),
                    FileIconResourceName = "IconWindowsText",
                };
            // "ts" is matched as a video extension like the other container formats in this group.
            case "mp4":
            case "mkv":
            case "avi":
            case "mts":
            case "m2ts":
            case "ts":
                return new ProcessFileExtensionReturn()
                {
                    FileTypeHumanReadable = Localization.Get("VideoFileTypeLabel"),
                    FileIconResourceName = "IconWindowsVideo",
                };
            // Besides unlisted extensions, this also covers a null FileExtension, since a switch
            // on a null string matches no case label.
            default:
                return new ProcessFileExtensionReturn()
                {
                    FileTypeHumanReadable = Localization.Get("UnknownFileTypeLabel"),
                    FileIconResourceName = "IconWindowsUnknown",
                };
        }
    }
    /// <summary>
    /// Holds the type label and the icon resource name that go together for one extension.
    /// </summary>
    public class ProcessFileExtensionReturn
    {
        /// <summary>
        /// Plain auto-properties with no notification, as the result is read once and then
        /// discarded.
        /// </summary>
        public string FileTypeHumanReadable { get; set; }
        public string FileIconResourceName { get; set; }
    }
}
