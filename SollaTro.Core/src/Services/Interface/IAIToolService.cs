/*
 * Synchronous image-generation calls, each taking a request and returning an ExecutionResult.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;


namespace SollaTro.Core.Services.Interface;

public interface IAIToolService
{
    ExecutionResult TextToImage(TextToImageRequest request);

    ExecutionResult ImageToImage(ImageToImageRequest request);

    /// <summary>
    /// Create and get both take a GenerateImageRequest.
    /// </summary>
    ExecutionResult CreateGenerateImage(GenerateImageRequest request);

    ExecutionResult GetGenerateImage(GenerateImageRequest request);
}
