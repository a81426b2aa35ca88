namespace SollaTro.App.ViewModels.Starter;

/// <summary>
/// The auth screens' "Forgot password" / "back to login" links. Service infrastructure, NOT a page
/// ViewModel (SOLID/ISP) — an explicit abstraction so a screen depends on what it does (navigate), not on
/// StarterViewModel. Resolved from DI.
/// </summary>
public interface IStarterNavigator
{
    /// <summary>
    /// The flag defaults to false, so a plain call leaves the unremembered user as it is.
    /// </summary>
    void ShowLogin(bool resetUnrememberedUser = false);

    void ShowRegister();

    void ShowForgotPassword();

    /// <summary>
    /// Flips the starter page to its Two-Factor Authentication view — the step between login and main.
    /// </summary>
    void ShowTwoFactor();

    /// <summary>
    /// Submits the entered two-factor code.
    /// </summary>
    Task ConfirmTwoFactorAsync(string code);

    /// <summary>
    /// Shows a splash overlay over the starter with the given message until <see cref="HideSplash"/> is called.
    /// </summary>
    void ShowSplash(string message);

    /// <summary>
    /// Must follow every ShowSplash, failure paths included, or the splash stays over the starter.
    /// </summary>
    void HideSplash();
}
