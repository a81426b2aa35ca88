/*
 * Image-generation settings with lower-case property names: prompts, size, steps, iteration count
 * and seed. It also holds high-resolution options and denoising strength.
 */
namespace SollaTro.Core.Entity.Requests;

public class TextToImageRequest : BaseRequest
{
    public string prompt { get; set; }

    public string negative_prompt { get; set; }

    public int width { get; set; }

    public int height { get; set; }

    public int steps { get; set; }

    public int n_iter { get; set; }

    public int seed { get; set; }

    public int hr_scale { get; set; }

    public string hr_upscaler { get; set; }

    public bool enable_hr { get; set; }

    public double denoising_strength { get; set; }
}
