/*
 * Forwards image-generation requests unchanged to an AIToolService created in the constructor and
 * returns that service's ExecutionResult.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Services;

namespace SollaTro.Core.Business;

public class AIToolManager
{
    private readonly SollaTro.Core.Services.Interface.IAIToolService aIToolService;

    /// <summary>
    /// Unlike AdminManager, this class leaves request.CancellationToken as the caller set it, and
    /// the service is constructed directly, one per manager instance.
    /// </summary>
    public AIToolManager()
    {
        this.aIToolService = new AIToolService();
    }

    public ExecutionResult TextToImage(TextToImageRequest request)
    {
        return aIToolService.TextToImage(request);
    }

    public ExecutionResult ImageToImage(ImageToImageRequest request)
    {
        return aIToolService.ImageToImage(request);
    }

    /// <summary>
    /// Create and Get take the same GenerateImageRequest type.
    /// </summary>
    public ExecutionResult CreateGenerateImage(GenerateImageRequest request)
    {
        return aIToolService.CreateGenerateImage(request);
    }

    public ExecutionResult GetGenerateImage(GenerateImageRequest request)
    {
        return aIToolService.GetGenerateImage(request);
    }
}
