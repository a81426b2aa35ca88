/*
 * Creates extra-service requests, checks port availability and reads extra-service history through
 * the extra-service route of the desktop app API. Each method encrypts the whole request with
 * EncryptionHelper and POSTs it as a JSON string with the bearer token and a 30-second timeout. It
 * then blocks for an EncryptionEntity reply and decrypts it into the ExecutionResult's Data. On
 * any exception the result stays Failed and Data holds the logged exception.
 */
using Flurl.Http;
using Flurl.Http.Configuration;
using SollaTro.Core.Common;
using SollaTro.Core.Constants.Requests;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Helper.Request;
using SollaTro.Core.Services.Interface;

namespace SollaTro.Core.Services;

public class ExtraServiceService : BaseService, IExtraServiceService
{
    private readonly string url = $"{talbeMexHost.AppDesktopApi}/api/v1/app/extra-service/";

    public ExecutionResult CreateRequest(CommonCreateRequestRequest request)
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

    public ExecutionResult ExtraServiceCheckPort(CheckPortRequest request)
    {
        var result = new ExecutionResult();
        result.Result = ExecutionResult.Status.Failed;
        try
        {
            var encrypt = EncryptionHelper.Encrypt(request);
            // Only the first listed port goes into the URL, and a null or empty list gives 0. For
            // example, ListPort [8080, 9090] requests .../extra-service/port-available/8080, while
            // the full list still travels inside the encrypted body.
            var port = request.ListPort?.FirstOrDefault() ?? 0;
            // The interpolated string literal is just the fixed path segment port-available.
            var encryptionEntity = $"{url}{"port-available"}/{port}"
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
            // HTTP status errors and timeouts from Flurl land here. Other failures, such as
            // decryption errors, land in the general catch with the same outcome.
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

    public ExecutionResult ExtraServiceHistoryView(ExtraServiceHistoryViewRequest request)
    {
        var result = new ExecutionResult();
        result.Result = ExecutionResult.Status.Failed;
        try
        {
            // The whole history request is encrypted into the body and posted to the bare
            // extra-service route.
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
