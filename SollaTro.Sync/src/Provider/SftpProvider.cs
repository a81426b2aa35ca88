/*
 * Moves files between the local disk and an SFTP server through SSH.NET, and lists, creates,
 * renames, moves and deletes remote objects. Browsing and single-object calls share one lazily
 * reconnected SftpClient guarded by _sessionGate. Multi-file uploads and downloads run in
 * Parallel.ForEach with one WorkerSession per worker thread, and each session is recorded in
 * sftpDictionary so Stop() and Pause() can close it from another thread. A transfer call copies
 * its job (detail list, paths, direction, event id) into instance fields that OnTranferEvent packs
 * into every event, so a second transfer started on the same instance overwrites them. Workers
 * poll the isPause and isStop flags between buffers and retry each file, resuming from the partial
 * length already on the receiving side. Progress events are rate-limited across all workers, and a
 * final status is worked out from the per-file states once the loop ends.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Dto.Content.Tasks;
using SollaTro.Core.Enums.Explorer;
using SollaTro.Core.Enums.Tasks;
using SollaTro.Core.Sync.Enum;
using SollaTro.Core.Sync.Model;
using SollaTro.Sync.Event;
using SollaTro.Sync.Interface;
using SollaTro.Sync.Util;
using Renci.SshNet;
using Renci.SshNet.Common;
using Renci.SshNet.Sftp;
using System.Collections.Concurrent;
using System.Net.NetworkInformation;
using System.Text;

namespace SollaTro.Sync.Provider
{
    /// <summary>
    /// Instances carry state: a transfer call writes the job fields below, and Pause, Resume and
    /// Stop act on whichever transfer is running on this instance, normally called from another
    /// thread while the transfer method blocks.
    /// </summary>
    public class SftpProvider : ISftpProvider
    {
        // Connect / handshake timeout.
        private static readonly TimeSpan ConnectTimeout = TimeSpan.FromSeconds(15);

        /// <summary>
        /// Shared session for browsing and preparation calls. ConnectCore replaces it and
        /// DropClientCore sets it to null, so it is read or swapped only while _sessionGate is
        /// held.
        /// </summary>
        private SftpClient? sftp;
        // Optional PEM (OpenSSH or PKCS#8) key; used only when no password is set.
        private readonly string? _privateKeyPem;
        /// <summary>
        /// The job description is copied from the TransferObject when a transfer starts and is
        /// echoed in every TranferEventArgs. Only uploads set the raw destination.
        /// </summary>
        private string? currentTranferSource;
        private string? currentTranferDestination;
        private string? currentTranferDestinationRaw;
        private EnumTypeTranfer currentTypeTranfer;
        private DriveEnum driveType;
        /// <summary>
        /// Unix milliseconds of the last progress call that passed the throttle. It starts at 0, so
        /// the first progress call of an instance always passes.
        /// </summary>
        private long lastEventRaize;
        /// <summary>
        /// Pause and Stop set these flags from the caller's thread. Worker loops and CopyStream
        /// poll them between buffers and retries, so a change takes effect at the next check rather
        /// than at once.
        /// </summary>
        private bool isPause;
        private bool isStop;
        /// <summary>
        /// Set by Stop() from its isRaiseStop argument. When it is true, RaiseFinalStatusEvent
        /// reports STOP without looking at file states.
        /// </summary>
        private bool isClickStop;
        private bool isFolder;
        // Set once an upload source folder is confirmed missing.
        private bool uploadSourceGone;
        /// <summary>
        /// Feeds po.CancellationToken for the parallel loops. Workers cancel it on stop, and it is
        /// replaced after each run because a cancelled source stays cancelled.
        /// </summary>
        private CancellationTokenSource cts;
        /// <summary>
        /// Reused across runs: each transfer sets the token and MaxDegreeOfParallelism again before
        /// its loop starts.
        /// </summary>
        private readonly ParallelOptions po;
        /// <summary>
        /// Connect-attempt cap used only by Rename, which allows MAX_RETRY + 1 = 16 ConnectCore
        /// calls before it gives up.
        /// </summary>
        private const int MAX_RETRY = 15;
        /// <summary>
        /// Per-file records handed over by the current transfer. Workers change their status and
        /// byte counts in place, and event subscribers receive this same list.
        /// </summary>
        private List<TaskDetailDto> taskDetailDtos = new();
        /// <summary>
        /// Guards the progress throttle timestamp and the one-time source-gone decision, so
        /// concurrent workers neither race the throttle nor each run the folder teardown.
        /// </summary>
        private readonly object? _object = new();
        private List<TaskDetailFolderDto>? taskDetailFolderDtos;
        // Upper bound on simultaneous transfer sessions.
        internal const int MaxTransferSessions = 4;
        // Per-file retries; a waited-out link drop resets the counter.
        private const int MAX_TRANSFER_RETRY = 10;
        // Open worker sessions by slot id; Stop()/Pause() tear them all down.
        private readonly Dictionary<string, SftpClient> sftpDictionary;
        // Tracks remote directories this provider has already ensured, so each one
        // is only created (CheckExist + CreateDirectory = 2 round-trips) once
        // instead of once per file. Parallel file workers share the set.
        private readonly object _dirGate = new();
        /// <summary>
        /// Holds normalized absolute paths such as "/a/b". The comparison is ordinal, so "/Docs"
        /// and "/docs" are separate entries.
        /// </summary>
        private readonly HashSet<string> _remoteDirs = new(StringComparer.Ordinal);
        // Transfer pipelines that Pause/Stop wait for before tearing sessions down.
        private int _activePipelines;
        /// <summary>
        /// Counter and monitor for WaitForPipelines. ExitPipeline pulses this object so waiters
        /// wake before their 200 ms slice ends.
        /// </summary>
        private readonly object _pipelineLock = new();
        // Downloads register their token source for their whole read loop so Stop() cancels them.
        private readonly List<CancellationTokenSource> _downloadCancels = new();
        /// <summary>
        /// Limits are in KB/s. CopyStream multiplies them by 1024, so 10 means 10240 bytes per
        /// second. They apply only when LimitBandwidth is true and the value is positive.
        /// </summary>
        public int UploadLimit { get; set; } = 10;
        public int DownloadLimit { get; set; } = 10;
        private string username { get; set; }
        private string userId { get; set; }
        private string password { get; set; }
        public string host { get; set; }
        public int port { get; set; }
        public bool LimitBandwidth { get; set; }
        /// <summary>
        /// Requested worker counts. ResolveSessionCount honours them only when LimitBandwidth is
        /// true.
        /// </summary>
        public int NumberThreadUpload { get; set; }
        public int NumberThreadDownload { get; set; }
        // Guards the shared sftp session.
        private readonly object _sessionGate = new();
        public string eventId { get; set; } = string.Empty;
        /// <summary>
        /// Minimum gap in milliseconds between IN_PROGESS events, shared by all workers.
        /// </summary>
        public long sleepEventRaise { get; set; } = 50;
        /// <summary>
        /// Handlers run synchronously on the thread that reports the change: a transfer worker, the
        /// Stop or Pause caller, or the thread running the transfer method.
        /// </summary>
        public event EventHandler<TranferEventArgs>? tranferEvent;

        public bool IsConnected
        {
            get
            {
                // The lock is needed because ConnectCore and DropClientCore swap sftp under the
                // same gate; without it the read could see a client that is being disposed.
                lock (_sessionGate)
                {
                    return sftp != null && sftp.IsConnected;
                }
            }
        }

        /// <summary>
        /// Connects at once, but a failed connect is caught inside ConnectCore and leaves sftp
        /// null. Construction therefore succeeds offline, and later calls try to connect again.
        /// </summary>
        public SftpProvider(string username, string userId, string password, string host, int port,
            bool limitBandwidth = false, int uploadLimit = 10, int downloadLimit = 10, int numberThreadUpload = 0, int numberThreadDownload = 0,
            string? privateKeyPem = null)
        {
            this.username = username;
            _privateKeyPem = privateKeyPem;
            this.userId = userId;
            this.password = password;
            this.host = host;
            this.port = port;
            this.LimitBandwidth = limitBandwidth;
            this.UploadLimit = uploadLimit;
            this.DownloadLimit = downloadLimit;
            this.NumberThreadUpload = numberThreadUpload;
            this.NumberThreadDownload = numberThreadDownload;
            cts = new CancellationTokenSource();
            po = new ParallelOptions();
            sftpDictionary = new Dictionary<string, SftpClient>();
            Connect();
        }

        // Session count for a transfer: with LimitBandwidth and a positive request it is
        // clamped to [1, MaxTransferSessions], otherwise MaxTransferSessions.
        private int TransferSessions(int requested)
        {
            return ResolveSessionCount(LimitBandwidth, requested);
        }

        /// <summary>
        /// Examples: (true, 2) gives 2, (true, 9) is clamped to 4, (true, 0) gives 4, and (false,
        /// 2) gives 4 because the request is ignored without LimitBandwidth.
        /// </summary>
        internal static int ResolveSessionCount(bool limitBandwidth, int requested)
        {
            if (limitBandwidth && requested > 0)
            {
                return Math.Clamp(requested, 1, MaxTransferSessions);
            }
            return MaxTransferSessions;
        }

        // Every SFTP session this provider opens passes through here so the optional
        // PEM identity applies uniformly to listing sessions, the top-level session,
        // and each transfer worker's own session.
        private SftpClient CreateClient()
        {
            AuthenticationMethod method;
            // A non-empty password takes precedence over the key. The PEM is used only when the
            // password is null or empty.
            if (!string.IsNullOrEmpty(password))
            {
                method = new PasswordAuthenticationMethod(username, password);
            }
            else if (!string.IsNullOrWhiteSpace(_privateKeyPem))
            {
                // The key text is wrapped in a UTF-8 stream because PrivateKeyFile takes a Stream.
                // The stream is disposed when this block ends, after the key file has been built
                // from it.
                using var keyStream = new MemoryStream(Encoding.UTF8.GetBytes(_privateKeyPem));
                method = new PrivateKeyAuthenticationMethod(username, new PrivateKeyFile(keyStream));
            }
            else
            {
                // With neither a password nor a key, authentication is attempted with an empty
                // password rather than failing before connecting.
                method = new PasswordAuthenticationMethod(username, string.Empty);
            }
            // The ConnectTimeout set here bounds connect and handshake waits for this client. It
            // applies equally to the shared session, preview downloads and worker sessions.
            var client = new SftpClient(new ConnectionInfo(host, port, username,
                                                          new AuthenticationMethod[] { method })
            { Timeout = ConnectTimeout });
            // The first key a host shows is remembered; a later session that meets another key is
            // refused before the password or any data is sent.
            client.HostKeyReceived += (_, e) => e.CanTrust = TrustHostKey(host, port, e.FingerPrintSHA256);
            // 64 KiB instead of the 32 KiB default.
            client.BufferSize = 65536;
            // The client is returned unconnected, and the caller decides when to call Connect.
            return client;
        }

        private static readonly object _knownHostsGate = new();

        // Trust on first use: "host:port fingerprint" lines in the data folder's known_hosts.
        private static bool TrustHostKey(string host, int port, string fingerprint)
        {
            // The store is kept in the application data folder and shared by every provider
            // instance in the process.
            var file = Path.Combine(AppPaths.GetDataDirectory(), "known_hosts");
            // The trailing space makes the prefix match exact. An entry for "host:22 " cannot
            // match a lookup for "host:2 ", because the space sits where the second "2" would be.
            var name = $"{host}:{port} ";
            // The lock is static because concurrent worker sessions, possibly from several
            // providers, can read and append the same file at the same moment.
            lock (_knownHostsGate)
            {
                var known = File.Exists(file) ? File.ReadAllLines(file) : Array.Empty<string>();
                var entry = known.FirstOrDefault(line => line.StartsWith(name, StringComparison.Ordinal));
                if (entry != null)
                {
                    // Once a host:port is known, only the exact stored fingerprint is accepted.
                    // Any other key makes CanTrust false and the handshake fails.
                    return entry == name + fingerprint;
                }
                // First sight of a host:port creates the folder if needed, appends the new line
                // and trusts the key.
                Directory.CreateDirectory(Path.GetDirectoryName(file)!);
                File.AppendAllLines(file, new[] { name + fingerprint });
                return true;
            }
        }

        // Open-session registry used by the Stop()/Pause() teardown.
        private void TrackSession(string slotId, SftpClient client)
        {
            // The indexer overwrites, so reconnecting a slot replaces its entry instead of adding
            // a duplicate.
            lock (sftpDictionary) { sftpDictionary[slotId] = client; }
        }

        private void UntrackSession(string slotId)
        {
            lock (sftpDictionary) { sftpDictionary.Remove(slotId); }
        }

        private int OpenSessionCount()
        {
            lock (sftpDictionary) { return sftpDictionary.Count; }
        }

        /// <summary>
        /// Ensures <paramref name="path"/> exists on the remote, creating any missing
        /// ancestors. A previously-ensured path is remembered, so concurrent file
        /// workers (and later files in the same folder) skip the CheckExist +
        /// CreateDirectory round-trips entirely.
        /// </summary>
        private void EnsureRemoteDirectory(SftpClient client, string path)
        {
            // An empty path or the root needs no work. This check runs before backslashes are
            // normalized, so "\" is not caught here; it becomes "/" and yields no segments below.
            if (string.IsNullOrEmpty(path) || path == "/")
            {
                return;
            }
            path = path.Replace('\\', '/');
            // The whole walk runs under one lock, so two workers cannot both create the same
            // folder. A slow server, however, holds every other worker's ensure call behind this
            // one.
            lock (_dirGate)
            {
                if (_remoteDirs.Contains(path))
                {
                    return;
                }
                string current = string.Empty;
                // Example: "a\b/c" becomes "a/b/c" and is walked as "/a", "/a/b", "/a/b/c". Each
                // level is checked or created in turn, and cached ancestors are skipped.
                foreach (var segment in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
                {
                    current += $"/{segment}";
                    if (_remoteDirs.Contains(current))
                    {
                        continue;
                    }
                    try
                    {
                        if (!client.Exists(current))
                        {
                            client.CreateDirectory(current);
                        }
                    }
                    catch (Exception) when (RemotePathExists(client, current))
                    {
                        // Another session created it between the Exists check and
                        // CreateDirectory. "Directory already exists" is fine.
                    }
                    // Ancestors are cached as well as the full path. A later file under "/a/b"
                    // then skips both "/a" and "/a/b" without a round trip.
                    _remoteDirs.Add(current);
                }
            }
        }

        // True if the remote path exists at the time of the call, false on any
        // listing failure. Used for failed CreateDirectory calls.
        private static bool RemotePathExists(SftpClient client, string path)
        {
            // Checks IsConnected first, so a dropped client answers false instead of throwing.
            try { return client.IsConnected && client.Exists(path); }
            catch (Exception) { return false; }
        }

        /// <summary>Connects to the SFTP server. Returns whether the session is alive.</summary>
        public bool Connect()
        {
            lock (_sessionGate)
            {
                // The public entry point takes the gate. Methods that already hold it call
                // ConnectCore directly, because they must not take the lock a second time.
                return ConnectCore();
            }
        }

        // _sessionGate must be held by the caller (taken by Connect()).
        private bool ConnectCore()
        {
            try
            {
                // An open session is reused as it is, with no round trip to prove it still works.
                if (sftp != null && sftp.IsConnected)
                {
                    return true;
                }

                // Any stale or half-open client is disposed before a new one is built, so only one
                // shared client exists at a time.
                DropClientCore();
                sftp = CreateClient();
                sftp.Connect();
                return sftp.IsConnected;
            }
            catch (Exception)
            {
                // A failed connect leaves sftp null, so IsConnected reports false and the next
                // call starts a fresh connection.
                DropClientCore();
                return false;
            }
        }

        // Disposes the shared client. _sessionGate must be held by the caller.
        private void DropClientCore()
        {
            // sftp is cleared before the old client is torn down, so any code that reads the field
            // afterwards sees null rather than a client being disposed.
            var failed = sftp;
            sftp = null;
            if (failed == null)
            {
                return;
            }
            // Disconnect errors on a dead session are expected and ignored. Only a failing Dispose
            // is logged.
            try { failed.Disconnect(); } catch (Exception) { /* already gone */ }
            try { failed.Dispose(); } catch (Exception ex)
            {
                AppLog.Error(typeof(SftpProvider), "SFTP disconnect failed.", ex);
            }
        }

        /// <summary>Closes the connection.</summary>
        public void Disconnect()
        {
            lock (_sessionGate)
            {
                DropClientCore();
            }
        }

        /// <summary>Checks connectivity and reconnects on failure.</summary>
        public void CheckConnectivity()
        {
            try
            {
                // A failed reconnect is silent here; Connect already returns false without
                // throwing.
                if (!IsConnected)
                {
                    Connect();
                }
            }
            catch (Exception)
            {
            }
        }

        public bool TestConnection()
        {
            try
            {
                // Reports the cached session state only and sends nothing to the server, so a
                // connection the server has quietly dropped can still read as true.
                return IsConnected;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Lists a folder, throwing away a stale session and reconnecting up to three times.
        /// </summary>
        private IEnumerable<Renci.SshNet.Sftp.ISftpFile>? ListDirectoryCore(string path)
        {
            // The caller must hold _sessionGate, because this method swaps sftp through
            // ConnectCore and DropClientCore.
            Exception? lastError = null;
            // Up to three attempts. The first reuses the current session; later ones discard it,
            // since a listing failure often means the session is dead while IsConnected still says
            // true.
            for (int attempt = 0; attempt < 3; attempt++)
            {
                try
                {
                    if (attempt > 0)
                    {
                        DropClientCore();
                    }
                    if (sftp == null || !sftp.IsConnected)
                    {
                        if (!ConnectCore())
                        {
                            // A 200 ms pause separates attempts. The last attempt skips it, so a
                            // complete failure takes roughly 400 ms plus the connect timeouts.
                            if (attempt < 2) Thread.Sleep(200);
                            continue;
                        }
                    }
                    // ToList() forces the enumeration while still under _sessionGate,
                    // so no caller can trigger lazy SFTP I/O outside the lock.
                    return sftp.ListDirectory(path).ToList();
                }
                catch (SftpPathNotFoundException)
                {
                    // A missing folder lists as empty rather than as a failure. Callers therefore
                    // cannot tell a missing path from an empty folder, but can tell both apart
                    // from the null that signals failure.
                    return Array.Empty<Renci.SshNet.Sftp.ISftpFile>();
                }
                catch (Exception ex)
                {
                    // Throw this session away and retry on a fresh one.
                    lastError = ex;
                    DropClientCore();
                    if (attempt < 2) Thread.Sleep(200);
                }
            }
            if (lastError != null)
            {
                AppLog.Error(typeof(SftpProvider), $"Listing SFTP folder '{path}' failed after reconnect.", lastError);
            }
            else
            {
                AppLog.Error(typeof(SftpProvider), $"Listing SFTP folder '{path}' failed because the session could not be opened.", null);
            }
            // Null means all three attempts failed, and callers pass it on unchanged.
            return null;
        }

        private FileObject MapToFileObject(Renci.SshNet.Sftp.ISftpFile item)
        {
            // LocalId and ParentId come from the user id plus the full remote path and its parent,
            // so the same remote path always maps to the same ids.
            var fileObject = new FileObject()
            {
                LocalId = Utils.GenLocalIdObject(userId, item.FullName),
                ParentId = Utils.GenLocalIdObject(userId, Utils.GetPathParentFolder(item.FullName)),
                UserId = userId,
                Name = item.Name,
                Path = item.FullName,
                Size = item.IsDirectory ? 0L : item.Length,
                IsFolder = item.IsDirectory,
                CreatedAt = item.LastWriteTimeUtc,
                LastModified = item.LastWriteTimeUtc,
            };
            // Folders get size 0 and no extension. Both date fields take the last write time,
            // since the attributes read here carry no separate creation time.
            if (!fileObject.IsFolder)
            {
                fileObject.ExtensionName = Utils.GetExtensionName(fileObject.Name);
            }
            return fileObject;
        }

        public Task<List<FileObject>?> GetListObjectsAsync(string path)
        {
            // Runs the blocking listing on the thread pool, so the caller does not block on
            // _sessionGate or network round trips.
            return Task.Run(() => GetListObjects(path));
        }

        // Listing entries that must never become drive objects: the dot entries, the
        // "_gsdata_" indexing folder, empty-folder placeholders and System Volume Information.
        public static bool IsListingNoise(string? name) =>
            name == "." || name == ".." || name == "_gsdata_"
            || (name?.EndsWith(".emptyfolder", StringComparison.OrdinalIgnoreCase) == true)
            || string.Equals(name, "System Volume Information", StringComparison.OrdinalIgnoreCase);

        public List<FileObject>? GetListObjects(string path)
        {
            lock (_sessionGate)
            {
                // The whole listing and mapping happen under the session lock, so concurrent
                // browse calls run one after another.
                var items = ListDirectoryCore(path);
                // Null means the listing failed; an empty list means the folder is empty or
                // missing.
                if (items == null)
                {
                    return null;
                }
                var fileObjects = new List<FileObject>();
                foreach (var item in items)
                {
                    if (IsListingNoise(item.Name))
                    {
                        continue;
                    }
                    fileObjects.Add(MapToFileObject(item));
                }
                return fileObjects;
            }
        }

        public List<FileObject>? GetListObjects(string path, EnumTypeObject enumTypeObject)
        {
            // A null listing stays null through the filter, so failures stay distinguishable from
            // empty results.
            var listFilesAndFolders = GetListObjects(path);
            if (listFilesAndFolders == null)
            {
                return null;
            }
            // Any type other than FILE or FOLDER returns the unfiltered list.
            return enumTypeObject switch
            {
                EnumTypeObject.FILE => listFilesAndFolders.Where(x => !x.IsFolder).ToList(),
                EnumTypeObject.FOLDER => listFilesAndFolders.Where(x => x.IsFolder).ToList(),
                _ => listFilesAndFolders
            };
        }

        public List<FileObject>? GetListFiles(string path)
        {
            lock (_sessionGate)
            {
                // A connect failure returns an empty list, not null, so an unreachable server
                // looks like a folder with no files.
                if (!ConnectCore() || sftp == null)
                {
                    return new List<FileObject>();
                }
                var files = new List<FileObject>();
                try
                {
                    // Only files are collected. Each carries its name, path and size, but no ids
                    // or dates.
                    CollectFilesRecursive(sftp, path, files);
                }
                catch (Exception ex)
                {
                    // On a failure the list is returned as it stood. The caller may get a partial
                    // tree, and the next call reconnects.
                    DropClientCore();
                    AppLog.Warn(typeof(SftpProvider), $"Walking SFTP folder '{path}' failed.", ex);
                }
                return files;
            }
        }

        private static void CollectFilesRecursive(SftpClient client, string path, List<FileObject> results)
        {
            List<Renci.SshNet.Sftp.ISftpFile> entries;
            try
            {
                // The listing is materialized right away, so all of its I/O happens under the
                // caller's lock.
                entries = client.ListDirectory(path).ToList();
            }
            catch (Exception)
            {
                // A folder that cannot be listed is skipped silently along with its subtree, while
                // the walk goes on with its siblings.
                return;
            }
            foreach (var item in entries)
            {
                if (IsListingNoise(item.Name))
                {
                    continue;
                }
                if (item.IsDirectory)
                {
                    // The walk is depth-first through directories. Its depth follows the remote
                    // tree, since each level adds one stack frame.
                    CollectFilesRecursive(client, item.FullName, results);
                }
                else
                {
                    results.Add(new FileObject
                    {
                        Name = item.Name,
                        Path = item.FullName,
                        Size = item.Length,
                        IsFolder = false,
                    });
                }
            }
        }

        /// <summary>Creates a folder if it is missing. Always returns null.</summary>
        public string? CreateFolder(string folderPath)
        {
            lock (_sessionGate)
            {
                try
                {
                    // Creates only folderPath itself with one CreateDirectory call. Unlike
                    // EnsureRemoteDirectory, it does not create missing parents.
                    if (!ConnectCore() || sftp == null)
                    {
                        return null;
                    }
                    // The Exists check keeps an existing folder from turning into an error.
                    if (!sftp.Exists(folderPath))
                    {
                        sftp.CreateDirectory(folderPath);
                    }
                    return null;
                }
                catch (Exception ex)
                {
                    DropClientCore();
                    AppLog.Error(typeof(SftpProvider), $"Creating SFTP folder '{folderPath}' failed.", ex);
                    return null;
                }
            }
        }

        private static void DeleteRecursive(SftpClient client, string path)
        {
            SftpFileAttributes attributes;
            try
            {
                // A path that is already gone counts as deleted, so deleting twice, or racing
                // another deleter, is not an error.
                attributes = client.GetAttributes(path);
            }
            catch (SftpPathNotFoundException)
            {
                return;
            }
            if (attributes.IsDirectory)
            {
                List<Renci.SshNet.Sftp.ISftpFile> children;
                try
                {
                    children = client.ListDirectory(path).ToList(); // materialize under the lock
                }
                catch (SftpPathNotFoundException)
                {
                    return;
                }
                // Children are deleted before their folder so the folder is empty when
                // DeleteDirectory runs.
                foreach (var child in children)
                {
                    if (child.Name == "." || child.Name == "..")
                    {
                        continue;
                    }
                    DeleteRecursive(client, child.FullName);
                }
                try
                {
                    client.DeleteDirectory(path);
                }
                catch (SftpPathNotFoundException)
                {
                    // Vanished between listing and deleting; equivalent to success.
                }
            }
            else
            {
                try
                {
                    client.DeleteFile(path);
                }
                catch (SftpPathNotFoundException)
                {
                }
            }
        }

        /// <summary>Deletes a remote file or folder tree.</summary>
        public void Delete(string path)
        {
            lock (_sessionGate)
            {
                try
                {
                    if (!ConnectCore() || sftp == null)
                    {
                        return;
                    }
                    // Checking existence first makes deleting a missing path a silent no-op.
                    if (sftp.Exists(path))
                    {
                        DeleteRecursive(sftp, path);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure drops the shared session and is logged, not rethrown; the caller
                    // is not told that the delete failed.
                    DropClientCore();
                    AppLog.Error(typeof(SftpProvider), "SFTP delete failed.", ex);
                }
            }
        }

        /// <summary>Renames a remote object with bounded connect retries, then updates the local index.</summary>
        public async Task Rename(string fromPath, string topath, CancellationToken cancellationToken, MemDbProvider? localDbProvider)
        {
            try
            {
                lock (_sessionGate)
                {
                    // ConnectCore is called back to back with no delay, so the bound is 16
                    // attempts, not a length of time.
                    int retries = 0;
                    while (!ConnectCore())
                    {
                        retries++;
                        if (retries > MAX_RETRY)
                        {
                            return;
                        }
                    }
                    // ConnectCore has just returned true, so sftp is not null here.
                    sftp!.RenameFile(fromPath, topath);
                }
                // The local index is updated only after the remote rename succeeded and only if
                // not cancelled. A rename that throws leaves the index alone.
                if (!cancellationToken.IsCancellationRequested && localDbProvider != null)
                {
                    // Outside _sessionGate: the local-db rename is async and must not hold the SFTP lock.
                    await localDbProvider.RenameObj(fromPath, topath);
                }
            }
            catch (Exception)
            {
                // The failure is swallowed and the session dropped. The caller sees a completed
                // task even when the remote rename failed.
                lock (_sessionGate)
                {
                    DropClientCore();
                }
            }
        }

        public void Move(string fromPath, string toPath)
        {
            lock (_sessionGate)
            {
                try
                {
                    // Unlike Rename, only one connect attempt is made, and the local index is not
                    // touched.
                    if (!ConnectCore() || sftp == null)
                    {
                        return;
                    }
                    // Uses the same rename call as Rename; a move is a rename to a path in another
                    // folder.
                    sftp.RenameFile(fromPath, toPath);
                }
                catch (Exception)
                {
                    DropClientCore();
                }
            }
        }

        public bool CheckExist(string path, bool isFolder)
        {
            lock (_sessionGate)
            {
                try
                {
                    if (!ConnectCore() || sftp == null)
                    {
                        return false;
                    }
                    if (!sftp.Exists(path))
                    {
                        return false;
                    }
                    // isFolder chooses which attribute must hold, so a directory checked with
                    // isFolder false returns false even though the path exists.
                    var attributes = sftp.GetAttributes(path);
                    return isFolder ? attributes.IsDirectory : attributes.IsRegularFile;
                }
                catch (Exception)
                {
                    DropClientCore();
                    return false;
                }
            }
        }

        public long GetSizeObj(string path, bool isFolder)
        {
            lock (_sessionGate)
            {
                try
                {
                    if (!ConnectCore() || sftp == null)
                    {
                        return 0;
                    }
                    // A folder's size is the sum of all files beneath it, from a full recursive
                    // listing, so large trees cost one round trip per subfolder.
                    if (isFolder)
                    {
                        var files = new List<FileObject>();
                        CollectFilesRecursive(sftp, path, files);
                        return files.Sum(x => x.Size);
                    }
                    return sftp.GetAttributes(path).Size;
                }
                catch (Exception)
                {
                    DropClientCore();
                    // Failure returns 0, which callers cannot tell apart from an empty file or
                    // folder.
                    return 0;
                }
            }
        }

        public void GetImageSourceFile(string path, string randomName)
        {
            try
            {
                // Pulls a file to %TEMP% for the image preview.
                string tempFolder = Path.GetTempPath();
                // Example: path "/pics/a.jpg" with randomName "x1" gives
                // "tmpImage_talbeMexDrive_x1.jpg" in the temp folder. A path with no dot gets no
                // extension.
                int extensionIndex = path.LastIndexOf('.');
                string extension = extensionIndex >= 0 ? path.Substring(extensionIndex) : string.Empty;
                string destination = Path.Combine(tempFolder, "tmpImage_talbeMexDrive_" + randomName + extension);
                // A dedicated session keeps this off the browsing connection.
                using var client = CreateClient();
                client.Connect();
                // File.Create truncates any earlier file with the same random name.
                using (var stream = File.Create(destination))
                {
                    client.DownloadFile(path, stream);
                }
                // Errors from any step are swallowed, so the caller learns only from whether the
                // temp file exists, and a failed download can leave a partial file behind.
                client.Disconnect();
            }
            catch (Exception)
            {
                /* best effort */
            }
        }

        /// <summary>
        /// Copies a stream in 80 KiB blocks, honoring pause/stop, updating the file's progress
        /// and throttling to the given KB/s limit when it is positive.
        /// </summary>
        private void CopyStream(Stream source, Stream destination, TaskDetailDto file, int bandwidthLimitKBps)
        {
            // An 81920-byte buffer, which is 80 KiB per read and write.
            byte[] buffer = new byte[81920];
            long transfered = 0;
            var stopwatch = DateTimeOffset.UtcNow;
            int bytesRead;
            while ((bytesRead = source.Read(buffer, 0, buffer.Length)) > 0)
            {
                // Pause blocks here between buffers while the streams stay open. If Pause tears
                // the session down meanwhile, the next read or write throws and the caller's retry
                // loop takes over.
                while (isPause)
                {
                    Thread.Sleep(500);
                    if (isStop)
                    {
                        // Stop returns without error, leaving a partial destination. Callers check
                        // isStop afterwards to decide the file's status.
                        return;
                    }
                }
                if (isStop)
                {
                    return;
                }
                destination.Write(buffer, 0, bytesRead);
                // Progress is clamped to TotalBytes, since a file that grew after TotalBytes was
                // read could otherwise show more than 100 percent.
                file.TransferedBytes += bytesRead;
                if (file.TransferedBytes > file.TotalBytes)
                {
                    file.TransferedBytes = file.TotalBytes;
                }
                // A zero-byte file reports 100 percent, which avoids dividing by zero.
                file.Percent = file.TotalBytes > 0 ? (file.TransferedBytes * 100.0) / file.TotalBytes : 100;
                RaiseThrottledProgressEvent();
                if (bandwidthLimitKBps > 0)
                {
                    // Throttle example: at 10 KB/s, bytesLimit is 10240. After one 81920-byte
                    // buffer, minTransferTime is 8 s; if 0.5 s have passed, the thread sleeps 7500
                    // ms. The counter starts at this call, so resumed bytes do not count.
                    transfered += bytesRead;
                    long bytesLimit = bandwidthLimitKBps * 1024L;
                    double elapsedSeconds = (DateTimeOffset.UtcNow - stopwatch).TotalSeconds;
                    double minTransferTime = (double)transfered / bytesLimit;
                    if (minTransferTime > elapsedSeconds)
                    {
                        Thread.Sleep((int)((minTransferTime - elapsedSeconds) * 1000));
                    }
                }
            }
        }

        /// <summary>
        /// Uploads the queued files in parallel. Each worker owns its own registry-backed
        /// SftpClient session for uploads and remote existence/size probes; the shared client
        /// is only used for the preparation calls.
        /// </summary>
        public void UploadManuals_MultipleFiles(TransferObject transferObject)
        {
            try
            {
                // The shared session is used only for the target-folder check and create. File
                // data later travels on worker sessions.
                Connect(); //initial connection for the non-parallel prepare calls (folder create/exists)
                // Make sure the destination exists before the parallel upload runs.
                if (!CheckExist(transferObject.TargetPath, true))
                {
                    CreateFolder(transferObject.TargetPath); // no-op on failure
                }
                // From here the instance describes this upload. Events raised from now on,
                // including STARTED, carry these values.
                taskDetailDtos = transferObject.Detail;
                taskDetailFolderDtos = transferObject.DetailFolder;
                isFolder = transferObject.IsFolder;
                currentTranferSource = transferObject.Path;
                currentTranferDestination = transferObject.TargetPath;
                currentTranferDestinationRaw = transferObject.TargetPathRaw;
                currentTypeTranfer = EnumTypeTranfer.Upload;
                driveType = transferObject.DriveType;
                eventId = transferObject.Id;
                OnTranferEvent(EnumStatusTranfer.STARTED);

                if (transferObject.DetailFolder != null)
                {
                    // Empty source folders are created on a background task that is not awaited.
                    // It can still be running while the file loop goes on, or after it ends, and
                    // it stops early once isStop is set.
                    Task.Factory.StartNew(() =>
                    {
                        foreach (var folderDto in transferObject.DetailFolder.Where(x => x.IsEmpty))
                        {
                            if (isStop)
                            {
                                break;
                            }
                            // The separator is added unless the target is the root: TargetPath "/"
                            // gives "/name", and "/docs" gives "/docs/name".
                            string emptyFolderPath = folderDto.TargetPath + (folderDto.TargetPath == "/" ? "" : "/") + Utils.GetNameFromLocalPath(folderDto.Path);
                            // This task uses the shared session, so it takes _sessionGate. It also
                            // shares the _remoteDirs cache with the file workers.
                            lock (_sessionGate)
                            {
                                try
                                {
                                    if (ConnectCore() && sftp != null)
                                    {
                                        EnsureRemoteDirectory(sftp, emptyFolderPath);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    DropClientCore();
                                    AppLog.Error(typeof(SftpProvider), $"Creating SFTP folder '{emptyFolderPath}' failed.", ex);
                                }
                            }
                        }
                    });
                }

                // With no files queued, the parallel block is skipped entirely; an empty folder
                // upload is handled by the else branch below.
                if (taskDetailDtos.Count > 0)
                {
                    // Bounded parallelism: each worker owns one session.
                    po.CancellationToken = cts.Token;
                    // Each worker keeps its own session, so parallelism is also the count of
                    // concurrent SSH sessions opened by this loop.
                    po.MaxDegreeOfParallelism = TransferSessions(NumberThreadUpload);
                    TransferDiagnostics.Log(typeof(SftpProvider), $"upload begin id={TransferDiagnostics.ShortId(eventId)} files={taskDetailDtos.Count} "
                        + $"bytes={taskDetailDtos.Sum(x => x.TotalBytes)} isFolder={isFolder} target={transferObject.TargetPath} "
                        + $"parallel={po.MaxDegreeOfParallelism} cpu={Environment.ProcessorCount} limitBandwidth={LimitBandwidth}");

                    // One SFTP session per worker thread, held for the whole run (acquired on
                    // first use, released at the end of the run).
                    using var workerSessions = new ThreadLocal<WorkerSession>(() => new WorkerSession(this), true);
                    // The inner try absorbs the expected cancellation. The outer finally releases
                    // sessions and renews cts even when another exception escapes the loop.
                    try
                    {
                        try
                        {
                            // Files already marked COMPLETED are skipped, so resubmitting the same
                            // detail list sends only what is left.
                            Parallel.ForEach(taskDetailDtos.Where(x => x.Status != StatusTaskEnum.COMPLETED), po, (file, loopStateFile) =>
                            {
                                // Each new file checks for stop first and cancels the whole loop,
                                // so queued files never start once a stop is seen.
                                if (isStop || uploadSourceGone)
                                {
                                    cts.Cancel();
                                    loopStateFile.Stop();
                                    return;
                                }
                                // Source folder disappeared: fail the whole folder now.
                                if (FailFolderUploadIfSourceGone(loopStateFile))
                                {
                                    return;
                                }
                                try
                                {
                                    // A file missing at start is marked FileMoved. In a folder
                                    // upload, force makes the whole folder fail without checking
                                    // the source folder itself.
                                    if (!File.Exists(file.Path))
                                    {
                                        file.Status = StatusTaskEnum.ERROR;
                                        file.FailedCode = EnumFailedCode.FileMoved;
                                        if (isFolder)
                                        {
                                            FailFolderUploadIfSourceGone(loopStateFile, force: true);
                                        }
                                        return;
                                    }
                                    else
                                    {
                                        // A file that Utils.IsLocked reports as locked fails at
                                        // once as FileInUse, without using the retry budget.
                                        if (Utils.IsLocked(file.Path))
                                        {
                                            file.Status = StatusTaskEnum.ERROR;
                                            file.FailedCode = EnumFailedCode.FileInUse;
                                            return;
                                        }
                                        file.Status = StatusTaskEnum.IN_PROGESS;
                                        // Checked again after IN_PROGESS is set, because another
                                        // worker may have flagged a stop or a missing source in
                                        // the meantime.
                                        if (uploadSourceGone || isStop)
                                        {
                                            file.Status = StatusTaskEnum.ERROR;
                                            file.FailedCode = EnumFailedCode.FileMoved;
                                            loopStateFile.Stop();
                                            return;
                                        }
                                        else
                                        {
                                            // The LocalId is built from the remote path the file
                                            // will land on, using the same join rule as the remote
                                            // path below.
                                            file.LocalId = Utils.GenLocalIdObject(userId, (file.TargetPath + (file.TargetPath == "/" ? "" : "/") + Utils.GetNameFromLocalPath(file.Path)));
                                            // TotalBytes is read from disk when the upload starts,
                                            // so edits made after the job was queued are picked
                                            // up.
                                            file.TotalBytes = new FileInfo(file.Path).Length;
                                            var fileStartTick = Environment.TickCount64;
                                            TransferDiagnostics.Log(typeof(SftpProvider), $"upload file begin id={TransferDiagnostics.ShortId(eventId)} name={Path.GetFileName(file.Path)} bytes={file.TotalBytes}");
                                            string remoteFilePath = file.TargetPath + (file.TargetPath == "/" ? "" : "/") + UtilsAwsS3.GetFileNameLocal(file.Path);
                                            // Per-file retry; a waited-out network drop resets the counter.
                                            var worker = workerSessions.Value!;
                                            int fileRetry = 0;
                                            // fileRetry runs from 0 to MAX_TRANSFER_RETRY,
                                            // allowing 11 attempts. Pauses and waited-out network
                                            // drops do not count against it.
                                            while (!isStop && fileRetry <= MAX_TRANSFER_RETRY)
                                            {
                                                SftpClient? client = null;
                                                try
                                                {
                                                    // While paused the worker waits before touching any
                                                    // session, because Pause has torn the sessions down.
                                                    while (isPause)
                                                    {
                                                        Thread.Sleep(500);
                                                        if (isStop)
                                                        {
                                                            cts.Cancel();
                                                            loopStateFile.Stop();
                                                            return;
                                                        }
                                                    }
                                                    var connectTick = Environment.TickCount64;
                                                    var pinnedReuse = worker.IsAlive;
                                                    // Returns the worker's pinned session, or opens and
                                                    // registers a new one if Pause, Stop or an error
                                                    // discarded it.
                                                    client = worker.Connect();
                                                    TransferDiagnostics.Log(typeof(SftpProvider), $"upload file connected id={TransferDiagnostics.ShortId(eventId)} name={Path.GetFileName(file.Path)} in={Environment.TickCount64 - connectTick}ms attempt={fileRetry + 1} reused={pinnedReuse} openSessions={OpenSessionCount()}");
                                                    // Uses this worker's own session. Because the cache
                                                    // is shared, only the first file in a folder pays
                                                    // for the directory round trips.
                                                    EnsureRemoteDirectory(client, file.TargetPath);
                                                    // Resume instead of restart: whatever is already on the server
                                                    // stays there; only the missing tail is sent.
                                                    long resumeOffset = 0;
                                                    // Resume offset comes from the remote size. If an
                                                    // earlier attempt left a partial remote file, only the tail past its
                                                    // length is sent, e.g. 40 MiB already on the server
                                                    // of a 100 MiB file leaves 60 MiB to send.
                                                    if (file.TransferedBytes > 0 && client.Exists(remoteFilePath))
                                                    {
                                                        // The remote size is trusted only after this file
                                                        // has made progress, so a file that has sent nothing
                                                        // starts fresh even if an old remote file exists.
                                                        resumeOffset = client.GetAttributes(remoteFilePath).Size;
                                                    }
                                                    // A remote file at least as large as the local one
                                                    // cannot be a prefix, so the upload restarts from
                                                    // zero. An exactly equal size is also sent again in
                                                    // full.
                                                    if (resumeOffset >= file.TotalBytes)
                                                    {
                                                        resumeOffset = 0;
                                                    }
                                                    file.TransferedBytes = resumeOffset;
                                                    // A limit of 0 means unthrottled.
                                                    int limit = LimitBandwidth && UploadLimit > 0 ? UploadLimit : 0;
                                                    // Fresh, unthrottled uploads go through UploadFile; throttled or
                                                    // resuming transfers use the chunked loop that seeks and throttles.
                                                    bool officialUpload = resumeOffset == 0 && limit <= 0;
                                                    TransferDiagnostics.Log(typeof(SftpProvider), $"upload file stream id={TransferDiagnostics.ShortId(eventId)} name={Path.GetFileName(file.Path)} resumeOffset={resumeOffset} officialUpload={officialUpload}");
                                                    // UploadFile is called with overwrite set to true,
                                                    // so a fresh upload replaces any existing remote
                                                    // file of that name.
                                                    if (officialUpload)
                                                    {
                                                        using var localStream = File.OpenRead(file.Path);
                                                        client.UploadFile(localStream, remoteFilePath, true, uploaded =>
                                                        {
                                                            // SSH.NET runs these callbacks on the thread pool: one may land after the file is done.
                                                            if (file.Status == StatusTaskEnum.COMPLETED) return;
                                                            long sent = (long)uploaded;
                                                            if (file.TotalBytes > 0 && sent > file.TotalBytes)
                                                            {
                                                                sent = file.TotalBytes;
                                                            }
                                                            file.TransferedBytes = sent;
                                                            file.Percent = file.TotalBytes > 0 ? (sent * 100.0) / file.TotalBytes : 100;
                                                            RaiseThrottledProgressEvent();
                                                        });
                                                    }
                                                    else
                                                    {
                                                        using var localStream = File.OpenRead(file.Path);
                                                        // OpenOrCreate keeps the bytes already on the server
                                                        // when resuming, whereas Create truncates for a
                                                        // fresh throttled upload.
                                                        using var remoteStream = client.Open(remoteFilePath, resumeOffset > 0 ? FileMode.OpenOrCreate : FileMode.Create, FileAccess.Write);
                                                        if (resumeOffset > 0)
                                                        {
                                                            // Both streams move to the same offset, so the byte
                                                            // at resumeOffset on disk lands at resumeOffset on
                                                            // the server.
                                                            localStream.Seek(resumeOffset, SeekOrigin.Begin);
                                                            remoteStream.Seek(resumeOffset, SeekOrigin.Begin);
                                                        }
                                                        CopyStream(localStream, remoteStream, file, limit);
                                                    }
                                                    // Pause discards this pinned session; the file stays
                                                    // IN_PROGESS and resumes onto a fresh session after Resume().
                                                    if (isPause && !isStop && !uploadSourceGone && file.TransferedBytes < file.TotalBytes)
                                                    {
                                                        worker.Discard();
                                                        continue;
                                                    }
                                                    // Stop or a missing source after the copy returns
                                                    // leaves the remote file partial, so the file is
                                                    // marked failed and the loop is cancelled.
                                                    if (isStop || uploadSourceGone)
                                                    {
                                                        if (file.Status != StatusTaskEnum.COMPLETED)
                                                        {
                                                            // Stop or source move mid-copy: the file never landed, so it
                                                            // must not be counted as completed.
                                                            file.Status = StatusTaskEnum.ERROR;
                                                            file.FailedCode = EnumFailedCode.FileMoved;
                                                        }
                                                        cts.Cancel();
                                                        loopStateFile.Stop();
                                                        return;
                                                    }
                                                    // Reached only when the copy finished with no pause
                                                    // or stop pending. The final values are written in
                                                    // case the last progress callback came before
                                                    // completion.
                                                    file.Status = StatusTaskEnum.COMPLETED;
                                                    file.TransferedBytes = file.TotalBytes;
                                                    file.Percent = 100;
                                                    RaiseThrottledProgressEvent();
                                                    TransferDiagnostics.Log(typeof(SftpProvider), $"upload file done id={TransferDiagnostics.ShortId(eventId)} name={Path.GetFileName(file.Path)} bytes={file.TotalBytes} in={Environment.TickCount64 - fileStartTick}ms attempts={fileRetry + 1}");
                                                    break;
                                                }
                                                catch (Exception error)
                                                {
                                                    // Any exception discards the pinned session, because
                                                    // the client may be left mid-request and unusable.
                                                    worker.Discard(); // throw the session away; the next attempt opens a fresh one
                                                    if (isStop)
                                                    {
                                                        break;
                                                    }
                                                    // A failure caused by Pause tearing down the session
                                                    // does not count as a retry. The loop returns to the
                                                    // pause wait at its top.
                                                    if (isPause)
                                                    {
                                                        continue;
                                                    }
                                                    TransferDiagnostics.Log(typeof(SftpProvider), $"upload file error id={TransferDiagnostics.ShortId(eventId)} name={Path.GetFileName(file.Path)} attempt={fileRetry + 1} transferred={file.TransferedBytes}/{file.TotalBytes} err={error.GetType().Name}: {error.Message}");
                                                    // A missing local file in a folder upload settles the
                                                    // whole folder immediately.
                                                    if (isFolder && IsLocalUploadSourceGone(error, file.Path))
                                                    {
                                                        file.Status = StatusTaskEnum.ERROR;
                                                        file.FailedCode = EnumFailedCode.FileMoved;
                                                        FailFolderUploadIfSourceGone(loopStateFile, force: true);
                                                        break;
                                                    }
                                                    // Network failures reset the retry budget once the
                                                    // link drop has been waited out.
                                                    if (TransferNetworkGate.LooksLikeNetworkFailure(error)
                                                        && TransferNetworkGate.TryWaitOutLinkDrop(() => isStop, out bool stopDuringWait))
                                                    {
                                                        // TryWaitOutLinkDrop takes the stop check as a
                                                        // callback, so a Stop during the wait ends this file
                                                        // without another attempt.
                                                        if (stopDuringWait)
                                                        {
                                                            break;
                                                        }
                                                        // After a waited-out drop the budget starts over, so
                                                        // a long outage followed by recovery does not use up
                                                        // the 11 attempts.
                                                        fileRetry = 0;
                                                        continue;
                                                    }
                                                    fileRetry++;
                                                    // The 11th ordinary failure ends the file. The
                                                    // failure code shows whether the last error looked
                                                    // like a network fault.
                                                    if (fileRetry > MAX_TRANSFER_RETRY)
                                                    {
                                                        file.Status = StatusTaskEnum.ERROR;
                                                        file.FailedCode = TransferNetworkGate.LooksLikeNetworkFailure(error) ? EnumFailedCode.ConnectionInterrupted : EnumFailedCode.UnknownError;
                                                        RaiseThrottledProgressEvent();
                                                        AppLog.Warn(typeof(SftpProvider), $"SFTP upload failed id={TransferDiagnostics.ShortId(eventId)} name={Path.GetFileName(file.Path)} attempts={fileRetry} err={error.GetType().Name}: {error.Message}");
                                                        TransferDiagnostics.Log(typeof(SftpProvider), $"{currentTypeTranfer} file failed id={TransferDiagnostics.ShortId(eventId)} name={Path.GetFileName(file.Path)} attempts={fileRetry} transferred={file.TransferedBytes}/{file.TotalBytes}");
                                                        break;
                                                    }
                                                    // One second between ordinary retries.
                                                    Thread.Sleep(1000);
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                    // Catches failures outside the retry loop, such as reading the
                                    // local file length, and fails only this file.
                                    file.Status = StatusTaskEnum.ERROR;
                                    file.FailedCode = EnumFailedCode.UnknownError;
                                }
                            });
                        }
                        catch (OperationCanceledException)
                        {
                            // expected when Stop()/Pause() cancels the parallel loop
                        }
                    }
                    finally
                    {
                        // Close this run's per-worker sessions.
                        foreach (var session in workerSessions.Values) { session.Dispose(); }
                        // Reset the token so a Resume() can run again.
                        cts.Dispose();
                        // A fresh source lets the next transfer on this instance run, since the
                        // old one may be cancelled.
                        cts = new CancellationTokenSource();
                    }
                    // Runs only after the loop and cleanup have finished. Because the background
                    // folder task is not awaited, it can still be running when this event is
                    // raised.
                    RaiseFinalStatusEvent();
                }
                else if (transferObject.IsFolder)
                {
                    // Source folder with no direct child files: create the destination folder,
                    // then report COMPLETED.
                    string folderIndexPath = transferObject.TargetPath + (transferObject.TargetPath == "/" ? "" : "/") + UtilsAwsS3.GetFileNameLocal(transferObject.Path);
                    // A folder upload with no files still creates the folder, named after the
                    // source, under the target before reporting COMPLETED.
                    if (!CheckExist(folderIndexPath, true))
                    {
                        CreateFolder(folderIndexPath);
                    }
                    OnTranferEvent(EnumStatusTranfer.COMPLETED);
                }
            }
            catch (Exception ex)
            {
                // Any exception that reaches here is logged, and no final status event is raised,
                // so subscribers last saw STARTED or a progress event.
                AppLog.Error(typeof(SftpProvider), "Upload transfer aborted (id=" + TransferDiagnostics.ShortId(eventId) + ")", ex);
                TransferDiagnostics.Log(typeof(SftpProvider), $"upload aborted id={TransferDiagnostics.ShortId(eventId)} err={ex.GetType().Name}: {ex.Message}");
            }
        }

        /// <summary>Download mirrors upload: each parallel file-download worker owns its own session.</summary>
        public void DownloadManuals_MultipleFiles(TransferObject transferObject, string folderDestination)
        {
            try
            {
                // Only the initial connect uses the shared session. Creating the local destination
                // below needs no remote call.
                Connect(); //initial session for the destination-folder prepare only (data transfer uses per-worker sessions)
                if (!Directory.Exists(folderDestination))
                {
                    Directory.CreateDirectory(folderDestination);
                }
                // Download state replaces whatever the previous transfer left. The raw destination
                // is not set here, so it keeps its earlier value.
                taskDetailDtos = transferObject.Detail;
                taskDetailFolderDtos = transferObject.DetailFolder;
                isFolder = transferObject.IsFolder;
                currentTranferSource = transferObject.Path;
                currentTranferDestination = folderDestination;
                currentTypeTranfer = EnumTypeTranfer.Download;
                driveType = transferObject.DriveType;
                eventId = transferObject.Id;
                OnTranferEvent(EnumStatusTranfer.STARTED);
                if (taskDetailDtos.Count > 0)
                {
                    po.CancellationToken = cts.Token;
                    // Download parallelism follows NumberThreadDownload under the same clamp rule
                    // as uploads.
                    po.MaxDegreeOfParallelism = TransferSessions(NumberThreadDownload);
                    TransferDiagnostics.Log(typeof(SftpProvider), $"download begin id={TransferDiagnostics.ShortId(eventId)} files={taskDetailDtos.Count} "
                        + $"bytes={taskDetailDtos.Sum(x => x.TotalBytes)} isFolder={isFolder} target={folderDestination} "
                        + $"parallel={po.MaxDegreeOfParallelism} cpu={Environment.ProcessorCount} limitBandwidth={LimitBandwidth}");
                    // Persistent per-worker sessions + 1 MiB streaming writes + ranged resume.
                    using var workerSessions = new ThreadLocal<WorkerSession>(() => new WorkerSession(this), true);
                    try
                    {
                        try
                        {
                            // Completed files are skipped, as in the upload loop.
                            Parallel.ForEach(taskDetailDtos.Where(x => x.Status != StatusTaskEnum.COMPLETED), po, (file, loopStateFile) =>
                            {
                                if (isStop)
                                {
                                    cts.Cancel();
                                    loopStateFile.Stop();
                                    return;
                                }
                                try
                                {
                                    // The LocalId comes from the remote source path, not from the
                                    // local destination.
                                    file.Status = StatusTaskEnum.IN_PROGESS;
                                    file.LocalId = Utils.GenLocalIdObject(userId, file.Path);
                                    var fileStartTick = Environment.TickCount64;
                                    TransferDiagnostics.Log(typeof(SftpProvider), $"download file begin id={TransferDiagnostics.ShortId(eventId)} name={Path.GetFileName(file.Path)}");
                                    // Each file's target folder is created on demand, which
                                    // rebuilds the remote tree locally one file at a time.
                                    if (!Directory.Exists(file.TargetPath))
                                    {
                                        Directory.CreateDirectory(file.TargetPath);
                                    }
                                    string localFilePath = Path.Combine(file.TargetPath, UtilsAwsS3.GetFileNameFromS3Path(file.Path));
                                    var worker = workerSessions.Value!;
                                    int fileRetry = 0;
                                    // Same budget as uploads: 11 counted attempts, with pauses and
                                    // waited-out network drops not counted.
                                    while (!isStop && fileRetry <= MAX_TRANSFER_RETRY)
                                    {
                                        SftpClient? client = null;
                                        try
                                        {
                                            while (isPause)
                                            {
                                                Thread.Sleep(500);
                                                if (isStop) { cts.Cancel(); loopStateFile.Stop(); return; }
                                            }
                                            var connectTick = Environment.TickCount64;
                                            var pinnedReuse = worker.IsAlive;
                                            client = worker.Connect();
                                            TransferDiagnostics.Log(typeof(SftpProvider), $"download file connected id={TransferDiagnostics.ShortId(eventId)} name={Path.GetFileName(file.Path)} in={Environment.TickCount64 - connectTick}ms attempt={fileRetry + 1} reused={pinnedReuse} openSessions={OpenSessionCount()}");
                                            // The size is read again from the server on every
                                            // attempt, so progress and the resume check use the
                                            // file's current remote length.
                                            file.TotalBytes = client.GetAttributes(file.Path).Size;
                                            long resumeOffset = 0;
                                            // The local length counts as a resume point only once
                                            // this file has made progress. A stale local file from
                                            // an earlier job is overwritten from zero.
                                            if (file.TransferedBytes > 0 && File.Exists(localFilePath))
                                            {
                                                resumeOffset = new FileInfo(localFilePath).Length;
                                            }
                                            if (resumeOffset >= file.TotalBytes)
                                            {
                                                resumeOffset = 0; // our copy is wrong/complete relative to the source
                                            }
                                            file.TransferedBytes = resumeOffset;
                                            int limit = LimitBandwidth && DownloadLimit > 0 ? DownloadLimit : 0;
                                            TransferDiagnostics.Log(typeof(SftpProvider), $"download file stream id={TransferDiagnostics.ShortId(eventId)} name={Path.GetFileName(file.Path)} bytes={file.TotalBytes} resumeOffset={resumeOffset}");
                                            // Only a fresh, unthrottled download takes the
                                            // library's asynchronous path; resumed or throttled
                                            // ones go through OpenRead and CopyStream.
                                            if (resumeOffset == 0 && limit == 0)
                                            {
                                                // Fresh, unthrottled downloads use DownloadFileAsync with a token
                                                // that Stop() can cancel.
                                                using var stopWatch = new CancellationTokenSource();
                                                // Registered so that Stop() can cancel this read
                                                // through CancelDownloads. Pause does not cancel it;
                                                // Pause stops it by tearing the session down.
                                                RegisterDownloadCancel(stopWatch);
                                                try
                                                {
                                                    // FileMode.Create truncates any earlier local copy.
                                                    // The 1 MiB buffer with SequentialScan cuts down on
                                                    // write calls, and FileShare.Read lets other readers
                                                    // open the file.
                                                    using (var localStream = new FileStream(localFilePath, FileMode.Create, FileAccess.Write, FileShare.Read, 1048576, FileOptions.SequentialScan))
                                                    {
                                                        var readProgress = new Progress<DownloadFileProgressReport>(report =>
                                                        {
                                                            // Progress<T> reports on the thread pool: one may land after the file is done.
                                                            if (file.Status == StatusTaskEnum.COMPLETED) return;
                                                            long copied = (long)report.TotalBytesDownloaded;
                                                            if (copied > file.TotalBytes && file.TotalBytes > 0) { copied = file.TotalBytes; }
                                                            file.TransferedBytes = copied;
                                                            file.Percent = file.TotalBytes > 0 ? (copied * 100.0) / file.TotalBytes : 100;
                                                            RaiseThrottledProgressEvent();
                                                        });
                                                        // Blocks this worker thread until the download ends.
                                                        // A cancelled token or a torn-down session surfaces
                                                        // here as an exception that the retry catch below
                                                        // handles.
                                                        client.DownloadFileAsync(file.Path, localStream, readProgress, stopWatch.Token).GetAwaiter().GetResult();
                                                    }
                                                }
                                                finally
                                                {
                                                    // Unregistered in finally, before the using
                                                    // declaration disposes the source, so
                                                    // CancelDownloads rarely meets a disposed source.
                                                    // When it does, its catch absorbs the error.
                                                    UnregisterDownloadCancel(stopWatch);
                                                }
                                            }
                                            else
                                            {
                                                using var remoteStream = client.OpenRead(file.Path);
                                                // OpenOrCreate keeps the local bytes when resuming.
                                                // Example: 30 MiB already on disk of a 100 MiB file
                                                // seeks both streams to 30 MiB and copies the
                                                // remaining 70 MiB.
                                                using var localStream = new FileStream(localFilePath, resumeOffset > 0 ? FileMode.OpenOrCreate : FileMode.Create, FileAccess.Write, FileShare.Read, 1048576, FileOptions.SequentialScan);
                                                if (resumeOffset > 0)
                                                {
                                                    // Continue from the local copy's length.
                                                    remoteStream.Seek(resumeOffset, SeekOrigin.Begin);
                                                    localStream.Seek(resumeOffset, SeekOrigin.Begin);
                                                }
                                                // CopyStream checks isPause every buffer and returns early;
                                                // the next session resumes from the local file's length.
                                                CopyStream(remoteStream, localStream, file, limit);
                                            }
                                            // An early return from CopyStream because of pause
                                            // leaves the file IN_PROGESS. Discarding the session
                                            // sends the worker back to wait at the loop top, and
                                            // the next attempt resumes from the local length.
                                            if (isPause && !isStop && file.TransferedBytes < file.TotalBytes)
                                            {
                                                worker.Discard();
                                                continue;
                                            }
                                            // On stop the partial local file stays on disk, and
                                            // the file keeps its IN_PROGESS status.
                                            if (isStop)
                                            {
                                                cts.Cancel();
                                                loopStateFile.Stop();
                                                return;
                                            }
                                            file.Status = StatusTaskEnum.COMPLETED;
                                            file.TransferedBytes = file.TotalBytes;
                                            file.Percent = 100;
                                            RaiseThrottledProgressEvent();
                                            TransferDiagnostics.Log(typeof(SftpProvider), $"download file done id={TransferDiagnostics.ShortId(eventId)} name={Path.GetFileName(file.Path)} bytes={file.TotalBytes} in={Environment.TickCount64 - fileStartTick}ms attempts={fileRetry + 1}");
                                            break;
                                        }
                                        catch (Exception error)
                                        {
                                            // A download failure caused by Pause tearing down the
                                            // session or by Stop cancelling the token lands here
                                            // and is sorted by the flag checks below, not counted
                                            // as a retry.
                                            worker.Discard();
                                            if (isStop)
                                            {
                                                break;
                                            }
                                            if (isPause)
                                            {
                                                continue;
                                            }
                                            TransferDiagnostics.Log(typeof(SftpProvider), $"download file error id={TransferDiagnostics.ShortId(eventId)} name={Path.GetFileName(file.Path)} attempt={fileRetry + 1} transferred={file.TransferedBytes}/{file.TotalBytes} err={error.GetType().Name}: {error.Message}");
                                            // Network failures reset the budget once the link drop
                                            // has been waited out.
                                            if (TransferNetworkGate.LooksLikeNetworkFailure(error)
                                                && TransferNetworkGate.TryWaitOutLinkDrop(() => isStop, out bool stopDuringWait))
                                            {
                                                if (stopDuringWait)
                                                {
                                                    break;
                                                }
                                                fileRetry = 0;
                                                continue;
                                            }
                                            // Ordinary failures count toward the budget in the
                                            // same way as uploads, with a one-second gap between
                                            // attempts.
                                            fileRetry++;
                                            if (fileRetry > MAX_TRANSFER_RETRY)
                                            {
                                                file.Status = StatusTaskEnum.ERROR;
                                                file.FailedCode = TransferNetworkGate.LooksLikeNetworkFailure(error) ? EnumFailedCode.ConnectionInterrupted : EnumFailedCode.UnknownError;
                                                RaiseThrottledProgressEvent();
                                                AppLog.Warn(typeof(SftpProvider), $"SFTP download failed id={TransferDiagnostics.ShortId(eventId)} name={Path.GetFileName(file.Path)} attempts={fileRetry} err={error.GetType().Name}: {error.Message}");
                                                TransferDiagnostics.Log(typeof(SftpProvider), $"{currentTypeTranfer} file failed id={TransferDiagnostics.ShortId(eventId)} name={Path.GetFileName(file.Path)} attempts={fileRetry} transferred={file.TransferedBytes}/{file.TotalBytes}");
                                                break;
                                            }
                                            Thread.Sleep(1000);
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                    file.Status = StatusTaskEnum.ERROR;
                                    file.FailedCode = EnumFailedCode.UnknownError;
                                }
                            });
                        }
                        catch (OperationCanceledException)
                        {
                            // expected when Stop()/Pause() cancels the parallel loop
                        }
                    }
                    finally
                    {
                        // Disposing each worker's session also removes it from sftpDictionary.
                        // Sessions Stop or Pause already closed are simply released.
                        foreach (var session in workerSessions.Values) { session.Dispose(); }
                        // Reset the token so a Resume() can run again.
                        cts.Dispose();
                        cts = new CancellationTokenSource();
                    }
                    RaiseFinalStatusEvent();
                }
                else
                {
                    // Nothing queued: create the source folder locally and report COMPLETED.
                    string folderIndexPath = Path.Combine(folderDestination, UtilsAwsS3.GetFileNameFromS3Path(transferObject.Path));
                    // With nothing queued, a folder named after the source is created locally and
                    // COMPLETED is reported, for both folder and single-file jobs.
                    if (!Directory.Exists(folderIndexPath))
                    {
                        Directory.CreateDirectory(folderIndexPath);
                    }
                    OnTranferEvent(EnumStatusTranfer.COMPLETED);
                }
            }
            catch (Exception ex)
            {
                // As with uploads, an exception reaching here is logged and no final status event
                // is raised.
                AppLog.Error(typeof(SftpProvider), "Download transfer aborted (id=" + TransferDiagnostics.ShortId(eventId) + ")", ex);
                TransferDiagnostics.Log(typeof(SftpProvider), $"download aborted id={TransferDiagnostics.ShortId(eventId)} err={ex.GetType().Name}: {ex.Message}");
            }
        }

        // Every parallel worker owns one registry session for the whole run, acquired on first use
        // and released once when the run ends.
        private sealed class WorkerSession : IDisposable
        {
            private readonly SftpProvider _owner;
            /// <summary>
            /// A random slot id per worker keeps registry entries from colliding, however many
            /// workers or runs are active.
            /// </summary>
            private readonly string _slotId = Guid.NewGuid().ToString("N");
            private SftpClient? _client;

            public WorkerSession(SftpProvider owner) { _owner = owner; }

            /// <summary>
            /// Both a null client and a client whose IsConnected throws after teardown count as not
            /// alive.
            /// </summary>
            public bool IsAlive
            {
                get { try { return _client != null && _client.IsConnected; } catch (Exception) { return false; } }
            }

            public SftpClient Connect()
            {
                // After Pause or Stop disposed this client through the registry, IsAlive is false,
                // so the next call releases it and connects a new session.
                if (IsAlive) { return _client!; }
                // The pinned session died: release it and open a fresh one.
                Release();
                var created = _owner.CreateClient();
                // If connecting fails, the new client is disposed and the error rethrown. _client
                // is already null from Release, so the next attempt starts clean.
                try { created.Connect(); } catch { try { created.Dispose(); } catch (Exception) { /* already gone */ } throw; }
                _client = created;
                // Registered only after a successful connect, so the registry never holds a client
                // that failed its handshake.
                _owner.TrackSession(_slotId, created);
                return created;
            }

            public void Discard() { Release(); }

            public void Dispose() { Release(); }

            private void Release()
            {
                var client = _client;
                _client = null;
                if (client == null) { return; }
                // Untracked before disposal so teardown paths iterating the registry stop seeing
                // it. A second dispose after Stop already disposed it is absorbed below.
                _owner.UntrackSession(_slotId);
                try { client.Dispose(); } catch (Exception) { /* reaper/teardown */ }
            }
        }

        // Folder uploads: once the source folder is confirmed missing, stop all workers,
        // mark the files not yet transferred as missing, drop in-flight sessions and
        // report an error once.
        private bool FailFolderUploadIfSourceGone(ParallelLoopState loopState, bool force = false)
        {
            // Single-file uploads never take the folder path, even when their own file is missing.
            if (!isFolder)
            {
                return false;
            }
            lock (_object!)
            {
                // Without force, the source folder is checked on disk until the first time it is
                // found missing. force skips that check.
                if (!force && !uploadSourceGone && !FolderUploadSource.DirectoryMissing(true, currentTranferSource))
                {
                    return false;
                }
                // Only the first caller performs the teardown. Later callers just stop their loop
                // and report true, so the steps below run once per transfer.
                if (uploadSourceGone)
                {
                    loopState?.Stop();
                    return true;
                }
                // isStop is set as well, so every polling point in the workers and CopyStream ends
                // its work.
                uploadSourceGone = true;
                isStop = true;
            }
            // Runs outside the lock, so other workers are not blocked while the records are
            // updated.
            FolderUploadSource.MarkIncompleteMissing(taskDetailDtos);
            try { cts.Cancel(); } catch (Exception) { /* already cancelled */ }
            // Tearing sessions down makes in-flight uploads throw at once instead of finishing
            // their current file.
            DropInFlightUploads();
            OnTranferEvent(EnumStatusTranfer.ERROR);
            loopState?.Stop();
            return true;
        }

        // A failed upload counts as a moved source when the local file is not found.
        private static bool IsLocalUploadSourceGone(Exception ex, string path)
        {
            // Checks the file on disk as a fallback, since a removed file can surface as another
            // exception type, such as an IOException.
            return ex is FileNotFoundException || ex is DirectoryNotFoundException || !File.Exists(path);
        }

        // Closes every open worker session so the remaining uploads fail out promptly.
        private void DropInFlightUploads()
        {
            // The same teardown as Stop and Pause, limited to worker sessions; the shared browsing
            // session stays open.
            lock (sftpDictionary)
            {
                foreach (var client in sftpDictionary.Values)
                {
                    try
                    {
                        client.Disconnect();
                        client.Dispose();
                    }
                    catch (Exception) { /* torn-down session */ }
                }
                sftpDictionary.Clear();
            }
        }

        private void RaiseFinalStatusEvent()
        {
            // A user stop wins over file states, even if every file happened to finish.
            if (isClickStop)
            {
                OnTranferEvent(EnumStatusTranfer.STOP);
                return;
            }
            // Example: 10 files, 8 COMPLETED and 2 ERROR give ERROR; 10 COMPLETED give COMPLETED;
            // 7 COMPLETED with 3 still pending or IN_PROGESS also give ERROR.
            int completedCount = taskDetailDtos!.Count(x => x.Status == StatusTaskEnum.COMPLETED);
            int erroredCount = taskDetailDtos!.Count(x => x.Status == StatusTaskEnum.ERROR);
            TransferDiagnostics.Log(typeof(SftpProvider), $"final id={TransferDiagnostics.ShortId(eventId)} type={currentTypeTranfer} "
                + $"completed={completedCount} failed={erroredCount} total={taskDetailDtos!.Count}");
            if (completedCount + erroredCount == taskDetailDtos!.Count)
            {
                // Every file reached a terminal state; any error makes the whole transfer an error.
                OnTranferEvent(erroredCount > 0 ? EnumStatusTranfer.ERROR : EnumStatusTranfer.COMPLETED);
            }
            else
            {
                // Some files never reached a final state, for example because a Stop without the
                // STOP event ended the loop or a wait was interrupted, and this is reported as
                // ERROR.
                OnTranferEvent(EnumStatusTranfer.ERROR);
            }
        }
        // Throttles progress events to at most one every sleepEventRaise ms across all parallel workers.
        private void RaiseThrottledProgressEvent()
        {
            // OnTranferEvent runs inside this lock, so a slow subscriber holds up progress
            // reporting for every worker.
            lock (_object!)
            {
                // Example with sleepEventRaise 50: calls at 1000, 1030 and 1055 ms raise at 1000,
                // skip 1030 and raise at 1055.
                var nowTick = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                if (nowTick - lastEventRaize >= sleepEventRaise)
                {
                    // Never report progress while paused or stopped; Stop()/Pause() already
                    // raised the definitive event.
                    if (!isStop && !isPause)
                    {
                        OnTranferEvent(EnumStatusTranfer.IN_PROGESS);
                    }
                    // The timestamp advances even when the event is held back while paused, so
                    // throttling carries on through a pause.
                    lastEventRaize = nowTick;
                }
            }
        }
        // Pipeline counting helpers for WaitForPipelines.
        private void EnterPipeline()
        {
            lock (_pipelineLock) { _activePipelines++; }
        }

        private void ExitPipeline()
        {
            lock (_pipelineLock)
            {
                // The count never drops below zero, so an extra exit cannot leave a negative count
                // that makes waits end early.
                if (_activePipelines > 0) { _activePipelines--; }
                Monitor.PulseAll(_pipelineLock);
            }
        }

        // Bounded wait (5 s) for live pipelines to unwind before the sessions are torn down.
        private void WaitForPipelines()
        {
            lock (_pipelineLock)
            {
                // The wait is capped at 5 s, so Stop or Pause goes ahead with teardown even if
                // some work has not finished.
                long deadline = Environment.TickCount64 + 5000;
                while (_activePipelines > 0 && Environment.TickCount64 < deadline)
                {
                    int remaining = (int)(deadline - Environment.TickCount64);
                    if (remaining <= 0) { break; }
                    // Monitor.Wait releases _pipelineLock while waiting. The 200 ms slice makes
                    // the deadline get checked again even if no pulse arrives.
                    Monitor.Wait(_pipelineLock, Math.Min(remaining, 200));
                }
            }
        }

        // Registry of download cancel tokens so Stop() can abort in-flight DownloadFileAsync reads.
        private void RegisterDownloadCancel(CancellationTokenSource source)
        {
            lock (_downloadCancels) { _downloadCancels.Add(source); }
        }

        private void UnregisterDownloadCancel(CancellationTokenSource source)
        {
            lock (_downloadCancels) { _downloadCancels.Remove(source); }
        }

        private void CancelDownloads()
        {
            CancellationTokenSource[] snapshot;
            // A snapshot is taken so Cancel runs outside the lock. Cancellation callbacks and
            // concurrent register or unregister calls then cannot block on it.
            lock (_downloadCancels) { snapshot = _downloadCancels.ToArray(); }
            foreach (var source in snapshot)
            {
                try { source.Cancel(); } catch (Exception) { /* owner is disposing it */ }
            }
        }

        /// <summary>Stops the transfer and tears down every open session.</summary>
        public void Stop(bool isRaiseStop = true)
        {
            // The flags are set before anything is torn down, so workers that fail on the closed
            // sessions see a stop instead of counting a retry.
            isStop = true;
            isClickStop = isRaiseStop;
            // Downloads on the asynchronous path are cancelled through their tokens; chunked
            // copies notice isStop at their next buffer.
            CancelDownloads();
            WaitForPipelines();
            // Closes the shared browsing session as well, so the next browse call reconnects.
            Disconnect();
            // Closes every worker session still registered. Workers then fail at their next
            // request, and their WorkerSession later releases the already disposed client.
            lock (sftpDictionary)
            {
                foreach (var client in sftpDictionary.Values)
                {
                    try
                    {
                        client.Disconnect();
                        client.Dispose();
                    }
                    catch (Exception)
                    {
                        /* torn-down session */
                    }
                }
                sftpDictionary.Clear();
            }
            // With isRaiseStop false the caller suppresses the STOP event, and the final status is
            // then worked out from file states.
            if (isRaiseStop)
            {
                OnTranferEvent(EnumStatusTranfer.STOP);
            }
        }

        /// <summary>Pauses the transfer and tears down every open session.</summary>
        public void Pause()
        {
            try
            {
                // Ignored when already paused or stopped, so repeated Pause calls do not raise
                // PAUSED twice.
                if (!isPause && !isStop)
                {
                    isPause = true; // set first so the running loops read it straight away
                    // Sessions are torn down rather than kept idle. Each worker opens a new one
                    // after Resume, and the file continues from its resume offset.
                    WaitForPipelines();
                    Disconnect();
                    lock (sftpDictionary)
                    {
                        foreach (var client in sftpDictionary.Values)
                        {
                            try
                            {
                                client.Disconnect();
                                client.Dispose();
                            }
                            catch (Exception)
                            {
                                /* session already torn down */
                            }
                        }
                        sftpDictionary.Clear();
                    }
                    // PAUSED is raised after teardown, and the throttle does not raise progress
                    // events until Resume clears isPause.
                    OnTranferEvent(EnumStatusTranfer.PAUSED);
                }
            }
            catch (Exception)
            {
                /* best effort */
            }
        }

        public void Resume()
        {
            try
            {
                if (isPause)
                {
                    // RESUMED is raised before isPause is cleared, so no worker can report
                    // progress ahead of it.
                    OnTranferEvent(EnumStatusTranfer.RESUMED);
                    isPause = false;
                }
            }
            catch (Exception)
            {
                /* best effort */
            }
        }

        public bool CheckInternet()
        {
            try
            {
                using var ping = new Ping();
                // An ICMP echo to the SFTP host with a 3000 ms timeout. It does not test the SFTP
                // port, and hosts that block ping report false even when SFTP works.
                return ping.Send(host, 3000).Status == IPStatus.Success;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Raises the transfer event with the current state; logs a diagnostic line first when enabled.
        /// </summary>
        public void OnTranferEvent(EnumStatusTranfer status)
        {
            // The byte totals are added up only for the diagnostic line; the event arguments get
            // their aggregates from FillAggregates.
            if (TransferDiagnostics.Enabled)
            {
                long transferred = 0, total = 0;
                var details = taskDetailDtos;
                for (int i = 0; i < details.Count; i++)
                {
                    transferred += details[i].TransferedBytes;
                    total += details[i].TotalBytes;
                }
                int openSessions;
                lock (sftpDictionary) { openSessions = sftpDictionary.Count; }
                TransferDiagnostics.Log(typeof(SftpProvider), $"raise {status} id={TransferDiagnostics.ShortId(eventId)} type={currentTypeTranfer} "
                    + $"transferred={transferred}/{total} files={details.Count} openSessions={openSessions} "
                    + $"subscribers={tranferEvent?.GetInvocationList().Length ?? 0}");
            }
            // A new args object is built for each event, but TaskDetailDtos is the live list that
            // workers keep changing after the event is raised.
            var args = new TranferEventArgs()
            {
                Status = status,
                EventId = eventId,
                SourcePath = currentTranferSource,
                DestinationPath = currentTranferDestination,
                DestinationPathRaw = currentTranferDestinationRaw,
                IsFolder = isFolder,
                Type = currentTypeTranfer,
                DriveType = driveType,
                TaskDetailDtos = taskDetailDtos,
                TaskDetailFolderDtos = taskDetailFolderDtos,
                LastTimestampTransfered = DateTimeOffset.Now.ToUnixTimeMilliseconds(),
            };
            args.FillAggregates(taskDetailDtos);
            // Subscribers run on the raising thread; for progress this is inside the throttle
            // lock, so a handler that blocks holds up every worker's progress reporting.
            tranferEvent?.Invoke(this, args);
        }
    }
}
