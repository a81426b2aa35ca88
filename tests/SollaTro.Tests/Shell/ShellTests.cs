/*
 * Covers the main shell's session life cycle against the StandIn backend: signing out with and
 * without confirmation, the dialog stack, access-token renewal, and notifications arriving over
 * NATS and being read. Sign-out is requested with a SignOutRequestedMessage on the shared
 * WeakReferenceMessenger. Passing true goes straight to the starter, and passing nothing first
 * shows a confirmation dialog. Every test signs in its own user and ends with StandIn.CloseAsync,
 * so no registered view model keeps receiving messages sent by a later test.
 */
using Avalonia.Headless;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.Messaging;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.Navigation;
using SollaTro.App.Services.Session;
using SollaTro.App.ViewModels;
using SollaTro.App.ViewModels.DialogsCommon;
using SollaTro.App.ViewModels.Main;
using SollaTro.App.ViewModels.Main.Machine;
using SollaTro.App.ViewModels.Main.Notification;
using SollaTro.App.ViewModels.Main.TransferData;
using SollaTro.App.ViewModels.Starter;
using SollaTro.Core.Auth;
using SollaTro.Core.Dto.Content;
using SollaTro.Core.Dto.Content.Machine;
using SollaTro.Core.Realtime;

using static SollaTro.Tests.HeadlessApp;

namespace SollaTro.Tests.Shell;

/// <summary>
/// The main shell through the program's own composition (App.BuildServices), signed in through the
/// starter's login against the backend stand-in, on the headless UI thread.
/// </summary>
[Collection(StandInCollection.Name)]
public sealed class ShellTests(StandIn standIn)
{
    [Fact]
    public Task Sign_out_stops_the_session_clears_the_tasks_and_returns_to_the_starter() => OnUi(async () =>
    {
        var (services, _) = await standIn.SignInAsync();
        var navigation = services.GetRequiredService<INavigationService>();
        var realtime = services.GetRequiredService<IRealtimeService>();
        var tasks = services.GetRequiredService<TasksViewModel>();
        Assert.IsType<MainShellViewModel>(navigation.CurrentViewModel);
        // Waiting for the connection first means the later IsConnected false can only come from
        // the sign-out.
        await WaitUntil(() => realtime.IsConnected);
        // A blank task and a blank machine are added so the empty-list assertions show that
        // sign-out cleared them.
        tasks.Tasks.Add(new TaskItemDto());
        var machines = services.GetRequiredService<MachineViewModel>();
        machines.Machines.Add(new MachineDto());

        WeakReferenceMessenger.Default.Send(new SignOutRequestedMessage(true));

        await WaitUntil(() => navigation.CurrentViewModel is StarterViewModel);
        Assert.False(services.GetRequiredService<ISessionService>().IsLoggedIn);
        Assert.False(realtime.IsConnected);
        Assert.Empty(tasks.Tasks);
        Assert.Empty(machines.Machines);
        await StandIn.CloseAsync(services);
    });

    [Fact]
    public Task Sign_out_asks_first_and_a_cancel_keeps_the_session() => OnUi(async () =>
    {
        var (services, _) = await standIn.SignInAsync();
        var dialogs = services.GetRequiredService<DialogService>();

        WeakReferenceMessenger.Default.Send(new SignOutRequestedMessage());
        // The dialog is already current right after Send, so the message opens it synchronously.
        var confirm = Assert.IsType<ConfirmDialogViewModel>(dialogs.CurrentDialog);
        confirm.CancelCommand.Execute(null);
        // A short pause gives any sign-out that the cancel might have set off time to show before
        // the session is checked.
        await Task.Delay(200);

        Assert.True(services.GetRequiredService<ISessionService>().IsLoggedIn);
        Assert.IsType<MainShellViewModel>(services.GetRequiredService<INavigationService>().CurrentViewModel);
        await StandIn.CloseAsync(services);
    });

    [Fact]
    public Task A_lower_dialog_closed_before_the_one_above_it_leaves_no_dialog_shown() => OnUi(async () =>
    {
        var (services, _) = await standIn.SignInAsync();
        var dialogs = services.GetRequiredService<DialogService>();
        var lower = services.GetRequiredService<ConfirmDialogViewModel>();
        var top = services.GetRequiredService<ConfirmDialogViewModel>();
        var lowerResult = dialogs.ShowAsync(lower);
        var topResult = dialogs.ShowAsync(top);

        // The lower dialog is cancelled while the other still sits on top of it, which is the
        // order under test.
        lower.CancelCommand.Execute(null);
        top.CancelCommand.Execute(null);

        // A cancelled confirm dialog completes its ShowAsync task with false.
        Assert.False(await lowerResult);
        Assert.False(await topResult);
        // A closed layer left on the stack would stay shown, and CloseCurrent would spin on it.
        Assert.Null(dialogs.CurrentDialog);
        await StandIn.CloseAsync(services);
    });

