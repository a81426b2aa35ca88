/*
 * Runs the sync engine in SFTP mode against the loopback hosts that SyncHosts configures. Each
 * test builds an engine over a fresh local folder and waits for WaitingFirstInit. It then drives
 * listings, folder creation, uploads, downloads or cancels, and tests that touch the remote side
 * delete their folder and log out. Backend answers the engine's HTTP calls with queued success
 * envelopes. Job builds the TransferObject that the upload and download entry points take, and
 * completion is observed by polling SyncHosts.Events for a job id.
 */
using Flurl.Http.Testing;
using SollaTro.Core.Dto.Content;
using SollaTro.Core.Dto.Content.Tasks;
using SollaTro.Core.Enums.Explorer;
using SollaTro.Core.Enums.Tasks;
using SollaTro.Core.Sync.Enum;
using SollaTro.Core.Sync.Model;
using SollaTro.Sync;
using SollaTro.Sync.Util;
using static SollaTro.Core.Sync.Enum.EnumStatusTranfer;

namespace SollaTro.Tests.Sync;

/// <summary>
/// The engine in SFTP mode against Debian's sshd on loopback: INPUT as &lt;user&gt;, OUTPUT as
/// &lt;user&gt;_. Each test works in its own folder under /data (a chroot root is not writable).
/// </summary>
[Collection(SyncHostsCollection.Name)]
public class SftpEngineTests
{
    /// <summary>
    /// The success envelope the canned backend returns; SyncStateTests reuses it as the reply after
    /// a refused token.
    /// </summary>
    internal const string Ok = """{"success":true,"data":null,"error":null,"apiVersion":"2"}""";
    private readonly string _dir = SyncHosts.TempDir();
    /// <summary>
    /// The first 8 characters of a new Guid give each test instance its own remote folder under
    /// /data, so runs never share remote paths.
    /// </summary>
    private readonly string _remote = "/data/t-" + Guid.NewGuid().ToString("N")[..8];

    internal static HttpTest Backend()
    {
        var http = new HttpTest();
        // Queues 200 success replies, one for each HTTP call the engine makes during a test.
        for (var i = 0; i < 200; i++) http.RespondWith(Ok);
        return http;
    }

    /// <summary>
    /// An upload job goes to DriveEnum.Input and a download job to DriveEnum.Output. Every detail
    /// entry starts WAITING, with TargetPathRaw copied from the target. Downloads from the input
    /// drive override DriveType after building.
    /// </summary>
    internal static TransferObject Job(int index, string path, string target, bool upload, params (string Path, string Target)[] files)
        => new()
        {
            Id = Guid.NewGuid().ToString(),
            Index = index,
            Path = path,
            TargetPath = target,
            TargetPathRaw = target,
            DriveType = upload ? DriveEnum.Input : DriveEnum.Output,
            Detail = files.Select(f => new TaskDetailDto { Path = f.Path, TargetPath = f.Target, TargetPathRaw = f.Target, Status = StatusTaskEnum.WAITING }).ToList(),
        };

    [Fact]
    public async Task Output_drive_is_the_underscore_account()
    {
        using var http = Backend();
        var engine = SyncHosts.Engine(EnumTranferServerType.Sftp, _dir, "r");
        await engine.WaitingFirstInit();
        // The OUTPUT account's root lists the data folder, which is why every test works below
        // /data.
        Assert.Contains(await engine.GetListObjects("/", EnumTypeObject.FolderOnly, false), x => x.Name == "data");

        var name = Path.GetFileName(_remote);
        // Creates the test's folder directly under /data, then expects to find it in a listing of
        // /data.
        Assert.NotNull(await engine.CreateFolder("/data", name, CancellationToken.None, false));
        Assert.Contains(await engine.GetListObjects("/data", EnumTypeObject.ALL, false, true), x => x.Name == name);
        // The INPUT account does not see it.
        Assert.False(engine.CheckExist(_remote, true, true));
        await engine.Delete(_remote, true, CancellationToken.None, false);
        // After Delete the folder no longer exists on the OUTPUT account.
        Assert.False(engine.CheckExist(_remote, true, false));
        await engine.Logout();
    }

