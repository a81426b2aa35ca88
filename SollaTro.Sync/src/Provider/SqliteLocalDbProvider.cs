/*
 * Keeps a local SQLite table of one user's drive tree and refreshes it from a cloud listing. Each
 * public method opens its own connection. Writes go through the shared Insert and Update helpers
 * and BindParameters, and reads go through ReadFileObject, so the mapping between columns and
 * fields lives in one place. The constructor creates the schema, and InitRootObject adds the "/"
 * row that UpdateChildOfFolder needs as its anchor. A refresh fetches a folder listing, deletes
 * the cached children that are gone, then updates or adds the rest. Rows point to their parent
 * through ParentId, which holds the parent row's LocalId.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using SollaTro.Core.Business;
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;
using SollaTro.Sync.Util;
using SollaTro.Core.Sync.Enum;
using SollaTro.Core.Sync.Model;
using FileObject = SollaTro.Core.Sync.Model.FileObject;

namespace SollaTro.Sync.Provider
{
    /// <summary>
    /// SQLite-backed mirror of the X-drive file tree.
    ///
    /// GetObjByPath returns null when nothing matches, and UpdateChildOfFolder
    /// refreshes a missing folder's parent first before giving up.
    ///
    /// Concurrency: writes (add, update, delete) are serialized through
    /// _syncRoot, and each operation gets its own fresh SqliteConnection
    /// instead of sharing one.
    /// </summary>
    public class SqliteLocalDbProvider
    {
        // Serializes the write operations below.
        private static readonly object _syncRoot = new object();

        /// <summary>
        /// Location of the database file, fixed at construction; every connection opens it, and
        /// Logout deletes it.
        /// </summary>
        private readonly string _dbPath;

        /// <summary>
        /// Stamped onto each item returned by the cloud listing and combined with the item's path
        /// to build its LocalId.
        /// </summary>
        public string UserId { get; set; }
        /// <summary>
        /// Sent as the access token on each cloud listing request; UpdateToken replaces it, and
        /// later requests read the new value.
        /// </summary>
        public string UserToken { get; set; }

        /// <summary>
        /// Runs the cloud listing call; each provider instance has its own.
        /// </summary>
        private readonly SyncManager _syncManager = new SyncManager();

        /// <summary>
        /// When dbPath is null, the file defaults to app.db in the application data directory. The
        /// directory is created before EnsureSchema runs, because opening a connection to a file in
        /// a missing directory would fail.
        /// </summary>
        public SqliteLocalDbProvider(string userId, string userToken, string dbPath = null)
        {
            UserId = userId;
            UserToken = userToken;
            _dbPath = dbPath ?? Path.Combine(AppPaths.GetDataDirectory(), "app.db");
            var directory = Path.GetDirectoryName(_dbPath);
            // A bare file name such as "app.db" gives an empty directory part, so creation is
            // skipped and the file lands in the working directory.
            if (!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);
            EnsureSchema();
        }

        /// <summary>
        /// Every OpenConnection call uses this string, so all connections of an instance point at
        /// the same file.
        /// </summary>
        private string ConnectionString => "Data Source=" + _dbPath;

        /// <summary>
        /// Returns an already opened connection; the caller owns it and disposes it with a using
        /// declaration.
        /// </summary>
        private SqliteConnection OpenConnection()
        {
            var connection = new SqliteConnection(ConnectionString);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Both statements use IF NOT EXISTS, so running this on every construction against an
        /// existing file changes nothing. The UNIQUE constraint on Path means a second row with the
        /// same path but a different LocalId fails to insert. The ParentId index serves the child
        /// lookups used during refresh.
        /// </summary>
        private void EnsureSchema()
        {
            using var connection = OpenConnection();
            using var command = connection.CreateCommand();
            command.CommandText = """
CREATE TABLE IF NOT EXISTS FileObjects (
    LocalId TEXT PRIMARY KEY,
    ParentId TEXT,
    UserId TEXT,
    Name TEXT,
    ExtensionName TEXT,
    Description TEXT,
    Path TEXT UNIQUE,
    Size INTEGER,
    IsFolder INTEGER,
    HaveChildFolder INTEGER,
    Status INTEGER,
    CreatedAt TEXT,
    LastModified TEXT
);
CREATE INDEX IF NOT EXISTS IX_FileObjects_ParentId ON FileObjects(ParentId);
""";
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Only swaps the stored token; nothing is re-fetched until the next cloud listing.
        /// </summary>
        public void UpdateToken(string newToken)
        {
            UserToken = newToken;
        }

        /// <summary>
        /// The root row gets no ParentId. Children found by listing "/" get this row's LocalId as
        /// their ParentId. Because the row is added through AddObj, a repeat call that produces the
        /// same LocalId is skipped.
        /// </summary>
        public Task InitRootObject(string userId)
        {
            var fileObject = new FileObject
            {
                Path = "/",
                IsFolder = true,
                Name = "X",
                LocalId = Utils.GenLocalIdObject(userId, "/"),
                UserId = userId,
            };
            return AddObj(fileObject);
        }

        /// <summary>
        /// Looks only for the root row's path and name; it does not filter by user, so any user's
        /// root row satisfies it.
        /// </summary>
        public bool CheckInited()
        {
            using var connection = OpenConnection();
            using var command = connection.CreateCommand();
            command.CommandText = "SELECT 1 FROM FileObjects WHERE Path = '/' AND Name = 'X' LIMIT 1;";
            return command.ExecuteScalar() != null;
        }

        /// <summary>
        /// Inserts one row unless a row with the same LocalId already exists. For files, the
        /// extension is derived from Name first. All work runs synchronously before the already
        /// completed task is returned, and any exception is caught here.
        /// </summary>
        public Task AddObj(FileObject fileObject)
        {
            try
            {
                // The existence check and the insert both run under the lock on one connection, so
                // another writer cannot insert the same LocalId between them.
                lock (_syncRoot)
                {
                    using var connection = OpenConnection();
                    if (GetByLocalId(connection, fileObject.LocalId) != null)
                        return Task.CompletedTask;

                    if (!fileObject.IsFolder)
                        fileObject.ExtensionName = Utils.GetExtensionName(fileObject.Name);

                    Insert(connection, fileObject);
                }
            }
            catch
            {
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Inserts the whole batch on one connection under one lock, with no transaction. If an
        /// item throws, the remaining items are not processed, but the rows already inserted stay.
        /// </summary>
        public Task AddObjs(List<FileObject> listObjects)
        {
            try
            {
                if (listObjects != null)
                {
                    lock (_syncRoot)
                    {
                        using var connection = OpenConnection();
                        foreach (var fileObject in listObjects)
                        {
                            // A LocalId that repeats within the list is caught here too, because
                            // the first copy is already inserted when the second is checked.
                            if (GetByLocalId(connection, fileObject.LocalId) != null)
                                continue;
                            if (!fileObject.IsFolder)
                                fileObject.ExtensionName = Utils.GetExtensionName(fileObject.Name);
                            Insert(connection, fileObject);
                        }
                    }
                }
            }
            catch
            {
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Merges into the stored row instead of replacing it. Size, IsFolder, the timestamps and
        /// Status come from the argument. HaveChildFolder is copied only for folders. Name, Path,
        /// ParentId, UserId and Description keep their stored values, and a file's extension is
        /// recomputed from the stored Name.
        /// </summary>
        public Task UpdateObj(FileObject fileObject)
        {
            try
            {
                lock (_syncRoot)
                {
                    using var connection = OpenConnection();
                    var existing = GetByLocalId(connection, fileObject.LocalId);
                    if (existing == null)
                        return Task.CompletedTask;

                    existing.Size = fileObject.Size;
                    existing.IsFolder = fileObject.IsFolder;
                    if (fileObject.IsFolder)
                        existing.HaveChildFolder = fileObject.HaveChildFolder;
                    else
                        existing.ExtensionName = Utils.GetExtensionName(existing.Name);
                    existing.LastModified = fileObject.LastModified;
                    existing.CreatedAt = fileObject.CreatedAt;
                    existing.Status = fileObject.Status;
                    Update(connection, existing);
                }
            }
            catch
            {
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Applies the same merge as UpdateObj to each item, on one connection under one lock;
        /// LocalIds with no stored row are skipped.
        /// </summary>
        public Task UpdateObjs(List<FileObject> fileObjects)
        {
            try
            {
                if (fileObjects != null)
                {
                    lock (_syncRoot)
                    {
                        using var connection = OpenConnection();
                        foreach (var fileObject in fileObjects)
                        {
                            var existing = GetByLocalId(connection, fileObject.LocalId);
                            if (existing == null)
                                continue;

                            existing.Size = fileObject.Size;
                            existing.IsFolder = fileObject.IsFolder;
                            if (fileObject.IsFolder)
                                existing.HaveChildFolder = fileObject.HaveChildFolder;
                            else
                                existing.ExtensionName = Utils.GetExtensionName(existing.Name);
                            existing.LastModified = fileObject.LastModified;
                            existing.CreatedAt = fileObject.CreatedAt;
                            existing.Status = fileObject.Status;
                            Update(connection, existing);
                        }
                    }
                }
            }
            catch
            {
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Removes rows by LocalId only; the other fields of each item are ignored.
        /// </summary>
        public Task DeleteObjs(List<FileObject> fileObjects)
        {
            try
            {
                if (fileObjects != null)
                {
                    lock (_syncRoot)
                    {
                        using var connection = OpenConnection();
                        foreach (var fileObject in fileObjects)
                        {
                            // A fresh command per item, so the $localId parameter is never added
                            // twice to the same command.
                            using var command = connection.CreateCommand();
                            command.CommandText = "DELETE FROM FileObjects WHERE LocalId = $localId;";
                            command.Parameters.AddWithValue("$localId", fileObject.LocalId);
                            command.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch
            {
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// An exact match on Path. Since Path is UNIQUE, at most one row can match. Reads take no
        /// lock and rely on their own connection.
        /// </summary>
        public FileObject GetObjByPath(string path)
        {
            try
            {
                using var connection = OpenConnection();
                using var command = connection.CreateCommand();
                command.CommandText = "SELECT * FROM FileObjects WHERE Path = $path LIMIT 1;";
                command.Parameters.AddWithValue("$path", path);
                using var reader = command.ExecuteReader();
                return reader.Read() ? ReadFileObject(reader) : null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the rows whose ParentId equals the parent's LocalId, in no defined order. A null
        /// parent gives an empty list.
        /// </summary>
        public List<FileObject> GetObjsByParent(FileObject parentObject)
        {
            var results = new List<FileObject>();
            try
            {
                if (parentObject != null)
                {
                    using var connection = OpenConnection();
                    using var command = connection.CreateCommand();
                    command.CommandText = "SELECT * FROM FileObjects WHERE ParentId = $parentId;";
                    command.Parameters.AddWithValue("$parentId", parentObject.LocalId);
                    using var reader = command.ExecuteReader();
                    while (reader.Read())
                        results.Add(ReadFileObject(reader));
                }
            }
            catch
            {
            }
            return results;
        }

        /// <summary>
        /// Resolves the path to its stored row first; an unknown path gives an empty list rather
        /// than a query on a null id.
        /// </summary>
        public List<FileObject> GetObjsByParentPath(string parentPath)
        {
            var parentObject = GetObjByPath(parentPath);
            if (parentObject == null)
                return new List<FileObject>();
            return GetObjsByParent(parentObject);
        }

        /// <summary>
        /// pageIndex counts from 1. For example, pageIndex 3 with pageSize 100 gives offset
        /// (3-1)*100 = 200, which returns rows 201 to 300. pageIndex 0 gives offset -100, which
        /// SQLite treats as 0. With no ORDER BY, which rows fall on which page follows SQLite's
        /// scan order.
        /// </summary>
        public List<FileObject> GetObjsByParentPath(string parentPath, int pageIndex, int pageSize = 100)
        {
            var results = new List<FileObject>();
            try
            {
                var parentObject = GetObjByPath(parentPath);
                if (parentObject != null)
                {
                    using var connection = OpenConnection();
                    using var command = connection.CreateCommand();
                    command.CommandText = "SELECT * FROM FileObjects WHERE ParentId = $parentId LIMIT $limit OFFSET $offset;";
                    command.Parameters.AddWithValue("$parentId", parentObject.LocalId);
                    command.Parameters.AddWithValue("$limit", pageSize);
                    command.Parameters.AddWithValue("$offset", (pageIndex - 1) * pageSize);
                    using var reader = command.ExecuteReader();
                    while (reader.Read())
                        results.Add(ReadFileObject(reader));
                }
            }
            catch (Exception e)
            {
                AppLog.Error(typeof(SqliteLocalDbProvider),
                    "Reading cached objects by parent path failed; returning what was read so far.", e);
            }
            return results;
        }

        /// <summary>
        /// Returns false in four cases: the root row is missing, the folder is still missing after
        /// its parent is refreshed, the cloud listing fails, or an exception occurs. Otherwise it
        /// returns true.
        /// </summary>
        public async Task<bool> UpdateChildOfFolder(string pathFolder, bool updateChildFolder = true)
        {
            try
            {
                var parentObj = GetObjByPath(pathFolder);
                if (parentObj == null)
                {
                    if (pathFolder == "/")
                    {
                        AppLog.Warn(typeof(SqliteLocalDbProvider),
                            "X-drive root row is missing — InitRootObject has not run for this user yet.");
                        return false;
                    }
                    // This climbs through ancestors: each missing level refreshes the path
                    // Utils.GetPathParentFolder gives it, until an existing row or "/" is reached.
                    // Example: if "/a" and "/a/b" are missing, refreshing "/a/b" first refreshes
                    // "/a". That call refreshes "/", which adds "/a", and then lists "/a", which
                    // adds "/a/b". The re-read below then finds it.
                    await UpdateChildOfFolder(Utils.GetPathParentFolder(pathFolder), updateChildFolder: false);
                    parentObj = GetObjByPath(pathFolder);
                    if (parentObj == null)
                    {
                        AppLog.Warn(typeof(SqliteLocalDbProvider),
                            "X-drive folder not found locally after refreshing its parent: " + pathFolder);
                        return false;
                    }
                }

                // The cached children are read before the listing, so the delete step can compare
                // the two.
                var lsOldChildObjs = GetObjsByParent(parentObj);
                var lsNewChildObjs = await GetObjsByParentPathFromCloud(pathFolder);
                // A null listing means the request failed, and the cache is left untouched. An
                // empty list is a valid listing and deletes every cached child.
                if (lsNewChildObjs == null)
                    return false;

                // Delete cached children that are no longer on the server
                var fileObjectsDelete = lsOldChildObjs
                    .Where(x => !CheckObjInList(x, lsNewChildObjs))
                    .ToList();
                if (fileObjectsDelete.Count > 0)
                    await DeleteObjs(fileObjectsDelete);

                // Re-read whatever survived, then upsert the fresh listing
                lsOldChildObjs = GetObjsByParent(parentObj);

                var fileObjectsUpdate = new List<FileObject>();
                var fileObjectsAdd = new List<FileObject>();
                // Becomes true as soon as any listed item is a folder; an empty listing leaves the
                // folder marked as having no child folders.
                bool haveChildFolder = false;
                foreach (var item in lsNewChildObjs)
                {
                    if (item.IsFolder)
                        haveChildFolder = true;
                    // Every listed item is linked to this folder's stored LocalId before it is
                    // written, so the AddObjs insert stores the parent link.
                    item.ParentId = parentObj.LocalId;
                    if (CheckObjInList(item, lsOldChildObjs))
                        fileObjectsUpdate.Add(item);
                    else
                        fileObjectsAdd.Add(item);
                }

                // Updates go through the merge in UpdateObjs, so an existing row keeps its stored
                // Name, Path and ParentId. Only new rows take those fields from the listing.
                if (fileObjectsUpdate.Count > 0)
                    await UpdateObjs(fileObjectsUpdate);
                if (fileObjectsAdd.Count > 0)
                    await AddObjs(fileObjectsAdd);

                // Written back through UpdateObj, which copies the folder's own values, so in
                // effect only HaveChildFolder changes.
                parentObj.HaveChildFolder = haveChildFolder;
                await UpdateObj(parentObj);

                // The recursion goes only one level down, because each child is refreshed with
                // updateChildFolder false. Refreshing "/" with the default lists the root and each
                // top-level folder, but not their subfolders.
                if (updateChildFolder)
                {
                    foreach (var fileObj in lsNewChildObjs.Where(x => x.IsFolder))
                        await UpdateChildOfFolder(fileObj.Path, updateChildFolder: false);
                }
                return true;
            }
            catch (Exception e)
            {
                AppLog.Error(typeof(SqliteLocalDbProvider),
                    "Refreshing X-drive folder children failed: " + pathFolder, e);
                return false;
            }
        }

        /// <summary>
        /// Returns the listed items of one folder, ready for storing, or null on any failure. The
        /// synchronous manager call runs on the thread pool through Task.Run, so awaiting callers
        /// are not blocked during the request.
        /// </summary>
        public async Task<List<FileObject>> GetObjsByParentPathFromCloud(string path)
        {
            try
            {
                var request = new GetStorageXRequest
                {
                    AccessToken = UserToken,
                    Path = Utils.TrimPath(path),
                };
                var response = await Task.Run(() => _syncManager.GetStorageX(request));
                // A failed status is logged with the response data and ends as null, the same
                // signal UpdateChildOfFolder treats as "leave cache unchanged".
                if (response.Result != ExecutionResult.Status.Success)
                {
                    AppLog.Error(typeof(SqliteLocalDbProvider),
                        $"get-softwares-x-drive failed for path '{request.Path}': {response.Data}");
                    return null;
                }

                var json = response.Data?.ToString();
                if (string.IsNullOrEmpty(json))
                {
                    AppLog.Error(typeof(SqliteLocalDbProvider),
                        $"get-softwares-x-drive returned an empty body for path '{request.Path}'.");
                    return null;
                }

                // Every backslash is removed from the body text before it is deserialized.
                var model = JsonConvert.DeserializeObject<SoftwaresXdriveObject>(json.Replace("\\", ""));
                // A payload counts as usable only when it parsed, ErrorCode is 0 and the item
                // array is present.
                if (model == null || model.ErrorCode != 0 || model.Data?.ItemsArr == null)
                {
                    AppLog.Error(typeof(SqliteLocalDbProvider),
                        $"get-softwares-x-drive returned an unusable payload for path '{request.Path}' " +
                        $"(errorCode={(model != null ? model.ErrorCode.ToString() : "n/a")}, message={model?.Message ?? "n/a"}).");
                    return null;
                }

                // Generate LocalId and parse extension
                foreach (var item in model.Data.ItemsArr)
                {
                    // Each path is prefixed with "/" to match the locally stored, root-relative
                    // form; for example, "docs/a.txt" becomes "/docs/a.txt". The LocalId is then
                    // built from UserId and this prefixed path, so identical listed paths yield
                    // identical LocalIds, which the refresh compares to match cached rows.
                    item.Path = "/" + item.Path;
                    item.UserId = UserId;
                    item.LocalId = Utils.GenLocalIdObject(UserId, item.Path);
                    // Folders get a null extension, and files get one derived from Name.
                    item.ExtensionName = item.IsFolder ? null : Utils.GetExtensionName(item.Name);
                }

                return model.Data.ItemsArr;
            }
            catch (Exception e)
            {
                AppLog.Error(typeof(SqliteLocalDbProvider),
                    "Calling get-softwares-x-drive" + $" failed for path '{path}'.", e);
                return null;
            }
        }

        /// <summary>
        /// Matches on LocalId alone with a linear scan, so comparing two lists costs one pass over
        /// the list for each item checked.
        /// </summary>
        private static bool CheckObjInList(FileObject obj, List<FileObject> listObjs)
        {
            return listObjs.Any(x => x.LocalId == obj.LocalId);
        }

        /// <summary>
        /// Case-insensitive substring search inside a folder and all its
        /// descendants, by folder path prefix.
        /// </summary>
        public List<FileObject> SearchByName(string keyword, string folderPath)
        {
            var results = new List<FileObject>();
            try
            {
                // For "/", the prefix stays "/" and matches every row. For "/docs", it becomes
                // "/docs/", which excludes the folder itself and siblings such as "/docs2". A null
                // folderPath also ends up as "/", and a null keyword throws inside the try and
                // yields an empty list.
                var prefix = folderPath + (folderPath == "/" ? "" : "/");
                using var connection = OpenConnection();
                using var command = connection.CreateCommand();
                // SQLite's built-in LOWER folds only ASCII letters, so the case-insensitive match
                // holds for ASCII names.
                command.CommandText = "SELECT * FROM FileObjects WHERE LOWER(Name) LIKE $keyword AND Path LIKE $prefix;";
                command.Parameters.AddWithValue("$keyword", "%" + keyword.ToLowerInvariant() + "%");
                command.Parameters.AddWithValue("$prefix", prefix + "%");
                using var reader = command.ExecuteReader();
                while (reader.Read())
                    results.Add(ReadFileObject(reader));
            }
            catch
            {
            }
            return results;
        }

        /// <summary>
        /// Called on window close — no open connection to release, since
        /// every call above opens and disposes its own.
        /// </summary>
        public void Close()
        {
        }

        /// <summary>
        /// Called on logout — close everything and remove the local DB file so
        /// no stale tree state survives into the next login. Connection pooling
        /// is cleared too, otherwise File.Delete can fail on a still-pooled handle.
        /// </summary>
        public void Logout()
        {
            // Close releases nothing, but it is called first so logout follows the same path as
            // window close.
            Close();
            try
            {
                SqliteConnection.ClearAllPools();
                // The schema is created only in the constructor, so after this delete a new
                // provider instance is needed before the database can be used again.
                File.Delete(_dbPath);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Checks only that the file exists, not that the schema or the root row is present;
        /// CheckInited covers the root row.
        /// </summary>
        public bool CheckDbExist()
        {
            return File.Exists(_dbPath);
        }

        /// <summary>
        /// Takes the caller's connection, so the lookup runs inside the caller's lock and sees that
        /// caller's earlier inserts.
        /// </summary>
        private static FileObject GetByLocalId(SqliteConnection connection, string localId)
        {
            using var command = connection.CreateCommand();
            command.CommandText = "SELECT * FROM FileObjects WHERE LocalId = $localId LIMIT 1;";
            command.Parameters.AddWithValue("$localId", localId);
            using var reader = command.ExecuteReader();
            return reader.Read() ? ReadFileObject(reader) : null;
        }

        /// <summary>
        /// Writes every column from the object. A Path that already belongs to another LocalId
        /// violates the UNIQUE constraint and throws to the caller.
        /// </summary>
        private static void Insert(SqliteConnection connection, FileObject fileObject)
        {
            using var command = connection.CreateCommand();
            command.CommandText = """
INSERT INTO FileObjects
    (LocalId, ParentId, UserId, Name, ExtensionName, Description, Path, Size, IsFolder, HaveChildFolder, Status, CreatedAt, LastModified)
VALUES
    ($localId, $parentId, $userId, $name, $extensionName, $description, $path, $size, $isFolder, $haveChildFolder, $status, $createdAt, $lastModified);
""";
            BindParameters(command, fileObject);
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Rewrites every column except LocalId, which is the key; callers pass a merged stored row
        /// so that unchanged fields keep their values.
        /// </summary>
        private static void Update(SqliteConnection connection, FileObject fileObject)
        {
            using var command = connection.CreateCommand();
            command.CommandText = """
UPDATE FileObjects SET
    ParentId = $parentId,
    UserId = $userId,
    Name = $name,
    ExtensionName = $extensionName,
    Description = $description,
    Path = $path,
    Size = $size,
    IsFolder = $isFolder,
    HaveChildFolder = $haveChildFolder,
    Status = $status,
    CreatedAt = $createdAt,
    LastModified = $lastModified
WHERE LocalId = $localId;
""";
            BindParameters(command, fileObject);
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Microsoft.Data.Sqlite rejects a null parameter value, so null references are turned into
        /// DBNull. Booleans are stored as 0 or 1, the enum as its integer value, and dates as
        /// round-trip "o" strings.
        /// </summary>
        private static void BindParameters(SqliteCommand command, FileObject fileObject)
        {
            command.Parameters.AddWithValue("$localId", fileObject.LocalId);
            command.Parameters.AddWithValue("$parentId", (object)fileObject.ParentId ?? DBNull.Value);
            command.Parameters.AddWithValue("$userId", (object)fileObject.UserId ?? DBNull.Value);
            command.Parameters.AddWithValue("$name", (object)fileObject.Name ?? DBNull.Value);
            command.Parameters.AddWithValue("$extensionName", (object)fileObject.ExtensionName ?? DBNull.Value);
            command.Parameters.AddWithValue("$description", (object)fileObject.Description ?? DBNull.Value);
            command.Parameters.AddWithValue("$path", (object)fileObject.Path ?? DBNull.Value);
            command.Parameters.AddWithValue("$size", fileObject.Size);
            command.Parameters.AddWithValue("$isFolder", fileObject.IsFolder == true ? 1 : 0);
            command.Parameters.AddWithValue("$haveChildFolder", fileObject.HaveChildFolder == true ? 1 : 0);
            command.Parameters.AddWithValue("$status", (int)fileObject.Status);
            command.Parameters.AddWithValue("$createdAt",
                fileObject.CreatedAt.HasValue
                    ? fileObject.CreatedAt.Value.ToString("o", CultureInfo.InvariantCulture)
                    : (object)DBNull.Value);
            command.Parameters.AddWithValue("$lastModified",
                fileObject.LastModified.HasValue
                    ? fileObject.LastModified.Value.ToString("o", CultureInfo.InvariantCulture)
                    : (object)DBNull.Value);
        }

        /// <summary>
        /// Columns are read by name, so the SELECT * column order does not matter. LocalId, Size,
        /// IsFolder, HaveChildFolder and Status are read as non-null values; Insert always binds a
        /// value for each of them.
        /// </summary>
        private static FileObject ReadFileObject(SqliteDataReader reader)
        {
            return new FileObject
            {
                LocalId = reader.GetString(reader.GetOrdinal("LocalId")),
                ParentId = GetNullableString(reader, "ParentId"),
                UserId = GetNullableString(reader, "UserId"),
                Name = GetNullableString(reader, "Name"),
                ExtensionName = GetNullableString(reader, "ExtensionName"),
                Description = GetNullableString(reader, "Description"),
                Path = GetNullableString(reader, "Path"),
                Size = reader.GetInt64(reader.GetOrdinal("Size")),
                IsFolder = reader.GetInt32(reader.GetOrdinal("IsFolder")) != 0,
                HaveChildFolder = reader.GetInt32(reader.GetOrdinal("HaveChildFolder")) != 0,
                Status = (EnumStatusFileObject)reader.GetInt32(reader.GetOrdinal("Status")),
                CreatedAt = GetNullableDateTime(reader, "CreatedAt"),
                LastModified = GetNullableDateTime(reader, "LastModified"),
            };
        }

        /// <summary>
        /// A NULL column becomes a null string, matching how BindParameters wrote nulls as DBNull.
        /// </summary>
        private static string GetNullableString(SqliteDataReader reader, string column)
        {
            var ordinal = reader.GetOrdinal(column);
            return reader.IsDBNull(ordinal) ? null : reader.GetString(ordinal);
        }

        /// <summary>
        /// Parses the "o" string with RoundtripKind, so the DateTimeKind written by BindParameters
        /// is restored; NULL becomes a null DateTime.
        /// </summary>
        private static DateTime? GetNullableDateTime(SqliteDataReader reader, string column)
        {
            var ordinal = reader.GetOrdinal(column);
            if (reader.IsDBNull(ordinal))
                return null;
            return DateTime.Parse(reader.GetString(ordinal), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }
    }
}
