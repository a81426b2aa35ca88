/*
 * Drives the recharge section's view models on the UI thread through the headless app, using
 * services resolved from a session that `StandIn.SignInAsync` signs in. Each test acts on the
 * gateway, history, affiliate or coupon view model the way the UI would. It then changes backend
 * state through the server's `_test` endpoints, such as marking a payment paid or creating a
 * coupon, and checks that the view models reflect it. Every test closes the session's services in
 * a finally block, so a failed assertion still releases them.
 */
using System.Net.Http.Json;
using Avalonia.Controls;
using Avalonia.VisualTree;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App;
using SollaTro.App.Services.Localization;
using SollaTro.App.ViewModels.Main;
using SollaTro.App.ViewModels.Main.Recharge;
using SollaTro.App.Views.Main.Recharge;
using SollaTro.Tests.Shell;

namespace SollaTro.Tests.Money;

/// <summary>The recharge section and coupons through the program's composition, against the backend stand-in.</summary>
[Collection(StandInCollection.Name)]
public sealed class RechargeTests(StandIn standIn)
{
    [Fact]
    public Task A_recharge_opens_an_unpaid_payment_that_gets_an_invoice_only_once_paid() =>
        HeadlessApp.OnUi(async () =>
        {
            // The returned user name is sent later as `userName` when the test marks the payment
            // paid on the server.
            var (services, user) = await standIn.SignInAsync();
            try
            {
                var shell = services.GetRequiredService<MainShellViewModel>();
                shell.ShowTab("recharge");
                var recharge = Assert.IsType<MenuRechargeViewModel>(shell.CurrentView);
                var window = HeadlessApp.Show(recharge);
                // Waiting for a `PaymentGatewayView` in the visual tree confirms that the view
                // locator built the gateway's view inside the shown recharge view.
                await HeadlessApp.WaitUntil(() => window.GetVisualDescendants().OfType<PaymentGatewayView>().Any());

                var gateway = recharge.PaymentGateway;
                // The test waits for a positive `Maximum` before entering an amount, so the
                // gateway's limits are in place first.
                await HeadlessApp.WaitUntil(() => gateway.Maximum > 0);
                // 20 lies inside the limits, unlike the "1" that the out-of-range test expects to
                // be refused.
                gateway.Amount = "20";
                await gateway.RechargeAsync();
                // A pay URL is only set once the server has created a payment for the amount.
                Assert.NotNull(gateway.PayUrl);

                recharge.SelectedTabIndex = (int)RechargeTab.History;
                var history = recharge.History;
                // Selecting the history tab starts the history loading, and the test waits for the
                // single payment just created.
                await HeadlessApp.WaitUntil(() => history.Transactions.Count == 1);
                var row = history.Transactions[0];
                // An unpaid payment shows status 3, is pending and payable, cannot export an
                // invoice yet, and carries the entered amount of 20.
                Assert.Equal((3, true, true, false, 20m), (row.Status, row.IsPending, row.CanPay, row.CanExportInvoice, row.Amount));
                Assert.Equal(gateway.PayUrl, row.PayUrl);
                await history.ViewDetailCommand.ExecuteAsync(row);
                // Viewing the detail of an unpaid payment leaves `InvoiceHtml` null, because there
                // is no invoice to show.
                Assert.Null(history.InvoiceHtml);
                // Closes the detail so the second look, after payment, starts from a closed
                // invoice.
                history.CloseInvoiceCommand.Execute(null);

                (await standIn.Http.PostAsJsonAsync($"{standIn.Url}/_test/payments/paid", new { userName = user, code = row.TransactionId })).EnsureSuccessStatusCode();
                // The paid mark was made on the server rather than through the view model, so the
                // history is reloaded explicitly.
                await history.LoadHistoryAsync();
                row = history.Transactions[0];
                // Once paid, the row has status 1, can no longer be paid, can export an invoice,
                // and credits 20 actual points for the amount of 20.
                Assert.Equal((1, false, true, 20m), (row.Status, row.CanPay, row.CanExportInvoice, row.ActualPoints));
                await history.ViewDetailCommand.ExecuteAsync(row);
                // The invoice produced for the paid row names its transaction id.
                Assert.Contains(row.TransactionId!, history.InvoiceHtml);
                window.Close();
            }
            finally
            {
                // Runs whether or not an assertion failed, so the signed-in services are always
                // closed.
                await StandIn.CloseAsync(services);
            }
        });

