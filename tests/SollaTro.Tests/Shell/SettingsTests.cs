/*
 * Exercises the settings dialog and its tabs against the StandIn backend, each time through the
 * program's own service composition. The longest test opens the dialog from the header on a
 * session whose transfer data page has a live sync engine. It changes the language and the upload
 * limit, then proves the limit reaches the engine by timing an upload. Other tests cover the
 * account profile edit, the autostart entry, the notification and invoice tabs saved on the
 * server, and a two-factor setup code that must not outlive a sign-out. Tests that change
 * persisted settings put the old values back, because a new SettingsService reads back what was
 * saved.
 */
using System.Diagnostics;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.VisualTree;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.Services.Autostart;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Navigation;
using SollaTro.App.Services.Settings;
using SollaTro.App.Services.WindowChrome;
using SollaTro.App.ViewModels.DialogsCommon;
using SollaTro.App.ViewModels.Main;
using SollaTro.App.ViewModels.Main.Settings;
using SollaTro.App.ViewModels.Starter;
using SollaTro.Core.Enums.Tasks;
using SollaTro.Core.Realtime;
using SollaTro.Tests.Sync;
using SollaTro.Tests.Transfer;

namespace SollaTro.Tests.Shell;

/// <summary>
/// The settings dialog through the program's own composition, opened from the header of a session
/// signed in against the backend stand-in.
/// </summary>
[Collection(StandInCollection.Name)]
public sealed class SettingsTests(StandIn standIn)
{
    [Fact]
    public Task The_header_opens_settings_on_the_account_profile_and_General_sets_the_language_and_the_live_engine_s_limit() =>
        HeadlessApp.OnUi(async () =>
        {
            // The sync hosts' account, whose Transfer data page has the engine live.
            var (services, page) = await new TransferDataTests(standIn).OpenAsync();
            // The account the transfer page signed in, which the account tab's profile must match.
            var user = SyncHosts.User;
            var settings = services.GetRequiredService<ISettingsService>();
            var loc = services.GetRequiredService<LocalizationService>();
            // The language and bandwidth settings are captured before anything changes, so the
            // finally block can restore and save them.
            var (language, chosen) = (settings.Current.Language, settings.Current.LanguageChosenByUser);
            var (limit, upload) = (settings.Current.LimitBandwidth, settings.Current.UploadLimit);
            try
            {
                services.GetRequiredService<MainHeaderViewModel>().OpenSettingsCommand.Execute(null);
                var dialogs = services.GetRequiredService<DialogService>();
                // The dialog appears only after an asynchronous preparation, so the loop polls
                // every 50 ms for up to 200 tries, about 10 s, before the type assertion.
                for (var i = 0; i < 200 && dialogs.CurrentDialog is not SettingsContainerViewModel; i++)
                    await Task.Delay(50);
                var container = Assert.IsType<SettingsContainerViewModel>(dialogs.CurrentDialog);
                // PrepareAsync shows the dialog only once the account tab holds the profile from auth/me.
                Assert.True(container.IsAccountTab);
                Assert.Equal(user, container.Account.Profile?.Username);

                container.SelectTabCommand.Execute("General");
                // Picks a language other than the current one so the change is always observable:
                // de, unless de is already set, then fr.
                var target = language == "de" ? "fr" : "de";
                container.General.SelectedLanguageCode = target;

                Assert.Equal(target, loc.CurrentCulture);
                Assert.Equal(target, container.General.SelectedLanguageCode);
                // A fresh SettingsService reads the persisted settings, proving the choice was
                // saved and not only held in memory.
                var saved = new SettingsService().Current;
                Assert.Equal(target, saved.Language);
                Assert.True(saved.LanguageChosenByUser);

                // The limit reaches the live engine in the unit shown: 4 KB at 1 KB/s take 4 s,
                // where the unlimited engine would upload them at once.
                Assert.Equal("KB/s", loc.BandwidthUnitText);
                // The limit is set and the dialog is then cancelled; the slow upload below shows
                // the limit is in force anyway, so Cancel does not take it back.
                container.General.LimitBandwidth = true;
                container.General.UploadLimit = 1;
                container.CancelCommand.Execute(null);
                Assert.Null(dialogs.CurrentDialog);
                // A short random name keeps repeated runs from colliding in the shared temporary
                // directory.
                var file = Path.Combine(SyncHosts.TempDir(), "t-" + Guid.NewGuid().ToString("N")[..8] + ".bin");
                File.WriteAllBytes(file, new byte[4 * 1024]);
                var watch = Stopwatch.StartNew();
                await page.Explorer.HandleFilesDroppedAsync([file]);
                var task = Assert.Single(page.Tasks.Tasks);
                // The upload gets up to 30 s, well past the roughly 4 s that 4 KB need at 1 KB/s.
                await HeadlessApp.WaitUntil(() => task.Status == StatusTaskEnum.COMPLETED, TimeSpan.FromSeconds(30));
                // The threshold is 3 s rather than 4 to leave slack for timing; an unlimited
                // upload finishes far below it.
                Assert.True(watch.Elapsed > TimeSpan.FromSeconds(3), $"uploaded in {watch.Elapsed}");
                // The listing is refreshed so the uploaded file is among the explorer items before
                // it is deleted.
                await page.RefreshAsync();
                // Deleting waits on a confirmation dialog, so the task is started first, the
                // dialog confirmed, and only then awaited; awaiting first would wait on a dialog
                // nobody confirms.
                var delete = page.Explorer.DeleteItemsAsync([page.Explorer.Items.Single(i => i.Name == Path.GetFileName(file))]);
                Assert.IsType<ConfirmDialogViewModel>(dialogs.CurrentDialog).ConfirmCommand.Execute(null);
                await delete;
            }
            finally
            {
                // Restoring the culture and the saved settings keeps later tests, which read the
                // same persisted settings, from starting in another language or with a bandwidth
                // limit.
                loc.SetCulture(language);
                settings.Current.Language = language;
                settings.Current.LanguageChosenByUser = chosen;
                (settings.Current.LimitBandwidth, settings.Current.UploadLimit) = (limit, upload);
                settings.Save();
                await StandIn.CloseAsync(services);
            }
        });

