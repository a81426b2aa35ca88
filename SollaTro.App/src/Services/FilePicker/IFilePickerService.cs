namespace SollaTro.App.Services.FilePicker;

/// <summary>
/// Cross-platform file/folder pickers.
/// </summary>
public interface IFilePickerService
{
    /// <summary>Shows an "open file(s)" picker; returns the picked local paths (empty when the user cancels).</summary>
    Task<IReadOnlyList<string>> OpenFilesAsync();

    /// <summary>Shows a folder picker; returns the picked folder's local path (null when the user cancels).</summary>
    Task<string?> OpenFolderAsync();
}
