/*
 * Calls the app desktop API's notification endpoints to view notifications, remove one, mark one
 * read, or mark all read. Each method encrypts its request, posts it with the request's bearer
 * token and a 30-second timeout, blocks for the JSON reply, and decrypts it into the returned
 * string. The methods differ only in the suffix added to the shared `url`. Any failure leaves the
 * `ExecutionResult` as Failed, stores the exception in `Data`, and logs it through `BaseService`.
 */
using SollaTro.Core.Helper.Request;
using SollaTro.Core.Services.Interface;
using SollaTro.Core.Constants;
using SollaTro.Core.Entity.Requests;
using Flurl.Http;
using SollaTro.Core.Common;
using log4net;
using Newtonsoft.Json;
namespace SollaTro.Core.Services
{
    public class NotificationsService : BaseService, INotificationsService
    {
        /// <summary>
        /// Posts to the notifications base path itself, with its trailing slash, and returns
        /// whatever the server sends back once decrypted.
        /// </summary>
        public ExecutionResult NotificationsView(NotificationsViewRequest request)
        {
            // Failed is set first so that every early exception path returns a failed result
            // without needing to set it again.
            ExecutionResult result = new ExecutionResult();
            result.Result = ExecutionResult.Status.Failed;
            try
            {
                // Encrypting the request object, token fields included, produces the only body the
                // server receives.
                string encryptionBody = EncryptionHelper.Encrypt(request);
                // The caller's cancellation token and the 30-second timeout both end the wait
                // early, and whatever exception that raises is handled by the catch blocks below.
                var response = url
                    .WithHeader("Content-Type", "application/json")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithTimeout(30)
                    .PostStringAsync(
                        encryptionBody,
                        request.CancellationToken.Token
                    )
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();

                // The reply must deserialize into an `EncryptionEntity` before it reaches this
                // point. Decryption errors fall into the general catch.
                string data = EncryptionHelper.Decrypt(response);
                result.Data = data;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException httpException)
            {
                // On an HTTP failure `Data` holds the exception rather than a string, so callers
                // must check `Result` before reading `Data`.
                result.Data = httpException;
                LogException(httpException);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        public ExecutionResult NotificationsRemoveStatus(NotificationsRemoveStatusRequest request)
        {
            ExecutionResult result = new ExecutionResult();
            result.Result = ExecutionResult.Status.Failed;
            try
            {
                string encryptionBody = EncryptionHelper.Encrypt(request);
                // Same flow as `NotificationsView`, posted to "remove".
                var response = (url + "remove")
                    .WithHeader("Content-Type", "application/json")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithTimeout(30)
                    .PostStringAsync(
                        encryptionBody,
                        request.CancellationToken.Token
                    )
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();

                string data = EncryptionHelper.Decrypt(response);
                result.Data = data;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException httpException)
            {
                result.Data = httpException;
                LogException(httpException);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        public ExecutionResult NotificationsMarkStatus(NotificationsMarkStatusRequest request)
        {
            ExecutionResult result = new ExecutionResult();
            result.Result = ExecutionResult.Status.Failed;
            try
            {
                string encryptionBody = EncryptionHelper.Encrypt(request);
                // Same flow, posted to "read".
                var response = (url + "read")
                    .WithHeader("Content-Type", "application/json")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithTimeout(30)
                    .PostStringAsync(
                        encryptionBody,
                        request.CancellationToken.Token
                    )
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();

                string data = EncryptionHelper.Decrypt(response);
                result.Data = data;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException httpException)
            {
                result.Data = httpException;
                LogException(httpException);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        public ExecutionResult NotificationsMarkAllRead(NotificationsMarkAllReadRequest request)
        {
            ExecutionResult result = new ExecutionResult();
            result.Result = ExecutionResult.Status.Failed;
            try
            {
                string encryptionBody = EncryptionHelper.Encrypt(request);
                // Same flow, posted to "read-all".
                var response = (url + "read-all")
                    .WithHeader("Content-Type", "application/json")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithTimeout(30)
                    .PostStringAsync(
                        encryptionBody,
                        request.CancellationToken.Token
                    )
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();

                string data = EncryptionHelper.Decrypt(response);
                result.Data = data;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException httpException)
            {
                result.Data = httpException;
                LogException(httpException);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// The trailing slash lets suffixes be appended directly, for example "read-all" becomes
        /// ".../notifications/read-all".
        /// </summary>
        private string url = Constants.Requests.talbeMexHost.AppDesktopApi + "/api/v1/app/notifications/";
    }
}
