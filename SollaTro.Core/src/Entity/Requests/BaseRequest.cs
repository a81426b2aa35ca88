/*
 * Base for most requests: an optional access token and device information, plus a cancellation
 * source kept out of JSON. Subclasses add their own fields.
 */
using Newtonsoft.Json;

namespace SollaTro.Core.Entity.Requests;

public class BaseRequest
{
    /// <summary>
    /// JsonIgnore keeps the Newtonsoft serializer from writing this property. Each new request gets
    /// its own fresh source unless the caller replaces it or sets it to null.
    /// </summary>
    [JsonIgnore]
    public CancellationTokenSource? CancellationToken { get; set; } = new CancellationTokenSource();

    public string? AccessToken { get; set; }

    public string? DeviceInformation { get; set; }

    public BaseRequest()
    {
      
    }
    public BaseRequest(string accessToken)
    {
        AccessToken = accessToken;
    }
}

/// <summary>
/// Adds a user name on top of the token fields.
/// </summary>
public class BaseUserRequest : BaseRequest
{
    public string UserName { get; set; }
}

/// <summary>
/// Adds a user id on top of the token fields.
/// </summary>
public class BaseUserIdRequest : BaseRequest
{
    public string UserId { get; set; }
}
