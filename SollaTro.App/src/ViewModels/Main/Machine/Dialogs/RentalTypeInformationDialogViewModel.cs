using CommunityToolkit.Mvvm.Input;
using SollaTro.App.ViewModels.DialogsCommon;

namespace SollaTro.App.ViewModels.Main.Machine.Dialogs;

/// <summary>
/// Informational dialog explaining the rental types. Returns
/// <c>true</c> once dismissed.
/// </summary>
public sealed partial class RentalTypeInformationDialogViewModel : DialogViewModelBase<bool>
{
    /// <summary>
    /// Every dismissal reports true, because there is nothing to decline.
    /// </summary>
    [RelayCommand]
    private void Dismiss() => Close(true);
}
