namespace SollaTro.App.Messaging;

/// <summary>
/// The set of connected machines changed; carries the id of the connected machine.
/// </summary>
public sealed record ImageMountConnectionChangedMessage(long ConnectedMachineId);
