namespace SollaTro.App.ViewModels.Main;

/// <summary>A titled group of side-menu entries; TitleKey is a localization key.</summary>
public sealed record MainMenuGroup(string TitleKey, IReadOnlyList<MainMenuItem> Items);
