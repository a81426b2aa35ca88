using Amazon.Runtime;
using SollaTro.Core.Constants.Requests;
using SollaTro.Core.Sync.Enum;
using SollaTro.Sync;
using SollaTro.Sync.Event;
using SollaTro.Sync.Provider;
using SollaTro.Sync.Util;

namespace SollaTro.Tests.Sync;

/// <summary>
/// The sync tests share the loopback hosts that .ci/hosts-sftp-s3.sh starts and the static network
/// gate, so they run one at a time.
/// </summary>
[CollectionDefinition(Name)]
public sealed class SyncHostsCollection
{
    public const string Name = "Sync hosts";
}

/// <summary>
/// Settings of the loopback SFTP and S3 hosts: the environment, else the file the host script
/// writes (SYNC_HOSTS_FILE, default /tmp/sollatro-sync-hosts.env).
/// </summary>
public static class SyncHosts
{
    private static readonly Dictionary<string, string> File = Load();

    private static Dictionary<string, string> Load()
    {
        var path = Environment.GetEnvironmentVariable("SYNC_HOSTS_FILE") ?? "/tmp/sollatro-sync-hosts.env";
        var values = System.IO.File.Exists(path)
            ? System.IO.File.ReadAllLines(path).Where(l => l.Contains('=')).ToDictionary(l => l[..l.IndexOf('=')], l => l[(l.IndexOf('=') + 1)..])
            : new Dictionary<string, string>();
        // The engine reads the SFTP host through talbeMexHost; its history calls must stay on
        // loopback when no backend stand-in is set (port 9 refuses).
        foreach (var key in new[] { "SFTP_HOST", "SFTP_PORT" })
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(key)) && values.TryGetValue(key, out var v))
                Environment.SetEnvironmentVariable(key, v);
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("APPDESKTOP_API")))
            Environment.SetEnvironmentVariable("APPDESKTOP_API", "http://127.0.0.1:9");
        return values;
    }

    public static string Get(string key)
        => Environment.GetEnvironmentVariable(key) is { Length: > 0 } v ? v
            : File.TryGetValue(key, out var f) ? f
            : throw new InvalidOperationException($"{key} is not set: run .ci/hosts-sftp-s3.sh first.");

    public static string User => Get("SYNC_TEST_USER");
    public static string Password => Get("SYNC_TEST_PASSWORD");

    /// <summary>A fresh local folder for one test.</summary>
    public static string TempDir()
    {
        var dir = Path.Combine(Path.GetTempPath(), "sollatro-sync-" + Guid.NewGuid().ToString("N")[..8]);
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>
    /// The engine as 006's SyncEngineProvider.Create builds it, with the host from talbeMexHost and
    /// the storage session of the loopback S3.
    /// </summary>
    public static TalbemexSyncAppProvider Engine(EnumTranferServerType type, string dir, string repository,
        string? password = null, string? privateKeyPem = null, bool limitBandwidth = false, int uploadLimit = 10,
        SyncInputJobCoordinator? syncJobs = null)
    {
        _ = File;
        var (access, secret) = (Get("S3_ACCESS_KEY"), Get("S3_SECRET_KEY"));
        return new TalbemexSyncAppProvider(type, User, "uid-" + User, password ?? Password, "token", "1.0.0",
            talbeMexHost.Sftp, talbeMexHost.Sftp_port,
            Get("S3_BUCKET"), repository, string.Empty, string.Empty,
            limitBandwidth, uploadLimit, 10, limitBandwidth, uploadLimit, 10,
            Path.Combine(dir, "info.db"), Path.Combine(dir, "app.db"), false,
            new DelegatingAwsCredentials(() => new ImmutableCredentials(access, secret, null)), Get("S3_ENDPOINT"),
            privateKeyPem, syncJobs);
    }

    /// <summary>Collects an engine's transfer events and waits for the ones a test expects.</summary>
    public sealed class Events
    {
        private readonly List<TranferEventArgs> _seen = new();

        public Events(TalbemexSyncAppProvider engine) => engine.tranferEvent += (_, e) => { lock (_seen) _seen.Add(e); };

        public List<TranferEventArgs> Of(string id)
        {
            lock (_seen) return _seen.Where(e => e.EventId == id).ToList();
        }

        /// <summary>The first event of the job with one of the statuses; fails after the timeout.</summary>
        public TranferEventArgs Wait(string id, int seconds, params EnumStatusTranfer[] statuses)
        {
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            while (DateTime.UtcNow < deadline)
            {
                var hit = Of(id).FirstOrDefault(e => statuses.Contains(e.Status));
                if (hit != null) return hit;
                Thread.Sleep(50);
            }
            throw new TimeoutException($"job {id}: no {string.Join("/", statuses)} within {seconds}s; saw {string.Join(",", Of(id).Select(e => e.Status))}");
        }
    }
}
