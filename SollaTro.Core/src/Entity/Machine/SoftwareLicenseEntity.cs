/*
 * Describes a software license by id, name and description, with a nullable Enabled flag and a
 * nullable hourly price.
 */
using System.Text.Json.Serialization;
using SollaTro.Core.Entity.Rental;

namespace SollaTro.Core.Entity.Machine;

public class SoftwareLicenseEntity : AuditData
{
    public int Id { get; set; }

    public string Name { get; set; }

    public string Description { get; set; }

    public bool? Enabled { get; set; }

    public decimal? PriceHour { get; set; }
}
