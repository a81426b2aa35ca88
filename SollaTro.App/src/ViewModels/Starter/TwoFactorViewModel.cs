/*
 * Holds the code typed on the second sign-in step and hands it to the starter navigator, which
 * signs in again with it. Cancelling returns to the sign-in page.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace SollaTro.App.ViewModels.Starter;

/// <summary>The second sign-in step: the six-digit code from the authenticator app.</summary>
public sealed partial class TwoFactorViewModel : ViewModelBase
{
    private readonly IStarterNavigator _navigator;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
    private string? _code;

    public TwoFactorViewModel(IStarterNavigator navigator) => _navigator = navigator;

    /// <summary>
    /// Confirm is enabled only for exactly six digits. Each change to Code re-evaluates this.
    /// </summary>
    private bool CanConfirm() => Code is { Length: 6 } && Code.All(char.IsDigit);

    [RelayCommand(CanExecute = nameof(CanConfirm))]
    private Task Confirm() => _navigator.ConfirmTwoFactorAsync(Code!);

    [RelayCommand]
    private void Cancel() => _navigator.ShowLogin();
}
