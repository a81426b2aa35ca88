/*
 * Snapshot restore response that adds its own Error string beside the inherited Message.
 */
namespace SollaTro.Core.Entity.Response
{
    public class RestoreSnapshotMachineResponse : BaseResponse
    {
        public string Error { get; set; }
    }
}
