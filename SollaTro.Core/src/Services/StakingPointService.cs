/*
 * Sends staking requests for the logged-in user to the staking endpoint, each as a blocking,
 * encrypted HTTP POST whose outcome comes back as an ExecutionResult rather than an exception. The
 * methods differ only in the request type and the path segment appended to the shared base URL:
 * campaigns, time, policy, transactions, stake, unstake and balance. Each one starts with Result
 * set to Failed, encrypts the full request, posts it with the request's bearer token and
 * cancellation token and a 30-second timeout, then decrypts the returned EncryptionEntity into
 * Data before setting Success. They keep no state between calls, so the order of calls is free as
 * far as this class is concerned.
 */
using Flurl.Http;
using SollaTro.Core.Common;
using SollaTro.Core.Constants;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Requests.StakingPoint;
using SollaTro.Core.Helper.Request;
using SollaTro.Core.Services.Interface;
using System;
using System.Net.Http;

namespace SollaTro.Core.Services
{
    public class StakingPointService : BaseService, IStakingPointService
    {
        /// <summary>
        /// Computed once per instance; the trailing slash is needed because each method appends its
        /// segment with no separator, e.g. "…/api/v1/app/staking/" plus "campaigns".
        /// </summary>
        string url = Constants.Requests.talbeMexHost.AppDesktopApi + "/api/v1/app/staking/";

        /// <summary>
        /// Danh sách các campaign đang tồn tại
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ExecutionResult GetActiveCampaign(BaseRequest request)
        {
            // The Failed default is the result every catch block relies on; Success is set only
            // after a reply has been received and decrypted.
            ExecutionResult executionResult = new ExecutionResult();
            executionResult.Result = ExecutionResult.Status.Failed;
            try
            {
                // Even the plain BaseRequest is encrypted and sent as the body, so the server gets
                // the same encrypted envelope on every staking path.
                string data = EncryptionHelper.Encrypt(request);
                // Builds "…/staking/campaigns", attaches a JSON content type and the bearer token,
                // posts the encrypted string and waits synchronously for the JSON reply, which is
                // bound to EncryptionEntity and then decrypted.
                var response = EncryptionHelper.Decrypt(
                    (string.Format(url +"campaigns"))
                    .WithHeader("Content-Type", "application/json")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithTimeout(30)
                    .PostStringAsync(data, request.CancellationToken.Token, HttpCompletionOption.ResponseContentRead)
                        .ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult());
                // Data receives the decrypted value unchanged; the caller interprets it, because
                // no status inside the reply is checked here.
                executionResult.Data = response;
                executionResult.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException ex)
            {
                // Under Flurl's defaults, HTTP error statuses and timeouts arrive as
                // FlurlHttpException; GetAwaiter().GetResult() rethrows it unwrapped, so this
                // block can match it. Data becomes the exception so the caller can inspect it
                // after seeing Failed.
                executionResult.Data = ex;
                // Log The Error
                LogException(ex);
            }
            catch (Exception ex)
            {
                // Any other error, including encryption, decryption or JSON problems and
                // cancellation through the request's token, gets the same treatment as an HTTP
                // failure.
                executionResult.Data = ex;
                // Log The Error
                LogException(ex);

            }
            return executionResult;
        }

        /// <summary>
        /// Danh sách thời gian có thể stake
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ExecutionResult GetActiveTime(GetActiveTimeRequest request)
        {
            ExecutionResult executionResult = new ExecutionResult();
            executionResult.Result = ExecutionResult.Status.Failed;
            try
            {
                string data = EncryptionHelper.Encrypt(request);
                // Path segment "time", giving "…/staking/time"; the request type differs, but the
                // sending steps are the same as above.
                var response = EncryptionHelper.Decrypt(
                    (string.Format(url + "time"))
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

        /// <summary>
        /// Danh sách các chính sách thưởng Stake LIFI
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ExecutionResult GetActivePolicy(GetActivePolicyRequest request)
        {
            ExecutionResult executionResult = new ExecutionResult();
            executionResult.Result = ExecutionResult.Status.Failed;
            try
            {
                string data = EncryptionHelper.Encrypt(request);
                // Targets "…/staking/policy" with an encrypted GetActivePolicyRequest.
                var response = EncryptionHelper.Decrypt(
                    (string.Format(url + "policy"))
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

        /// <summary>
        /// Get lịch sử stake của user đang login
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ExecutionResult GetTransactionOfUser(GetTransactionOfUserRequest request)
        {
            ExecutionResult executionResult = new ExecutionResult();
            executionResult.Result = ExecutionResult.Status.Failed;
            try
            {
                string data = EncryptionHelper.Encrypt(request);
                // Targets "…/staking/transactions"; the user is identified by the bearer token,
                // and any filters can travel only in the encrypted body.
                var response = EncryptionHelper.Decrypt(
                    (string.Format(url + "transactions"))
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

        /// <summary>
        /// Stake một lượng LIFI vào machine cụ thể
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ExecutionResult StakeTransaction(StakeTransactionRequest request)
        {
            ExecutionResult executionResult = new ExecutionResult();
            executionResult.Result = ExecutionResult.Status.Failed;
            try
            {
                string data = EncryptionHelper.Encrypt(request);
                // Targets "…/staking/stake". Because the call blocks for up to 30 seconds, a
                // timeout reports Failed even if the server later completes the stake, so callers
                // should not assume that nothing happened on the server.
                var response = EncryptionHelper.Decrypt(
                    (string.Format(url + "stake"))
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

        /// <summary>
        /// Unstake một bản ghi
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ExecutionResult UnstakeTransaction(UnstakeTransactionRequest request)
        {
            ExecutionResult executionResult = new ExecutionResult();
            executionResult.Result = ExecutionResult.Status.Failed;
            try
            {
                string data = EncryptionHelper.Encrypt(request);
                // Targets "…/staking/unstake"; the record to unstake is identified only within the
                // encrypted body.
                var response = EncryptionHelper.Decrypt(
                    (string.Format(url + "unstake"))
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

        /// <summary>
        /// Tổng số tiền LIFI của user đang login được stake đang active (gồm LIFI)
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ExecutionResult GetBalanceStake(GetBalanceStakeRequest request)
        {
            ExecutionResult executionResult = new ExecutionResult();
            executionResult.Result = ExecutionResult.Status.Failed;
            try
            {
                string data = EncryptionHelper.Encrypt(request);
                // Targets "…/staking/balance" for the logged-in user's active staked total.
                var response = EncryptionHelper.Decrypt(
                    (string.Format(url + "balance"))
                    .WithHeader("Content-Type", "application/json")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithTimeout(30)
                    .PostStringAsync(data, request.CancellationToken.Token, HttpCompletionOption.ResponseContentRead)
                        .ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult());
                // Success is set only after Decrypt has returned, so a reply that cannot be
                // decrypted ends up in the general catch as Failed.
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
            // The caller always gets a result object, never an exception; Result decides whether
            // Data is a decrypted reply or the caught exception.
            return executionResult;
        }
    }
}
