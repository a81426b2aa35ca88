/*
 * Keeps an in-memory picture of the INPUT and OUTPUT remote drives and a SQLite-backed picture of
 * the X drive, refreshing each from SFTP and, in S3 mode, from S3 listings. It also runs
 * user-started uploads and downloads through a sequential transfer queue. Folder listings are
 * reconciled into MemDbProvider rows by local id, and a per-folder sequence number keeps an older
 * response from overwriting a newer one. Each transfer gets its own provider, registered by
 * transfer id in sftpDictionary or awsDictionary, and cancellation is coordinated through
 * cancelDictionary, which both Stop and the worker thread check. Provider events come back through
 * TranferEvent, which updates cache statuses, closes the history entry through ApiProvider and
 * forwards the event to subscribers. The constructor builds every cache and provider, and
 * WaitingFirstInit must seed the root rows before folder lookups by path can find anything.
 */
using SollaTro.Core.Dto.Content;
using SollaTro.Core.Dto.Content.Tasks;
using SollaTro.Core.Entity.Sync;
using SollaTro.Core.Enums.Explorer;
using SollaTro.Core.Enums.Tasks;
using SollaTro.Core.Common;
using SollaTro.Core.Enums.Sync;
using SollaTro.Sync.Event;
using SollaTro.Sync.Interface;
using SollaTro.Sync.Model;
using SollaTro.Sync.Util;
using SollaTro.Core.Sync.Enum;
using SollaTro.Core.Sync.Model;
using SollaTro.Sync.Provider;
using Newtonsoft.Json;
using System.Collections.Concurrent;

namespace SollaTro.Sync.Provider
{
    /// <summary>
    /// Owns the local image of the INPUT drive: object graph, transfer queues and server providers.
    /// </summary>
    public partial class TalbemexSyncAppProvider : ITalbemexSyncAppProvider
    {
        /// <summary>
        /// Connection settings kept so that every queued transfer can open its own session. The
        /// bucket, repository and access keys feed AwsS3Provider, and the host, port, username and
        /// password feed SftpProvider.
        /// </summary>
        private readonly string accessKeyId;
        private readonly string secretKey;
        private readonly string bucket;
        private readonly string repository;
        private readonly string host;
        private readonly int port;
        private readonly string username;
        private readonly string userId;
        private readonly string password;
        /// <summary>
        /// Passed unchanged into every history-log call made through apiProvider.
        /// </summary>
        private readonly string version;
        /// <summary>
        /// INPUT cache, built with the input flag true. UpdateChildOfFolderCore reads that flag
        /// back through isInput to choose the listing source and the key prefix.
        /// </summary>
        public MemDbProvider localDbProvider;
        /// <summary>
        /// OUTPUT cache, built with the input flag false, so listings for it come from
        /// sftpProviderOutput and, in S3 mode, from awsS3ProviderOutput as well.
        /// </summary>
        public MemDbProvider localDbProviderOutput;
        public SqliteLocalDbProvider xStorageDbProvider;
        /// <summary>
        /// Long-lived browsing sessions used for listing, create, rename, delete and size queries.
        /// Transfers never use them and open fresh sessions instead.
        /// </summary>
        public SftpProvider sftpProvider;
        public SftpProvider sftpProviderOutput;
        /// <summary>
        /// Created only when the transfer type is not Sftp and null otherwise, which is why
        /// awsS3ProviderOutput is read with ?. throughout.
        /// </summary>
        public AwsS3Provider awsS3Provider;
        public AwsS3Provider awsS3ProviderOutput;
        public ApiProvider apiProvider;
        public SqliteSaveInfoProvider saveInfoProvider;
        /// <summary>
        /// Fixed at construction. It decides which backend transfers use and which of the two
        /// provider dictionaries Pause, Resume, Stop and Logout look in.
        /// </summary>
        public EnumTranferServerType enumTypeTranfer { get; }
        public event EventHandler<TranferEventArgs> tranferEvent;
        /// <summary>
        /// Running per-transfer providers keyed by transfer id. An entry is removed by
        /// StopProvider, by a terminal event in OnTranferEvent, or by Logout.
        /// </summary>
        private readonly ConcurrentDictionary<string, SftpProvider> sftpDictionary = new();
        private readonly ConcurrentDictionary<string, AwsS3Provider> awsDictionary = new();
        /// <summary>
        /// Set of cancelled transfer ids, in which the value is the id itself. Stop adds to it, and
        /// the workers check it both before and after registering their provider. Enqueuing the
        /// same id again removes the entry so the new run is not skipped.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> cancelDictionary = new();
        /// <summary>
        /// Holds true while a background refresh of a folder key is scheduled or running. The
        /// finally block of UpdateChildOfFolderCore sets it back to false, which lets
        /// PushJobGetList schedule that folder again.
        /// </summary>
        private readonly ConcurrentDictionary<string, bool> jobGetListDictionary = new();
        /// <summary>
        /// Built in the constructor with StartQueuedWorker as its start callback, so the queue
        /// decides when a worker thread is created.
        /// </summary>
        private readonly SequentialTransferQueue _transferQueue;
        /// <summary>
        /// Coalesces concurrent foreground refreshes that share a FolderListKey into one run of
        /// UpdateChildOfFolderCore.
        /// </summary>
        private readonly FolderRefreshGate _folderRefreshGate = new();
        // Last-response-wins guard: a sequence number taken before a folder listing
        // starts is applied only if no newer listing for that folder has landed yet.
        private readonly ConcurrentDictionary<string, int> _folderListStarted = new();
        /// <summary>
        /// Highest sequence number applied so far for each folder key. It is read and written only
        /// while _folderListApplyLock is held.
        /// </summary>
        private readonly ConcurrentDictionary<string, int> _folderListApplied = new();
        /// <summary>
        /// A single lock shared by all folders. Besides guarding the sequence check, it serializes
        /// the delete, update and add steps, so two listings never interleave on the caches.
        /// </summary>
        private readonly object _folderListApplyLock = new();
        /// <summary>
        /// Bandwidth settings are copied into each per-transfer provider when it is built. SFTP
        /// providers also receive the S3 upload and download figures as constructor arguments.
        /// </summary>
        private bool LimitBandwidth = false;
        private bool LimitBandwidthS3 = false;
        private int UploadLimitS3 = 0;
        private int DownloadLimitS3 = 0;
        private int UploadLimit = 10;
        private int DownloadLimit = 10;
        /// <summary>
        /// Passed as-is into every AwsS3Provider created here, both the browsing pair and the
        /// per-transfer ones.
        /// </summary>
        private readonly bool _cloudflare;
        private readonly Amazon.Runtime.AWSCredentials _storageCredentials;
        private readonly string _serviceUrl;
        private readonly string _privateKeyPem;
        /// <summary>
        /// Optional. When it is null, UpdateLogSmart writes a SYNC_INPUT_TO_Z history entry instead
        /// of submitting the uploaded path.
        /// </summary>
        private readonly SyncInputJobCoordinator? _syncJobs;

        public TalbemexSyncAppProvider(EnumTranferServerType enumTypeTranfer, string username, string userId, string password,
            string userToken, string version,
            string ipSftp, int portSftp,
            string bucket, string repository, string accessKey, string secretKey,
            bool isLimitBandwidth = false,
            int uploadLimit = 10,
            int downloadLimit = 10,
            bool isLimitBandwidthS3 = false,
            int uploadLimitS3 = 0,
            int downloadLimitS3 = 0,
            string? saveInfoDbPath = null,
            string? xStorageDbPath = null,
            bool cloudflare = true,
            Amazon.Runtime.AWSCredentials? storageCredentials = null,
            string? serviceUrl = null,
            string? privateKeyPem = null,
            SyncInputJobCoordinator? syncJobs = null)
        {
            // The queue is created first, so its callback, StartQueuedWorker, is already bound
            // before any other state is set.
            _transferQueue = new SequentialTransferQueue(StartQueuedWorker);
            this.version = version;
            this.username = username;
            this.userId = userId;
            this.password = password;
            this.enumTypeTranfer = enumTypeTranfer;
            this.host = ipSftp;
            this.port = portSftp;
            this.accessKeyId = accessKey;
            this.secretKey = secretKey;
            this.bucket = bucket;
            this.repository = repository;
            this.LimitBandwidth = isLimitBandwidth;
            this.UploadLimit = uploadLimit;
            this.DownloadLimit = downloadLimit;
            this.LimitBandwidthS3 = isLimitBandwidthS3;
            this.UploadLimitS3 = uploadLimitS3;
            this.DownloadLimitS3 = downloadLimitS3;
            _cloudflare = cloudflare;
            _storageCredentials = storageCredentials;
            _serviceUrl = serviceUrl;
            _privateKeyPem = privateKeyPem;
            _syncJobs = syncJobs;

            // A null path is passed through to the providers, which choose their own default
            // location.
            saveInfoProvider = new SqliteSaveInfoProvider(saveInfoDbPath);
            localDbProvider = new MemDbProvider(userId, userToken, true);
            localDbProviderOutput = new MemDbProvider(userId, userToken, false);
            xStorageDbProvider = new SqliteLocalDbProvider(userId, userToken, xStorageDbPath);
            
            // The password slot is saved as an empty string; the password argument itself is not
            // persisted by this call.
            SaveInfo(userId, username, "", userToken, enumTypeTranfer);

            // The sftp service publishes "<user>" for INPUT and "<user>_" for OUTPUT,
            // so the two listing roles keep their own sessions.
            sftpProvider = new SftpProvider(username, userId, password, ipSftp, portSftp, false, 10, 10, 0, 0, _privateKeyPem);
            // Both browsing sessions are opened with bandwidth limiting off and the fixed figures
            // 10, 10, 0 and 0, whatever limits the caller passed in.
            sftpProviderOutput = new SftpProvider(username + "_", userId, password, ipSftp, portSftp, false, 10, 10, 0, 0, _privateKeyPem);

            // In SFTP mode only the two browsing sessions raise transfer events here. In S3 mode
            // the S3 pair is subscribed instead, and the SFTP sessions stay unsubscribed.
            if (enumTypeTranfer == EnumTranferServerType.Sftp)
            {
                sftpProvider.tranferEvent += TranferEvent;
                sftpProviderOutput.tranferEvent += TranferEvent;
            }
            else
            {
                awsS3Provider = new AwsS3Provider(userId, bucket, accessKeyId, secretKey, repository, false, 0, 0, _cloudflare, _storageCredentials, _serviceUrl);
                awsS3Provider.tranferEvent += TranferEvent;
                // The OUTPUT side uses the repository name with "_output" appended, for example
                // "abc" becomes "abc_output". The per-transfer download workers rebuild the same
                // name.
                awsS3ProviderOutput = new AwsS3Provider(userId, bucket, accessKeyId, secretKey, repository + "_output", false, 0, 0, _cloudflare, _storageCredentials, _serviceUrl);
                awsS3ProviderOutput.tranferEvent += TranferEvent;
            }

            // Created last. The history-logging and detect-change reporting below depend on it.
            apiProvider = new ApiProvider(userId, username, userToken);
        }

        public void UpdateLimitBandwidth(bool isLimitBandwidth = false, int uploadLimit = 10, int downloadLimit = 10, 
            bool isLimitBandwidthS3 = false, int uploadLimitS3 = 0, int downloadLimitS3 = 0)
        {
            this.LimitBandwidth = isLimitBandwidth;
            this.UploadLimit = uploadLimit;
            this.DownloadLimit = downloadLimit;
            this.LimitBandwidthS3 = isLimitBandwidthS3;
            this.UploadLimitS3 = uploadLimitS3;
            this.DownloadLimitS3 = downloadLimitS3;
            // Transfers already running over SFTP take the new limits from their next file.
            foreach (var sftp in sftpDictionary.Values)
            {
                // Only SFTP providers already in flight are updated. Running S3 transfers keep
                // their limits, and the new S3 figures reach only providers created after this
                // call.
                sftp.LimitBandwidth = isLimitBandwidth;
                sftp.UploadLimit = uploadLimit;
                sftp.DownloadLimit = downloadLimit;
            }
        }

