/*
 * Fetches promotion, banner, popup, voucher and survey data from the desktop API's promotion
 * endpoints, and submits voucher redemptions and showcase entries. Read methods send a GET through
 * ReadDataToken, which takes the data or Data member of the JSON reply. ReadMappedArray then runs
 * a V2DesktopPayloadMapper function over that token, and the result is converted to DTOs. Write
 * methods encrypt their payload, post it with AuthAccessToken, decrypt the reply and take the
 * server's own result from it. Each method starts as Failed, logs any exception and stores it in
 * Data.
 */
using Flurl.Http;
using SollaTro.Core.Common;
using SollaTro.Core.Constants.Requests;
using SollaTro.Core.Dto.Promotion;
using SollaTro.Core.Entity.Requests.Promotion;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Helper;
using SollaTro.Core.Helper.Request;
using SollaTro.Core.Http;
using SollaTro.Core.Services.Interface;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace SollaTro.Core.Services
{
    public class PromotionService : BaseService, IPromotionService
    {
        /// <summary>
        /// Ends with a slash, so each call appends its endpoint; for example, active-promotions/4
        /// gives .../api/v1/app/promotion/active-promotions/4.
        /// </summary>
        private string urlAppDesktop = $"{talbeMexHost.AppDesktopApi}/api/v1/app/promotion/";
        public PromotionService() : base() { }

        /// <summary>
        /// Login banners are fetched without a bearer token, unlike the promotion and voucher
        /// lists.
        /// </summary>
        public ExecutionResult GetActiveLoginBanners()
        {
            var result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                var data = ReadMappedArray($"{urlAppDesktop}active-login-banners/4", V2DesktopPayloadMapper.MapPromotionInfos);
                // If the mapper returns null, this ToObject call throws a NullReferenceException,
                // which lands in the catch and leaves Result Failed.
                result.Data = data.ToObject<List<PromotionInfoDto>>();
                result.Result = ExecutionResult.Status.Success;
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Reads the data token directly and maps it as a single object rather than a list, also
        /// without a bearer token.
        /// </summary>
        public ExecutionResult GetActivePromotionPopup()
        {
            var result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                var data = V2DesktopPayloadMapper.MapPromotionPopup(ReadDataToken($"{urlAppDesktop}active-promotion-popup/4"));
                // Because of the null-conditional, a null mapped token gives Success with Data
                // null, whereas the list methods fail on a null token.
                result.Data = data?.ToObject<PromotionPopupImageInfo>();
                result.Result = ExecutionResult.Status.Success;
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        public ExecutionResult GetActivePromotions()
        {
            var result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                // Passing true adds the bearer token from AuthAccessToken to the GET.
                var data = ReadMappedArray($"{urlAppDesktop}active-promotions/4", V2DesktopPayloadMapper.MapPromotionInfos, true);
                result.Data = data.ToObject<List<PromotionInfoDto>>();
                result.Result = ExecutionResult.Status.Success;
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Available and owned vouchers share the MapVouchers mapper and the DTO list type; only
        /// the endpoint differs.
        /// </summary>
        public ExecutionResult GetAvailableCouponVoucher()
        {
            var result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                var data = ReadMappedArray($"{urlAppDesktop}available-vouchers/4", V2DesktopPayloadMapper.MapVouchers, true);
                result.Data = data.ToObject<List<CouponVoucherItemDto>>();
                result.Result = ExecutionResult.Status.Success;
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        public ExecutionResult GetMyCouponVoucher()
        {
            var result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                var data = ReadMappedArray($"{urlAppDesktop}my-vouchers/4", V2DesktopPayloadMapper.MapVouchers, true);
                result.Data = data.ToObject<List<CouponVoucherItemDto>>();
                result.Result = ExecutionResult.Status.Success;
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        public ExecutionResult GetSurveyQuestion(int refId)
        {
            var result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                // refId becomes the last path segment; for example, refId 12 gives
                // .../survey-questions/4/12.
                var data = ReadMappedArray($"{urlAppDesktop}survey-questions/4/{refId}", V2DesktopPayloadMapper.MapSurveys, true);
                result.Data = data.ToObject<List<CouponVoucherSurveyDto>>();
                result.Result = ExecutionResult.Status.Success;
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Sends only the voucher Code. It takes the token from AuthAccessToken and cancellation
        /// from ct rather than from a request object.
        /// </summary>
        public ExecutionResult RedeemBuyVoucher(CouponVoucherItemDto voucher, CancellationToken ct)
        {
            var result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                var req_str = EncryptionHelper.Encrypt(new { voucher.Code });
                var req_token = AuthAccessToken;
                var client = (urlAppDesktop + "redeem-voucher")
                            .WithHeader("Content-Type", "application/json")
                            .WithOAuthBearerToken(req_token)
                            .WithTimeout(30);

                var response = client.PostStringAsync(req_str, ct).ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                var res_str = EncryptionHelper.Decrypt(response);
                // The decrypted reply is parsed as a JSON object. A Result of 0 counts as success,
                // and Data carries that same true or false.
                var d = JObject.Parse(res_str);

                result.Data = d.Value<int>("Result") == 0;
                result.Message = d.Value<string>("Message");
                result.Result = d.Value<int>("Result") == 0 ? ExecutionResult.Status.Success : ExecutionResult.Status.Failed;
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Uploads a showcase entry as multipart form data: the encrypted payload as a string part,
        /// plus the files its concrete request type carries.
        /// </summary>
        public ExecutionResult SubmitCouponShowcase(CouponVoucherRequestBase payload, CancellationToken ct)
        {
            var result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                // Part names depend on the request type. ShowcaseContributionRequest adds
                // WorkspaceScreenshot and FinalRender; ShowcaseYourAnimationRequest adds
                // WorkspaceScreenshot and VideoAnimation; any other type sends the payload alone.
                var filesFileInfo = new Dictionary<string, FileInfo>();
                if (payload is ShowcaseContributionRequest showcaseContribution)
                {
                    filesFileInfo.Add("WorkspaceScreenshot", showcaseContribution.WorkspaceScreenshotFileInfo);
                    filesFileInfo.Add("FinalRender", showcaseContribution.FinalRenderFileInfo);
                }
                if (payload is ShowcaseYourAnimationRequest showcaseYourAnimation)
                {
                    filesFileInfo.Add("WorkspaceScreenshot", showcaseYourAnimation.WorkspaceScreenshotFileInfo);
                    filesFileInfo.Add("VideoAnimation", showcaseYourAnimation.VideoAnimationFileInfo);
                }

                var requestData = EncryptionHelper.Encrypt(payload);
                // No Content-Type header is set here because the multipart body supplies its own.
                var response = (urlAppDesktop + "showcase")
                            .WithOAuthBearerToken(AuthAccessToken)
                            .WithTimeout(30)
                            .PostMultipartAsync(mp =>
                            {
                                mp.AddString("payload", requestData);
                                foreach (var kvp in filesFileInfo)
                                {
                                    // A null FileInfo is skipped, so no part is sent for it;
                                    // present files are added by their full path.
                                    if (kvp.Value != null)
                                    {
                                        mp.AddFile(kvp.Key, kvp.Value.FullName);
                                    }
                                }
                            }, ct)
                            .ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();

                // Result, Data and Message are copied from the server's envelope, so Success here
                // means the server reported success, not merely that the call completed.
                var resEnvelope = JsonConvert.DeserializeObject<BaseDataResponse<bool?>>(EncryptionHelper.Decrypt(response));
                result.Data = resEnvelope.Data;
                result.Message = resEnvelope.Message;
                result.Result = resEnvelope.Result;
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }
        /// <summary>
        /// Applies map to whatever ReadDataToken returns, which is null when the reply holds
        /// neither data nor Data.
        /// </summary>
        private static JToken ReadMappedArray(string url, Func<JToken, JToken> map, bool withAuth = false)
        {
            return map(ReadDataToken(url, withAuth));
        }

        /// <summary>
        /// Sends a GET with a 30-second timeout, adding the bearer token only when withAuth is
        /// true. .Result blocks and wraps failures in an AggregateException, which the callers'
        /// catch blocks still handle.
        /// </summary>
        private static JToken ReadDataToken(string url, bool withAuth = false)
        {
            var client = url.WithHeader("Content-Type", "application/json").WithTimeout(30);
            if (withAuth)
                client = client.WithOAuthBearerToken(AuthAccessToken);

            var obj = client.GetAsync().ReceiveJson<JObject>().Result;
            // Prefers lower-case data and falls back to Data only when that key is absent. A data
            // key holding JSON null yields a null-valued token, so no fallback happens in that
            // case.
            return obj?["data"] ?? obj?["Data"];
        }

        /// <summary>
        /// log4net logger named after PromotionService.
        /// </summary>
        protected log4net.ILog _logger = log4net.LogManager.GetLogger(typeof(PromotionService));
    }
}
