using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.Services.Dialog;
using SollaTro.App.ViewModels.Main.Machine;
using SollaTro.App.ViewModels.Main.Machine.Dialogs;
using SollaTro.Tests.Shell;
using SollaTro.Tests.Sync;

using static SollaTro.Tests.HeadlessApp;

namespace SollaTro.Tests.Machines;

/// <summary>
/// Connect from the machine list: a Windows machine gets an RDP tab for the .rdp file's loopback
/// address, an Ubuntu machine an SSH tab whose session signs in to the loopback sshd.
/// </summary>
[Collection(StandInCollection.Name)]
public sealed class RemoteAccessTests(StandIn standIn)
{
    private static async Task<(MachineViewModel Machines, DialogService Dialogs)> RunningMachineAsync(
        StandIn standIn, IServiceProvider services, int osId, string name)
    {
        var machines = await MachineListTests.CreateMachineAsync(services, await MachineListTests.AddPackageAsync(standIn, osId: osId), name);
        await machines.BootCommand.ExecuteAsync(machines.Machines[0]);
        var dialogs = (DialogService)services.GetRequiredService<IDialogService>();
        // The realtime "running" status raises the machine-ready popup; it is closed before the test goes on.
        await WaitUntil(() => dialogs.CurrentDialog is MachineReadyDialogViewModel);
        dialogs.CloseCurrent();
        return (machines, dialogs);
    }

    [Fact]
    public Task Connect_opens_an_rdp_tab_for_the_loopback_address_of_the_rdp_file() => OnUi(async () =>
    {
        var (services, _) = await standIn.SignInAsync();
        var (machines, dialogs) = await RunningMachineAsync(standIn, services, 1, "Win box");

        var connect = machines.ConnectCommand.ExecuteAsync(machines.Machines[0]);
        var dialog = Assert.IsType<ConnectMachineDialogViewModel>(dialogs.CurrentDialog);
        await WaitUntil(() => dialog.Gateways.Count > 0);
        await dialog.ConnectCommand.ExecuteAsync(null);
        await connect;

        var sessions = services.GetRequiredService<RemoteDesktopSessionViewModel>();
        var tab = Assert.Single(sessions.Tabs);
        Assert.Same(tab, sessions.SelectedTab);
        Assert.Equal(("127.0.0.1", 3389, RemoteDesktopProtocol.Rdp), (tab.Connection.Host, tab.Connection.Port, tab.Connection.Protocol));

        // A dialog opened over the tab hides its native RDP window until it closes.
        Assert.True(tab.IsRdpHostVisible);
        var settings = machines.MenuActionCommand.ExecuteAsync(machines.MenuItems(machines.Machines[0])[0]);
        Assert.False(tab.IsRdpHostVisible);
        dialogs.CloseCurrent();
        await settings;
        Assert.True(tab.IsRdpHostVisible);
        await StandIn.CloseAsync(services);
    });

    [Fact]
    public Task Connect_opens_an_ssh_tab_whose_session_signs_in_to_the_loopback_sshd_and_a_dead_tab_connects_again() => OnUi(async () =>
    {
        var (services, _) = await standIn.SignInAsync();
        var (machines, dialogs) = await RunningMachineAsync(standIn, services, 2, "Linux box");

        async Task Connect()
        {
            var connect = machines.ConnectCommand.ExecuteAsync(machines.Machines[0]);
            var dialog = Assert.IsType<ConnectSshDialogViewModel>(dialogs.CurrentDialog);
            Assert.Equal(("127.0.0.1", SyncHosts.Get("SFTP_PORT"), SyncHosts.User), (dialog.Ip, dialog.Port, dialog.User));
            dialog.ConnectCommand.Execute(null);
            await connect;
        }

        await Connect();
        var tab = Assert.Single(services.GetRequiredService<RemoteDesktopSessionViewModel>().SshTabs);
        Assert.True(tab.IsSelected);
        Assert.Equal("SSH Linux box", tab.Title);
        // The loopback account is SFTP-only: its shell signs in, then the server ends it.
        var sessions = 0;
        tab.PropertyChanged += (_, e) => sessions += e.PropertyName == nameof(tab.IsConnected) && tab.IsConnected ? 1 : 0;
        var window = Show(tab);
        await WaitUntil(() => sessions == 1 && !tab.IsConnected, TimeSpan.FromSeconds(30));
        // A key typed into the ended session's terminal is dropped.
        Avalonia.VisualTree.VisualExtensions.GetVisualDescendants(window).OfType<SvcSystems.UI.Terminal.TerminalControl>().Single().Model!.SendInput("x");

        await Connect();
        await WaitUntil(() => sessions == 2, TimeSpan.FromSeconds(30));
        window.Close();
        await StandIn.CloseAsync(services);
    });
}

/// <summary>The embedded RDP client's command line (xfreerdp on Linux) for a tab's connection.</summary>
public sealed class FreeRdpArgumentsTests
{
    [Fact]
    public void The_client_draws_into_the_tab_window_at_the_connection_address_with_its_credentials()
    {
        var options = new SollaTro.Rdp.RdpConnectionOptions { Host = "127.0.0.1", Port = 3391, Username = "synctest", Password = "pw", Domain = "LAB" };

        var args = SollaTro.App.Views.Main.Machine.FreeRdpHost.Arguments(options, 4242, 100, 900);

        Assert.Equal(["/parent-window:4242", "/v:127.0.0.1:3391", "/cert:ignore", "/size:640x900", "/u:synctest", "/p:pw", "/d:LAB"], args);
        Assert.DoesNotContain(args, a => a.StartsWith("/g:"));
    }
}
