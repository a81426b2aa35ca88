// Part of the backend stand-in (see Program.cs): rented machines and the package catalogue, in memory.
// Packages come only from a test's /_test/packages call. A machine is created by create-image, starts
// off, and changes status only through the client's boot / shutdown / restart / reset / remove calls.
// A fixed rental is bought from the balance (price per hour × the period's hours); without the balance it is
// refused, as the backend does. Its connection info points at this machine (settings MACHINE_RDP_HOST/PORT, MACHINE_SSH_HOST/PORT,
// MACHINE_USER/PASSWORD), never at a fixed outside address. Snapshots are taken and restored only while the machine
// is off, at most MaxSnapshots a machine. A software licence can be switched on only where a test's /_test/software-license
// call marked it paid; otherwise the stand-in refuses, as for an unpaid licence.
namespace ApiServer;

public sealed class Package
{
    public string Id { get; init; } = "";
    public string Name { get; init; } = "";
    public int GpuCount { get; init; }
    public string GpuCode { get; init; } = "";
    public decimal PriceHour { get; init; }
    public decimal MinimumBoot { get; init; }
    public int OsId { get; init; } = 1;
    public string OsName { get; init; } = "";
    public string OsVersion { get; init; } = "";
    public string OsBuild { get; init; } = "";
    public int MasterId { get; init; }
    public string MasterName { get; init; } = "";
}

public sealed class RentedMachine
{
    // Machine status codes the client reads (001 MachineStatus).
    public const int Running = 2, Off = 3;

    public int Id { get; init; }
    public int UserId { get; init; }
    public string Name { get; set; } = "";
    public Package Package { get; set; } = new();
    public int OperatingSystem { get; init; }
    public string OsVersion { get; init; } = "";
    public int Status { get; set; } = Off;
    public bool BootReady { get; set; }
    public DateTime CreatedAt { get; init; } = DateTime.UtcNow;
    public DateTime? StartTime { get; set; }
    public bool FixedRental { get; set; }
    public DateTime? EndDate { get; set; }
    public int SoftwareLicenseId { get; set; }
    public bool SoftwareLicensePaid { get; set; }
    public bool SoftwareLicenseEnabled { get; set; }
}

public sealed class Snapshot
{
    // Snapshot status the client reads (001 SnapshotStatus.SUCCEED).
    public const int Succeed = 2;

    public int Id { get; init; }
    public int MachineId { get; init; }
    public string Name { get; set; } = "";
    public string Description { get; set; } = "";
    public DateTime CreatedAt { get; init; } = DateTime.UtcNow;
}

public sealed class MachineState
{
    public List<Package> Packages { get; } = [];
    public List<RentedMachine> Machines { get; } = [];
    public List<Snapshot> Snapshots { get; } = [];
    public const int MaxSnapshots = 3;
}