    [Fact]
    public async Task Device_key_signs_in_once_its_public_half_is_registered()
    {
        using var http = Backend();
        // A new RSA pair: the PEM private half goes to the engine and the public half into the
        // SFTP host's keys file for the test user.
        var (pem, pub) = SshRsaKey.Create();
        var keys = Path.Combine(SyncHosts.Get("SYNC_TEST_SFTP_KEYS"), SyncHosts.User);
        // The keys file is snapshotted so the finally block can undo the appended key for later
        // tests.
        var before = File.ReadAllText(keys);
        try
        {
            // With an empty password and an unregistered key the engine is already disconnected
            // once constructed, so the sign-in attempt happens in the constructor.
            var refused = SyncHosts.Engine(EnumTranferServerType.Sftp, _dir, "r", password: "", privateKeyPem: pem);
            Assert.False(refused.sftpProvider.IsConnected);
            await refused.Logout();

            File.AppendAllText(keys, pub + "\n");
            // A second temp folder gives this engine its own info.db and app.db instead of those
            // the refused engine opened.
            var engine = SyncHosts.Engine(EnumTranferServerType.Sftp, SyncHosts.TempDir(), "r", password: "", privateKeyPem: pem);
            Assert.True(engine.sftpProvider.IsConnected);
            await engine.WaitingFirstInit();
            Assert.Contains(await engine.GetListObjects("/", EnumTypeObject.ALL, true), x => x.Name == "data");
            await engine.Logout();
        }
        finally
        {
            // Restores the keys file even when an assertion fails.
            File.WriteAllText(keys, before);
        }
    }

