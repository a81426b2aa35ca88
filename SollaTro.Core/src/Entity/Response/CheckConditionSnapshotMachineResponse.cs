/*
 * Response whose Data holds a VmSnapshotCreateConditional alongside the inherited status fields.
 */
using SollaTro.Core.Entity.Machine;

namespace SollaTro.Core.Entity.Response
{
    public class CheckConditionSnapshotMachineResponse : BaseResponse
    {
        public VmSnapshotCreateConditional Data { get; set; }
    }
}
