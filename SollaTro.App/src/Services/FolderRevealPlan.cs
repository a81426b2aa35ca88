namespace SollaTro.App.Services;

    /// <summary>
    /// ItemPath is set only for SelectItem plans; OpenFolder plans carry the folder alone.
    /// </summary>
    public readonly record struct FolderRevealPlan(FolderRevealKind Kind, string Folder, string? ItemPath);

    /// <summary>Open the folder itself, or open its parent with the item selected.</summary>
    public enum FolderRevealKind
    {
        OpenFolder,
        SelectItem,
    }
