/*
 * Request with integer type, machine, command and status codes plus a string payload in Data.
 */
namespace SollaTro.Core.Entity.Requests;

public class AddJobTransferWithImageRequest : BaseRequest
{
    public int TypeId { get; set; }
    public int MachineId { get; set; }
    public int CommandId { get; set; }
    public int Status { get; set; }
    public string Data { get; set; }
}