        public async Task WaitingFirstInit()
        {
            try
            {
                // The steps run in a fixed order: INPUT root, INPUT "/" listing, OUTPUT root,
                // OUTPUT "/" listing, then the X root. A listing failure is only logged and the
                // next step still runs. A failed root init jumps to the outer catch and skips
                // every later step.
                await localDbProvider.InitRootObject(userId);
                try
                {
                    // Calls the core method directly with updateChildFolder false. The first pass
                    // lists only the top level and queues no refreshes of subfolders.
                    await UpdateChildOfFolderCore(localDbProvider, "/", false);
                }
                catch (Exception ex)
                {
                    AppLog.Error(typeof(TalbemexSyncAppProvider), "First INPUT listing failed.", ex);
                }

                await localDbProviderOutput.InitRootObject(userId);
                try
                {
                    await UpdateChildOfFolderCore(localDbProviderOutput, "/", false);
                }
                catch (Exception ex)
                {
                    AppLog.Error(typeof(TalbemexSyncAppProvider), "First OUTPUT listing failed.", ex);
                }

                await xStorageDbProvider.InitRootObject(userId);
            }
            catch (Exception ex)
            {
                AppLog.Error(typeof(TalbemexSyncAppProvider), "First sync pass failed.", ex);
            }
        }

        /// <summary>
        /// Refreshes one directory's children in the in-memory object graph from the
        /// active transfer backend, on the thread pool. The directory itself is
        /// looked up by its path; child rows are reconciled by local id.
        /// </summary>
        public Task UpdateChildOfFolder(MemDbProvider memDbProvider, string pathFolder, bool updateChildFolder = true)
        {
            // Task.Run keeps the blocking provider calls, and the GetAwaiter().GetResult() calls
            // inside the lock, off the caller's thread.
            return Task.Run(() => UpdateChildOfFolderCore(memDbProvider, pathFolder, updateChildFolder));
        }

        /// <summary>
        /// Reconciles one folder in five stages. It takes a sequence number, lists the server, then
        /// under the lock drops the stale cached children, updates the known ones, adds the new
        /// ones and records the sequence. Results from the backend replace cached rows by LocalId,
        /// and parentage comes from the folder row found by path. Failures come out as
        /// SyncListingException, which callers use to decide between showing an error and keeping
        /// the cached list.
        /// </summary>
        private async Task UpdateChildOfFolderCore(MemDbProvider memDbProvider, string pathFolder, bool updateChildFolder)
        {
            try
            {
                var objFileSystem = memDbProvider.GetObjByPath(pathFolder);
                // A folder that is not cached cannot be reconciled, so the method returns
                // silently. The finally block still clears the pending flag.
                if (objFileSystem == null)
                    return;

                var listingKey = FolderListKey(memDbProvider.isInput, pathFolder);
                // AddOrUpdate increments atomically, so no two listings of one folder get the same
                // number. For example, listing A takes 1 and listing B takes 2. If B applies
                // first, the applied value becomes 2, and A then finds 2 > 1 and returns without
                // touching the cache.
                var listingSeq = _folderListStarted.AddOrUpdate(listingKey, 1, (_, n) => n + 1);
                // Snapshot taken before the server call. It is used only to decide deletions, and
                // the children are read again after deletion.
                var oldListChilds = memDbProvider.GetObjsByParent(objFileSystem);
                var authoritativeListing = true;

                List<FileObject>? lsNewChildObjs;
                if (memDbProvider.isInput)
                {
                    // The INPUT drive is always listed over SFTP, in either transfer mode. A null
                    // result counts as a failure, while an empty list counts as an empty folder.
                    lsNewChildObjs = sftpProvider.GetListObjects(pathFolder);
                    // Distinguish "server error / offline" (null) from a legitimately empty folder.
                    if (lsNewChildObjs == null)
                        throw new SyncListingException($"Could not list INPUT folder '{pathFolder}'.", null);
                    // While a sync pass runs, empty files show as pending in memory.
                    if (_inputSyncActive)
                    {
                        // For example, a 0-byte file gets PendingSyncing. Folders and non-empty
                        // files keep whatever status the provider set.
                        foreach (var inputChild in lsNewChildObjs)
                        {
                            if (!inputChild.IsFolder && inputChild.Size == 0)
                                inputChild.Status = EnumStatusFileObject.PendingSyncing;
                        }
                    }
                }
                else if (enumTypeTranfer == EnumTranferServerType.Sftp)
                {
                    lsNewChildObjs = sftpProviderOutput.GetListObjects(pathFolder);
                    if (lsNewChildObjs == null)
                        throw new SyncListingException($"Could not list OUTPUT folder '{pathFolder}'.", null);
                }
                else
                {
                    // Two listing sources (SFTP and S3), each failing independently.
                    // A channel that is down must not eat the other one's entries.
                    var listSftp = sftpProviderOutput.GetListObjects(pathFolder);
                    // A null awsS3ProviderOutput gives a null list here, so a missing S3 client
                    // counts the same as a failed S3 channel.
                    var listS3 = awsS3ProviderOutput?.GetListObjects(pathFolder);
                    bool sftpDown = listSftp == null;
                    bool s3Down = listS3 == null;
                    if (sftpDown && s3Down)
                        throw new SyncListingException($"Could not list OUTPUT folder '{pathFolder}'.", null);
                    // Only when both channels fail does the method throw. One working channel is
                    // enough to build a listing.
                    if (sftpDown || s3Down)
                    {
                        // A merge built on a partial listing cannot prove that anything it
                        // omits is gone, so it must never drive reconciliation deletions.
                        authoritativeListing = false;
                        var oldRows = oldListChilds ?? new List<FileObject>();
                        // The cached rows take the failed channel's argument position in Merge.
                        // For example, with SFTP down the call becomes Merge(cached, S3 list), so
                        // entries known only from SFTP are kept from the cache.
                        lsNewChildObjs = sftpDown
                            ? OutputDriveListing.Merge(oldRows, listS3)
                            : OutputDriveListing.Merge(listSftp, oldRows);
                    }
                    else
                        lsNewChildObjs = OutputDriveListing.Merge(listSftp, listS3);

                    // The log line shows each channel's count or "failed", the merged count,
                    // whether the S3 client exists, and at most the first 12 merged names.
                    AppLog.Info(typeof(TalbemexSyncAppProvider),
                        $"Output listing path='{pathFolder}' channel={enumTypeTranfer} " +
                        $"sftp={(sftpDown ? "failed" : listSftp.Count.ToString())} " +
                        $"r2={(s3Down ? "failed" : listS3.Count.ToString())} " +
                        $"merged={lsNewChildObjs.Count} s3Client={(awsS3ProviderOutput == null ? "missing" : "ok")} " +
                        $"names=[{string.Join(", ", lsNewChildObjs.Select(x => x.Name).Take(12))}]");
                }

                // The lock covers every folder, so reconciliations of different folders also run
                // one after another.
                lock (_folderListApplyLock)
                {
                    // A newer listing for this folder already landed - discard this
                    // older response entirely so it cannot undo the newer update.
                    var latest = _folderListApplied.TryGetValue(listingKey, out var appliedSeq) ? appliedSeq : 0;
                    if (latest > listingSeq)
                        return;

                    // A partial listing, or a missing snapshot, skips deletion entirely. Only adds
                    // and updates run in that case.
                    if (authoritativeListing && oldListChilds != null && lsNewChildObjs != null)
                    {
                        // A cached row is deleted only if its LocalId is absent from the new
                        // listing and it is not Uploading, PendingSyncing or Syncing. For example,
                        // with cached a, b, c and a listing of a, c, row b is deleted unless b is
                        // mid-upload. The GetResult calls here block because C# forbids await
                        // inside a lock body.
                        var lsNeedDelete = oldListChilds.Where(x => x.Status != EnumStatusFileObject.Uploading && x.Status != EnumStatusFileObject.PendingSyncing && x.Status != EnumStatusFileObject.Syncing && !CheckObjInList(x, lsNewChildObjs)).ToList();
                        if (lsNeedDelete.Count > 0)
                            memDbProvider.DeleteObjs(lsNeedDelete).GetAwaiter().GetResult();
                    }

                    // Read again after the deletions so the update-or-add split compares against
                    // the rows that actually remain.
                    var lsOldChilds = memDbProvider.GetObjsByParent(objFileSystem);

                    if (lsNewChildObjs != null)
                    {
                        var lsNeedUpdate = new List<FileObject>();
                        var lsNeedAdd = new List<FileObject>();
                        var haveChildFolder = false;
                        // Each listed child is given the folder's LocalId as its ParentId before
                        // the match. A child whose LocalId is already cached goes to UpdateObjs,
                        // and any other child goes to AddObjs.
                        foreach (var childObj in lsNewChildObjs)
                        {
                            if (childObj.IsFolder)
                                haveChildFolder = true;
                            childObj.ParentId = objFileSystem.LocalId;
                            if (CheckObjInList(childObj, lsOldChilds))
                                lsNeedUpdate.Add(childObj);
                            else
                                lsNeedAdd.Add(childObj);
                        }
                        if (lsNeedUpdate.Count > 0)
                            memDbProvider.UpdateObjs(lsNeedUpdate).GetAwaiter().GetResult();
                        if (lsNeedAdd.Count > 0)
                        {
                            // AddObjs runs first. PlaceUnderParent is then applied only on the
                            // OUTPUT cache, to the rows just added.
                            memDbProvider.AddObjs(lsNeedAdd, true).GetAwaiter().GetResult();
                            // OUTPUT rows are placed under their parent once added.
                            if (!memDbProvider.isInput)
                                memDbProvider.PlaceUnderParent(lsNeedAdd, objFileSystem.LocalId);
                        }

                        // The folder's HaveChildFolder flag is recomputed from this listing alone.
                        // After a partial merge, that listing includes the carried-over cached
                        // rows.
                        objFileSystem.HaveChildFolder = haveChildFolder;
                        memDbProvider.UpdateObj(objFileSystem).GetAwaiter().GetResult();

                        // Subfolders are queued with updateChildFolder false, so recursion stops
                        // one level down. For example, refreshing "/" with true queues "/a" and
                        // "/b", and those two queue nothing further.
                        if (updateChildFolder)
                        {
                            foreach (var childObj in lsNewChildObjs.Where(x => x.IsFolder))
                            {
                                PushJobGetList(childObj.Path, memDbProvider.isInput, false);
                            }
                        }
                    }

                    // Recorded inside the lock, so a later listing with a higher number will still
                    // apply while an older one arriving now will be discarded.
                    _folderListApplied[listingKey] = listingSeq;
                }
            }
            catch (SyncListingException)
            {
                // Already structured; let callers choose (show error vs keep old list).
                throw;
            }
            catch (Exception ex)
            {
                AppLog.Error(typeof(TalbemexSyncAppProvider), "Refreshing folder children failed.", ex);
                // Any other error, including one thrown by the cache calls inside the lock, is
                // logged and wrapped with the folder path. Callers then see only
                // SyncListingException.
                throw new SyncListingException($"Could not list folder '{pathFolder}'.", ex);
            }
            finally
            {
                // Runs on success, on failure and on every early return, including a discarded
                // stale listing. The folder therefore never stays marked as pending.
                jobGetListDictionary[FolderListKey(memDbProvider.isInput, pathFolder)] = false;
            }
        }

