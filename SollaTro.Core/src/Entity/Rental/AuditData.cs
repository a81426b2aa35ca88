/*
 * Carries nullable created and last-modified timestamps, each paired with a string recording by
 * whom.
 */
using System;

namespace SollaTro.Core.Entity.Rental
{
    public class AuditData
    {
        public DateTime? CreatedAt { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? LastModifiedAt { get; set; }
        public string LastModifiedBy { get; set; }
    }
}
