/*
 * Exercises the Transfer data page end to end against the loopback sync hosts. Each test calls
 * OpenAsync first, which registers and places the account on the standIn host, builds the
 * services, signs in and opens /data. The tests then drive explorer, folder tree, breadcrumb,
 * tasks and sync view models as the UI would. Commands that open a dialog are started without
 * awaiting, the dialog is answered through Dialog<T>, and only then is the command awaited. Each
 * test creates its own folders and files under /data, named after _name, and deletes them before
 * closing the services.
 */
using SollaTro.App.Services.Settings;
using SollaTro.App.Services.Session;
using System.Net.Http.Json;
using Amazon.Runtime;
using SollaTro.Sync.Provider;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.Navigation;
using SollaTro.App.Services.Sync;
using SollaTro.App.Services.WindowChrome;
using SollaTro.App.ViewModels;
using SollaTro.App.ViewModels.DialogsCommon;
using SollaTro.App.ViewModels.Main;
using SollaTro.App.ViewModels.Main.TransferData;
using SollaTro.App.ViewModels.Main.TransferData.Dialogs;
using SollaTro.App.ViewModels.Starter;
using SollaTro.Core.Auth;
using SollaTro.Core.Dto.Content;
using SollaTro.Core.Dto.Content.TreeFolder;
using SollaTro.Core.Enums.Explorer;
using SollaTro.Core.Enums.Tasks;
using SollaTro.Core.Sync.Enum;
using SollaTro.Tests.Shell;
using SollaTro.Tests.Sync;

using static SollaTro.Tests.HeadlessApp;

namespace SollaTro.Tests.Transfer;

/// <summary>
/// The Transfer data page through the program's composition: signed in as the loopback sshd's
/// account, its view models drive the real sync engine (SFTP mode). Each test works in its own
/// folder under INPUT's /data.
/// </summary>
[Collection(StandInCollection.Name)]
public sealed class TransferDataTests(StandIn standIn)
{
    /// <summary>
    /// Shared timeout for steps that wait on listing or transferring against the loopback hosts.
    /// </summary>
    private static readonly TimeSpan Long = TimeSpan.FromSeconds(60);
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own 8-hex-character name
    /// and its remote items never collide with those of another test.
    /// </summary>
    private readonly string _name = "t-" + Guid.NewGuid().ToString("N")[..8];

    /// <summary>
    /// Signs the sync hosts' account in with its e-mail (registered once in the stand-in, domestic unless
    /// the test moves it abroad) and opens the page on /data.
    /// </summary>
    internal async Task<(IServiceProvider Services, TransferDataViewModel Page)> OpenAsync(bool international = false, bool rememberMe = false)
    {
        // The status is not checked, so a registration already made by an earlier test does not
        // fail this one.
        await standIn.Http.PostAsJsonAsync($"{standIn.Url}/api/v1/app/auth/register",
            new { username = SyncHosts.User, email = SyncHosts.User + "@example.test", password = SyncHosts.Password });
        // The international flag decides whether the account counts as abroad; the S3 test uses
        // it, and that test asserts that the effective transfer type then becomes S3.
        await standIn.Http.PostAsJsonAsync($"{standIn.Url}/_test/region", new { userName = SyncHosts.User, countryCode = "VN", international });
        var services = global::SollaTro.App.App.BuildServices(new WindowChromeService());
        services.GetRequiredService<INavigationService>().NavigateToStarter();
        var login = services.GetRequiredService<LoginViewModel>();
        login.Form.Username = SyncHosts.User + "@example.test";
        login.Form.Password = SyncHosts.Password;
        login.RememberMe = rememberMe;
        // Signing in with the e-mail address; the test stops here unless the login reports
        // success.
        Assert.True(await login.LoginAsync(string.Empty));

        var shell = services.GetRequiredService<MainShellViewModel>();
        shell.ShowTab("transferData");
        var page = Assert.IsType<TransferDataViewModel>(shell.CurrentView);
        // The explorer lists INPUT's root asynchronously after the tab is shown, so the test waits
        // until the data folder appears before opening it.
        await WaitUntil(() => page.Explorer.Items.Any(i => i.Name == "data"), Long);
        await page.Explorer.OpenCommand.ExecuteAsync(page.Explorer.Items.Single(i => i.Name == "data"));
        Assert.Equal("/data", page.Explorer.CurrentPath);
        return (services, page);
    }

