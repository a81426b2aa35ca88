/*
 * A minimal service-pack record with an Id, a name and an integer Description.
 */
namespace SollaTro.Core.Entity.Public
{
    public class ServicePackEntity
    {
        public string Id { get; set; }

        public string name { get; set; }

        public int Description { get; set; }
    }
}
