/*
 * Calls the billing API under /api/v1/app/billing/ synchronously, sending each request encrypted
 * with the caller's access token as a bearer token and returning the decrypted reply. All four
 * methods follow one sequence: encrypt the request, post it with a 30-second timeout and the
 * request's cancellation token, read an EncryptionEntity, and decrypt it. Each returns an
 * ExecutionResult that starts as Failed and becomes Success only after decryption. Its Data holds
 * the decrypted value or, after logging, the exception that stopped the call.
 */
using Flurl.Http;
using SollaTro.Core.Common;
using SollaTro.Core.Constants;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Helper.Request;
using SollaTro.Core.Services.Interface;

namespace SollaTro.Core.Services;

public class BillingService : BaseService, IBillingService
{
    /// <summary>
    /// Ends with a slash so segments append directly; for example, "history" gives host +
    /// "/api/v1/app/billing/history".
    /// </summary>
    private string url = $"{Constants.Requests.talbeMexHost.AppDesktopApi}/api/v1/app/billing/";

    public ExecutionResult EditInfoExport(EditInfoExportRequest request)
    {
        ExecutionResult excResult = new();
        // Failed is the default so that an exception at any step before the Success assignment
        // leaves the result failed.
        excResult.Result = ExecutionResult.Status.Failed;
        try
        {
            var jsonData = EncryptionHelper.Encrypt(request);

            // Posts to export. GetAwaiter().GetResult() blocks until the reply is fully read and
            // rethrows the original exception, so the FlurlHttpException catch can match it.
            var response = (url + $"export")
                .WithHeader("Content-Type", "application/json")
                .WithOAuthBearerToken(request.AccessToken)
                .WithTimeout(TimeSpan.FromSeconds(30))
                .PostStringAsync(jsonData,
                    #pragma warning disable
                    request.CancellationToken.Token,
                    #pragma warning enable
                    HttpCompletionOption.ResponseContentRead)
                .ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();

            // If Decrypt throws, the catch below reports Failed even though the HTTP call
            // returned.
            var retval = EncryptionHelper.Decrypt(response);

            excResult.Data = retval;
            excResult.Result = ExecutionResult.Status.Success;
        }
        catch (FlurlHttpException ex)
        {
            // Timeouts and non-success statuses arrive as FlurlHttpException. Data then holds the
            // exception, so callers must check Result before using Data.
            excResult.Data = ex;
            LogException(ex);
        }
        catch (Exception ex)
        {
            excResult.Data = ex;
            LogException(ex);
        }

        return excResult;
    }

    public ExecutionResult BillingHistoryView(BillingHistoryViewRequest request)
    {
        ExecutionResult excResult = new();
        excResult.Result = ExecutionResult.Status.Failed;
        try
        {
            var jsonData = EncryptionHelper.Encrypt(request);

            // Posts to history with the same encryption, timeout and error handling as export.
            var response = (url + $"history")
                .WithHeader("Content-Type", "application/json")
                .WithOAuthBearerToken(request.AccessToken)
                .WithTimeout(TimeSpan.FromSeconds(30))
                .PostStringAsync(jsonData,
                    #pragma warning disable
                    request.CancellationToken.Token,
                    #pragma warning enable
                    HttpCompletionOption.ResponseContentRead)
                .ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();

            var retval = EncryptionHelper.Decrypt(response);

            excResult.Data = retval;
            excResult.Result = ExecutionResult.Status.Success;
        }
        catch (FlurlHttpException ex)
        {
            excResult.Data = ex;
            LogException(ex);
        }
        catch (Exception ex)
        {
            excResult.Data = ex;
            LogException(ex);
        }

        return excResult;
    }

    public ExecutionResult BillingDashboardView(BaseRequest request)
    {
        ExecutionResult excResult = new();
        excResult.Result = ExecutionResult.Status.Failed;
        try
        {
            var jsonData = EncryptionHelper.Encrypt(request);

            // Takes a plain BaseRequest, whose AccessToken and CancellationToken still have to be
            // set; posts to summary.
            var response = (url + $"summary")
                .WithHeader("Content-Type", "application/json")
                .WithOAuthBearerToken(request.AccessToken)
                .WithTimeout(TimeSpan.FromSeconds(30))
                .PostStringAsync(jsonData,
                    #pragma warning disable
                    request.CancellationToken.Token,
                    #pragma warning enable
                    HttpCompletionOption.ResponseContentRead)
                .ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();

            var retval = EncryptionHelper.Decrypt(response);

            excResult.Data = retval;
            excResult.Result = ExecutionResult.Status.Success;
        }
        catch (FlurlHttpException ex)
        {
            excResult.Data = ex;
            LogException(ex);
        }
        catch (Exception ex)
        {
            excResult.Data = ex;
            LogException(ex);
        }

        return excResult;
    }


    public ExecutionResult DownloadInvoice(DownloadInvoiceRequest request)
    {
        ExecutionResult excResult = new();
        excResult.Result = ExecutionResult.Status.Failed;
        try
        {
            var jsonData = EncryptionHelper.Encrypt(request);

            // The Id is URL-escaped into the path as well as sent inside the encrypted body. An Id
            // of "A/1 2" becomes "invoice/A%2F1%202", and a null Id becomes an empty segment, so
            // the post goes to "invoice/".
            var response = (url + "invoice/"+ Uri.EscapeDataString(request.Id??string.Empty))
                .WithHeader("Content-Type", "application/json")
                .WithOAuthBearerToken(request.AccessToken)
                .WithTimeout(TimeSpan.FromSeconds(30))
                .PostStringAsync(jsonData,
                    #pragma warning disable
                    request.CancellationToken.Token,
                    #pragma warning enable
                    HttpCompletionOption.ResponseContentRead)
                .ReceiveJson<EncryptionEntity>().GetAwaiter().GetResult();

            var retval = EncryptionHelper.Decrypt(response);

            excResult.Data = retval;
            excResult.Result = ExecutionResult.Status.Success;
        }
        catch (FlurlHttpException ex)
        {
            excResult.Data = ex;
            LogException(ex);
        }
        catch (Exception ex)
        {
            excResult.Data = ex;
            LogException(ex);
        }

        return excResult;
    }
}
