using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.Services.Dialog;
using SollaTro.App.ViewModels.Main.Settings;

namespace SollaTro.App.ViewModels.Main;

/// <summary>The header's settings entry; part of MainHeaderViewModel that builds with the settings view models.</summary>
public sealed partial class MainHeaderViewModel
{
    partial void OnOpenSettings() => _ = OpenSettingsAsync();

    private async Task OpenSettingsAsync()
    {
        var settings = _services.GetRequiredService<SettingsContainerViewModel>();
        await settings.PrepareAsync(SettingsTab.Account);
        await _services.GetRequiredService<IDialogService>().ShowAsync(settings);
    }
}
