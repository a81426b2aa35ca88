namespace SollaTro.Core.Enums.Tasks;

/// <summary>
/// Rating message kind. ResponseCustom is 1.
/// </summary>
public enum RatingResponseMsgType
{
    ResponseCustom = 1,         // user response
    ResponseInternal            // internal response
}
