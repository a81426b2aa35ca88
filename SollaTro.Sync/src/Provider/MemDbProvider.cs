/*
 * Keeps an in-memory list of FileObject entries that mirrors one user's folder tree and the sync
 * status of each entry. Callers seed it with InitRootObject or bulk AddObjs. They then grow it
 * with upload, folder-create and rename helpers, which look up a parent by path and link children
 * to it through ParentId and LocalId. The status methods are driven by sync jobs: they tag a path,
 * its descendants or its ancestor folders as syncing, and UpdateStatusToNormalAfterSync or the
 * Release methods reset them. Every method that takes _syncRoot walks memDbObject under that lock.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SollaTro.Core.Sync.Enum;
using SollaTro.Core.Entity;
using SollaTro.Core.Sync.Model;
using SollaTro.Sync.Util;
using SollaTro.Core.Common;
using Newtonsoft.Json;
using SollaTro.Core.Entity.Sync;
using SollaTro.Core.Enums.Sync;
using System.Linq.Expressions;

namespace SollaTro.Sync.Provider
{
    /// <summary>
    /// Entries are linked by ParentId to a parent's LocalId, not by nesting, so every tree query is
    /// a linear scan of the whole list.
    /// </summary>
    public class MemDbProvider
    {
        public string userId { get; set; }
        public string userToken { get; set; }
        public bool isInput { get; set; } = true;

        // True while at least one output sync job is queued or running.
        private volatile bool _holdSyncBadge = false;
        /// <summary>
        /// The backing store for the whole cache. Readers and writers take _syncRoot before walking
        /// it, and callers of GetAllObjs receive a copy of the list, not this instance.
        /// </summary>
        private System.Collections.Generic.List<SollaTro.Core.Sync.Model.FileObject> memDbObject;
        /// <summary>
        /// C# lock is reentrant on the same thread, so methods that call GetObjByLocalId or
        /// GetObjByPath while already holding this lock do not deadlock.
        /// </summary>
        private readonly object _syncRoot = new object();

        /// <summary>
        /// The list starts empty, so CheckExist and GetObjByPath find nothing until InitRootObject
        /// or AddObjs has run.
        /// </summary>
        public MemDbProvider(string userId, string userToken, bool isInput)
        {
            this.userId = userId;
            this.userToken = userToken;
            this.isInput = isInput;
            this.memDbObject = new List<FileObject>();
        }

        public void UpdateToken(string newToken)
        {
            this.userToken = newToken;
        }


        /// <summary>
        /// Init ROOT &quot;/&quot; for Input/Remote.
        /// </summary>
        public async Task InitRootObject(string userId)
        {
            // The root entry has no ParentId; top-level children point at its LocalId, which is
            // derived from the user id and "/" just as every other LocalId is derived from its
            // path.
            FileObject fileObject = new FileObject();
            fileObject.Path = "/";
            fileObject.IsFolder = true;
            fileObject.Name = "ROOT";
            fileObject.LocalId = Utils.GenLocalIdObject(userId, fileObject.Path);
            fileObject.UserId = userId;
            // If a root with the same LocalId is already cached, AddObj leaves the list unchanged,
            // so calling this twice does not duplicate the root.
            await AddObj(fileObject);
        }

        /// <summary>
        /// Matches the exact stored path string only; the first entry with that Path decides the
        /// answer.
        /// </summary>
        public bool CheckExist(string path)
        {
            FileObject fileObject = GetObjByPath(path);
            if (fileObject != null)
                return true;
            return false;
        }

        /// <summary>
        /// Check xem root da duoc khoi tao
        /// </summary>
        public bool CheckInited()
        {
            // This scan takes no lock. It only reports true when an entry has both Path "/" and
            // Name "ROOT", the pair InitRootObject writes.
            foreach (FileObject x in memDbObject)
            {
                if (x.Path == "/" && x.Name == "ROOT")
                    return true;
            }
            return false;
        }
        /// <summary>
        /// The method contains no await, so it finishes synchronously. The entry is in the list by
        /// the time the returned task is handed back, even when a caller does not await it.
        /// </summary>
        public async Task AddObj(FileObject fileObject)
        {
            try
            {
                lock (_syncRoot)
                {
                    // Duplicates are judged by LocalId alone; a second entry with the same path
                    // but a different LocalId would still be added.
                    if (!CheckObjInList(fileObject, memDbObject))
                    {
                        this.memDbObject.Add(fileObject);
                    }
                }
            }
            catch (Exception ex)
            {
                
            }
        }

        //Them nhieu
        public async Task AddObjs(List<FileObject> listObjects, bool addToMongo = true)
        {
            try
            {
                if (listObjects != null)
                {
                    lock (_syncRoot)
                    {
                        // Each candidate is checked against the live list while AddRange consumes
                        // the Where, so an item is skipped when its LocalId is already cached. The
                        // addToMongo flag is not read here.
                        this.memDbObject.AddRange(listObjects.Where(x => !CheckObjInList(x, this.memDbObject)));
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Refreshes cached entries from a listing of one folder's children and re-links each match
        /// to parentLocalId. Listed items whose LocalId is not cached are ignored, not added.
        /// </summary>
        public void PlaceUnderParent(System.Collections.Generic.IReadOnlyList<SollaTro.Core.Sync.Model.FileObject> listed, string parentLocalId)
        {
            if (listed == null || listed.Count == 0)
                return;
            lock (_syncRoot)
            {
                // Nested loop: for each listed item the cache is scanned until the first entry
                // with the same LocalId, so cost grows with listed count times cache size.
                foreach (var server in listed)
                {
                    foreach (var local in memDbObject)
                    {
                        if (local.LocalId != server.LocalId)
                            continue;
                        // Pin the scanned child under the folder being expanded.
                        local.ParentId = parentLocalId;
                        // Name, path, folder flag, size, status, timestamp and extension are
                        // copied. CreatedAt, UserId and HaveChildFolder keep their cached values.
                        local.Name = server.Name;
                        local.Path = server.Path;
                        local.IsFolder = server.IsFolder;
                        local.Size = server.Size;
                        local.Status = server.Status;
                        local.LastModified = server.LastModified;
                        local.ExtensionName = server.ExtensionName;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the parent by currentPath but builds the child path and LocalId from
        /// currentPathTrim, so both must describe the same folder. For currentPathTrim "/docs" and
        /// nameFolder "new" the entry gets Path "/docs/new". Returns null when no entry has
        /// currentPath.
        /// </summary>
        public FileObject CreateFolderObject(string currentPathTrim, string currentPath, string nameFolder, EnumTranferServerType enumTranferServerType, bool isInput)
        {
            try
            {
                FileObject existingObject = GetObjByPath(currentPath);
                if (existingObject != null)
                {
                    FileObject fileObject = new FileObject();
                    // A parent with currentPathTrim "/" would give "//new"; callers are expected
                    // to pass a trimmed form for which the "/" join is correct.
                    fileObject.LocalId = Utils.GenLocalIdObject(existingObject.UserId, currentPathTrim + "/" + nameFolder);
                    fileObject.ParentId = existingObject.LocalId;
                    fileObject.UserId = existingObject.UserId;
                    fileObject.Name = nameFolder;
                    fileObject.Path = currentPathTrim + "/" + nameFolder;
                    fileObject.IsFolder = true;
                    // Dates are only set for INPUT folders; OUTPUT ones keep FileObject's defaults.
                    if (isInput)
                    {
                        fileObject.LastModified = DateTime.UtcNow;
                        fileObject.CreatedAt = DateTime.UtcNow;
                    }
                    // AddObj completes synchronously, so the folder is already cached when this
                    // object is returned; if the LocalId was already present, the returned
                    // instance is not the one stored.
                    AddObj(fileObject);
                   return fileObject;
                }
            }
            catch (Exception ex)
            {
            }
            return null;
        }

        //Them file/folder local vao database
        public async Task UploadObj(string localPath, bool isFolder, string folderDestination, bool haveDateModified = true)
        {
            try
            {
                // Nothing is cached when folderDestination has no entry; the caller gets a
                // completed task either way.
                FileObject parentObject = GetObjByPath(folderDestination);
                if (parentObject != null)
                {
                    FileObject fileObject = new FileObject();
                    // Joining skips the extra separator for the root: "/" plus "a.txt" gives
                    // "/a.txt", while "/docs" plus "a.txt" gives "/docs/a.txt".
                    fileObject.Path = folderDestination + (folderDestination != "/" ? "/" : "") + Utils.GetNameFromLocalPath(localPath);
                    fileObject.ParentId = parentObject.LocalId;
                    fileObject.LocalId = Utils.GenLocalIdObject(userId, fileObject.Path);
                    fileObject.IsFolder = isFolder;
                    fileObject.Name = Utils.GetNameFromLocalPath(localPath);
                    fileObject.ExtensionName = Utils.GetExtensionName(fileObject.Name);
                    fileObject.UserId = userId;
                    fileObject.Status = EnumStatusFileObject.UploadWaitting;
                    // Passing false leaves LastModified and CreatedAt at FileObject's defaults,
                    // and on the update branch those defaults are copied over the cached dates.
                    if (haveDateModified)
                    {
                        fileObject.LastModified = DateTime.UtcNow;
                        fileObject.CreatedAt = DateTime.UtcNow;
                    }
                    // When the path is already cached, UpdateObj copies only size, child-folder
                    // flag and dates onto the existing entry, and UpdateStatus then re-marks it
                    // UploadWaitting. Name and parent of the cached entry are kept.
                    var objectCheck = GetObjByLocalId(fileObject.LocalId);
                    if (objectCheck != null)
                    {
                        await UpdateObj(fileObject);
                        await UpdateStatus(fileObject, EnumStatusFileObject.UploadWaitting);
                    }
                    else
                    {
                        await AddObj(fileObject);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Builds every missing ancestor folder first, so that the parent lookup below can succeed
        /// for a deep local path. It then adds or refreshes the file or folder itself as
        /// UploadWaitting. Returns null when the parent still cannot be found.
        /// </summary>
        public async Task<FileObject> UploadKeepLocalPathObj(string localPath, bool isFolder)
        {
            try
            {
                await CreateObjByKeepLocalPath(localPath, isFolder);
                // The parent path is derived from the converted path, while
                // CreateObjByKeepLocalPath works on the FormatKeepLocalPath form; both must agree
                // for the parent lookup to hit.
                string folderDestination = Utils.GetPathParentFolder(Utils.FormatLocalPathToS3Path(localPath));
                FileObject parentObject = GetObjByPath(folderDestination);
                if (parentObject != null)
                {
                    FileObject fileObject = new FileObject();
                    fileObject.Path = folderDestination + (folderDestination != "/" ? "/" : "") + Utils.GetNameFromLocalPath(localPath);
                    fileObject.ParentId = parentObject.LocalId;
                    fileObject.LocalId = Utils.GenLocalIdObject(userId, fileObject.Path);
                    fileObject.IsFolder = isFolder;
                    fileObject.Name = Utils.GetNameFromLocalPath(localPath);
                    fileObject.UserId = userId;
                    fileObject.Status = EnumStatusFileObject.UploadWaitting;
                    fileObject.LastModified = DateTime.UtcNow;
                    fileObject.CreatedAt = DateTime.UtcNow;
                    var objectCheck = GetObjByLocalId(fileObject.LocalId);
                    if (objectCheck != null)
                    {
                        await UpdateObj(fileObject);
                        await UpdateStatus(fileObject, EnumStatusFileObject.UploadWaitting);
                    }
                    else
                    {
                        await AddObj(fileObject);
                         await UpdateStatus(fileObject, EnumStatusFileObject.UploadWaitting);
                    }
                    // This is the freshly built instance. When the entry already existed, the
                    // cached object is a different instance that only received the copied fields
                    // and the status.
                    return fileObject;
                }
            }
            catch (Exception ex)
            {

            }
            return null;
        }

        /// <summary>
        /// Khi sync thao tac thay doi ten folder hoac tao folder
        /// </summary>
        public async Task CreateObjByKeepLocalPath(string localPath, bool isFolder)
        {
            // A trailing "/" is appended before formatting, and positions are then taken over the
            // formatted path. With isFolder one more "/" is appended, so a position equal to the
            // string length makes the final segment itself a folder entry too.
            string localPathFormat = Utils.FormatKeepLocalPath(localPath + "/");
            List<int> positions = Utils.GetPositions(localPathFormat + (isFolder ? "/" : ""), "/");
            // Ascending order means shorter prefixes, the parent folders, are handled first. Each
            // GetObjByPath(parentPath) then finds the entry made on the previous step; without the
            // sort a deep prefix would find no parent and be skipped.
            positions.Sort();
            foreach (int position in positions)
            {
                string idPath = localPathFormat.Substring(0, position);
                string parentPath = Utils.GetPathParentFolder(idPath);
                FileObject parent = GetObjByPath(parentPath);
                // A prefix whose parent is not cached is silently skipped, and so are its
                // descendants in later iterations, because their own parent is never created.
                if (parent != null)
                {
                    FileObject fileObject = new FileObject();
                    fileObject.Path = idPath;
                    fileObject.ParentId = parent.LocalId;
                    fileObject.LocalId = Utils.GenLocalIdObject(userId, idPath);
                    fileObject.IsFolder = true;
                    fileObject.Name = UtilsAwsS3.GetFileNameFromS3Path(idPath);
                    fileObject.UserId = userId;
                    // Every prefix is written as a Normal folder with current UTC dates; existing
                    // entries only get their size, child flag and dates refreshed through
                    // UpdateObj.
                    fileObject.Status = EnumStatusFileObject.Normal;
                    fileObject.LastModified = DateTime.UtcNow;
                    fileObject.CreatedAt = DateTime.UtcNow;
                    var objectCheck = GetObjByLocalId(fileObject.LocalId);
                    if (objectCheck != null)
                    {
                        await UpdateObj(fileObject);
                    }
                    else
                    {
                        await AddObj(fileObject);
                    }
                }
            }
        }

        /// <summary>
        /// The async signature wraps synchronous work. The status change is applied to the cached
        /// entry with the same LocalId, not to the passed instance, which may be a separate copy.
        /// </summary>
        public async Task UpdateStatus(FileObject fileObject, EnumStatusFileObject enumStatusFileObject) 
        {
            try
            {
                if (fileObject != null)
                {
                    lock (_syncRoot)
                    {
                        // This lookup re-enters _syncRoot on the same thread; if it finds nothing,
                        // the loop below would find nothing either, so no status changes.
                        var objectCheck = GetObjByLocalId(fileObject.LocalId);
                        if (objectCheck != null)
                        {
                            foreach (var item in memDbObject)
                            {
                                if (item.LocalId == fileObject.LocalId)
                                {
                                    item.Status = enumStatusFileObject;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Only the first entry whose Path equals path exactly is changed; descendants are not
        /// touched.
        /// </summary>
        public async Task UpdateStatusByPath(string path, EnumStatusFileObject enumStatusFileObject)
        {
            try
            {
                lock (_syncRoot)
                {
                    foreach (var item in memDbObject)
                    {
                        if (item.Path == path)
                        {
                            item.Status = enumStatusFileObject;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        // Mark path and its descendants; mark its ancestor folders as parent-syncing.
        public async Task UpdateStatusByPathRecursive(string path, EnumStatusFileObject enumStatusFileObject)
        {
            try
            {
                lock (_syncRoot)
                {
                    foreach (var item in memDbObject)
                    {
                        // Descendants are picked by a prefix test on the path run through
                        // Utils.formatPathEndWithSe. Only entries still Normal take the new
                        // status, so an entry already uploading or waiting keeps its state.
                        if (item.Path == path || item.Path.StartsWith(Utils.formatPathEndWithSe(path)))
                        {
                            if (item.Status == EnumStatusFileObject.Normal)
                                item.Status = enumStatusFileObject;
                        }
                        // The reverse prefix test finds folders above path. For path "/a/b/c.txt",
                        // Normal folders "/a" and "/a/b" become ParentPathSyncing, which
                        // UpdateStatusToNormalAfterSync later clears.
                        if (path.StartsWith(Utils.formatPathEndWithSe(item.Path)) && item.IsFolder && item.Status == EnumStatusFileObject.Normal)
                        {
                            item.Status = EnumStatusFileObject.ParentPathSyncing;
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Queue an Output upload: mark the upload root and its children as syncing.
        /// </summary>
        public async Task UpdateStatusByPathRecursiveOutput(string path, EnumStatusFileObject enumStatusFileObject)
        {
            // The work is synchronous; the completed task only keeps the awaitable shape shared by
            // the other status methods.
            MarkOutputSyncing(path, enumStatusFileObject);
            await Task.CompletedTask;
        }

        /// <summary>
        /// Tag the upload root and children for Output UI while sync is active.
        /// Only normal or synced rows are tagged.
        /// </summary>
        public bool MarkOutputSyncing(string path, EnumStatusFileObject enumStatusFileObject = EnumStatusFileObject.InProgressChildSyncing)
        {
            // Reports whether any entry changed, not whether the path exists; a path whose entries
            // are all in other states returns false.
            bool matched = false;
            try
            {
                lock (_syncRoot)
                {
                    foreach (var item in memDbObject)
                    {
                        // Same path-and-descendant rule as the input variant, but Synced entries
                        // are tagged as well as Normal ones.
                        if (item.Path == path || item.Path.StartsWith(Utils.formatPathEndWithSe(path)))
                        {
                            if (item.Status == EnumStatusFileObject.Normal || item.Status == EnumStatusFileObject.Synced)
                            {
                                item.Status = enumStatusFileObject;
                                matched = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
            return matched;
        }

        /// <summary>
        /// Keep output syncing badges while a job is queued or running.
        /// </summary>
        public void SetHoldSyncBadge(bool hold)
        {
            // Read by UpdateObjs: while true, an incoming listing cannot overwrite an
            // InProgressChildSyncing status. The field is volatile, so that read sees the latest
            // value without taking _syncRoot.
            _holdSyncBadge = hold;
        }

        /// <summary>
        /// Reset output syncing badges to normal.
        /// </summary>
        public bool ReleaseOutputSyncBadges()
        {
            // Clears only InProgressChildSyncing, the default tag of MarkOutputSyncing; a caller
            // that tagged with another status must reset it some other way.
            bool changed = false;
            lock (_syncRoot)
            {
                foreach (var item in memDbObject)
                {
                    if (item.Status == EnumStatusFileObject.InProgressChildSyncing)
                    {
                        item.Status = EnumStatusFileObject.Normal;
                        changed = true;
                    }
                }
            }
            return changed;
        }
        // Set the status of path and everything under it.
        public async Task UpdateStatusDownloadByPathRecursive(string path, EnumStatusFileObject enumStatusFileObject)
        {
            try
            {
                lock (_syncRoot)
                {
                    foreach (var item in memDbObject)
                    {
                        // StartsWith: path itself and every item under it is overwritten,
                        // whatever its current status.
                        if (item.Path == path || item.Path.StartsWith(Utils.formatPathEndWithSe(path)))
                        {
                            // Unlike the upload variant, this overwrite has no status check, so it
                            // can also replace Uploading or Synced states under the path.
                            item.Status = enumStatusFileObject;
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Resets every entry in any of the three pending input states from IsPendingInputSync to
        /// Normal, and returns whether at least one entry changed.
        /// </summary>
        public bool ReleaseInputSyncBadges()
        {
            bool changed = false;
            lock (_syncRoot)
            {
                foreach (var item in memDbObject)
                {
                    if (IsPendingInputSync(item.Status))
                    {
                        item.Status = EnumStatusFileObject.Normal;
                        changed = true;
                    }
                }
            }
            return changed;
        }

        /// <summary>
        /// Also decides in UpdateObjs whether a listing may overwrite status and shrink size, so
        /// adding a state here changes both methods.
        /// </summary>
        private static bool IsPendingInputSync(EnumStatusFileObject status)
        {
            return status == EnumStatusFileObject.ParentPathSyncing
                || status == EnumStatusFileObject.Uploading
                || status == EnumStatusFileObject.DataSyncWaitting;
        }

        /// <summary>
        /// Brings statuses back to Normal once their sync work has left the queues.
        /// jobSyncItemObjects is the pending job list and detectChangeItemEntities the pending
        /// change records; an entry stays highlighted while either still covers its path.
        /// </summary>
        public async Task UpdateStatusToNormalAfterSync(List<SollaTro.Core.Entity.Sync.JobSyncEntity> jobSyncItemObjects, List<DetectChangeItemEntity> detectChangeItemEntities)
        {
            try
            {
                lock (_syncRoot)
                {
                    // With no jobs left at all, every syncing state, including the download and
                    // parent-folder ones, is cleared in one pass without consulting the change
                    // records.
                    if (jobSyncItemObjects.Count == 0)
                    {
                        foreach (var item in memDbObject)
                        {
                            if (item.Status == EnumStatusFileObject.Uploading
                                || item.Status == EnumStatusFileObject.DataSyncWaitting
                                || item.Status == EnumStatusFileObject.DataSyncing
                                || item.Status == EnumStatusFileObject.DownloadWaitting
                                || item.Status == EnumStatusFileObject.ParentPathSyncing)
                            {
                                item.Status = EnumStatusFileObject.Normal;
                            }
                        }
                        return;
                    }

                    foreach (var item in memDbObject)
                    {
                        // Upload-side states are cleared when no change record names this exact
                        // full path. Each check deserializes every record's JSON again, so cost
                        // grows with cache size times record count.
                        if (!(checkObjHaveJobInListDetectChangeSyncByFullPath(detectChangeItemEntities, item.Path)))
                        {
                            if (item.Status == EnumStatusFileObject.Uploading
                                || item.Status == EnumStatusFileObject.DataSyncWaitting)
                            {
                                item.Status = EnumStatusFileObject.Normal;
                            }
                        }
                    }

                    // Active download root stays highlighted until the job queue is empty.
                    foreach (var item in memDbObject)
                    {
                        // The download-job filter is rebuilt for every cached item. An entry is
                        // kept while a download job's Param1 equals its path, or its path contains
                        // Param1 in the form returned by formatPathEndWithSe.
                        if (!checkObjInListSync(jobSyncItemObjects.Where(x => x.Type == SyncJobType.DOWLOAD_FROM_S3).ToList(), item.Path))
                        {
                            if (item.Status == EnumStatusFileObject.DataSyncing
                                || item.Status == EnumStatusFileObject.DownloadWaitting)
                            {
                                item.Status = EnumStatusFileObject.Normal;
                            }
                        }
                    }

                    // Clear the folder syncing highlight once no child is still syncing.
                    foreach (var folder in memDbObject.Where(x => x.Status == EnumStatusFileObject.ParentPathSyncing && x.IsFolder))
                    {
                        var hasLocalChildInRemote = false;
                        // Any descendant at any depth counts, not only direct children, because
                        // the match is a prefix test on the folder path.
                        foreach (var child in memDbObject.Where(x => x.Path.StartsWith(Utils.formatPathEndWithSe(folder.Path))))
                        {
                            if (child.Status == EnumStatusFileObject.Uploading
                                || child.Status == EnumStatusFileObject.DataSyncWaitting
                                || child.Status == EnumStatusFileObject.DataSyncing
                                || child.Status == EnumStatusFileObject.DownloadWaitting)
                            {
                                hasLocalChildInRemote = true;
                            }
                        }
                        if (!hasLocalChildInRemote)
                        {
                            folder.Status = EnumStatusFileObject.Normal;
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// A path counts as covered by a job when it equals Param1 or contains Param1 in its
        /// formatWithSe form. A job on "/a" thus covers "/a/b"; the test uses Contains, not
        /// StartsWith.
        /// </summary>
        public bool checkObjInListSync(List<SollaTro.Core.Entity.Sync.JobSyncEntity> jobSyncItemObjects, string path)
        {
            foreach (var item in jobSyncItemObjects)
            {
                if (path == item.Param1 || path.Contains(Utils.formatPathEndWithSe(item.Param1)))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// The reverse direction of checkObjInListSync: true when some job's Param1 contains path
        /// in its formatWithSe form, so a job below a folder reports that folder.
        /// </summary>
        public bool checkObjHaveJobInListSync(List<SollaTro.Core.Entity.Sync.JobSyncEntity> jobSyncItemObjects, string path)
        {
            foreach (var item in jobSyncItemObjects)
            {
                if (item.Param1.Contains(Utils.formatPathEndWithSe(path)))
                {
                    return true;
                }
            }
            return false;
        }

        public bool checkObjHaveJobInListDetectChangeSync(List<DetectChangeItemEntity> detectChangeItemEntities, string path)
        {
            foreach (var item in detectChangeItemEntities)
            {
                // Backslashes are stripped from the stored content before it is parsed as a JSON
                // array of ContentDetectChange. A record that fails to parse throws out of this
                // method to the caller.
                var lst = JsonConvert.DeserializeObject<List<ContentDetectChange>>(item.Content.Replace("\\", ""));
                foreach (var data in lst)
                {
                    // A raw prefix test with no separator added, so path "/a" also matches a
                    // change recorded under "/ab".
                    if (data.Path.StartsWith(path))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool checkObjHaveJobInListDetectChangeSyncByFullPath(List<DetectChangeItemEntity> detectChangeItemEntities, string path)
        {
            foreach (var item in detectChangeItemEntities)
            {
                var lst = JsonConvert.DeserializeObject<List<ContentDetectChange>>(item.Content.Replace("\\", ""));
                foreach (var data in lst)
                {
                    // Rebuilds the full path from the record's folder and name: Path "/" with Name
                    // "a.txt" gives "/a.txt", and Path "/docs" gives "/docs/a.txt". Only an exact
                    // match counts.
                    var fullPath = data.Path + (data.Path == "/" ? "" : "/") + data.Name;
                    if (fullPath == path)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public async Task UpdateObj(FileObject fileObject)
        {
            try
            {
                // The existence check and the update take the lock separately; an entry removed in
                // between is simply not found by the loop.
                if ((fileObject != null) && (GetObjByLocalId(fileObject.LocalId) != null))
                {
                    lock (_syncRoot)
                    {
                        foreach (var item in memDbObject)
                        {
                            if (item.LocalId == fileObject.LocalId)
                            {
                                // Only these four fields are copied. Name, Path, ParentId and
                                // Status stay as cached, so a rename or status change needs its
                                // own method.
                                item.Size = fileObject.Size;
                                item.HaveChildFolder = fileObject.HaveChildFolder;
                                item.CreatedAt = fileObject.CreatedAt;
                                item.LastModified = fileObject.LastModified;
                                break;
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Merges a server listing into the cache by LocalId. Entries are refreshed field by field;
        /// listed objects whose LocalId is not cached are not added.
        /// </summary>
        public async Task UpdateObjs(List<FileObject> fileObjects)
        {
            try
            {
                if (fileObjects != null)
                {
                    // Walks the list under _syncRoot, like the other writers.
                    lock (_syncRoot)
                    foreach (var item in memDbObject)
                    {
                        // Inner loop over the updates for each cached entry; only the first update
                        // with a matching LocalId is applied.
                        foreach (var update in fileObjects)
                        {
                            if (item.LocalId == update.LocalId)
                            {
                                // Do not overwrite the status of a pending input sync or of a held
                                // output syncing badge; a pending input sync never shrinks its size.
                                bool localInProgress = IsPendingInputSync(item.Status);
                                bool protectHoldSyncBadge = _holdSyncBadge && item.Status == EnumStatusFileObject.InProgressChildSyncing;
                                // Size is taken unless the entry is mid-upload and the listing is
                                // smaller. An Uploading entry at 500 bytes keeps 500 when the
                                // listing reports 300, but moves to 800 when it reports 800.
                                if (!localInProgress || update.Size >= item.Size)
                                {
                                    item.Size = update.Size;
                                }
                                item.HaveChildFolder = update.HaveChildFolder;
                                item.CreatedAt = update.CreatedAt;
                                item.LastModified = update.LastModified;
                                // In both protected cases the dates and child flag are still
                                // refreshed; only the status copy below is skipped.
                                if (localInProgress || protectHoldSyncBadge)
                                {
                                    break;
                                }
                                item.Status = update.Status;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Xoa file/folder va cac file/folder con
        /// </summary>
        /// <param name="fileObject"></param>
        /// <returns></returns>
        public async Task DeleteObj(FileObject fileObject)
        {
            try
            {
                // Matches by LocalId or exact Path only; entries below a folder are removed by the
                // string overload, DeleteObj(path).
                if ((fileObject != null) && (fileObject.LocalId != null) && (fileObject.Path != null))
                {
                    lock (_syncRoot)
                    {
                        // Both collection calls run while _syncRoot is held, so other readers and
                        // writers wait for the full collection to finish.
                        memDbObject.RemoveAll(x => x.LocalId == fileObject.LocalId || x.Path == fileObject.Path);
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                    }
                }
            }
            catch (Exception ex)
            {
                // The message is logged and the exception is not rethrown, so callers see a
                // completed task either way.
                AppLog.Error(typeof(MemDbProvider), "Deleting a cached object failed; the local cache is now out of sync with the server.", ex);
            }
        }

        /// <summary>
        /// Xoa file/folder va cac file/folder con
        /// </summary>
        /// <param name="fileObjects"></param>
        /// <returns></returns>
        public async Task DeleteObjs(List<FileObject> fileObjects)
        {
            try
            {
                if (fileObjects != null)
                {
                    lock (_syncRoot)
                    {
                        // List.Contains compares using FileObject's Equals, so the objects passed
                        // in must match the cached ones under that comparison, not merely share a
                        // LocalId.
                        memDbObject.RemoveAll(x => fileObjects.Contains(x));
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Giai phong buffer
        /// </summary>
        /// <returns></returns>
        public async Task DeleteAllObj()
        {
            try
            {
                // Empties the cache without taking _syncRoot; afterwards CheckInited reports false
                // until the root is added again.
                memDbObject.Clear();
            }
            catch (Exception ex)
            {

            }
        }

        public async Task DeleteObj(string path)
        {
            try
            {
                lock (_syncRoot)
                {
                    // Appending "/" keeps siblings safe: deleting "/a" removes "/a" and "/a/b" but
                    // leaves "/ab".
                    memDbObject.RemoveAll(x => x.Path == path || x.Path.StartsWith(path + "/"));
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error(typeof(MemDbProvider), "Deleting a cached object failed; the local cache is now out of sync with the server.", ex);
            }
        }

        /// <summary>
        /// Creates a new entry at toPath that carries the old entry's parent, status, size and
        /// dates, then drops the old path. Returns null when fromPath is not cached.
        /// </summary>
        public async Task<FileObject> RenameObj(string fromPath, string toPath)
        {
            try
            {
                FileObject oldObject = GetObjByPath(fromPath);
                if (oldObject != null)
                {
                    FileObject newObject = new FileObject();
                    // Ensure parentId is preserved so the renamed child stays under the same parent
                    newObject.ParentId = oldObject.ParentId;
                    newObject.IsFolder = oldObject.IsFolder;
                    newObject.HaveChildFolder = oldObject.HaveChildFolder;
                    newObject.CreatedAt = oldObject.CreatedAt;
                    newObject.Description = oldObject.Description;
                    newObject.LastModified = oldObject.LastModified;
                    newObject.Size = oldObject.Size;
                    newObject.Status = oldObject.Status;
                    newObject.UserId = oldObject.UserId;
                    // The LocalId is regenerated from toPath, so anything that stored the old
                    // LocalId no longer finds this entry by id.
                    newObject.LocalId = Utils.GenLocalIdObject(userId, toPath);
                    newObject.Name = UtilsAwsS3.GetFileNameFromS3Path(toPath);
                    newObject.ExtensionName = UtilsAwsS3.GetExtNameFromS3Path(toPath);
                    newObject.Path = toPath;
                    // AddObj runs synchronously, so the new entry is cached before this method
                    // returns; if toPath's LocalId already exists, the cached entry stays and
                    // newObject is not stored.
                    AddObj(newObject);
                    // Remove the old entry in the background; never let it fail the rename.
                    Task.Run(async () =>
                    {
                        try
                        {
                            // The string overload also removes every entry under fromPath, so
                            // children of a renamed folder leave the cache and are not re-created
                            // under toPath here.
                            DeleteObj(oldObject.Path);
                        }
                        catch (Exception ex)
                        {
                            AppLog.Error(typeof(MemDbProvider), "Removing the pre-rename cache entry failed; the old path may linger in the listing.", ex);
                        }
                    });
                    return newObject;
                }
            }
            catch (Exception ex)
            {
                AppLog.Error(typeof(MemDbProvider), "Renaming a cached object failed; the local cache is now out of sync with the server.", ex);
            }
            return null;
        }

        /// <summary>
        /// Finds the first free numbered copy name in folderPath, starting at 2. For "report.txt"
        /// in "/docs" it checks "/docs/report (2).txt", then "(3)" and on up. It returns 0 after
        /// 10001 is found taken.
        /// </summary>
        public async Task<int> GetNumberVersionExist(string folderPath, string fileName, bool isFolder)
        {
            try
            {
                
                int number = 1;
                string name = string.Empty;
                string ext = string.Empty;
                if (isFolder)
                {
                    name = fileName;
                }
                else
                {
                    // The name splits at the first dot: "a.b.txt" gives name "a" and extension
                    // ".b.txt", and candidates look like "a (2).b.txt". A file name with no dot
                    // has no extension.
                    int index = fileName.IndexOf(".");
                    // Without this, IndexOf's -1 would make Substring throw; with it the whole
                    // name becomes the base and the extension is empty.
                    if (index < 0) index = fileName.Length;
                    name = fileName.Substring(0, index);
                    ext = fileName.Substring(index);
                }
                do
                {
                    number = number + 1;
                    // Existence is an exact Path match over the list, read without _syncRoot; the
                    // root folder is joined without an extra "/".
                    if (!memDbObject.Where(x => x.Path == folderPath + (folderPath == "/" ? "" : "/") + name + " (" + number.ToString() + ")" + ext).Any())
                    {
                        return number;
                    }
                } while (number <= 10000);
            }
            catch (Exception ex)
            {

            }
            return 0;
        }

        /// <summary>
        /// Returns the first cached entry with this LocalId, or null; the reference is the live
        /// cached object, so changes to it change the cache.
        /// </summary>
        public FileObject GetObjByLocalId(string localId)
        {
            lock (_syncRoot)
            {
                foreach (var x in memDbObject)
                {
                    if (x.LocalId == localId)
                        return x;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first entry with this exact Path, or null. Callers across this class use it
        /// to find a parent before linking a child to it.
        /// </summary>
        public FileObject GetObjByPath(string path)
        {
            lock (_syncRoot)
            {
                foreach (var x in memDbObject)
                {
                    if (x.Path == path)
                        return x;
                }
            }

            return null;
        }

        /// <summary>
        /// Direct children only, selected by ParentId equality; a null parentId returns the entries
        /// whose ParentId is null, such as the root.
        /// </summary>
        public List<FileObject> GetObjsByParentId(string parentId)
        {
            var list = new List<FileObject>();
            try
            {
                lock (_syncRoot)
                {
                    foreach (FileObject x in memDbObject)
                    {
                        if (x.ParentId == parentId)
                        {
                            list.Add(x);
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
            return list;
        }

        /// <summary>
        /// A null parent yields an empty list; otherwise same rule as GetObjsByParentId using the
        /// parent's LocalId.
        /// </summary>
        public List<FileObject> GetObjsByParent(FileObject parentObject)
        {
            var list = new List<FileObject>();
            try
            {
                if (parentObject != null)
                {
                    lock (_syncRoot)
                    {
                        foreach (FileObject x in memDbObject)
                        {
                            if (x.ParentId == parentObject.LocalId)
                            {
                                list.Add(x);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
            return list;
        }

        /// <summary>
        /// The isInput argument does not change the result; only parentPath is used. An unknown
        /// parent path gives an empty list.
        /// </summary>
        public List<FileObject> GetObjsByParentPath(string parentPath, bool isInput)
        {
            var list = new List<FileObject>();
            try
            {
                FileObject parentObject = GetObjByPath(parentPath);
                if (parentObject != null)
                {
                    lock (_syncRoot)
                    {
                        foreach (FileObject item in memDbObject)
                        {
                            if (item.ParentId == parentObject.LocalId)
                            {
                                list.Add(item);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Error(typeof(MemDbProvider), "Reading cached objects by parent path failed; returning what was read so far.", ex);
            }
            return list;
        }

        //Get by page
        public List<FileObject> GetObjsByParentPath(string parentPath, int pageIndex, int pageSize = 100)
        {
            var list = new List<FileObject>();
            try
            {
                FileObject parentObject = GetObjByPath(parentPath);
                if (parentObject != null)
                {
                    int index = 0;
                    lock (_syncRoot)
                    {
                        for (int i = 0; i < memDbObject.Count; i++)
                        {
                            if (memDbObject[i].ParentId == parentObject.LocalId)
                            {
                                // pageIndex is 1-based: with pageIndex 2 and pageSize 100,
                                // children numbered 100 to 199 in list order are returned.
                                // pageIndex 0 or less gives a negative threshold, so the first
                                // page is returned.
                                if (index >= (pageIndex - 1) * pageSize)
                                {
                                    list.Add(memDbObject[i]);
                                    // Returning from inside the lock statement still releases
                                    // _syncRoot.
                                    if (list.Count == pageSize)
                                        return list;
                                }
                                index = index + 1;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Error(typeof(MemDbProvider), "Reading cached objects by parent path failed; returning what was read so far.", ex);
            }
            return list;
        }

        //Check xem item co trong danh sach hay khong
        public bool CheckObjInList(FileObject obj, List<FileObject> listObjs)
        {
            // Equality is by LocalId only; the caller must hold _syncRoot when passing
            // memDbObject, as AddObj and AddObjs do.
            try
            {
                if (listObjs != null)
                {
                    foreach (var item in listObjs)
                    {
                        if (obj.LocalId == item.LocalId)
                        {
                            return true;
                        }
                    }
                }
            }
            catch(Exception ex)
            {

            }
            return false;
        }

        public List<FileObject> GetAllObjs()
        {
            lock (_syncRoot)
            {
                // The copy is a new list holding the same FileObject instances, so callers can
                // enumerate it freely, but changing an item changes the cached entry.
                return new List<FileObject>(memDbObject);
            }
        }

        public async Task CreateParentFolder(FileObject fileObject)
        {
            try
            {
                // Nothing is added when an entry already holds fileObject's parent folder path;
                // only that one level is created, not the folders above it.
                var parentPath = Utils.GetPathParentFolder(fileObject.Path);
                // A parent already cached stops here, whatever its LocalId or ParentId.
                if (GetObjByPath(parentPath) != null)
                {
                    return; 
                }
                FileObject parentObj = new FileObject();
                parentObj.Path = parentPath;
                // ParentId is derived from the grandparent path with the same LocalId scheme, so
                // it links correctly once that folder is cached, even if it is not cached yet.
                parentObj.ParentId = Utils.GenLocalIdObject(userId, Utils.GetPathParentFolder(parentObj.Path));
                parentObj.LocalId = Utils.GenLocalIdObject(userId, parentObj.Path);
                parentObj.UserId = userId;
                parentObj.Name = UtilsAwsS3.GetFileNameFromS3Path(parentObj.Path);
                parentObj.IsFolder = true;
                await AddObj(parentObj);
                return; 
            }
            catch(Exception ex)
            {

            }
        }
    }
}
