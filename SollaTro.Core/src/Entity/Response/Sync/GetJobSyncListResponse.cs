/*
 * Response holding a list of support-panel job sync entities in Data.
 */
using SollaTro.Core.Entity.SupportPanel;

namespace SollaTro.Core.Entity.Response.Sync;

public class GetJobSyncListResponse : BaseResponse
{
    public List<SupportPanelJobSyncEntity> Data { get; set; }
}
