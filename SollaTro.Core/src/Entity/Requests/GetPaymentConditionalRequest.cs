/*
 * Asks for the payment conditions of one payment method.
 */
using SollaTro.Core.Enums.Rental.Transaction;


namespace SollaTro.Core.Entity.Requests
{
	public class GetPaymentConditionalRequest : BaseRequest
	{
		public PaymentMethod PaymentMethod { get; set; }
	}
}
