/*
 * Describes one image file found on a storage host: name, host IP address, path, file name, size
 * and optional last-modified time.
 */
using System;
namespace SollaTro.Core.Entity.SupportPanel
{
    public class ImageInNasEntity
    {
        public string Name { set; get; }
        public string IpAddress { set; get; }
        public string Path { set; get; }
        public string FileName { set; get; }
        public long Size { set; get; }
        public DateTime? LastModifiedAt { set; get; }
    }
}
