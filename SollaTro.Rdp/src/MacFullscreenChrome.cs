/*
 * Hides the Dock and menu bar for a remote fullscreen session and lifts its window to a level
 * above the Dock, by sending Objective-C messages through libobjc. Enter and Exit must be paired.
 * A shared MacPresentationGate reference-counts the presentation mask, saving the app's options on
 * the first Enter and returning them on the last Exit. Each window's own level is kept in
 * SavedLevels and put back by Exit. Platform handles may be a view or a window and are resolved to
 * the window first, and every call does nothing off macOS.
 */
using System.Runtime.InteropServices;

namespace SollaTro.Rdp;

/// <summary>
/// Suppress the macOS menu bar and Dock while the remote session is fullscreen, and pin the
/// window above the Dock level.
///
/// This uses AppKit presentation options and the NSWindow level.
/// </summary>
public static class MacFullscreenChrome
{
    // NSApplicationPresentationHideDock.
    public const nuint HideDock = 1u << 1;
    // NSApplicationPresentationHideMenuBar.
    public const nuint HideMenuBar = 1u << 3;
    // One above the Dock window level.
    public const nint AboveDockWindowLevel = 21;

    [DllImport("/usr/lib/libobjc.A.dylib", EntryPoint = "objc_getClass")]
    private static extern nint GetClass(string name);

    [DllImport("/usr/lib/libobjc.A.dylib", EntryPoint = "sel_registerName")]
    private static extern nint Sel(string name);

    /// <summary>
    /// objc_msgSend is bound once for each message shape, because the call must use the exact
    /// argument and return types of the method being sent.
    /// </summary>
    [DllImport("/usr/lib/libobjc.A.dylib", EntryPoint = "objc_msgSend")]
    private static extern nint MsgSend(nint receiver, nint selector);

    [DllImport("/usr/lib/libobjc.A.dylib", EntryPoint = "objc_msgSend")]
    private static extern nuint MsgSendNuint(nint receiver, nint selector);

    [DllImport("/usr/lib/libobjc.A.dylib", EntryPoint = "objc_msgSend")]
    private static extern void MsgSendOptions(nint receiver, nint selector, nuint options);

    [DllImport("/usr/lib/libobjc.A.dylib", EntryPoint = "objc_msgSend")]
    private static extern nint MsgSendNint(nint receiver, nint selector);

    [DllImport("/usr/lib/libobjc.A.dylib", EntryPoint = "objc_msgSend")]
    private static extern void MsgSendLevel(nint receiver, nint selector, nint level);

    /// <summary>
    /// respondsToSelector: returns an Objective-C BOOL, which is read here as one byte.
    /// </summary>
    [DllImport("/usr/lib/libobjc.A.dylib", EntryPoint = "objc_msgSend")]
    private static extern byte MsgSendBool(nint receiver, nint selector, nint argument);

    /// <summary>
    /// HideDock plus HideMenuBar.
    /// </summary>
    public static nuint RemoteFullscreenOptions => unchecked((nuint)0x0000000A);

    /// <summary>
    /// Shared by every window, so nested Enter calls from several windows all count against one
    /// depth.
    /// </summary>
    private static readonly MacPresentationGate Gate = new();

    /// <summary>
    /// Overlapping windows and repeat fullscreen calls are not one-to-one, so reference count the
    /// option mask and only restore at the outermost exit.
    /// </summary>
    public static void Enter(nint platformHandle)
    {
        if (!OperatingSystem.IsMacOS())
        {
            return;
        }

        // Only the outermost Enter reads and replaces the mask, writing 0x0A (HideDock 2 plus
        // HideMenuBar 8). Inner calls only raise the depth.
        Gate.Enter(ReadPresentationOptions, RemoteFullscreenOptions, WritePresentationOptions);

        RaiseAboveDock(platformHandle);
    }

    public static void Exit(nint platformHandle)
    {
        if (!OperatingSystem.IsMacOS())
        {
            return;
        }

        // The level is restored on every Exit, separately from the presentation depth.
        RestoreLevel(platformHandle);

        // Returns false for inner exits and for an Exit with no matching Enter, so the saved mask
        // is written back only once.
        if (Gate.Exit(out nuint previous))
        {
            WritePresentationOptions(previous);
        }
    }

    private static readonly Dictionary<nint, nint> SavedLevels = [];

    private static void RaiseAboveDock(nint platformHandle)
    {
        nint window = ResolveWindow(platformHandle);
        // A window that is already saved is skipped, so a repeat Enter cannot overwrite its
        // original level with the raised one.
        if (window == nint.Zero || SavedLevels.ContainsKey(window))
        {
            return;
        }

        SavedLevels[window] = MsgSendNint(window, Sel("level"));
        MsgSendLevel(window, Sel("setLevel:"), AboveDockWindowLevel);
    }

    private static void RestoreLevel(nint platformHandle)
    {
        nint window = ResolveWindow(platformHandle);
        // Remove both fetches the saved level and forgets it, so a second Exit for the same window
        // changes nothing.
        if (window == nint.Zero || !SavedLevels.Remove(window, out nint saved))
        {
            return;
        }

        MsgSendLevel(window, Sel("setLevel:"), saved);
    }

    /// <summary>
    /// Avalonia hands back either the content view or the NSWindow depending on the handle kind.
    /// </summary>
    private static nint ResolveWindow(nint handle)
    {
        if (handle == nint.Zero)
        {
            return nint.Zero;
        }

        // Anything that answers setLevel: is treated as the window itself; otherwise the handle is
        // asked for its window.
        if (Responds(handle, "setLevel:"))
        {
            return handle;
        }

        if (!Responds(handle, "window"))
        {
            return nint.Zero;
        }

        return MsgSend(handle, Sel("window"));
    }

    private static bool Responds(nint handle, string selector)
    {
        nint name = Sel(selector);
        // The selector pointer is passed as the single argument to respondsToSelector:.
        return MsgSendBool(handle, Sel("respondsToSelector:"), name) != 0;
    }

    private static nuint ReadPresentationOptions()
    {
        nint application = MsgSend(GetClass("NSApplication"), Sel("sharedApplication"));
        // Returns zero if the shared application cannot be obtained, and Gate then saves that zero
        // and later writes it back.
        if (application != nint.Zero)
        {
            return MsgSendNuint(application, Sel("presentationOptions"));
        }
        return 0;
    }

    private static void WritePresentationOptions(nuint options)
    {
        nint application = MsgSend(GetClass("NSApplication"), Sel("sharedApplication"));
        if (application == nint.Zero)
        {
            return;
        }
        MsgSendOptions(application, Sel("setPresentationOptions:"), options);
    }
}
