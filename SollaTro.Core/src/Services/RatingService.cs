/*
 * Submits a rating to the desktop API's app/rating endpoint. The request is encrypted and posted
 * with its own bearer token and a 30-second timeout. The decrypted reply string comes back in Data
 * with Success, or the exception comes back with Failed.
 */
using Flurl.Http;
using SollaTro.Core.Common;
using SollaTro.Core.Constants.Requests;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Helper;
using SollaTro.Core.Helper.Request;
using SollaTro.Core.Services.Interface;
using System;

namespace SollaTro.Core.Services
{
    public class RatingService : BaseService, IRatingService
    {
        /// <summary>
        /// Has no trailing slash, because the base itself is the endpoint.
        /// </summary>
        private string urlAppDesktop = $"{talbeMexHost.AppDesktopApi}/api/v1/app/rating";
        public ExecutionResult RatingSubmit(RatingSubmitRequest request)
        {
            var result = new ExecutionResult();
            result.Result = ExecutionResult.Status.Failed;
            try
            {
                var authToken = request.AccessToken;
                var strParam = EncryptionHelper.Encrypt(request);

                var response = urlAppDesktop
                    .WithHeader("Content-Type", "application/json")
                    .WithOAuthBearerToken(authToken)
                    .WithTimeout(30)
                    .PostStringAsync(strParam, request.CancellationToken.Token)
                    .ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();

                var decryptedResponse = EncryptionHelper.Decrypt(response);
                result.Data = decryptedResponse;
                // Success means only that the reply decrypted; the string in Data is not examined
                // here.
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
