/*
 * Covers the staking section through view models resolved from a signed-in session. Each test
 * seeds a staking plan with one period and a balance of 100 through the StandIn server, then
 * drives the staking view model through validation, the summary dialog, staking and unstaking.
 * `CreateStakeCommand` waits on a summary dialog shown through `DialogService`. The tests
 * therefore start the command, wait for the dialog, confirm or dismiss it, and only then await the
 * command.
 */
using System.Net.Http.Json;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Input;
using Avalonia.VisualTree;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.Localization;
using SollaTro.App.ViewModels;
using SollaTro.App.Views;
using SollaTro.App.ViewModels.Main;
using SollaTro.App.ViewModels.Main.StakingPoint;
using SollaTro.App.ViewModels.Main.StakingPoint.Dialogs;
using SollaTro.App.Views.Main.StakingPoint;
using SollaTro.Tests.Shell;

namespace SollaTro.Tests.Money;

/// <summary>The staking section through the program's composition, against the backend stand-in.</summary>
[Collection(StandInCollection.Name)]
public sealed class StakingTests(StandIn standIn)
{
    [Fact]
    public Task The_staking_menu_stakes_points_from_the_balance_after_the_summary_and_unstakes_them() =>
        HeadlessApp.OnUi(async () =>
        {
            var (services, user) = await standIn.SignInAsync();
            try
            {
                (await standIn.Http.PostAsJsonAsync($"{standIn.Url}/_test/staking",
                    new { name = "Spring", minimumAmount = 10, periods = new[] { new { numberOfMonth = 3, interestRate = 12.0 } } })).EnsureSuccessStatusCode();
                (await standIn.Http.PostAsJsonAsync($"{standIn.Url}/_test/balance", new { userName = user, balance = 100 })).EnsureSuccessStatusCode();

                var shell = services.GetRequiredService<MainShellViewModel>();
                shell.ShowTab("staking");
                var staking = Assert.IsType<StakingPointViewModel>(shell.CurrentView);
                var window = HeadlessApp.Show(staking);
                // A selected wallet option is taken as the sign that the staking data has loaded.
                await HeadlessApp.WaitUntil(() => staking.SelectedWalletOption is not null);
                Assert.Single(window.GetVisualDescendants().OfType<HistoryStakingPointView>());
                // The APR shown is the only period's 12.0 rate.
                Assert.Equal(12.0, staking.Apr);

                // Entering "50" sets `Amount` to 50, within the plan's minimum of 10 and the
                // balance of 100.
                staking.SetAmountCommand.Execute("50");
                Assert.Equal(50m, staking.Amount);
                // The agreement box is still unticked, so the command must stop at validation
                // errors without opening the summary.
                await staking.CreateStakeCommand.ExecuteAsync(null);
                Assert.True(staking.HasValidationErrors);

                staking.AgreedToStake = true;
                var staking1 = staking.CreateStakeCommand.ExecuteAsync(null);
                var dialogs = services.GetRequiredService<DialogService>();
                await HeadlessApp.WaitUntil(() => dialogs.CurrentDialog is PopupSummaryStakingPointDialogViewModel);
                var summary = (PopupSummaryStakingPointDialogViewModel)dialogs.CurrentDialog!;
                // Three months give 90 lock days, and the reward is 50 × 12% × 3/12 = 1.5.
                Assert.Equal((90, 1.5m), (summary.LockDays, summary.TotalReward));
                summary.ConfirmCommand.Execute(null);
                await staking1;
                var stake = Assert.Single(staking.StakesContent.Data);
                // The new stake keeps the amount of 50, its three-month term, and an active state.
                Assert.Equal((50m, 3, true), (stake.Amount, stake.TimeStaking, stake.IsStaking));
                // The maximum is what is left of the balance after staking 50 of 100.
                staking.SetMaxAmountCommand.Execute(null);
                Assert.Equal(50m, staking.Amount);

                await staking.StakesContent.ToUnstakeTimeCommand.ExecuteAsync(stake);
                // Unstaking keeps the row but marks it canceled.
                Assert.True(Assert.Single(staking.StakesContent.Data).IsCanceled);
                // The form follows the balance the unstake gave back: half of 100.
                await HeadlessApp.WaitUntil(() => { staking.SetAmountCommand.Execute("50"); return staking.Amount == 50m; });
                window.Close();
            }
            finally
            {
                await StandIn.CloseAsync(services);
            }
        });

    [Fact]
    public Task The_history_titles_what_its_cells_show_and_a_press_beside_the_summary_goes_back_without_staking() =>
        HeadlessApp.OnUi(async () =>
        {
            var (services, user) = await standIn.SignInAsync();
            try
            {
                (await standIn.Http.PostAsJsonAsync($"{standIn.Url}/_test/staking",
                    new { name = "Autumn", minimumAmount = 10, periods = new[] { new { numberOfMonth = 6, interestRate = 8.0 } } })).EnsureSuccessStatusCode();
                (await standIn.Http.PostAsJsonAsync($"{standIn.Url}/_test/balance", new { userName = user, balance = 100 })).EnsureSuccessStatusCode();
                // A full `MainWindow` with the view locator is used, so the press in this test
                // lands on the real window content around the dialog.
                var window = new MainWindow { DataContext = services.GetRequiredService<ShellViewModel>(), DataTemplates = { new SollaTro.App.ViewLocator() } };
                window.Show();
                var shell = services.GetRequiredService<MainShellViewModel>();
                shell.ShowTab("staking");
                var staking = Assert.IsType<StakingPointViewModel>(shell.CurrentView);
                await HeadlessApp.WaitUntil(() => staking.SelectedWalletOption is not null && window.GetVisualDescendants().OfType<HistoryStakingPointView>().Any());

                var headers = window.GetVisualDescendants().OfType<HistoryStakingPointView>().Single().GetVisualDescendants().OfType<TextBlock>()
                    .Where(t => t.Classes.Contains("historyHeaderCell")).ToDictionary(Grid.GetColumn, t => t.Text);
                var loc = LocalizationService.Instance!;
                // Columns 1, 5 and 6 must carry the localized status, end date and staked-amount
                // titles.
                Assert.Equal((loc["Common.Status"], loc["StakingPoint.EndDate"], loc["StakingPoint.Staking.Amount"]), (headers[1], headers[5], headers[6]));

                staking.SetAmountCommand.Execute("50");
                staking.AgreedToStake = true;
                var stakingTask = staking.CreateStakeCommand.ExecuteAsync(null);
                var dialogs = services.GetRequiredService<DialogService>();
                await HeadlessApp.WaitUntil(() => dialogs.CurrentDialog is PopupSummaryStakingPointDialogViewModel);
                // A press and release at (5, 5), beside the summary, must dismiss it.
                window.MouseDown(new Point(5, 5), MouseButton.Left);
                window.MouseUp(new Point(5, 5), MouseButton.Left);
                // The pending stake command is waited on until it finishes after the dismissal.
                await HeadlessApp.WaitUntil(() => stakingTask.IsCompleted);
                // The dialog must be closed, and no stake may have been created.
                Assert.Null(dialogs.CurrentDialog);
                Assert.Empty(staking.StakesContent.Data);
                window.Close();
            }
            finally
            {
                await StandIn.CloseAsync(services);
            }
        });
}
