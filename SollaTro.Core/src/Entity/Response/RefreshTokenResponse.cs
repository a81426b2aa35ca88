/*
 * Response whose Data is a single string.
 */
namespace SollaTro.Core.Entity.Response;

public class RefreshTokenResponse : BaseResponse
{
    public string Data { get; set; }
}
