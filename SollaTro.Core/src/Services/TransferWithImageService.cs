/*
 * Drives the transfer-with-image jobs and image mountings on the desktop API with a series of
 * encrypted POST calls, each returning an ExecutionResult. Every method encrypts the whole request
 * with EncryptionHelper and posts it with a JSON header, the request's bearer token and a
 * 30-second timeout. The target is a path segment appended to the shared url field. The reply is
 * read as an EncryptionEntity and decrypted to a string in Data, and Result is set to Success. Any
 * exception is logged and placed in Data with Result left at Failed. The methods keep no shared
 * mutable state, so there is no required call order on the client side.
 */
using System;
using System.Security.Cryptography;
using Flurl;
using Flurl.Util;
using Flurl.Http;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Common;
using SollaTro.Core.Constants.Requests;
using SollaTro.Core.Helper.Request;
using SollaTro.Core.Services.Interface;
using Newtonsoft.Json;
using System.Threading;

namespace SollaTro.Core.Services
{
    public class TransferWithImageService : BaseService, ITransferWithImageService
    {
        /// <summary>
        /// Built at construction from the static talbeMexHost value. The trailing slash means a
        /// segment such as "add-job-transfer-with-image" yields
        /// ".../api/v1/app/transfer-with-image/add-job-transfer-with-image".
        /// </summary>
        private readonly string url = $"{talbeMexHost.AppDesktopApi}/api/v1/app/transfer-with-image/";

        /// <summary>
        /// Posts the job request to "add-job-transfer-with-image". No local job record is kept, so
        /// the server's decrypted reply is the only result.
        /// </summary>
        public ExecutionResult AddJobTransferWithImage(AddJobTransferWithImageRequest request)
        {
            ExecutionResult executionResult = new ExecutionResult();
            // Pre-set to Failed so that an exception thrown at any later step, from encryption to
            // decryption, returns a failed result without extra code.
            executionResult.Result = ExecutionResult.Status.Failed;
            try
            {
                // The full request object is encrypted, so every field that EncryptionHelper takes
                // from the request travels in the body, not in the URL.
                string data = EncryptionHelper.Encrypt(request);

                // The call is synchronous: GetAwaiter().GetResult() blocks the calling thread for
                // up to the 30-second timeout. It can end early if the source behind
                // request.CancellationToken is cancelled, and in that case control reaches one of
                // the catch blocks below.
                var result = (url + "add-job-transfer-with-image")
                    .WithHeader("Content-Type", "application/json")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithTimeout(30)
                     .PostStringAsync(data, cancellationToken: request.CancellationToken.Token).GetAwaiter().GetResult()
                    .ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                // The decrypted reply is stored untouched; whether it reports success at the API
                // level is for the caller to read from the text, since Result only reflects
                // transport, encryption and decryption.
                string resultData = EncryptionHelper.Decrypt(result);


                executionResult.Data = resultData;
                executionResult.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException ex)
            {
                // Data holds the FlurlHttpException instead of a string. Code that reads Data must
                // branch on Result first, or a cast to string will fail.
                executionResult.Data = ex;
                LogException(ex);
            }
            catch (Exception ex)
            {
                // Catches everything else, such as EncryptionHelper or JSON deserialization
                // errors, with the same handling, so no exception ever escapes these methods.
                executionResult.Data = ex;
                LogException(ex);
            }
            return executionResult;
        }
        /// <summary>
        /// Same request shape and handling as adding a job, but posts to
        /// "retry-job-transfer-with-image".
        /// </summary>
        public ExecutionResult RetryJobTransferWithImage(RetryJobTransferWithImageRequest request)
        {
            ExecutionResult executionResult = new ExecutionResult();
            executionResult.Result = ExecutionResult.Status.Failed;
            try
            {
                string data = EncryptionHelper.Encrypt(request);

                var result = (url + "retry-job-transfer-with-image")
                    .WithHeader("Content-Type", "application/json")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithTimeout(30)
                     .PostStringAsync(data, cancellationToken: request.CancellationToken.Token).GetAwaiter().GetResult()
                    .ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string resultData = EncryptionHelper.Decrypt(result);


                executionResult.Data = resultData;
                executionResult.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException ex)
            {
                executionResult.Data = ex;
                LogException(ex);
            }
            catch (Exception ex)
            {
                executionResult.Data = ex;
                LogException(ex);
            }
            return executionResult;
        }

