/*
 * Implements IBillingManager by passing each billing request to a BillingService built in the
 * constructor, after putting a new CancellationTokenSource on the request. The service's
 * ExecutionResult is returned untouched.
 */
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Services;
using SollaTro.Core.Services.Interface;

namespace SollaTro.Core.Business;

public class BillingManager : IBillingManager
{
    private readonly IBillingService billingService;

    public BillingManager()
    {
        billingService = new BillingService();
    }

    public ExecutionResult EditInfoExport(EditInfoExportRequest request)
    {
        // Replaces any CancellationToken the caller set, and throws on a null request before the
        // service runs.
        request.CancellationToken = new System.Threading.CancellationTokenSource();
        return billingService.EditInfoExport(request);
    }

    public ExecutionResult BillingHistoryView(BillingHistoryViewRequest request)
    {
        request.CancellationToken = new System.Threading.CancellationTokenSource();
        return billingService.BillingHistoryView(request);
    }

    /// <summary>
    /// The dashboard view needs no fields beyond BaseRequest.
    /// </summary>
    public ExecutionResult BillingDashboardView(BaseRequest request)
    {
        request.CancellationToken = new System.Threading.CancellationTokenSource();
        return billingService.BillingDashboardView(request);
    }

    public ExecutionResult DownloadInvoice(DownloadInvoiceRequest request)
    {
        request.CancellationToken = new System.Threading.CancellationTokenSource();
        return billingService.DownloadInvoice(request);
    }
}
