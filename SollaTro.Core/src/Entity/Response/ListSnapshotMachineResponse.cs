/*
 * Snapshot list response that carries SnapshotDto items plus its own Error string beside the
 * inherited Message.
 */
using SollaTro.Core.Dto.Content.Machine;
using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class ListSnapshotMachineResponse : BaseResponse
    {
        public string Error { get; set; }
        public List<SnapshotDto> Data { get; set; }
    }
}