        /// <summary>
        /// Posts to "get-image-mounting-by-machine-id". The machine id is not placed in the URL, so
        /// it can only reach the server inside the encrypted body.
        /// </summary>
        public ExecutionResult GetImageMountingByMachineId(GetImageMountingByMachineIdRequest request)
        {
            ExecutionResult executionResult = new ExecutionResult();
            executionResult.Result = ExecutionResult.Status.Failed;
            try
            {
                string data = EncryptionHelper.Encrypt(request);

                // The segment string must match the server route exactly; a mismatch surfaces as a
                // FlurlHttpException from a non-success status, not as a compile error.
                var result = (url + "get-image-mounting-by-machine-id")
                    .WithHeader("Content-Type", "application/json")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithTimeout(30)
                     .PostStringAsync(data, cancellationToken: request.CancellationToken.Token).GetAwaiter().GetResult()
                    .ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string resultData = EncryptionHelper.Decrypt(result);


                executionResult.Data = resultData;
                executionResult.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException ex)
            {
                executionResult.Data = ex;
                LogException(ex);
            }
            catch (Exception ex)
            {
                executionResult.Data = ex;
                LogException(ex);
            }
            return executionResult;
        }

        /// <summary>
        /// Posts to "delete-image-mounting-by-machine-id". This method leaves no local state to
        /// clear, so a Success result means only that the reply was received and decrypted.
        /// </summary>
        public ExecutionResult DeleteImageMountingByMachineId(DeleteImageMountingByMachineIdRequest request)
        {
            ExecutionResult executionResult = new ExecutionResult();
            executionResult.Result = ExecutionResult.Status.Failed;
            try
            {
                string data = EncryptionHelper.Encrypt(request);

                var result = (url + "delete-image-mounting-by-machine-id")
                    .WithHeader("Content-Type", "application/json")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithTimeout(30)
                     .PostStringAsync(data, cancellationToken: request.CancellationToken.Token).GetAwaiter().GetResult()
                    .ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string resultData = EncryptionHelper.Decrypt(result);


                executionResult.Data = resultData;
                executionResult.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException ex)
            {
                executionResult.Data = ex;
                LogException(ex);
            }
            catch (Exception ex)
            {
                executionResult.Data = ex;
                LogException(ex);
            }
            return executionResult;
        }

