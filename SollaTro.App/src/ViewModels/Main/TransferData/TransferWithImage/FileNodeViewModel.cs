using SollaTro.App.Services.Sync;

namespace SollaTro.App.ViewModels.Main.TransferData.TransferWithImage;

/// <summary>A row of the machine explorer: one entry of the mounted image.</summary>
public sealed class FileNodeViewModel(MountedImageFile file)
{
    public MountedImageFile File => file;
    /// <summary>A known folder of a Windows profile (WindowsSystemFolderFilter): it can't be deleted or renamed.</summary>
    public bool IsProtected { get; init; }
    public string Name => file.Name;
    public string Path => file.Path;
    public bool IsDirectory => file.IsDirectory;
    public string IconKey => IsDirectory ? "IconEmptyFolder" : "IconFile";
    public string TypeDisplay => IsDirectory ? "Folder" : "File";
    public DateTime? ModifiedUtc => file.ModifiedUtc;
    public string SizeDisplay => IsDirectory ? string.Empty : SollaTro.Core.Helper.Unit.ConvertByteToHumanReadable.Convert(file.Size);
}
