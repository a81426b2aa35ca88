using System.Net.Http.Json;
using Avalonia.Controls;
using Avalonia.VisualTree;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App;
using SollaTro.App.Services.Dialog;
using SollaTro.App.ViewModels.DialogsCommon;
using SollaTro.App.ViewModels.Main;
using SollaTro.App.ViewModels.Main.Api;
using SollaTro.App.ViewModels.Main.Creditback;
using SollaTro.App.Views.Main.Api;
using SollaTro.App.Views.Main.Creditback;
using SollaTro.App.Services.Session;
using SollaTro.App.ViewModels.Main.ExtraService;
using SollaTro.App.Views.Main.ExtraService;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Enums.Rental.ExtraService;
using SollaTro.Tests.Shell;

namespace SollaTro.Tests.Money;

/// <summary>The creditback and developer API sections through the program's composition, against the backend stand-in.</summary>
[Collection(StandInCollection.Name)]
public sealed class ServicesTests(StandIn standIn)
{
    [Fact]
    public Task The_creditback_menu_lists_the_points_given_back_and_their_total() =>
        HeadlessApp.OnUi(async () =>
        {
            var (services, user) = await standIn.SignInAsync();
            try
            {
                (await standIn.Http.PostAsJsonAsync($"{standIn.Url}/_test/creditback", new { userName = user, amount = 3.5m, note = "gpu-01" })).EnsureSuccessStatusCode();
                var shell = services.GetRequiredService<MainShellViewModel>();
                shell.ShowTab("creditback");
                var creditback = Assert.IsType<CreditbackListViewModel>(shell.CurrentView);
                var window = HeadlessApp.Show(creditback);
                await HeadlessApp.WaitUntil(() => creditback.CreditbackHistories.Count == 1 && creditback.TotalCreditback == 3.5m);
                Assert.Equal(3.5m, creditback.CreditbackHistories[0].CashbackAmount);
                Assert.Single(window.GetVisualDescendants().OfType<CreditbackListView>());
                window.Close();
            }
            finally
            {
                await StandIn.CloseAsync(services);
            }
        });

    [Fact]
    public Task The_api_menu_enables_a_token_and_adds_and_removes_this_machines_address() =>
        HeadlessApp.OnUi(async () =>
        {
            Environment.SetEnvironmentVariable("PUBLIC_IP_URL", $"{standIn.Url}/ip");
            var (services, _) = await standIn.SignInAsync();
            try
            {
                var shell = services.GetRequiredService<MainShellViewModel>();
                shell.ShowTab("api");
                var api = Assert.IsType<MenuApiViewModel>(shell.CurrentView);
                var window = HeadlessApp.Show(api);
                await HeadlessApp.WaitUntil(() => api.CurrentIp == "127.0.0.1");
                Assert.Single(window.GetVisualDescendants().OfType<MenuApiView>());

                api.EnableApi = true;
                await HeadlessApp.WaitUntil(() => api.TokenApi.Length > 0);
                await api.AddCurrentIpCommand.ExecuteAsync(null);
                Assert.Equal(["127.0.0.1"], api.Restrictions);

                var removing = api.RemoveRestrictionCommand.ExecuteAsync("127.0.0.1");
                var dialogs = services.GetRequiredService<DialogService>();
                await HeadlessApp.WaitUntil(() => dialogs.CurrentDialog is ConfirmDialogViewModel);
                ((ConfirmDialogViewModel)dialogs.CurrentDialog!).ConfirmCommand.Execute(null);
                await removing;
                Assert.Empty(api.Restrictions);
                window.Close();
            }
            finally
            {
                Environment.SetEnvironmentVariable("PUBLIC_IP_URL", null);
                await StandIn.CloseAsync(services);
            }
        });

    [Fact]
    public Task The_extra_services_menu_lists_a_request_and_keeps_issue_reports_apart() =>
        HeadlessApp.OnUi(async () =>
        {
            var (services, _) = await standIn.SignInAsync();
            try
            {
                var manager = services.GetRequiredService<IExtraServiceManager>();
                var token = services.GetRequiredService<ISessionService>().AccessToken;
                var storage = new CommonCreateRequestRequest { AccessToken = token, Type = ExtraServiceType.EXPAND_STORAGE_THRESHOLD, StorageThreshold = 100, Note = "more room" };
                Assert.Equal(ExecutionResult.Status.Success, (await Task.Run(() => manager.CreateRequest(storage))).Result);
                var report = new CommonCreateRequestRequest { AccessToken = token, Type = ExtraServiceType.REPORT_ISSUES, Note = "slow" };
                Assert.Equal(ExecutionResult.Status.Success, (await Task.Run(() => manager.CreateRequest(report))).Result);

                var shell = services.GetRequiredService<MainShellViewModel>();
                shell.ShowTab("extraService");
                var history = Assert.IsType<MenuExtraServiceViewModel>(shell.CurrentView).History;
                var window = HeadlessApp.Show(history);
                await HeadlessApp.WaitUntil(() => history.Items.Count == 1 && !history.IsRefreshing);
                Assert.Equal((1, "more room"), (history.Items[0].Status, history.Items[0].Message));
                Assert.Single(window.GetVisualDescendants().OfType<ServiceHistoryView>());

                history.Kind = ServiceHistoryKind.Reports;
                await history.LoadAsync();
                Assert.Equal("slow", Assert.Single(history.Items).Message);
                window.Close();
            }
            finally
            {
                await StandIn.CloseAsync(services);
            }
        });
}
