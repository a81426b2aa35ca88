using System.Net.Http;
using System.Net.Http.Headers;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.Localization;
using SollaTro.App.ViewModels.Main.Promotion.Dialogs;
using SollaTro.App.ViewModels.Main.Topup;
using SollaTro.App.Views.Main.Topup;
using SollaTro.Core.Dto.Promotion;

namespace SollaTro.App.ViewModels.Main.Promotion.Dialogs;

/// <summary>
/// View model for the Showcase contribution dialog.
/// </summary>
public partial class ShowcaseContributionDialogViewModel : ViewModelBase
{
    #region Properties

    /// <summary>
    /// Survey title
    /// </summary>
    [ObservableProperty]
    private string? _surveyTitle;

    /// <summary>
    /// Survey description
    /// </summary>
    [ObservableProperty]
    private string? _surveyDescription;

    /// <summary>
    /// Showcase contribution form data
    /// </summary>
    [ObservableProperty]
    private ShowcaseContributionForm _form = new();

    #endregion
}
