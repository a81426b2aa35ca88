/*
 * Tests the engine's local stores with no SFTP host, each over files in its own temp folder. The
 * sign-in test reads the SQLite Info table directly to check what is really stored. The sync-job
 * tests pair SyncInputJobCoordinator with a PendingSyncJobStore and either a scripted Poster or
 * ApiSyncInputJobPoster behind a Flurl HttpTest. Those tests reuse the token source and success
 * envelope from SftpEngineTests. The link-drop test flips the static TransferNetworkGate.IsOnline,
 * and the file-list tests use MemDbProvider only.
 */
using System.Net.Sockets;
using Microsoft.Data.Sqlite;
using SollaTro.Core.Sync.Enum;
using SollaTro.Core.Sync.Model;
using SollaTro.Sync;
using SollaTro.Sync.Provider;
using SollaTro.Sync.Util;

namespace SollaTro.Tests.Sync;

/// <summary>
/// The engine's local state: saved sign-in info, the pending sync-job store with its coordinator
/// and poster, the network gate's link-drop rule, and the in-memory file list.
/// </summary>
[Collection(SyncHostsCollection.Name)]
public class SyncStateTests
{
    private readonly string _dir = SyncHosts.TempDir();

    private string StoredPassword()
    {
        // Pooling=False makes disposal really close the file, so no pooled connection stays open
        // between the provider's reads and this raw one.
        using var connection = new SqliteConnection($"Data Source={Path.Combine(_dir, "info.db")};Pooling=False");
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = "SELECT Password FROM Info WHERE Id = 1;";
        // Reads the raw Password column, bypassing the provider's decryption; the Info row with Id
        // 1 must already exist.
        return (string)command.ExecuteScalar()!;
    }

    [Fact]
    public void Saved_sign_in_info_round_trips_short_secrets_encrypted()
    {
        var store = new SqliteSaveInfoProvider(Path.Combine(_dir, "info.db"));
        var expires = DateTimeOffset.UtcNow.AddMinutes(5);
        store.SaveInfo("u1", "ann", "pw", "tok", EnumTranferServerType.S3, "refresh-1", expires);

        var info = store.GetSaveInfo();
        Assert.Equal(("u1", "ann", "pw", "tok", "refresh-1"), (info.UserId, info.Username, info.Password, info.Token, info.RefreshToken));
        Assert.Equal(EnumTranferServerType.S3, info.TranferType);
        // Exact equality, so the store must keep the offset and full precision of the expiry.
        Assert.Equal(expires, info.AccessExpiresAt);
        var stored = StoredPassword();
        // What is stored differs from the plain password.
        Assert.NotEqual("pw", stored);
        // Reading again neither changes the stored value nor the secret.
        Assert.Equal("pw", store.GetSaveInfo().Password);
        Assert.Equal(stored, StoredPassword());

        // A password left in plain text by an older version reads back and is encrypted in place.
        using (var connection = new SqliteConnection($"Data Source={Path.Combine(_dir, "info.db")};Pooling=False"))
        {
            connection.Open();
            using var command = connection.CreateCommand();
            // Writes a plain password straight into the column.
            command.CommandText = "UPDATE Info SET Password = 'legacy' WHERE Id = 1;";
            command.ExecuteNonQuery();
        }
        Assert.Equal("legacy", store.GetSaveInfo().Password);
        // The first read both returned the plain value and rewrote the column.
        Assert.NotEqual("legacy", StoredPassword());
        // A new provider instance can still decrypt the rewritten value.
        Assert.Equal("legacy", new SqliteSaveInfoProvider(Path.Combine(_dir, "info.db")).GetSaveInfo().Password);
    }

    /// <summary>
    /// Scripted poster: call n gets answers[n-1], and calls past the end repeat the last answer.
    /// With (Failed, Accepted), calls 1, 2 and 3 get Failed, Accepted, Accepted.
    /// </summary>
    private sealed class Poster(params SyncHistoryPostResult[] answers) : ISyncInputJobPoster
    {
        public readonly List<(string Token, string Path)> Calls = new();
        public SyncHistoryPostResult Post(string accessToken, string path)
        {
            Calls.Add((accessToken, path));
            return answers[Math.Min(Calls.Count - 1, answers.Length - 1)];
        }
    }

    [Fact]
    public void Failed_sync_jobs_wait_in_the_store_until_a_flush_delivers_them()
    {
        var store = new PendingSyncJobStore(Path.Combine(_dir, "pending.json"));
        var tokens = new SftpEngineTests.Tokens();
        var poster = new Poster(SyncHistoryPostResult.Failed, SyncHistoryPostResult.Accepted);
        var jobs = new SyncInputJobCoordinator(tokens, poster, store);

        // The first post of "/a" gets Failed, so the path is kept in the store.
        jobs.Submit("/a");
        // "/" is neither posted nor stored: the call log ends with only two "/a" entries, and the
        // store holds only "/a".
        jobs.Submit("/");
        // A new store over the same file sees "/a", so the entry is persisted on disk.
        Assert.Equal(new[] { "/a" }, new PendingSyncJobStore(Path.Combine(_dir, "pending.json")).PathsFor(tokens.UserId));
        // Entries are kept per user id.
        Assert.Empty(store.PathsFor("someone-else"));

        jobs.Flush();
        Assert.Empty(store.PathsFor(tokens.UserId));
        // The flush re-posts "/a", gets Accepted, and empties the store.
        Assert.Equal(new[] { "/a", "/a" }, poster.Calls.Select(c => c.Path));
    }