        private static string FolderListKey(bool isInput, string path)
        {
            // For example, INPUT "/a" becomes "i\x1F/a" and OUTPUT "/a" becomes "o\x1F/a". The
            // control-character separator keeps the drive prefix from running into the path text.
            // The listing guard, the refresh gate and the pending-job map all share this key.
            return (isInput ? "i\x1F" : "o\x1F") + path;
        }

        private static bool CheckObjInList(FileObject obj, List<FileObject>? listObjs)
        {
            // The match is by LocalId only, with a linear scan, so reconciling n listed against m
            // cached rows costs n×m comparisons. A null list never matches.
            return listObjs != null && listObjs.Any(x => x.LocalId == obj.LocalId);
        }

        /// <summary>
        /// Whether an object is already known locally (in the in-memory tree), independent of transfer state.
        /// </summary>
        public bool CheckExistInDB(string path)
        {
            // Only the INPUT cache is consulted, and no server call is made.
            return localDbProvider.GetObjByPath(path) != null;
        }

        /// <summary>
        /// Whether the object at the given path is currently being uploaded.
        /// </summary>
        public bool CheckIsUploading(string path)
        {
            // An uncached path gives false, the same as a cached row in any status other than
            // Uploading.
            var existingObj = localDbProvider.GetObjByPath(path);
            if (existingObj == null)
                return false;
            return existingObj.Status == EnumStatusFileObject.Uploading;
        }

        /// <summary>
        /// Returns the locally cached children of a folder without a server round trip.
        /// </summary>
        public List<FileObject> GetListObjectsLocal(string path, bool isInput)
        {
            // Reads the chosen cache only. An uncached or empty folder gives whatever
            // GetObjsByParentPath returns for it, with no refresh.
            return isInput ? localDbProvider.GetObjsByParentPath(path, isInput) : localDbProviderOutput.GetObjsByParentPath(path, isInput);
        }

        /// <summary>
        /// Sync pass finished: clear the local upload badges that the listing refreshes deferred meanwhile.
        /// </summary>
        public bool ReleaseInputSyncBadges()
        {
            return localDbProvider.ReleaseInputSyncBadges();
        }

        /// <summary>
        /// true while a sync pass runs (listing refreshes apply bounded local badges).
        /// </summary>
        public void SetInputSyncActive(bool active)
        {
            _inputSyncActive = active;
        }

        /// <summary>
        /// Declared volatile because UpdateChildOfFolderCore reads it on thread-pool threads while
        /// the setter runs elsewhere.
        /// </summary>
        private volatile bool _inputSyncActive;

        /// <summary>
        /// While an output sync runs, the OUTPUT cache holds its sync badges.
        /// </summary>
        public void SetOutputSyncActive(bool active)
        {
            localDbProviderOutput.SetHoldSyncBadge(active);
        }

        /// <summary>
        /// Marks the given OUTPUT paths as syncing; true when any row changed.
        /// </summary>
        public bool ApplyOutputSyncBadges(IReadOnlyList<string> paths)
        {
            var changed = false;
            foreach (var raw in paths)
            {
                // Blank or whitespace entries are skipped and do not affect the result.
                if (string.IsNullOrWhiteSpace(raw)) continue;
                // Paths may carry the output container prefix - normalize them so they
                // match the folder cache rows.
                var path = NormalizeOutputPath(raw);
                // The result is true if at least one path changed a row, so the caller can tell
                // whether anything needs redrawing.
                if (localDbProviderOutput.MarkOutputSyncing(path, EnumStatusFileObject.PendingSyncingOutput))
                    changed = true;
            }
            return changed;
        }

        /// <summary>
        /// Drops every pending OUTPUT sync badge.
        /// </summary>
        public bool ReleaseOutputSyncBadges()
        {
            return localDbProviderOutput.ReleaseOutputSyncBadges();
        }

        private static string NormalizeOutputPath(string raw)
        {
            // Backslashes become slashes first, so Windows-style and slash-style inputs normalize
            // the same way. For example, "x_OUTPUT_TALBEMEX\a\b\" becomes "/a/b".
            var path = raw.Replace('\\', '/');
            // Everything up to and including the container marker is dropped, e.g.
            // "x_OUTPUT_TALBEMEX/a/b/" becomes "/a/b".
            var i = path.IndexOf("_OUTPUT_TALBEMEX", StringComparison.Ordinal);
            // Uses an ordinal search for the first occurrence of the marker. Input without the
            // marker keeps its full text, for example "a/b" becomes "/a/b".
            if (i >= 0)
                path = path.Substring(i + "_OUTPUT_TALBEMEX".Length);
            // Input that ends at the marker, such as "x_OUTPUT_TALBEMEX", maps to the root "/".
            if (string.IsNullOrEmpty(path))
                return "/";
            if (!path.StartsWith('/'))
                path = "/" + path;
            // A trailing slash is trimmed except on the root itself, so "/" stays "/" and "/a/b/"
            // becomes "/a/b".
            return path.Length > 1 ? path.TrimEnd('/') : path;
        }

