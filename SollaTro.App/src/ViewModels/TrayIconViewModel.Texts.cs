using SollaTro.App.Services.Localization;

namespace SollaTro.App.ViewModels;

public sealed partial class TrayIconViewModel
{
    /// <summary>The menu's texts: App.axaml loads before the localization service exists, so the menu reads it through here.</summary>
    public LocalizationService? Loc => LocalizationService.Instance;
}
