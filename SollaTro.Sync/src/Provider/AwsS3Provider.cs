/*
 * Moves files between this machine and an S3-compatible bucket, and answers listing, existence,
 * size, delete and preview calls, mapping drive paths to keys through KeyOf, PrefixOf and PathOf.
 * A transfer first calls Begin to load the shared fields that OnTranferEvent copies into every
 * event. RunFiles then runs a per-file job in parallel with retries, and RaiseFinalStatusEvent
 * reports the outcome. Pause, Resume and Stop flip volatile flags and swap the cancellation
 * source, and the workers and ProgressStream poll both. Because Begin overwrites instance state,
 * one instance serves one transfer at a time.
 */
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using SollaTro.Core.Common;
using SollaTro.Core.Dto.Content.Tasks;
using SollaTro.Core.Enums.Explorer;
using SollaTro.Core.Enums.Tasks;
using SollaTro.Core.Sync.Enum;
using SollaTro.Core.Sync.Model;
using SollaTro.Sync.Event;
using SollaTro.Sync.Util;

namespace SollaTro.Sync.Provider
{
    /// <summary>
    /// S3 (or Cloudflare R2) storage of one repository: drive paths ("/a/b.txt") live under the key
    /// prefix "repository/" of the bucket, a folder as its common prefix or a "name/" marker.
    /// Transfers raise the same statuses as SftpProvider and fill the same TaskDetailDtos.
    /// </summary>
    public class AwsS3Provider
    {
        /// <summary>
        /// A file gets up to ten retries after its first failure: RunFiles increments before
        /// comparing, so the eleventh failure in a row marks it ERROR.
        /// </summary>
        private const int MAX_TRANSFER_RETRY = 10;
        /// <summary>
        /// Files of at most 8 MiB (8,388,608 bytes) go up in one PUT; larger ones go as multipart
        /// parts of this size.
        /// </summary>
        private const long PartSize = 8 * 1024 * 1024;
        private readonly AmazonS3Client s3;
        private readonly string userId;
        private readonly string bucket;
        private readonly string repository;
        private readonly bool limitBandwidth;
        private readonly int uploadLimit;
        private readonly int downloadLimit;
        private readonly object _object = new();
        /// <summary>
        /// CancelRequests replaces this source rather than reusing it; each request reads the
        /// current source's token when it starts.
        /// </summary>
        private CancellationTokenSource cts = new();
        /// <summary>
        /// The transfer's own detail list, held by reference: workers update its items and every
        /// event hands out the same list.
        /// </summary>
        private List<TaskDetailDto> taskDetailDtos = new();
        private List<TaskDetailFolderDto>? taskDetailFolderDtos;
        private string? currentTranferSource;
        private string? currentTranferDestination;
        private string? currentTranferDestinationRaw;
        private EnumTypeTranfer currentTypeTranfer;
        private DriveEnum driveType;
        private int numberVersionExist;
        private bool isFolder;
        /// <summary>
        /// Volatile because worker threads and ProgressStream poll these flags while Pause, Resume
        /// and Stop set them from another thread.
        /// </summary>
        private volatile bool isPause;
        private volatile bool isStop;
        /// <summary>
        /// True only for a Stop that raises STOP, so the final status is STOP rather than one
        /// derived from the file states.
        /// </summary>
        private bool isClickStop;
        private long lastEventRaize;
        public string eventId { get; set; } = string.Empty;
        public long sleepEventRaise { get; set; } = 50;
        public event EventHandler<TranferEventArgs>? tranferEvent;

