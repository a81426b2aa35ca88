/*
 * Sends the user from the dashboard to the promotion area: the generated command resolves the
 * promotion menu view model and the navigator from the service provider, picking the Promotion
 * sub-tab before showing that tab.
 */
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.ViewModels.Main.Promotion;

namespace SollaTro.App.ViewModels.Main.Dashboard;

public sealed partial class EarnMorePointViewModel : ViewModelBase
{
    private readonly System.IServiceProvider _services;
    

    public EarnMorePointViewModel(System.IServiceProvider services)
    {
        _services = services;

    }

    [RelayCommand]
    private void GoToEarnMorePoints()
    {
        var parent = _services.GetRequiredService<MenuPromotionViewModel>();
        // The sub-tab is set before ShowTab, so the promotion view is on it when shown.
        parent.SelectedTab = PromotionTab.Promotion;

        var nav = _services.GetRequiredService<IMainNavigator>();
        nav.ShowTab("promotion");
    }
}
