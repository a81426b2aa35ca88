/*
 * Lists promotions for a platform, optionally narrowed to one payment method.
 */
using SollaTro.Core.Enums.Rental;
using SollaTro.Core.Enums.Rental.Transaction;


namespace SollaTro.Core.Entity.Requests
{
    public class PromotionViewRequest : BaseRequest
    {
        public Platform Platform { get; set; }

        public PaymentMethod? PaymentMethod { get; set; }
    }
}