    [Fact]
    public Task The_account_tab_shows_the_registration_date_and_saves_the_full_name_a_nickname_leaves_alone() =>
        HeadlessApp.OnUi(async () =>
        {
            var (services, _) = await standIn.SignInAsync();
            var account = services.GetRequiredService<AccountSettingsViewModel>();
            await account.LoadAsync();
            // The user was registered moments ago, so its registration date, shown in MM/dd/yyyy
            // form, equals today's UTC date.
            Assert.Equal(DateTime.UtcNow.ToString("MM/dd/yyyy"), account.Profile!.RegisterAtShow);

            var window = HeadlessApp.Show(account);
            account.EditProfileCommand.Execute(null);
            // Finds an edit box by the label text that sits beside it in the same Grid row, using
            // the localized label so the lookup follows the current language.
            TextBox Box(string label) => window.GetVisualDescendants().OfType<TextBox>().Single(box =>
                box.Parent is Grid row && row.Children.OfType<TextBlock>().Any(text => text.Text == label));
            Box(LocalizationService.Instance!.FullName).Text = "Thomas Anderson";
            Box(LocalizationService.Instance!.Nickname).Text = "Neo";
            await account.SaveSettingsCommand.ExecuteAsync(null);

            Assert.False(account.IsEditMode);
            Assert.Equal("Thomas Anderson", account.Profile!.FullName);
            window.Close();
            await StandIn.CloseAsync(services);
        });

    [Fact]
    public Task Start_with_system_writes_and_removes_the_autostart_entry() =>
        HeadlessApp.OnUi(() =>
        {
            // No sign-in is needed here: the test only uses the local composition, the autostart
            // entry and the local settings.
            var services = global::SollaTro.App.App.BuildServices(new WindowChromeService());
            var general = services.GetRequiredService<GeneralSettingsViewModel>();

            general.StartWithSystem = true;
            // The entry's Exec line launches the running executable, quoted, as given by
            // Environment.ProcessPath.
            Assert.Contains($"Exec=\"{Environment.ProcessPath}\"", File.ReadAllLines(LinuxAutostartService.EntryPath));
            // The persisted StartupWithWindows flag follows the toggle, read back through a fresh
            // SettingsService.
            Assert.True(new SettingsService().Current.StartupWithWindows);

            general.StartWithSystem = false;
            // Turning the option off deletes the entry file itself.
            Assert.False(File.Exists(LinuxAutostartService.EntryPath));
            Assert.False(new SettingsService().Current.StartupWithWindows);
            return Task.CompletedTask;
        });

