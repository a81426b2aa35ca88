/*
 * Wraps each snapshot operation as one synchronous, encrypted HTTP POST to the machine-snapshot
 * endpoint and reports the outcome as an ExecutionResult instead of throwing. Each method follows
 * the same sequence: start the result as Failed, encrypt the whole request object, post it with
 * the caller's bearer token and cancellation token, read an EncryptionEntity back as JSON, decrypt
 * it into Data and only then mark Success. The methods share no state except the base URL field,
 * so they can be called in any order. Failures leave Result as Failed, put the exception itself in
 * Data and pass it to the base class logger.
 */
using Flurl.Http;
using SollaTro.Core.Common;
using SollaTro.Core.Constants;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Helper.Request;
using SollaTro.Core.Services.Interface;
using System;
using System.Net.Http;

namespace SollaTro.Core.Services
{
    public class SnapshotService : BaseService, ISnapshotService
    {
        /// <summary>
        /// Built once per instance by the field initializer, so a later change to AppDesktopApi is
        /// not seen by an existing service. It ends with a slash so the methods can append a path
        /// segment directly, for example "…/machine-snapshot/" plus "restore".
        /// </summary>
        string urlAppDesktop = Constants.Requests.talbeMexHost.AppDesktopApi + "/api/v1/app/machine-snapshot/";

        /// <summary>
        /// Posts to the base URL followed by the machine id, so MachineId 42 targets
        /// "…/machine-snapshot/42". The encrypted request body is sent as well, not just the id in
        /// the path.
        /// </summary>
        public ExecutionResult GetSnapshotList(SnapshotListRequest request)
        {
            ExecutionResult executionResult = new ExecutionResult();
            // Starting as Failed means every exit through a catch block reports failure without
            // setting Result again; only a fully decrypted response reaches the Success
            // assignment.
            executionResult.Result = ExecutionResult.Status.Failed;
            try
            {
                // The entire request object is encrypted, including the token and cancellation
                // fields it carries; the server receives only this string as the body.
                string data = EncryptionHelper.Encrypt(request);
                // The call is read from the inside out: the URL is built, the header, bearer token
                // and 30-second timeout are attached, the string is posted, the JSON reply is
                // bound to EncryptionEntity, and GetAwaiter().GetResult() blocks until it arrives.
                // Blocking this way rethrows the original exception rather than an
                // AggregateException, which is what lets the typed catch below match. Decrypt runs
                // only on a reply that was received and parsed.
                var response = EncryptionHelper.Decrypt(
                    (string.Format(urlAppDesktop + $"{request.MachineId}"))
                    .WithHeader("Content-Type", "application/json")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithTimeout(30)
                    .PostStringAsync(data, request.CancellationToken.Token, HttpCompletionOption.ResponseContentRead)
                        .ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult());
                executionResult.Data = response;
                executionResult.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException ex)
            {
                executionResult.Data = ex;
                // Log The Error
                LogException(ex);
            }
            catch (Exception ex)
            {
                // Catches everything else, such as encryption, decryption or JSON errors and
                // cancellation through the request's token, and handles them exactly like HTTP
                // failures.
                executionResult.Data = ex;
                // Log The Error
                LogException(ex);

            }
            return executionResult;
        }

        /// <summary>
        /// Check cập nhật snapshot
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ExecutionResult CheckConditionalCreate(SnapshotCheckConditionalCreateRequest request)
        {
            ExecutionResult executionResult = new ExecutionResult();
            executionResult.Result = ExecutionResult.Status.Failed;
            try
            {
                string data = EncryptionHelper.Encrypt(request);
                // The path here is "conditional/" followed by the machine id, e.g.
                // "…/machine-snapshot/conditional/42".
                var response = EncryptionHelper.Decrypt(
                    (string.Format(urlAppDesktop + $"{"conditional"}/{request.MachineId}"))
                    .WithHeader("Content-Type", "application/json")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithTimeout(30)
                    .PostStringAsync(data, request.CancellationToken.Token, HttpCompletionOption.ResponseContentRead)
                        .ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult());
                executionResult.Data = response;
                executionResult.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException ex)
            {
                executionResult.Data = ex;
                // Log The Error
                LogException(ex);
            }
            catch (Exception ex)
            {
                executionResult.Data = ex;
                // Log The Error
                LogException(ex);

            }
            return executionResult;
        }

