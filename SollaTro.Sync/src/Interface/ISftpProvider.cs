/*
 * Declares the contract for a client of a remote server at a settable host and port, which lists,
 * creates, renames, moves and deletes remote files and folders and runs multi-file uploads and
 * downloads. Transfer progress is reported through tranferEvent, bandwidth limits and thread
 * counts are settable properties, and Stop, Pause and Resume control a running transfer.
 */
using SollaTro.Core.Sync.Model;
using SollaTro.Sync.Event;
using SollaTro.Sync.Provider;
using Renci.SshNet.Common;
using SollaTro.Core.Sync.Enum;

namespace SollaTro.Sync.Interface;

internal interface ISftpProvider
{
    bool IsConnected { get; }
    string host { get; set; }
    
    int port { get; set; }
    
    bool LimitBandwidth{ get; set; }
    int UploadLimit { get; set; }
    int DownloadLimit { get; set; }    
    int NumberThreadUpload { get; set; }
    int NumberThreadDownload { get; set; }    
    string eventId { get; set; }
    
    event EventHandler<TranferEventArgs> tranferEvent;
    
    bool Connect();
    void Disconnect();
    void CheckConnectivity();
    bool TestConnection();
    bool CheckInternet();
    Task<List<FileObject>> GetListObjectsAsync(string path);
    List<FileObject> GetListObjects(string path);
    List<FileObject> GetListObjects(string path, EnumTypeObject enumTypeObject);
    List<FileObject> GetListFiles(string path);
    string CreateFolder(string folderPath);
    void Delete(string path);
    
    /// <summary>
    /// Rename is the one asynchronous change here, and it also takes a cancellation token and a
    /// local MemDbProvider.
    /// </summary>
    Task Rename(string fromPath, string topath, CancellationToken cancellationToken, MemDbProvider localDbProvider);
    void Move(string fromPath, string toPath);
    bool CheckExist(string path, bool isFolder);
    long GetSizeObj(string path, bool isFolder);
    void GetImageSourceFile(string path, string randomName);
    void UploadManuals_MultipleFiles(TransferObject transferObject);
    void DownloadManuals_MultipleFiles(TransferObject transferObject, string folderDestination);
    void Stop(bool isRaiseStop = true);
    void Pause();
    void Resume();
}
