/*
 * Machine list response that does not extend BaseResponse. Its Result is a plain int rather than a
 * Status, and it adds a separate Error string.
 */
using SollaTro.Core.Entity.Machine;
using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class ListMachineResponse
    {
        public int ErrorCode { get; set; }
        public int Result { get; set; }
        public string Error { get; set; }
        public string Message { get; set; }
        public List<MachineEntity> Data { get; set; }
    }
}
