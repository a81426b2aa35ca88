/*
 * Contract for creditback estimates, the dashboard highlight, history and total amount. Two of the
 * four calls take only a BaseRequest, and all return ExecutionResult.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Requests.Creditback;

namespace SollaTro.Core.Business.Interface;

public interface ICreditbackManager
{
    ExecutionResult CreditbackEstimate(CreditbackEstimateRequest request);
    ExecutionResult CashbackDashboardHighlight(BaseRequest request);
    ExecutionResult CreditbackHistoryView(CreditbackHistoryViewRequest request);
    ExecutionResult GetTotalCreditbackAmount(BaseRequest request);
}
