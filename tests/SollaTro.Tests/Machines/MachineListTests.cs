using System.Net.Http.Json;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.Navigation;
using SollaTro.App.ViewModels.Main;
using SollaTro.App.ViewModels.Main.Machine;
using SollaTro.App.ViewModels.Main.Machine.Dialogs;
using SollaTro.Core.Enums.Rental;
using SollaTro.Tests.Shell;

using static SollaTro.Tests.HeadlessApp;

namespace SollaTro.Tests.Machines;

/// <summary>
/// The Machines section through the program's composition against the backend stand-in: the menu
/// shows the list, a machine created through the create dialogs is listed, boot and shut down
/// change its status.
/// </summary>
[Collection(StandInCollection.Name)]
public sealed class MachineListTests(StandIn standIn)
{
    /// <summary>
    /// A default minimum of 0 lets machines boot with a zero balance. osId 1 means Windows,
    /// anything else Ubuntu.
    /// </summary>
    internal static async Task<string> AddPackageAsync(StandIn standIn, decimal minimumBoot = 0, int osId = 1)
    {
        var id = "pkg-" + Guid.NewGuid().ToString("N")[..8];
        var reply = await standIn.Http.PostAsJsonAsync($"{standIn.Url}/_test/packages", new
        {
            id, name = "RTX " + id, gpuCount = 1, gpuCode = "RTX 4090", priceHour = 1.5m, minimumBoot,
            osId, osName = osId == 1 ? "Windows" : "Ubuntu", osVersion = osId == 1 ? "11" : "24.04", osBuild = "1", masterId = 7, masterName = "Blank",
        });
        reply.EnsureSuccessStatusCode();
        return id;
    }

    /// <summary>Creates a machine through the package and create-details dialogs' view models, as Add does.</summary>
    internal static async Task<MachineViewModel> CreateMachineAsync(IServiceProvider services, string packageId, string name)
    {
        var machines = services.GetRequiredService<MachineViewModel>();
        var select = services.GetRequiredService<SelectPackageDialogViewModel>();
        await WaitUntil(() => select.Packages.Any(p => p.Id == packageId));
        var details = services.GetRequiredService<CreateMachineDetailsDialogViewModel>();
        details.Initialize(select.Packages.First(p => p.Id == packageId));
        // Operating systems and masters load after Initialize.
        await WaitUntil(() => details.OperatingSystems.Count > 0 && details.Masters.Count > 0);
        // Keeps any preselection and falls back to the first entry.
        details.SelectedOs ??= details.OperatingSystems[0];
        details.SelectedMaster ??= details.Masters[0];
        details.MachineName = name;
        details.ConfirmCommand.Execute(null);
        await WaitUntil(() => machines.Machines.Any(m => m.Name == name));
        return machines;
    }

    [Fact]
    public Task Machines_menu_shows_the_list_and_a_created_machine_is_listed_off() => OnUi(async () =>
    {
        var (services, _) = await standIn.SignInAsync();
        var packageId = await AddPackageAsync(standIn);
        services.GetRequiredService<IMainNavigator>().ShowTab("machines");
        var machines = Assert.IsType<MachineViewModel>(services.GetRequiredService<MainShellViewModel>().CurrentView);
        // The list must finish loading before IsEmpty means anything.
        await WaitUntil(() => !machines.IsBusy);
        Assert.True(machines.IsEmpty);

        await CreateMachineAsync(services, packageId, "Render box");

        var machine = Assert.Single(machines.Machines);
        Assert.Equal(MachineStatus.OFF, machine.Status);
        Assert.Equal(packageId, machine.PackageId);
        Assert.Equal(1, machines.TotalCount);
        await StandIn.CloseAsync(services);
    });

    [Fact]
    public Task Boot_then_shut_down_changes_the_status_and_a_shut_down_machine_shows_off() => OnUi(async () =>
    {
        var (services, _) = await standIn.SignInAsync();
        var machines = await CreateMachineAsync(services, await AddPackageAsync(standIn), "Boot box");

        await machines.BootCommand.ExecuteAsync(machines.Machines[0]);
        // The status is already running once the boot command completes.
        Assert.Equal(MachineStatus.RUNNING, machines.Machines[0].Status);
        Assert.Equal(1, machines.RunningCount);

        var dialogs = (DialogService)services.GetRequiredService<IDialogService>();
        var shutdown = machines.ShutdownCommand.ExecuteAsync(machines.Machines[0]);
        var confirm = Assert.IsType<ShutdownMachineDialogViewModel>(dialogs.CurrentDialog);
        await confirm.ConfirmCommand.ExecuteAsync(null);
        await shutdown;
        // After confirmation the status reaches OFF asynchronously.
        await WaitUntil(() => machines.Machines[0].Status == MachineStatus.OFF);
        Assert.True(machines.Machines[0].IsOff);
        Assert.Equal(0, machines.RunningCount);
        await StandIn.CloseAsync(services);
    });

    [Fact]
    public Task Boot_without_the_package_minimum_balance_is_refused_and_the_machine_stays_off() => OnUi(async () =>
    {
        var (services, _) = await standIn.SignInAsync();
        // A 5 minimum against the new user's empty balance refuses the boot.
        var machines = await CreateMachineAsync(services, await AddPackageAsync(standIn, minimumBoot: 5), "Unpaid box");

        await machines.BootCommand.ExecuteAsync(machines.Machines[0]);

        Assert.Equal(MachineStatus.OFF, machines.Machines[0].Status);
        await StandIn.CloseAsync(services);
    });

    [Fact]
    public Task A_shutdown_by_the_server_shows_in_the_list_without_a_refresh() => OnUi(async () =>
    {
        var (services, _) = await standIn.SignInAsync();
        var machines = await CreateMachineAsync(services, await AddPackageAsync(standIn), "Server box");
        await machines.BootCommand.ExecuteAsync(machines.Machines[0]);
        Assert.Equal(MachineStatus.RUNNING, machines.Machines[0].Status);

        (await standIn.Http.PostAsJsonAsync($"{standIn.Url}/_test/machine-status",
            new { machineId = machines.Machines[0].Id, status = (int)MachineStatus.OFF })).EnsureSuccessStatusCode();

        // No reload is called; the list must follow the status pushed by the server.
        await WaitUntil(() => machines.Machines[0].Status == MachineStatus.OFF);
        Assert.Equal(0, machines.RunningCount);
        await StandIn.CloseAsync(services);
    });
}
