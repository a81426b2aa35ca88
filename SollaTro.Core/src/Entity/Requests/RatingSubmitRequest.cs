/*
 * A rating of a machine: rating type, integer level, optional note, suggestion list and billing
 * code.
 */
using SollaTro.Core.Enums.Tasks;


namespace SollaTro.Core.Entity.Requests
{
    public class RatingSubmitRequest : BaseRequest
    {
        public RatingType Type { get; set; }

        public long MachineId { get; set; }

        public int Level { get; set; }

        public string? Note { get; set; }

        public List<string>? SuggestionList { get; set; }

        public string? BillingCode { get; set; }
    }
}