    [Fact]
    public Task The_notifications_tab_saves_the_bell_options_on_the_server() =>
        HeadlessApp.OnUi(async () =>
        {
            var (services, _) = await standIn.SignInAsync();
            var container = services.GetRequiredService<SettingsContainerViewModel>();
            var tab = container.Notifications;
            container.Open(SettingsTab.Notifications);
            // Opening the tab loads it from the server, and IsBusy turning false marks the end of
            // the load; a new user starts with Push on and Promotion off.
            await HeadlessApp.WaitUntil(() => !tab.IsBusy);
            Assert.True(tab.Settings.Push);
            Assert.False(tab.Settings.Promotion);

            tab.Settings.Push = false;
            tab.Settings.Promotion = true;
            await tab.SaveCommand.ExecuteAsync(null);

            // Reopening the tab reads the options back from the server.
            tab.Settings = new();
            container.Open(SettingsTab.Notifications);
            await HeadlessApp.WaitUntil(() => !tab.IsBusy);
            Assert.False(tab.Settings.Push);
            Assert.True(tab.Settings.Promotion);
            // Email was never touched, so its server value of true is still there.
            Assert.True(tab.Settings.Email);
            await StandIn.CloseAsync(services);
        });

    [Fact]
    public Task A_setup_code_that_arrives_after_sign_out_is_not_kept_for_the_next_session() =>
        HeadlessApp.OnUi(async () =>
        {
            var (services, _) = await standIn.SignInAsync();
            var tab = services.GetRequiredService<SecuritySettingsViewModel>();
            // Already disconnected, so the sign-out below runs to its end before the reply is read.
            await services.GetRequiredService<IRealtimeService>().DisconnectAsync();
            tab.Enable2Fa = true;
            // The request is started but not awaited, so the sign-out runs while the setup code is
            // still being fetched.
            var fetch = tab.SwitchTwoFactorCommand.ExecuteAsync(null);
            await services.GetRequiredService<MainShellViewModel>().SignOutAsync(skipConfirm: true);
            await fetch;
            // The reply that lands after sign-out is dropped, so the setup code stays empty and no
            // barcode image is kept.
            Assert.Equal(string.Empty, tab.SetupCode);
            Assert.Null(tab.BarcodeImageBytes);
            await StandIn.CloseAsync(services);
        });

    [Fact]
    public Task The_invoice_tab_saves_business_details_on_the_server() =>
        HeadlessApp.OnUi(async () =>
        {
            var (services, _) = await standIn.SignInAsync();
            var container = services.GetRequiredService<SettingsContainerViewModel>();
            var tab = container.InvoiceBilling;
            container.Open(SettingsTab.InvoiceBilling);
            await HeadlessApp.WaitUntil(() => !tab.IsBusy);
            // A new user starts as a non-business customer.
            Assert.False(tab.IsBusiness);

            tab.IsBusiness = true;
            tab.Settings.BusinessName = "Acme Ltd";
            tab.Settings.BusinessTaxCode = "0101";
            await tab.SaveCommand.ExecuteAsync(null);

            // As with notifications, the settings are cleared before reopening, so the business
            // details checked can only come from the server.
            tab.Settings = new();
            container.Open(SettingsTab.InvoiceBilling);
            await HeadlessApp.WaitUntil(() => !tab.IsBusy);
            Assert.True(tab.IsBusiness);
            Assert.Equal("Acme Ltd", tab.Settings.BusinessName);
            Assert.Equal("0101", tab.Settings.BusinessTaxCode);
            await StandIn.CloseAsync(services);
        });
}
