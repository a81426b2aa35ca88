/*
 * Sends each transaction request to the desktop API as an encrypted JSON POST and hands back the
 * decrypted reply inside an ExecutionResult. Every public method follows the same path: it
 * encrypts the whole request with EncryptionHelper and adds a JSON content header and the
 * request's bearer token. It then posts to a path under the shared url field and reads the reply
 * as an EncryptionEntity, which it decrypts to a string. The calls block until the reply arrives,
 * and the methods share no mutable state, so they can be called in any order. On any failure the
 * exception is logged and returned in Data instead of being thrown.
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
    public class TransactionService : BaseService, ITransactionService
    {
        /// <summary>
        /// Field initializers can only use static members, so talbeMexHost is resolved when the
        /// instance is constructed and the value is fixed for its lifetime. The trailing slash lets
        /// each method append a bare segment, e.g. "coupons" gives
        /// ".../api/v1/app/transaction/coupons".
        /// </summary>
        private readonly string url = $"{talbeMexHost.AppDesktopApi}/api/v1/app/transaction/";
        /// <summary>
        /// Posts to the base url itself, trailing slash included, with no extra path segment.
        /// </summary>
        public ExecutionResult TransactionRechargeHistoryView(TransactionRechargeHistoryViewRequest request)
        {
            ExecutionResult executionResult = new ExecutionResult();
            // Starting at Failed means every exit through a catch block reports failure; Success
            // is set only after decryption has returned.
            executionResult.Result = ExecutionResult.Status.Failed;
            try
            {
                // The entire request object is passed in, so whatever EncryptionHelper takes from
                // it becomes the POST body string.
                string data = EncryptionHelper.Encrypt(request);

                // The timeout is 30 seconds, and cancelling the source behind
                // request.CancellationToken aborts the call. GetAwaiter().GetResult() blocks the
                // calling thread until the reply is read, and it rethrows the original exception
                // rather than an AggregateException.
                var result = (url)
                    .WithHeader("Content-Type", "application/json")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithTimeout(30)
                     .PostStringAsync(data, cancellationToken: request.CancellationToken.Token).GetAwaiter().GetResult()
                    .ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                // Data receives the decrypted text as-is; any parsing of it into a typed object is
                // left to the caller.
                string resultData = EncryptionHelper.Decrypt(result);
               

                executionResult.Data = resultData;
                executionResult.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException ex)
            {
                // Data is an exception here rather than a string, so callers must check Result
                // before casting Data. By default Flurl throws this type for non-success status
                // codes and for timeouts.
                executionResult.Data = ex;
                LogException(ex);
            }
            catch (Exception ex)
            {
                // Covers failures outside the HTTP layer, such as errors raised by
                // EncryptionHelper or by JSON reading, and cancellation if it surfaces as another
                // exception type.
                executionResult.Data = ex;
                LogException(ex);
            }
            return executionResult;
        }
        /// <summary>
        /// Same flow as the recharge history call, aimed at the "coupons" segment.
        /// </summary>
        public ExecutionResult TransactionCouponHistoryView(TransactionCouponHistoryViewRequest request)
        {
            ExecutionResult executionResult = new ExecutionResult();
            executionResult.Result = ExecutionResult.Status.Failed;
            try
            {
                string data = EncryptionHelper.Encrypt(request);

                var result = (url + "coupons")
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
        public ExecutionResult DownloadInvoice(DownloadInvoiceRequest request)
        {
            ExecutionResult executionResult = new ExecutionResult();
            executionResult.Result = ExecutionResult.Status.Failed;
            try
            {
                string data = EncryptionHelper.Encrypt(request);

                // The Id is escaped as one path segment, so "A 1/2" becomes "A%201%2F2" and cannot
                // add path levels. A null Id gives a URL ending in "invoice/". The Id is also sent
                // inside the encrypted body along with the rest of the request.
                var result = (url + "invoice/" + Uri.EscapeDataString(request.Id ?? string.Empty))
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
        /// Posts to the "export" segment. The reply is returned as decrypted text like every other
        /// call here, with no file handling in this method.
        /// </summary>
        public ExecutionResult TransactionExportInvoice(TransactionExportInvoiceRequest request)
        {
            ExecutionResult executionResult = new ExecutionResult();
            executionResult.Result = ExecutionResult.Status.Failed;
            try
            {
                string data = EncryptionHelper.Encrypt(request);

                var result = (url + "export")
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
    }
}
