/*
 * Creditback queries: the dashboard highlight and the total amount take only BaseRequest, while
 * the history view and the estimate each have their own request type.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Requests.Creditback;

namespace SollaTro.Core.Services.Interface;

public interface ICreditbackService
{
    ExecutionResult CreditbackDashboardHighlight(BaseRequest request);
    ExecutionResult CreditbackHistoryView(CreditbackHistoryViewRequest request);
    ExecutionResult CreditbackEstimate(CreditbackEstimateRequest request);
    ExecutionResult GetTotalCreditbackAmount(BaseRequest request);
}
