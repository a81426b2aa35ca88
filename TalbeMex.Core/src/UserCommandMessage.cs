namespace TalbeMex.Core;

/// <summary>
/// User lifecycle and session commands sent to Windows desktop instances.
/// </summary>
public sealed class UserCommandMessage
{
    /// <summary>Command name, e.g. <c>USER_CREATED</c> or <c>SESSION_START</c>.</summary>
    public string CommandName { get; init; } = null!;

    public string UserId { get; init; } = null!;

    public string? ClientId { get; init; }

    /// <summary>
    /// Machine id for machine-scoped commands.
    /// </summary>
    public int MachineId { get; init; }

    public string? UserName { get; init; }

    public string? HomeDirectory { get; init; }

    /// <summary>
    /// Copied from Account.UserCode by FromAccount.
    /// </summary>
    public int UserCode { get; init; }

    /// <summary>
    /// Preserve current drive mappings when the command is applied.
    /// </summary>
    public bool KeepShare { get; init; }

    /// <summary>
    /// When non-null, the subject to reply to; <c>null</c> means fire-and-forget.
    /// </summary>
    public string? ReplySubject { get; init; }

    /// <summary>
    /// ClientId is filled with the account Id as well. MachineId stays 0, KeepShare stays false and
    /// ReplySubject stays null (fire-and-forget), so callers that need these must set them.
    /// </summary>
    public static UserCommandMessage FromAccount(Account account, string commandName)
    {
        ArgumentNullException.ThrowIfNull(account);
        ArgumentException.ThrowIfNullOrWhiteSpace(commandName);

        return new UserCommandMessage
        {
            CommandName = commandName,
            UserId = account.Id,
            ClientId = account.Id,
            UserName = account.UserName,
            HomeDirectory = account.HomeDirectory,
            UserCode = account.UserCode
        };
    }
}
