using System.Net.Http.Json;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.Services.Dialog;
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
    private string _user = "";

    private async Task<(IServiceProvider Services, MachineViewModel Machines, DialogService Dialogs)> MachineAsync(string name)
    {
        var (services, user) = await standIn.SignInAsync();
        _user = user;
        var machines = await MachineListTests.CreateMachineAsync(services, await MachineListTests.AddPackageAsync(standIn), name);
        return (services, machines, (DialogService)services.GetRequiredService<IDialogService>());
    }

    private static Task Menu(MachineViewModel machines, TypeMachineContextMenuEnum type) =>
        machines.MenuActionCommand.ExecuteAsync(machines.MenuItems(machines.Machines[0]).Single(i => i.TypeContextMenu == type));

    [Fact]
    public Task Settings_renames_the_machine_in_the_list() => OnUi(async () =>
    {
        var (services, machines, dialogs) = await MachineAsync("Old name");

        var menu = Menu(machines, TypeMachineContextMenuEnum.SETTINGS);
        var settings = Assert.IsType<SettingsMachineDialogViewModel>(dialogs.CurrentDialog);
        Assert.Equal("Old name", settings.MachineName);
        settings.MachineName = "  New name ";
        await settings.SaveCommand.ExecuteAsync(null);
        await menu;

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

        async Task<bool> Restart(MachineDto machine)
        {
            var restart = machines.RestartCommand.ExecuteAsync(machine);
            var dialog = Assert.IsType<RestartMachineDialogViewModel>(dialogs.CurrentDialog);
            Assert.Equal(machine.Id, dialog.MachineInfo!.Id);
            var closed = new TaskCompletionSource<bool>();
            dialog.RequestClose += r => closed.TrySetResult(r?.Restarted == true);
            await dialog.ConfirmCommand.ExecuteAsync(null);
            await restart;
            return await closed.Task;
        }

        Assert.False(await Restart(machines.Machines[0]));
        await machines.BootCommand.ExecuteAsync(machines.Machines[0]);
        Assert.True(await Restart(machines.Machines[0]));
        await StandIn.CloseAsync(services);
    });

    [Fact]
    public Task Fixed_rental_is_refused_without_the_balance_then_bought_and_deactivated() => OnUi(async () =>
    {
        var (services, machines, dialogs) = await MachineAsync("Plan box");

        async Task Dialog<T>(TypeMachineContextMenuEnum type, Func<T, Task> confirm)
        {
            var menu = Menu(machines, type);
            await confirm(Assert.IsType<T>(dialogs.CurrentDialog));
            await menu;
        }

        // The renew dialog reports its outcome in an alert and waits for it to be closed.
        async Task ConfirmAndCloseAlert(RenewMachineDialogViewModel d)
        {
            var confirm = d.ConfirmCommand.ExecuteAsync(null);
            await WaitUntil(() => dialogs.CurrentDialog is SollaTro.App.ViewModels.DialogsCommon.AlertDialogViewModel);
            dialogs.CloseCurrent();
            await confirm;
        }

        await Dialog<RenewMachineDialogViewModel>(TypeMachineContextMenuEnum.FIXED_RENTAL, ConfirmAndCloseAlert);
        Assert.False(machines.Machines[0].FixedRental);

        (await standIn.Http.PostAsJsonAsync($"{standIn.Url}/_test/balance", new { userName = _user, balance = 100 })).EnsureSuccessStatusCode();
        await Dialog<RenewMachineDialogViewModel>(TypeMachineContextMenuEnum.FIXED_RENTAL, d =>
        {
            d.Calculator.Period = SollaTro.Core.Enums.Rental.Period.DAY;
            d.Calculator.PeriodUnit = 2;
            return ConfirmAndCloseAlert(d);
        });
        await WaitUntil(() => machines.Machines[0].FixedRental);
        Assert.InRange(machines.Machines[0].EndDate!.Value, DateTime.UtcNow.AddHours(47), DateTime.UtcNow.AddHours(49));

        await Dialog<DeactivateMachineDialogViewModel>(TypeMachineContextMenuEnum.DEACTIVE, d =>
        {
            d.ConfirmCommand.Execute(null);
            return Task.CompletedTask;
        });
        await WaitUntil(() => !machines.Machines[0].FixedRental);
        await StandIn.CloseAsync(services);
    });
}
