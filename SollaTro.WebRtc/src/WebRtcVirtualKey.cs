/*
 * Turns Avalonia keys into integer codes for input messages. Letters and digits become their
 * uppercase character codes, a fixed set of editing, arrow and modifier keys get listed codes
 * (left and right modifiers share one), and every other key returns 0, which OnKey ignores.
 */
using Avalonia.Input;

namespace SollaTro.WebRtc;

public static class WebRtcVirtualKey
{
    public static int FromAvalonia(Key key) =>
        key switch
        {
            >= Key.A and <= Key.Z => 'A' + ((int)key - (int)Key.A),
            >= Key.D0 and <= Key.D9 => '0' + ((int)key - (int)Key.D0),
            Key.Enter => 0x0D,
            Key.Escape => 0x1B,
            Key.Space => 0x20,
            Key.Tab => 0x09,
            Key.Back => 0x08,
            Key.Left => 0x25,
            Key.Up => 0x26,
            Key.Right => 0x27,
            Key.Down => 0x28,
            Key.LeftShift or Key.RightShift => 0x10,
            Key.LeftCtrl or Key.RightCtrl => 0x11,
            Key.LeftAlt or Key.RightAlt => 0x12,
            _ => 0,
        };
}
