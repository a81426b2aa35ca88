/*
 * Drives the sign-in flows end to end on the headless UI thread through the program's own
 * composition, against the backend of the shared StandIn fixture. Each test builds a fresh service
 * provider, puts it on the starter screen, fills the form view models and runs their commands. A
 * command that raises an alert is started without being awaited. CloseAlertAsync then polls the
 * DialogService until an AlertDialogViewModel appears and presses OK, and only after that is the
 * command's task awaited. Tests that reach the main shell end with CloseAsync, which stops the
 * background pieces the signed-in provider started so they do not carry into later tests in the
 * same process.
 */
using System.Net.Http.Json;
using Avalonia.Headless;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.Navigation;
using SollaTro.App.Services.Session;
using SollaTro.App.Services.WindowChrome;
using SollaTro.App.ViewModels;
using SollaTro.App.ViewModels.DialogsCommon;
using SollaTro.App.ViewModels.Main;
using SollaTro.App.ViewModels.Starter;
using SollaTro.Core.Auth;
using SollaTro.Core.Realtime;
using SollaTro.Tests.Shell;
using AppRoot = SollaTro.App.App;

using static SollaTro.Tests.HeadlessApp;

namespace SollaTro.Tests.App;

/// <summary>
/// The start and the starter screens through the program's own composition (App.BuildServices and
/// App.RestoreSession), against the backend stand-in, on the headless UI thread.
/// </summary>
[Collection(StandInCollection.Name)]
public sealed class StarterTests(StandIn standIn)
{
    /// <summary>
    /// Sign-in password for users made by standIn.NewUserAsync; every test that signs such a user
    /// in relies on it matching.
    /// </summary>
    private const string Password = "secret-1";

    [Fact]
    public Task A_new_user_registers_then_signs_in_and_reaches_the_main_shell() => OnUi(async () =>
    {
        var (services, starter) = Start();
        // "r" plus the first 10 hex digits of a new Guid gives an 11-character name, so repeated
        // runs against the same backend do not reuse one.
        var name = "r" + Guid.NewGuid().ToString("N")[..10];
        starter.ShowRegister();
        var register = Assert.IsType<RegisterViewModel>(starter.CurrentPage);
        register.Form.Username = name;
        register.Form.Email = name + "@example.test";
        register.Form.Phone = "0912345678";
        register.Form.Password = "Secret-1!";
        register.Form.RePassword = "Secret-1!";

        // Started but not awaited: the success alert must be closed through CloseAlertAsync before
        // this task is awaited.
        var registering = register.RegisterCommand.ExecuteAsync(null);
        Assert.Equal(DialogIcon.Success, (await CloseAlertAsync(services)).Icon);
        await registering;

        // After registering, the starter is expected to show the login page with the new user name
        // already filled in.
        var login = Assert.IsType<LoginViewModel>(starter.CurrentPage);
        Assert.Equal(name, login.Form.Username);
        login.Form.Password = "Secret-1!";
        await login.LoginCommand.ExecuteAsync(null);

        // Reaching the shell means navigation replaced the starter with MainShellViewModel and the
        // session now holds this user.
        Assert.IsType<MainShellViewModel>(services.GetRequiredService<INavigationService>().CurrentViewModel);
        Assert.Equal(name, services.GetRequiredService<ISessionService>().Username);
        await CloseAsync(services);
    });

    [Fact]
    public Task Two_factor_asks_for_the_code_refuses_a_wrong_one_and_signs_in_with_the_right_one() => OnUi(async () =>
    {
        // The StandIn test endpoint is told to require two-factor code 246810 for this user, and
        // the wrong and right codes below are checked against it.
        var user = await standIn.NewUserAsync();
        (await standIn.Http.PostAsJsonAsync($"{standIn.Url}/_test/two-factor", new { userName = user, code = "246810" })).EnsureSuccessStatusCode();
        var (services, starter) = Start();
        var login = services.GetRequiredService<LoginViewModel>();
        login.Form.Username = user;
        login.Form.Password = Password;

        // LoginAsync returns false because sign-in is not complete yet, and the starter is
        // expected to move to the two-factor page rather than the shell.
        Assert.False(await login.LoginAsync(string.Empty));
        var twoFactor = Assert.IsType<TwoFactorViewModel>(starter.CurrentPage);
        twoFactor.Code = "111111";
        // A wrong code is expected to raise an error alert and leave the session logged out, with
        // the two-factor page still usable for a second try.
        var confirming = twoFactor.ConfirmCommand.ExecuteAsync(null);
        Assert.Equal(DialogIcon.Error, (await CloseAlertAsync(services)).Icon);
        await confirming;
        Assert.False(services.GetRequiredService<ISessionService>().IsLoggedIn);

        twoFactor.Code = "246810";
        await twoFactor.ConfirmCommand.ExecuteAsync(null);
        Assert.IsType<MainShellViewModel>(services.GetRequiredService<INavigationService>().CurrentViewModel);
        await CloseAsync(services);
    });

