/*
 * Copies a MachineDto into read-only properties once, at construction. The card does not follow
 * later changes to that DTO, which is why the licence dialog builds a new instance each time its
 * Machine changes. The constructor stores IsCompact as given and does not use it.
 */
using SollaTro.Core.Dto.Content.Machine;

namespace SollaTro.App.ViewModels.Main.Machine;

/// <summary>The machine card at the top of the machine dialogs (MachineDetailInfoCard), read from a MachineDto.</summary>
public sealed class MachineDetailViewModel : ViewModelBase
{
    public MachineDetailViewModel(MachineDto machine, bool isCompact = false)
    {
        IsCompact = isCompact;
        Id = machine.Id;
        // Falls back to the general Name when no computer name is set.
        ComputerName = machine.ComputerName ?? machine.Name;
        PlanName = machine.PackageName;
        ServerTag = machine.ServerId;
        GpuCount = machine.NumberCard;
        GpuModel = machine.DetailGraphic;
        GpuMemory = machine.DetailMemory;
        // Joins the system and its version with one space, then trims. For example, UBUNTU with
        // version 22.04 gives "UBUNTU 22.04", and a null version gives "UBUNTU" with no trailing
        // space.
        OperatingSystem = $"{machine.OperatingSystem} {machine.OsVersion}".Trim();
        Microarchitecture = machine.Microarchitecture;
        Cpu = machine.DetailChipset;
        PreInstalledSoftware = machine.MasterName;
        MachineSize = machine.DetailStorage;
        Price = machine.PriceHour;
        CreatedAt = machine.CreatedAt;
    }

    public bool IsCompact { get; }
    public long Id { get; }
    public string? ComputerName { get; }
    public string? PlanName { get; }
    public string? ServerTag { get; }
    public int GpuCount { get; }
    public string? GpuModel { get; }
    public string? GpuMemory { get; }
    public string OperatingSystem { get; }
    public string? Microarchitecture { get; }
    public string? Cpu { get; }
    public string? PreInstalledSoftware { get; }
    public string? MachineSize { get; }
    public decimal Price { get; }
    public DateTime? CreatedAt { get; }
}
