using CommunityToolkit.Mvvm.ComponentModel;
using SollaTro.App.ViewModels.Main.Topup;
using SollaTro.App.Views.Main.Topup.Payment;
using SollaTro.Core.Dto.Rental;

namespace SollaTro.Core.Dto.Promotion;

/// <summary>
/// Showcase contribution form item
/// </summary>
public partial class ShowcaseContributionForm : ObservableObject
{
    /// <summary>
    /// Username
    /// </summary>
    [ObservableProperty]
    private string? _username;
    
    /// <summary>
    /// Brand name
    /// </summary>
    [ObservableProperty]
    private string? _brandName;
}