        /// <summary>
        /// Applies server job statuses to local badges: input detect jobs mark the changed
        /// folders as pending (queued) or syncing (running), output sync jobs mark their
        /// folder as syncing, and everything is finally reconciled to its normal status.
        /// </summary>
        public async Task UpdateStatusItemsSync(List<JobSyncEntity> jobSyncItemObjects, List<DetectChangeItemEntity> detectChangeItemEntities)
        {
            try
            {
                if (jobSyncItemObjects != null)
                {
                    foreach (var job in jobSyncItemObjects)
                    {
                        // Param1 is rewritten in place on the caller's job objects, so they see
                        // the stripped path afterwards. For example, "u_INPUT_TALBEMEX/a" becomes
                        // "/a", and a bare "u_INPUT_TALBEMEX" becomes "" and then "/".
                        if (job.Param1.Contains("_INPUT_TALBEMEX"))
                            job.Param1 = job.Param1.Substring(job.Param1.IndexOf("_INPUT_TALBEMEX", StringComparison.Ordinal) + "_INPUT_TALBEMEX".Length);
                        if (string.IsNullOrEmpty(job.Param1))
                            job.Param1 = "/";

                        if (job.Type == SyncJobType.SYNC_INPUT_TO_Z || job.Type == SyncJobType.SYNC_TO_Z)
                        {
                            // A detect item matches a job when its ParentPath equals the job path
                            // or starts with the job path plus the separator that
                            // Utils.formatPathEndWithSe adds. So "/a" matches "/a" and "/a/b" but
                            // not "/ab".
                            foreach (var detect in detectChangeItemEntities.Where(x => !string.IsNullOrEmpty(x.ParentPath) && (x.ParentPath == job.Param1 || x.ParentPath.StartsWith(Utils.formatPathEndWithSe(job.Param1)))))
                            {
                                // Every backslash in the stored content is removed before the JSON
                                // parse. A null parse result is skipped.
                                var listOpenFolder = JsonConvert.DeserializeObject<List<ContentDetectChange>>(detect.Content.Replace("\\", ""));
                                if (listOpenFolder != null)
                                {
                                    foreach (var childFolder in listOpenFolder)
                                    {
                                        // Builds the full path from the parent and the name. For
                                        // example, Path "/" with Name "x" gives "/x", and Path
                                        // "/a" gives "/a/x".
                                        var fullPathFolder = childFolder.Path + (childFolder.Path == "/" ? "" : "/") + childFolder.Name;
                                        // A job still in the queue marks its folders
                                        // PendingSyncing, and a running job marks them Syncing.
                                        // Both are applied recursively through the INPUT cache.
                                        var updateStatus = job.InQueue ? EnumStatusFileObject.PendingSyncing : EnumStatusFileObject.Syncing;
                                        await localDbProvider.UpdateStatusByPathRecursive(fullPathFolder, updateStatus);
                                    }
                                }
                            }
                        }
                        else if (job.Type == SyncJobType.SYNC_OUTPUT_TO_S3 || job.Type == SyncJobType.SYNC_TO_S3)
                        {
                            // OUTPUT jobs use Param1 as it stands after the INPUT-marker strip. No
                            // OUTPUT-marker normalization happens in this method.
                            await localDbProviderOutput.UpdateStatusByPathRecursiveOutput(job.Param1, EnumStatusFileObject.PendingSyncingOutput);
                        }
                    }
                }

                // Runs even when the job list is null, so statuses are still moved back to normal.
                // Any exception in the method skips this step silently.
                await localDbProvider.UpdateStatusToNormalAfterSync(jobSyncItemObjects, detectChangeItemEntities);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Marks the given OUTPUT folders as syncing right away and logs an output-sync
        /// request for each of them.
        /// </summary>
        public async Task RequestOutputSync(IEnumerable<string> folderPaths)
        {
            // Turns on the OUTPUT cache's badge hold before any folder is marked. This method
            // never turns the hold off again.
            SetOutputSyncActive(true);
            // Empty paths and duplicates are skipped, so each folder is marked and logged once.
            foreach (var path in folderPaths.Where(p => !string.IsNullOrEmpty(p)).Distinct())
            {
                try
                {
                    // A failed status update is ignored, and the history entry below is still sent
                    // for that folder.
                    await localDbProviderOutput.UpdateStatusByPathRecursiveOutput(path, EnumStatusFileObject.PendingSyncingOutput);
                }
                catch (Exception) { }

                // Converts to backslash form for the history entry, for example "/a/b" becomes
                // "\a\b".
                var s3Path = path.Replace("/", "\\");
                // Fire-and-forget, logged with status InQueue and no transfer id. Its result and
                // any error are not observed here.
                _ = Task.Run(() => apiProvider.UpdateHistoryLog(null, null, s3Path, EnumDorvonexSyncHistory.SYNC_OUTPUT_TO_S3, version, null, false, 0L, EnumStatusDorvonexSyncHistory.InQueue));
            }
        }

        /// <summary>
        /// Single-flight refresh of one folder: concurrent triggers for the same folder
        /// share one listing transaction instead of racing on the shared cache.
        /// </summary>
        private Task RefreshFolderShared(MemDbProvider memDb, string path, bool isInput)
        {
            var key = FolderListKey(isInput, path);
            // Always refreshes with updateChildFolder true, so a foreground listing also queues
            // background refreshes of its subfolders. It shares the key format with the sequence
            // guard.
            return _folderRefreshGate.Run(key, () => UpdateChildOfFolderCore(memDb, path, true));
        }

        private async Task RefreshFolderInBackground(MemDbProvider memDb, string path, bool updateChildFolder)
        {
            try
            {
                // Nothing awaits this task, so a failure is logged as a warning and goes no
                // further.
                await UpdateChildOfFolder(memDb, path, updateChildFolder).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                AppLog.Warn(typeof(TalbemexSyncAppProvider), $"Background folder refresh failed for '{path}'.", ex);
            }
        }

        private void PushJobGetList(string path, bool isInput, bool updateChildFolder = true)
        {
            var key = FolderListKey(isInput, path);
            // A refresh is started when the key is new, or when it exists with false because the
            // last run finished. For example, a second push for "/a" while the first is running
            // finds true and is skipped. After the finally block resets it, the next push starts
            // again.
            if (jobGetListDictionary.TryAdd(key, true) || (jobGetListDictionary.TryGetValue(key, out var pending) && !pending))
            {
                jobGetListDictionary[key] = true;
                // Goes through UpdateChildOfFolder, not the refresh gate. Background refreshes are
                // therefore kept apart from each other only by the pending flag.
                _ = RefreshFolderInBackground(isInput ? localDbProvider : localDbProviderOutput, path, updateChildFolder);
            }
        }

        /// <summary>
        /// Lists a folder's children filtered by type (all / files only / folders only),
        /// refreshing from the server first when the folder is not cached yet (or on demand).
        /// </summary>
        public Task<List<FileObject>> GetListObjects(string path, EnumTypeObject enumTypeObject, bool isInput, bool updateNow = false)
        {
            return Task.Run(() => GetListObjectsCore(path, enumTypeObject, isInput, updateNow));
        }

        private async Task<List<FileObject>> GetListObjectsCore(string path, EnumTypeObject enumTypeObject, bool isInput, bool updateNow)
        {
            try
            {
                // An empty cached folder triggers an awaited refresh on every call. A non-empty
                // one is returned at once while a background refresh is queued.
                var memDb = isInput ? localDbProvider : localDbProviderOutput;
                var lsObjs = memDb.GetObjsByParentPath(path, isInput);
                if (lsObjs.Count == 0 || updateNow)
                {
                    try
                    {
                        // Awaited here, so the caller gets the refreshed children. A failure
                        // leaves whatever the cache held before.
                        await RefreshFolderShared(memDb, path, isInput);
                        lsObjs = memDb.GetObjsByParentPath(path, isInput);
                    }
                    catch (SyncListingException refreshError)
                    {
                        // Offline / server error: keep whatever we already had cached to show.
                        lsObjs = memDb.GetObjsByParentPath(path, isInput);
                        // The original listing exception is rethrown only when there is nothing
                        // cached to show. Otherwise the cached rows are returned with a warning.
                        if (lsObjs.Count == 0)
                            throw;
                        AppLog.Warn(typeof(TalbemexSyncAppProvider), $"Listing folder '{path}' failed (isInput={isInput}); showing the last cached list.", refreshError);
                    }
                }
                else
                {
                    PushJobGetList(path, isInput, true);
                }

                // Any value other than FolderOnly or FileOnly returns the unfiltered list.
                return enumTypeObject switch
                {
                    EnumTypeObject.FolderOnly => lsObjs.Where(x => x.IsFolder).ToList(),
                    EnumTypeObject.FileOnly => lsObjs.Where(x => !x.IsFolder).ToList(),
                    _ => lsObjs,
                };
            }
            catch (SyncListingException)
            {
                throw;
            }
            catch (Exception ex)
            {
                AppLog.Error(typeof(TalbemexSyncAppProvider), $"Listing folder '{path}' failed (isInput={isInput}).", ex);
                throw new SyncListingException($"Could not list folder '{path}'.", ex);
            }
        }

        /// <summary>
        /// Lists the X-drive folder from the local cache: when nothing is cached yet the
        /// folder is refreshed from the cloud first, so opening it never shows an empty
        /// state while the data exists remotely.
        /// </summary>
        public Task<List<FileObject>> GetListObjectsX(string path, EnumTypeObject enumTypeObject)
        {
            return Task.Run(() => GetListObjectsXCore(path, enumTypeObject));
        }

        private async Task<List<FileObject>> GetListObjectsXCore(string path, EnumTypeObject enumTypeObject)
        {
            try
            {
                // The X-drive cache is refreshed from the cloud only when the folder has no cached
                // children. A folder that is already populated is never refreshed by this method.
                var lsObjs = xStorageDbProvider.GetObjsByParentPath(path);
                if (lsObjs.Count == 0)
                {
                    var refreshed = await xStorageDbProvider.UpdateChildOfFolder(path, false);
                    lsObjs = xStorageDbProvider.GetObjsByParentPath(path);
                    // Throws only when both the refresh reported failure and nothing is cached. A
                    // successful refresh of a truly empty folder returns an empty list.
                    if (!refreshed && lsObjs.Count == 0)
                        throw new SyncListingException($"Could not list X-drive folder '{path}': the cloud refresh failed and nothing is cached locally.", null);
                }

                return enumTypeObject switch
                {
                    EnumTypeObject.FolderOnly => lsObjs.Where(x => x.IsFolder).ToList(),
                    EnumTypeObject.FileOnly => lsObjs.Where(x => !x.IsFolder).ToList(),
                    _ => lsObjs,
                };
            }
            catch (SyncListingException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new SyncListingException($"Could not list X-drive folder '{path}'.", ex);
            }
        }

        /// <summary>
        /// Checks whether a file or folder exists on the active transfer backend.
        /// </summary>
        public bool CheckExist(string path, bool isFolder, bool isInput)
        {
            try
            {
                // In SFTP mode the server is asked directly. In S3 mode the answer comes only from
                // the local cache, with no server call.
                if (enumTypeTranfer == EnumTranferServerType.Sftp)
                    return isInput ? sftpProvider.CheckExist(path, isFolder) : sftpProviderOutput.CheckExist(path, isFolder);
                return isInput ? localDbProvider.CheckExist(path) : localDbProviderOutput.CheckExist(path);
            }
            catch (Exception)
            { }
            // Any exception also yields false, so false means either absent or not checkable.
            return false;
        }

        /// <summary>
        /// Creates a folder on the backend, then mirrors it in the local cache.
        /// </summary>
        public Task<FileObject?> CreateFolder(string currentPath, string nameFolder, CancellationToken cancellationToken, bool isInput)
        {
            return Task.Run(() => CreateFolderCore(currentPath, nameFolder, cancellationToken, isInput), cancellationToken);
        }

        private FileObject? CreateFolderCore(string currentPath, string nameFolder, CancellationToken cancellationToken, bool isInput)
        {
            try
            {
                // For example, currentPath "/" with name "new" gives "/new", and "/a" gives
                // "/a/new". The empty curPath avoids a double slash at the root.
                var curPath = currentPath == "/" ? "" : currentPath;
                var newPath = curPath + "/" + nameFolder;
                if (isInput)
                {
                    // The folder is always created over SFTP first, for either drive. Nothing is
                    // added to the cache unless SFTP then reports it exists.
                    sftpProvider.CreateFolder(newPath);
                    if (!sftpProvider.CheckExist(newPath, true))
                        return null;
                }
                else
                {
                    sftpProviderOutput.CreateFolder(newPath);

                    // Verify the folder really exists on the server before touching
                    // the local cache or the S3 backend.
                    if (!sftpProviderOutput.CheckExist(newPath, true))
                        return null;

                    // In S3 mode the S3 folder is created only after the SFTP check passes. Its
                    // outcome is not checked before the local row is created.
                    if (enumTypeTranfer != EnumTranferServerType.Sftp)
                        awsS3ProviderOutput?.CreateFolder(newPath, cancellationToken);
                }
                // The history entry is fire-and-forget and uses the untrimmed currentPath.
                _ = Task.Run(() => UpdateLog_NewFolder(currentPath, nameFolder));

                // Returns the new cache row. Any exception above ends in null, the same result as
                // a failed existence check.
                return isInput ? localDbProvider.CreateFolderObject(curPath, currentPath, nameFolder, enumTypeTranfer, isInput) : localDbProviderOutput.CreateFolderObject(curPath, currentPath, nameFolder, enumTypeTranfer, isInput);
            }
            catch (Exception)
            { }
            return null;
        }

        /// <summary>
        /// Total size in bytes of a folder as computed by the active backend.
        /// </summary>
        public async Task<long> GetSizeFolder(string pathFolder, bool isInput)
        {
            try
            {
                return await Task.Run(() =>
                {
                    // INPUT sizes always come from SFTP. OUTPUT sizes come from S3 in S3 mode and
                    // from SFTP otherwise.
                    if (isInput)
                        return sftpProvider.GetSizeObj(pathFolder, true);
                    if (enumTypeTranfer != EnumTranferServerType.Sftp)
                        return awsS3ProviderOutput?.GetSizeObjFromS3(pathFolder, true) ?? 0;
                    return sftpProviderOutput.GetSizeObj(pathFolder, true);
                });
            }
            catch (Exception)
            { }
            // A failure returns 0, the same value as an empty folder.
            return 0;
        }

        /// <summary>
        /// Downloads the source file of a transfer - usually a preview image - into the
        /// local user-image folder under the given random name.
        /// </summary>
        public async Task GetImageSourceFile(string pathFile, string randomName, bool isInput)
        {
            try
            {
                await Task.Run(() =>
                {
                    if (isInput)
                        sftpProvider.GetImageSourceFile(pathFile, randomName);
                    else
                    {
                        if (enumTypeTranfer == EnumTranferServerType.Sftp)
                            sftpProviderOutput.GetImageSourceFile(pathFile, randomName);
                        else
                        {
                            // In S3 mode an OUTPUT image comes from the S3 provider, and nothing
                            // happens if that provider is null.
                            awsS3ProviderOutput?.GetImageSourceFile(pathFile, randomName);
                            return;
                        }
                    }
                });
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Renames/moves a file or folder on the backend, re-lists the parent folder and
        /// returns the resulting object from the local cache. Null on failure.
        /// </summary>
        public Task<FileObject?> Rename(string fromPath, string toPath, bool isFolder, CancellationToken cancellationToken, bool isInput)
        {
            return Task.Run(() => RenameCore(fromPath, toPath, cancellationToken, isInput), cancellationToken);
        }

        private async Task<FileObject?> RenameCore(string fromPath, string toPath, CancellationToken cancellationToken, bool isInput)
        {
            try
            {
                var memDbProvider = isInput ? localDbProvider : localDbProviderOutput;
                // The rename always goes through the drive's SFTP browsing session, in either
                // transfer mode, and the cache is passed along with it.
                await (isInput ? sftpProvider : sftpProviderOutput).Rename(fromPath, toPath, cancellationToken, memDbProvider);

                // A cancelled rename returns null before the parent folder is listed again.
                if (cancellationToken.IsCancellationRequested)
                    return null;

                // Lists the destination's parent folder again without queuing its subfolders.
                // Afterwards the new path can be looked up in the cache.
                await UpdateChildOfFolderCore(memDbProvider, Utils.GetPathParentFolder(toPath), false);
                return memDbProvider.GetObjByPath(toPath);
            }
            catch (Exception)
            { }
            return null;
        }

        /// <summary>
        /// Deletes a file or folder on the backend and drops it from the local cache.
        /// </summary>
        public Task Delete(string path, bool isFolder, CancellationToken cancellationToken, bool isInput)
        {
            return Task.Run(() => DeleteCore(path, cancellationToken, isInput), cancellationToken);
        }

        private async Task DeleteCore(string path, CancellationToken cancellationToken, bool isInput)
        {
            var memDbProvider = isInput ? localDbProvider : localDbProviderOutput;
            var fileObject = memDbProvider.GetObjByPath(path);
            // Without a cached row nothing is deleted, not even on the server.
            if (fileObject == null)
                return;
            try
            {
                if (isInput)
                {
                    await DeleteViaSftpThenLocal(sftpProvider, memDbProvider, fileObject, cancellationToken);
                }
                else if (enumTypeTranfer == EnumTranferServerType.Sftp)
                {
                    await DeleteViaSftpThenLocal(sftpProviderOutput, memDbProvider, fileObject, cancellationToken);
                }
                else
                {
                    // After the S3 delete, remove the local row only when neither the file
                    // nor the folder form still exists on the bucket, then run the
                    // SFTP-side remove too.
                    awsS3ProviderOutput?.Delete(fileObject.Path, fileObject.IsFolder, cancellationToken);
                    // An uncancelled S3 delete drops the row at once. A cancelled one drops it
                    // only when neither the folder form nor the file form of the path still exists
                    // in the bucket.
                    if (!cancellationToken.IsCancellationRequested)
                        await memDbProvider.DeleteObj(fileObject.Path);
                    else if (awsS3ProviderOutput != null && !awsS3ProviderOutput.CheckExist(fileObject.Path, fileObject.IsFolder) && !awsS3ProviderOutput.CheckExist(fileObject.Path, !fileObject.IsFolder))
                        await memDbProvider.DeleteObj(fileObject.Path);
                    // In S3 mode the SFTP side is then deleted as well, through the same helper
                    // used in SFTP mode.
                    await DeleteViaSftpThenLocal(sftpProviderOutput, memDbProvider, fileObject, cancellationToken);
                }
            }
            catch (Exception ex)
            {
                AppLog.Error(typeof(TalbemexSyncAppProvider), "Delete failed.", ex);
            }
        }

        /// <summary>
        /// Runs the provider delete, then drops the local row. An uncancelled delete always
        /// drops the row; a cancelled one only when the item no longer exists server-side.
        /// </summary>
        private static async Task DeleteViaSftpThenLocal(SftpProvider provider, MemDbProvider memDbProvider, FileObject fileObject, CancellationToken cancellationToken)
        {
            // The provider delete runs first. The existence check is made only after cancellation.
            provider.Delete(fileObject.Path);
            // Only drop the local row once the item is really gone server-side.
            if (!cancellationToken.IsCancellationRequested)
                await memDbProvider.DeleteObj(fileObject.Path);
            else if (!provider.CheckExist(fileObject.Path, fileObject.IsFolder))
                await memDbProvider.DeleteObj(fileObject.Path);
        }

        /// <summary>
        /// Manual (user-initiated) upload: copies selected local items into the given INPUT folder.
        /// </summary>
        public Task UploadManuals_MultipleFiles(List<TransferObject> transferObjects, string folderDestination)
        {
            return Task.Run(() => UploadManuals_MultipleFilesCore(transferObjects, folderDestination));
        }

        private async Task UploadManuals_MultipleFilesCore(List<TransferObject> transferObjects, string folderDestination)
        {
            try
            {
                // Makes sure the destination folder has a cache row, so the placeholder rows added
                // below have a parent.
                if (!localDbProvider.CheckExist(folderDestination))
                {
                    // LocalId and ParentId come from Utils.GenLocalIdObject over userId and the
                    // path, which is how reconciliation later matches this row to the server
                    // listing.
                    var objLocalTree = new FileObject()
                    {
                        LocalId = Utils.GenLocalIdObject(userId, folderDestination),
                        ParentId = Utils.GenLocalIdObject(userId, Utils.GetPathParentFolder(folderDestination)),
                        UserId = userId,
                        Name = UtilsAwsS3.GetFileNameFromS3Path(folderDestination),
                        Path = folderDestination,
                        IsFolder = true,
                    };
                    await localDbProvider.AddObj(objLocalTree);
                }
                foreach (var item in transferObjects)
                {
                    // Clears any earlier cancel of this id, so a re-queued transfer is not skipped
                    // by the worker's cancel check.
                    cancelDictionary.TryRemove(item.Id, out _);
                    // Enqueued before the placeholder rows are created, so the worker may start
                    // while the rows are still being added.
                    EnqueueTransfer(new TaskInQueue
                    {
                            TransferObject = item,
                            FolderDestination = folderDestination,
                            TypeTranfer = EnumTypeTranfer.Upload,
                        TranferServerType = enumTypeTranfer
                    });

                    var isSftp = enumTypeTranfer == EnumTranferServerType.Sftp;
                    if (item.IsFolder)
                    {
                        // A versioned copy shows as "folder (n)".
                        var objPathName = item.NumberVersionExist > 0 ? UtilsAwsS3.GetFileNameLocal(item.Path) + $" ({item.NumberVersionExist})" : item.Path;
                        // A versioned folder row is named from the local folder name plus " (n)",
                        // for example " (2)". An unversioned one passes the full local path
                        // item.Path.
                        await localDbProvider.UploadObj(objPathName, true, item.TargetPathRaw, isSftp);
                        // The folder's target path. Only sub-items whose TargetPathRaw equals it,
                        // the folder's direct children, are added below.
                        var itemPathName = item.TargetPathRaw + (item.TargetPathRaw == "/" ? "" : "/") + Utils.GetNameFromLocalPath(item.Path);

                        _ = Task.Run(async () =>
                        {
                            if (item.DetailFolder != null)
                            {
                                foreach (var subChild in item.DetailFolder.Where(x => x.TargetPathRaw == itemPathName))
                                {
                                    await localDbProvider.UploadObj(subChild.Path, true, subChild.TargetPathRaw, isSftp);
                                }
                            }
                            if (item.Detail != null)
                            {
                                // Child files already marked Finish are skipped. The rest get
                                // placeholder rows in the background.
                                foreach (var file in item.Detail.Where(x => x.Status != StatusTaskEnum.Finish && x.TargetPathRaw == itemPathName))
                                {
                                    await localDbProvider.UploadObj(file.Path, false, file.TargetPathRaw, true);
                                }
                            }
                        });
                    }
                    else
                    {
                        if (item.Detail != null)
                        {
                            foreach (var file in item.Detail.Where(x => x.Status != StatusTaskEnum.Finish))
                            {
                                // For example, "photo.png" with version 1 gives "photo (1).png".
                                var objPath = file.NumberVersionExist > 0 ? InsertVersionSuffix(UtilsAwsS3.GetFileNameLocal(file.Path), file.NumberVersionExist) : file.Path;
                                await localDbProvider.UploadObj(objPath, false, file.TargetPathRaw, true);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Manual (user-initiated) download: copies selected INPUT/OUTPUT items into the given local folder.
        /// </summary>
        public Task DownloadManuals_MultipleFiles(List<TransferObject> transferObjects, string folderDestination)
        {
            return Task.Run(() => DownloadManuals_MultipleFilesCore(transferObjects, folderDestination));
        }

        private async Task DownloadManuals_MultipleFilesCore(List<TransferObject> transferObjects, string folderDestination)
        {
            try
            {
                // Same cancel-clear and enqueue steps as uploads, followed by status marking on
                // the cache that matches the item's drive.
                foreach (var item in transferObjects)
                {
                    cancelDictionary.TryRemove(item.Id, out _);
                    EnqueueTransfer(new TaskInQueue
                    {
                            TransferObject = item,
                            FolderDestination = folderDestination,
                            TypeTranfer = EnumTypeTranfer.Download,
                        TranferServerType = enumTypeTranfer
                    });

                    // A DriveType other than Input or Output selects no cache, so the download
                    // runs with no status marking.
                    var memDbProvider = item.DriveType == DriveEnum.Input ? localDbProvider : (item.DriveType == DriveEnum.Output ? localDbProviderOutput : null);
                    if (memDbProvider != null)
                    {
                        if (item.IsFolder)
                        {
                            // The folder row itself is set to NotSync at once. Its contents are
                            // marked DownloadFromStorage recursively in the background.
                            await memDbProvider.UpdateStatusByPath(item.Path, EnumStatusFileObject.NotSync);
                            _ = Task.Run(() => memDbProvider.UpdateStatusDownloadByPathRecursive(item.Path, EnumStatusFileObject.DownloadFromStorage));
                        }
                        else if (item.Detail != null)
                        {
                            _ = Task.Run(async () =>
                            {
                                foreach (var child in item.Detail)
                                {
                                    await memDbProvider.UpdateStatusByPath(child.Path, EnumStatusFileObject.DownloadFromStorage);
                                }
                            });
                        }
                    }
                }
            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// Starts an enqueued manual transfer. Exactly one transfer engine is active at a
        /// time; SequentialTransferQueue promotes the next task after Complete/Cancel.
        /// </summary>
        private void EnqueueTransfer(TaskInQueue task)
        {
            // The queued and startNow flags are only logged. Starting a worker is left to the
            // queue's callback.
            var (queued, startNow) = _transferQueue.Enqueue(task);
            TransferDiagnostics.Log(typeof(TalbemexSyncAppProvider),
                $"queue add id={TransferDiagnostics.ShortId(task.TransferObject.Id)} type={task.TypeTranfer} " +
                $"server={task.TranferServerType} queued={queued} startNow={startNow}");
        }

        private void StartQueuedWorker(TaskInQueue next)
        {
            // Uses a dedicated background thread instead of the pool, so a long blocking transfer
            // occupies no pool thread and does not keep the process alive.
            var worker = new Thread(() => RunQueuedTransfer(next))
            {
                IsBackground = true,
                Name = "talbemex-transfer-queue",
            };
            worker.Start();
        }

        private void RunQueuedTransfer(TaskInQueue task)
        {
            // Start time for the elapsed milliseconds logged when the task completes.
            var started = Environment.TickCount64;
            TransferDiagnostics.Log(typeof(TalbemexSyncAppProvider),
                $"queue start id={TransferDiagnostics.ShortId(task.TransferObject.Id)} type={task.TypeTranfer} server={task.TranferServerType}");

            try
            {
                // Dispatches on the task's stored server type, which the enqueue methods copied
                // from enumTypeTranfer.
                if (task.TypeTranfer == EnumTypeTranfer.Upload)
                {
                    if (task.TranferServerType == EnumTranferServerType.Sftp)
                        UploadManuals_MultipleFiles_SFTP(task.TransferObject);
                    else
                        UploadManuals_MultipleFiles_S3(task.TransferObject);
                }
                else
                {
                    if (task.TranferServerType == EnumTranferServerType.Sftp)
                        DownloadManuals_MultipleFiles_SFTP(task.TransferObject, task.FolderDestination);
                    else
                        DownloadManuals_MultipleFiles_S3(task.TransferObject, task.FolderDestination);
                }
            }
            catch (Exception ex)
            {
                AppLog.Error(typeof(TalbemexSyncAppProvider), $"Queued transfer failed (id={TransferDiagnostics.ShortId(task.TransferObject.Id)}, type={task.TypeTranfer})", ex);
            }
            finally
            {
                // Runs even after an exception, so the queue always learns that this task is
                // finished and can move on.
                var remaining = _transferQueue.Complete(task.TransferObject.Id);
                TransferDiagnostics.Log(typeof(TalbemexSyncAppProvider),
                    $"queue done id={TransferDiagnostics.ShortId(task.TransferObject.Id)} type={task.TypeTranfer} " +
                    $"in={Environment.TickCount64 - started}ms remaining={remaining}");
            }
        }

        /// <summary>
        /// Uploads a transfer object set over the SFTP backend.
        /// </summary>
        private void UploadManuals_MultipleFiles_SFTP(TransferObject transferObject)
        {
            // A cancel made before start is consumed here, so a later enqueue of the same id runs
            // normally.
            if (cancelDictionary.ContainsKey(transferObject.Id))
            {
                cancelDictionary.TryRemove(transferObject.Id, out _);
                return;
            }
            // Logged as InputUploadFolder for both file and folder uploads, and in both modes.
            _ = Task.Run(() => UpdateLog_Upload(transferObject, EnumDorvonexSyncHistory.InputUploadFolder));

            // Each job gets its own SFTP session.
            var newSftpProvider = new SftpProvider(username, userId, password, host, port, LimitBandwidth, UploadLimit, DownloadLimit, UploadLimitS3, DownloadLimitS3, _privateKeyPem);
            // Subscribed before registration, so even the first events from this session reach
            // TranferEvent.
            newSftpProvider.tranferEvent += TranferEvent;

            // Registered before the second cancel check, so a Stop arriving in between can find
            // and stop this provider.
            sftpDictionary[transferObject.Id] = newSftpProvider;

            // Covers a cancel that lands after the first check. Unlike the first check, it leaves
            // the id in cancelDictionary.
            if (DetachIfCancelled(transferObject.Id))
                return;

            newSftpProvider.UploadManuals_MultipleFiles(transferObject);
        }

        /// <summary>
        /// Uploads a transfer object set over the S3/R2 backend.
        /// </summary>
        private void UploadManuals_MultipleFiles_S3(TransferObject transferObject)
        {
            if (cancelDictionary.ContainsKey(transferObject.Id))
            {
                cancelDictionary.TryRemove(transferObject.Id, out _);
                return;
            }

            _ = Task.Run(() => UpdateLog_Upload(transferObject, EnumDorvonexSyncHistory.InputUploadFolder));

            // Per-transfer S3 providers take the S3 bandwidth settings current at this moment.
            // Uploads always target the base repository.
            var newAwsS3Provider = new AwsS3Provider(userId, bucket, accessKeyId, secretKey, repository, LimitBandwidthS3, UploadLimitS3, DownloadLimitS3, _cloudflare, _storageCredentials, _serviceUrl);
            newAwsS3Provider.tranferEvent += TranferEvent;

            awsDictionary[transferObject.Id] = newAwsS3Provider;

            if (DetachIfCancelled(transferObject.Id))
                return;

            newAwsS3Provider.UploadManuals_MultipleFiles(transferObject);
        }

        /// <summary>
        /// Downloads a transfer object set over the SFTP backend into the local filesystem.
        /// </summary>
        private void DownloadManuals_MultipleFiles_SFTP(TransferObject transferObject, string folderDestination)
        {
            if (cancelDictionary.ContainsKey(transferObject.Id))
            {
                cancelDictionary.TryRemove(transferObject.Id, out _);
                return;
            }

            _ = Task.Run(() => UpdateLog_Download(transferObject));

            // Dedicated session per job; OUTPUT downloads use the second SFTP account.
            var newSftpProvider = new SftpProvider(transferObject.DriveType == DriveEnum.Output ? username + "_" : username, userId, password, host, port, LimitBandwidth, UploadLimit, DownloadLimit, UploadLimitS3, DownloadLimitS3, _privateKeyPem);
            // The remaining steps follow the same order as the SFTP upload: subscribe, register,
            // check again for cancel, then run.
            newSftpProvider.tranferEvent += TranferEvent;

            sftpDictionary[transferObject.Id] = newSftpProvider;

            if (DetachIfCancelled(transferObject.Id))
                return;

            newSftpProvider.DownloadManuals_MultipleFiles(transferObject, folderDestination);
        }

        /// <summary>
        /// Downloads a transfer object set over the S3/R2 backend into the local filesystem.
        /// </summary>
        private void DownloadManuals_MultipleFiles_S3(TransferObject transferObject, string folderDestination)
        {
            if (cancelDictionary.ContainsKey(transferObject.Id))
            {
                cancelDictionary.TryRemove(transferObject.Id, out _);
                return;
            }
            _ = Task.Run(() => UpdateLog_Download(transferObject));

            // INPUT downloads read the repository itself, all others the "_output" repository.
            var newAwsS3Provider = new AwsS3Provider(userId, bucket, accessKeyId, secretKey, transferObject.DriveType == DriveEnum.Input ? repository : repository + "_output", LimitBandwidthS3, UploadLimitS3, DownloadLimitS3, _cloudflare, _storageCredentials, _serviceUrl);
            newAwsS3Provider.tranferEvent += TranferEvent;

            awsDictionary[transferObject.Id] = newAwsS3Provider;

            if (DetachIfCancelled(transferObject.Id))
                return;

            newAwsS3Provider.DownloadManuals_MultipleFiles(transferObject, folderDestination);
        }
        /// <summary>
        /// Reorders one pending transfer by swapping two queue indices.
        /// </summary>
        public bool MoveUpDownTask(int srcIndex, int desIndex)
        {
            try
            {
                // Returns false when the queue refuses the swap or throws.
                return _transferQueue.TrySwap(srcIndex, desIndex);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Flat file listing under a folder on the backend; empty on failure.
        /// </summary>
        public List<FileObject> GetListFiles(string folderPath, bool isInput)
        {
            try
            {
                if (isInput)
                    return sftpProvider.GetListFiles(folderPath);
                // OUTPUT file listings use S3 in S3 mode, with an empty list if the provider is
                // missing, and SFTP otherwise.
                return enumTypeTranfer != EnumTranferServerType.Sftp
                    ? (awsS3ProviderOutput?.GetListFiles(folderPath) ?? new List<FileObject>())
                    : sftpProviderOutput.GetListFiles(folderPath);
            }
            catch (Exception)
            {
                // Errors give an empty list, which looks the same as an empty folder.
                return new List<FileObject>();
            }
        }

        /// <summary>
        /// Pauses an in-flight manual transfer by its transfer id.
        /// </summary>
        public void Pause(string id)
        {
            try
            {
                // Looks only in the dictionary for the configured transfer type. An unknown id, or
                // one already removed on a terminal event, does nothing.
                if (enumTypeTranfer == EnumTranferServerType.Sftp)
                    sftpDictionary.GetValueOrDefault(id)?.Pause();
                else
                    awsDictionary.GetValueOrDefault(id)?.Pause();
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Resumes a paused manual transfer by its transfer id.
        /// </summary>
        public void Resume(string id)
        {
            try
            {
                if (enumTypeTranfer == EnumTranferServerType.Sftp)
                    sftpDictionary.GetValueOrDefault(id)?.Resume();
                else
                    awsDictionary.GetValueOrDefault(id)?.Resume();
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Cancels a manual transfer (queued or running): records the cancel request so a
        /// running provider drops the transfer, and stops its provider session. Cancel must
        /// never escape on a transient error - the caller would strand the row half-cancelled.
        /// </summary>
        public void Stop(string id)
        {
            try
            {
                // Marked first, so a worker that has not yet built its provider will see the
                // cancel at either of its checks.
                cancelDictionary.TryAdd(id, id);
                // Removes the task from the queue if it has not started yet.
                _transferQueue.Cancel(id);
                StopProvider(id);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Stops the provider holding a transfer and drops its registration.
        /// </summary>
        private void StopProvider(string id)
        {
            if (enumTypeTranfer == EnumTranferServerType.Sftp)
            {
                // TryRemove is atomic, so if Stop and DetachIfCancelled race on the same id, only
                // one of them stops the provider.
                if (sftpDictionary.TryRemove(id, out var sftp))
                    sftp.Stop(true);
            }
            else if (awsDictionary.TryRemove(id, out var s3))
                s3.Stop(true);
        }

        /// <summary>
        /// Covers the start race: a worker that was dequeued just before the cancel but
        /// builds its provider just after it checks here, stops its own provider and
        /// removes the registration instead of running to completion.
        /// </summary>
        private bool DetachIfCancelled(string id)
        {
            if (!cancelDictionary.ContainsKey(id))
                return false;
            // The id stays in cancelDictionary afterwards, until it is enqueued again or Logout
            // clears the map.
            StopProvider(id);
            return true;
        }

        /// <summary>
        /// Drops the locally saved token of the account that is being signed out and
        /// signs the X-storage cache out.
        /// </summary>
        public void ClearSessionData()
        {
            try
            {
                // Both calls share one try, so a failure in RemoveToken skips the X-storage
                // logout.
                saveInfoProvider.RemoveToken();
                xStorageDbProvider.Logout();
            }
            catch (Exception ex)
            {
                AppLog.Error(typeof(TalbemexSyncAppProvider), "Clearing the signed-out account's saved session failed.", ex);
            }
        }

        /// <summary>
        /// Tears the provider down when signing off or switching accounts: stops outstanding
        /// transfers and disconnects the browsing sessions.
        /// </summary>
        public async Task Logout()
        {
            try
            {
                // Stops only the providers of the configured transfer type. The transfer queue and
                // the caches are left as they are.
                if (enumTypeTranfer == EnumTranferServerType.Sftp)
                {
                    foreach (var (_, provider) in sftpDictionary)
                        provider.Stop(true);
                    sftpDictionary.Clear();
                }
                else
                {
                    foreach (var (_, provider) in awsDictionary)
                        provider.Stop(true);
                    awsDictionary.Clear();
                }
                // Cleared so that ids cancelled in this session do not affect anything later.
                cancelDictionary.Clear();
                sftpProvider.Disconnect();
                sftpProviderOutput.Disconnect();
            }
            catch (Exception)
            { }
            // Keeps the method awaitable. All the work above is synchronous.
            await Task.CompletedTask;
        }

        /// <summary>
        /// Reconciles local state after a transfer task is cancelled: resets the status of
        /// the affected items and refreshes the affected folder.
        /// </summary>
        public Task ProcessCancel(TaskItemDto task, bool isInput)
        {
            return Task.Run(() => ProcessCancelCore(task, isInput));
        }

        private async Task ProcessCancelCore(TaskItemDto task, bool isInput)
        {
            try
            {
                if (task.TypeTask == TypeTaskEnum.Upload)
                {
                    if (((BaseContentDto)task).TypeItem == TypeItemEnum.Folder)//Its single or multiple UTask
                    {
                        // For example, TargetPathRaw "/" with the local folder name "photos" gives
                        // "/photos", and "/a" gives "/a/photos". No version suffix is added on
                        // this path.
                        var fullPath = task.TargetPathRaw + (task.TargetPathRaw == "/" ? "" : "/") + Utils.GetNameFromLocalPath(((BaseContentDto)task).Path);
                        // S3 uploads are left PendingSyncing and SFTP uploads go back to NotSync.
                        // The same rule is used in TranferEvent and ApplyUploadedFileStatus.
                        var updateStatus = enumTypeTranfer == EnumTranferServerType.S3 ? EnumStatusFileObject.PendingSyncing : EnumStatusFileObject.NotSync;
                        // The status update always goes through the INPUT cache. Only the folder
                        // listed again afterwards depends on isInput.
                        await localDbProvider.UpdateStatusDownloadByPathRecursive(fullPath, updateStatus);
                        var memDbProvider = isInput ? localDbProvider : localDbProviderOutput;
                        await UpdateChildOfFolderCore(memDbProvider, task.TargetPathRaw, false);
                    }
                    else
                    {
                        foreach (var file in task.Detail)
                        {
                            await ApplyUploadedFileStatus(file, file.TargetPathRaw + (file.TargetPathRaw == "/" ? "" : "/") + Utils.GetNameFromLocalPath(file.Path));
                        }
                    }
                }
                else if (task.TypeTask == TypeTaskEnum.Download)
                {
                    if (((BaseContentDto)task).TypeItem == TypeItemEnum.Folder)//Its single or multiple Dtask
                    {
                        // Cancelled downloads return every affected row to NotSync, recursively
                        // for a folder and one path at a time for files.
                        await (isInput ? localDbProvider : localDbProviderOutput).UpdateStatusDownloadByPathRecursive(((BaseContentDto)task).Path, EnumStatusFileObject.NotSync);
                    }
                    else
                    {
                        foreach (var item in task.Detail)
                        {
                            await (isInput ? localDbProvider : localDbProviderOutput).UpdateStatusByPath(item.Path, EnumStatusFileObject.NotSync);
                        }
                    }
                }
            }
            catch (Exception)
            { }
        }

        private async Task ApplyUploadedFileStatus(TaskDetailDto file, string fullPath)
        {
            // A file with no cache row is ignored.
            var fileUploaded = localDbProvider.GetObjByPath(fullPath);
            if (fileUploaded == null)
                return;
            // A finished file takes the full TotalBytes as its size before the status is set.
            if (file.Status == StatusTaskEnum.Finish)
            {
                fileUploaded.Size = file.TotalBytes;
                await localDbProvider.UpdateObj(fileUploaded);
                var updateStatus = enumTypeTranfer == EnumTranferServerType.S3 ? EnumStatusFileObject.PendingSyncing : EnumStatusFileObject.NotSync;
                await localDbProvider.UpdateStatus(fileUploaded, updateStatus);
            }
            else
            {
                // In S3 mode an unfinished upload's placeholder row is removed. In SFTP mode the
                // row stays, with the partial byte count as its size.
                if (enumTypeTranfer == EnumTranferServerType.S3)
                {
                    await localDbProvider.DeleteObj(fileUploaded);
                }
                else
                {
                    // For example, if a file stops after 4 MB, the row keeps Size =
                    // TransferedBytes = 4 MB and the status NotSync.
                    fileUploaded.Size = file.TransferedBytes;
                    await localDbProvider.UpdateObj(fileUploaded);
                    await localDbProvider.UpdateStatus(fileUploaded, EnumStatusFileObject.NotSync);
                }
            }
        }

        /// <summary>
        /// Central sink for provider transfer events: syncs local cache status on terminal
        /// transfers, logs history, then forwards to UI subscribers.
        /// </summary>
        private async void TranferEvent(object sender, TranferEventArgs args)
        {
            // Declared async void as an event handler, so callers never see its exceptions. Cache
            // errors are swallowed here so that forwarding below still happens.
            try
            {
                // Only terminal statuses touch the cache. Progress events skip straight to
                // forwarding.
                if (args.Type == EnumTypeTranfer.Upload && IsTerminalStatus(args.Status))
                {
                    if (args.IsFolder)
                    {
                        // In S3 mode the folder path includes the version suffix, and in SFTP mode
                        // it does not. For example, "/a" with "photos" and version 2 gives
                        // "/a/photos (2)" in S3 mode and "/a/photos" in SFTP mode.
                        var path = enumTypeTranfer == EnumTranferServerType.S3
                            ? args.DestinationPathRaw + (args.DestinationPathRaw == "/" ? "" : "/") + Utils.GetNameFromLocalPath(args.SourcePath) + (args.NumberVersionExist > 0 ? $" ({args.NumberVersionExist})" : string.Empty)
                            : args.DestinationPathRaw + (args.DestinationPathRaw == "/" ? "" : "/") + Utils.GetNameFromLocalPath(args.SourcePath);
                        var updateStatus = enumTypeTranfer == EnumTranferServerType.S3 ? EnumStatusFileObject.PendingSyncing : EnumStatusFileObject.NotSync;
                        await localDbProvider.UpdateStatusDownloadByPathRecursive(path, updateStatus);
                        // Lists the destination folder again on the INPUT cache, without queuing
                        // its subfolders.
                        await UpdateChildOfFolderCore(localDbProvider, args.DestinationPathRaw, false);
                    }
                    else
                    {
                        foreach (var file in args.TaskDetailDtos)
                        {
                            var fileName = Path.GetFileName(file.Path);
                            // A versioned copy lands under its "name (n)" key - match that here.
                            if (enumTypeTranfer == EnumTranferServerType.S3 && file.NumberVersionExist > 0)
                                fileName = InsertVersionSuffix(fileName, file.NumberVersionExist);
                            await ApplyUploadedFileStatus(file, file.TargetPathRaw + (file.TargetPathRaw == "/" ? "" : "/") + fileName);
                        }
                    }
                }
                else if (args.Type == EnumTypeTranfer.Download && IsTerminalStatus(args.Status))
                {
                    // Downloads outside the Input and Output drives change no cache rows.
                    var memDbProvider = args.DriveType == DriveEnum.Input ? localDbProvider : (args.DriveType == DriveEnum.Output ? localDbProviderOutput : null);
                    if (memDbProvider != null)
                    {
                        if (args.IsFolder)
                        {
                            await memDbProvider.UpdateStatusDownloadByPathRecursive(args.SourcePath, EnumStatusFileObject.NotSync);
                        }
                        else
                        {
                            foreach (var file in args.TaskDetailDtos)
                            {
                                await memDbProvider.UpdateStatusByPath(file.Path, EnumStatusFileObject.NotSync);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            { }

            // Runs only after the awaited cache updates above, so subscribers see the updated
            // statuses.
            OnTranferEvent(args);
        }

        /// <summary>
        /// ERROR, Cancel and Finish are the only statuses that trigger cache updates, history
        /// closing and provider removal.
        /// </summary>
        private static bool IsTerminalStatus(EnumStatusTranfer status) =>
            status == EnumStatusTranfer.ERROR || status == EnumStatusTranfer.Cancel || status == EnumStatusTranfer.Finish;

        /// <summary>
        /// Inserts a numeric version suffix before the first dot of a file name ("a.png" -> "a (1).png").
        /// </summary>
        private static string InsertVersionSuffix(string fileName, int version)
        {
            var dotIndex = fileName.IndexOf('.');
            // Returns the name unchanged when it has no dot, or when the dot is the first
            // character. For example, ".env" stays ".env". Because the first dot is used,
            // "a.tar.gz" with 1 becomes "a (1).tar.gz".
            if (dotIndex <= 0)
                return fileName;
            return fileName.Substring(0, dotIndex) + $" ({version})" + fileName.Substring(dotIndex);
        }

        private void OnTranferEvent(TranferEventArgs args)
        {
            // Fire-and-forget. The history update runs alongside forwarding and its errors are not
            // observed here.
            _ = UpdateStatusHistoryLogTransfer(args.Type, args.Status, args.EventId, args.SourcePath, args.DestinationPath, args.DestinationPathRaw, args.IsFolder, args.TaskDetailDtos, args.NumberVersionExist);

            var log = typeof(TalbemexSyncAppProvider);
            TransferDiagnostics.Log(log,
                $"forward {args.Status} id={TransferDiagnostics.ShortId(args.EventId)} type={args.Type} engine=#{GetHashCode()} " +
                $"subscribers={tranferEvent?.GetInvocationList().Length ?? 0}");

            // Subscribers run before the provider is removed below, so during the event the id can
            // still be paused or stopped.
            tranferEvent?.Invoke(this, args);

            // After a terminal event the id is gone from the dictionary, and later Pause, Resume
            // and Stop calls for it find no provider.
            if (IsTerminalStatus(args.Status))
            {
                if (enumTypeTranfer == EnumTranferServerType.S3)
                    awsDictionary.TryRemove(args.EventId, out _);
                else
                    sftpDictionary.TryRemove(args.EventId, out _);
            }
        }

        /// <summary>
        /// Closes the history entry of a finished transfer with its final status; a completed
        /// upload also reports what it produced and hands the uploaded path to the sync job.
        /// </summary>
        private async Task UpdateStatusHistoryLogTransfer(EnumTypeTranfer type, EnumStatusTranfer status, string eventId, string source, string destination, string destinationRaw, bool isFolder, List<TaskDetailDto> taskDetailDtos, int numberVersionExist)
        {
            if (!IsTerminalStatus(status))
                return;
            // Finish maps to Finish, Cancel maps to STOP, and ERROR maps to ERROR.
            var historyStatus = status == EnumStatusTranfer.Finish ? EnumStatusDorvonexSyncHistory.Finish
                : status == EnumStatusTranfer.Cancel ? EnumStatusDorvonexSyncHistory.STOP : EnumStatusDorvonexSyncHistory.ERROR;
            await UpdateStatusJob(eventId, historyStatus);
            // Only finished uploads go on to report detected changes and hand off the uploaded
            // path.
            if (type != EnumTypeTranfer.Upload || status != EnumStatusTranfer.Finish)
                return;
            await ReportDetectChanges(source, destinationRaw, isFolder, taskDetailDtos, numberVersionExist);
            // For a folder, destinationRaw "/a" with source ".../photos" gives "/a/photos", or
            // "/a/photos (3)" with version 3. For files, the destination folder itself is used.
            var uploaded = isFolder
                ? destinationRaw + (destinationRaw == "/" ? "" : "/") + Path.GetFileName(source) + (numberVersionExist > 0 ? $" ({numberVersionExist})" : "")
                : destinationRaw;
            UpdateLogSmart(uploaded, eventId);
        }

        /// <summary>
        /// Reports the items a finished transfer produced as detected changes: the folder
        /// itself (with its version suffix) or each transferred file.
        /// </summary>
        private async Task ReportDetectChanges(string source, string destinationRaw, bool isFolder, List<TaskDetailDto> taskDetailDtos, int numberVersionExist)
        {
            try
            {
                // A folder produces one entry and is reported under its own full path. Files
                // produce one entry each and are reported under the destination folder. An empty
                // file list makes no call.
                var lsUpdateFiles = new List<FileDetectChange>();
                if (isFolder)
                {
                    var nameFolder = Path.GetFileName(source);
                    if (numberVersionExist > 0)
                    {
                        nameFolder += $" ({numberVersionExist})";
                    }
                    lsUpdateFiles.Add(new FileDetectChange
                    {
                        Name = nameFolder,
                        Path = destinationRaw,
                        IsFolder = true
                    });
                    // The Path field holds the parent folder, and the second argument is the
                    // folder's full path with its version suffix.
                    await apiProvider.AddDetectChangeItem(lsUpdateFiles, destinationRaw + (destinationRaw == "/" ? "" : "/") + nameFolder);
                    return;
                }
                foreach (var file in taskDetailDtos)
                {
                    var fileName = Path.GetFileName(file.Path);
                    if (file.NumberVersionExist > 0)
                        fileName = InsertVersionSuffix(fileName, file.NumberVersionExist);

                    lsUpdateFiles.Add(new FileDetectChange
                    {
                        Name = fileName,
                        Path = file.TargetPathRaw,
                        IsFolder = false
                    });
                }
                if (lsUpdateFiles.Count > 0)
                {
                    await apiProvider.AddDetectChangeItem(lsUpdateFiles, destinationRaw);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Hands the path to the sync-job coordinator when there is one, otherwise
        /// reports it directly as a fire-and-forget history entry.
        /// </summary>
        private void UpdateLogSmart(string des, string id)
        {
            // With a coordinator the path is submitted as a sync job. Without one, a
            // SYNC_INPUT_TO_Z history entry is written in the InQueue state and tied to the
            // transfer id.
            if (_syncJobs != null)
            {
                var path = des;
                _ = Task.Run(() => _syncJobs.Submit(path));
            }
            else
            {
                _ = Task.Run(() => apiProvider.UpdateHistoryLog(null, null, des, EnumDorvonexSyncHistory.SYNC_INPUT_TO_Z, version, id, false, 0L, EnumStatusDorvonexSyncHistory.InQueue));
            }
        }

        private async Task UpdateStatusJob(string id, EnumStatusDorvonexSyncHistory status)
        {
            try
            {
                // Errors are swallowed, so a failed history update does not affect the event
                // forwarding that started it.
                await apiProvider.UpdateStatusHistoryLog(id, status);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Persists the connected user's identity and token to the local save-info DB.
        /// </summary>
        public void SaveInfo(string userId, string username, string password, string token, EnumTranferServerType tranferServerType)
        {
            try
            {
                saveInfoProvider.SaveInfo(userId, username, password, token, tranferServerType);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Overwrites the persisted save-info from a serialized string (imported settings).
        /// </summary>
        public void SaveInfo(string json)
        {
            try
            {
                saveInfoProvider.SaveInfo(json);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Reads back the persisted save-info.
        /// </summary>
        public InfoObject? GetSaveInfo()
        {
            try
            {
                return saveInfoProvider.GetSaveInfo();
            }
            catch (Exception)
            { }
            return null;
        }

        /// <summary>
        /// Pushes a rotated token into the save-info store, the INPUT and X-storage caches
        /// and the API provider.
        /// </summary>
        public void UpdateToken(string newToken)
        {
            // There is no try block. A failure stops the later updates, leaving some stores on the
            // old token. The OUTPUT cache is not updated here.
            saveInfoProvider.UpdateToken(newToken);
            localDbProvider.UpdateToken(newToken);
            xStorageDbProvider.UpdateToken(newToken);
            apiProvider.UpdateToken(newToken);
        }

        /// <summary>File count per extension for a set of file names.</summary>
        private static List<DetailFileExtensionHistory> BuildExtensionHistogram(IEnumerable<string> fileNames)
        {
            var counts = new Dictionary<string, int>();
            foreach (var name in fileNames)
            {
                var ext = Utils.GetExtensionName(name) ?? string.Empty;
                // The Size field holds the file count, not bytes. For example, two names sharing
                // an extension and one with none give two entries, with counts 2 and 1. A null
                // extension counts under the empty string.
                counts[ext] = counts.TryGetValue(ext, out var c) ? c + 1 : 1;
            }
            return counts.Select(kv => new DetailFileExtensionHistory { Ext = kv.Key, Size = kv.Value }).ToList();
        }

        /// <summary>
        /// Reports a manual upload to the job-history backend: size (for a folder, summed
        /// from the local tree) and the per-extension file-count breakdown.
        /// </summary>
        public async Task UpdateLog_Upload(string localPath, bool isFolder, string folderDestination, EnumDorvonexSyncHistory enumDorvonexSyncHistory, string id)
        {
            var lsDetailFileSyncItems = new List<DetailFileHistory>();
            List<DetailFileExtensionHistory>? lsExt;
            long size;
            if (isFolder)
            {
                // A folder gets a histogram over every file found under it. A null file list gives
                // an empty histogram.
                lsExt = BuildExtensionHistogram((Utils.GetAllFileFromFolder(localPath) ?? new List<FileInfo>()).Select(f => f.Name));
                var fi = new FileInfo(localPath);
                // A single detail row stands for the whole folder, with the total local size.
                // Timestamps come from the local folder as Unix milliseconds.
                size = Utils.GetSizeOfLocal(localPath, true);
                lsDetailFileSyncItems.Add(new DetailFileHistory
                {
                    Name = fi.Name,
                    Path = fi.FullName,
                    IsFolder = true,
                    LastModify = new DateTimeOffset(fi.LastWriteTime).ToUnixTimeMilliseconds(),
                    Created = new DateTimeOffset(fi.CreationTime).ToUnixTimeMilliseconds(),
                    Size = size
                });
            }
            else
            {
                var fi = new FileInfo(localPath);
                size = fi.Length;
                lsDetailFileSyncItems.Add(new DetailFileHistory
                {
                    Name = fi.Name,
                    Path = fi.FullName,
                    IsFolder = false,
                    LastModify = new DateTimeOffset(fi.LastWriteTime).ToUnixTimeMilliseconds(),
                    Created = new DateTimeOffset(fi.CreationTime).ToUnixTimeMilliseconds(),
                    Size = fi.Length
                });
                // A single file yields one histogram entry with count 1.
                lsExt = new List<DetailFileExtensionHistory> { new DetailFileExtensionHistory
                {
                    Ext = Utils.GetExtensionName(fi.Name) ?? string.Empty,
                    Size = 1
                } };
            }
            // Upload reports are written in the ReadyToJob state.
            await apiProvider.UpdateHistoryLog(lsDetailFileSyncItems, lsExt, folderDestination, enumDorvonexSyncHistory, version, id, isFolder, size, EnumStatusDorvonexSyncHistory.ReadyToJob);
        }

        /// <summary>
        /// Manual-upload history report from a transfer object: a multi-file batch
        /// aggregates the extension histogram across all its file names and sums the sizes.
        /// </summary>
        public async Task UpdateLog_Upload(TransferObject transferObject, EnumDorvonexSyncHistory enumDorvonexSyncHistory)
        {
            var lsDetailFileSyncItems = new List<DetailFileHistory>();
            List<DetailFileExtensionHistory>? lsExt;
            long size = 0;
            if (transferObject.IsFolder)
            {
                // Same as the path-based overload, except that the folder name carries the " (n)"
                // suffix when a version number is set.
                lsExt = BuildExtensionHistogram((Utils.GetAllFileFromFolder(transferObject.Path) ?? new List<FileInfo>()).Select(f => f.Name));
                var fi = new FileInfo(transferObject.Path);
                size = Utils.GetSizeOfLocal(transferObject.Path, true);
                lsDetailFileSyncItems.Add(new DetailFileHistory
                {
                    Name = transferObject.NumberVersionExist > 0 ? fi.Name + $" ({transferObject.NumberVersionExist})" : fi.Name,
                    Path = fi.FullName,
                    IsFolder = true,
                    LastModify = new DateTimeOffset(fi.LastWriteTime).ToUnixTimeMilliseconds(),
                    Created = new DateTimeOffset(fi.CreationTime).ToUnixTimeMilliseconds(),
                    Size = size
                });
            }
            else
            {
                // For a batch of files, the histogram uses the local file names and the sizes are
                // read from disk and summed.
                lsExt = BuildExtensionHistogram(transferObject.Detail.Select(f => f.Path));
                foreach (var file in transferObject.Detail)
                {
                    var fi = new FileInfo(file.Path);
                    // Versioned file names use the same dot-insertion rule as TranferEvent, for
                    // example "a.png" becomes "a (1).png".
                    var uploadName = file.NumberVersionExist > 0 ? InsertVersionSuffix(fi.Name, file.NumberVersionExist) : fi.Name;
                    lsDetailFileSyncItems.Add(new DetailFileHistory
                    {
                        Name = uploadName,
                        Path = fi.FullName,
                        IsFolder = false,
                        LastModify = new DateTimeOffset(fi.LastWriteTime).ToUnixTimeMilliseconds(),
                        Created = new DateTimeOffset(fi.CreationTime).ToUnixTimeMilliseconds(),
                        Size = fi.Length
                    });
                    size += fi.Length;
                }
            }

            // Reports under TargetPath, with the transfer id, so the entry can later be closed by
            // UpdateStatusJob.
            await apiProvider.UpdateHistoryLog(lsDetailFileSyncItems, lsExt, transferObject.TargetPath, enumDorvonexSyncHistory, version, transferObject.Id, transferObject.IsFolder, size, EnumStatusDorvonexSyncHistory.ReadyToJob);
        }

        /// <summary>
        /// Reports a manual download to the job-history backend (size resolved from the
        /// local cache) and, for a folder, patches in the size measured on the storage
        /// backend afterwards.
        /// </summary>
        public async Task UpdateLog_Download(TransferObject transferObject)
        {
            var lsDetailFileSyncItems = new List<DetailFileHistory>();
            long size = 0;
            string parentPath;
            // Sizes and names come from the cached rows of the item's drive. Items without a cache
            // row are left out of the report.
            var memDbProvider = transferObject.DriveType == DriveEnum.Input ? localDbProvider : (transferObject.DriveType == DriveEnum.Output ? localDbProviderOutput : null);
            if (transferObject.IsFolder)
            {
                var fileObject = memDbProvider?.GetObjByPath(transferObject.Path);
                if (fileObject != null)
                {
                    lsDetailFileSyncItems.Add(ToDetailFileHistory(fileObject));
                }
                parentPath = Utils.GetPathParentFolder(transferObject.Path);
            }
            else
            {
                foreach (var file in transferObject.Detail)
                {
                    var fileObject = memDbProvider?.GetObjByPath(file.Path);
                    if (fileObject != null)
                    {
                        lsDetailFileSyncItems.Add(ToDetailFileHistory(fileObject));
                        size += fileObject.Size;
                    }
                }
                // The parent path is taken from the first detail entry.
                parentPath = Utils.GetPathParentFolder(transferObject.Detail[0].Path);
            }
            // A folder is first reported with size 0. Its real size is sent separately below.
            await apiProvider.UpdateHistoryLog(lsDetailFileSyncItems, null, parentPath, EnumDorvonexSyncHistory.DOWNLOAD, version, transferObject.Id, transferObject.IsFolder, size, EnumStatusDorvonexSyncHistory.ReadyToJob);

            //update size folder because backend query very long time
            if (transferObject.IsFolder)
            {
                // Measured with the OUTPUT S3 provider in S3 mode, or the OUTPUT SFTP session
                // otherwise, and then patched onto the same history entry.
                size = enumTypeTranfer != EnumTranferServerType.Sftp ? (awsS3ProviderOutput?.GetSizeObjFromS3(transferObject.Path, true) ?? 0) : sftpProviderOutput.GetSizeObj(transferObject.Path, true);
                await apiProvider.UpdateSizeHistoryLog(transferObject.Id, size);
            }
        }

        private static DetailFileHistory ToDetailFileHistory(FileObject fileObject)
        {
            // A missing timestamp is reported as 0, not as the epoch time of a real date.
            return new DetailFileHistory
            {
                Name = fileObject.Name,
                Path = fileObject.Path,
                IsFolder = fileObject.IsFolder,
                LastModify = fileObject.LastModified.HasValue ? new DateTimeOffset(fileObject.LastModified.Value).ToUnixTimeMilliseconds() : 0,
                Created = fileObject.CreatedAt.HasValue ? new DateTimeOffset(fileObject.CreatedAt.Value).ToUnixTimeMilliseconds() : 0,
                Size = fileObject.Size
            };
        }

        /// <summary>
        /// Reports items deleted from a remote drive to the job-history backend.
        /// </summary>
        public async Task UpdateLog_Delete(List<IBaseItemDto> lsDeleted, string currentPath, bool isInput)
        {
            var lsDetailFileSyncItems = lsDeleted.Select(fileObject => new DetailFileHistory
            {
                Name = fileObject.Name,
                Path = fileObject.Path,
                IsFolder = fileObject.TypeItem == TypeItemEnum.Folder,
                LastModify = fileObject.DateModified.HasValue ? new DateTimeOffset(fileObject.DateModified.Value).ToUnixTimeMilliseconds() : 0,
                Created = fileObject.DateCreated.HasValue ? new DateTimeOffset(fileObject.DateCreated.Value).ToUnixTimeMilliseconds() : 0,
                Size = fileObject.Size
            }).ToList();
            // INPUT deletions are logged as DELETE and OUTPUT deletions as DELETE_S3_OUTPUT, both
            // already in the Finish state and with no transfer id.
            var typeLogHistory = isInput ? EnumDorvonexSyncHistory.DELETE : EnumDorvonexSyncHistory.DELETE_S3_OUTPUT;
            await apiProvider.UpdateHistoryLog(lsDetailFileSyncItems, null, currentPath, typeLogHistory, version, null, false, 0L, EnumStatusDorvonexSyncHistory.Finish);
        }

        /// <summary>
        /// Reports a manual new-folder creation to the job-history backend.
        /// </summary>
        public async Task UpdateLog_NewFolder(string currentPath, string nameFolder)
        {
            var lsDetailFileSyncItems = new List<DetailFileHistory>
            {
                new DetailFileHistory
                {
                    // The path is built from currentPath and the name, for example "/" with "x"
                    // gives "/x" and "/a" gives "/a/x". Both timestamps are the local time of the
                    // call, and the size is 0.
                    Name = nameFolder,
                    Path = currentPath + (currentPath != "/" ? "/" : "") + nameFolder,
                    IsFolder = true,
                    LastModify = new DateTimeOffset(DateTime.Now).ToUnixTimeMilliseconds(),
                    Created = new DateTimeOffset(DateTime.Now).ToUnixTimeMilliseconds(),
                    Size = 0
                }
            };
            await apiProvider.UpdateHistoryLog(lsDetailFileSyncItems, null, currentPath, EnumDorvonexSyncHistory.NEWFOLDER, version, null, false, 0L, EnumStatusDorvonexSyncHistory.Finish);
        }
    }
}
