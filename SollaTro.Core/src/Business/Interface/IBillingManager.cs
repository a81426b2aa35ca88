/*
 * Contract for billing history, billing dashboard and invoice download. Each call takes a request
 * and returns an ExecutionResult.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;

namespace SollaTro.Core.Business.Interface;

public interface IBillingManager
{
    ExecutionResult BillingHistoryView(BillingHistoryViewRequest request);
    ExecutionResult BillingDashboardView(BaseRequest request);
    ExecutionResult DownloadInvoice(DownloadInvoiceRequest request);
}
