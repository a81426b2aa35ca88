/*
 * Text-to-image response that returns a StableDiffusionResultEntity in Data.
 */
using SollaTro.Core.Entity.Ai;

namespace SollaTro.Core.Entity.Response
{
    public class TextToImageResponse : BaseResponse
    {
        public StableDiffusionResultEntity Data { get; set; }
    }
}
