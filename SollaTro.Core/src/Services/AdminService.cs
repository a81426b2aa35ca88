/*
 * Wraps the admin API under /api/admin/ in synchronous methods that each post one encrypted
 * request and return the decrypted reply. Every method takes the same steps: encrypt the request
 * with EncryptionHelper, post it as a string with the request's access token as a bearer token, a
 * 30-second timeout and the request's cancellation token, read the reply as an EncryptionEntity,
 * then decrypt it. The outcome comes back as an ExecutionResult whose Result is Success only when
 * every step finishes, and whose Data holds either the decrypted value or the exception that was
 * logged. The only state the methods share is the url field.
 */
using Flurl.Http;
using SollaTro.Core.Common;
using SollaTro.Core.Constants;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Helper.Request;
using SollaTro.Core.Services.Interface;

namespace SollaTro.Core.Services;

public class AdminService : BaseService, IAdminService
{
    /// <summary>
    /// Instance field built from the host constant; each method appends one path segment. For
    /// example, "find-document" gives host + "/api/admin/find-document".
    /// </summary>
    private string url = $"{Constants.Requests.talbeMexHost.AppDesktopApi}/api/admin/";

    public ExecutionResult FindDocument(FindDocumentRequest request)
    {
        ExecutionResult excResult = new();
        // Starting at Failed means an exception anywhere in the try block leaves the result
        // failed, since Success is assigned only as the block's last step.
        excResult.Result = ExecutionResult.Status.Failed;
        try
        {
            // Encryption runs inside the try block, so a failure to encrypt is caught and reported
            // the same way as a network error.
            var jsonData = EncryptionHelper.Encrypt(request);

            // PostStringAsync sends the encrypted payload as a raw string, so the JSON
            // Content-Type header is set explicitly. GetAwaiter().GetResult() blocks the caller
            // until the full body is read and rethrows the underlying exception unwrapped, so the
            // typed catch below can match it.
            var response = (url + $"find-document")
                .WithHeader("Content-Type", "application/json")
                .WithOAuthBearerToken(request.AccessToken)
                .WithTimeout(TimeSpan.FromSeconds(30))
                .PostStringAsync(jsonData,
                    #pragma warning disable
                    request.CancellationToken.Token,
                    #pragma warning enable
                    HttpCompletionOption.ResponseContentRead)
                .ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();

            // Decryption works on the EncryptionEntity envelope. An exception here is caught and
            // leaves Result at Failed even though the server answered.
            var retval = EncryptionHelper.Decrypt(response);

            excResult.Data = retval;
            excResult.Result = ExecutionResult.Status.Success;
        }
        catch (FlurlHttpException ex)
        {
            // A timeout raises FlurlHttpTimeoutException, and by Flurl's default a non-success
            // HTTP status raises FlurlHttpException; both land here. Data then holds the exception
            // object instead of a decrypted value, so callers must check Result before casting
            // Data.
            excResult.Data = ex;
            LogException(ex);
        }
        catch (Exception ex)
        {
            // Any other exception, including one thrown by Encrypt or Decrypt, is handled the same
            // way as an HTTP failure.
            excResult.Data = ex;
            LogException(ex);
        }

        return excResult;
    }