    /// <summary>
    /// Fails the test unless the dialog service currently shows a T; tests call it right after
    /// starting a command that opens that dialog.
    /// </summary>
    private static T Dialog<T>(IServiceProvider services) => Assert.IsType<T>(services.GetRequiredService<DialogService>().CurrentDialog);

    /// <summary>
    /// Uses Single, so a row that is missing or listed twice fails the test.
    /// </summary>
    private static CloudItemDto Row(TransferDataViewModel page, string name) => page.Explorer.Items.Single(i => i.Name == name);

    [Fact]
    public Task Explorer_creates_renames_and_deletes_a_folder_on_INPUT() => OnUi(async () =>
    {
        var (services, page) = await OpenAsync();

        // Kept as a task: the command waits on the dialog and finishes only after a successful
        // create closes it.
        var create = page.Explorer.NewFolderCommand.ExecuteAsync(null);
        var newFolder = Dialog<NewFolderDialogViewModel>(services);
        // A name the server refuses (its parent folder does not exist) keeps the dialog open with the error.
        newFolder.FolderName = _name + "/sub";
        // The first attempt names a folder whose parent does not exist, so the server refuses it.
        await newFolder.CreateCommand.ExecuteAsync(null);
        Assert.NotNull(newFolder.ErrorMessage);
        Assert.Same(newFolder, services.GetRequiredService<DialogService>().CurrentDialog);
        newFolder.FolderName = _name;
        await newFolder.CreateCommand.ExecuteAsync(null);
        await create;
        Assert.Equal(TypeItemEnum.FOLDER, Row(page, _name).TypeItem);
        // Items[0] is the tree root this page treats as INPUT; after the create, its data child is
        // selected and the root is expanded.
        var data = Assert.Single(page.FolderTree.Items[0].Childs!, n => n.Name == "data");
        Assert.True(data.IsSelected && page.FolderTree.Items[0].IsExpanded);

        var menu = Row(page, _name).ContextMenu.Single(m => m.TypeContextMenu == TypeItemContextMenuEnum.RENAME);
        // The rename entry of the row's context menu is passed to ToggleColumnCommand, which opens
        // the rename dialog; that task is awaited only after the dialog is confirmed.
        var rename = page.Explorer.ToggleColumnCommand.ExecuteAsync(menu);
        var renameDialog = Dialog<RenameItemDialogViewModel>(services);
        renameDialog.NewName = _name + "-b";
        await renameDialog.ConfirmCommand.ExecuteAsync(null);
        await rename;
        Assert.DoesNotContain(page.Explorer.Items, i => i.Name == _name);

        // DeleteCommand acts on SelectedItems, so the renamed row is selected first.
        page.Explorer.SelectedItems.Add(Row(page, _name + "-b"));
        var delete = page.Explorer.DeleteCommand.ExecuteAsync(null);
        Dialog<ConfirmDialogViewModel>(services).ConfirmCommand.Execute(null);
        await delete;
        Assert.DoesNotContain(page.Explorer.Items, i => i.Name == _name + "-b");

        // Back and up return to INPUT's root.
        await page.Breadcrumb.GoUpCommand.ExecuteAsync(null);
        Assert.Equal("/", page.Explorer.CurrentPath);
        // Going up was recorded in history, so Back is enabled and returns to /data.
        Assert.True(page.Breadcrumb.CanGoBack);
        await page.Breadcrumb.GoBackCommand.ExecuteAsync(null);
        Assert.Equal("/data", page.Explorer.CurrentPath);
        await StandIn.CloseAsync(services);
    });

