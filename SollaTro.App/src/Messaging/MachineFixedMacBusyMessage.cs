namespace SollaTro.App.Messaging;

/// <summary>
/// A fix-mac operation on the given machine started.
/// </summary>
public sealed record MachineFixedMacBusyMessage(int MachineId);
