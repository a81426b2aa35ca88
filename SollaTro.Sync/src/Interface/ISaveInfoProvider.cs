/*
 * Declares the contract for saving a user's login details and tokens, reading them back as an
 * InfoObject, and checking that the backing store exists.
 */
using SollaTro.Core.Sync.Enum;
using SollaTro.Core.Sync.Model;

namespace SollaTro.Sync.Interface;

internal interface ISaveInfoProvider
{
    void SaveInfo(string userId ,string username, string password, string token, EnumTranferServerType tranferServerType, string? refreshToken = null, DateTimeOffset? accessExpiresAt = null);
    void SaveInfo(string json);
    void RemoveToken();
    void UpdateToken(string newToken);
    /// <summary>
    /// The expiry is nullable, so an unknown access-token lifetime can be passed as null.
    /// </summary>
    void UpdateTokens(string accessToken, string refreshToken, DateTimeOffset? accessExpiresAt);
    
    InfoObject GetSaveInfo();

    bool CheckDbExist();
}
