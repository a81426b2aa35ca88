/*
 * Tests "Move to image" on the Transfer data page through the real composition, using a headless
 * window so that the views exist and can be inspected. After signing in and creating a machine,
 * the test selects INPUT's data folder, opens the panel, connects the machine's image and queues a
 * copy job. The standIn host then reports progress in two steps; each report is followed by
 * closing and reopening the panel, and the job's status and percent must follow. At the end it
 * checks that the folder appears in the mounted image and works the image explorer's navigation,
 * quick access and rename.
 */
using System.Net.Http.Json;
using Avalonia.Controls;
using Avalonia.VisualTree;
using SollaTro.App;
using SollaTro.App.Views.Main.TransferData;
using SollaTro.App.Views.Main.TransferData.TransferWithImage;
using LoadingIndicators.Avalonia;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.Navigation;
using SollaTro.App.ViewModels.Main.TransferData.TransferWithImage.Dialogs;
using SollaTro.App.Services.WindowChrome;
using SollaTro.App.ViewModels.Main;
using SollaTro.App.ViewModels.Main.TransferData;
using SollaTro.App.ViewModels.Starter;
using SollaTro.Core.Enums.Tasks;
using SollaTro.Core.Enums.TransferWithImage;
using SollaTro.Tests.Machines;
using SollaTro.Tests.Shell;
using SollaTro.Tests.Sync;

using static SollaTro.Tests.HeadlessApp;

namespace SollaTro.Tests.Transfer;

