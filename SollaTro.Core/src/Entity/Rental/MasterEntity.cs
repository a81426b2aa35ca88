/*
 * Describes a master image: id, name, general and per-OS descriptions, a software-details string
 * and whether it is blank.
 */
namespace SollaTro.Core.Entity.Rental
{
    public class MasterEntity
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string SoftwareDetails { get; set; }
        public string DescriptionWindows { get; set; }
        public string DescriptionUbuntu { get; set; }
        public bool IsBlank { get; set; }
    }
}
