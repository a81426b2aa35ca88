/*
 * Response that lists transfer jobs as JobTransferWithImageEntity items in Data, alongside the
 * inherited status fields.
 */
using SollaTro.Core.Entity.TransferWithImage;
using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class GetJobTransferWithImageResponse : BaseResponse
    {
        public List<JobTransferWithImageEntity> Data { get; set; }
    }
}
