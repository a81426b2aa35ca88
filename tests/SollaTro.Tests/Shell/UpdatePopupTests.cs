/*
 * Drives the update check and the update popup through the app's real service composition. The
 * first test points the feed at the standIn host and posts a newer release there. It then runs the
 * settings page's check command and waits for the dialog service to show the popup. While Update
 * now runs, it records every Percent change, expects the install step to fail, and finally reads
 * the change log from the same feed. The second test seeds an unfinished task, so Update now must
 * ask first, and answering no leaves the popup idle.
 */
using System.Net.Http.Json;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.WindowChrome;
using SollaTro.App.ViewModels.DialogsCommon;
using SollaTro.App.ViewModels.Main.Settings;
using SollaTro.App.ViewModels.Main.TransferData;
using SollaTro.Core.Dto.Content;
using SollaTro.Core.Entity.Application;
using SollaTro.Core.Enums.Tasks;

using static SollaTro.Tests.HeadlessApp;

namespace SollaTro.Tests.Shell;

/// <summary>The update check and the update popup through App.BuildServices, against the stand-in's release feed.</summary>
[Collection(StandInCollection.Name)]
public sealed class UpdatePopupTests(StandIn standIn)
{
    [Fact]
    public Task Check_for_updates_finds_the_newer_version_downloads_it_with_progress_and_shows_the_install_failure() => OnUi(async () =>
    {
        // The variable is set before BuildServices, so the services built below read this feed,
        // and the posted release has to be newer than the running version for the popup to appear.
        Environment.SetEnvironmentVariable("UPDATE_FEED_URL", $"{standIn.Url}/updates/release_notes.json");
        (await standIn.Http.PostAsJsonAsync($"{standIn.Url}/_test/releases", new { version = "99.1.0", changes = new[] { "Faster sync" } })).EnsureSuccessStatusCode();
        var services = global::SollaTro.App.App.BuildServices(new WindowChromeService());
        var dialogs = services.GetRequiredService<DialogService>();
        var update = services.GetRequiredService<UpdateSettingsViewModel>();

        // Not awaited: the check stays pending while its popup is shown and can only finish once
        // RemindLater closes it, which is why it is awaited after that call.
        var check = update.CheckForUpdatesCommand.ExecuteAsync(null);
        await WaitUntil(() => dialogs.CurrentDialog is UpdatePopupViewModel);
        var popup = (UpdatePopupViewModel)dialogs.CurrentDialog!;
        Assert.Equal("99.1.0", popup.Version.Version);

        var percents = new List<double>();
        // Subscribed before Update now so that each Percent change during the download is
        // captured; a value strictly between 0 and 100 shows that intermediate progress was
        // reported, not only a start and an end.
        popup.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(popup.Percent)) percents.Add(popup.Percent); };
        await popup.UpdateNowCommand.ExecuteAsync(null);

        // The download showed its progress and ran to its end (else DownloadFailed); installing needs
        // the host's pkexec, which this machine lacks.
        Assert.Contains(percents, p => p is > 0 and < 100);
        Assert.True(popup.UpdateFailed);
        Assert.Equal(LocalizationService.Instance!["Dialogs.Update.InstallFailed"], popup.UpdateStatus);
        // Dismissing the popup is what lets the pending check command complete.
        popup.RemindLaterCommand.Execute(null);
        await check;

        // The tab's change log comes from the same feed.
        update.OnTabActivated();
        // The change log loads asynchronously after the tab is activated, so the test polls until
        // the posted version and its entry appear.
        await WaitUntil(() => update.ChangeLog.Any(c => c.Version == "99.1.0" && c.Changes.Contains("Faster sync")));
    });

    [Fact]
    public Task Update_now_asks_first_while_a_transfer_is_unfinished_and_a_no_keeps_the_popup() => OnUi(async () =>
    {
        var services = global::SollaTro.App.App.BuildServices(new WindowChromeService());
        // A STOPED task counts as unfinished, and that is what makes Update now open a confirm
        // dialog before it downloads anything.
        services.GetRequiredService<TasksViewModel>().Tasks.Add(new TaskItemDto { Status = StatusTaskEnum.STOPED });
        var popup = services.GetRequiredService<UpdatePopupViewModel>();
        popup.Initialize(new VersionInformation { Version = "99.0.0" });

        // The command blocks on the confirm dialog, so it is started without awaiting and the
        // dialog is read straight away.
        var run = popup.UpdateNowCommand.ExecuteAsync(null);
        var confirm = Assert.IsType<ConfirmDialogViewModel>(services.GetRequiredService<DialogService>().CurrentDialog);
        confirm.CancelCommand.Execute(null);
        await run;

        // After a cancel, IsUpdating is false and the status is empty, which shows that no
        // download started.
        Assert.False(popup.IsUpdating);
        Assert.Equal(string.Empty, popup.UpdateStatus);
    });
}
