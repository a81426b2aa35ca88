/*
 * Response that lists shutdown commands as CommandShutdownEntity items in Data.
 */
using SollaTro.Core.Entity.Sync;
using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class GetCommandShutdownResponse : BaseResponse
    {
        public List<CommandShutdownEntity> Data { get; set; }
    }
}
