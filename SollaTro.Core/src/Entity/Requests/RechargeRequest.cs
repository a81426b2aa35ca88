/*
 * Top-up request with a whole-number long amount, a payment method, an optional voucher issue id
 * and a sub-method.
 */
using SollaTro.Core.Enums.Rental.Transaction;


namespace SollaTro.Core.Entity.Requests
{
	public class RechargeRequest : BaseRequest
	{
		public long Amount { get; set; }

		public PaymentMethod PaymentMethod { get; set; }

		public string? VoucherIssueId { get; set; }

		public OnePaySubMethod OnePaySubMethod { get; set; }
	}
}
