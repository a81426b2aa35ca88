/*
 * Billing operations, each taking one request and returning ExecutionResult; BillingDashboardView
 * needs only the shared BaseRequest rather than a request type of its own.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;

namespace SollaTro.Core.Services.Interface;

public interface IBillingService
{
    ExecutionResult EditInfoExport(EditInfoExportRequest request);
    ExecutionResult BillingHistoryView(BillingHistoryViewRequest request);
    ExecutionResult BillingDashboardView(BaseRequest request);
    ExecutionResult DownloadInvoice(DownloadInvoiceRequest request);
}
