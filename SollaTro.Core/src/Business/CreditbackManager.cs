/*
 * Implements ICreditbackManager by forwarding each request unchanged to a CreditbackbackService
 * created in the constructor. Unlike the billing and admin managers, it sets no CancellationToken.
 */
using SollaTro.Core.Common;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Requests.Creditback;
using SollaTro.Core.Services;

namespace SollaTro.Core.Business;

public class CreditbackManager : Interface.ICreditbackManager
{
    private readonly SollaTro.Core.Services.Interface.ICreditbackService creditbackService;

    public CreditbackManager()
    {
        this.creditbackService = new CreditbackbackService();
    }

    /// <summary>
    /// CashbackDashboardHighlight calls the service's CreditbackDashboardHighlight; this is the
    /// only method whose public name and service name differ.
    /// </summary>
    public ExecutionResult CashbackDashboardHighlight(BaseRequest request)
    {
        return creditbackService.CreditbackDashboardHighlight(request);
    }

    public ExecutionResult CreditbackHistoryView(CreditbackHistoryViewRequest request)
    {
        return creditbackService.CreditbackHistoryView(request);
    }

    public ExecutionResult CreditbackEstimate(CreditbackEstimateRequest request)
    {
        return creditbackService.CreditbackEstimate(request);
    }

    /// <summary>
    /// Both this method and CashbackDashboardHighlight need only a BaseRequest.
    /// </summary>
    public ExecutionResult GetTotalCreditbackAmount(BaseRequest request)
    {
        return creditbackService.GetTotalCreditbackAmount(request);
    }
}
