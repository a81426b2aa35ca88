/*
 * Holds three long size values for a VHDX disk image.
 */
namespace SollaTro.Core.Entity.Rental
{
    public class ImageSizeEntity
    {
        public long VhdxLength { get; set; }
        public long VhdxTotalSize { get; set; }
        public long VhdxRemainSize { get; set; }
    }
}