    [Fact]
    public async Task A_running_upload_follows_a_changed_limit_from_its_next_file()
    {
        using var http = Backend();
        // One session at 1 KB/s: a 2 KB file, then two of 8 KB, take 18 s unless the limit raised
        // while the first is sent reaches the job (then about 3 s).
        var engine = SyncHosts.Engine(EnumTranferServerType.Sftp, _dir, "r", limitBandwidth: true, uploadLimit: 1);
        await engine.WaitingFirstInit();
        var events = new SyncHosts.Events(engine);
        var files = new[] { "a", "b", "c" }.Select(n => Path.Combine(_dir, n + ".bin")).ToArray();
        foreach (var f in files) File.WriteAllBytes(f, new byte[(f.EndsWith("a.bin") ? 2 : 8) * 1024]);
        var job = Job(0, _dir, _remote, true, files.Select(f => (f, _remote)).ToArray());
        var watch = System.Diagnostics.Stopwatch.StartNew();
        await engine.UploadManuals_MultipleFiles([job], "/data");
        // After 700 ms the 2 KB file is still being sent at 1 KB/s, so the new limit arrives while
        // the job is running.
        Thread.Sleep(700);
        // Raises the first limit from 1 to 100 and leaves the second at 1; with 18 KB in total,
        // staying at 1 KB/s would take about 18 s and fail the 10 s check below.
        engine.UpdateLimitBandwidth(true, 100, 10, true, 1, 10);
        // Blocks up to 30 s for a COMPLETED event of this job and throws TimeoutException with the
        // statuses seen otherwise.
        events.Wait(job.Id, 30, COMPLETED);
        Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), $"uploaded in {watch.Elapsed}");
        await engine.GetListObjects("/data", EnumTypeObject.ALL, true, true);
        await engine.Delete(_remote, true, CancellationToken.None, true);
        await engine.Logout();
    }

    [Fact]
    public async Task A_file_sent_over_an_older_shorter_copy_arrives_whole_both_ways()
    {
        using var http = Backend();
        var engine = SyncHosts.Engine(EnumTranferServerType.Sftp, _dir, "r");
        await engine.WaitingFirstInit();
        var events = new SyncHosts.Events(engine);
        // The first upload comes from a separate temp folder, but both uploads and the download
        // use the name f.txt, so every transfer overwrites an existing copy.
        var (old, file, down) = (Path.Combine(SyncHosts.TempDir(), "f.txt"), Path.Combine(_dir, "f.txt"), SyncHosts.TempDir());
        File.WriteAllText(old, "old");
        // The 3-byte remote copy from "old" is overwritten by 10 bytes, and the 3-byte local "abc"
        // is overwritten by the download.
        File.WriteAllText(file, "0123456789");
        File.WriteAllText(Path.Combine(down, "f.txt"), "abc");
        // Each upload must complete before the next starts so the longer file lands second.
        foreach (var job in new[] { Job(0, old, _remote, true, (old, _remote)), Job(1, file, _remote, true, (file, _remote)) })
        {
            await engine.UploadManuals_MultipleFiles([job], "/data");
            events.Wait(job.Id, 30, COMPLETED);
        }
        var get = Job(2, _remote + "/f.txt", down, false, (_remote + "/f.txt", down));
        // Downloads from the INPUT drive, where the uploads landed.
        get.DriveType = DriveEnum.Input;
        await engine.DownloadManuals_MultipleFiles([get], down);
        events.Wait(get.Id, 30, COMPLETED);
        // All 10 bytes arrive, with no tail from the shorter copy and no truncation to its length.
        Assert.Equal("0123456789", File.ReadAllText(Path.Combine(down, "f.txt")));
        await engine.Delete(_remote, true, CancellationToken.None, true);
        await engine.Logout();
    }

    [Fact]
    public async Task Cancelling_a_queued_input_download_clears_its_download_badge()
    {
        using var http = Backend();
        // At 1 KB/s the 16 KB file below keeps the upload queue busy for roughly 16 s.
        var engine = SyncHosts.Engine(EnumTranferServerType.Sftp, _dir, "r", limitBandwidth: true, uploadLimit: 1);
        await engine.WaitingFirstInit();
        var events = new SyncHosts.Events(engine);
        var (file, big, path) = (Path.Combine(_dir, "f.txt"), Path.Combine(_dir, "big.bin"), _remote + "/f.txt");
        File.WriteAllText(file, "0123456789");
        File.WriteAllBytes(big, new byte[16 * 1024]);
        var put = Job(0, file, _remote, true, (file, _remote));
        await engine.UploadManuals_MultipleFiles([put], "/data");
        events.Wait(put.Id, 30, COMPLETED);
        await engine.GetListObjects("/data", EnumTypeObject.ALL, true, true);
        // Lists /data and then the job folder before the download is queued.
        await engine.GetListObjects(_remote, EnumTypeObject.ALL, true, true);
        // A slow upload holds the queue, so the download below is cancelled before it starts.
        var slow = Job(1, big, _remote, true, (big, _remote));
        await engine.UploadManuals_MultipleFiles([slow], "/data");
        var get = Job(2, path, SyncHosts.TempDir(), false, (path, _dir));
        get.DriveType = DriveEnum.Input;
        await engine.DownloadManuals_MultipleFiles([get], get.TargetPath);
        // Waits up to 5000 ms for the file's local entry to show DownloadFromStorage, the download
        // badge that the cancel must clear.
        Assert.True(SpinWait.SpinUntil(() => engine.localDbProvider.GetObjByPath(path)?.Status == EnumStatusFileObject.DownloadFromStorage, 5000));
        engine.Stop(get.Id);
        // Cancels through ProcessCancel with a TaskItemDto mirroring the queued job's id, path and
        // details.
        await engine.ProcessCancel(new TaskItemDto { Id = get.Id, TypeTask = TypeTaskEnum.DOWNLOAD, TypeItem = TypeItemEnum.FILE, Path = path, Detail = get.Detail }, true);
        // The cancelled download returns the entry to NotSync.
        Assert.Equal(EnumStatusFileObject.NotSync, engine.localDbProvider.GetObjByPath(path)?.Status);
        // Stops the slow upload before deleting the folder it writes into.
        engine.Stop(slow.Id);
        await engine.Delete(_remote, true, CancellationToken.None, true);
        await engine.Logout();
    }

    /// <summary>
    /// A fixed token source: Ensure(false) returns token-1 and Ensure(true) returns token-2, so a
    /// test can tell whether a refresh happened. UserId matches the "uid-" plus user that
    /// SyncHosts.Engine passes.
    /// </summary>
    internal sealed class Tokens : ISyncJobTokenSource
    {
        public string UserId => "uid-" + SyncHosts.User;
        public string Ensure(bool force) => force ? "token-2" : "token-1";
    }
}