    [Fact]
    public Task Dropped_folder_uploads_as_one_task_and_downloads_back() => OnUi(async () =>
    {
        var (services, page) = await OpenAsync();
        var local = SyncHosts.TempDir();
        var source = Path.Combine(local, _name);
        Directory.CreateDirectory(Path.Combine(source, "sub"));
        // 300,000 zero bytes; the size is compared again after the download.
        File.WriteAllBytes(Path.Combine(source, "a.bin"), new byte[300_000]);
        File.WriteAllText(Path.Combine(source, "sub", "b.txt"), "bee");

        // A dropped folder, with its sub folder and two files, becomes exactly one upload task,
        // and dropping it opens the tasks pane.
        await page.Explorer.HandleFilesDroppedAsync([source]);
        var task = Assert.Single(page.Tasks.Tasks);
        Assert.Equal(TypeTaskEnum.UPLOAD, task.TypeTask);
        Assert.True(page.IsTasksOpen);
        await WaitUntil(() => task.Status == StatusTaskEnum.COMPLETED, Long);
        Assert.Equal(100, task.Percent);
        Assert.Equal(TasksStatusEnum.COMPLETED, page.Tasks.Status);

        // Relists /data so that the uploaded folder has a row for Row to find.
        await page.RefreshAsync();
        var folder = Row(page, _name);
        var target = Path.Combine(local, "down");
        Directory.CreateDirectory(target);
        // The download adds a task after the upload task, so Last() picks it up.
        await page.Tasks.DownloadAsync([folder], target);
        var down = page.Tasks.Tasks.Last();
        await WaitUntil(() => down.Status == StatusTaskEnum.COMPLETED, Long);
        // The download recreates the folder tree under the target folder, keeping the folder's own
        // name.
        Assert.Equal("bee", File.ReadAllText(Path.Combine(target, _name, "sub", "b.txt")));
        Assert.Equal(300_000, new FileInfo(Path.Combine(target, _name, "a.bin")).Length);

        // Clear completed empties the list; the remote folder goes with a delete.
        await page.Tasks.ContextMenuCommand.ExecuteAsync(down.ContextMenu.Single(m => m.TypeContextMenu == TypeTaskContextMenuEnum.CLEAR_COMPLETED));
        // Clear completed, run from the download task's menu, empties the list because both tasks
        // have completed.
        Assert.True(page.Tasks.IsEmpty);
        // DeleteItemsAsync waits on its confirm dialog, which is answered before the task is
        // awaited.
        var delete = page.Explorer.DeleteItemsAsync([folder]);
        Dialog<ConfirmDialogViewModel>(services).ConfirmCommand.Execute(null);
        await delete;
        await StandIn.CloseAsync(services);
    });

    [Fact]
    public Task A_result_on_OUTPUT_downloads_over_SFTP() => OnUi(async () =>
    {
        var (services, page) = await OpenAsync();
        // A result as the machine leaves it on the OUTPUT account.
        using var output = new Renci.SshNet.SftpClient(SyncHosts.Get("SFTP_HOST"), int.Parse(SyncHosts.Get("SFTP_PORT")), SyncHosts.User + "_", SyncHosts.Password);
        // The OUTPUT account is the SFTP user whose name is the sync user's name followed by an
        // underscore; the result is written there directly with SSH.NET rather than through the
        // app.
        output.Connect();
        output.CreateDirectory("/data/" + _name);
        output.WriteAllText($"/data/{_name}/result.txt", "rendered");

        // Items[1] is the tree root this page treats as OUTPUT.
        await page.FolderTree.SelectCommand.ExecuteAsync(page.FolderTree.Items[1]);
        await page.Explorer.OpenCommand.ExecuteAsync(Row(page, "data"));
        await page.Explorer.OpenCommand.ExecuteAsync(Row(page, _name));
        var row = Row(page, "result.txt");
        page.Explorer.SelectedItems.Add(row);
        // CanDownload turns true only when a row is selected.
        Assert.True(page.Explorer.CanDownload);
        var target = SyncHosts.TempDir();
        await page.Tasks.DownloadAsync([row], target);
        await WaitUntil(() => page.Tasks.Tasks.Last().Status == StatusTaskEnum.COMPLETED, Long);
        Assert.Equal("rendered", File.ReadAllText(Path.Combine(target, "result.txt")));

        // Leaving the page and coming back lists the open folder again.
        var shell = services.GetRequiredService<MainShellViewModel>();
        // Leaving for another tab and coming back is expected to list the open folder again
        // without an explicit refresh.
        shell.ShowTab("dashboard");
        shell.ShowTab("transferData");
        await WaitUntil(() => page.Explorer.Items.Any(i => i.Name == "result.txt"), Long);
        // Signed out, the page keeps nothing of the account; the next sign-in's first visit lists INPUT's root.
        await shell.SignOutAsync(true);
        // After sign-out the page is back to its empty state: the INPUT drive, the root path, no
        // items, a single INPUT breadcrumb and "-" for both storage texts.
        Assert.Equal((DriveEnum.Input, "/", 0, "INPUT", "-", "-"), (page.Explorer.Drive, page.Explorer.CurrentPath, page.Explorer.Items.Count,
            page.Breadcrumb.Breadcrumbs.Single().Name, page.FolderTree.StorageInfo.ZUsedText, page.FolderTree.StorageInfo.YUsedText));
        Assert.False(page.Breadcrumb.CanGoBack || page.FolderTree.Items.Any(n => n.IsSelected || n.IsExpanded));
        var login = services.GetRequiredService<LoginViewModel>();
        (login.Form.Username, login.Form.Password) = (SyncHosts.User + "@example.test", SyncHosts.Password);
        // The same service provider and page instance are reused, so the next wait checks that the
        // new sign-in lists INPUT's root instead of the OUTPUT folder that was open before.
        Assert.True(await login.LoginAsync(string.Empty));
        shell.ShowTab("transferData");
        await WaitUntil(() => page.Explorer.Items.Any(i => i.Name == "data"), Long);

        // Cleans up OUTPUT through the SFTP client that created the result.
        output.DeleteFile($"/data/{_name}/result.txt");
        output.DeleteDirectory("/data/" + _name);
        await StandIn.CloseAsync(services);
    });

