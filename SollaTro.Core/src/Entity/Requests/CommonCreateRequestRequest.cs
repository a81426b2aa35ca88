/*
 * One request shape shared by the extra-service kinds. Type selects the kind, and the other fields
 * give thresholds, ports, package, license, issue type and a note.
 */
using SollaTro.Core.Enums.Rental;
using SollaTro.Core.Enums.Rental.ExtraService;
namespace SollaTro.Core.Entity.Requests;

public class CommonCreateRequestRequest: BaseRequest
{
    public ExtraServiceType Type { get; set; }
    public int ImageThreshold { get; set; }
    public int StorageThreshold { get; set; }
    /// <summary>
    /// Nullable so that a request without a machine can leave it unset.
    /// </summary>
    public long? MachineId { get; set; }
    public List<int> ListPort { get; set; }
    public string? PackageId { get; set; }
    public LicenseType LicenseType { get; set; }
    public IssuesType IssuesType { get; set; }
    public string? Note { get; set; }
}
