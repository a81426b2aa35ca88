/*
 * Exercises the creditback, developer API and extra-service sections through view models resolved
 * from a signed-in session. Data is seeded in two ways: through the StandIn server's `_test`
 * endpoints, or directly through `IExtraServiceManager` with the session's access token. The view
 * models are then shown in headless windows and checked both as data and as rendered controls,
 * including bound buttons and combo boxes. Each test closes the session's services in finally. The
 * API test also clears `PUBLIC_IP_URL` there, because environment variables are process-wide and
 * would otherwise reach later tests.
 */
using System.Net.Http.Json;
using Avalonia.Controls;
using Avalonia.VisualTree;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.Localization;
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
            // The user name is the account the seeded creditback entries are booked to.
            var (services, user) = await standIn.SignInAsync();
            try
            {
                (await standIn.Http.PostAsJsonAsync($"{standIn.Url}/_test/creditback", new { userName = user, amount = 3.5m, note = "gpu-01" })).EnsureSuccessStatusCode();
                // The "creditback" tab key must make the shell's current view a
                // `CreditbackListViewModel`.
                var shell = services.GetRequiredService<MainShellViewModel>();
                shell.ShowTab("creditback");
                var creditback = Assert.IsType<CreditbackListViewModel>(shell.CurrentView);
                var window = HeadlessApp.Show(creditback);
                // Both the single row and the total must equal the seeded 3.5, so the test waits
                // until the list and the sum have both loaded.
                await HeadlessApp.WaitUntil(() => creditback.CreditbackHistories.Count == 1 && creditback.TotalCreditback == 3.5m);
                Assert.Equal(3.5m, creditback.CreditbackHistories[0].CashbackAmount);
                // Exactly one `CreditbackListView` shows that the view locator rendered this view
                // model once.
                Assert.Single(window.GetVisualDescendants().OfType<CreditbackListView>());
                window.Close();
            }
            finally
            {
                await StandIn.CloseAsync(services);
            }
        });

    [Fact]
    public Task The_creditback_history_shows_the_page_the_pager_asks_for() =>
        HeadlessApp.OnUi(async () =>
        {
            var (services, user) = await standIn.SignInAsync();
            try
            {
                // Seeds three entries with amounts 1, 2 and 3.
                foreach (var amount in new[] { 1m, 2m, 3m })
                    (await standIn.Http.PostAsJsonAsync($"{standIn.Url}/_test/creditback", new { userName = user, amount, note = "gpu" })).EnsureSuccessStatusCode();
                var creditback = services.GetRequiredService<CreditbackListViewModel>();
                creditback.OnTabActivated();
                // With the default page size all three rows fit on one page; the test also waits
                // for `IsLoading` to clear before changing the pager.
                await HeadlessApp.WaitUntil(() => creditback.CreditbackHistories.Count == 3 && !creditback.IsLoading);

                // Setting `PageSize` to 2 reloads the page without any explicit call, and three
                // records at two per page give two pages.
                creditback.Paging.PageSize = 2;
                await HeadlessApp.WaitUntil(() => creditback.CreditbackHistories.Count == 2 && !creditback.IsLoading);
                Assert.Equal((3, 2), (creditback.Paging.TotalRecords, creditback.Paging.TotalPages));
                // Moving to the next page leaves a single row, and the assertion expects its
                // amount to be 1, the first entry seeded.
                await creditback.Paging.NextCommand.ExecuteAsync(null);
                await HeadlessApp.WaitUntil(() => creditback.CreditbackHistories.Count == 1 && !creditback.IsLoading);
                Assert.Equal(1m, creditback.CreditbackHistories[0].CashbackAmount);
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
            // Points the public-IP lookup at the server's /ip endpoint, which the test expects to
            // report 127.0.0.1. It is set before signing in, so it is in place before any service
            // is resolved.
            Environment.SetEnvironmentVariable("PUBLIC_IP_URL", $"{standIn.Url}/ip");
            var (services, _) = await standIn.SignInAsync();
            try
            {
                var shell = services.GetRequiredService<MainShellViewModel>();
                shell.ShowTab("api");
                var api = Assert.IsType<MenuApiViewModel>(shell.CurrentView);
                var window = HeadlessApp.Show(api);
                // The current IP is looked up asynchronously once the view is shown, so the test
                // waits for the expected address.
                await HeadlessApp.WaitUntil(() => api.CurrentIp == "127.0.0.1");
                Assert.Single(window.GetVisualDescendants().OfType<MenuApiView>());

                // Turning the API on must produce a non-empty token.
                api.EnableApi = true;
                await HeadlessApp.WaitUntil(() => api.TokenApi.Length > 0);
                // `Single` fails unless exactly one text block shows the localized "domain not
                // set" message.
                var noDomain = window.GetVisualDescendants().OfType<TextBlock>().Single(t => t.Text == LocalizationService.Instance!.ApiDomainNotSet);
                // With no address restrictions yet, the "not set" message must be visible.
                Assert.True(noDomain.IsEffectivelyVisible);
                Assert.Contains(window.GetVisualDescendants().OfType<TextBlock>(), t => t.Text == "127.0.0.1" && t.IsEffectivelyVisible);
                // Finds the button bound to `AddCurrentIpCommand` and runs its command as a click
                // would, which tests the binding as well as the command.
                var addMine = window.GetVisualDescendants().OfType<Button>().Single(b => ReferenceEquals(b.Command, api.AddCurrentIpCommand));
                addMine.Command!.Execute(null);
                await HeadlessApp.WaitUntil(() => api.Restrictions.Count == 1);
                Assert.Equal(["127.0.0.1"], api.Restrictions);
                // Once an address is restricted, the "not set" message hides.
                Assert.False(noDomain.IsEffectivelyVisible);

                // Removal waits for a confirmation dialog, so the command is started without
                // awaiting. The test waits for `ConfirmDialogViewModel`, confirms it, and only
                // then awaits the removal.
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
                // Clears the override so later tests look up the IP normally.
                Environment.SetEnvironmentVariable("PUBLIC_IP_URL", null);
                await StandIn.CloseAsync(services);
            }
        });

    [Fact]
    public Task The_extra_services_sort_and_page_size_boxes_set_the_order_and_the_page_size() =>
        HeadlessApp.OnUi(async () =>
        {
            var (services, _) = await standIn.SignInAsync();
            try
            {
                // Requests are created directly through the manager with the session's token.
                // `Task.Run` keeps these calls off the UI thread that the test is running on.
                var manager = services.GetRequiredService<IExtraServiceManager>();
                var token = services.GetRequiredService<ISessionService>().AccessToken;
                foreach (var (type, note) in new[] { (ExtraServiceType.EXPAND_STORAGE_THRESHOLD, "first"), (ExtraServiceType.EXPAND_IMAGE_THRESHOLD, "second") })
                    Assert.Equal(ExecutionResult.Status.Success, (await Task.Run(() => manager.CreateRequest(new CommonCreateRequestRequest { AccessToken = token, Type = type, StorageThreshold = 100, ImageThreshold = 100, Note = note }))).Result);

                var history = services.GetRequiredService<ServiceHistoryViewModel>();
                var window = HeadlessApp.Show(history);
                history.OnTabActivated();
                // The history is shown and activated by hand; in its default order the later
                // request, "second", comes first.
                await HeadlessApp.WaitUntil(() => history.Items.Count == 2 && !history.IsRefreshing);
                Assert.Equal("second", history.Items[0].Message);

                var boxes = window.GetVisualDescendants().OfType<ComboBox>().ToList();
                // The sort box is found by its `ItemsSource` being `SortOptions`; choosing index 1
                // must put "first" at the top after a refresh.
                boxes.Single(b => ReferenceEquals(b.ItemsSource, history.SortOptions)).SelectedIndex = 1;
                await HeadlessApp.WaitUntil(() => history.Items.Count == 2 && history.Items[0].Message == "first" && !history.IsRefreshing);
                // Choosing index 1 in the page-size box must set the pager to 50 rows.
                boxes.Single(b => ReferenceEquals(b.ItemsSource, history.PageSizes)).SelectedIndex = 1;
                Assert.Equal(50, history.Paging.PageSize);
                window.Close();
            }
            finally
            {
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
                // Creates one storage request and, below, one issue report, so the test can check
                // that the two kinds are listed separately.
                Assert.Equal(ExecutionResult.Status.Success, (await Task.Run(() => manager.CreateRequest(storage))).Result);
                var report = new CommonCreateRequestRequest { AccessToken = token, Type = ExtraServiceType.REPORT_ISSUES, Note = "slow" };
                Assert.Equal(ExecutionResult.Status.Success, (await Task.Run(() => manager.CreateRequest(report))).Result);

                var shell = services.GetRequiredService<MainShellViewModel>();
                shell.ShowTab("extraService");
                var history = Assert.IsType<MenuExtraServiceViewModel>(shell.CurrentView).History;
                var window = HeadlessApp.Show(history);
                // The default listing shows only the storage request, not the report.
                await HeadlessApp.WaitUntil(() => history.Items.Count == 1 && !history.IsRefreshing);
                // The listed request has status 1 and keeps its note as the message.
                Assert.Equal((1, "more room"), (history.Items[0].Status, history.Items[0].Message));
                Assert.Single(window.GetVisualDescendants().OfType<ServiceHistoryView>());

                // The pager counts one record, so the report is left out of the totals as well.
                Assert.Equal(1, history.Paging.TotalRecords);

                // Switching `Kind` to reports and reloading explicitly must list only the issue
                // report.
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
