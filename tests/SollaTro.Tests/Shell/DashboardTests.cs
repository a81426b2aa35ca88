/*
 * Checks the dashboard a user sees after signing in. All state is pushed into the StandIn backend
 * through its test-only endpoints and read back through the dashboard's child view models. One
 * test follows the balance and a billing charge from an empty start. Another checks that a seeded
 * banner and package appear and that the banner leads to the recharge menu. The last checks that
 * the earn-more link opens the promotion section on its promotion tab. Each test signs in its own
 * fresh user and closes its services at the end.
 */
using System.Net.Http.Json;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.ViewModels.Main;
using SollaTro.App.ViewModels.Main.Dashboard;
using SollaTro.App.ViewModels.Main.Promotion;

using static SollaTro.Tests.HeadlessApp;

namespace SollaTro.Tests.Shell;

/// <summary>The dashboard a user lands on after sign-in, through App.BuildServices against the stand-in.</summary>
[Collection(StandInCollection.Name)]
public sealed class DashboardTests(StandIn standIn)
{
    /// <summary>
    /// The banner image, given inline as a data URI so the dashboard can load it without a separate
    /// image host.
    /// </summary>
    private const string Pixel = "data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==";

    [Fact]
    public Task Sign_in_lands_on_an_empty_dashboard_whose_balance_follows_the_server_and_that_shows_charges_on_the_next_visit() => OnUi(async () =>
    {
        var (services, user) = await standIn.SignInAsync();
        var dashboard = Assert.IsType<MenuDashboardViewModel>(services.GetRequiredService<MainShellViewModel>().CurrentView);
        Assert.Equal(user, dashboard.Welcome.UserName);
        // A brand-new user has no usage history and no balance chart data before anything is
        // seeded.
        await WaitUntil(() => dashboard.History.IsEmptyList);
        Assert.True(dashboard.BalanceStatisticsChart.IsEmpty);

        (await standIn.Http.PostAsJsonAsync($"{standIn.Url}/_test/balance", new { userName = user, balance = 25.5 })).EnsureSuccessStatusCode();
        // The balance is set on the server after the dashboard has loaded, and the chart picks up
        // 25.5 without any navigation.
        await WaitUntil(() => dashboard.BalanceStatisticsChart.Balance == 25.5);
        (await standIn.Http.PostAsJsonAsync($"{standIn.Url}/_test/billing", new { userName = user, machineName = "m1", packageName = "RTX", amount = 3, bonus = 1, hours = 2 })).EnsureSuccessStatusCode();
        // Leaving for billing and coming back makes the dashboard load again, which is how the
        // charge appears on the next visit.
        services.GetRequiredService<IMainNavigator>().ShowTab("billing");
        services.GetRequiredService<IMainNavigator>().ShowTab("dashboard");

        // The seeded charge of amount 3 shows as RenderSpent 3, while the balance stays at 25.5.
        await WaitUntil(() => dashboard.BalanceStatisticsChart.Balance == 25.5 && dashboard.BalanceStatisticsChart.RenderSpent == 3);
        Assert.True(dashboard.BalanceStatisticsChart.HasSlices);
        await WaitUntil(() => dashboard.History.HistoryUseList.Count == 1);
        var row = dashboard.History.HistoryUseList[0];
        // The package description joins the machine name and the package name with a middle dot,
        // here m1 and RTX.
        Assert.Equal(("m1", "m1 · RTX", SollaTro.Core.Enums.Rental.ServiceType.DORVONEX), (row.MachineName, row.PackageDescription, row.ServiceType));
        // The seeded bonus of 1 is counted in the statistics' bonus total.
        await WaitUntil(() => dashboard.StatisticInfo.TotalBonusBalanceCharge == 1);
        await StandIn.CloseAsync(services);
    });

    [Fact]
    public Task A_banner_and_a_package_the_server_offers_show_and_the_banner_opens_recharge() => OnUi(async () =>
    {
        (await standIn.Http.PostAsJsonAsync($"{standIn.Url}/_test/dashboard-banners", new { title = "Offer", imageUrl = Pixel })).EnsureSuccessStatusCode();
        (await standIn.Http.PostAsJsonAsync($"{standIn.Url}/_test/packages", new { id = "pkg-dash", name = "RTX test", gpuCode = "RTX" })).EnsureSuccessStatusCode();
        // The banner and the package are seeded before sign-in, so the dashboard's first load
        // already finds them.
        var (services, _) = await standIn.SignInAsync();
        var shell = services.GetRequiredService<MainShellViewModel>();
        var dashboard = Assert.IsType<MenuDashboardViewModel>(shell.CurrentView);

        // The banner may load as either an animated or a static image, and either one counts as
        // loaded.
        await WaitUntil(() => dashboard.Banner.GifImage is not null || dashboard.Banner.StaticImage is not null);
        await WaitUntil(() => dashboard.PackageStatus.Packages.Any(p => p.Name == "RTX test"));
        dashboard.Banner.ClickBannerCommand.Execute(null);

        Assert.Equal("recharge", shell.ActiveMenuKey);
        await StandIn.CloseAsync(services);
    });

    [Fact]
    public Task Earn_more_opens_the_promotion_section_on_its_promotion_tab() => OnUi(async () =>
    {
        var (services, _) = await standIn.SignInAsync();
        var shell = services.GetRequiredService<MainShellViewModel>();
        var dashboard = Assert.IsType<MenuDashboardViewModel>(shell.CurrentView);
        var promotion = services.GetRequiredService<MenuPromotionViewModel>();
        // The section is first set to another tab, so the assertion below proves that the command
        // switches the tab rather than relying on a default.
        promotion.SelectedTab = PromotionTab.Affiliate;

        dashboard.EarnMorePoint.GoToEarnMorePointsCommand.Execute(null);

        Assert.Equal("promotion", shell.ActiveMenuKey);
        // The shell shows the very instance the container hands out, so the tab set on it above is
        // the one being checked.
        Assert.Same(promotion, shell.CurrentView);
        Assert.Equal(PromotionTab.Promotion, promotion.SelectedTab);
        await StandIn.CloseAsync(services);
    });
}
