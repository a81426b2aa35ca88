/*
 * Calls two kinds of HTTP endpoints synchronously and reports each outcome as an ExecutionResult
 * instead of throwing. TextToImage and ImageToImage encrypt their request, post it under the url
 * field with the access token as a bearer token, and decrypt the reply. CreateGenerateImage and
 * GetGenerateImage call the URL carried in the request, send plain JSON with a Token-scheme
 * Authorization header, and return the reply without decrypting it. In every method Result starts
 * as Failed and turns Success only after the call and decoding finish; otherwise Data holds the
 * exception, which is also logged.
 */
using Flurl.Http;
using SollaTro.Core.Common;
using SollaTro.Core.Constants;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Helper.Request;
using SollaTro.Core.Services.Interface;
using Newtonsoft.Json;

namespace SollaTro.Core.Services;

public class AIToolService : BaseService, IAIToolService
{
    /// <summary>
    /// Ends with a slash so each method appends only its endpoint name; for example,
    /// "text-to-image" gives host + "/api/v1/app/ai/text-to-image".
    /// </summary>
    private string url = $"{Constants.Requests.talbeMexHost.AppDesktopApi}/api/v1/app/ai/";

    public ExecutionResult TextToImage(TextToImageRequest request)
    {
        ExecutionResult excResult = new();
        excResult.Result = ExecutionResult.Status.Failed;
        try
        {
            var jsonData = EncryptionHelper.Encrypt(request);

            // GetAwaiter().GetResult() blocks until the whole reply is read and rethrows the
            // original exception rather than an AggregateException, which is what lets the
            // FlurlHttpException catch below match. The 300-second timeout is ten times the 30
            // seconds used by the other calls.
            var response = (url + $"text-to-image")
                .WithHeader("Content-Type", "application/json")
                .WithOAuthBearerToken(request.AccessToken)
                .WithTimeout(TimeSpan.FromSeconds(300))
                .PostStringAsync(jsonData,
                    #pragma warning disable
                    request.CancellationToken.Token,
                    #pragma warning enable
                    HttpCompletionOption.ResponseContentRead)
                .ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();

            // Data receives whatever Decrypt yields from the EncryptionEntity envelope. If
            // decryption throws, Result stays Failed even though the HTTP call succeeded.
            var retval = EncryptionHelper.Decrypt(response);

            excResult.Data = retval;
            excResult.Result = ExecutionResult.Status.Success;
        }
        catch (FlurlHttpException ex)
        {
            // Both catch blocks act the same. A timeout arrives here as FlurlHttpTimeoutException,
            // which is a FlurlHttpException subtype.
            excResult.Data = ex;
            LogException(ex);
        }
        catch (Exception ex)
        {
            excResult.Data = ex;
            LogException(ex);
        }

        return excResult;
    }

    public ExecutionResult ImageToImage(ImageToImageRequest request)
    {
        ExecutionResult excResult = new();
        excResult.Result = ExecutionResult.Status.Failed;
        try
        {
            var jsonData = EncryptionHelper.Encrypt(request);

            // Same flow as TextToImage, including the 300-second timeout; only the image-to-image
            // endpoint and the encrypted request type differ.
            var response = (url + $"image-to-image")
                .WithHeader("Content-Type", "application/json")
                .WithOAuthBearerToken(request.AccessToken)
                .WithTimeout(TimeSpan.FromSeconds(300))
                .PostStringAsync(jsonData,
                    #pragma warning disable
                    request.CancellationToken.Token,
                    #pragma warning enable
                    HttpCompletionOption.ResponseContentRead)
                .ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();

            var retval = EncryptionHelper.Decrypt(response);

            excResult.Data = retval;
            excResult.Result = ExecutionResult.Status.Success;
        }
        catch (FlurlHttpException ex)
        {
            excResult.Data = ex;
            LogException(ex);
        }
        catch (Exception ex)
        {
            excResult.Data = ex;
            LogException(ex);
        }

        return excResult;
    }


    public ExecutionResult CreateGenerateImage(GenerateImageRequest request)
    {
        ExecutionResult excResult = new();
        excResult.Result = ExecutionResult.Status.Failed;
        try
        {
            // The request's Url is cast to string and used as the full address, bypassing the url
            // field. The body is request.Data serialized with Newtonsoft.Json rather than
            // encrypted. Passing default gives no cancellation token, so only the 30-second
            // timeout ends a stalled call.
            var response = ((String)request.Url)
                .WithHeader("Content-Type", "application/json")
                .WithHeader("Authorization", "Token " + request.Token)
                .WithTimeout(TimeSpan.FromSeconds(30))
                .PostStringAsync(JsonConvert.SerializeObject(request.Data),
                    #pragma warning disable
                    default,
                    #pragma warning enable
                    HttpCompletionOption.ResponseContentRead)
                .ReceiveJson<GenerateImageResponse>().GetAwaiter().GetResult();

            excResult.Data = response;
            excResult.Result = ExecutionResult.Status.Success;
        }
        catch (FlurlHttpException ex)
        {
            excResult.Data = ex;
            LogException(ex);
        }
        catch (Exception ex)
        {
            excResult.Data = ex;
            LogException(ex);
        }

        return excResult;
    }

    public ExecutionResult GetGenerateImage(GenerateImageRequest request)
    {
        ExecutionResult excResult = new();
        excResult.Result = ExecutionResult.Status.Failed;
        try
        {
            // Sends a GET with no body to the request's own Url, using the same Token header as
            // CreateGenerateImage, and reads the reply as GetGenerateImageResponse.
            var response = ((String)request.Url)
                .WithHeader("Content-Type", "application/json")
                .WithHeader("Authorization", "Token " + request.Token)
                .WithTimeout(TimeSpan.FromSeconds(30))
                .GetAsync(
                    #pragma warning disable
                    default,
                    #pragma warning enable
                    HttpCompletionOption.ResponseContentRead)
                .ReceiveJson<GetGenerateImageResponse>().GetAwaiter().GetResult();

            excResult.Data = response;
            excResult.Result = ExecutionResult.Status.Success;
        }
        catch (FlurlHttpException ex)
        {
            excResult.Data = ex;
            LogException(ex);
        }
        catch (Exception ex)
        {
            excResult.Data = ex;
            LogException(ex);
        }

        return excResult;
    }
}
