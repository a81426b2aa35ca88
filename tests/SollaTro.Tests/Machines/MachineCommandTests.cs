/*
 * Drives the machine page's menu and row commands end to end, using view models from the app's
 * service provider and its DialogService. Each test signs in to the standIn service, adds a
 * package and creates one machine. A command that opens a dialog does not finish while the dialog
 * is up, so a test starts the command without awaiting it, finds the dialog as
 * DialogService.CurrentDialog, acts on it, and only then awaits the command. Changes that reach
 * the machine list later are awaited with WaitUntil, and every test ends with StandIn.CloseAsync.
 */
using System.Net.Http.Json;
using Microsoft.Extensions.DependencyInjection;
using Avalonia.Controls;
using Avalonia.VisualTree;
using SollaTro.App.Services.Dialog;
using SollaTro.App.ViewModels.DialogsCommon;
using SollaTro.App.ViewModels.Main;
using SollaTro.App.ViewModels.Main.Support;
using SollaTro.App.ViewModels.Main.Machine;
using SollaTro.App.ViewModels.Main.Machine.Dialogs;
using SollaTro.Core.Dto.Content.Machine;
using SollaTro.Core.Enums.Tasks;
using SollaTro.Tests.Shell;

using static SollaTro.Tests.HeadlessApp;

namespace SollaTro.Tests.Machines;

/// <summary>The machine menu and row commands through their dialogs, against the stand-in.</summary>
[Collection(StandInCollection.Name)]
public sealed class MachineCommandTests(StandIn standIn)
{
    /// <summary>
    /// Holds the user name from the last sign-in, which is needed to set that user's balance
    /// through the standIn test endpoint.
    /// </summary>
    private string _user = "";

    /// <summary>
    /// Signs in, creates a machine with the given name on a newly added package, and returns the
    /// concrete DialogService so that CurrentDialog can be read.
    /// </summary>
    private async Task<(IServiceProvider Services, MachineViewModel Machines, DialogService Dialogs)> MachineAsync(string name)
    {
        var (services, user) = await standIn.SignInAsync();
        _user = user;
        var machines = await MachineListTests.CreateMachineAsync(services, await MachineListTests.AddPackageAsync(standIn), name);
        return (services, machines, (DialogService)services.GetRequiredService<IDialogService>());
    }

    /// <summary>
    /// Runs the single menu item of the given type for the first listed machine. The returned task
    /// finishes only after its dialog is handled, so callers must act on the dialog before awaiting
    /// it.
    /// </summary>
    private static Task Menu(MachineViewModel machines, TypeMachineContextMenuEnum type) =>
        machines.MenuActionCommand.ExecuteAsync(machines.MenuItems(machines.Machines[0]).Single(i => i.TypeContextMenu == type));

    [Fact]
    public Task Settings_renames_the_machine_in_the_list() => OnUi(async () =>
    {
        var (services, machines, dialogs) = await MachineAsync("Old name");

        var menu = Menu(machines, TypeMachineContextMenuEnum.SETTINGS);
        var settings = Assert.IsType<SettingsMachineDialogViewModel>(dialogs.CurrentDialog);
        Assert.Equal("Old name", settings.MachineName);
        // The padded name checks that the saved name is trimmed.
        settings.MachineName = "  New name ";
        await settings.SaveCommand.ExecuteAsync(null);
        await menu;

        // The list updates after the save, so the test waits for the renamed entry instead of
        // reading it at once.
        await WaitUntil(() => machines.Machines.Any(m => m.Name == "New name"));
        await StandIn.CloseAsync(services);
    });

    [Fact]
    public Task Remove_takes_the_machine_off_the_list() => OnUi(async () =>
    {
        var (services, machines, dialogs) = await MachineAsync("Doomed");

        var menu = Menu(machines, TypeMachineContextMenuEnum.REMOVE);
        Assert.IsType<RemoveMachineDialogViewModel>(dialogs.CurrentDialog).ConfirmCommand.Execute(null);
        await menu;

        await WaitUntil(() => machines.Machines.Count == 0);
        await StandIn.CloseAsync(services);
    });

