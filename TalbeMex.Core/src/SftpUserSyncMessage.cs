namespace TalbeMex.Core;

/// <summary>
/// Account push to the SFTP server.
/// </summary>
public sealed class SftpUserSyncMessage
{
    /// <summary>Message type on the subject.</summary>
    public string CommandName { get; init; } = null!;

    public string UserId { get; init; } = null!;

    public string UserName { get; init; } = null!;

    /// <summary>Plaintext only after <see cref="OpenPassword"/>; sealed on the wire after <see cref="SealPassword"/>.</summary>
    public string Password { get; init; } = null!;

    /// <summary>OpenSSH <c>authorized_keys</c> line, or empty when the account has no key.</summary>
    public string? PublicKey { get; init; }

    /// <summary>Confinement root of the user.</summary>
    public string HomeDirectory { get; init; } = null!;

    public int UserCode { get; init; }

    /// <summary>
    /// Same guards as the RDG message. HomeDirectory is taken with a null-forgiving operator, so a
    /// null account HomeDirectory goes onto the wire as null despite the non-null type.
    /// </summary>
    public static SftpUserSyncMessage FromAccount(Account account, string password, string commandName)
    {
        ArgumentNullException.ThrowIfNull(account);
        ArgumentException.ThrowIfNullOrWhiteSpace(commandName);
        ArgumentException.ThrowIfNullOrWhiteSpace(password);

        return new SftpUserSyncMessage
        {
            CommandName = commandName,
            UserId = account.Id,
            UserName = account.UserName,
            Password = password,
            HomeDirectory = account.HomeDirectory!,
            UserCode = account.UserCode
        };
    }

    /// <summary>Returns a copy with <see cref="Password"/> sealed; empty or already sealed passwords pass through.</summary>
    public SftpUserSyncMessage SealPassword(string key)
        => WithPassword(string.IsNullOrEmpty(Password) || NatsSecretBox.IsSealed(Password) ? Password : NatsSecretBox.Seal(Password, key));

    /// <summary>Returns a copy with <see cref="Password"/> unsealed.</summary>
    public SftpUserSyncMessage OpenPassword(string key) => WithPassword(NatsSecretBox.Unseal(Password, key));

    /// <summary>
    /// Copies PublicKey and HomeDirectory too. Any new property must be copied here, or it is lost
    /// on seal or open.
    /// </summary>
    private SftpUserSyncMessage WithPassword(string password) => new()
    {
        CommandName = CommandName,
        UserId = UserId,
        UserName = UserName,
        Password = password,
        PublicKey = PublicKey,
        HomeDirectory = HomeDirectory,
        UserCode = UserCode
    };
}
