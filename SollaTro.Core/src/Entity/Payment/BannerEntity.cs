/*
 * Holds one banner's metadata and link, plus an optional Stream with its content; this class never
 * disposes that stream.
 */
using System.IO;

namespace SollaTro.Core.Entity.Payment
{
    public class BannerEntity
    {
        public int Id { get; set; }
        public string Banner { get; set; }
        public string Size { get; set; }
        public string Name { get; set; }

        public string Details { get; set; }
        public string Type { get; set; }
        public string Link { get; set; }

        public Stream Stream { get; set; }
    }
}
