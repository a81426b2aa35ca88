/*
 * Request for active rental news, with no fields beyond BaseRequest.
 */
namespace SollaTro.Core.Entity.Requests.RentalNews
{
    public class GetRentalNewsActiveRequest : BaseRequest
    {
    }
}
