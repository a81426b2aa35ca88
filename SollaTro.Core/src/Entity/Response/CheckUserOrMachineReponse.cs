/*
 * Response whose Data carries separate IsUser and IsMachine flags; nothing here stops both being
 * true, or both false.
 */
namespace SollaTro.Core.Entity.Response
{
    public class CheckUserOrMachineReponse : BaseResponse
    {
        public CheckUserOrMachineData Data { get; set; }
    }

    public class CheckUserOrMachineData
    {
        public bool IsUser { get; set; }
        public bool IsMachine { get; set; }
    }
}
