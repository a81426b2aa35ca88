using System.Diagnostics;
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Platform;
using SollaTro.Rdp;

namespace SollaTro.App.Views.Main.Machine;

/// <summary>
/// The remote desktop inside an RDP tab on Windows and Linux: a native child window in which a
/// FreeRDP client (xfreerdp, /parent-window) draws the remote screen. The client's output lines go
/// to LogLine (the tab's status log); its exit raises Disconnected.
/// </summary>
public sealed class FreeRdpHost : NativeControlHost
{
    private IPlatformHandle? _handle;
    private RdpConnectionOptions? _pending;
    private Process? _client;

    public event Action<string>? LogLine;
    public event EventHandler? Disconnected;

    /// <summary>The FreeRDP client program (FREERDP_CLIENT overrides it).</summary>
    public static string ClientProgram =>
        Environment.GetEnvironmentVariable("FREERDP_CLIENT") is { Length: > 0 } program ? program
        : OperatingSystem.IsWindows() ? "wfreerdp" : "xfreerdp";

    /// <summary>True while a client runs for the current connection.</summary>
    public bool IsConnected => _client is { HasExited: false };

    /// <summary>Starts the client for <paramref name="options"/>, now or as soon as the native window exists.</summary>
    public void Connect(RdpConnectionOptions options)
    {
        Disconnect();
        _pending = options;
        StartPending();
    }

    public void Disconnect()
    {
        _pending = null;
        var client = _client;
        _client = null;
        if (client is null) return;
        client.Exited -= OnClientExited;
        try
        {
            if (!client.HasExited) client.Kill();
        }
        catch (InvalidOperationException)
        {
        }
        client.Dispose();
    }

    /// <summary>The client keeps the size it started with; a layout change is only re-arranged here.</summary>
    public void RefreshEmbeddedLayout() => InvalidateArrange();

    public void RefreshEmbedded() => InvalidateVisual();

    /// <summary>The client's command line for <paramref name="options"/> in a window of the given id and size.</summary>
    public static IReadOnlyList<string> Arguments(RdpConnectionOptions options, nint window, int width, int height)
    {
        var args = new List<string>
        {
            "/parent-window:" + window.ToString(CultureInfo.InvariantCulture),
            $"/v:{options.Host}:{options.Port}",
            "/cert:ignore",
            $"/size:{Math.Max(width, 640)}x{Math.Max(height, 480)}",
        };
        if (options.Username.Length > 0) args.Add("/u:" + options.Username);
        if (options.Password.Length > 0) args.Add("/p:" + options.Password);
        if (options.Domain.Length > 0) args.Add("/d:" + options.Domain);
        if (options.IsGateway && options.GatewayHostname.Length > 0) args.Add("/g:" + options.GatewayHostname);
        return args;
    }

    protected override IPlatformHandle CreateNativeControlCore(IPlatformHandle parent)
    {
        _handle = base.CreateNativeControlCore(parent);
        StartPending();
        return _handle;
    }

    protected override void DestroyNativeControlCore(IPlatformHandle control)
    {
        Disconnect();
        _handle = null;
        base.DestroyNativeControlCore(control);
    }

    private void StartPending()
    {
        if (_handle is null || _pending is not { } options) return;
        _pending = null;
        var info = new ProcessStartInfo(ClientProgram)
        {
            RedirectStandardError = true,
            RedirectStandardOutput = true,
            UseShellExecute = false,
        };
        foreach (var arg in Arguments(options, _handle.Handle, (int)Bounds.Width, (int)Bounds.Height))
            info.ArgumentList.Add(arg);
        try
        {
            var client = new Process { StartInfo = info, EnableRaisingEvents = true };
            client.OutputDataReceived += (_, e) => { if (e.Data is { } line) LogLine?.Invoke(line); };
            client.ErrorDataReceived += (_, e) => { if (e.Data is { } line) LogLine?.Invoke(line); };
            client.Exited += OnClientExited;
            client.Start();
            client.BeginOutputReadLine();
            client.BeginErrorReadLine();
            _client = client;
            LogLine?.Invoke($"Connected → {ClientProgram} {options.Host}:{options.Port}");
        }
        catch (Exception ex) when (ex is System.ComponentModel.Win32Exception or InvalidOperationException)
        {
            LogLine?.Invoke($"error: {ClientProgram} could not start: {ex.Message}");
            Disconnected?.Invoke(this, EventArgs.Empty);
        }
    }

    private void OnClientExited(object? sender, EventArgs e)
    {
        if (ReferenceEquals(sender, _client))
            Disconnected?.Invoke(this, EventArgs.Empty);
    }
}
