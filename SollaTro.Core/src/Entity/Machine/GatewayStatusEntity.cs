/*
 * Describes one gateway for display: its name, name code, description, country and domain, plus a
 * delay value held as a long.
 */
namespace SollaTro.Core.Entity.Machine
{
    public class GatewayStatusEntity
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string NameCode { get; set; }

        public string Country { get; set; }

        public string Domain { get; set; }

        public long TimeDelay { get; set; }

    }
}
