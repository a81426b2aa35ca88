/*
 * Wraps the app desktop API's fixed-rental endpoints, one public method per endpoint, and every
 * method runs the same steps: encrypt the request object, post it with the request's bearer token,
 * read an `EncryptionEntity` from the JSON reply, then decrypt it to a string. The only difference
 * between methods is the path suffix appended to the shared `url` field. Each call blocks the
 * calling thread until the reply arrives or fails. Callers get an `ExecutionResult` whose `Data`
 * holds the decrypted string on success or the caught exception on failure. Logging is left to
 * `LogException` from `BaseService`.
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
    /// <summary>
    /// Holds no per-call state besides the read-only-in-practice `url`, so one instance can serve
    /// several calls as long as `url` is not changed between them.
    /// </summary>
    public class FixedRentalService : BaseService, IFixedRentalService
    {
        /// <summary>
        /// Posts to the base fixed-rental path itself, trailing slash included, with no suffix,
        /// unlike the other methods which append a segment.
        /// </summary>
        public ExecutionResult FixedRentalCreate(FixedRentalCreateRequest request)
        {
            // The result starts as Failed and only moves to Success after decryption returns, so
            // any exception thrown earlier leaves it Failed.
            ExecutionResult result = new ExecutionResult();
            result.Result = ExecutionResult.Status.Failed;
            try
            {
                // The body sent is the encrypted form of the whole request object, so the server
                // never receives the request as plain JSON.
                string encryptionBody = EncryptionHelper.Encrypt(request);
                // `WithTimeout(30)` is in seconds, and the token from the request's
                // `CancellationToken` lets the caller abort. `GetAwaiter().GetResult()` blocks and
                // rethrows the original exception rather than an `AggregateException`, so the
                // catch blocks below see it directly.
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

                // A reply that parses as JSON but cannot be decrypted throws here and ends in the
                // general catch, leaving Result as Failed.
                string data = EncryptionHelper.Decrypt(response);
                result.Data = data;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException httpException)
            {
                // HTTP errors, including non-success status codes that Flurl turns into
                // exceptions, are stored as the exception object itself. Callers must therefore
                // check `Result` before treating `Data` as a string.
                result.Data = httpException;
                LogException(httpException);
            }
            catch (Exception ex)
            {
                // Any other failure, such as encryption, JSON parsing or decryption, is handled
                // the same way as an HTTP error: it is stored in `Data` and logged.
                result.Data = ex;
                LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Same flow as `FixedRentalCreate`, posted to "create-image" under the base path.
        /// </summary>
        public ExecutionResult FixedRentalCreateImage(FixedRentalCreateImageRequest request)
        {
            ExecutionResult result = new ExecutionResult();
            result.Result = ExecutionResult.Status.Failed;
            try
            {
                string encryptionBody = EncryptionHelper.Encrypt(request);
                var response = (url + "create-image")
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
        /// Same flow, posted to "deactivate".
        /// </summary>
        public ExecutionResult FixedRentalDeactivate(FixedRentalDeactivateRequest request)
        {
            ExecutionResult result = new ExecutionResult();
            result.Result = ExecutionResult.Status.Failed;
            try
            {
                string encryptionBody = EncryptionHelper.Encrypt(request);
                var response = (url + "deactivate")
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
        /// Same flow, posted to "renewal".
        /// </summary>
        public ExecutionResult FixedRentalRenewal(FixedRentalRenewalRequest request)
        {
            ExecutionResult result = new ExecutionResult();
            result.Result = ExecutionResult.Status.Failed;
            try
            {
                string encryptionBody = EncryptionHelper.Encrypt(request);
                var response = (url + "renewal")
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
        /// Same flow, posted to "renewal-machine".
        /// </summary>
        public ExecutionResult FixedRentalRenewalMachine(FixedRentalRenewalMachineRequest request)
        {
            ExecutionResult result = new ExecutionResult();
            result.Result = ExecutionResult.Status.Failed;
            try
            {
                string encryptionBody = EncryptionHelper.Encrypt(request);
                var response = (url + "renewal-machine")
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
        /// Same flow, posted to "settings".
        /// </summary>
        public ExecutionResult FixedRentalSettings(FixedRentalSettingsRequest request)
        {
            ExecutionResult result = new ExecutionResult();
            result.Result = ExecutionResult.Status.Failed;
            try
            {
                string encryptionBody = EncryptionHelper.Encrypt(request);
                var response = (url + "settings")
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
        /// The base ends with a slash so that suffixes join directly, for example "renewal" becomes
        /// ".../fixed-rental/renewal". Instance field initializers run before any method can be
        /// called, so declaring this last does not matter.
        /// </summary>
        private string url = Constants.Requests.talbeMexHost.AppDesktopApi + "/api/v1/app/fixed-rental/";
    }
}
