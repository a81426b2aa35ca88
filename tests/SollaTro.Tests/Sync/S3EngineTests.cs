using Amazon.Runtime;
using SollaTro.Core.Enums.Explorer;
using SollaTro.Core.Sync.Enum;
using SollaTro.Sync.Event;
using SollaTro.Sync.Provider;
using static SollaTro.Core.Sync.Enum.EnumStatusTranfer;

namespace SollaTro.Tests.Sync;

/// <summary>
/// The engine in S3 mode against s3rver on loopback: uploads go to the repository, downloads and
/// the OUTPUT merge read "repository_output".
/// </summary>
[Collection(SyncHostsCollection.Name)]
public class S3EngineTests
{
    private readonly string _dir = SyncHosts.TempDir();
    private readonly string _repo = "repo-" + Guid.NewGuid().ToString("N")[..8];

    private AwsS3Provider Storage(string repository)
    {
        _ = SyncHosts.User;
        var (access, secret) = (SyncHosts.Get("S3_ACCESS_KEY"), SyncHosts.Get("S3_SECRET_KEY"));
        return new AwsS3Provider("uid", SyncHosts.Get("S3_BUCKET"), access, secret, repository, false, 0, 0, false,
            new BasicAWSCredentials(access, secret), SyncHosts.Get("S3_ENDPOINT"));
    }

    private string LocalFile(string name, int size)
    {
        var bytes = new byte[size];
        Random.Shared.NextBytes(bytes);
        var path = Path.Combine(_dir, name);
        File.WriteAllBytes(path, bytes);
        return path;
    }

    [Fact]
    public async Task Upload_and_download_go_through_S3_with_their_bytes()
    {
        using var http = SftpEngineTests.Backend();
        var engine = SyncHosts.Engine(EnumTranferServerType.S3, _dir, _repo);
        await engine.WaitingFirstInit();
        var events = new SyncHosts.Events(engine);
        var a = LocalFile("a.bin", 200_000);
        var b = LocalFile("b.txt", 3);

        var up = SftpEngineTests.Job(1, a, "/up", true, (a, "/up"), (b, "/up"));
        await engine.UploadManuals_MultipleFiles([up], "/up");
        Assert.Equal(COMPLETED, events.Wait(up.Id!, 60, COMPLETED, ERROR, STOP).Status);
        var input = Storage(_repo);
        var listed = input.GetListObjects("/up");
        Assert.Equal(new[] { "a.bin", "b.txt" }, listed!.Select(x => x.Name).Order());
        Assert.Equal(200_000, input.GetSizeObjFromS3("/up/a.bin", false));

        // A file over one part (8 MiB) goes up in parts; the engine downloads it from OUTPUT.
        var big = LocalFile("big.bin", 9 * 1024 * 1024 + 17);
        var output = Storage(_repo + "_output");
        var seeded = new List<TranferEventArgs>();
        output.tranferEvent += (_, e) => seeded.Add(e);
        output.UploadManuals_MultipleFiles(SftpEngineTests.Job(1, big, "/res", true, (big, "/res"), (b, "/res")));
        Assert.Equal(COMPLETED, seeded.Last().Status);

        var outDir = Path.Combine(_dir, "out");
        var down = SftpEngineTests.Job(2, "/res/big.bin", outDir, false, ("/res/big.bin", outDir), ("/res/b.txt", outDir));
        await engine.DownloadManuals_MultipleFiles([down], outDir);
        Assert.Equal(COMPLETED, events.Wait(down.Id!, 60, COMPLETED, ERROR, STOP).Status);
        Assert.Equal(File.ReadAllBytes(big), File.ReadAllBytes(Path.Combine(outDir, "big.bin")));
        Assert.Equal(File.ReadAllBytes(b), File.ReadAllBytes(Path.Combine(outDir, "b.txt")));

        // OUTPUT merges the SFTP account (only "data") with S3 (only "res").
        var merged = await engine.GetListObjects("/", EnumTypeObject.ALL, false, true);
        Assert.Equal(EnumStatusFileObject.Y_DRIVE_LOCAL_ONLY, merged.Single(x => x.Name == "data").Status);
        Assert.Equal(EnumStatusFileObject.Y_DRIVE_S3_ONLY, merged.Single(x => x.Name == "res").Status);

        output.Delete("/res", true, CancellationToken.None);
        input.Delete("/up", true, CancellationToken.None);
        Assert.False(output.CheckExist("/res", true));
        Assert.Empty(input.GetListObjects("/")!);
        await engine.Logout();
    }

    [Fact]
    public void Missing_source_file_fails_the_upload_with_its_reason()
    {
        var storage = Storage(_repo);
        var seen = new List<TranferEventArgs>();
        storage.tranferEvent += (_, e) => seen.Add(e);
        var gone = Path.Combine(_dir, "gone.bin");
        var job = SftpEngineTests.Job(1, gone, "/up", true, (gone, "/up"));
        storage.UploadManuals_MultipleFiles(job);
        Assert.Equal(ERROR, seen.Last().Status);
        Assert.Equal(EnumFailedCode.FileMoved, job.Detail![0].FailedCode);
        Assert.Empty(storage.GetListObjects("/up")!);
    }
}
