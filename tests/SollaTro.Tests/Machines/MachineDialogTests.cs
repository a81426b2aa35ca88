using System.Net.Http.Json;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.Messaging;
using SollaTro.App.Services.Dialog;
using SollaTro.App.ViewModels.Main.Machine;
using SollaTro.App.ViewModels.Main.Machine.Dialogs;
using SollaTro.Core.Enums.Tasks;
using SollaTro.Tests.Shell;

using static SollaTro.Tests.HeadlessApp;

namespace SollaTro.Tests.Machines;

/// <summary>The snapshot, software licence and machine-ready dialogs, against the stand-in.</summary>
[Collection(StandInCollection.Name)]
public sealed class MachineDialogTests(StandIn standIn)
{
    private async Task<(IServiceProvider Services, MachineViewModel Machines, DialogService Dialogs)> MachineAsync(string name)
    {
        var (services, _) = await standIn.SignInAsync();
        var machines = await MachineListTests.CreateMachineAsync(services, await MachineListTests.AddPackageAsync(standIn), name);
        return (services, machines, (DialogService)services.GetRequiredService<IDialogService>());
    }

    private static Task Menu(MachineViewModel machines, TypeMachineContextMenuEnum type) =>
        machines.MenuActionCommand.ExecuteAsync(machines.MenuItems(machines.Machines[0]).Single(i => i.TypeContextMenu == type));

    [Fact]
    public Task Snapshot_is_created_restored_and_removed_while_the_machine_is_off() => OnUi(async () =>
    {
        var (services, machines, dialogs) = await MachineAsync("Snap box");
        var notes = new List<string>();
        // Default is shared by every test, so the recipient is unregistered at the end.
        WeakReferenceMessenger.Default.Register<NotificationMessage>(notes, (_, m) => notes.Add(m.Message));

        var menu = Menu(machines, TypeMachineContextMenuEnum.SNAPSHOT);
        var snap = Assert.IsType<SnapshotMachineDialogViewModel>(dialogs.CurrentDialog);
        // Snapshots load asynchronously; creation is offered only while the machine is off.
        await WaitUntil(() => snap.CanCreateSnapshot && snap.IsEmpty);
        snap.ShowCreateCommand.Execute(null);
        snap.SnapshotName = "Before update";
        snap.SnapshotDescription = "Clean install";
        await snap.CreateSnapshotCommand.ExecuteAsync(null);
        var row = Assert.Single(snap.Snapshots);
        Assert.Equal("Before update", row.Name);
        Assert.False(snap.IsCreateMode);

        // Modify reopens the form with the stored values; saving it replaces the row rather than
        // adding one.
        await snap.ContextMenuItemCommand.ExecuteAsync(row.GetMenuContext.Single(i => i.TypeContextMenu == SnapshotContextMenuEnum.MODIFY));
        Assert.True(snap.IsCreateMode);
        Assert.Equal("Clean install", snap.SnapshotDescription);
        snap.SnapshotName = "After update";
        await snap.CreateSnapshotCommand.ExecuteAsync(null);
        row = Assert.Single(snap.Snapshots);
        Assert.Equal(("After update", "Clean install"), (row.Name, row.Description));

        var restore = snap.RestoreSnapshotCommand.ExecuteAsync(row.Id);
        // Restore and remove ask for confirmation, and their tasks wait for it.
        Assert.IsType<ConfirmSnapshotActionDialogViewModel>(dialogs.CurrentDialog).ConfirmCommand.Execute(null);
        await restore;
        Assert.Contains("The machine is being restored from the snapshot.", notes);

        var remove = snap.ContextMenuItemCommand.ExecuteAsync(row.GetMenuContext.Single(i => i.TypeContextMenu == SnapshotContextMenuEnum.REMOVE));
        Assert.IsType<ConfirmSnapshotActionDialogViewModel>(dialogs.CurrentDialog).ConfirmCommand.Execute(null);
        await remove;
        Assert.True(snap.IsEmpty);

        // Closing the dialog lets the menu task complete.
        snap.CloseCommand.Execute(null);
        await menu;
        WeakReferenceMessenger.Default.UnregisterAll(notes);
        await StandIn.CloseAsync(services);
    });

    [Fact]
    public Task Software_license_is_refused_until_paid_then_switched_on() => OnUi(async () =>
    {
        var (services, machines, dialogs) = await MachineAsync("Licence box");

        var menu = Menu(machines, TypeMachineContextMenuEnum.ACTIVATE_LICENSE);
        var license = Assert.IsType<SoftwareLicenseDialogViewModel>(dialogs.CurrentDialog);
        Assert.Equal("Licence box", license.MachineDetail!.ComputerName);
        await license.ToggleSoftwareLicenseCommand.ExecuteAsync(null);
        // Without a paid licence the toggle is refused and the dialog stays open.
        Assert.Same(license, dialogs.CurrentDialog);
        license.CloseCommand.Execute(null);
        await menu;

        (await standIn.Http.PostAsJsonAsync($"{standIn.Url}/_test/software-license",
            new { machineId = machines.Machines[0].Id, softwareLicenseId = 1 })).EnsureSuccessStatusCode();
        await machines.LoadAsync();
        menu = Menu(machines, TypeMachineContextMenuEnum.ACTIVATE_LICENSE);
        await Assert.IsType<SoftwareLicenseDialogViewModel>(dialogs.CurrentDialog).ToggleSoftwareLicenseCommand.ExecuteAsync(null);
        await menu;
        await WaitUntil(() => machines.Machines[0].IsSoftwareLicenseEnabled);
        await StandIn.CloseAsync(services);
    });

    [Fact]
    public Task Booted_machine_raises_the_ready_popup_whose_connect_opens_the_connect_dialog() => OnUi(async () =>
    {
        var (services, machines, dialogs) = await MachineAsync("Ready box");

        await machines.BootCommand.ExecuteAsync(machines.Machines[0]);
        await WaitUntil(() => dialogs.CurrentDialog is MachineReadyDialogViewModel);
        var ready = (MachineReadyDialogViewModel)dialogs.CurrentDialog!;
        // The popup names the booted machine.
        Assert.Contains("Ready box", ready.Message);
        ready.ConnectCommand.Execute(null);
        await WaitUntil(() => dialogs.CurrentDialog is ConnectMachineDialogViewModel);
        dialogs.CloseCurrent();
        await StandIn.CloseAsync(services);
    });

    [Fact]
    public Task Machine_bill_shows_the_invoice_of_the_billing_record() => OnUi(async () =>
    {
        var (services, user) = await standIn.SignInAsync();
        (await standIn.Http.PostAsJsonAsync($"{standIn.Url}/_test/billing",
            new { userName = user, code = "B-BILL-1", machineName = "Billed box", amount = 3 })).EnsureSuccessStatusCode();

        var bill = services.GetRequiredService<MachineBillDialogViewModel>();
        await bill.InitializeAsync("B-BILL-1");

        Assert.True(bill.IsInvoiceReady);
        Assert.Contains("Billed box", bill.InvoiceHtml);
        // An unknown code clears the invoice loaded before and reports an error.
        await bill.InitializeAsync("B-NONE");
        Assert.Equal(("The invoice could not be loaded.", false), (bill.ErrorMessage, bill.IsInvoiceReady));
        await StandIn.CloseAsync(services);
    });
}
