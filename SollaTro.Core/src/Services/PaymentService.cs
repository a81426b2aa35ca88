/*
 * Sends payment requests to the desktop API and returns the server's decrypted reply. Each public
 * method passes its request object to EncryptionHelper.Encrypt to get the body string. It posts
 * that string with the request's own bearer token and cancellation source, reads the reply as an
 * EncryptionEntity, and passes it to EncryptionHelper.Decrypt. The methods share only the url
 * prefix and the ExecutionResult pattern: Result starts as Failed and becomes Success only after
 * decryption returns, while any exception is logged and stored in Data. Every call blocks the
 * calling thread until the reply arrives or fails.
 */
using Flurl.Http;
using SollaTro.Core.Common;
using SollaTro.Core.Constants.Requests;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Helper;
using SollaTro.Core.Helper.Request;
using SollaTro.Core.Http;
using SollaTro.Core.Services.Interface;
using System;
using System.Net.Http;

namespace SollaTro.Core.Services
{
    /// <summary>
    /// LogException, used in every catch below, is inherited from BaseService because this class
    /// declares none of its own.
    /// </summary>
    public class PaymentService : BaseService, IPaymentService
    {
        /// <summary>
        /// Built once when the instance is constructed, so a later change to
        /// talbeMexHost.AppDesktopApi is not seen by an existing instance. It ends with a slash, so
        /// url + "export" gives .../api/v1/app/payment/export.
        /// </summary>
        private string url = $"{talbeMexHost.AppDesktopApi}/api/v1/app/payment/";

        /// <summary>
        /// On Success, Data holds the decrypted reply string from payment/export; on Failed, it
        /// holds the caught exception.
        /// </summary>
        public ExecutionResult EditInfoExport(EditInfoExportRequest request)
        {
            var result = new ExecutionResult();
            // Preset to Failed so that any throw inside the try keeps this value; only the last
            // statement of the try flips it.
            result.Result = ExecutionResult.Status.Failed;
            try
            {
                // The request object is passed to Encrypt as a whole, and the returned string
                // becomes the POST body.
                var strParam = EncryptionHelper.Encrypt(request);
                var authToken = request.AccessToken;
                // With the 30-second timeout, a timeout, a cancel through
                // request.CancellationToken, or a non-success status all surface as an exception
                // here. GetAwaiter().GetResult() blocks and rethrows the original exception rather
                // than an AggregateException.
                var response = (url + "export")
                            .WithHeader("Content-Type", "application/json")
                            .WithOAuthBearerToken(authToken)
                            .WithTimeout(30)
                            .PostStringAsync(strParam, request.CancellationToken.Token, HttpCompletionOption.ResponseContentRead)
                            .ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                // Decryption runs inside the try, so a reply that cannot be decrypted is also
                // logged and returned as Failed.
                var decryptedResponse = EncryptionHelper.Decrypt(response);
                result.Data = decryptedResponse;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException ex)
            {
                // Both handlers act the same way: Data gets the exception, it is logged, and
                // Result stays Failed.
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
        /// Same round trip as EditInfoExport, sent to payment/conditional.
        /// </summary>
        public ExecutionResult GetPaymentConditional(GetPaymentConditionalRequest request)
        {
            var result = new ExecutionResult();
            result.Result = ExecutionResult.Status.Failed;
            try
            {
                var strParam = EncryptionHelper.Encrypt(request);
                var authToken = request.AccessToken;
                var response = (url + "conditional")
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
        /// <summary>
        /// Posts to the prefix itself, .../api/v1/app/payment/, with no path suffix and without
        /// passing a completion option.
        /// </summary>
        public ExecutionResult CreatePayment(RechargeRequest request)
        {
            var result = new ExecutionResult();
            result.Result = ExecutionResult.Status.Failed;
            try
            {
                var strParam = EncryptionHelper.Encrypt(request);
                var authToken = request.AccessToken;
                var response = url
                            .WithHeader("Content-Type", "application/json")
                            .WithOAuthBearerToken(authToken)
                            .WithTimeout(30)
                            .PostStringAsync(strParam, request.CancellationToken.Token)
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
        /// <summary>
        /// Sent to payment/coupon. Result becomes Success once the reply decrypts, whatever the
        /// body says, so callers must read Data for the server's own verdict on the coupon.
        /// </summary>
        public ExecutionResult ApplyCoupon(ApplyCouponRequest request)
        {
            var result = new ExecutionResult();
            result.Result = ExecutionResult.Status.Failed;
            try
            {
                var strParam = EncryptionHelper.Encrypt(request);
                var authToken = request.AccessToken;
                var response = (url + "coupon")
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
        /// <summary>
        /// Unlike the other methods, this one builds its address on each call and allows 120
        /// seconds instead of 30.
        /// </summary>
        public ExecutionResult PromotionView(PromotionViewRequest request)
        {
            var result = new ExecutionResult();
            result.Result = ExecutionResult.Status.Failed;
            try
            {
                var strParam = EncryptionHelper.Encrypt(request);
                // This local url hides the field. It reads talbeMexHost.AppDesktopApi at call time
                // and targets payment/promotion-basic-view/4 under the same prefix.
                var url = $"{talbeMexHost.AppDesktopApi}/api/v1/app/payment/promotion-basic-view/4";
                var authToken = request.AccessToken;
                var response = url
                            .WithHeader("Content-Type", "application/json")
                            .WithOAuthBearerToken(authToken)
                            .WithTimeout(120)
                            .PostStringAsync(strParam, request.CancellationToken.Token)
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
        /// <summary>
        /// Posts to master/banners/4, which lies outside the payment prefix, so this method also
        /// builds a local address rather than extending the field.
        /// </summary>
        public ExecutionResult PromotionBannerView(PromotionBannerViewRequest request)
        {
            var result = new ExecutionResult();
            result.Result = ExecutionResult.Status.Failed;
            try
            {
                var strParam = EncryptionHelper.Encrypt(request);
                var url = $"{talbeMexHost.AppDesktopApi}/api/v1/app/master/banners/4";
                var authToken = request.AccessToken;
                var response = url
                            .WithHeader("Content-Type", "application/json")
                            .WithOAuthBearerToken(authToken)
                            .WithTimeout(30)
                            .PostStringAsync(strParam, request.CancellationToken.Token)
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
        /// <summary>
        /// Sent to payment/calculate. Any figures come back only inside the decrypted string in
        /// Data; nothing is parsed here.
        /// </summary>
        public ExecutionResult PaymentCalculate(PaymentCalculateRequest request)
        {
            var result = new ExecutionResult();
            result.Result = ExecutionResult.Status.Failed;
            try
            {
                var strParam = EncryptionHelper.Encrypt(request);
                var authToken = request.AccessToken;
                var response = (url + "calculate")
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
