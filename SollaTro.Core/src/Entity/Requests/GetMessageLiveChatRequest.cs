/*
 * Live chat message query by group and by target tenant and user, with a result cap; MinMessageId
 * starts at 0 unless set.
 */
namespace SollaTro.Core.Entity.Requests;

public class GetMessageLiveChatRequest: BaseRequest
{
    public int GroupId { get; set; }
    public int GroupTenantId { get; set; }
    public int TargetTenantId { get; set; }
    public int TargetUserId { get; set; }
    public int MinMessageId { get; set; } = 0;
    public int MaxResultCount { get; set; }
    public bool IsTicket { get; set; }
}
