/*
 * A snapshot of hardware readings, made of an init-only list of CPUs and a list of GPUs, each
 * empty by default. CPU temperature is an integer, while every GPU temperature is an optional
 * string whose format is not checked here.
 */
namespace TalbeMex.Core;

public sealed class HardwareInventory
{
    public IReadOnlyList<CpuInfo> Cpus { get; init; } = [];
    public IReadOnlyList<GpuInfo> Gpus { get; init; } = [];
}

public sealed class CpuInfo
{
    public int Id { get; init; }
    public string Name { get; init; } = string.Empty;
    public int Temperature { get; init; }
}

public sealed class GpuInfo
{
    public string Id { get; init; } = string.Empty;
    public string Name { get; init; } = string.Empty;
    public string? CurrentTemp { get; init; }
    public string? ShutdownTemp { get; init; }
    public string? SlowdownTemp { get; init; }
    public string? MaxOperatingTemp { get; init; }
}