    [Fact]
    public Task Pause_resume_and_stop_act_on_a_running_upload() => OnUi(async () =>
    {
        var (services, page) = await OpenAsync();
        var local = SyncHosts.TempDir();
        var big = Path.Combine(local, _name + ".bin");
        // 128 MiB of zeros keeps the upload running long enough to pause it in the middle.
        File.WriteAllBytes(big, new byte[128 * 1024 * 1024]);

        await page.Explorer.HandleFilesDroppedAsync([big]);
        var task = Assert.Single(page.Tasks.Tasks);
        // Pausing is only meaningful once bytes have moved, so the test waits for a running task
        // with Transferred above zero.
        await WaitUntil(() => task.Status == StatusTaskEnum.RUNNING && task.Transferred > 0, Long);
        // The status bar's total follows the running upload.
        await WaitUntil(() => page.TransferProgress.Percent > 0, Long);

        // Pause sets STOPED at once; Transferred is then read twice 700 ms apart, and equal values
        // that are still below Size show the transfer halted partway.
        page.Tasks.Pause(task);
        Assert.Equal(StatusTaskEnum.STOPED, task.Status);
        await Task.Delay(700);
        var held = task.Transferred;
        await Task.Delay(700);
        Assert.Equal(held, task.Transferred);
        Assert.True(held < task.Size);
        Assert.True(task.ContextMenu.Single(m => m.TypeContextMenu == TypeTaskContextMenuEnum.RESUME).IsEnabled);
        page.Tasks.Resume(task);
        Assert.Equal(StatusTaskEnum.RUNNING, task.Status);

        // Cancelling sets CANCELLED, and a second check one second later shows the status stays
        // there; RETRY is then offered in the menu.
        await page.Tasks.CancelAsync(task);
        Assert.Equal(StatusTaskEnum.CANCELLED, task.Status);
        await Task.Delay(1000);
        Assert.Equal(StatusTaskEnum.CANCELLED, task.Status);
        Assert.True(task.ContextMenu.Single(m => m.TypeContextMenu == TypeTaskContextMenuEnum.RETRY).IsEnabled);
        await page.RefreshAsync();
        // A cancelled upload may leave a partial file, so it is deleted only if the refreshed
        // listing shows it.
        if (page.Explorer.Items.FirstOrDefault(i => i.Name == _name + ".bin") is { } partial)
        {
            var delete = page.Explorer.DeleteItemsAsync([partial]);
            Dialog<ConfirmDialogViewModel>(services).ConfirmCommand.Execute(null);
            await delete;
        }
        await StandIn.CloseAsync(services);
    });

