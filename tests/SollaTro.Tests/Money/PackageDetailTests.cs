using Avalonia.Controls;
using Avalonia.VisualTree;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.Services.Dialog;
using SollaTro.App.ViewModels.Main;
using SollaTro.App.ViewModels.Main.Dashboard;
using SollaTro.App.ViewModels.Main.Dashboard.Popups;
using SollaTro.App.ViewModels.Main.Machine;
using SollaTro.App.ViewModels.Main.Machine.Dialogs;
using SollaTro.App.Views.Main.Dashboard.Popups;
using SollaTro.Tests.Machines;
using SollaTro.Tests.Shell;

namespace SollaTro.Tests.Money;

/// <summary>The dashboard package widget's detail popup, through the program's composition, against the stand-in.</summary>
[Collection(StandInCollection.Name)]
public sealed class PackageDetailTests(StandIn standIn)
{
    [Fact]
    public Task A_package_of_the_dashboard_opens_its_detail_and_deploy_opens_the_create_machine_flow() =>
        HeadlessApp.OnUi(async () =>
        {
            var first = await MachineListTests.AddPackageAsync(standIn);
            var second = await MachineListTests.AddPackageAsync(standIn);
            var (services, _) = await standIn.SignInAsync();
            try
            {
                var shell = services.GetRequiredService<MainShellViewModel>();
                var packages = Assert.IsType<MenuDashboardViewModel>(shell.CurrentView).PackageStatus;
                await HeadlessApp.WaitUntil(() => packages.Packages.Any(p => p.Id == second));
                var dialogs = services.GetRequiredService<DialogService>();

                var showing = packages.ShowDetailCommand.ExecuteAsync(packages.Packages.First(p => p.Id == first));
                var popup = Assert.IsType<PopupDetailPackageViewModel>(dialogs.CurrentDialog);
                var window = HeadlessApp.Show(popup);
                Assert.Single(window.GetVisualDescendants().OfType<PopupDetailPackageView>());
                Assert.Equal("RTX " + first, popup.Package.Name);
                while (popup.Package.Entity.Id != second)
                    popup.NextCommand.Execute(null);

                popup.OpenDeployCommand.Execute(null);
                await HeadlessApp.WaitUntil(() => dialogs.CurrentDialog is CreateMachineDetailsDialogViewModel);
                Assert.IsType<MachineViewModel>(shell.CurrentView);
                var details = (CreateMachineDetailsDialogViewModel)dialogs.CurrentDialog!;
                Assert.Equal(second, details.Package?.Id);
                details.CancelCommand.Execute(null);
                await showing;
                window.Close();
            }
            finally
            {
                await StandIn.CloseAsync(services);
            }
        });
}
