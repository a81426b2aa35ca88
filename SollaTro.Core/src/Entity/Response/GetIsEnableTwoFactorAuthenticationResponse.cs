/*
 * Response whose bool Data is read through FlexibleBoolConverter instead of the default
 * conversion.
 */
using SollaTro.Core.Http;
using Newtonsoft.Json;

namespace SollaTro.Core.Entity.Response;

public class GetIsEnableTwoFactorAuthenticationResponse : BaseResponse
{
    [JsonConverter(typeof(FlexibleBoolConverter))]
    public bool Data { get; set; }
}