    [Fact]
    public Task A_finished_upload_queues_a_sync_job_that_the_sync_badge_and_dialog_follow() => OnUi(async () =>
    {
        var (services, page) = await OpenAsync();
        var file = Path.Combine(SyncHosts.TempDir(), _name + ".txt");
        File.WriteAllText(file, "sync me");
        await page.Explorer.HandleFilesDroppedAsync([file]);
        await WaitUntil(() => page.Tasks.Tasks.Single().Status == StatusTaskEnum.COMPLETED, Long);

        var badge = services.GetRequiredService<SyncStatusViewModel>();
        // Reloads the badge every 200 ms, up to 100 times (about 20 seconds), until it reports a
        // running sync.
        for (var i = 0; i < 100 && !badge.IsSyncing; i++)
        {
            await Task.Delay(200);
            await badge.LoadAsync();
        }
        // The job named "(Z:)/data" is the one queued by the finished upload into /data.
        var job = badge.Jobs.First(j => j.IsRunning && j.Name == "(Z:)/data");
        // The details dialog stays open, and this command stays pending, until CloseDialogCommand
        // runs below.
        var open = badge.OpenSyncDetailsCommand.ExecuteAsync(null);
        var dialog = Dialog<SyncManagementDialogViewModel>(services);
        Assert.Contains(dialog.Jobs, j => j.Id == job.Id);

        // The machine's sync agent reports the job done: the realtime event reloads the badge and the open dialog.
        foreach (var running in badge.Jobs.Where(j => j.IsRunning))
            (await standIn.Http.PostAsJsonAsync($"{standIn.Url}/_test/sync-progress", new { jobId = running.Id, status = 4, step = 2 })).EnsureSuccessStatusCode();
        // Both the badge and the still-open dialog must reflect completion, which shows the
        // realtime event reached each of them.
        await WaitUntil(() => !badge.IsSyncing && dialog.Jobs.Single(j => j.Id == job.Id).IsCompleted, Long);
        dialog.CloseDialogCommand.Execute(null);
        await open;

        await page.RefreshAsync();
        var delete = page.Explorer.DeleteItemsAsync([Row(page, _name + ".txt")]);
        Dialog<ConfirmDialogViewModel>(services).ConfirmCommand.Execute(null);
        await delete;
        await StandIn.CloseAsync(services);
    });

    /// <summary>The user's object storage: INPUT's uploads under the user's name, OUTPUT under name + "_output".</summary>
    private static AwsS3Provider Storage(string repository)
        => new("uid", SyncHosts.Get("S3_BUCKET"), SyncHosts.Get("S3_ACCESS_KEY"), SyncHosts.Get("S3_SECRET_KEY"), repository, false, 0, 0, false,
            new BasicAWSCredentials(SyncHosts.Get("S3_ACCESS_KEY"), SyncHosts.Get("S3_SECRET_KEY")), SyncHosts.Get("S3_ENDPOINT"));

