/*
 * Runs the sync engine's S3 mode against the loopback s3rver. One test drives AwsS3Provider
 * directly through Storage and collects its transfer events. The others build a full engine with
 * SyncHosts.Engine beside SftpEngineTests.Backend, wait for its first init, and block on
 * SyncHosts.Events until each job reaches a final status. Each test class instance gets its own
 * temp folder and a fresh repository name, so tests never see each other's objects.
 */
using Amazon.Runtime;
using SollaTro.Core.Enums.Explorer;
using SollaTro.Core.Sync.Enum;
using SollaTro.Sync.Event;
using SollaTro.Sync.Provider;
using static SollaTro.Core.Sync.Enum.EnumStatusTranfer;

namespace SollaTro.Tests.Sync;

/// <summary>
/// The engine in S3 mode against s3rver on loopback: uploads and INPUT downloads use the repository,
/// OUTPUT downloads and the OUTPUT merge read "repository_output".
/// </summary>
[Collection(SyncHostsCollection.Name)]
public class S3EngineTests
{
    private readonly string _dir = SyncHosts.TempDir();
    /// <summary>
    /// Eight hex characters of a new GUID, for example "repo-3f9a1c0d", keep each test's objects
    /// under their own repository.
    /// </summary>
    private readonly string _repo = "repo-" + Guid.NewGuid().ToString("N")[..8];

    private AwsS3Provider Storage(string repository)
    {
        _ = SyncHosts.User;
        var (access, secret) = (SyncHosts.Get("S3_ACCESS_KEY"), SyncHosts.Get("S3_SECRET_KEY"));
        return new AwsS3Provider("uid", SyncHosts.Get("S3_BUCKET"), access, secret, repository, false, 0, 0, false,
            new BasicAWSCredentials(access, secret), SyncHosts.Get("S3_ENDPOINT"));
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
        // Only the last event counts: earlier events may report progress before the missing source
        // is found.
        Assert.Equal(ERROR, seen.Last().Status);
        Assert.Equal(EnumFailedCode.FileMoved, job.Detail![0].FailedCode);
        // A failed upload leaves no object behind under the target folder.
        Assert.Empty(storage.GetListObjects("/up")!);
    }

    [Fact]
    public async Task An_input_file_uploaded_over_s3_downloads_back_from_the_input_repository()
    {
        using var http = SftpEngineTests.Backend();
        var engine = SyncHosts.Engine(EnumTranferServerType.S3, _dir, _repo);
        await engine.WaitingFirstInit();
        var events = new SyncHosts.Events(engine);
        var (file, down) = (Path.Combine(_dir, "f.txt"), SyncHosts.TempDir());
        File.WriteAllText(file, "input");
        var put = SftpEngineTests.Job(0, file, "/in", true, (file, "/in"));
        await engine.UploadManuals_MultipleFiles([put], "/in");
        // The download below reads the object this upload wrote, so the upload has to complete
        // first.
        events.Wait(put.Id, 30, COMPLETED);
        var get = SftpEngineTests.Job(1, "/in/f.txt", down, false, ("/in/f.txt", down));
        // An Input drive makes the download read the repository the upload used, not
        // "repository_output".
        get.DriveType = DriveEnum.Input;
        await engine.DownloadManuals_MultipleFiles([get], down);
        // ERROR is also passed to Wait, so a failed download reaches this assertion as a wrong
        // status.
        Assert.Equal(COMPLETED, events.Wait(get.Id, 30, COMPLETED, ERROR).Status);
        Assert.Equal("input", File.ReadAllText(Path.Combine(down, "f.txt")));
        await engine.Logout();
    }

    [Fact]
    public async Task A_folder_uploaded_as_its_first_copy_keeps_its_pending_row()
    {
        using var http = SftpEngineTests.Backend();
        var engine = SyncHosts.Engine(EnumTranferServerType.S3, _dir, _repo);
        await engine.WaitingFirstInit();
        var events = new SyncHosts.Events(engine);
        var folder = Path.Combine(_dir, "pics");
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "a.txt"), "a");
        // The folder's first copy goes to "pics (1)", matching NumberVersionExist set to 1 below.
        var job = SftpEngineTests.Job(0, folder, "/data", true, (Path.Combine(folder, "a.txt"), "/data/pics (1)"));
        (job.IsFolder, job.NumberVersionExist) = (true, 1);
        await engine.UploadManuals_MultipleFiles([job], "/data");
        events.Wait(job.Id, 30, COMPLETED);
        Assert.Equal(EnumStatusFileObject.PendingSyncing, engine.localDbProvider.GetObjByPath("/data/pics (1)")?.Status);
        await engine.Logout();
    }
}