        /// <summary>
        /// Takes a plain BaseRequest, so the body carries only the base fields, and the bearer
        /// token sets whose finished jobs are targeted.
        /// </summary>
        public ExecutionResult DeleteAllJobTransferDone(BaseRequest request)
        {
            ExecutionResult executionResult = new ExecutionResult();
            executionResult.Result = ExecutionResult.Status.Failed;
            try
            {
                string data = EncryptionHelper.Encrypt(request);

                // Posts to "delete-all-job-transfer-done"; nothing here filters or confirms the
                // jobs beforehand.
                var result = (url + "delete-all-job-transfer-done")
                    .WithHeader("Content-Type", "application/json")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithTimeout(30)
                     .PostStringAsync(data, cancellationToken: request.CancellationToken.Token).GetAwaiter().GetResult()
                    .ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string resultData = EncryptionHelper.Decrypt(result);


                executionResult.Data = resultData;
                executionResult.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException ex)
            {
                executionResult.Data = ex;
                LogException(ex);
            }
            catch (Exception ex)
            {
                executionResult.Data = ex;
                LogException(ex);
            }
            return executionResult;
        }
        /// <summary>
        /// Posts to "update-lastmodified-image-mounting-by-machine-id". Any timestamp it needs has
        /// to be a field of the request, since none is added here.
        /// </summary>
        public ExecutionResult UpdateLastModifiedImageMountingByMachineId(UpdateLastModifiedImageMountingByMachineIdRequest request)
        {
            ExecutionResult executionResult = new ExecutionResult();
            executionResult.Result = ExecutionResult.Status.Failed;
            try
            {
                string data = EncryptionHelper.Encrypt(request);

                var result = (url + "update-lastmodified-image-mounting-by-machine-id")
                    .WithHeader("Content-Type", "application/json")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithTimeout(30)
                     .PostStringAsync(data, cancellationToken: request.CancellationToken.Token).GetAwaiter().GetResult()
                    .ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string resultData = EncryptionHelper.Decrypt(result);


                executionResult.Data = resultData;
                executionResult.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException ex)
            {
                executionResult.Data = ex;
                LogException(ex);
            }
            catch (Exception ex)
            {
                executionResult.Data = ex;
                LogException(ex);
            }
            return executionResult;
        }
        /// <summary>
        /// Although the method name mentions a username, the path is "get-image-mounting-by-token",
        /// and only the encrypted request body and bearer token are sent.
        /// </summary>
        public ExecutionResult GetImageMountingByUsername(GetImageMountingByUsernameRequest request)
        {
            ExecutionResult executionResult = new ExecutionResult();
            executionResult.Result = ExecutionResult.Status.Failed;
            try
            {
                string data = EncryptionHelper.Encrypt(request);

                var result = (url + "get-image-mounting-by-token")
                    .WithHeader("Content-Type", "application/json")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithTimeout(30)
                     .PostStringAsync(data, cancellationToken: request.CancellationToken.Token).GetAwaiter().GetResult()
                    .ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string resultData = EncryptionHelper.Decrypt(result);


                executionResult.Data = resultData;
                executionResult.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException ex)
            {
                executionResult.Data = ex;
                LogException(ex);
            }
            catch (Exception ex)
            {
                executionResult.Data = ex;
                LogException(ex);
            }
            return executionResult;
        }

        /// <summary>
        /// Posts to "get-job-transfer-with-image-by-machine-id" with a
        /// GetJobTransferWithImageRequest. Its reply, like the others, comes back as decrypted text
        /// in Data.
        /// </summary>
        public ExecutionResult GetTransferWithImageJobByMachineId(GetJobTransferWithImageRequest request)
        {
            ExecutionResult executionResult = new ExecutionResult();
            executionResult.Result = ExecutionResult.Status.Failed;
            try
            {
                string data = EncryptionHelper.Encrypt(request);

                var result = (url + "get-job-transfer-with-image-by-machine-id")
                    .WithHeader("Content-Type", "application/json")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithTimeout(30)
                     .PostStringAsync(data, cancellationToken: request.CancellationToken.Token).GetAwaiter().GetResult()
                    .ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string resultData = EncryptionHelper.Decrypt(result);


                executionResult.Data = resultData;
                executionResult.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException ex)
            {
                executionResult.Data = ex;
                LogException(ex);
            }
            catch (Exception ex)
            {
                executionResult.Data = ex;
                LogException(ex);
            }
            return executionResult;
        }
        /// <summary>
        /// Uses a BaseRequest and the "get-job-transfer-with-image-by-token" path, so apart from
        /// the base fields in the body, the lookup rests on the bearer token from
        /// request.AccessToken.
        /// </summary>
        public ExecutionResult GetTransferWithImageJobByToken(BaseRequest request)
        {
            ExecutionResult executionResult = new ExecutionResult();
            executionResult.Result = ExecutionResult.Status.Failed;
            try
            {
                string data = EncryptionHelper.Encrypt(request);

                // Identical chain to the other calls. A change to the header, timeout or token
                // handling here has to be repeated in every method of this class and of the
                // transaction service to keep them consistent.
                var result = (url + "get-job-transfer-with-image-by-token")
                    .WithHeader("Content-Type", "application/json")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithTimeout(30)
                     .PostStringAsync(data, cancellationToken: request.CancellationToken.Token).GetAwaiter().GetResult()
                    .ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string resultData = EncryptionHelper.Decrypt(result);


                executionResult.Data = resultData;
                executionResult.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException ex)
            {
                executionResult.Data = ex;
                LogException(ex);
            }
            catch (Exception ex)
            {
                executionResult.Data = ex;
                LogException(ex);
            }
            // Returned on both the success and failure paths; callers always get an
            // ExecutionResult and never an exception.
            return executionResult;
        }
    }
}
