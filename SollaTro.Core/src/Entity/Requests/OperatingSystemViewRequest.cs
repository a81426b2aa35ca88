/*
 * Asks for the operating systems offered for one package id.
 */
namespace SollaTro.Core.Entity.Requests
{
    public class OperatingSystemViewRequest : BaseRequest
    {
        public string PackageId { get; set; } = default!;
    }
}