    [Fact]
    public Task Restart_is_accepted_for_a_running_machine_and_refused_for_one_that_is_off() => OnUi(async () =>
    {
        var (services, machines, dialogs) = await MachineAsync("Restart box");

        // Confirms the restart dialog for a machine and returns whether the dialog closed with
        // Restarted set.
        async Task<bool> Restart(MachineDto machine)
        {
            var restart = machines.RestartCommand.ExecuteAsync(machine);
            var dialog = Assert.IsType<RestartMachineDialogViewModel>(dialogs.CurrentDialog);
            Assert.Equal(machine.Id, dialog.MachineInfo!.Id);
            // RequestClose is subscribed before confirming, so the close result is captured
            // whenever it is raised.
            var closed = new TaskCompletionSource<bool>();
            dialog.RequestClose += r => closed.TrySetResult(r?.Restarted == true);
            await dialog.ConfirmCommand.ExecuteAsync(null);
            await restart;
            return await closed.Task;
        }

        // A freshly created machine is off, so the restart is refused; after a boot it is
        // accepted.
        Assert.False(await Restart(machines.Machines[0]));
        await machines.BootCommand.ExecuteAsync(machines.Machines[0]);
        Assert.True(await Restart(machines.Machines[0]));
        await StandIn.CloseAsync(services);
    });

    [Fact]
    public Task Fixed_rental_is_refused_without_the_balance_then_bought_and_deactivated() => OnUi(async () =>
    {
        var (services, machines, dialogs) = await MachineAsync("Plan box");

        // Opens the menu dialog of the given type, checks its view model type, and lets the caller
        // act on it before the menu command is awaited.
        async Task Dialog<T>(TypeMachineContextMenuEnum type, Func<T, Task> confirm)
        {
            var menu = Menu(machines, type);
            await confirm(Assert.IsType<T>(dialogs.CurrentDialog));
            await menu;
        }

        // The renew dialog reports its outcome in an alert and waits for it to be closed.
        string? alert = null;
        async Task ConfirmAndCloseAlert(RenewMachineDialogViewModel d)
        {
            // Confirm stays pending until the alert is closed, so the alert is read and closed
            // before confirm is awaited.
            var confirm = d.ConfirmCommand.ExecuteAsync(null);
            await WaitUntil(() => dialogs.CurrentDialog is AlertDialogViewModel);
            alert = ((AlertDialogViewModel)dialogs.CurrentDialog!).Message;
            dialogs.CloseCurrent();
            await confirm;
        }

        // The new user has no balance yet, so the rental is refused and the machine gets no fixed
        // rental.
        await Dialog<RenewMachineDialogViewModel>(TypeMachineContextMenuEnum.FIXED_RENTAL, ConfirmAndCloseAlert);
        Assert.False(machines.Machines[0].FixedRental);

        (await standIn.Http.PostAsJsonAsync($"{standIn.Url}/_test/balance", new { userName = _user, balance = 100 })).EnsureSuccessStatusCode();
        // With a balance of 100 set through the test endpoint, two day blocks are bought.
        await Dialog<RenewMachineDialogViewModel>(TypeMachineContextMenuEnum.FIXED_RENTAL, d =>
        {
            d.Calculator.Period = SollaTro.Core.Enums.Rental.Period.DAY;
            d.Calculator.PeriodUnit = 2;
            return ConfirmAndCloseAlert(d);
        });
        await WaitUntil(() => machines.Machines[0].FixedRental);
        // Two days from now puts the end date 48 hours ahead, with an hour allowed either way. The
        // alert shows that end in local time using the general short date and time format.
        Assert.InRange(machines.Machines[0].EndDate!.Value, DateTime.UtcNow.AddHours(47), DateTime.UtcNow.AddHours(49));
        Assert.Equal($"Renewed until {machines.Machines[0].EndDate!.Value.ToLocalTime():g}.", alert);

        await Dialog<DeactivateMachineDialogViewModel>(TypeMachineContextMenuEnum.DEACTIVE, d =>
        {
            d.ConfirmCommand.Execute(null);
            return Task.CompletedTask;
        });
        // Deactivation clears the fixed rental, which shows once the list refreshes.
        await WaitUntil(() => !machines.Machines[0].FixedRental);
        await StandIn.CloseAsync(services);
    });

    [Fact]
    public Task Clone_lists_the_copies_of_an_off_machine() => OnUi(async () =>
    {
        var (services, machines, dialogs) = await MachineAsync("Source box");
        // Clone is enabled while the machine is off.
        Assert.True(machines.MenuItems(machines.Machines[0]).Single(i => i.TypeContextMenu == TypeMachineContextMenuEnum.CLONE).IsEnabled);

        var menu = Menu(machines, TypeMachineContextMenuEnum.CLONE);
        var clone = Assert.IsType<CloneMachineDialogViewModel>(dialogs.CurrentDialog);
        clone.NumberOfCopy = 2;
        await clone.ConfirmCommand.ExecuteAsync(null);
        await menu;

        // Two copies plus the source make three rows. The names are compared sorted, so the list's
        // order does not matter.
        await WaitUntil(() => machines.Machines.Count == 3);
        Assert.Equal(["Source box", "Source box (1)", "Source box (2)"], machines.Machines.Select(m => m.Name).Order());
        await StandIn.CloseAsync(services);
    });

