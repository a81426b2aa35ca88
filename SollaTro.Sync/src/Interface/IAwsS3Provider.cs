/*
 * Declares remote storage operations: connect and disconnect, list objects under a path with an
 * optional type filter, create, rename, delete and check files or folders, and stop, pause, resume
 * or dispose transfers. Create, rename and delete take a cancellation token, and OnTranferEvent
 * receives a transfer status.
 */
using System.Collections.Generic;
using System.Threading;
using SollaTro.Core.Sync.Model;
using EnumTypeObject = SollaTro.Core.Sync.Enum.EnumTypeObject;
using EnumStatusTranfer = SollaTro.Core.Sync.Enum.EnumStatusTranfer;

namespace SollaTro.Sync.Interface
{
    interface IAwsS3Provider
    {
        bool Connect();

        void Disconnect();

        List<FileObject> GetListObjects(string path);

        List<FileObject> GetListObjects(string path, EnumTypeObject enumTypeObject);

        string CreateFolder(string folderPath, CancellationToken cancellationToken);

        System.Threading.Tasks.Task Rename(string fromPath, string topath, bool isFolder, CancellationToken cancellationToken);

        void Delete(string path, bool isFolder, CancellationToken cancellationToken);

        bool CheckExist(string path, bool isFolder);

        void Stop(bool isRaiseStop = true);

        void Pause();

        void Resume();

        void Dispose();

        void OnTranferEvent(EnumStatusTranfer status);
    }
}
