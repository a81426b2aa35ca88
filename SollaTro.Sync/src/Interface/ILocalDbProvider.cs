/*
 * Declares a store of FileObject records with asynchronous add, update and delete, each for one
 * item or a list. Bulk adds take an addToMongo flag that defaults to true. It also declares delete
 * by path or of everything, folder size, rename, folder creation and uploads by local path.
 * Lookups by local id, path or parent are synchronous, and the name search within a folder is
 * asynchronous.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SollaTro.Core.Sync.Model;

namespace SollaTro.Sync.Interface
{
    interface ILocalDbProvider
    {
        Task AddObj(FileObject fileObject);

        Task AddObjs(List<FileObject> listObjects, bool addToMongo = true);

        Task UpdateObj(FileObject fileObject);

        Task UpdateObjs(List<FileObject> listObjects);

        Task DeleteObj(FileObject fileObject);

        Task DeleteObjs(List<FileObject> listObjects);

        Task DeleteObj(string path);

        Task DeleteAllObj();

        Task<long> GetSizeFolder(string pathFolder);

        Task RenameObj(string fromPath, string toPath);

        Task CreateParentFolder(FileObject fileObject);

        Task CreateFolderObject(string currentPathTrim, string currentPath, string nameFolder);

        Task UploadObj(string localPath, bool isFolder, string folderDestination);

        Task UploadKeepLocalPathObj(string localPath, bool isFolder);

        FileObject GetObjByLocalId(string localId);

        FileObject GetObjByPath(string path);

        List<FileObject> GetObjsByParent(FileObject parentObject);

        List<FileObject> GetObjsByParentId(string parentId);

        Task<List<FileObject>> SearchObjectsByName(string name, string currentFolder);
    }
}
