/*
 * Response that lists machines as MachineListViewEntity items in Data.
 */
using SollaTro.Core.Entity.Rental;
using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class MachineListViewResponse : BaseResponse
    {
        public List<MachineListViewEntity> Data { get; set; }
    }
}