    [Fact]
    public Task Sign_in_refuses_a_wrong_password_and_an_empty_user_name() => OnUi(async () =>
    {
        var user = await standIn.NewUserAsync();
        var (services, starter) = Start();
        var login = services.GetRequiredService<LoginViewModel>();
        var dialogs = services.GetRequiredService<DialogService>();

        // With no user name, validation is expected to set UsernameError without opening any
        // dialog.
        login.Form.Password = Password;
        await login.LoginCommand.ExecuteAsync(null);
        Assert.False(string.IsNullOrEmpty(login.Form.UsernameError));
        Assert.Null(dialogs.CurrentDialog);

        login.Form.Username = user;
        login.Form.Password = "wrong-1";
        // A wrong password for a real user is expected to raise an error alert once the request
        // returns.
        var signingIn = login.LoginCommand.ExecuteAsync(null);
        Assert.Equal(DialogIcon.Error, (await CloseAlertAsync(services)).Icon);
        await signingIn;

        Assert.False(services.GetRequiredService<ISessionService>().IsLoggedIn);
        // After the refusal the starter is still the current screen and still shows the login
        // page.
        Assert.Same(starter, services.GetRequiredService<INavigationService>().CurrentViewModel);
        Assert.IsType<LoginViewModel>(starter.CurrentPage);
    });

    [Fact]
    public Task Forgot_password_sends_for_a_known_email_and_refuses_an_unknown_one() => OnUi(async () =>
    {
        var user = await standIn.NewUserAsync();
        var (services, starter) = Start();
        // The forgot-password command is run on the login view model taken from the provider, and
        // the starter is expected to switch pages.
        services.GetRequiredService<LoginViewModel>().ForgotPasswordCommand.Execute(null);

        var forgot = Assert.IsType<ForgotPasswordViewModel>(starter.CurrentPage);
        // No account has this address, so an error alert is expected and the forgot page stays in
        // place.
        forgot.Form.Email = "nobody-" + user + "@example.test";
        var sending = forgot.SendCommand.ExecuteAsync(null);
        Assert.Equal(DialogIcon.Error, (await CloseAlertAsync(services)).Icon);
        await sending;
        Assert.Same(forgot, starter.CurrentPage);

        // The user's own address is expected to give a success alert and send the starter back to
        // login.
        forgot.Form.Email = user + "@example.test";
        sending = forgot.SendCommand.ExecuteAsync(null);
        Assert.Equal(DialogIcon.Success, (await CloseAlertAsync(services)).Icon);
        await sending;
        Assert.IsType<LoginViewModel>(starter.CurrentPage);
    });

    [Fact]
    public Task The_next_start_restores_a_remembered_user_and_clears_an_unremembered_one() => OnUi(async () =>
    {
        var user = await standIn.NewUserAsync();
        // The first provider signs in with RememberMe set and is then closed; a second provider
        // built from scratch is expected to restore to Main with the same user, logged in.
        var first = await SignInAsync(user, rememberMe: true);
        await CloseAsync(first);

        var second = AppRoot.BuildServices(new WindowChromeService());
        Assert.Equal(SessionStartupAction.Main, AppRoot.RestoreSession(second));
        Assert.Equal(user, second.GetRequiredService<ISessionService>().Username);
        Assert.True(second.GetRequiredService<ISessionService>().IsLoggedIn);

        // Signing in again without RememberMe is expected to clear what was remembered, so a third
        // fresh provider restores to Login and stays logged out.
        await CloseAsync(await SignInAsync(user, rememberMe: false));
        var third = AppRoot.BuildServices(new WindowChromeService());
        Assert.Equal(SessionStartupAction.Login, AppRoot.RestoreSession(third));
        Assert.False(third.GetRequiredService<ISessionService>().IsLoggedIn);
    });

    /// <summary>
    /// Builds a new composition and navigates it to the starter; the cast asserts that navigation
    /// landed on a StarterViewModel, and both values are returned so tests can reach services and
    /// the starter's current page.
    /// </summary>
    private static (IServiceProvider Services, StarterViewModel Starter) Start()
    {
        var services = AppRoot.BuildServices(new WindowChromeService());
        services.GetRequiredService<INavigationService>().NavigateToStarter();
        return (services, Assert.IsAssignableFrom<StarterViewModel>(services.GetRequiredService<INavigationService>().CurrentViewModel));
    }

    /// <summary>
    /// Signs in directly through LoginAsync, with no dialog to close, and asserts that it
    /// succeeded, returning the provider so the caller can close or inspect it.
    /// </summary>
    private static async Task<IServiceProvider> SignInAsync(string user, bool rememberMe)
    {
        var (services, _) = Start();
        var login = services.GetRequiredService<LoginViewModel>();
        login.Form.Username = user;
        login.Form.Password = Password;
        login.RememberMe = rememberMe;
        Assert.True(await login.LoginAsync(string.Empty));
        return services;
    }

    /// <summary>Waits for the alert a view model shows and closes it, as the user's OK does.</summary>
    private static async Task<AlertDialogViewModel> CloseAlertAsync(IServiceProvider services)
    {
        var dialogs = services.GetRequiredService<DialogService>();
        // WaitUntil polls every 50 ms for up to 10 s by default and throws TimeoutException if no
        // alert appears in that time.
        await WaitUntil(() => dialogs.CurrentDialog is AlertDialogViewModel);
        var alert = (AlertDialogViewModel)dialogs.CurrentDialog!;
        // OK is pressed just as the user would; the alert is returned so callers can check its
        // icon.
        alert.OkCommand.Execute(null);
        return alert;
    }

    private static async Task CloseAsync(IServiceProvider services)
    {
        // Stops the token refresher, then disconnects realtime, then removes the shell's
        // registrations from the process-wide default messenger, so the shell no longer receives
        // messages sent by later tests.
        services.GetRequiredService<SessionTokenRefreshService>().Stop();
        await services.GetRequiredService<IRealtimeService>().DisconnectAsync();
        WeakReferenceMessenger.Default.UnregisterAll(services.GetRequiredService<MainShellViewModel>());
    }
}
