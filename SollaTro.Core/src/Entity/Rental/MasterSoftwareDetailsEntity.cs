/*
 * Holds the name, description and version strings of one software entry.
 */
namespace SollaTro.Core.Entity.Rental
{
    public class MasterSoftwareDetailsEntity
    {
        public string name { get; set; }
        public string description { get; set; }
        public string version { get; set; }
    }
}
