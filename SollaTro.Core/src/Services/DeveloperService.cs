/*
 * Manages developer API access for the signed-in user through the developer route of the desktop
 * app API. It enables the API, adds or removes domain and IP restrictions, and reads the current
 * API details. All four methods follow one pattern: encrypt the whole request with
 * EncryptionHelper, then POST it as a JSON string with the request's bearer token, a 30-second
 * timeout and the request's cancellation token. Each then blocks for the EncryptionEntity reply
 * and decrypts it. The ExecutionResult is Success with the decrypted content in Data, or Failed
 * with the logged exception in Data.
 */
using Flurl.Http;
using SollaTro.Core.Common;
using SollaTro.Core.Constants.Requests;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Helper.Request;
using SollaTro.Core.Services.Interface;

namespace SollaTro.Core.Services;

public class DeveloperService : BaseService, IDeveloperService
{
    /// <summary>
    /// The route ends with a slash. The methods append enable, restriction or restriction/remove,
    /// and the information call posts to the bare route.
    /// </summary>
    private readonly string url = $"{talbeMexHost.AppDesktopApi}/api/v1/app/developer/";

    public ExecutionResult EnableDeveloperApi(EnableApiTokenRequest request)
    {
        var result = new ExecutionResult();
        // Failed is the default, so an exception at any step, including encryption, leaves the
        // result failed.
        result.Result = ExecutionResult.Status.Failed;
        try
        {
            var encrypt = EncryptionHelper.Encrypt(request);
            var encryptionEntity = $"{url}enable"
                    .WithHeader("Content-Type", "application/json")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithTimeout(30)
                .PostStringAsync(encrypt, request.CancellationToken.Token)
                .ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();

            var content = EncryptionHelper.Decrypt(encryptionEntity);
            result.Data = content;
            result.Result = ExecutionResult.Status.Success;
        }
        catch (FlurlHttpException exception)
        {
            // Flurl raises this for non-success status codes, timeouts and transport errors. The
            // exception is returned to the caller in Data rather than rethrown.
            result.Data = exception;
            LogException(exception);
        }
        catch (Exception exception)
        {
            result.Data = exception;
            LogException(exception);
        }

        return result;
    }

    public ExecutionResult AddDomainsIPAddressRestrictions(AddRemoveRestrictionsTokenRequest request)
    {
        var result = new ExecutionResult();
        result.Result = ExecutionResult.Status.Failed;
        try
        {
            var encrypt = EncryptionHelper.Encrypt(request);
            var encryptionEntity = $"{url}restriction"
                    .WithHeader("Content-Type", "application/json")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithTimeout(30)
                .PostStringAsync(encrypt, request.CancellationToken.Token)
                .ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
            var content = EncryptionHelper.Decrypt(encryptionEntity);
            result.Data = content;
            result.Result = ExecutionResult.Status.Success;
        }
        catch (FlurlHttpException exception)
        {
            result.Data = exception;
            LogException(exception);
        }
        catch (Exception exception)
        {
            result.Data = exception;
            LogException(exception);
        }

        return result;
    }

    /// <summary>
    /// This takes the same request type as the add call; only the restriction/remove path tells the
    /// server to remove the listed entries rather than add them.
    /// </summary>
    public ExecutionResult RemoveDomainsIPAddressRestrictions(AddRemoveRestrictionsTokenRequest request)
    {
        var result = new ExecutionResult();
        result.Result = ExecutionResult.Status.Failed;
        try
        {
            var encrypt = EncryptionHelper.Encrypt(request);
            var encryptionEntity = $"{url}restriction/remove"
                    .WithHeader("Content-Type", "application/json")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithTimeout(30)
                .PostStringAsync(encrypt, request.CancellationToken.Token)
                .ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
            var content = EncryptionHelper.Decrypt(encryptionEntity);
            result.Data = content;
            result.Result = ExecutionResult.Status.Success;
        }
        catch (FlurlHttpException exception)
        {
            result.Data = exception;
            LogException(exception);
        }
        catch (Exception exception)
        {
            result.Data = exception;
            LogException(exception);
        }

        return result;
    }

    /// <summary>
    /// The decrypted reply is stored in Data as returned, without further parsing here, so the
    /// caller must interpret it.
    /// </summary>
    public ExecutionResult GetDeveloperApiInfomations(GetDeveloperApiInfomationsTokenRequest request)
    {
        var result = new ExecutionResult();
        result.Result = ExecutionResult.Status.Failed;
        try
        {
            var encrypt = EncryptionHelper.Encrypt(request);
            var encryptionEntity = url
                    .WithHeader("Content-Type", "application/json")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithTimeout(30)
                .PostStringAsync(encrypt, request.CancellationToken.Token)
                .ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();

            var content = EncryptionHelper.Decrypt(encryptionEntity);
            result.Data = content;
            result.Result = ExecutionResult.Status.Success;
        }
        catch (FlurlHttpException exception)
        {
            result.Data = exception;
            LogException(exception);
        }
        catch (Exception exception)
        {
            result.Data = exception;
            LogException(exception);
        }

        return result;
    }
}
