namespace TalbeMex.Core;

/// <summary>
/// Account push to the RDGateway RADIUS server.
/// </summary>
public sealed class RdgUserSyncMessage
{
    /// <summary>Message type on the subject.</summary>
    public string CommandName { get; init; } = null!;

    public string UserId { get; init; } = null!;

    public string UserName { get; init; } = null!;

    /// <summary>Plaintext only after <see cref="OpenPassword"/>; sealed on the wire after <see cref="SealPassword"/>.</summary>
    public string Password { get; init; } = null!;

    public int UserCode { get; init; }

    /// <summary>
    /// Rejects a null account and a blank commandName or password. The password is stored as given,
    /// so call SealPassword before publishing.
    /// </summary>
    public static RdgUserSyncMessage FromAccount(Account account, string password, string commandName)
    {
        ArgumentNullException.ThrowIfNull(account);
        ArgumentException.ThrowIfNullOrWhiteSpace(commandName);
        ArgumentException.ThrowIfNullOrWhiteSpace(password);

        return new RdgUserSyncMessage
        {
            CommandName = commandName,
            UserId = account.Id,
            UserName = account.UserName,
            Password = password,
            UserCode = account.UserCode
        };
    }

    /// <summary>Returns a copy with <see cref="Password"/> sealed; empty or already sealed passwords pass through.</summary>
    public RdgUserSyncMessage SealPassword(string key)
        => WithPassword(string.IsNullOrEmpty(Password) || NatsSecretBox.IsSealed(Password) ? Password : NatsSecretBox.Seal(Password, key));

    /// <summary>Returns a copy with <see cref="Password"/> unsealed.</summary>
    public RdgUserSyncMessage OpenPassword(string key) => WithPassword(NatsSecretBox.Unseal(Password, key));

    /// <summary>
    /// Copies every field except Password. A new property must be added here, or Seal and Open will
    /// silently drop it.
    /// </summary>
    private RdgUserSyncMessage WithPassword(string password) => new()
    {
        CommandName = CommandName,
        UserId = UserId,
        UserName = UserName,
        Password = password,
        UserCode = UserCode
    };
}
