using Avalonia.Controls;
using Avalonia.VisualTree;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.Services.Dialog;
using SollaTro.App.ViewModels.Main;
using SollaTro.App.ViewModels.Main.ExtraService;
using SollaTro.App.ViewModels.Main.ExtraService.Dialogs;
using SollaTro.App.Views.Main.ExtraService.Dialogs;
using SollaTro.Core.Enums.Rental.ExtraService;
using SollaTro.Core.Enums.Tasks;
using SollaTro.Tests.Machines;
using SollaTro.Tests.Shell;

namespace SollaTro.Tests.Money;

/// <summary>Extra-service requests written in the add popups, through the program's composition, against the stand-in.</summary>
[Collection(StandInCollection.Name)]
public sealed class ExtraServiceTests(StandIn standIn)
{
    [Fact]
    public Task The_add_service_tab_refuses_an_empty_request_and_lists_a_written_one() =>
        HeadlessApp.OnUi(async () =>
        {
            var (services, _) = await standIn.SignInAsync();
            try
            {
                var shell = services.GetRequiredService<MainShellViewModel>();
                shell.ShowTab("extraService");
                var menu = Assert.IsType<MenuExtraServiceViewModel>(shell.CurrentView);
                var window = HeadlessApp.Show(menu);
                var dialogs = services.GetRequiredService<DialogService>();

                var adding = menu.AddServiceCommand.ExecuteAsync(menu.Services.Single(s => s.Type == ExtraServiceType.EXPAND_STORAGE_THRESHOLD));
                var intro = Assert.IsType<PopupIntroExtraServiceViewModel>(dialogs.CurrentDialog);
                Assert.Single(HeadlessApp.Show(intro).GetVisualDescendants().OfType<PopupIntroExtraServiceView>());
                intro.ActionCommand.Execute(null);
                await HeadlessApp.WaitUntil(() => dialogs.CurrentDialog is PopupAddExtraServiceViewModel);
                var popup = (PopupAddExtraServiceViewModel)dialogs.CurrentDialog!;
                Assert.Single(HeadlessApp.Show(popup).GetVisualDescendants().OfType<PopupAddExtraServiceView>());
                Assert.True(popup.IsStorageVisible && !popup.IsOpenPortVisible);

                popup.StorageAmount = null;
                await popup.ConfirmCommand.ExecuteAsync(null);
                Assert.Same(popup, dialogs.CurrentDialog);

                popup.StorageAmount = 200;
                popup.Note = "more room";
                await popup.ConfirmCommand.ExecuteAsync(null);
                await adding;
                Assert.Null(dialogs.CurrentDialog);
                Assert.Equal((int)ExtraServiceTab.History, menu.SelectedTabIndex);
                await HeadlessApp.WaitUntil(() => menu.History.Items.Count == 1 && !menu.History.IsRefreshing);
                Assert.Equal("more room", menu.History.Items[0].Message);
                // The history's column titles name what its rows show.
                List<string?> Headers() => window.GetVisualDescendants().OfType<TextBlock>().Where(t => t.Classes.Contains("historyHeaderCell")).Select(t => t.Text).ToList();
                await HeadlessApp.WaitUntil(() => Headers().Count == 6);
                Assert.Equal(["No.", "Status", "Service", "Value", "Message", "Completed"], Headers());
                window.Close();
            }
            finally
            {
                await StandIn.CloseAsync(services);
            }
        });

    [Fact]
    public Task The_machine_menu_opens_ports_of_that_machine_after_checking_them() =>
        HeadlessApp.OnUi(async () =>
        {
            var (services, _) = await standIn.SignInAsync();
            try
            {
                var machines = await MachineListTests.CreateMachineAsync(services, await MachineListTests.AddPackageAsync(standIn), "Port box");
                var dialogs = services.GetRequiredService<DialogService>();
                var menu = machines.MenuActionCommand.ExecuteAsync(machines.MenuItems(machines.Machines[0]).Single(i => i.TypeContextMenu == TypeMachineContextMenuEnum.OPEN_PORT));
                var popup = Assert.IsType<PopupAddExtraServiceViewModel>(dialogs.CurrentDialog);
                Assert.True(popup.IsOpenPortVisible && popup.HasSingleMachine && !popup.CanSelectMachine);
                Assert.Equal(machines.Machines[0].Id, popup.SelectedMachine?.Id);

                popup.Ports = "8080,8443";
                await popup.CheckPortsCommand.ExecuteAsync(null);
                Assert.True(popup.PortCheckResult);
                await popup.ConfirmCommand.ExecuteAsync(null);
                await menu;
                Assert.Null(dialogs.CurrentDialog);

                var again = machines.MenuActionCommand.ExecuteAsync(machines.MenuItems(machines.Machines[0]).Single(i => i.TypeContextMenu == TypeMachineContextMenuEnum.OPEN_PORT));
                var second = Assert.IsType<PopupAddExtraServiceViewModel>(dialogs.CurrentDialog);
                second.Ports = "8443";
                await second.CheckPortsCommand.ExecuteAsync(null);
                Assert.False(second.PortCheckResult);
                second.CloseCommand.Execute(null);
                await again;
            }
            finally
            {
                await StandIn.CloseAsync(services);
            }
        });
}
