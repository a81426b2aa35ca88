/*
 * Response that lists sync jobs as JobSyncEntity items in Data.
 */
using SollaTro.Core.Entity.Sync;
using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class GetJobSyncResponse : BaseResponse
    {
        public List<JobSyncEntity> Data { get; set; }
    }
}
