/*
 * Wraps the backend's desktop rental API in synchronous calls that return an ExecutionResult
 * instead of throwing. Most methods pass the whole request object to EncryptionHelper.Encrypt and
 * POST that string to one fixed route under urlAppDesktop. Each POST carries the caller's bearer
 * token, a 30-second timeout and the caller's cancellation token, and the decrypted
 * EncryptionEntity reply comes back as text in Data. DownloadRdpFile and IsDemoImageEnabled
 * instead send unencrypted GETs, and the remote-desktop routes embed MachineId (and, for
 * SignalWebRtcSession, SessionId). Each method starts from Failed and sets Success only after Data
 * is filled; on an exception it leaves Failed, stores the exception in Data and calls the
 * inherited LogException, except that SignalWebRtcSession stores the HTTP error text instead. The
 * class keeps no state between calls besides the base URL fixed when an instance is built.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Constants;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Helper.Request;
using SollaTro.Core.Services.Interface;
using Flurl.Http;
using log4net;
using System;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;

namespace SollaTro.Core.Services
{
    /// <summary>
    /// Implements IRentalService on top of BaseService, from which LogException comes. No method
    /// reads or writes any field besides urlAppDesktop, and each call builds its own Flurl request
    /// from a URL string, so calls on one instance do not affect each other through this class.
    /// </summary>
    public class RentalService : BaseService, IRentalService
    {
        /// <summary>
        /// Ends with a slash, so each method appends a bare route such as "boot". Routes must match
        /// the backend exactly. Several differ from their method names, for example
        /// RentalRequestCreate posts to "request". The base is read from Requests.talbeMexHost once,
        /// when each instance is created, so a later change to that host does not reach an existing
        /// service.
        /// </summary>
        private string urlAppDesktop = Constants.Requests.talbeMexHost.AppDesktopApi + "/api/v1/app/rental/";
        /// <summary>
        /// Needs no setup: the only field is filled by its initializer, which C# runs before this
        /// empty body.
        /// </summary>
        public RentalService() { }

        /// <summary>
        /// Template for the POST methods that follow: encrypt the request, post it to one route,
        /// decrypt the reply. With the route "resync-job-sync" the target is
        /// {AppDesktopApi}/api/v1/app/rental/resync-job-sync. The request type must expose
        /// AccessToken and CancellationToken, which each POST method reads besides passing the
        /// whole object to Encrypt.
        /// </summary>
        public ExecutionResult ResyncJobSync(ResyncJobSyncRequest request)
        {
            // Failed is the starting value so that any exit through a catch returns Failed without
            // touching Result again; only the last statement of the try changes it.
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                // The body sent is exactly the string Encrypt returns, under the JSON Content-Type
                // set below. If Encrypt throws, no HTTP call is made and one of the catches
                // records the exception.
                string jsonRequest = EncryptionHelper.Encrypt(request);
                // Flurl throws FlurlHttpException for a non-success status by default, so only a
                // 2xx reply reaches ReceiveJson, which parses the body as an EncryptionEntity.
                // WithTimeout(30) counts seconds. GetAwaiter().GetResult() blocks this thread
                // until the reply, the timeout or the cancellation, and rethrows the original
                // exception rather than an AggregateException, which lets the typed catch below
                // match it.
                EncryptionEntity jsonResult = (urlAppDesktop + "resync-job-sync").WithHeader("Content-Type", "application/json").WithOAuthBearerToken(request.AccessToken).WithTimeout(30).PostStringAsync(jsonRequest, request.CancellationToken.Token).ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                // Decrypt turns the reply back into text; Data keeps that text unparsed, so
                // callers deserialize it themselves.
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                // Set after Data so Success only comes with decrypted text; an exception in
                // Decrypt skips this line and leaves Failed.
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                // Data receives the exception object itself, not its message, so a caller must
                // check Result before treating Data as a string. This catch has to stay above the
                // general one: C# rejects a catch of a derived type placed after a catch of its
                // base type.
                result.Data = flurlEx;
                // The exception is not rethrown; the caller learns of the HTTP failure only
                // through the returned result.
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                // Catches everything else, such as failures in Encrypt or Decrypt or a null
                // request, and records it the same way as the Flurl branch.
                result.Data = ex;
                LogException(ex);
            }
            // The instance created at the top is returned on every path, with Result and Data set
            // as traced above.
            return result;
        }

        /// <summary>
        /// Same pipeline as ResyncJobSync, with the route "sync-now-job-sync" and its own request
        /// type. These method bodies are copies of one another, so a change to headers, timeout or
        /// error handling must be repeated in every method that should get it.
        /// </summary>
        public ExecutionResult SyncNowJobSync(SyncNowJobSyncRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                string jsonRequest = EncryptionHelper.Encrypt(request);
                EncryptionEntity jsonResult = (urlAppDesktop + "sync-now-job-sync").WithHeader("Content-Type", "application/json").WithOAuthBearerToken(request.AccessToken).WithTimeout(30).PostStringAsync(jsonRequest, request.CancellationToken.Token).ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                // Success here means only that the call returned a success status and its body
                // decrypted. An error the backend reports inside that body still leaves Result as
                // Success, so callers must inspect the decrypted text.
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Posts to "cancel-job-sync". The request's CancellationToken only stops this HTTP call on
        /// the client and is separate from the cancel action this route is posted for.
        /// </summary>
        public ExecutionResult CancelJobSync(CancelJobSyncRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                string jsonRequest = EncryptionHelper.Encrypt(request);
                // Cancelling the token while this call waits makes it throw, and one of the
                // catches below turns that into Failed.
                EncryptionEntity jsonResult = (urlAppDesktop + "cancel-job-sync").WithHeader("Content-Type", "application/json").WithOAuthBearerToken(request.AccessToken).WithTimeout(30).PostStringAsync(jsonRequest, request.CancellationToken.Token).ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Takes the shared BaseUserIdRequest rather than a dedicated type; only AccessToken,
        /// CancellationToken and whatever Encrypt serializes from it are used. Posts to
        /// "get-job-sync-list".
        /// </summary>
        public ExecutionResult GetJobSyncList(BaseUserIdRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                string jsonRequest = EncryptionHelper.Encrypt(request);
                EncryptionEntity jsonResult = (urlAppDesktop + "get-job-sync-list").WithHeader("Content-Type", "application/json").WithOAuthBearerToken(request.AccessToken).WithTimeout(30).PostStringAsync(jsonRequest, request.CancellationToken.Token).ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Posts to "sync-data". Like its neighbours it waits at most 30 seconds; a reply that
        /// takes longer ends as Failed with the timeout exception in Data, and nothing here
        /// retries.
        /// </summary>
        public ExecutionResult SyncData(SyncDataRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                string jsonRequest = EncryptionHelper.Encrypt(request);
                EncryptionEntity jsonResult = (urlAppDesktop + "sync-data").WithHeader("Content-Type", "application/json").WithOAuthBearerToken(request.AccessToken).WithTimeout(30).PostStringAsync(jsonRequest, request.CancellationToken.Token).ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Posts an UpdateMachineInfoRequest to "update-machine-info"; the decrypted reply comes
        /// back in Data as text, not as a parsed confirmation.
        /// </summary>
        public ExecutionResult UpdateMachineInfo(UpdateMachineInfoRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                string jsonRequest = EncryptionHelper.Encrypt(request);
                // The bearer token comes from the request object, not from the service, so one
                // service instance can serve calls made with different tokens.
                EncryptionEntity jsonResult = (urlAppDesktop + "update-machine-info").WithHeader("Content-Type", "application/json").WithOAuthBearerToken(request.AccessToken).WithTimeout(30).PostStringAsync(jsonRequest, request.CancellationToken.Token).ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Posts a GetServerListRequest to "get-server-list" and returns the decrypted reply
        /// unparsed.
        /// </summary>
        public ExecutionResult GetServerList(GetServerListRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                string jsonRequest = EncryptionHelper.Encrypt(request);
                // The route is a fixed string and nothing from the request enters the URL, so the
                // request reaches the backend only inside the encrypted body.
                EncryptionEntity jsonResult = (urlAppDesktop + "get-server-list").WithHeader("Content-Type", "application/json").WithOAuthBearerToken(request.AccessToken).WithTimeout(30).PostStringAsync(jsonRequest, request.CancellationToken.Token).ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Takes BaseMachineRequest, the same type ChangeServer and MachineDetails take. The three
        /// differ only in route ("stop-notify-machine", "change-server", "machine-details"), so
        /// calling the wrong one sends an identical body to a different endpoint.
        /// </summary>
        public ExecutionResult StopNotifyMachine(BaseMachineRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                string jsonRequest = EncryptionHelper.Encrypt(request);
                EncryptionEntity jsonResult = (urlAppDesktop + "stop-notify-machine").WithHeader("Content-Type", "application/json").WithOAuthBearerToken(request.AccessToken).WithTimeout(30).PostStringAsync(jsonRequest, request.CancellationToken.Token).ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Posts an UpdateVhdxPathRequest to "update-vhdx-path"; the result follows the same
        /// Failed-until-decrypted rule as the other POST methods.
        /// </summary>
        public ExecutionResult UpdateVhdxPath(UpdateVhdxPathRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                string jsonRequest = EncryptionHelper.Encrypt(request);
                EncryptionEntity jsonResult = (urlAppDesktop + "update-vhdx-path").WithHeader("Content-Type", "application/json").WithOAuthBearerToken(request.AccessToken).WithTimeout(30).PostStringAsync(jsonRequest, request.CancellationToken.Token).ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Posts an UpdateStorageImageRequest to "update-storage-image"; Data is the decrypted
        /// reply text on success and the exception object on failure.
        /// </summary>
        public ExecutionResult UpdateStorageImage(UpdateStorageImageRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                string jsonRequest = EncryptionHelper.Encrypt(request);
                EncryptionEntity jsonResult = (urlAppDesktop + "update-storage-image").WithHeader("Content-Type", "application/json").WithOAuthBearerToken(request.AccessToken).WithTimeout(30).PostStringAsync(jsonRequest, request.CancellationToken.Token).ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Posts a BaseMachineRequest to "change-server"; see StopNotifyMachine for the methods
        /// that send this same type.
        /// </summary>
        public ExecutionResult ChangeServer(BaseMachineRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                string jsonRequest = EncryptionHelper.Encrypt(request);
                EncryptionEntity jsonResult = (urlAppDesktop + "change-server").WithHeader("Content-Type", "application/json").WithOAuthBearerToken(request.AccessToken).WithTimeout(30).PostStringAsync(jsonRequest, request.CancellationToken.Token).ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// GetListCommand, GetCurrentStaffShift, GetSyncStatistic, GetCommandStatistic,
        /// GetListNasStorage and IsDemoImageEnabled all take the plain BaseRequest. Between them,
        /// only the route tells the calls apart; here it is "get-list-command".
        /// </summary>
        public ExecutionResult GetListCommand(BaseRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                string jsonRequest = EncryptionHelper.Encrypt(request);
                EncryptionEntity jsonResult = (urlAppDesktop + "get-list-command").WithHeader("Content-Type", "application/json").WithOAuthBearerToken(request.AccessToken).WithTimeout(30).PostStringAsync(jsonRequest, request.CancellationToken.Token).ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Posts to "get-current-staff-shift", that is
        /// {AppDesktopApi}/api/v1/app/rental/get-current-staff-shift.
        /// </summary>
        public ExecutionResult GetCurrentStaffShift(BaseRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                string jsonRequest = EncryptionHelper.Encrypt(request);
                EncryptionEntity jsonResult = (urlAppDesktop + "get-current-staff-shift").WithHeader("Content-Type", "application/json").WithOAuthBearerToken(request.AccessToken).WithTimeout(30).PostStringAsync(jsonRequest, request.CancellationToken.Token).ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Posts to "get-sync-statistic"; GetCommandStatistic below sends the same BaseRequest body
        /// and differs only in the route.
        /// </summary>
        public ExecutionResult GetSyncStatistic(BaseRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                string jsonRequest = EncryptionHelper.Encrypt(request);
                EncryptionEntity jsonResult = (urlAppDesktop + "get-sync-statistic").WithHeader("Content-Type", "application/json").WithOAuthBearerToken(request.AccessToken).WithTimeout(30).PostStringAsync(jsonRequest, request.CancellationToken.Token).ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Posts to "get-command-statistic" with the same BaseRequest body as GetSyncStatistic.
        /// </summary>
        public ExecutionResult GetCommandStatistic(BaseRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                string jsonRequest = EncryptionHelper.Encrypt(request);
                EncryptionEntity jsonResult = (urlAppDesktop + "get-command-statistic").WithHeader("Content-Type", "application/json").WithOAuthBearerToken(request.AccessToken).WithTimeout(30).PostStringAsync(jsonRequest, request.CancellationToken.Token).ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Posts to "check-user-or-machine". If the backend answers a negative check with a success
        /// status, Result is still Success and the outcome lives only in the decrypted text.
        /// </summary>
        public ExecutionResult CheckUserOrMachine(CheckUserOrMachineRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                string jsonRequest = EncryptionHelper.Encrypt(request);
                EncryptionEntity jsonResult = (urlAppDesktop + "check-user-or-machine").WithHeader("Content-Type", "application/json").WithOAuthBearerToken(request.AccessToken).WithTimeout(30).PostStringAsync(jsonRequest, request.CancellationToken.Token).ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Posts a BaseRequest body to "get-list-nas-storage"; the decrypted reply is returned
        /// unparsed.
        /// </summary>
        public ExecutionResult GetListNasStorage(BaseRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                string jsonRequest = EncryptionHelper.Encrypt(request);
                EncryptionEntity jsonResult = (urlAppDesktop + "get-list-nas-storage").WithHeader("Content-Type", "application/json").WithOAuthBearerToken(request.AccessToken).WithTimeout(30).PostStringAsync(jsonRequest, request.CancellationToken.Token).ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Posts to "machine-details" with a BaseMachineRequest, the same body type as
        /// StopNotifyMachine and ChangeServer.
        /// </summary>
        public ExecutionResult MachineDetails(BaseMachineRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                string jsonRequest = EncryptionHelper.Encrypt(request);
                EncryptionEntity jsonResult = (urlAppDesktop + "machine-details").WithHeader("Content-Type", "application/json").WithOAuthBearerToken(request.AccessToken).WithTimeout(30).PostStringAsync(jsonRequest, request.CancellationToken.Token).ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Posts a RentalRequestCreateRequest to {AppDesktopApi}/api/v1/app/rental/request. Calling
        /// it twice posts twice; this method does nothing to detect a duplicate request.
        /// </summary>
        public ExecutionResult RentalRequestCreate(RentalRequestCreateRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                string jsonRequest = EncryptionHelper.Encrypt(request);
                EncryptionEntity jsonResult = (urlAppDesktop + "request").WithHeader("Content-Type", "application/json").WithOAuthBearerToken(request.AccessToken).WithTimeout(30).PostStringAsync(jsonRequest, request.CancellationToken.Token).ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Posts to "software-licenses" (plural), while TurnOnOffLicense below posts to "license"
        /// (singular).
        /// </summary>
        public ExecutionResult SoftwareLicenseView(SoftwareLicenseViewRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                string jsonRequest = EncryptionHelper.Encrypt(request);
                EncryptionEntity jsonResult = (urlAppDesktop + "software-licenses").WithHeader("Content-Type", "application/json").WithOAuthBearerToken(request.AccessToken).WithTimeout(30).PostStringAsync(jsonRequest, request.CancellationToken.Token).ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Posts a TurnOnOffLicenseRequest to "license"; the route has no path parameters, so
        /// everything the backend needs travels in the encrypted body.
        /// </summary>
        public ExecutionResult TurnOnOffLicense(TurnOnOffLicenseRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                string jsonRequest = EncryptionHelper.Encrypt(request);
                EncryptionEntity jsonResult = (urlAppDesktop + "license").WithHeader("Content-Type", "application/json").WithOAuthBearerToken(request.AccessToken).WithTimeout(30).PostStringAsync(jsonRequest, request.CancellationToken.Token).ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Fetches bytes from remote-desktop/{MachineId}/{gateway} with a plain GET: no Encrypt, no
        /// Content-Type header and no Decrypt, unlike the POST methods. The raw bytes are wrapped
        /// into a JSON string, so Data still holds text on success.
        /// </summary>
        public ExecutionResult DownloadRdpFile(DownloadRdpFileRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                // A null, empty or whitespace GatewayId falls back to "VIETNAM"; any other value
                // is trimmed first. For example "  " becomes "VIETNAM" and " HN 1 " becomes "HN
                // 1".
                string gatewayId = string.IsNullOrWhiteSpace(request.GatewayId) ? "VIETNAM" : request.GatewayId.Trim();
                // The {"remote-desktop"} hole just inserts that literal. Only the gateway is
                // escaped: with MachineId 42 and gateway "HN 1" the path ends
                // remote-desktop/42/HN%201, while MachineId goes in through its string form
                // unchanged. GetBytesAsync returns the whole response body as a byte array.
                byte[] rdpFile = $"{urlAppDesktop}{"remote-desktop"}/{request.MachineId}/{Uri.EscapeDataString(gatewayId)}"
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithTimeout(30)
                    .GetBytesAsync(request.CancellationToken.Token).GetAwaiter().GetResult();
                // Newtonsoft writes the byte array as a Base64 string, so Data becomes JSON text
                // whose Data field holds that Base64 and whose Result field holds the Success
                // value; a 3-byte body, for instance, yields a 4-character Base64 value.
                result.Data = Newtonsoft.Json.JsonConvert.SerializeObject(new
                {
                    Result = ExecutionResult.Status.Success,
                    Data = rdpFile
                });
                // Reached only after the GET and the serialization succeed; a failed GET leaves
                // Failed with an exception in Data, not the JSON wrapper.
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Posts a MasterListViewRequest to "masters" and returns the decrypted reply text.
        /// </summary>
        public ExecutionResult MasterListView(MasterListViewRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                string jsonRequest = EncryptionHelper.Encrypt(request);
                EncryptionEntity jsonResult = (urlAppDesktop + "masters").WithHeader("Content-Type", "application/json").WithOAuthBearerToken(request.AccessToken).WithTimeout(30).PostStringAsync(jsonRequest, request.CancellationToken.Token).ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Posts to "remote-gateways"; the reply text is returned as is, and nothing here feeds it
        /// into DownloadRdpFile's gateway choice.
        /// </summary>
        public ExecutionResult RemoteGatewayView(RemoteGatewayViewRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                string jsonRequest = EncryptionHelper.Encrypt(request);
                EncryptionEntity jsonResult = (urlAppDesktop + "remote-gateways").WithHeader("Content-Type", "application/json").WithOAuthBearerToken(request.AccessToken).WithTimeout(30).PostStringAsync(jsonRequest, request.CancellationToken.Token).ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Posts an OperatingSystemViewRequest to "operating-systems".
        /// </summary>
        public ExecutionResult OperatingSystemView(OperatingSystemViewRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                string jsonRequest = EncryptionHelper.Encrypt(request);
                EncryptionEntity jsonResult = (urlAppDesktop + "operating-systems").WithHeader("Content-Type", "application/json").WithOAuthBearerToken(request.AccessToken).WithTimeout(30).PostStringAsync(jsonRequest, request.CancellationToken.Token).ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Posts a MachineListViewRequest to "machines"; MachineId-based calls such as
        /// GetRemoteDesktopInfo build their own paths instead.
        /// </summary>
        public ExecutionResult MachineListView(MachineListViewRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                string jsonRequest = EncryptionHelper.Encrypt(request);
                EncryptionEntity jsonResult = (urlAppDesktop + "machines").WithHeader("Content-Type", "application/json").WithOAuthBearerToken(request.AccessToken).WithTimeout(30).PostStringAsync(jsonRequest, request.CancellationToken.Token).ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Posts a ServicePackageRequest to "packages"; ChangePackageMachine posts a different
        /// request type to "change-package".
        /// </summary>
        public ExecutionResult ServicePackageView(ServicePackageRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                string jsonRequest = EncryptionHelper.Encrypt(request);
                EncryptionEntity jsonResult = (urlAppDesktop + "packages").WithHeader("Content-Type", "application/json").WithOAuthBearerToken(request.AccessToken).WithTimeout(30).PostStringAsync(jsonRequest, request.CancellationToken.Token).ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Posts a GetImageSizeRequest to "get-image-size" and returns the decrypted reply
        /// unparsed.
        /// </summary>
        public ExecutionResult GetImageSize(GetImageSizeRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                string jsonRequest = EncryptionHelper.Encrypt(request);
                EncryptionEntity jsonResult = (urlAppDesktop + "get-image-size").WithHeader("Content-Type", "application/json").WithOAuthBearerToken(request.AccessToken).WithTimeout(30).PostStringAsync(jsonRequest, request.CancellationToken.Token).ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Posts a CommandShutdownListViewRequest to "shutdown-command-list-view", a different
        /// route from ShutdownMachine's "shutdown".
        /// </summary>
        public ExecutionResult GetListCommandShutdown(CommandShutdownListViewRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                string jsonRequest = EncryptionHelper.Encrypt(request);
                EncryptionEntity jsonResult = (urlAppDesktop + "shutdown-command-list-view").WithHeader("Content-Type", "application/json").WithOAuthBearerToken(request.AccessToken).WithTimeout(30).PostStringAsync(jsonRequest, request.CancellationToken.Token).ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Posts to "create-image". The 30-second timeout covers the whole wait for the reply; if
        /// it expires, Data holds the timeout exception and Result stays Failed.
        /// </summary>
        public ExecutionResult CreateImage(CreateImageRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                string jsonRequest = EncryptionHelper.Encrypt(request);
                EncryptionEntity jsonResult = (urlAppDesktop + "create-image").WithHeader("Content-Type", "application/json").WithOAuthBearerToken(request.AccessToken).WithTimeout(30).PostStringAsync(jsonRequest, request.CancellationToken.Token).ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Posts a BootMachineRequest to "boot".
        /// </summary>
        public ExecutionResult BootMachine(BootMachineRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                string jsonRequest = EncryptionHelper.Encrypt(request);
                EncryptionEntity jsonResult = (urlAppDesktop + "boot").WithHeader("Content-Type", "application/json").WithOAuthBearerToken(request.AccessToken).WithTimeout(30).PostStringAsync(jsonRequest, request.CancellationToken.Token).ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Posts a ShutdownMachineRequest to "shutdown".
        /// </summary>
        public ExecutionResult ShutdownMachine(ShutdownMachineRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                string jsonRequest = EncryptionHelper.Encrypt(request);
                EncryptionEntity jsonResult = (urlAppDesktop + "shutdown").WithHeader("Content-Type", "application/json").WithOAuthBearerToken(request.AccessToken).WithTimeout(30).PostStringAsync(jsonRequest, request.CancellationToken.Token).ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Posts the encrypted request to remote-desktop/{MachineId}, the common prefix of
        /// DownloadRdpFile's GET and the two WebRTC routes. MachineId is read from the request for
        /// the path and is also passed to Encrypt with the rest of the object.
        /// </summary>
        public ExecutionResult GetRemoteDesktopInfo(GetRemoteDesktopInfoRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                string jsonRequest = EncryptionHelper.Encrypt(request);
                EncryptionEntity jsonResult = ($"{urlAppDesktop}{"remote-desktop"}/{request.MachineId}").WithHeader("Content-Type", "application/json").WithOAuthBearerToken(request.AccessToken).WithTimeout(30).PostStringAsync(jsonRequest, request.CancellationToken.Token).ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Posts to remote-desktop/{MachineId}/webrtc; SignalWebRtcSession extends this path with a
        /// SessionId segment. Errors are handled like the other POST methods, with the exception
        /// object in Data.
        /// </summary>
        public ExecutionResult CreateWebRtcSession(CreateWebRtcSessionRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                string jsonRequest = EncryptionHelper.Encrypt(request);
                EncryptionEntity jsonResult = ($"{urlAppDesktop}{"remote-desktop"}/{request.MachineId}/webrtc")
                    .WithHeader("Content-Type", "application/json")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithTimeout(30)
                    .PostStringAsync(jsonRequest, request.CancellationToken.Token)
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Posts to remote-desktop/{MachineId}/webrtc/{SessionId}. Its HTTP-error branch differs
        /// from every other method: Data gets the server's response text or the exception message
        /// rather than the exception, and the failure is logged twice, once with the request's
        /// MachineId and Kind.
        /// </summary>
        public ExecutionResult SignalWebRtcSession(SignalWebRtcSessionRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                string jsonRequest = EncryptionHelper.Encrypt(request);
                EncryptionEntity jsonResult = ($"{urlAppDesktop}{"remote-desktop"}/{request.MachineId}/webrtc/{request.SessionId}")
                    .WithHeader("Content-Type", "application/json")
                    .WithOAuthBearerToken(request.AccessToken)
                    .WithTimeout(30)
                    .PostStringAsync(jsonRequest, request.CancellationToken.Token)
                    .ReceiveJson<EncryptionEntity>()
                    .GetAwaiter()
                    .GetResult();
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                // Reads the body of the failed response synchronously. An exception thrown here is
                // outside the try, so the general catch below does not handle it.
                string responseBody = flurlEx.GetResponseStringAsync().GetAwaiter().GetResult();
                // Data becomes a string here: the body when it has visible text, otherwise the
                // exception message. For a failed reply with body "busy", Data is "busy"; for a
                // body of "   ", it is flurlEx.Message. Callers therefore cannot tell this failure
                // from success by Data's type and must read Result.
                result.Data = string.IsNullOrWhiteSpace(responseBody) ? flurlEx.Message : responseBody;
                // Logs at Error level through a log4net logger named after the declaring type. It
                // uses ??, so only a null body is replaced by the message; a whitespace body is
                // logged as blank even though Data took the message.
                LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType)
                    .Error($"WebRTC signal HTTP {flurlEx.StatusCode} machine={request.MachineId} kind={request.Kind} body={responseBody ?? flurlEx.Message}");
                // The base LogException then logs the same exception again, without the request
                // details.
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Posts a SchedulerMachineRequest to "scheduler".
        /// </summary>
        public ExecutionResult SchedulerMachine(SchedulerMachineRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                string jsonRequest = EncryptionHelper.Encrypt(request);
                EncryptionEntity jsonResult = (urlAppDesktop + "scheduler").WithHeader("Content-Type", "application/json").WithOAuthBearerToken(request.AccessToken).WithTimeout(30).PostStringAsync(jsonRequest, request.CancellationToken.Token).ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Posts a SettingsMachineRequest to "settings".
        /// </summary>
        public ExecutionResult SettingsMachine(SettingsMachineRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                string jsonRequest = EncryptionHelper.Encrypt(request);
                EncryptionEntity jsonResult = (urlAppDesktop + "settings").WithHeader("Content-Type", "application/json").WithOAuthBearerToken(request.AccessToken).WithTimeout(30).PostStringAsync(jsonRequest, request.CancellationToken.Token).ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Posts a RemoveMachineRequest to "remove". A timeout or dropped connection leaves Result
        /// Failed without showing whether the backend acted on the call.
        /// </summary>
        public ExecutionResult RemoveMachine(RemoveMachineRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                string jsonRequest = EncryptionHelper.Encrypt(request);
                EncryptionEntity jsonResult = (urlAppDesktop + "remove").WithHeader("Content-Type", "application/json").WithOAuthBearerToken(request.AccessToken).WithTimeout(30).PostStringAsync(jsonRequest, request.CancellationToken.Token).ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Posts a ChangeServicePackageRequest to "change-package".
        /// </summary>
        public ExecutionResult ChangePackageMachine(ChangeServicePackageRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                string jsonRequest = EncryptionHelper.Encrypt(request);
                EncryptionEntity jsonResult = (urlAppDesktop + "change-package").WithHeader("Content-Type", "application/json").WithOAuthBearerToken(request.AccessToken).WithTimeout(30).PostStringAsync(jsonRequest, request.CancellationToken.Token).ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Posts a CloneMachineRequest to "clone".
        /// </summary>
        public ExecutionResult CloneMachine(CloneMachineRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                string jsonRequest = EncryptionHelper.Encrypt(request);
                EncryptionEntity jsonResult = (urlAppDesktop + "clone").WithHeader("Content-Type", "application/json").WithOAuthBearerToken(request.AccessToken).WithTimeout(30).PostStringAsync(jsonRequest, request.CancellationToken.Token).ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Posts a ResetMachineRequest to "reset", a separate route from RestartMachine's
        /// "restart".
        /// </summary>
        public ExecutionResult ResetMachine(ResetMachineRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                string jsonRequest = EncryptionHelper.Encrypt(request);
                EncryptionEntity jsonResult = (urlAppDesktop + "reset").WithHeader("Content-Type", "application/json").WithOAuthBearerToken(request.AccessToken).WithTimeout(30).PostStringAsync(jsonRequest, request.CancellationToken.Token).ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// Posts a RestartMachineRequest to "restart".
        /// </summary>
        public ExecutionResult RestartMachine(RestartMachineRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                string jsonRequest = EncryptionHelper.Encrypt(request);
                EncryptionEntity jsonResult = (urlAppDesktop + "restart").WithHeader("Content-Type", "application/json").WithOAuthBearerToken(request.AccessToken).WithTimeout(30).PostStringAsync(jsonRequest, request.CancellationToken.Token).ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
                string jsonDecrypt = EncryptionHelper.Decrypt(jsonResult);
                result.Data = jsonDecrypt;
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
            }
            catch (Exception ex)
            {
                result.Data = ex;
                LogException(ex);
            }
            return result;
        }

        /// <summary>
        /// GETs "demo-image" without Encrypt or Decrypt; the reply body is itself an
        /// ExecutionResult in JSON, from which only Data is kept.
        /// </summary>
        public ExecutionResult IsDemoImageEnabled(BaseRequest request)
        {
            ExecutionResult result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
            try
            {
                // GetJsonAsync parses the reply straight into an ExecutionResult with Flurl's
                // serializer, unlike the POST methods, which parse an EncryptionEntity and decrypt
                // it.
                ExecutionResult jsonResult = (urlAppDesktop + "demo-image").WithHeader("Content-Type", "application/json").WithOAuthBearerToken(request.AccessToken).WithTimeout(30).GetJsonAsync<ExecutionResult>(request.CancellationToken.Token).GetAwaiter().GetResult();
                // Only the reply's Data is copied; its Result is never read, so a reply that says
                // Failed still yields Success here. A reply body of JSON null leaves jsonResult
                // null, and reading Data throws into the general catch.
                result.Data = jsonResult.Data;
                // Success means the GET succeeded and the reply parsed; what Data holds then
                // depends on how the serializer maps the reply's Data field.
                result.Result = ExecutionResult.Status.Success;
            }
            catch (FlurlHttpException flurlEx)
            {
                result.Data = flurlEx;
                LogException(flurlEx);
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
