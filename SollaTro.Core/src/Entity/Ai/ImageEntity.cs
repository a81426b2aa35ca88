/*
 * Carries an optional image result as a byte array, which may be null.
 */
namespace SollaTro.Core.Entity.Ai;

public class ImageEntity
{
    public byte[]? ImageResult { get; set; }
}
