/*
 * Models a response envelope whose Data wraps a list of file objects in ItemsArr; both Data and
 * that list may be null.
 */
using System.Collections.Generic;

namespace SollaTro.Core.Sync.Model
{
    public class SoftwaresXdriveObject
    {
        public int ErrorCode { get; set; }
        public int Result { get; set; }
        public string? Error { get; set; }
        public string? Message { get; set; }
        public Data? Data { get; set; }
    }

    public class Data
    {
        public List<FileObject>? ItemsArr { get; set; }
    }
}
