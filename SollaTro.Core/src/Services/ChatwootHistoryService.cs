/*
 * Fetches chat history for a user from the desktop app API. Each call encrypts the whole request
 * object with EncryptionHelper, POSTs it as a JSON string under the chat route, and sends the
 * request's bearer token, a 30-second timeout and the request's cancellation token. It then
 * decrypts the EncryptionEntity reply. The calls block on the async Flurl chain, so callers get
 * back a finished ExecutionResult. Its Result is Success with the decrypted content in Data, or
 * Failed with the caught exception in Data after that exception has been logged.
 */
using Flurl.Http;
using SollaTro.Core.Common;
using SollaTro.Core.Constants.Requests;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Helper.Request;
using SollaTro.Core.Services.Interface;

namespace SollaTro.Core.Services;

public class ChatwootHistoryService : BaseService, IChatwootHistoryService
{
    /// <summary>
    /// The base route ends in a slash, so suffixes such as conversations append straight onto it.
    /// </summary>
    private readonly string url = $"{talbeMexHost.AppDesktopApi}/api/v1/app/chat/";

    public ExecutionResult GetListMessagesByUser(GetListMessageChatwootByUserRequest request)
    {
        var result = new ExecutionResult();
        // Result starts as Failed, so an exception at any step leaves it marked failed. Success is
        // set only after decryption has returned.
        result.Result = ExecutionResult.Status.Failed;
        try
        {
            var encrypt = EncryptionHelper.Encrypt(request);
            // GetAwaiter().GetResult() blocks the calling thread and rethrows the original
            // exception instead of an AggregateException, which lets the typed catch below match
            // Flurl errors.
            var encryptionEntity = url
                    .WithHeader("Content-Type", "application/json")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithTimeout(30)
                .PostStringAsync(encrypt, request.CancellationToken.Token)
                .ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();

            // Decryption runs outside the HTTP call, so a reply that cannot be decrypted goes to
            // the general catch rather than the Flurl one.
            var content = EncryptionHelper.Decrypt(encryptionEntity);
            result.Data = content;
            result.Result = ExecutionResult.Status.Success;
        }
        catch (FlurlHttpException exception)
        {
            // Flurl throws this for non-success status codes and timeouts. The exception object
            // itself is handed back to the caller through Data rather than rethrown.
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

    public ExecutionResult GetListConversationsByUser(GetListConversationChatwootByUserRequest request)
    {
        var result = new ExecutionResult();
        result.Result = ExecutionResult.Status.Failed;
        try
        {
            var encrypt = EncryptionHelper.Encrypt(request);
            var encryptionEntity = $"{url}conversations"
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

    public ExecutionResult GetChatConversationById(GetListMessageChatwootByConversationIdRequest request)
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