        public AwsS3Provider(string userId, string bucket, string accessKeyId, string secretKey, string repository,
            bool limitBandwidth, int uploadLimit, int downloadLimit, bool cloudflare,
            AWSCredentials? credentials = null, string? serviceUrl = null)
        {
            this.userId = userId;
            this.bucket = bucket;
            // Trimmed so keys join with exactly one slash: "/repo/" becomes "repo".
            this.repository = repository.Trim('/');
            this.limitBandwidth = limitBandwidth;
            this.uploadLimit = uploadLimit;
            this.downloadLimit = downloadLimit;
            // Each request times out after 60 seconds, and the SDK retries twice itself before
            // RunFiles sees the error.
            var config = new AmazonS3Config
            {
                // R2 signs with the "auto" region.
                AuthenticationRegion = cloudflare ? "auto" : "us-east-1",
                Timeout = TimeSpan.FromSeconds(60),
                MaxErrorRetry = 2,
            };
            if (!string.IsNullOrWhiteSpace(serviceUrl))
            {
                // A custom endpoint (R2 or a local S3) takes path-style addressing and only the
                // checksums the operation needs.
                config.ServiceURL = serviceUrl;
                config.ForcePathStyle = true;
                config.RequestChecksumCalculation = RequestChecksumCalculation.WHEN_REQUIRED;
                config.ResponseChecksumValidation = ResponseChecksumValidation.WHEN_REQUIRED;
            }
            // Explicit credentials win; the access key pair is used only when none are given.
            s3 = new AmazonS3Client(credentials ?? new BasicAWSCredentials(accessKeyId, secretKey), config);
        }

        // "/a/b" gives "repo/a/b"; "/" gives "repo".
        private string KeyOf(string path) => UtilsAwsS3.CombineS3Path(repository, "/" + (path ?? string.Empty).Replace('\\', '/').Trim('/'));

        /// <summary>
        /// Always ends in one slash, e.g. "/a" gives "repo/a/", so a listing cannot match a sibling
        /// such as "repo/ab".
        /// </summary>
        private string PrefixOf(string path) => KeyOf(path).TrimEnd('/') + "/";

        /// <summary>
        /// Strips the repository and one separator, then trailing slashes: "repo/a/b/" gives
        /// "/a/b", and Math.Min turns the bare key "repo" into "/".
        /// </summary>
        private string PathOf(string key) => "/" + key.Substring(Math.Min(repository.Length + 1, key.Length)).TrimEnd('/');

        /// <summary>
        /// A lazy iterator: each page is fetched synchronously only when enumeration reaches it, so
        /// request errors surface inside the caller's loop and its try block.
        /// </summary>
        private IEnumerable<ListObjectsV2Response> ListPages(string prefix, string? delimiter)
        {
            string? token = null;
            do
            {
                var page = s3.ListObjectsV2Async(new ListObjectsV2Request
                {
                    BucketName = bucket,
                    Prefix = prefix,
                    Delimiter = delimiter,
                    ContinuationToken = token,
                }).GetAwaiter().GetResult();
                yield return page;
                token = page.IsTruncated == true ? page.NextContinuationToken : null;
            } while (token != null);
        }

        /// <summary>
        /// Folders get size 0 and no extension; CreatedAt repeats LastModified, the only time a
        /// listing carries.
        /// </summary>
        private FileObject ToFileObject(string path, bool folder, long size, DateTime? modified)
        {
            var name = UtilsAwsS3.GetFileNameFromS3Path(path);
            return new FileObject
            {
                LocalId = Utils.GenLocalIdObject(userId, path),
                ParentId = Utils.GenLocalIdObject(userId, Utils.GetPathParentFolder(path)),
                UserId = userId,
                Name = name,
                Path = path,
                Size = folder ? 0L : size,
                IsFolder = folder,
                CreatedAt = modified,
                LastModified = modified,
                ExtensionName = folder ? null : Utils.GetExtensionName(name),
            };
        }

