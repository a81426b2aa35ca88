/*
 * Declares the entry points of the irdrpcore shim around FreeRDP and locates the library at run
 * time. TryLoad must succeed before any import is called. It finds the dylib next to the app,
 * checks that it can be loaded, and installs an assembly-wide resolver that maps the import name
 * to that path. The session calls all take the core handle returned by Create.
 */
using System.Reflection;
using System.Runtime.InteropServices;

namespace SollaTro.Rdp;

/// <summary>
/// P/Invoke bindings for the libirdrpcore shim around FreeRDP.
/// </summary>
internal static class MacRdpNative
{
    private const string Lib = "irdrpcore";
    /// <summary>
    /// Set once the resolver is installed. An assembly accepts only one DllImport resolver, so
    /// later calls return early instead of registering again.
    /// </summary>
    private static bool _loaded;

    [DllImport(Lib, EntryPoint = "irdpcore_init_crypto")]
    public static extern void InitCrypto();

    /// <summary>
    /// Strings are sent as null-terminated UTF-8, and a null gateway or domain arrives as a null
    /// pointer. The callbacks struct is passed by value.
    /// </summary>
    [DllImport(Lib, EntryPoint = "irdpcore_create")]
    public static extern nint Create(
        [MarshalAs(UnmanagedType.LPUTF8Str)] string host,
        int port,
        [MarshalAs(UnmanagedType.LPUTF8Str)] string? gatewayHost,
        [MarshalAs(UnmanagedType.LPUTF8Str)] string user,
        [MarshalAs(UnmanagedType.LPUTF8Str)] string? domain,
        [MarshalAs(UnmanagedType.LPUTF8Str)] string pass,
        int width,
        int height,
        CallbacksPlaceholder cb,
        nint ctx);

    [DllImport(Lib, EntryPoint = "irdpcore_start")]
    public static extern void Start(nint core);

    [DllImport(Lib, EntryPoint = "irdpcore_stop")]
    public static extern void Stop(nint core);

    [DllImport(Lib, EntryPoint = "irdpcore_free")]
    public static extern void Free(nint core);

    [DllImport(Lib, EntryPoint = "irdpcore_resize")]
    public static extern void Resize(nint core, int width, int height);

    [DllImport(Lib, EntryPoint = "irdpcore_mouse_move")]
    public static extern void MouseMove(nint core, int x, int y);

    /// <summary>
    /// I1 marshals the bool as one byte, matching a C bool parameter.
    /// </summary>
    [DllImport(Lib, EntryPoint = "irdpcore_mouse_button")]
    public static extern void MouseButton(
        nint core, int button, [MarshalAs(UnmanagedType.I1)] bool down, int x, int y);

    [DllImport(Lib, EntryPoint = "irdpcore_scroll")]
    public static extern void Scroll(nint core, int steps, int x, int y);

    [DllImport(Lib, EntryPoint = "irdpcore_key_unicode")]
    public static extern void KeyUnicode(nint core, ushort unicode, [MarshalAs(UnmanagedType.I1)] bool down);

    [DllImport(Lib, EntryPoint = "irdpcore_key_special")]
    public static extern void KeySpecial(nint core, int key, [MarshalAs(UnmanagedType.I1)] bool down);

    /// <summary>
    /// Point the shim at the dylib before its first P/Invoke.
    /// </summary>
    public static bool TryLoad(out string? error)
    {
        error = null;
        if (_loaded)
        {
            return true;
        }

        string? path = ResolveLibrary();
        if (path is null)
        {
            error =
                "libirdrpcore.dylib was not found. On a Mac, run " +
                "App/Client/SollaTro.Rdp/Native/mac/build-libirdrpcore.sh " +
                "(brew install freerdp openssl@3) and place the dylib in rdp-mac next to the app.";
            return false;
        }

        // Loading up front turns a damaged or wrong-architecture file into an error string here,
        // instead of a failure at the first imported call.
        if (!NativeLibrary.TryLoad(path, out _))
        {
            error = $"{path} could not be loaded; it may be damaged or built for another architecture.";
            return false;
        }
        // Other library names get zero, which leaves them to the default probing.
        NativeLibrary.SetDllImportResolver(
            typeof(MacRdpNative).Assembly,
            (name, _, _) => name == Lib ? NativeLibrary.Load(path) : nint.Zero);
        _loaded = true;
        return true;
    }

    private static string? ResolveLibrary()
    {
        // The rdp-mac subfolder is tried before the app's own directory, and the first file that
        // exists is used.
        string[] candidates =
        [
            Path.Combine(AppContext.BaseDirectory, "rdp-mac", "libirdrpcore.dylib"),
            Path.Combine(AppContext.BaseDirectory, "libirdrpcore.dylib"),
        ];
        foreach (string candidate in candidates)
        {
            if (File.Exists(candidate))
            {
                return candidate;
            }
        }
        return null;
    }

    /// <summary>
    /// Field order and count set the layout the shim reads, one function pointer per slot.
    /// MacEmbeddedRdpClient fills the first three.
    /// </summary>
    public struct CallbacksPlaceholder
    {
        public nint OnConnected;
        public nint OnImage;
        public nint OnDisconnected;
        public nint OnClipboardRemoteData;
        public nint OnClipboardDataRequested;
    }
}
