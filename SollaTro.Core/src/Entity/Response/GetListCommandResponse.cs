/*
 * Response that lists commands as CommandEntity items in Data.
 */
using SollaTro.Core.Entity.SupportPanel;
using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class GetListCommandResponse : BaseResponse
    {
        public List<CommandEntity> Data { get; set; }
    }
}