    [Fact]
    public Task In_S3_mode_uploads_reach_the_bucket_and_OUTPUT_downloads_its_results() => OnUi(async () =>
    {
        // Placed abroad, the account switches to S3, which the next line asserts.
        var (services, page) = await OpenAsync(international: true);
        Assert.Equal(EnumTranferServerType.S3, services.GetRequiredService<ITransferTypeService>().Effective);
        var local = SyncHosts.TempDir();
        var file = Path.Combine(local, _name + ".txt");
        File.WriteAllText(file, "to the bucket");

        await page.Explorer.HandleFilesDroppedAsync([file]);
        var up = Assert.Single(page.Tasks.Tasks);
        await WaitUntil(() => up.Status == StatusTaskEnum.COMPLETED, Long);
        var input = Storage(SyncHosts.User);
        // Reads the bucket directly with its own provider, under the user's repository, instead of
        // trusting the task's status.
        Assert.Contains(input.GetListObjects("/data")!, o => o.Name == _name + ".txt");

        // A result on OUTPUT's bucket lists on the OUTPUT drive and downloads from there.
        var output = Storage(SyncHosts.User + "_output");
        var result = Path.Combine(local, _name + "-result.txt");
        File.WriteAllText(result, "result");
        // Puts a result into the OUTPUT repository under a folder named _name, using the
        // provider's upload with one waiting detail.
        output.UploadManuals_MultipleFiles(new SollaTro.Core.Sync.Model.TransferObject
        {
            Id = Guid.NewGuid().ToString(), Index = 1, Path = result, TargetPath = "/" + _name, TargetPathRaw = "/" + _name, DriveType = DriveEnum.Output,
            Detail = [new SollaTro.Core.Dto.Content.Tasks.TaskDetailDto { Path = result, TargetPath = "/" + _name, TargetPathRaw = "/" + _name, Status = StatusTaskEnum.WAITING }],
        });
        await page.FolderTree.SelectCommand.ExecuteAsync(page.FolderTree.Items[1]);
        // Switches the explorer to the OUTPUT drive's root, refreshing it so the new folder is
        // listed.
        await page.NavigateAsync(DriveEnum.Output, "/", refresh: true);
        await page.Explorer.OpenCommand.ExecuteAsync(Row(page, _name));
        var row = Row(page, _name + "-result.txt");
        page.Explorer.SelectedItems.Add(row);
        Assert.True(page.Explorer.CanDownload);
        var target = Path.Combine(local, "down");
        Directory.CreateDirectory(target);
        await page.Tasks.DownloadAsync([row], target);
        await WaitUntil(() => page.Tasks.Tasks.Last().Status == StatusTaskEnum.COMPLETED, Long);
        Assert.Equal("result", File.ReadAllText(Path.Combine(target, _name + "-result.txt")));

        input.Delete("/data/" + _name + ".txt", false, CancellationToken.None);
        output.Delete("/" + _name, true, CancellationToken.None);
        // Resets the region without the international flag, so tests that follow start domestic,
        // in SFTP mode.
        await standIn.Http.PostAsJsonAsync($"{standIn.Url}/_test/region", new { userName = SyncHosts.User, countryCode = "VN" });
        await StandIn.CloseAsync(services);
    });
    [Fact]
    public Task A_remembered_account_lists_INPUT_at_the_next_start_through_its_device_key() => OnUi(async () =>
    {
        // The key files of both accounts are read first so that the finally block can write them
        // back, however this test changes them.
        var keys = new[] { SyncHosts.User, SyncHosts.User + "_" }.Select(n => Path.Combine(SyncHosts.Get("SYNC_TEST_SFTP_KEYS"), n)).ToList();
        var before = keys.Select(File.ReadAllText).ToList();
        try
        {
            // rememberMe keeps the session, so the next start can restore it.
            var (first, _) = await OpenAsync(rememberMe: true);
            await StandIn.CloseAsync(first);

            // The next start restores the session without its password: SFTP takes the registered device key.
            var services = global::SollaTro.App.App.BuildServices(new WindowChromeService());
            // A fresh provider stands for the next program start, and RestoreSession has to go
            // straight to Main without asking for the password.
            Assert.Equal(SessionStartupAction.Main, global::SollaTro.App.App.RestoreSession(services));
            var shell = services.GetRequiredService<MainShellViewModel>();
            shell.ShowTab("transferData");
            var page = Assert.IsType<TransferDataViewModel>(shell.CurrentView);
            await WaitUntil(() => page.Explorer.Items.Any(i => i.Name == "data"), Long);
            await StandIn.CloseAsync(services);
        }
        finally
        {
            // Puts each key file back as it was before the test.
            for (var i = 0; i < keys.Count; i++)
                File.WriteAllText(keys[i], before[i]);
            // The next tests start signed out, with "remember me" off, as before this test.
            var next = global::SollaTro.App.App.BuildServices(new WindowChromeService());
            // A fresh provider clears the saved session and turns off remembering the user, so
            // that later tests start signed out.
            next.GetRequiredService<ISessionService>().ClearSession();
            var settings = next.GetRequiredService<ISettingsService>();
            settings.Current.RememberUser = false;
            settings.Save();
        }
    });
}