    [Fact]
    public Task Change_package_moves_the_machine_to_the_picked_package() => OnUi(async () =>
    {
        var (services, machines, dialogs) = await MachineAsync("Package box");
        var other = await MachineListTests.AddPackageAsync(standIn);

        var menu = Menu(machines, TypeMachineContextMenuEnum.CHANGE_PACKAGE);
        var select = Assert.IsType<SelectPackageDialogViewModel>(dialogs.CurrentDialog);
        // The package list loads after the dialog opens, so the test waits for the newly added
        // package before picking it.
        await WaitUntil(() => select.Packages.Any(p => p.Id == other));
        select.SelectCommand.Execute(select.Packages.First(p => p.Id == other));
        await menu;

        Assert.Equal(other, machines.Machines[0].PackageId);
        await StandIn.CloseAsync(services);
    });

    [Fact]
    public Task Download_rdp_opens_the_connect_dialog_whose_only_button_saves_the_file() => OnUi(async () =>
    {
        var (services, machines, dialogs) = await MachineAsync("Rdp box");

        var menu = Menu(machines, TypeMachineContextMenuEnum.DOWNLOAD_RDP);
        var dialog = Assert.IsType<ConnectMachineDialogViewModel>(dialogs.CurrentDialog);
        Assert.True(dialog.IsDownloadRdp);
        // The dialog is shown in a window so that its visual tree exists. In download mode exactly
        // one visible primary button is expected, bound to DownloadRdpFileCommand.
        var window = Show(dialog);
        var button = Assert.Single(window.GetVisualDescendants().OfType<Button>(), b => b.IsEffectivelyVisible && b.Classes.Contains("primary"));
        Assert.Same(dialog.DownloadRdpFileCommand, button.Command);
        window.Close();
        // Besides closing the window, the dialog is also closed through DialogService before the
        // menu task is awaited.
        dialogs.CloseCurrent();
        await menu;
        await StandIn.CloseAsync(services);
    });

    [Fact]
    public Task Report_issue_is_listed_in_the_report_history_and_a_second_one_for_the_machine_is_refused() => OnUi(async () =>
    {
        var (services, machines, dialogs) = await MachineAsync("Broken box");
        // Reporting needs a booted machine, and the ready dialog that follows the boot is closed
        // first.
        await machines.BootCommand.ExecuteAsync(machines.Machines[0]);
        await WaitUntil(() => dialogs.CurrentDialog is MachineReadyDialogViewModel);
        dialogs.CloseCurrent();
        Assert.True(machines.Machines[0].CanReportIssues);

        async Task<string> Report()
        {
            var open = machines.ReportIssueCommand.ExecuteAsync(machines.Machines[0]);
            var report = Assert.IsType<ReportIssueDialogViewModel>(dialogs.CurrentDialog);
            // A note this short keeps Confirm disabled, while the longer note enables it.
            report.Note = "too short";
            Assert.False(report.ConfirmCommand.CanExecute(null));
            report.Note = "The screen stays black after login.";
            report.ConfirmCommand.Execute(null);
            await open;
            await WaitUntil(() => dialogs.CurrentDialog is AlertDialogViewModel);
            var message = ((AlertDialogViewModel)dialogs.CurrentDialog!).Message;
            dialogs.CloseCurrent();
            return message;
        }

        // After a report is sent, the shell shows the support page on its report history tab,
        // which lists the machine id as the target.
        Assert.Equal("Your report was sent.", await Report());
        Assert.IsType<MenuSupportViewModel>(services.GetRequiredService<MainShellViewModel>().CurrentView);
        var history = services.GetRequiredService<MenuSupportViewModel>();
        Assert.Equal((int)SupportTab.ReportHistory, history.SelectedTabIndex);
        await WaitUntil(() => history.ReportHistoryView.Items.Count == 1);
        Assert.Equal(machines.Machines[0].Id.ToString(), history.ReportHistoryView.Items[0].TargetName);

        // A second report for the same machine is refused, and reloading the history still shows a
        // single entry.
        Assert.Equal("You already have an open report for this machine.", await Report());
        await history.ReportHistoryView.LoadAsync();
        Assert.Single(history.ReportHistoryView.Items);
        await StandIn.CloseAsync(services);
    });
}
