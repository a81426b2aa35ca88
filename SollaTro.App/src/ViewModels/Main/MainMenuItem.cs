namespace SollaTro.App.ViewModels.Main;

/// <summary>
/// One entry of the side menu. Key is what SelectMenuCommand and IMainNavigator.ShowTab take;
/// TitleKey and BadgeKey are localization keys; IconKey names the icon resource, whose
/// "{IconKey}Active" twin is shown while the entry is selected.
/// </summary>
public sealed record MainMenuItem(string Key, string TitleKey, string IconKey, string? BadgeKey = null);
