/*
 * Text-to-image settings plus a list of initial images given as strings.
 */
namespace SollaTro.Core.Entity.Requests;

public class ImageToImageRequest : TextToImageRequest
{
    public List<string> init_images { get; set; }
}
