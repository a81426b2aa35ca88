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
    public List<Charge> Charges { get; } = [];
}
