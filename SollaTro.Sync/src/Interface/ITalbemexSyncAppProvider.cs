/*
 * Declares the surface that drives synchronization: a transfer event, a wait for first
 * initialisation, and listing, existence checks, folder creation, size, rename and delete. Each of
 * these takes isInput to choose the local input side or the server output side. The rest covers
 * batched manual uploads and downloads, task queue reordering with per-id pause, resume and stop,
 * activity toggles and badge calls for input and output sync, bandwidth limits, and saving or
 * reading login details.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SollaTro.Core.Dto.Content;
using SollaTro.Core.Entity.Sync;
using SollaTro.Core.Sync.Model;
using SollaTro.Sync.Provider;
using EnumTypeObject = SollaTro.Core.Sync.Enum.EnumTypeObject;
using EnumTranferServerType = SollaTro.Core.Sync.Enum.EnumTranferServerType;

namespace SollaTro.Sync.Interface
{
    public interface ITalbemexSyncAppProvider
    {
        event EventHandler<Event.TranferEventArgs> tranferEvent;

        Task WaitingFirstInit();

        Task UpdateChildOfFolder(MemDbProvider memDbProvider, string pathFolder, bool updateChildFolder = true);

        bool CheckExistInDB(string path);

        bool CheckIsUploading(string path);

        /// <summary>
        /// Lấy danh sách items được sync.
        /// </summary>
        /// <param name="isInput">
        /// true: là đang lấy dữ liệu ở thư mục local (input).
        /// false: là lấy dữ liệu thư mục trên sever (output).
        /// </param>
        List<FileObject> GetListObjectsLocal(string path, bool isInput);

        /// <summary>
        /// updateNow defaults to false, and isInput picks the side as it does for
        /// GetListObjectsLocal, while GetListObjectsX takes no side flag.
        /// </summary>
        Task<List<FileObject>> GetListObjects(string path, EnumTypeObject enumTypeObject, bool isInput, bool updateNow = false);

        Task<List<FileObject>> GetListObjectsX(string path, EnumTypeObject enumTypeObject);

        List<FileObject> GetListFiles(string folderPath, bool isInput);

        bool CheckExist(string path, bool isFolder, bool isInput);

        Task<FileObject> CreateFolder(string currentPath, string nameFolder, System.Threading.CancellationToken cancellationToken, bool isInput);

        Task<long> GetSizeFolder(string pathFolder, bool isInput);

        Task GetImageSourceFile(string pathFile, string randomName, bool isInput);

        Task<FileObject> Rename(string fromPath, string toPath, bool isFolder, System.Threading.CancellationToken cancellationToken, bool isInput);

        Task Delete(string path, bool isFolder, System.Threading.CancellationToken cancellationToken, bool isInput);

        Task UploadManuals_MultipleFiles(List<TransferObject> transferObjects, string folderDestination);

        Task DownloadManuals_MultipleFiles(List<TransferObject> transferObjects, string folderDestination);

        /// <summary>
        /// Takes source and destination positions in the task queue and returns a bool.
        /// </summary>
        bool MoveUpDownTask(int srcIndex, int desIndex);

        Task ProcessCancel(TaskItemDto task, bool isInput);

        void Pause(string id);

        void Resume(string id);

        void Stop(string id);

        void ClearSessionData();

        Task Logout();

        Task UpdateStatusItemsSync(List<JobSyncEntity> jobSyncItemObjects, List<DetectChangeItemEntity> detectChangeItemEntities);

        bool ReleaseInputSyncBadges();

        void SetInputSyncActive(bool active);

        void SetOutputSyncActive(bool active);

        /// <summary>
        /// Applying badges takes a read-only list of paths, and both release calls take nothing;
        /// all three return a bool.
        /// </summary>
        bool ApplyOutputSyncBadges(System.Collections.Generic.IReadOnlyList<string> paths);

        bool ReleaseOutputSyncBadges();

        Task RequestOutputSync(System.Collections.Generic.IEnumerable<string> folderPaths);

        /// <summary>
        /// By default both limits are off, with 10 for the ordinary upload and download limits and
        /// 0 for the S3 ones.
        /// </summary>
        void UpdateLimitBandwidth(bool isLimitBandwidth = false, int uploadLimit = 10, int downloadLimit = 10, bool isLimitBandwidthS3 = false, int uploadLimitS3 = 0, int downloadLimitS3 = 0);

        /// <summary>
        /// One overload stores account fields with the transfer server type; the other stores a
        /// single JSON string.
        /// </summary>
        void SaveInfo(string userId, string username, string password, string token, EnumTranferServerType tranferServerType);

        void SaveInfo(string json);

        InfoObject GetSaveInfo();

        void UpdateToken(string newToken);
    }
}
