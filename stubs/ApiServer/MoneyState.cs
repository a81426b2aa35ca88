// Part of the backend stand-in (see Program.cs): the money area's in-memory state. Charges exist only when a
// test adds them (a machine's usage is billed by the real server); payments the client creates stay unpaid
// until a test's call marks them paid.
namespace ApiServer;

public sealed class Charge
{
    public int Id { get; init; }
    public int UserId { get; init; }
    public string Code { get; init; } = "";
    public int? MachineId { get; init; }
    public string MachineName { get; init; } = "";
    public string? PackageName { get; init; }
    public decimal Amount { get; init; }
    public decimal Bonus { get; init; }
    public decimal PriceHour { get; init; }
    public DateTime StartedAt { get; init; }
    public DateTime EndedAt { get; init; }
}

public sealed class MoneyState
{
    /// <summary>Every gateway's limits for one recharge.</summary>
    public const decimal RechargeMinimum = 5, RechargeMaximum = 5000;

    public List<Charge> Charges { get; } = [];
    public List<Payment> Payments { get; } = [];
    public List<Coupon> Coupons { get; } = [];
    public List<Voucher> Vouchers { get; } = [];
    /// <summary>Showcase and social entries sent for a coupon, which staff would check: (user id, coupon id, payload).</summary>
    public List<(int UserId, int VoucherId, string Payload)> CouponEntries { get; } = [];
    public List<Creditback> Creditbacks { get; } = [];
    public List<ServiceRequest> ServiceRequests { get; } = [];
    /// <summary>Developer API settings by user id.</summary>
    public Dictionary<int, DeveloperApi> Developer { get; } = [];
    /// <summary>Vouchers bought, as (user id, voucher code).</summary>
    public List<(int UserId, string Code)> HeldVouchers { get; } = [];
    /// <summary>The active promotion popup a test set (id, title, image address), if any.</summary>
    public (int Id, string Title, string ImageUrl)? PromotionPopup { get; set; }
}

/// <summary>A recharge (Status 3 incomplete until a test's call pays it) or an applied coupon (Status 1).</summary>
public sealed class Payment
{
    public int Id { get; init; }
    public int UserId { get; init; }
    public string Code { get; init; } = "";
    public int Method { get; init; }
    public decimal Amount { get; init; }
    public decimal Points { get; init; }
    public decimal Bonus { get; init; }
    /// <summary>1 paid, 2 cancelled, 3 incomplete, 4 failed.</summary>
    public int Status { get; set; } = 3;
    public bool IsCoupon { get; init; }
    public string? Details { get; init; }
    public string? PayUrl { get; init; }
    public DateTime CreatedAt { get; init; } = DateTime.UtcNow;
    public DateTime? ExpiresAt { get; init; }
}

/// <summary>A coupon a test added (its points are credited once per user), or a voucher (bought for its points).</summary>
public sealed record Coupon(string Code, decimal Points);

/// <summary>
/// A coupon or voucher of the promotion wallet (type 1 coupon, 2 voucher, 0 unsaid); a coupon earned by a survey
/// (reference type 1, its questions under the reference id) or by a showcase or social entry (reference type 2).
/// </summary>
public sealed record Voucher(int Id, string Code, decimal Points, int Type, int? ReferenceType, string? ReferenceId, string? ReferenceParams,
    System.Text.Json.Nodes.JsonNode? Questions);

/// <summary>Points given back on a charge; only a test adds them.</summary>
public sealed record Creditback(int Id, int UserId, decimal Amount, string Note, DateTime CreatedAt);

public sealed class DeveloperApi
{
    public bool Enabled { get; set; }
    public string? Token { get; set; }
    public List<string> Restrictions { get; } = [];
}

/// <summary>An extra-service request or issue report (type 8); it stays pending (1): staff would handle it.</summary>
public sealed record ServiceRequest(int Id, int UserId, int Type, int? MachineId, string? Details, string? Note, DateTime CreatedAt)
{
    public int Status { get; init; } = 1;
}