    [Fact]
    public Task Refresh_loop_renews_an_access_token_near_its_expiry() => OnUi(async () =>
    {
        var (services, _) = await standIn.SignInAsync();
        var session = services.GetRequiredService<ISessionService>();
        // The first token and its expiry are kept to prove the loop replaced the token with one
        // that lasts longer.
        var first = session.AccessToken;
        var firstExpiry = session.AccessTokenExpiresAt;
        // The stand-in's tokens live 125 s and the refresh starts 2 min before expiry.
        await WaitUntil(() => session.AccessToken != first, TimeSpan.FromSeconds(30));
        Assert.True(session.IsLoggedIn);
        // The expiry the loop goes by: the stored one, else the token's own.
        Assert.True(SessionTokenRefreshDecision.ResolveExpiry(session.AccessToken, session.AccessTokenExpiresAt) > firstExpiry);
        await StandIn.CloseAsync(services);
    });

    [Fact]
    public Task A_notification_created_on_the_server_arrives_through_NATS_and_shows() => OnUi(async () =>
    {
        var (services, user) = await standIn.SignInAsync();
        var realtime = services.GetRequiredService<IRealtimeService>();
        var popover = services.GetRequiredService<NotificationsPopoverViewModel>();
        // Completes on the first UserNotificationsChangedMessage; TrySetResult ignores the later
        // ones that the retries may cause.
        var arrived = new TaskCompletionSource();
        // A dedicated recipient lets this registration be removed at the end without touching the
        // shell's own recipients.
        var recipient = new object();
        WeakReferenceMessenger.Default.Register<UserNotificationsChangedMessage>(recipient, (_, _) => arrived.TrySetResult());
        await WaitUntil(() => realtime.IsConnected);

        // The subscriptions follow the connection by a moment; a change published before them is lost.
        for (var i = 0; i < 10 && !arrived.Task.IsCompleted; i++)
        {
            await standIn.AddNotificationAsync(user, "Arrived " + i);
            // Each try waits up to 1 s for the message, so the ten tries bound the wait at about
            // 10 s plus the request time.
            await Task.WhenAny(arrived.Task, Task.Delay(1000));
        }

        Assert.True(arrived.Task.IsCompleted);
        // The message only signals a change; the popover still has to reload before the new
        // notification is listed.
        await WaitUntil(() => popover.Notifications.Any(n => n.Message.StartsWith("Arrived")));
        WeakReferenceMessenger.Default.UnregisterAll(recipient);
        await StandIn.CloseAsync(services);
    });

    [Fact]
    public Task Notifications_list_newest_first_and_reading_one_or_all_lowers_the_count() => OnUi(async () =>
    {
        var (services, user) = await standIn.SignInAsync();
        await standIn.AddNotificationAsync(user, "Older");
        await standIn.AddNotificationAsync(user, "Newer");
        var popover = services.GetRequiredService<NotificationsPopoverViewModel>();
        var shell = services.GetRequiredService<MainShellViewModel>();

        await popover.RefreshAsync();
        await WaitUntil(() => popover.Notifications.Count == 2);
        // The list is newest first: Newer, added second, comes before Older.
        Assert.Equal(["Newer", "Older"], popover.Notifications.Select(n => n.Message));
        Assert.Equal(2, popover.UnreadCount);

        // The server's change events reload the list too; the newest load wins.
        await popover.OpenCommand.ExecuteAsync(popover.Notifications[0]);
        // Opening the newest notification marks it read and takes the unread count from 2 to 1.
        // The shell also moves to the promotion menu for this notification, which was created with
        // AddNotificationAsync's default category 4.
        await WaitUntil(() => popover.UnreadCount == 1);
        Assert.True(popover.Notifications.Single(n => n.Message == "Newer").IsRead);
        Assert.Equal("promotion", shell.ActiveMenuKey);

        // Marking all as read takes the remaining count from 1 to 0 and flags every listed
        // notification as read.
        await popover.MarkAllReadCommand.ExecuteAsync(null);
        await WaitUntil(() => popover.UnreadCount == 0);
        Assert.All(popover.Notifications, n => Assert.True(n.IsRead));
        await StandIn.CloseAsync(services);
    });

}
