using Avalonia.Controls;

namespace SollaTro.App.Views.Main.Machine;

/// <summary>
/// The macOS remote desktop surface of an RDP tab. Its client (SollaTro.Rdp's embedded FreeRDP core,
/// libirdrpcore.dylib) exists only on macOS, where this surface has no client here: the tab keeps it
/// hidden and uses FreeRdpHost elsewhere.
/// </summary>
public sealed class MacRdpSurface : Control
{
}
