/*
 * Response whose Data holds a setup code and a barcode image URL. Both may be null.
 */
namespace SollaTro.Core.Entity.Response;

public class GetEnableTwoFactorAuthenticationResponse: BaseResponse
{
    public GetEnableTwoFactorAuthenticationResponseData? Data { get; set; }
}

public class GetEnableTwoFactorAuthenticationResponseData
{
    public string? SetupCode { get; set; }
    public string? BarcodeImageUrl { get; set; }
}
