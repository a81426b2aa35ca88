using System.Net.Http.Json;
using Avalonia.Controls;
using Avalonia.VisualTree;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App;
using SollaTro.App.ViewModels.Main;
using SollaTro.App.ViewModels.Main.Billing;
using SollaTro.App.Views.Main.Billing;
using SollaTro.Tests.Shell;

namespace SollaTro.Tests.Money;

/// <summary>The billing section through the program's composition, against the backend stand-in.</summary>
[Collection(StandInCollection.Name)]
public sealed class BillingTests(StandIn standIn)
{
    [Fact]
    public Task The_billing_menu_lists_a_charge_with_its_totals_and_opens_its_invoice() =>
        HeadlessApp.OnUi(async () =>
        {
            var (services, user) = await standIn.SignInAsync();
            try
            {
                var added = await standIn.Http.PostAsJsonAsync($"{standIn.Url}/_test/billing",
                    new { userName = user, code = "B-TEST-1", machineName = "gpu-01", amount = 12.5m, bonus = 2m, hours = 2 });
                added.EnsureSuccessStatusCode();

                var shell = services.GetRequiredService<MainShellViewModel>();
                shell.ShowTab("billing");
                var billing = Assert.IsType<MenuBillingListViewModel>(shell.CurrentView);
                await HeadlessApp.WaitUntil(() => billing.BillingHistories.Count == 1 && billing.TotalSpent > 0);
                var row = billing.BillingHistories[0];
                Assert.Equal(("B-TEST-1", "gpu-01", 12.5m, 2m), (row.Code, row.GetMachineName, row.TalbemexPointCharged, row.BonusPointCharged));
                Assert.Equal((1, 12.5, 2.0), (billing.TotalCount, billing.TotalSpent, billing.TotalBonus));

                var window = HeadlessApp.Show(billing);
                await HeadlessApp.WaitUntil(() => window.GetVisualDescendants().OfType<BillingHistoryRowView>().Any());

                await billing.OpenBillingDetailCommand.ExecuteAsync(row);
                Assert.True(billing.IsInvoiceVisible);
                Assert.Contains("B-TEST-1", billing.InvoiceHtml);
                billing.CloseInvoiceCommand.Execute(null);
                Assert.False(billing.IsInvoiceVisible);
                window.Close();
            }
            finally
            {
                await StandIn.CloseAsync(services);
            }
        });
}

/// <summary>Invoice export: the invoice HTML becomes a PDF through the tools the service finds (wkhtmltopdf here).</summary>
public sealed class InvoiceExportTests
{
    [Fact]
    public async Task The_invoice_html_converts_to_a_pdf()
    {
        var pdf = await new SollaTro.App.Services.InvoiceExport.InvoiceExportService()
            .ConvertToPdfAsync("<html><head></head><body><h1>Invoice B-1</h1></body></html>");
        Assert.NotNull(pdf);
        Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(pdf, 0, 4));
    }
}