        /// <summary>
        /// Direct children of a folder; null when the storage cannot be listed.
        /// </summary>
        public List<FileObject>? GetListObjects(string path)
        {
            try
            {
                // With the "/" delimiter, S3 returns direct files as objects and each sub-folder
                // once as a common prefix.
                var prefix = PrefixOf(path);
                var result = new List<FileObject>();
                foreach (var page in ListPages(prefix, "/"))
                {
                    foreach (var folder in page.CommonPrefixes ?? new List<string>())
                    {
                        // Common prefixes end in a slash, which PathOf trims; names that
                        // SftpProvider counts as listing noise are dropped for both folders and
                        // files.
                        var folderPath = PathOf(folder);
                        if (!SftpProvider.IsListingNoise(UtilsAwsS3.GetFileNameFromS3Path(folderPath)))
                            result.Add(ToFileObject(folderPath, true, 0, null));
                    }
                    foreach (var obj in page.S3Objects ?? new List<S3Object>())
                    {
                        // The folder's own marker is not a child.
                        if (obj.Key == prefix || obj.Key.EndsWith("/"))
                            continue;
                        var filePath = PathOf(obj.Key);
                        if (!SftpProvider.IsListingNoise(UtilsAwsS3.GetFileNameFromS3Path(filePath)))
                            result.Add(ToFileObject(filePath, false, obj.Size ?? 0, obj.LastModified));
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                // Returns null, not an empty list, so callers can tell a failed listing from an
                // empty folder.
                AppLog.Error(typeof(AwsS3Provider), $"Listing S3 folder '{path}' failed.", ex);
                return null;
            }
        }

        /// <summary>Every file under a folder, at any depth; empty on failure.</summary>
        public List<FileObject> GetListFiles(string path)
        {
            var files = new List<FileObject>();
            try
            {
                // There is no delimiter, so every key under the prefix at any depth comes back;
                // keys ending in "/" are folder markers and are skipped.
                foreach (var page in ListPages(PrefixOf(path), null))
                    foreach (var obj in page.S3Objects ?? new List<S3Object>())
                        if (!obj.Key.EndsWith("/"))
                            files.Add(ToFileObject(PathOf(obj.Key), false, obj.Size ?? 0, obj.LastModified));
            }
            catch (Exception ex)
            {
                // Only logged: files collected before the failure stay in the returned list, which
                // may therefore be partial.
                AppLog.Warn(typeof(AwsS3Provider), $"Walking S3 folder '{path}' failed.", ex);
            }
            return files;
        }

        /// <summary>
        /// Writes a zero-byte object at the prefix key, e.g. "repo/a/" for "/a", which listings
        /// skip and CheckExist counts; failures are only logged.
        /// </summary>
        public void CreateFolder(string folderPath, CancellationToken cancellationToken)
        {
            try
            {
                s3.PutObjectAsync(new PutObjectRequest
                {
                    BucketName = bucket,
                    Key = PrefixOf(folderPath),
                    InputStream = new MemoryStream(),
                    UseChunkEncoding = false,
                }, cancellationToken).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                AppLog.Error(typeof(AwsS3Provider), $"Creating S3 folder '{folderPath}' failed.", ex);
            }
        }

        /// <summary>
        /// A folder's size is the sum of its files, a file's the ContentLength of a metadata
        /// request; any exception gives 0, so 0 can mean empty, missing or failed.
        /// </summary>
        public long GetSizeObjFromS3(string path, bool isFolder)
        {
            try
            {
                if (isFolder)
                    return GetListFiles(path).Sum(x => x.Size);
                return s3.GetObjectMetadataAsync(bucket, KeyOf(path)).GetAwaiter().GetResult().ContentLength;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public bool CheckExist(string path, bool isFolder)
        {
            try
            {
                // Reads only the first page: anything under the prefix, including the folder's own
                // marker, means it exists. ListPages always yields a page, so First does not
                // throw.
                if (isFolder)
                    return ListPages(PrefixOf(path), "/").First() is var page
                        && ((page.S3Objects?.Count ?? 0) > 0 || (page.CommonPrefixes?.Count ?? 0) > 0);
                // A missing object makes the metadata request throw, which, like any other error,
                // returns false.
                s3.GetObjectMetadataAsync(bucket, KeyOf(path)).GetAwaiter().GetResult();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Deletes a file, or a folder with everything under it.</summary>
        public void Delete(string path, bool isFolder, CancellationToken cancellationToken)
        {
            try
            {
                if (!isFolder)
                {
                    s3.DeleteObjectAsync(bucket, KeyOf(path), cancellationToken).GetAwaiter().GetResult();
                    return;
                }
                // Pages hold at most 1000 keys, the most one DeleteObjects call takes.
                foreach (var page in ListPages(PrefixOf(path), null).ToList())
                {
                    // Checked between batches; cancelling leaves the remaining keys in place, and
                    // the exception ends in the catch below.
                    cancellationToken.ThrowIfCancellationRequested();
                    var keys = (page.S3Objects ?? new List<S3Object>()).Select(x => new KeyVersion { Key = x.Key }).ToList();
                    if (keys.Count > 0)
                        s3.DeleteObjectsAsync(new DeleteObjectsRequest { BucketName = bucket, Objects = keys }, cancellationToken).GetAwaiter().GetResult();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error(typeof(AwsS3Provider), $"Deleting S3 '{path}' failed.", ex);
            }
        }

        /// <summary>Pulls a file to %TEMP% for the image preview, as SftpProvider does.</summary>
        public void GetImageSourceFile(string path, string randomName)
        {
            try
            {
                int extensionIndex = path.LastIndexOf('.');
                string extension = extensionIndex >= 0 ? path.Substring(extensionIndex) : string.Empty;
                string destination = Path.Combine(Path.GetTempPath(), "tmpImage_talbeMexDrive_" + randomName + extension);
                using var response = s3.GetObjectAsync(bucket, KeyOf(path)).GetAwaiter().GetResult();
                using var stream = File.Create(destination);
                response.ResponseStream.CopyTo(stream);
            }
            catch (Exception)
            {
                /* best effort */
            }
        }

        /// <summary>
        /// Loads the transfer into the fields OnTranferEvent reads and raises STARTED; it must run
        /// before RunFiles and leaves the pause and stop flags as they are.
        /// </summary>
        private void Begin(TransferObject transferObject, EnumTypeTranfer type, string destination)
        {
            // A null detail list becomes empty, so RunFiles has nothing to do and only the folder
            // branches of the callers act.
            taskDetailDtos = transferObject.Detail ?? new List<TaskDetailDto>();
            taskDetailFolderDtos = transferObject.DetailFolder;
            isFolder = transferObject.IsFolder;
            currentTranferSource = transferObject.Path;
            currentTranferDestination = destination;
            currentTranferDestinationRaw = transferObject.TargetPathRaw;
            currentTypeTranfer = type;
            driveType = transferObject.DriveType;
            numberVersionExist = transferObject.NumberVersionExist;
            eventId = transferObject.Id ?? string.Empty;
            OnTranferEvent(EnumStatusTranfer.STARTED);
        }

        /// <summary>
        /// Uploads the files of a transfer (up to four at once), then its empty folders, and
        /// reports COMPLETED, ERROR or STOP.
        /// </summary>
        public void UploadManuals_MultipleFiles(TransferObject transferObject)
        {
            try
            {
                Begin(transferObject, EnumTypeTranfer.Upload, transferObject.TargetPath);
                RunFiles(file =>
                {
                    // A false return tells RunFiles the failure is already recorded: the file is
                    // marked ERROR at once, with no retry.
                    if (!File.Exists(file.Path))
                    {
                        file.FailedCode = EnumFailedCode.FileMoved;
                        return false;
                    }
                    if (Utils.IsLocked(file.Path))
                    {
                        file.FailedCode = EnumFailedCode.FileInUse;
                        return false;
                    }
                    var name = UtilsAwsS3.GetFileNameLocal(file.Path);
                    // A name that already exists gets a version number, e.g. "report.tar.gz" with
                    // 2 becomes "report (2).tar.gz".
                    if (file.NumberVersionExist > 0)
                        name = VersionedName(name, file.NumberVersionExist);
                    // Joins without doubling the root slash: TargetPath "/" gives "/a.txt", and
                    // "/docs" gives "/docs/a.txt".
                    var remotePath = file.TargetPath + (file.TargetPath == "/" ? "" : "/") + name;
                    file.LocalId = Utils.GenLocalIdObject(userId, remotePath);
                    file.TotalBytes = new FileInfo(file.Path).Length;
                    UploadFile(file, KeyOf(remotePath));
                    return true;
                });
                // Empty folders have no files to carry them, so their markers are created here,
                // and only when the run was not stopped.
                if (!isStop && transferObject.DetailFolder != null)
                {
                    foreach (var folderDto in transferObject.DetailFolder.Where(x => x.IsEmpty))
                        CreateFolder(folderDto.TargetPath + (folderDto.TargetPath == "/" ? "" : "/") + Utils.GetNameFromLocalPath(folderDto.Path), cts.Token);
                }
                if (taskDetailDtos.Count == 0 && transferObject.IsFolder)
                    CreateFolder(transferObject.TargetPath + (transferObject.TargetPath == "/" ? "" : "/") + UtilsAwsS3.GetFileNameLocal(transferObject.Path), cts.Token);
                RaiseFinalStatusEvent();
            }
            catch (Exception ex)
            {
                AppLog.Error(typeof(AwsS3Provider), "S3 upload aborted (id=" + TransferDiagnostics.ShortId(eventId) + ")", ex);
                OnTranferEvent(EnumStatusTranfer.ERROR);
            }
        }

        /// <summary>
        /// Downloads the files of a transfer into their TargetPath folders, resuming a partial local
        /// copy with a ranged read.
        /// </summary>
        public void DownloadManuals_MultipleFiles(TransferObject transferObject, string folderDestination)
        {
            try
            {
                // The destination root is created first; each file's own TargetPath folder is
                // created in its job.
                Directory.CreateDirectory(folderDestination);
                Begin(transferObject, EnumTypeTranfer.Download, folderDestination);
                RunFiles(file =>
                {
                    // For downloads file.Path is the remote path and TargetPath the local folder,
                    // the reverse of uploads.
                    file.LocalId = Utils.GenLocalIdObject(userId, file.Path);
                    Directory.CreateDirectory(file.TargetPath);
                    DownloadFile(file, KeyOf(file.Path), Path.Combine(file.TargetPath, UtilsAwsS3.GetFileNameFromS3Path(file.Path)));
                    return true;
                });
                // A transfer with no files creates an empty local folder named after the remote
                // source.
                if (taskDetailDtos.Count == 0)
                    Directory.CreateDirectory(Path.Combine(folderDestination, UtilsAwsS3.GetFileNameFromS3Path(transferObject.Path)));
                RaiseFinalStatusEvent();
            }
            catch (Exception ex)
            {
                AppLog.Error(typeof(AwsS3Provider), "S3 download aborted (id=" + TransferDiagnostics.ShortId(eventId) + ")", ex);
                OnTranferEvent(EnumStatusTranfer.ERROR);
            }
        }

        /// <summary>
        /// Runs one file job per unfinished file with retries; a job returning false failed for a
        /// reason it already recorded. A waited-out link drop resets the retry budget.
        /// </summary>
        private void RunFiles(Func<TaskDetailDto, bool> job)
        {
            // Files already COMPLETED are skipped, so running the same transfer again continues
            // where it stopped; ToList snapshots the set before workers change statuses.
            var po = new ParallelOptions { MaxDegreeOfParallelism = SftpProvider.MaxTransferSessions };
            Parallel.ForEach(taskDetailDtos.Where(x => x.Status != StatusTaskEnum.COMPLETED).ToList(), po, file =>
            {
                int retry = 0;
                while (!isStop)
                {
                    try
                    {
                        WaitWhilePaused();
                        if (isStop) break;
                        file.Status = StatusTaskEnum.IN_PROGESS;
                        if (!job(file))
                        {
                            file.Status = StatusTaskEnum.ERROR;
                            break;
                        }
                        file.Status = StatusTaskEnum.COMPLETED;
                        // Success forces full progress, even if the last stream read left the
                        // counters short.
                        file.TransferedBytes = file.TotalBytes;
                        file.Percent = 100;
                        RaiseThrottledProgressEvent();
                        break;
                    }
                    catch (Exception error)
                    {
                        // A stopped file breaks out with its status left IN_PROGESS, which
                        // RaiseFinalStatusEvent counts as not completed.
                        if (isStop) break;
                        // Pause cancels the requests in flight; the file starts again after Resume.
                        if (isPause || error is OperationCanceledException) continue;
                        // A network-looking error first waits for the link to return; if it
                        // returns, the attempt restarts with a fresh budget, and a stop during the
                        // wait ends the file.
                        if (TransferNetworkGate.LooksLikeNetworkFailure(error)
                            && TransferNetworkGate.TryWaitOutLinkDrop(() => isStop, out bool stopDuringWait))
                        {
                            if (stopDuringWait) break;
                            retry = 0;
                            continue;
                        }
                        if (++retry > MAX_TRANSFER_RETRY)
                        {
                            file.Status = StatusTaskEnum.ERROR;
                            file.FailedCode = TransferNetworkGate.LooksLikeNetworkFailure(error) ? EnumFailedCode.ConnectionInterrupted : EnumFailedCode.UnknownError;
                            AppLog.Warn(typeof(AwsS3Provider), $"S3 {currentTypeTranfer} failed id={TransferDiagnostics.ShortId(eventId)} name={Path.GetFileName(file.Path)} err={error.GetType().Name}: {error.Message}");
                            break;
                        }
                        Thread.Sleep(1000);
                    }
                }
            });
        }

        private void UploadFile(TaskDetailDto file, string key)
        {
            // Uploads always restart at byte 0; only downloads resume.
            file.TransferedBytes = 0;
            // For example, exactly 8,388,608 bytes goes as one PUT, and 8,388,609 bytes as two
            // parts.
            if (file.TotalBytes <= PartSize)
            {
                // With AutoCloseStream false, the using disposes the wrapper and the file;
                // ProgressStream takes the length from the seekable file.
                using var stream = new ProgressStream(File.OpenRead(file.Path), this, file, uploadLimit);
                s3.PutObjectAsync(new PutObjectRequest
                {
                    BucketName = bucket,
                    Key = key,
                    InputStream = stream,
                    AutoCloseStream = false,
                    // Plain (non aws-chunked) bodies: S3-compatible servers store chunk framing
                    // verbatim otherwise.
                    UseChunkEncoding = false,
                }, cts.Token).GetAwaiter().GetResult();
                return;
            }
            // Multipart: start an upload, send each part, then complete it with the list of part
            // ETags.
            var uploadId = s3.InitiateMultipartUploadAsync(new InitiateMultipartUploadRequest { BucketName = bucket, Key = key }, cts.Token).GetAwaiter().GetResult().UploadId;
            try
            {
                var parts = new List<PartETag>();
                // For example, a 20 MiB file gives parts 1, 2 and 3 at offsets 0, 8 and 16 MiB, of
                // 8, 8 and 4 MiB.
                for (long offset = 0, number = 1; offset < file.TotalBytes; offset += PartSize, number++)
                {
                    var length = Math.Min(PartSize, file.TotalBytes - offset);
                    // Each part reopens the file at its offset; the length argument stops the
                    // wrapper at the part's end, and its base is the progress left by earlier
                    // parts.
                    using var local = File.OpenRead(file.Path);
                    local.Seek(offset, SeekOrigin.Begin);
                    using var stream = new ProgressStream(local, this, file, uploadLimit, length);
                    var part = s3.UploadPartAsync(new UploadPartRequest
                    {
                        BucketName = bucket,
                        Key = key,
                        UploadId = uploadId,
                        PartNumber = (int)number,
                        PartSize = length,
                        InputStream = stream,
                        UseChunkEncoding = false,
                    }, cts.Token).GetAwaiter().GetResult();
                    // Completion needs every part number with the ETag S3 returned for it.
                    parts.Add(new PartETag((int)number, part.ETag));
                }
                s3.CompleteMultipartUploadAsync(new CompleteMultipartUploadRequest { BucketName = bucket, Key = key, UploadId = uploadId, PartETags = parts }, cts.Token).GetAwaiter().GetResult();
            }
            catch (Exception)
            {
                // Any failure aborts the upload so S3 drops the stored parts; the abort takes no
                // token, so it runs even after a cancel, and the original error is rethrown.
                try { s3.AbortMultipartUploadAsync(bucket, key, uploadId).GetAwaiter().GetResult(); } catch (Exception) { /* best effort */ }
                throw;
            }
        }

        private void DownloadFile(TaskDetailDto file, string key, string localFilePath)
        {
            file.TotalBytes = s3.GetObjectMetadataAsync(bucket, key, cts.Token).GetAwaiter().GetResult().ContentLength;
            // Resumes only when an earlier attempt recorded progress and the local file exists,
            // taking the local length as the offset.
            long resumeOffset = file.TransferedBytes > 0 && File.Exists(localFilePath) ? new FileInfo(localFilePath).Length : 0;
            // A local copy as long as the object or longer is not trusted as a prefix.
            if (resumeOffset >= file.TotalBytes)
                resumeOffset = 0;
            file.TransferedBytes = resumeOffset;
            // An empty object needs no GET; an empty local file is written directly.
            if (file.TotalBytes == 0)
            {
                File.WriteAllBytes(localFilePath, Array.Empty<byte>());
                return;
            }
            var request = new GetObjectRequest { BucketName = bucket, Key = key };
            if (resumeOffset > 0)
                request.ByteRange = new ByteRange(resumeOffset, file.TotalBytes - 1);
            using var response = s3.GetObjectAsync(request, cts.Token).GetAwaiter().GetResult();
            // OpenOrCreate keeps the existing prefix when resuming, while Create truncates
            // otherwise; readers may open the file while it is written.
            using var local = new FileStream(localFilePath, resumeOffset > 0 ? FileMode.OpenOrCreate : FileMode.Create, FileAccess.Write, FileShare.Read, 1048576);
            local.Seek(resumeOffset, SeekOrigin.Begin);
            using var remote = new ProgressStream(response.ResponseStream, this, file, downloadLimit);
            remote.CopyTo(local, 81920);
            // A copy that ended while stopping or pausing is not counted as complete; the
            // exception sends the worker to RunFiles' stop or pause branch.
            if (isStop || isPause)
                throw new OperationCanceledException();
        }

        private void WaitWhilePaused()
        {
            while (isPause && !isStop)
                Thread.Sleep(200);
        }

        private static string VersionedName(string fileName, int version)
        {
            // Inserts before the first dot: "photo.jpg" with 3 gives "photo (3).jpg"; a name with
            // no dot, or one starting with a dot such as ".env", stays unchanged.
            var dotIndex = fileName.IndexOf('.');
            return dotIndex <= 0 ? fileName : fileName.Substring(0, dotIndex) + $" ({version})" + fileName.Substring(dotIndex);
        }

        private void RaiseFinalStatusEvent()
        {
            if (isClickStop)
            {
                OnTranferEvent(EnumStatusTranfer.STOP);
                return;
            }
            // Anything not COMPLETED (failed, or left running by a stop) makes the run an ERROR.
            OnTranferEvent(taskDetailDtos.All(x => x.Status == StatusTaskEnum.COMPLETED) ? EnumStatusTranfer.COMPLETED : EnumStatusTranfer.ERROR);
        }

        private void RaiseThrottledProgressEvent()
        {
            // Sends at most one IN_PROGESS event per sleepEventRaise window across all workers:
            // with 50 ms, checks 30 and 60 ms after a raised event drop the first and raise the
            // second.
            lock (_object)
            {
                var nowTick = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                if (nowTick - lastEventRaize < sleepEventRaise)
                    return;
                if (!isStop && !isPause)
                    OnTranferEvent(EnumStatusTranfer.IN_PROGESS);
                lastEventRaize = nowTick;
            }
        }

        public void Pause()
        {
            // Ignored when already paused or after a stop.
            if (isPause || isStop)
                return;
            // The flag is set before the cancel so workers whose requests fail see isPause and
            // wait instead of counting a retry.
            isPause = true;
            CancelRequests();
            OnTranferEvent(EnumStatusTranfer.PAUSED);
        }

        public void Resume()
        {
            if (!isPause)
                return;
            // RESUMED is raised before the flag clears; waiting workers then restart their current
            // file, an upload from byte 0 and a download from its local length.
            OnTranferEvent(EnumStatusTranfer.RESUMED);
            isPause = false;
        }

        /// <summary>Stops the transfer; isRaiseStop false leaves the final status to the file states.</summary>
        public void Stop(bool isRaiseStop = true)
        {
            // isStop is set before the cancel so cancelled workers break out instead of retrying.
            isStop = true;
            // With isRaiseStop false, the final status comes from the file states, ERROR whenever
            // a stopped file was unfinished.
            isClickStop = isRaiseStop;
            CancelRequests();
            if (isRaiseStop)
                OnTranferEvent(EnumStatusTranfer.STOP);
        }

        // Cancels the requests in flight; later requests take the fresh token source.
        private void CancelRequests()
        {
            var old = Interlocked.Exchange(ref cts, new CancellationTokenSource());
            try { old.Cancel(); } catch (Exception) { /* already disposed */ }
        }

        public void OnTranferEvent(EnumStatusTranfer status)
        {
            // Each event snapshots the shared transfer fields at call time; handlers run on the
            // calling thread, which may be a file worker.
            var args = new TranferEventArgs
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
                NumberVersionExist = numberVersionExist,
                LastTimestampTransfered = DateTimeOffset.Now.ToUnixTimeMilliseconds(),
            };
            args.FillAggregates(taskDetailDtos);
            tranferEvent?.Invoke(this, args);
        }

        /// <summary>
        /// Read side of a transfer: counts bytes into the file's progress, holds while paused,
        /// ends on stop and keeps the average rate at or below the KB/s limit when one is set.
        /// </summary>
        private sealed class ProgressStream : Stream
        {
            private readonly Stream _inner;
            private readonly AwsS3Provider _owner;
            private readonly TaskDetailDto _file;
            private readonly long _limitBytes;
            /// <summary>
            /// _origin is the inner position at wrap time, _length the bytes exposed or -1 when
            /// unknown, _baseBytes the file's progress before this stream, and _read the bytes
            /// counted since _origin.
            /// </summary>
            private readonly long _length;
            private readonly long _origin;
            private readonly long _baseBytes;
            private readonly DateTime _started = DateTime.UtcNow;
            private long _read;

            // length bounds the part of a seekable stream that is read, from its current position.
            public ProgressStream(Stream inner, AwsS3Provider owner, TaskDetailDto file, int limitKBps, long length = -1)
            {
                _inner = inner;
                _owner = owner;
                _file = file;
                // KB/s becomes bytes/s only when limiting is on and the limit is positive, e.g.
                // 512 gives 524,288; 0 means unlimited.
                _limitBytes = owner.limitBandwidth && limitKBps > 0 ? limitKBps * 1024L : 0;
                _origin = inner.CanSeek ? inner.Position : 0;
                // An explicit length wins; otherwise a seekable stream exposes what remains past
                // its position, and a response stream has unknown length -1.
                _length = length >= 0 ? length : (inner.CanSeek ? inner.Length - _origin : -1);
                _baseBytes = file.TransferedBytes;
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                // Blocks while paused and throws on stop, which is how pause and stop reach reads
                // already inside the SDK or CopyTo.
                _owner.WaitWhilePaused();
                if (_owner.isStop)
                    throw new OperationCanceledException();
                if (_length >= 0)
                    count = (int)Math.Min(count, _length - _read);
                if (count <= 0)
                    return 0;
                int n = _inner.Read(buffer, offset, count);
                _read += n;
                _file.TransferedBytes = Math.Min(_baseBytes + _read, _file.TotalBytes);
                _file.Percent = _file.TotalBytes > 0 ? (_file.TransferedBytes * 100.0) / _file.TotalBytes : 100;
                _owner.RaiseThrottledProgressEvent();
                if (_limitBytes > 0)
                {
                    // Sleeps until the average rate since the wrapper was made falls to the limit:
                    // 1,048,576 bytes after 1.5 s at 524,288 B/s waits 0.5 s.
                    double wait = (double)_read / _limitBytes - (DateTime.UtcNow - _started).TotalSeconds;
                    if (wait > 0)
                        Thread.Sleep((int)(wait * 1000));
                }
                return n;
            }

            public override bool CanRead => true;
            // Seekable over a file, so the SDK can hash the payload and rewind it before sending.
            public override bool CanSeek => _inner.CanSeek;
            public override bool CanWrite => false;
            public override long Length => _length >= 0 ? _length : throw new NotSupportedException();
            public override long Position { get => _read; set => Seek(value, SeekOrigin.Begin); }
            public override void Flush() { }

            public override long Seek(long offset, SeekOrigin origin)
            {
                // Moves relative to _origin and sets the inner position, so only a seekable inner
                // stream can seek; after a rewind, the next Read recomputes progress from
                // _baseBytes.
                _read = origin switch { SeekOrigin.Current => _read + offset, SeekOrigin.End => _length + offset, _ => offset };
                _inner.Position = _origin + _read;
                return _read;
            }

            public override void SetLength(long value) => throw new NotSupportedException();
            public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                    _inner.Dispose();
                base.Dispose(disposing);
            }
        }
    }
}