/// <summary>
/// "Move to image" on the Transfer data page through the program's composition: the picker lists the
/// account's machines, the picked one's image is mounted, the selected INPUT folder becomes a copy job
/// into it, and the task list shows the job's progress as the stand-in reports it.
/// </summary>
[Collection(StandInCollection.Name)]
public sealed class TransferWithImageTests(StandIn standIn)
{
    [Fact]
    public Task Move_to_image_queues_a_job_for_the_picked_machine_and_lists_it_until_done() => OnUi(async () =>
    {
        // The status is not checked, so an account already registered by another test is fine;
        // here sign-in uses the user name rather than the e-mail.
        await standIn.Http.PostAsJsonAsync($"{standIn.Url}/api/v1/app/auth/register",
            new { username = SyncHosts.User, email = SyncHosts.User + "@example.test", password = SyncHosts.Password });
        var services = global::SollaTro.App.App.BuildServices(new WindowChromeService());
        services.GetRequiredService<INavigationService>().NavigateToStarter();
        var login = services.GetRequiredService<LoginViewModel>();
        login.Form.Username = SyncHosts.User;
        login.Form.Password = SyncHosts.Password;
        Assert.True(await login.LoginAsync(string.Empty));
        var name = "Image box " + Guid.NewGuid().ToString("N")[..6];
        // A machine is created from a freshly added package so the picker has something to list,
        // and the random suffix lets the test find its own tile.
        await MachineListTests.CreateMachineAsync(services, await MachineListTests.AddPackageAsync(standIn), name);

        var shell = services.GetRequiredService<MainShellViewModel>();
        shell.ShowTab("transferData");
        var page = Assert.IsType<TransferDataViewModel>(shell.CurrentView);
        await WaitUntil(() => page.Explorer.Items.Any(i => i.Name == "data"), TimeSpan.FromSeconds(60));
        // The selected data folder is what the copy job takes into the image.
        page.Explorer.SelectedItems.Add(page.Explorer.Items.Single(i => i.Name == "data"));

        // The page is hosted in a headless window so that the visual tree exists; the panel's
        // container view is present but hidden until Move to image opens it.
        var window = HeadlessApp.Show(page);
        await WaitUntil(() => window.GetVisualDescendants().OfType<TransferWithImageContainerView>().Any());
        var panelView = window.GetVisualDescendants().OfType<TransferWithImageContainerView>().Single();
        Assert.False(panelView.IsVisible);

        var panel = page.TransferWithImage;
        panel.MoveToImageCommand.Execute(null);
        Assert.True(panel.IsOpen && panelView.IsVisible);
        await WaitUntil(() => panel.MachinePicker.Machines.Any(m => m.Name == name));
        // The picker's tile for the machine shows in the panel.
        await WaitUntil(() => panelView.GetVisualDescendants().OfType<TextBlock>().Any(t => t.Text == name));
        // A transfer is possible only once an image is connected.
        Assert.False(panel.CanTransfer);
        panel.MachinePicker.ConnectCommand.Execute(panel.MachinePicker.Machines.Single(m => m.Name == name));
        await WaitUntil(() => panel.IsImageConnected && panel.CanTransfer);
        Assert.True(panel.MachineExplorer.IsEmpty);
        // No loading overlay is left over the panel; the right pane is the page's drive explorer.
        Assert.DoesNotContain(panelView.GetVisualDescendants().OfType<LoadingIndicator>(), i => i.IsEffectivelyVisible);
        Assert.Contains(panelView.GetVisualDescendants().OfType<ExplorerView>(), v => v.DataContext == page.Explorer && v.IsEffectivelyVisible);
        // The image's size shows in its badge.
        Assert.Contains(panelView.GetVisualDescendants().OfType<TextBlock>(), t => t.Text == panel.VhdxLengthText && t.IsEffectivelyVisible);

        // The new job is then read from index 0, so the list is expected to put the newest job
        // first.
        var before = panel.TaskList.Jobs.Count;
        await panel.TransferCommand.ExecuteAsync(null);
        Assert.Equal(before + 1, panel.TaskList.Jobs.Count);
        var job = panel.TaskList.Jobs[0];
        Assert.Equal(JobTransferWithImageType.COPY_Z_TO_IMAGE, job.Type);
        Assert.Equal(JobTransferWithImageStatus.Waiting, job.Status);
        Assert.Equal(TasksStatusEnum.WAITING, panel.TaskList.SummaryStatus);

        // Reopening the panel lists the jobs again: still waiting until the stand-in reports the copy done.
        panel.CloseCommand.Execute(null);
        panel.MoveToImageCommand.Execute(null);
        // No progress has been posted yet, so after a reopen the job still waits.
        await Task.Delay(500);
        Assert.Equal(JobTransferWithImageStatus.Waiting, job.Status);
        // Half the files copied: the job shows 50 %.
        (await standIn.Http.PostAsJsonAsync($"{standIn.Url}/_test/transfer-with-image/progress",
            new { jobId = job.Id, status = (int)JobTransferWithImageStatus.PROCESSING, totalFile = 2, fileTransferred = 1 })).EnsureSuccessStatusCode();
        panel.CloseCommand.Execute(null);
        panel.MoveToImageCommand.Execute(null);
        // With 1 of 2 files reported, the percent becomes 50.
        await WaitUntil(() => job.Percent == 50);
        (await standIn.Http.PostAsJsonAsync($"{standIn.Url}/_test/transfer-with-image/progress",
            new { jobId = job.Id, status = (int)JobTransferWithImageStatus.SUCCEED, totalFile = 2, fileTransferred = 2 })).EnsureSuccessStatusCode();
        panel.CloseCommand.Execute(null);
        panel.MoveToImageCommand.Execute(null);
        // A SUCCEED report shows up as Done, with 2 of 2 files, 100 percent and a COMPLETED
        // summary.
        await WaitUntil(() => job.Status == JobTransferWithImageStatus.Done);
        Assert.Equal(2, job.FileTransferred);
        Assert.Equal(100, job.Percent);
        Assert.Equal(TasksStatusEnum.COMPLETED, panel.TaskList.SummaryStatus);
        // The copied folder shows in the mounted image's root.
        await WaitUntil(() => panel.MachineExplorer.Items.Count == 1);
        Assert.True(Assert.Single(panel.MachineExplorer.Items).IsDirectory);
        Assert.Equal("data", panel.MachineExplorer.Items[0].Name);

        // The image explorer's buttons: open, back, forward, up; the account's quick access; rename from the row's menu.
        var explorer = panel.MachineExplorer;
        // Open goes to /data, back returns to /, forward goes to /data again, and up ends at /
        // once more.
        await explorer.OpenNodeCommand.ExecuteAsync(explorer.Items[0]);
        Assert.Equal("/data", explorer.CurrentPath);
        await explorer.GoBackCommand.ExecuteAsync(null);
        Assert.Equal("/", explorer.CurrentPath);
        Assert.True(explorer.CanGoForward);
        await explorer.GoForwardCommand.ExecuteAsync(null);
        await explorer.GoUpCommand.ExecuteAsync(null);
        Assert.Equal("/", explorer.CurrentPath);
        Assert.True(explorer.HasQuickAccess);
        explorer.OpenQuickAccessCommand.Execute(null);
        Assert.True(explorer.IsQuickAccessVisible);
        // The Desktop quick-access entry opens the user's Desktop folder under /Users.
        await explorer.OpenQuickAccessCommand.ExecuteAsync("Desktop");
        Assert.Equal($"/Users/{SyncHosts.User}/Desktop", explorer.CurrentPath);
        await explorer.GoBackCommand.ExecuteAsync(null);
        // List items appear asynchronously, so the test waits for the row's ListBoxItem before
        // reading its context menu.
        await WaitUntil(() => panelView.GetVisualDescendants().OfType<ListBoxItem>().Any(i => i.DataContext == explorer.Items[0]));
        var menu = panelView.GetVisualDescendants().OfType<ListBoxItem>().Single(i => i.DataContext == explorer.Items[0])
            .GetVisualDescendants().OfType<Grid>().First(g => g.ContextMenu is not null).ContextMenu!;
        // The row's last menu entry has to be bound to the explorer's RenameCommand.
        var renameItem = menu.Items.OfType<MenuItem>().Last();
        Assert.Same(explorer.RenameCommand, renameItem.Command);
        // Renaming waits on its dialog, which is answered before the command is awaited.
        var renaming = explorer.RenameCommand.ExecuteAsync(explorer.Items[0]);
        var rename = Assert.IsType<RenameImageItemDialogViewModel>(services.GetRequiredService<DialogService>().CurrentDialog);
        rename.NewName = "results";
        await rename.ConfirmCommand.ExecuteAsync(null);
        await renaming;
        Assert.Equal("results", Assert.Single(explorer.Items).Name);
        window.Close();
        await StandIn.CloseAsync(services);
    });
}
