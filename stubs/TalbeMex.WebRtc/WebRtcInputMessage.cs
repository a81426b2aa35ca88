// Part of the plain TalbeMex.WebRtc stand-in (see WebRtcDirectClient.cs).
namespace TalbeMex.WebRtc;

/// <summary>
/// One input event for the remote machine: Kind "mouse", "wheel" or "key"; Action "down", "up" or
/// "move"; X and Y as fractions 0..1 of the view; Key a Windows virtual-key code; Button 0 left,
/// 1 right, 2 middle.
/// </summary>
public sealed class WebRtcInputMessage
{
    public string Kind { get; init; } = string.Empty;
    public string Action { get; init; } = string.Empty;
    public double X { get; init; }
    public double Y { get; init; }
    public int Delta { get; init; }
    public int Key { get; init; }
    public int Button { get; init; }
}
