/*
 * Cancels one sync job by Id. Username and UserId default to null, Id to 0 and IsQueue to false.
 */
namespace SollaTro.Core.Entity.Requests;

public class CancelJobSyncRequest : BaseRequest
{
    public string? Username { get; set; } = null;
    public string? UserId { get; set; } = null;
    public int Id { get; set; } = 0;
    public bool IsQueue { get; set; } = false;
}
