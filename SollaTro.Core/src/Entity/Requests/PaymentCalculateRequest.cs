/*
 * A decimal amount and a payment method for a payment calculation.
 */
using SollaTro.Core.Enums.Rental.Transaction;


namespace SollaTro.Core.Entity.Requests
{
	public class PaymentCalculateRequest : BaseRequest
	{
		public decimal Amount { get; set; }

		public PaymentMethod PaymentMethod { get; set; }
	}
}
