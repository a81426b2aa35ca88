using Flurl.Http.Testing;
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
    internal const string Ok = """{"success":true,"data":null,"error":null,"apiVersion":"2"}""";
    private readonly string _dir = SyncHosts.TempDir();
    private readonly string _remote = "/data/t-" + Guid.NewGuid().ToString("N")[..8];

    internal static HttpTest Backend()
    {
        var http = new HttpTest();
        for (var i = 0; i < 200; i++) http.RespondWith(Ok);
        return http;
    }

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

    private string LocalFile(string name, int size)
    {
        var bytes = new byte[size];
        Random.Shared.NextBytes(bytes);
        var path = Path.Combine(_dir, name);
        File.WriteAllBytes(path, bytes);
        return path;
    }

    private static bool Posted(HttpTest http, string route, params string[] parts)
        => http.CallLog.ToList().Any(c => c.Request.Url.Path.EndsWith("/" + route)
            && parts.All(p => c.RequestBody?.Contains(p, StringComparison.OrdinalIgnoreCase) == true));

    private static void WaitFor(Func<bool> condition, string what, int seconds = 10)
    {
        var deadline = DateTime.UtcNow.AddSeconds(seconds);
        while (!condition())
        {
            if (DateTime.UtcNow > deadline) throw new TimeoutException(what);
            Thread.Sleep(50);
        }
    }

    [Fact]
    public async Task Input_drive_lists_creates_renames_and_deletes_a_folder()
    {
        using var http = Backend();
        var engine = SyncHosts.Engine(EnumTranferServerType.Sftp, _dir, "r");
        await engine.WaitingFirstInit();
        Assert.Contains(await engine.GetListObjects("/", EnumTypeObject.ALL, true), x => x.Name == "data" && x.IsFolder);

        var name = Path.GetFileName(_remote);
        var created = await engine.CreateFolder("/data", name, CancellationToken.None, true);
        Assert.Equal(_remote, created?.Path);
        Assert.True(engine.CheckExist(_remote, true, true));

        var renamed = await engine.Rename(_remote, _remote + "-b", true, CancellationToken.None, true);
        Assert.Equal(_remote + "-b", renamed?.Path);
        Assert.False(engine.CheckExist(_remote, true, true));

        await engine.Delete(_remote + "-b", true, CancellationToken.None, true);
        Assert.False(engine.CheckExist(_remote + "-b", true, true));
        Assert.DoesNotContain(await engine.GetListObjects("/data", EnumTypeObject.ALL, true, true), x => x.Name == name + "-b");
        await engine.Logout();
    }

    [Fact]
    public async Task Upload_and_download_keep_the_bytes_and_close_the_history()
    {
        using var http = Backend();
        var tokens = new Tokens();
        var pending = new PendingSyncJobStore(Path.Combine(_dir, "pending.json"));
        var jobs = new SyncInputJobCoordinator(tokens, new ApiSyncInputJobPoster(() => tokens.UserId, () => SyncHosts.User), pending);
        var engine = SyncHosts.Engine(EnumTranferServerType.Sftp, _dir, "r", syncJobs: jobs);
        await engine.WaitingFirstInit();
        var events = new SyncHosts.Events(engine);
        var a = LocalFile("a.bin", 300_000);
        var b = LocalFile("b.txt", 5);

        var up = Job(1, a, _remote, true, (a, _remote), (b, _remote));
        await engine.UploadManuals_MultipleFiles([up], _remote);
        Assert.Equal(COMPLETED, events.Wait(up.Id!, 60, COMPLETED, ERROR, STOP).Status);
        Assert.All(up.Detail!, f => Assert.Equal(StatusTaskEnum.COMPLETED, f.Status));
        // The finished job closes its history entry and hands the folder to the sync job.
        WaitFor(() => Posted(http, "update-status-gpuhubsync-history", up.Id!, "\"Status\":2"), "history status COMPLETED");
        WaitFor(() => Posted(http, "update-gpuhubsync-history", "\"Action\":20", _remote), "sync-input job");
        Assert.Empty(pending.PathsFor(tokens.UserId));

        var outDir = Path.Combine(_dir, "out");
        var down = Job(2, _remote + "/a.bin", outDir, false, (_remote + "/a.bin", outDir), (_remote + "/b.txt", outDir));
        down.DriveType = DriveEnum.Input;
        await engine.DownloadManuals_MultipleFiles([down], outDir);
        Assert.Equal(COMPLETED, events.Wait(down.Id!, 60, COMPLETED, ERROR, STOP).Status);
        Assert.Equal(File.ReadAllBytes(a), File.ReadAllBytes(Path.Combine(outDir, "a.bin")));
        Assert.Equal(File.ReadAllBytes(b), File.ReadAllBytes(Path.Combine(outDir, "b.txt")));
        await engine.Delete(_remote, true, CancellationToken.None, true);
        await engine.Logout();
    }

    [Fact]
    public async Task Queued_jobs_pause_resume_stop_and_reorder()
    {
        using var http = Backend();
        // 256 KB/s: the 3 MB job runs long enough to be paused, resumed and stopped.
        var engine = SyncHosts.Engine(EnumTranferServerType.Sftp, _dir, "r", limitBandwidth: true, uploadLimit: 256);
        await engine.WaitingFirstInit();
        var events = new SyncHosts.Events(engine);
        var big = LocalFile("big.bin", 3_000_000);
        var s1 = LocalFile("s1.txt", 10);
        var s2 = LocalFile("s2.txt", 10);
        var a = Job(1, big, _remote, true, (big, _remote));
        var b = Job(2, s1, _remote, true, (s1, _remote));
        var c = Job(3, s2, _remote, true, (s2, _remote));
        await engine.UploadManuals_MultipleFiles([a, b, c], _remote);

        long Sent() => a.Detail![0].TransferedBytes;
        WaitFor(() => Sent() > 0, "first bytes of the big job", 30);
        Assert.True(engine.MoveUpDownTask(3, 2));

        engine.Pause(a.Id!);
        events.Wait(a.Id!, 10, PAUSED);
        Thread.Sleep(300);
        var paused = Sent();
        Thread.Sleep(1500);
        Assert.Equal(paused, Sent());

        engine.Resume(a.Id!);
        events.Wait(a.Id!, 10, RESUMED);
        WaitFor(() => Sent() > paused, "bytes after resume", 30);

        engine.Stop(a.Id!);
        events.Wait(a.Id!, 10, STOP);
        Assert.True(a.Detail![0].TransferedBytes < 3_000_000);
        // The queue moves on, in the swapped order: c before b.
        Assert.Equal(COMPLETED, events.Wait(c.Id!, 30, COMPLETED, ERROR).Status);
        Assert.Equal(COMPLETED, events.Wait(b.Id!, 30, COMPLETED, ERROR).Status);
        Assert.True(events.Of(c.Id!)[0].LastTimestampTransfered <= events.Of(b.Id!)[0].LastTimestampTransfered);
        Assert.DoesNotContain(events.Of(a.Id!), e => e.Status == COMPLETED);
        await engine.Delete(_remote, true, CancellationToken.None, true);
        await engine.Logout();
    }

    [Fact]
    public async Task Output_drive_is_the_underscore_account()
    {
        using var http = Backend();
        var engine = SyncHosts.Engine(EnumTranferServerType.Sftp, _dir, "r");
        await engine.WaitingFirstInit();
        Assert.Contains(await engine.GetListObjects("/", EnumTypeObject.FolderOnly, false), x => x.Name == "data");

        var name = Path.GetFileName(_remote);
        Assert.NotNull(await engine.CreateFolder("/data", name, CancellationToken.None, false));
        Assert.Contains(await engine.GetListObjects("/data", EnumTypeObject.ALL, false, true), x => x.Name == name);
        // The INPUT account does not see it.
        Assert.False(engine.CheckExist(_remote, true, true));
        await engine.Delete(_remote, true, CancellationToken.None, false);
        Assert.False(engine.CheckExist(_remote, true, false));
        await engine.Logout();
    }

    [Fact]
    public async Task Device_key_signs_in_once_its_public_half_is_registered()
    {
        using var http = Backend();
        var (pem, pub) = SshRsaKey.Create();
        var keys = Path.Combine(SyncHosts.Get("SYNC_TEST_SFTP_KEYS"), SyncHosts.User);
        var before = File.ReadAllText(keys);
        try
        {
            var refused = SyncHosts.Engine(EnumTranferServerType.Sftp, _dir, "r", password: "", privateKeyPem: pem);
            Assert.False(refused.sftpProvider.IsConnected);
            await refused.Logout();

            File.AppendAllText(keys, pub + "\n");
            var engine = SyncHosts.Engine(EnumTranferServerType.Sftp, SyncHosts.TempDir(), "r", password: "", privateKeyPem: pem);
            Assert.True(engine.sftpProvider.IsConnected);
            await engine.WaitingFirstInit();
            Assert.Contains(await engine.GetListObjects("/", EnumTypeObject.ALL, true), x => x.Name == "data");
            await engine.Logout();
        }
        finally
        {
            File.WriteAllText(keys, before);
        }
    }

    internal sealed class Tokens : ISyncJobTokenSource
    {
        public string UserId => "uid-" + SyncHosts.User;
        public string Ensure(bool force) => force ? "token-2" : "token-1";
    }
}
