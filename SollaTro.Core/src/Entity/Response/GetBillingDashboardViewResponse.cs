/*
 * Billing dashboard response. TotalDuration arrives as a preformatted string, while the main and
 * bonus balance charges are doubles.
 */
namespace SollaTro.Core.Entity.Response
{
    public class GetBillingDashboardViewResponse  : BaseResponse
    {
        public DashboardResponse Data { get; set; }
    }
    public class DashboardResponse
    {
        public string TotalDuration { get; set; }
        public double TotalMainBalanceCharge { get; set; }
        public double TotalBonusBalanceCharge { get; set; }
    }
}
