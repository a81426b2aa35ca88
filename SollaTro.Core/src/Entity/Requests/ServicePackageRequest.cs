/*
 * Asks for the packages of one service type, given as an int.
 */
namespace SollaTro.Core.Entity.Requests
{
    public class ServicePackageRequest : BaseRequest
    {
        public int ServiceType { get; set; }
    }
}