    [Fact]
    public void Refused_token_is_refreshed_once_through_the_real_poster()
    {
        using var http = new Flurl.Http.Testing.HttpTest();
        // The first reply refuses the token with 401; the second is the success envelope.
        http.RespondWith("""{"success":false,"data":null,"error":{"code":"UNAUTHORIZED","message":"expired"},"apiVersion":"2"}""", 401);
        http.RespondWith(SftpEngineTests.Ok);
        var store = new PendingSyncJobStore(Path.Combine(_dir, "pending.json"));
        var tokens = new SftpEngineTests.Tokens();
        var applied = new List<string>();
        var jobs = new SyncInputJobCoordinator(tokens, new ApiSyncInputJobPoster(() => tokens.UserId, () => "ann"), store)
        {
            // ApplyToken records each token handed to the poster.
            ApplyToken = applied.Add,
        };

        jobs.Submit("/data/x");

        // One refusal yields exactly one forced refresh: token-1 and then token-2.
        Assert.Equal(new[] { "token-1", "token-2" }, applied);
        var calls = http.CallLog.ToList();
        Assert.Equal(2, calls.Count);
        Assert.All(calls, c => Assert.EndsWith("/update-gpuhubsync-history", c.Request.Url.Path));
        Assert.Contains("/data/x", calls[1].RequestBody);
        // The retry carries the path and the refreshed bearer token.
        Assert.Equal("Bearer token-2", calls[1].Request.Headers.FirstOrDefault("Authorization"));
        Assert.Empty(store.PathsFor(tokens.UserId));
    }

    [Fact]
    public void Link_drop_is_waited_out_only_when_the_link_actually_drops()
    {
        // IsOnline is static and shared, so the finally block puts it back online for the other
        // tests.
        try
        {
            // Link up for the whole grace period: a real failure, not a drop.
            var started = DateTime.UtcNow;
            // The stop callback returns false. With the link up throughout, the call returns false
            // only after the whole grace period, with 100 ms of slack.
            Assert.False(TransferNetworkGate.TryWaitOutLinkDrop(() => false, out var abort));
            Assert.False(abort);
            Assert.True(DateTime.UtcNow - started >= TransferNetworkGate.LinkDropGrace - TimeSpan.FromMilliseconds(100));

            // The link drops during the grace period and comes back: retry.
            _ = Task.Run(async () =>
            {
                // The link drops at 300 ms and returns at 1100 ms. The drop must fall inside
                // LinkDropGrace for the call below to return true.
                await Task.Delay(300);
                TransferNetworkGate.IsOnline = false;
                await Task.Delay(800);
                TransferNetworkGate.IsOnline = true;
            });
            Assert.True(TransferNetworkGate.TryWaitOutLinkDrop(() => false, out abort));
            Assert.False(abort);

            // Offline and the user stops: abort.
            TransferNetworkGate.IsOnline = false;
            // Offline with the stop callback returning true, the call returns true with abort set.
            Assert.True(TransferNetworkGate.TryWaitOutLinkDrop(() => true, out abort));
            Assert.True(abort);
        }
        finally
        {
            TransferNetworkGate.IsOnline = true;
        }

        // An exception with an inner SocketException counts as a network failure; an access-denied
        // error does not.
        Assert.True(TransferNetworkGate.LooksLikeNetworkFailure(new InvalidOperationException("x", new SocketException())));
        Assert.False(TransferNetworkGate.LooksLikeNetworkFailure(new UnauthorizedAccessException("denied")));
    }

    [Fact]
    public async Task Uploading_two_files_whose_names_differ_only_in_an_accent_keeps_both()
    {
        var db = new MemDbProvider("u1", "tok", true);
        await db.InitRootObject("u1");
        await db.UploadObj(Path.Combine(_dir, "caf\u00e9.txt"), false, "/");
        // The two names differ only in é (U+00E9) versus è (U+00E8).
        await db.UploadObj(Path.Combine(_dir, "caf\u00e8.txt"), false, "/");

        // Ordinal order puts U+00E8 before U+00E9, so both entries must survive as separate
        // objects.
        Assert.Equal(new[] { "caf\u00e8.txt", "caf\u00e9.txt" }, db.GetObjsByParentPath("/", true).Select(x => x.Name).Order(StringComparer.Ordinal));
    }

    [Fact]
    public async Task Creating_the_parent_folder_of_an_item_adds_that_folder_under_its_own_parent()
    {
        var db = new MemDbProvider("u1", "tok", true);
        await db.InitRootObject("u1");
        // Only the item is passed: the folder /a must be created for it, not the file itself.
        await db.CreateParentFolder(new FileObject { Path = "/a/b.txt", Name = "b.txt", UserId = "u1" });

        var folder = db.GetObjByPath("/a");
        Assert.NotNull(folder);
        Assert.Equal(("a", true), (folder.Name, folder.IsFolder));
        // The new folder's parent is the root's LocalId.
        Assert.Equal(db.GetObjByPath("/")!.LocalId, folder.ParentId);
        // LocalId is derived from the user id and the folder path.
        Assert.Equal(Utils.GenLocalIdObject("u1", "/a"), folder.LocalId);
        // Exactly one of /a and /a/b.txt exists, so the item itself is not added.
        Assert.Single(db.GetAllObjs(), x => x.Path == "/a/b.txt" || x.Path == "/a");
    }
}
