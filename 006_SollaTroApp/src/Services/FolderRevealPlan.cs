namespace SollaTro.App.Services;

    /// <summary>
    /// ItemPath is set only for SelectItem plans; OpenFolder plans carry the folder alone.
    /// </summary>
    public readonly record struct FolderRevealPlan(FolderRevealKind Kind, string Folder, string? ItemPath);
