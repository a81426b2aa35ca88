/*
 * Request for a creditback estimate, wrapping in nested params the machine id, amount spent, start
 * time and an optional end time.
 */
using System;

namespace SollaTro.Core.Entity.Requests.Creditback
{
    public class CreditbackEstimateRequest : BaseRequest
    {
        public CreditbackEstimateRequestParams Params { get; set; }
    }

    public class CreditbackEstimateRequestParams
    {
        public long MachineId { get; set; }
        public decimal SpentAmount { get; set; }
        public DateTime StartedAt { get; set; }
        public DateTime? EndedAt { get; set; }
    }
}
