// Part of the backend stand-in (see Program.cs): the in-memory state. Nothing is saved.
namespace ApiServer;

public sealed class User
{
    public int Id { get; init; }
    public string UserName { get; init; } = "";
    public string Email { get; init; } = "";
    public string Password { get; set; } = "";
    public string? Phone { get; set; }
    public string? FullName { get; set; }
    public int? Gender { get; set; }
    /// <summary>Unix milliseconds, as the client's profile form sends it.</summary>
    public long? Birthday { get; set; }
    public string? ProfilePhoto { get; set; }
    /// <summary>The region given at registration (a country code); a test's call may change it, with International.</summary>
    public string? CountryCode { get; set; }
    public bool International { get; set; }
    public string? AffiliateId { get; init; }
    public DateTime CreatedAt { get; init; } = DateTime.UtcNow;
    /// <summary>Set only by a test's call; null means two-factor is off.</summary>
    public string? TwoFactorCode { get; set; }
    /// <summary>The authenticator secret (Base32) the security settings hand out; TotpOn once a code from it was confirmed.</summary>
    public string? TwoFactorSecret { get; set; }
    public bool TotpOn { get; set; }
    public bool TwoFactorOn => TwoFactorCode is not null || TotpOn;
    /// <summary>Starts at 0 (unpaid); only a test's call changes it.</summary>
    public decimal Balance { get; set; }
    public decimal ExtraBalance { get; set; }
    /// <summary>The bell notification options under the names the client reads, at the client's defaults.</summary>
    public Dictionary<string, bool> NotificationSettings { get; } = new()
    {
        ["email"] = true, ["push"] = true, ["bootSuccess"] = false, ["recharge"] = false,
        ["balanceChange"] = false, ["promotion"] = false, ["advertisement"] = false,
    };
    /// <summary>The invoice details: 1 a person, 2 a business, each with name, address, phone and taxCode.</summary>
    public int InvoiceCustomerKind { get; set; } = 1;
    public System.Text.Json.Nodes.JsonObject InvoicePersonal { get; set; } = new();
    public System.Text.Json.Nodes.JsonObject InvoiceBusiness { get; set; } = new();
}

public sealed class Notification
{
    public int Id { get; init; }
    public int UserId { get; init; }
    public int Category { get; init; }
    public string Title { get; init; } = "";
    public string Body { get; init; } = "";
    public int? MachineId { get; init; }
    public bool Read { get; set; }
    public DateTime CreatedAt { get; init; } = DateTime.UtcNow;
}

public sealed record Banner(int Id, string Title, string? Body, string? ImageUrl, string? Link, DateTime StartAt, DateTime EndAt);

public sealed class Store
{
    public object Gate { get; } = new();
    public List<User> Users { get; } = [];
    public List<Notification> Notifications { get; } = [];
    public List<Banner> Banners { get; } = [];
    /// <summary>Refresh token → (user id, expiry). A used refresh token is removed.</summary>
    public Dictionary<string, (int UserId, DateTime ExpiresAt)> RefreshTokens { get; } = [];
    private int _nextId;

    public int NextId() => Interlocked.Increment(ref _nextId);

    public User? FindUser(string? nameOrEmail) => string.IsNullOrWhiteSpace(nameOrEmail)
        ? null
        : Users.FirstOrDefault(u => string.Equals(u.UserName, nameOrEmail.Trim(), StringComparison.OrdinalIgnoreCase)
                                    || string.Equals(u.Email, nameOrEmail.Trim(), StringComparison.OrdinalIgnoreCase));
}
