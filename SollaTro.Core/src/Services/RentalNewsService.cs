/*
 * Fetches rental news from the desktop API, either all active items or only the important ones.
 * Both methods encrypt their request and post it with the request's bearer token, a 30-second
 * timeout and its cancellation source. They return the decrypted reply string in Data, or keep
 * Result as Failed and store the exception in Data if anything throws.
 */
using Flurl.Http;
using SollaTro.Core.Common;
using SollaTro.Core.Constants.Requests;
using SollaTro.Core.Entity.Requests.RentalNews;
using SollaTro.Core.Helper;
using SollaTro.Core.Helper.Request;
using SollaTro.Core.Services.Interface;
using System;
using System.Net.Http;

namespace SollaTro.Core.Services
{
    public class RentalNewsService : BaseService, IRentalNewsService
    {
        /// <summary>
        /// Kept with a trailing slash, which both methods trim off before use.
        /// </summary>
        private string url = $"{talbeMexHost.AppDesktopApi}/api/v1/app/rental-news/";

        public ExecutionResult GetRentalNewsActive(GetRentalNewsActiveRequest request)
        {
            var result = new ExecutionResult();
            result.Result = ExecutionResult.Status.Failed;
            try
            {
                var strParam = EncryptionHelper.Encrypt(request);
                var authToken = request.AccessToken;
                // TrimEnd removes the slash, giving .../api/v1/app/rental-news as the exact
                // address.
                var response = url.TrimEnd('/')
                            .WithHeader("Content-Type", "application/json")
                            .WithOAuthBearerToken(authToken)
                            .WithTimeout(30)
                            .PostStringAsync(strParam, request.CancellationToken.Token, HttpCompletionOption.ResponseContentRead)
                            .ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                var decryptedResponse = EncryptionHelper.Decrypt(response);
                result.Data = decryptedResponse;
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

        public ExecutionResult GetImportantNews(GetImportantNewsRequest request)
        {
            var result = new ExecutionResult();
            result.Result = ExecutionResult.Status.Failed;
            try
            {
                var strParam = EncryptionHelper.Encrypt(request);
                var authToken = request.AccessToken;
                // Uses the same endpoint with a query string, giving
                // .../api/v1/app/rental-news?importantOnly=true. The filter travels in the URL,
                // not in the encrypted body.
                var response = (url.TrimEnd('/') + "?importantOnly=true")
                            .WithHeader("Content-Type", "application/json")
                            .WithOAuthBearerToken(authToken)
                            .WithTimeout(30)
                            .PostStringAsync(strParam, request.CancellationToken.Token, HttpCompletionOption.ResponseContentRead)
                            .ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                var decryptedResponse = EncryptionHelper.Decrypt(response);
                result.Data = decryptedResponse;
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
    }
}
