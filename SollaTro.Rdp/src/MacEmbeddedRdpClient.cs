/*
 * Wraps one native FreeRDP session from the irdrpcore shim. TryCreate checks the platform, loads
 * the library, pins the instance with a GCHandle and passes that handle to the shim as the
 * callback context, and Start then runs the session. The shim calls back through three static
 * Cdecl functions, which recover the instance from the context and raise Connected, Frame or
 * Disconnected. Frames go through MacRdpFramePump, so subscribers get an owned copy on the UI
 * thread. The input methods pass straight to the native core, and Dispose stops and frees it and
 * then releases the handle.
 */
using System.Runtime.InteropServices;

namespace SollaTro.Rdp;

/// <summary>
/// In-process FreeRDP session that streams frames through a callback.
/// The surface is owned by the unmanaged library, so frames are copied out through
/// <see cref="MacRdpFramePump"/>.
/// </summary>
internal sealed class MacEmbeddedRdpClient : IDisposable
{
    /// <summary>
    /// Native session handle. It is nonzero from a successful create until Dispose, and IsRunning
    /// reports exactly that.
    /// </summary>
    private nint _core;
    /// <summary>
    /// Pins this instance so its address can travel through native code as the ctx value and be
    /// turned back into the object in From.
    /// </summary>
    private GCHandle _self;
    private readonly MacRdpFramePump _frames;
    private readonly MacRdpNative.CallbacksPlaceholder _callbacks;
    // The unmanaged side holds raw function pointers, so the delegates must stay rooted.
    private readonly OnConnectedDelegate _onConnected;
    private readonly OnImageDelegate _onImage;
    private readonly OnDisconnectedDelegate _onDisconnected;

    /// <summary>
    /// Connected and Disconnected are raised on whatever thread the shim calls back on, with no
    /// move to the UI thread. Only Frame arrives through the pump's dispatcher post.
    /// </summary>
    public event Action<int, int>? Connected;
    public event Action<byte[], int, int, int>? Frame;
    public event Action<string?>? Disconnected;

    public bool IsRunning => _core != nint.Zero;

    private MacEmbeddedRdpClient()
    {
        _onConnected = OnConnected;
        _onImage = OnImage;
        _onDisconnected = OnDisconnected;
        _frames = new MacRdpFramePump((pixels, width, height, stride) =>
            Frame?.Invoke(pixels, width, height, stride));
        // The function pointers come from the rooted delegate fields, so they stay valid for as
        // long as this object lives. The struct's clipboard slots are left zero.
        _callbacks = new MacRdpNative.CallbacksPlaceholder
        {
            OnConnected = Marshal.GetFunctionPointerForDelegate(_onConnected),
            OnImage = Marshal.GetFunctionPointerForDelegate(_onImage),
            OnDisconnected = Marshal.GetFunctionPointerForDelegate(_onDisconnected),
        };
    }

    /// <summary>
    /// On failure, client is null and error gives the reason. An error from the library load is
    /// passed through unchanged.
    /// </summary>
    public static bool TryCreate(RdpConnectionOptions options, int width, int height,
        out MacEmbeddedRdpClient? client, out string? error)
    {
        client = null;
        error = null;

        if (!OperatingSystem.IsMacOS())
        {
            error = "The in-process FreeRDP surface is macOS-only.";
            return false;
        }

        if (!MacRdpNative.TryLoad(out error))
        {
            return false;
        }

        var created = new MacEmbeddedRdpClient();
        // Allocated before Create because this handle is the context the shim hands back in every
        // callback.
        created._self = GCHandle.Alloc(created);
        // Runs on every create, before the native session is built.
        MacRdpNative.InitCrypto();

        // Blank gateway and domain values become null pointers, and the gateway is sent only when
        // IsGateway is set. Sizes are raised to at least 64, so a 0×0 request opens a 64×64
        // surface.
        created._core = MacRdpNative.Create(
            options.Host,
            options.Port,
            string.IsNullOrWhiteSpace(options.GatewayHostname) || !options.IsGateway ? null : options.GatewayHostname,
            options.Username,
            string.IsNullOrWhiteSpace(options.Domain) ? null : options.Domain,
            options.Password,
            Math.Max(width, 64),
            Math.Max(height, 64),
            created._callbacks,
            GCHandle.ToIntPtr(created._self));

        if (created._core == nint.Zero)
        {
            // The object is never returned on this path, so no Dispose will ever free the handle
            // and it must be released here.
            created._self.Free();
            error = "irdpcore_create failed.";
            return false;
        }

        client = created;
        return true;
    }

    public void Start() => MacRdpNative.Start(_core);

    public void Resize(int width, int height) => MacRdpNative.Resize(_core, width, height);

    public void MouseMove(int x, int y) => MacRdpNative.MouseMove(_core, x, y);

    public void MouseButton(int button, bool down, int x, int y) =>
        MacRdpNative.MouseButton(_core, button, down, x, y);

    public void Scroll(int steps, int x, int y) => MacRdpNative.Scroll(_core, steps, x, y);

    public void KeyUnicode(ushort unicode, bool down) => MacRdpNative.KeyUnicode(_core, unicode, down);

    public void KeySpecial(int key, bool down) => MacRdpNative.KeySpecial(_core, key, down);

    public void Dispose()
    {
        // Swapping the handle to zero first makes a second Dispose a no-op and makes IsRunning
        // false before the native teardown starts.
        var core = _core;
        _core = nint.Zero;
        if (core != nint.Zero)
        {
            // Stop before Free so no callback can target this context once Free has torn it down.
            MacRdpNative.Stop(core);
            MacRdpNative.Free(core);
        }
        // This guard covers a repeat Dispose, because freeing a handle that is already released
        // throws.
        if (_self.IsAllocated)
        {
            _self.Free();
        }
    }

    /// <summary>
    /// Returns null when the target is not this type, and each callback then drops its event.
    /// </summary>
    private static MacEmbeddedRdpClient? From(nint ctx) =>
        (GCHandle.FromIntPtr(ctx).Target as MacEmbeddedRdpClient);

    private static void OnConnected(nint ctx, int width, int height) =>
        From(ctx)?.Connected?.Invoke(width, height);

    /// <summary>
    /// The copy out of the shim's surface happens here on the native thread, inside Submit, before
    /// the surface can be overwritten.
    /// </summary>
    private static void OnImage(nint ctx, nint bgra, int width, int height, int stride) =>
        From(ctx)?._frames.Submit(bgra, width, height, stride);

    private static void OnDisconnected(nint ctx, nint error)
    {
        // A null pointer means there is no error text; otherwise the message is read as a
        // null-terminated UTF-8 string.
        string? message = error == nint.Zero
            ? null
            : Marshal.PtrToStringUTF8(error);
        From(ctx)?.Disconnected?.Invoke(message);
    }

    /// <summary>
    /// Cdecl must match how the shim calls these pointers, and each signature mirrors one callback
    /// slot.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate void OnConnectedDelegate(nint ctx, int width, int height);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate void OnDisconnectedDelegate(nint ctx, nint error);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate void OnImageDelegate(
        nint ctx, nint bgra, int width, int height, int stride);
}