    public ExecutionResult DeleteDocument(DeleteDocumentRequest request)
    {
        ExecutionResult excResult = new();
        excResult.Result = ExecutionResult.Status.Failed;
        try
        {
            var jsonData = EncryptionHelper.Encrypt(request);

            // Same flow as FindDocument, posting to delete-document. Nothing here retries, so
            // after a timeout the Failed result does not say whether the server already processed
            // the request.
            var response = (url + $"delete-document")
                .WithHeader("Content-Type", "application/json")
                .WithOAuthBearerToken(request.AccessToken)
                .WithTimeout(TimeSpan.FromSeconds(30))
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


    public ExecutionResult CheckExistDocument(CheckExistDocumentRequest request)
    {
        ExecutionResult excResult = new();
        excResult.Result = ExecutionResult.Status.Failed;
        try
        {
            var jsonData = EncryptionHelper.Encrypt(request);

            // Posts to check-exist-document. Success only means the call and decryption worked;
            // the answer itself is whatever the decrypted Data holds.
            var response = (url + $"check-exist-document")
                .WithHeader("Content-Type", "application/json")
                .WithOAuthBearerToken(request.AccessToken)
                .WithTimeout(TimeSpan.FromSeconds(30))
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


    public ExecutionResult CreateDocument(CreateDocumentRequest request)
    {
        ExecutionResult excResult = new();
        excResult.Result = ExecutionResult.Status.Failed;
        try
        {
            var jsonData = EncryptionHelper.Encrypt(request);

            // Posts to create-document with the same 30-second timeout and encryption as the other
            // admin calls.
            var response = (url + $"create-document")
                .WithHeader("Content-Type", "application/json")
                .WithOAuthBearerToken(request.AccessToken)
                .WithTimeout(TimeSpan.FromSeconds(30))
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


    public ExecutionResult UpdateDocument(UpdateDocumentRequest request)
    {
        ExecutionResult excResult = new();
        excResult.Result = ExecutionResult.Status.Failed;
        try
        {
            var jsonData = EncryptionHelper.Encrypt(request);

            // Posts to update-document. The request's cancellation token can end the call early,
            // which surfaces as an exception and a Failed result.
            var response = (url + $"update-document")
                .WithHeader("Content-Type", "application/json")
                .WithOAuthBearerToken(request.AccessToken)
                .WithTimeout(TimeSpan.FromSeconds(30))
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


    public ExecutionResult GetAllDocument(GetAllDocumentRequest request)
    {
        ExecutionResult excResult = new();
        excResult.Result = ExecutionResult.Status.Failed;
        try
        {
            var jsonData = EncryptionHelper.Encrypt(request);

            // Posts to get-all-document. With ResponseContentRead the whole reply is buffered
            // before ReceiveJson parses it, so the full body has to arrive within the 30 seconds.
            var response = (url + $"get-all-document")
                .WithHeader("Content-Type", "application/json")
                .WithOAuthBearerToken(request.AccessToken)
                .WithTimeout(TimeSpan.FromSeconds(30))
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

    public ExecutionResult GetValidMacAddress(BaseRequest request)
    {
        ExecutionResult excResult = new();
        excResult.Result = ExecutionResult.Status.Failed;
        try
        {
            var jsonData = EncryptionHelper.Encrypt(request);

            // Accepts a plain BaseRequest, which must still supply the AccessToken and
            // CancellationToken read here; posts to get-valid-mac-address.
            var response = (url + $"get-valid-mac-address")
                .WithHeader("Content-Type", "application/json")
                .WithOAuthBearerToken(request.AccessToken)
                .WithTimeout(TimeSpan.FromSeconds(30))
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

    public ExecutionResult RefreshToken(RefreshTokenRequest request)
    {
        ExecutionResult excResult = new();
        excResult.Result = ExecutionResult.Status.Failed;
        try
        {
            var jsonData = EncryptionHelper.Encrypt(request);

            // Posts to refresh, still sending the request's existing AccessToken as the bearer
            // token. The decrypted reply is returned in Data and not read here, so this method
            // does not update BaseService.AuthAccessToken.
            var response = (url + $"refresh")
                .WithHeader("Content-Type", "application/json")
                .WithOAuthBearerToken(request.AccessToken)
                .WithTimeout(TimeSpan.FromSeconds(30))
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

    public ExecutionResult UpdateUserInfo(UpdateUserInfoSupportRequest request)
    {
        ExecutionResult excResult = new();
        excResult.Result = ExecutionResult.Status.Failed;
        try
        {
            var jsonData = EncryptionHelper.Encrypt(request);

            // Posts an UpdateUserInfoSupportRequest to update-user-info, in the same encrypted
            // form as every other admin call.
            var response = (url + $"update-user-info")
                .WithHeader("Content-Type", "application/json")
                .WithOAuthBearerToken(request.AccessToken)
                .WithTimeout(TimeSpan.FromSeconds(30))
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

    public ExecutionResult UserInformation(UserInformationRequest request)
    {
        ExecutionResult excResult = new();
        excResult.Result = ExecutionResult.Status.Failed;
        try
        {
            var jsonData = EncryptionHelper.Encrypt(request);

            // The endpoint segment is "me", giving host + "/api/admin/me". The request is still
            // posted encrypted rather than sent as a GET.
            var response = (url + $"me")
                .WithHeader("Content-Type", "application/json")
                .WithOAuthBearerToken(request.AccessToken)
                .WithTimeout(TimeSpan.FromSeconds(30))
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

}
