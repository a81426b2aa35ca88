using SollaTro.Core.Constants.Requests;

namespace SollaTro.Core.Dto;

/// <summary>
/// The support API that the live chat DTOs build avatar and attachment links on.
/// </summary>
public static class AccountDto
{
    public static string ApiUrl => talbeMexHost.AppSupportApi_LiveChat;
}
