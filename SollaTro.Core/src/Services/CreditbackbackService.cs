/*
 * Reads and estimates creditback figures through the creditback route of the desktop app API. The
 * two read calls go through the private Get helper as plain GETs that carry only the bearer token.
 * The estimate and history calls encrypt one part of the request, POST it, and decrypt the
 * EncryptionEntity reply. Every call returns an ExecutionResult that is Success with decrypted
 * content in Data, or Failed with the logged exception in Data.
 */
using log4net;
using SollaTro.Core.Constants.Requests;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Requests.Creditback;
using SollaTro.Core.Services.Interface;
using Flurl.Http;
using Flurl.Http.Configuration;
using Newtonsoft.Json;
using SollaTro.Core.Common;
using SollaTro.Core.Helper.Request;

namespace SollaTro.Core.Services;

public class CreditbackbackService : BaseService, ICreditbackService
{
    protected ILog Log = LogManager.GetLogger(typeof(CreditbackbackService));
    private readonly string urlAppDesktop =$"{talbeMexHost.AppDesktopApi}/api/v1/app/creditback/";

    public CreditbackbackService()
    {
    }

    public ExecutionResult CreditbackDashboardHighlight(BaseRequest request)
    {
        return Get(request, "highlight");
    }

    public ExecutionResult GetTotalCreditbackAmount(BaseRequest request)
    {
        // An empty path makes the GET hit the creditback base route itself, since that route
        // already ends with a slash.
        return Get(request, "");
    }

    public ExecutionResult CreditbackEstimate(CreditbackEstimateRequest request)
    {
        var result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
        try
        {
            // Only Params is encrypted into the body; the access token travels in the
            // Authorization header instead.
            var encrypt = EncryptionHelper.Encrypt(request.Params);
            var encryptionDto = (urlAppDesktop + "estimate")
                .WithOAuthBearerToken(request.AccessToken)
                .WithHeader("Content-Type", "application/json")
                .WithTimeout(30)
                .PostStringAsync(encrypt, request.CancellationToken.Token)
                .ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();

            result.Data = EncryptionHelper.Decrypt(encryptionDto);
            result.Result = ExecutionResult.Status.Success;
        }
        catch (FlurlHttpException exception)
        {
            result.Data = exception;
            LogException(exception);
        }
        catch (Exception exception)
        {
            result.Data = exception;
            LogException(exception);
        }
        return result;
    }

    public ExecutionResult CreditbackHistoryView(CreditbackHistoryViewRequest request)
    {
        var result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
        try
        {
            // Only the Pagination part of the request is encrypted and sent, so no other request
            // fields reach the history endpoint in the body.
            var encrypt = EncryptionHelper.Encrypt(request.Pagination);
            var encryptionDto = (urlAppDesktop + "history")
                .WithOAuthBearerToken(request.AccessToken)
                .WithHeader("Content-Type", "application/json")
                .WithTimeout(30)
                .PostStringAsync(encrypt, request.CancellationToken.Token)
                .ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
            result.Data = EncryptionHelper.Decrypt(encryptionDto);
            result.Result = ExecutionResult.Status.Success;
        }
        catch (FlurlHttpException exception)
        {
            result.Data = exception;
            LogException(exception);
        }
        catch (Exception exception)
        {
            result.Data = exception;
            LogException(exception);
        }
        return result;
    }

    /// <summary>
    /// This is the shared GET for the read endpoints. The path is appended to the base route, so
    /// "highlight" gives .../creditback/highlight. No body and no cancellation token are sent, so
    /// the request cannot be cancelled through the request object and waits up to the 30-second
    /// timeout.
    /// </summary>
    private ExecutionResult Get(BaseRequest request, string path)
    {
        var result = new ExecutionResult { Result = ExecutionResult.Status.Failed };
        try
        {
            var encryptionDto = (urlAppDesktop + path)
                .WithOAuthBearerToken(request.AccessToken)
                .WithHeader("Content-Type", "application/json")
                .WithTimeout(30)
                .GetAsync()
                .ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();
      
            // Decryption failures are caught by the general catch below and reported the same way
            // as HTTP errors.
            result.Data = EncryptionHelper.Decrypt(encryptionDto);
            result.Result = ExecutionResult.Status.Success;
        }
        catch (FlurlHttpException exception)
        {
            result.Data = exception;
            LogException(exception);
        }
        catch (Exception exception)
        {
            result.Data = exception;
            LogException(exception);
        }
        return result;
    }
}