    [Fact]
    public Task The_history_titles_its_columns_counts_a_pending_payment_down_and_shows_it_paid_when_the_server_says_so() =>
        HeadlessApp.OnUi(async () =>
        {
            var (services, user) = await standIn.SignInAsync();
            try
            {
                var recharge = services.GetRequiredService<MenuRechargeViewModel>();
                var window = HeadlessApp.Show(recharge);
                // The view model is resolved directly rather than through `ShowTab`, so the test
                // activates the tab itself to start loading the gateway.
                recharge.OnTabActivated();
                await HeadlessApp.WaitUntil(() => recharge.PaymentGateway.Maximum > 0);
                recharge.PaymentGateway.Amount = "20";
                await recharge.PaymentGateway.RechargeAsync();
                recharge.SelectedTabIndex = (int)RechargeTab.History;
                var history = recharge.History;
                await HeadlessApp.WaitUntil(() => history.Transactions.Count == 1);
                var row = history.Transactions[0];

                await HeadlessApp.WaitUntil(() => window.GetVisualDescendants().OfType<TextBlock>().Any(t => t.Classes.Contains("historyHeaderCell")));
                // Header cells are keyed by their grid column; `ToDictionary` throws if two header
                // cells share a column.
                var headers = window.GetVisualDescendants().OfType<TextBlock>().Where(t => t.Classes.Contains("historyHeaderCell")).ToDictionary(Grid.GetColumn, t => t.Text);
                // Column 1 must carry the localized status title and column 6 the localized time
                // title.
                Assert.Equal((LocalizationService.Instance!.Status, LocalizationService.Instance.Time), (headers[1], headers[6]));

                var remaining = row.RemainingTime;
                // The remaining time must change within five seconds, which shows that the
                // countdown of a pending payment ticks on its own.
                await HeadlessApp.WaitUntil(() => row.RemainingTime != remaining, TimeSpan.FromSeconds(5));

                (await standIn.Http.PostAsJsonAsync($"{standIn.Url}/_test/payments/paid", new { userName = user, code = row.TransactionId })).EnsureSuccessStatusCode();
                // There is no manual reload here, so the history must notice the paid status by
                // itself while the payment is pending.
                await HeadlessApp.WaitUntil(() => history.Transactions.Count == 1 && history.Transactions[0].Status == 1);
                window.Close();
            }
            finally
            {
                await StandIn.CloseAsync(services);
            }
        });

    [Fact]
    public Task The_affiliate_tab_shows_the_users_referral_id_as_the_link() =>
        HeadlessApp.OnUi(async () =>
        {
            var (services, user) = await standIn.SignInAsync();
            try
            {
                var recharge = services.GetRequiredService<MenuRechargeViewModel>();
                // Selecting the affiliate tab alone is expected to load the affiliate data, and
                // the link shown equals the signed-in user name.
                recharge.SelectedTabIndex = (int)RechargeTab.Affiliate;
                await HeadlessApp.WaitUntil(() => recharge.Affiliate.AffiliateLink == user);
                Assert.True(recharge.Affiliate.CopyAffiliateLinkCommand.CanExecute(null));
            }
            finally
            {
                await StandIn.CloseAsync(services);
            }
        });

    [Fact]
    public Task An_amount_outside_the_gateway_limits_creates_no_payment() =>
        HeadlessApp.OnUi(async () =>
        {
            var (services, _) = await standIn.SignInAsync();
            try
            {
                var recharge = services.GetRequiredService<MenuRechargeViewModel>();
                recharge.OnTabActivated();
                await HeadlessApp.WaitUntil(() => recharge.PaymentGateway.Maximum > 0);
                // "1" is below the gateway's limits, so no payment may be created: the pay URL
                // stays null, an error message appears, and the reloaded history is empty.
                recharge.PaymentGateway.Amount = "1";
                await recharge.PaymentGateway.RechargeAsync();
                Assert.Null(recharge.PaymentGateway.PayUrl);
                Assert.NotNull(recharge.PaymentGateway.ErrorMessage);
                await recharge.History.LoadHistoryAsync();
                Assert.Empty(recharge.History.Transactions);
            }
            finally
            {
                await StandIn.CloseAsync(services);
            }
        });

    [Fact]
    public Task A_coupon_is_applied_once_and_an_unknown_or_used_one_is_refused() =>
        HeadlessApp.OnUi(async () =>
        {
            var (services, _) = await standIn.SignInAsync();
            try
            {
                var coupon = services.GetRequiredService<CouponViewModel>();
                // The code is "C" plus eight hex characters of a new GUID, so runs that share the
                // same server never reuse a coupon.
                var code = "C" + Guid.NewGuid().ToString("N")[..8];
                coupon.CouponCode = code;
                // The code does not exist on the server yet, so redeeming it fails.
                Assert.False(await coupon.RedeemAsync());

                (await standIn.Http.PostAsJsonAsync($"{standIn.Url}/_test/coupons", new { code, points = 15 })).EnsureSuccessStatusCode();
                // After the server has created the coupon worth 15 points, the same code redeems
                // successfully.
                Assert.True(await coupon.RedeemAsync());
                var row = Assert.Single(coupon.Transactions);
                // The single transaction records the coupon code as its description and 15 as the
                // coin amount.
                Assert.Equal((code, 15m), (row.Description, row.CoinAmount));

                // The same code is entered again, and the second redemption must be refused
                // because the coupon is already used.
                coupon.CouponCode = code;
                Assert.False(await coupon.RedeemAsync());
            }
            finally
            {
                await StandIn.CloseAsync(services);
            }
        });
}
