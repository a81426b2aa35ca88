namespace SollaTro.App.ViewModels.Starter;

/// <summary>
/// The starter as NavigationService and the view locator name it (StarterContainerView, whose
/// x:DataType is <see cref="StarterViewModel"/>); one singleton serves both names and IStarterNavigator.
/// </summary>
public sealed class StarterContainerViewModel(IServiceProvider services, Services.Localization.ILocalizationService loc,
    SollaTro.Core.Services.Interface.IPromotionService promotions) : StarterViewModel(services, loc, promotions);
