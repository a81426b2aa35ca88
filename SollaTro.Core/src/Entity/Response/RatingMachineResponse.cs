/*
 * Rating response with no payload beyond the inherited status fields.
 */
namespace SollaTro.Core.Entity.Response
{
    public class RatingMachineResponse : BaseResponse
    {
    }
}
