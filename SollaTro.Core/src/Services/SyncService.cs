/*
 * Wraps a set of remote sync endpoints as blocking calls that return an ExecutionResult. Each
 * method encrypts its request object, posts the ciphertext as a JSON string to a path under one
 * shared base address, decrypts the encrypted reply and returns the plaintext as Data. Every
 * method follows the same template: the result starts as Failed and becomes Success only after
 * decryption returns, while any exception is stored in Data and passed to the inherited
 * LogException. The methods share only the read-only url field, so they can be called in any
 * order.
 */
using Flurl.Http;
using SollaTro.Core.Common;
using SollaTro.Core.Constants;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Helper.Request;
using SollaTro.Core.Services.Interface;
using System;

namespace SollaTro.Core.Services
{
    public class SyncService : BaseService, ISyncService
    {
        /// <summary>
        /// Base address ending in a slash, so each endpoint appends a bare segment; for example url
        /// + "get-softwares-x-drive" becomes AppDesktopApi +
        /// "/api/v1/app/sync/get-softwares-x-drive". GetJobSync posts to this base itself, so the
        /// trailing slash is part of that target.
        /// </summary>
        private string url = Constants.Requests.talbeMexHost.AppDesktopApi + "/api/v1/app/sync/";

        /// <summary>
        /// Posts to the bare base path with no segment appended; otherwise the pipeline is the same
        /// as in the other methods.
        /// </summary>
        public ExecutionResult GetJobSync(GetJobSyncRequest request)
        {
            var result = new ExecutionResult();
            // Failed is set before the try so that every exit through a catch block reports
            // failure without setting it again.
            result.Result = ExecutionResult.Status.Failed;
            try
            {
                // The whole request object is handed to Encrypt, and its output is sent verbatim
                // as the request body.
                string encrypted = EncryptionHelper.Encrypt(request);
                // Content-Type is set by hand because PostStringAsync sends a raw string. The
                // bearer token and the cancellation source both come from the request.
                // WithTimeout(30) is in seconds, and with Flurl's defaults a timeout or a
                // non-success status throws a FlurlHttpException subtype. GetAwaiter().GetResult()
                // blocks the calling thread until the reply arrives and rethrows the original
                // exception rather than an AggregateException.
                EncryptionEntity requestResult = url
                        .WithHeader("Content-Type", "application/json")
                        .WithOAuthBearerToken(request.AccessToken)
                        .WithTimeout(30)
                        .PostStringAsync(encrypted, cancellationToken: request.CancellationToken.Token)
                        .ReceiveJson<EncryptionEntity>()
                        .GetAwaiter()
                        .GetResult();
                // Decrypt runs inside the try, so a reply that cannot be decrypted also ends in a
                // catch and leaves Result at Failed.
                string decrypted = EncryptionHelper.Decrypt(requestResult);
                // On success Data holds the decrypted string. Callers parse it themselves, because
                // no response type is applied here.
                result.Data = decrypted;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException ex)
            {
                // On failure Data holds the exception object instead of a string, so callers must
                // check Result before treating Data as text.
                result.Data = ex;
                LogException(ex);
            }
            catch (Exception ex)
            {
                // The general catch covers cancellation, encryption failures and anything else
                // thrown in the try. It records the same way as the Flurl branch, so the two
                // outcomes look alike to callers.
                result.Data = ex;
                LogException(ex);
            }
            // The method never throws to the caller; every outcome comes back in the returned
            // ExecutionResult.
            return result;
        }
        /// <summary>
        /// Same pipeline, posting to the "get-softwares-x-drive" segment.
        /// </summary>
        public ExecutionResult GetStorageX(GetStorageXRequest request)
        {
            var result = new ExecutionResult();
            result.Result = ExecutionResult.Status.Failed;
            try
            {
                string encrypted = EncryptionHelper.Encrypt(request);
                // The parentheses make the string concatenation run before the Flurl extension
                // methods, so the segment becomes part of the URL the chain is built on.
                EncryptionEntity requestResult = (url + "get-softwares-x-drive")
                    .WithHeader("Content-Type", "application/json")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithTimeout(30)
                    .PostStringAsync(encrypted, cancellationToken: request.CancellationToken.Token)
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();
                string decrypted = EncryptionHelper.Decrypt(requestResult);
                result.Data = decrypted;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }
        /// <summary>
        /// Same pipeline, posting to the "search-softwares-x-drive" segment with a
        /// SearchStorageXRequest.
        /// </summary>
        public ExecutionResult SearchStorageX(SearchStorageXRequest request)
        {
            var result = new ExecutionResult();
            result.Result = ExecutionResult.Status.Failed;
            try
            {
                string encrypted = EncryptionHelper.Encrypt(request);
                EncryptionEntity requestResult = (url + "search-softwares-x-drive")
                    .WithHeader("Content-Type", "application/json")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithTimeout(30)
                    .PostStringAsync(encrypted, cancellationToken: request.CancellationToken.Token)
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();
                string decrypted = EncryptionHelper.Decrypt(requestResult);
                result.Data = decrypted;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }
        /// <summary>
        /// Same pipeline, posting to the "update-gpuhubsync-history" segment.
        /// </summary>
        public ExecutionResult UpdateHistory(UpdateHistoryRequest request)
        {
            var result = new ExecutionResult();
            result.Result = ExecutionResult.Status.Failed;
            try
            {
                string encrypted = EncryptionHelper.Encrypt(request);
                EncryptionEntity requestResult = (url + "update-gpuhubsync-history")
                    .WithHeader("Content-Type", "application/json")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithTimeout(30)
                    .PostStringAsync(encrypted, cancellationToken: request.CancellationToken.Token)
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();
                string decrypted = EncryptionHelper.Decrypt(requestResult);
                result.Data = decrypted;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }
        /// <summary>
        /// Same pipeline, posting to the "update-status-gpuhubsync-history" segment. Success here
        /// only means the call and decryption completed; any status carried in the decrypted text
        /// is left to the caller.
        /// </summary>
        public ExecutionResult UpdateStatusHistory(UpdateStatusHistoryRequest request)
        {
            var result = new ExecutionResult();
            result.Result = ExecutionResult.Status.Failed;
            try
            {
                string encrypted = EncryptionHelper.Encrypt(request);
                EncryptionEntity requestResult = (url + "update-status-gpuhubsync-history")
                    .WithHeader("Content-Type", "application/json")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithTimeout(30)
                    .PostStringAsync(encrypted, cancellationToken: request.CancellationToken.Token)
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();
                string decrypted = EncryptionHelper.Decrypt(requestResult);
                result.Data = decrypted;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }
        /// <summary>
        /// Same pipeline, posting to the "update-size-gpuhubsync-history" segment.
        /// </summary>
        public ExecutionResult UpdateSizeHistory(UpdateSizeHistoryRequest request)
        {
            var result = new ExecutionResult();
            result.Result = ExecutionResult.Status.Failed;
            try
            {
                string encrypted = EncryptionHelper.Encrypt(request);
                EncryptionEntity requestResult = (url + "update-size-gpuhubsync-history")
                    .WithHeader("Content-Type", "application/json")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithTimeout(30)
                    .PostStringAsync(encrypted, cancellationToken: request.CancellationToken.Token)
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();
                string decrypted = EncryptionHelper.Decrypt(requestResult);
                result.Data = decrypted;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }
        /// <summary>
        /// Same pipeline, posting to the "update-storage-z" segment. The request type is
        /// UpdateStorageUsedRequest, not a type named after the method.
        /// </summary>
        public ExecutionResult UpdateStorageZ(UpdateStorageUsedRequest request)
        {
            var result = new ExecutionResult();
            result.Result = ExecutionResult.Status.Failed;
            try
            {
                string encrypted = EncryptionHelper.Encrypt(request);
                EncryptionEntity requestResult = (url + "update-storage-z")
                    .WithHeader("Content-Type", "application/json")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithTimeout(30)
                    .PostStringAsync(encrypted, cancellationToken: request.CancellationToken.Token)
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();
                string decrypted = EncryptionHelper.Decrypt(requestResult);
                result.Data = decrypted;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }
        /// <summary>
        /// Same pipeline, posting to the "add-detect-change-item" segment.
        /// </summary>
        public ExecutionResult AddDetectChangeItem(AddDetectChangeItemRequest request)
        {
            var result = new ExecutionResult();
            result.Result = ExecutionResult.Status.Failed;
            try
            {
                string encrypted = EncryptionHelper.Encrypt(request);
                EncryptionEntity requestResult = (url + "add-detect-change-item")
                    .WithHeader("Content-Type", "application/json")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithTimeout(30)
                    .PostStringAsync(encrypted, cancellationToken: request.CancellationToken.Token)
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();
                string decrypted = EncryptionHelper.Decrypt(requestResult);
                result.Data = decrypted;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }
        /// <summary>
        /// Same pipeline, posting to the "get-detect-change-item" segment, the read counterpart of
        /// the add call above.
        /// </summary>
        public ExecutionResult GetDetectChangeItem(GetDetectChangeItemRequest request)
        {
            var result = new ExecutionResult();
            result.Result = ExecutionResult.Status.Failed;
            try
            {
                string encrypted = EncryptionHelper.Encrypt(request);
                // As in every method here, AccessToken and CancellationToken are read from the
                // request, so each request type must expose both members.
                EncryptionEntity requestResult = (url + "get-detect-change-item")
                    .WithHeader("Content-Type", "application/json")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithTimeout(30)
                    .PostStringAsync(encrypted, cancellationToken: request.CancellationToken.Token)
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();
                string decrypted = EncryptionHelper.Decrypt(requestResult);
                result.Data = decrypted;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            // As in every method, the caller receives either Success with a decrypted string or
            // Failed with the caught exception.
            return result;
        }
    }
}
