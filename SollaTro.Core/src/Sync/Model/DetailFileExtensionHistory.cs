/*
 * Pairs a file extension with an integer size figure.
 */
namespace SollaTro.Core.Sync.Model
{
    public class DetailFileExtensionHistory
    {
        public string? Ext { get; set; }
        public int Size { get; set; }
    }
}
