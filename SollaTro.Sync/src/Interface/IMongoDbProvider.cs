/*
 * Declares asynchronous FileObject storage in which add returns a Uri, and update and delete, by
 * object or by local id, return an HTTP status code. Reads fetch by path, or page children or all
 * items by index and size.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using SollaTro.Core.Sync.Model;

namespace SollaTro.Sync.Interface
{
    interface IMongoDbProvider
    {
        Task<System.Uri> AddItem(FileObject fileObject);

        Task<HttpStatusCode> UpdateItem(FileObject fileObject);

        Task<HttpStatusCode> DeleteItem(FileObject fileObject);

        Task<HttpStatusCode> DeleteItem(string localId);

        Task<FileObject> GetItemByPath(string path);

        Task<List<FileObject>> GetItemByParentId(string parentId, int pageIndex, int pageSize);

        Task<List<FileObject>> GetItemByParent(FileObject fileObject, int pageIndex, int pageSize);

        Task<List<FileObject>> GetAllItems(int pageIndex, int pageSize);
    }
}