        public ExecutionResult CreateSnapshot(SnapshotCreateRequest request)
        {
            ExecutionResult executionResult = new ExecutionResult();
            executionResult.Result = ExecutionResult.Status.Failed;
            try
            {
                string data = EncryptionHelper.Encrypt(request);
                // Creation posts to the bare base URL, trailing slash included, with no id in the
                // path; the target machine can only reach the server inside the encrypted body.
                var response = EncryptionHelper.Decrypt(
                    (string.Format(urlAppDesktop))
                    .WithHeader("Content-Type", "application/json")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithTimeout(30)
                    .PostStringAsync(data, request.CancellationToken.Token, HttpCompletionOption.ResponseContentRead)
                        .ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult());
                executionResult.Data = response;
                executionResult.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException ex)
            {
                executionResult.Data = ex;
                // Log The Error
                LogException(ex);
            }
            catch (Exception ex)
            {
                executionResult.Data = ex;
                // Log The Error
                LogException(ex);

            }
            return executionResult;
        }

        public ExecutionResult UpdateSnapshot(SnapshotUpdateRequest request)
        {
            ExecutionResult executionResult = new ExecutionResult();
            executionResult.Result = ExecutionResult.Status.Failed;
            try
            {
                string data = EncryptionHelper.Encrypt(request);
                // Update has a fixed path "…/machine-snapshot/update"; which snapshot to change
                // must be carried in the encrypted body.
                var response = EncryptionHelper.Decrypt(
                    (string.Format(urlAppDesktop + $"update"))
                    .WithHeader("Content-Type", "application/json")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithTimeout(30)
                    .PostStringAsync(data, request.CancellationToken.Token, HttpCompletionOption.ResponseContentRead)
                        .ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult());

                
                // Data holds whatever Decrypt returned; this method does not inspect it, so an
                // error reported inside a successful reply still leaves Result as Success.
                executionResult.Data = response;
                executionResult.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException ex)
            {
                executionResult.Data = ex;
                // Log The Error
                LogException(ex);
            }
            catch (Exception ex)
            {
                executionResult.Data = ex;
                // Log The Error
                LogException(ex);

            }
            return executionResult;
        }

        public ExecutionResult RemoveSnapshot(SnapshotRemoveRequest request)
        {
            ExecutionResult executionResult = new ExecutionResult();
            executionResult.Result = ExecutionResult.Status.Failed;
            try
            {
                string data = EncryptionHelper.Encrypt(request);
                // Posts to "…/machine-snapshot/remove", again identifying the target only through
                // the encrypted body.
                var response = EncryptionHelper.Decrypt(
                    (string.Format(urlAppDesktop + $"remove"))
                    .WithHeader("Content-Type", "application/json")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithTimeout(30)
                    .PostStringAsync(data, request.CancellationToken.Token, HttpCompletionOption.ResponseContentRead)
                        .ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult());

                
                executionResult.Data = response;
                executionResult.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException ex)
            {
                executionResult.Data = ex;
                // Log The Error
                LogException(ex);
            }
            catch (Exception ex)
            {
                executionResult.Data = ex;
                // Log The Error
                LogException(ex);

            }
            return executionResult;
        }

        public ExecutionResult RestoreSnapshot(SnapshotRestoreRequest request)
        {
            ExecutionResult executionResult = new ExecutionResult();
            executionResult.Result = ExecutionResult.Status.Failed;
            try
            {
                string data = EncryptionHelper.Encrypt(request);
                // Posts to "…/machine-snapshot/restore"; the 30-second timeout applies here too,
                // so a slow restore call fails rather than waiting longer.
                var response = EncryptionHelper.Decrypt(
                    (string.Format(urlAppDesktop + $"restore"))
                    .WithHeader("Content-Type", "application/json")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithTimeout(30)
                    .PostStringAsync(data, request.CancellationToken.Token, HttpCompletionOption.ResponseContentRead)
                        .ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult());

               
                executionResult.Data = response;
                executionResult.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException ex)
            {
                executionResult.Data = ex;
                // Log The Error
                LogException(ex);
            }
            catch (Exception ex)
            {
                executionResult.Data = ex;
                // Log The Error
                LogException(ex);

            }
            // Reached on every path; Result tells the caller whether Data is the decrypted reply
            // or the exception.
            return executionResult;
        }
    }
}
