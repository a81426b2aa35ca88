/*
 * Holds the signed-in user's session in observable properties and keeps them in step with the
 * static BaseService.AuthAccessToken and with storage split between a SQLite save-info provider
 * and a secret store under RefreshSecretName. SetSession, UpdateTokens and ClearSession each set
 * the properties, then the static token, then storage, and each storage write ends with
 * ForgetAccountSecrets. TryRestoreSession rebuilds the properties from the saved row, first moving
 * any refresh token found there into the secret store and then reading it back. Generation rises
 * on login, restore and logout, but not on a token refresh or a transfer-type change.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SollaTro.Core.Services;
using SollaTro.Core.Sync.Enum;
using SollaTro.Sync.Provider;

namespace SollaTro.App.Services.Session;

/// <summary>
/// Реализация ISessionService: фрагменты AuthViewModel + рантайм BaseService.
/// Бинд только к ISessionService-API; ObservableObject — для MainWindow.axaml
/// (там есть x:DataType="session:SessionService").
/// </summary>
public sealed partial class SessionService : ObservableObject, ISessionService
{
    /// <summary>
    /// Имя секрета в OS-хранилище для refresh-токена (один активный аккаунт пока).
    /// </summary>
    public const string RefreshSecretName = "refresh-token";

    private readonly SqliteSaveInfoProvider _saveInfoProvider;
    private readonly ISecretStore _secrets;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsLoggedIn))]
    private string? _userId;

    [ObservableProperty] private string? _username;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsLoggedIn))]
    private string? _accessToken;

    [ObservableProperty] private string? _password;
    [ObservableProperty] private EnumTranferServerType _transferType = EnumTranferServerType.LOCAL;

    [ObservableProperty] private string? _refreshToken;
    [ObservableProperty] private DateTimeOffset? _accessTokenExpiresAt;

    public SessionService(string? saveInfoDbPath = null, ISecretStore? secrets = null)
    {
        _saveInfoProvider = new SqliteSaveInfoProvider(saveInfoDbPath);
        // Falls back to the OS store when no store is injected.
        _secrets = secrets ?? new OsSecretStore();
    }

    public bool IsLoggedIn => !string.IsNullOrEmpty(AccessToken);
    public long Generation { get; private set; }

    public void SetSession(string? userId, string username, string? password,
        string? accessToken, EnumTranferServerType transferType,
        string? refreshToken = null, DateTimeOffset? accessTokenExpiresAt = null)
    {
        // A value read before a later UpdateTokens still matches, while a new login or logout
        // makes it differ.
        Generation++;

        UserId = userId;
        Username = username;
        Password = password;
        AccessToken = accessToken;
        TransferType = transferType;
        RefreshToken = refreshToken;
        AccessTokenExpiresAt = accessTokenExpiresAt;

        // The static token is set before storage writes, so the new token is already in place even
        // if a storage call throws.
        BaseService.AuthAccessToken = accessToken;
        RememberRefresh(refreshToken);

        // Запоминаем username для prefill; пароль никогда не пишется в БД.
        _saveInfoProvider.SaveInfo(userId, username, string.Empty, accessToken,
            transferType, accessExpiresAt: accessTokenExpiresAt);
        _saveInfoProvider.ForgetAccountSecrets();
    }

    public void SetTransferType(EnumTranferServerType transferType)
    {
        // Same value returns early, so there is no property notification and no storage write.
        if (TransferType == transferType) return; // без изменений — нет записи в БД
        TransferType = transferType;

        if (string.IsNullOrEmpty(UserId) || string.IsNullOrEmpty(Username) || string.IsNullOrEmpty(AccessToken))
            return; // нет полной сессии (например, гость) — нечего персистить

        _saveInfoProvider.SaveInfo(UserId, Username, string.Empty, AccessToken,
            transferType, accessExpiresAt: AccessTokenExpiresAt);
        _saveInfoProvider.ForgetAccountSecrets();
    }

    public void UpdateTokens(string? accessToken, string? refreshToken,
        DateTimeOffset? accessTokenExpiresAt)
    {
        AccessToken = accessToken;
        // A null refresh token keeps the current one, since refresh responses may omit it.
        RefreshToken = refreshToken ?? RefreshToken;
        AccessTokenExpiresAt = accessTokenExpiresAt;

        BaseService.AuthAccessToken = accessToken;
        RememberRefresh(RefreshToken);
        // Null is passed for the refresh token so the database row never receives it; the secret
        // store holds it instead.
        _saveInfoProvider.UpdateTokens(accessToken, null, accessTokenExpiresAt);
        _saveInfoProvider.ForgetAccountSecrets();
    }

    public void ClearSession()
    {
        Generation++;

        UserId = null;
        Username = null;
        Password = null;
        AccessToken = null;
        RefreshToken = null;
        AccessTokenExpiresAt = null;

        // Empty string rather than null is what the static token holds after logout.
        BaseService.AuthAccessToken = string.Empty;
        _secrets.Delete(RefreshSecretName);
        _saveInfoProvider.RemoveToken();
        _saveInfoProvider.ForgetAccountSecrets();
    }

    public bool TryRestoreSession()
    {
        var info = _saveInfoProvider.GetSaveInfo();
        // A missing row or empty access token returns false and leaves all state as it was.
        if (string.IsNullOrEmpty(info?.Token)) return false;

        // Мост: refresh-токен, случайно попавший в БД, переносим в секрет-хранилище,
        // затираем из БД (идемпотентно, переживает краш).
        if (!string.IsNullOrEmpty(info.RefreshToken))
            _secrets.Set(RefreshSecretName, info.RefreshToken);
        _saveInfoProvider.ForgetAccountSecrets();

        Generation++;
        UserId = info.UserId;
        Username = info.Username;
        Password = null; // пароли не храним вовсе — пустая строка выкинула б пользователя при 401
        AccessToken = info.Token;
        // Read from the secret store after the bridge, so it can be a token kept from an earlier
        // run even when the row had none.
        RefreshToken = _secrets.Get(RefreshSecretName);
        AccessTokenExpiresAt = info.AccessExpiresAt;
        TransferType = info.TranferType;
        BaseService.AuthAccessToken = info.Token;
        return true;
    }

    public string? PeekSavedUsername()
    {
        var info = _saveInfoProvider.GetSaveInfo();
        // An empty saved username is returned as null, so callers only test for null.
        return string.IsNullOrEmpty(info?.Username) ? null : info.Username;
    }

    public void ForgetSavedUsername() => _saveInfoProvider.ForgetSavedUsername();

    private void RememberRefresh(string? refreshToken)
    {
        if (!string.IsNullOrEmpty(refreshToken))
            _secrets.Set(RefreshSecretName, refreshToken!);
    }
}
