using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.Localization;
using SollaTro.App.ViewModels.Main.ExtraService.Dialogs;
using SollaTro.Core.Dto.Content.Machine;
using SollaTro.Core.Enums.Rental.ExtraService;

namespace SollaTro.App.ViewModels.Main.ExtraService;

/// <summary>
/// The extra-service section: the services to add (each through its intro and add popups) and the
/// history of the user's requests. A created request shows in the history tab.
/// </summary>
public sealed partial class MenuExtraServiceViewModel(IServiceProvider services, IDialogService dialogs, ServiceHistoryViewModel history)
    : ViewModelBase, ITabLifecycle
{
    public sealed record ServiceOption(ExtraServiceType Type)
    {
        public string Name => LocalizationService.Instance?[PopupAddExtraServiceViewModel.ServiceNameKey(Type)] ?? Type.ToString();
    }

    [ObservableProperty] private int _selectedTabIndex;

    public ServiceHistoryViewModel History { get; } = history;

    /// <summary>The services a request can be written for here (a hardware change goes through the machine's package change).</summary>
    public IReadOnlyList<ServiceOption> Services { get; } =
    [
        new(ExtraServiceType.EXPAND_IMAGE_THRESHOLD), new(ExtraServiceType.EXPAND_STORAGE_THRESHOLD), new(ExtraServiceType.OPEN_PORT),
        new(ExtraServiceType.NVLINK), new(ExtraServiceType.PARSEC), new(ExtraServiceType.LICENSE),
    ];

    public void OnTabActivated() => History.OnTabActivated();

    [RelayCommand]
    private async Task AddService(ServiceOption option)
    {
        if (await ShowIntroAsync(option.Type, false) is null) return;
        if (await AddServiceAsync(option.Type) == ExtraServiceResult.CREATE_REQUEST_SUCCESS)
        {
            SelectedTabIndex = (int)ExtraServiceTab.History;
            History.OnTabActivated();
        }
    }

    /// <summary>
    /// The add popup for <paramref name="type"/> (for <paramref name="machine"/> alone when given); when the server
    /// asks for a first recharge, the intro offers the recharge section.
    /// </summary>
    public async Task<ExtraServiceResult?> AddServiceAsync(ExtraServiceType type, MachineDto? machine = null)
    {
        var popup = services.GetRequiredService<PopupAddExtraServiceViewModel>();
        var shown = dialogs.ShowAsync(popup);
        await popup.InitializeAsync(type, machine);
        var result = await shown;
        if (result == ExtraServiceResult.NOT_ALLOW_BECAUSE_NO_RECHARGE && (await ShowIntroAsync(type, true))?.GoToRecharge == true)
            services.GetRequiredService<IMainNavigator>().ShowTab("recharge");
        return result;
    }

    private Task<PopupIntroExtraServiceResult?> ShowIntroAsync(ExtraServiceType type, bool needsRecharge)
    {
        var intro = services.GetRequiredService<PopupIntroExtraServiceViewModel>();
        intro.Initialize(type, needsRecharge);
        return dialogs.ShowAsync(intro);
    }
}
