/*
 * Runs one interactive SSH shell: ConnectAsync checks its input and connects on a worker thread,
 * opens an xterm-256color shell stream and starts a thread-pool read loop that raises Output with
 * each chunk and Closed when the stream ends or fails. Write and Resize act on the live stream
 * under _gate and are ignored before the connection is stored or after disposal. Dispose runs its
 * teardown once; if it runs while Connect is still working, Connect sees the flag and frees what
 * it built instead of storing it.
 */
using SollaTro.App.ViewModels.Main.Machine;
using Renci.SshNet;

namespace SollaTro.App.Services.Ssh;

public sealed class SshShellSession : IDisposable
{
    private readonly object _gate = new();
    private SshClient? _client;
    private ShellStream? _stream;
    private CancellationTokenSource? _readCancel;
    /// <summary>
    /// Last size given to Resize; zero means none yet, so Connect falls back to the size passed to
    /// ConnectAsync.
    /// </summary>
    private uint _columns;
    private uint _rows;
    /// <summary>
    /// Set to 1 only by Dispose through Interlocked.Exchange; Connect and the read loop check it.
    /// </summary>
    private int _disposed;

    /// <summary>
    /// Raised on the read-loop thread with a new array for each read, so a handler may keep it.
    /// </summary>
    public event Action<byte[]>? Output;

    /// <summary>
    /// Null when the stream reports end of data, otherwise the exception message; not raised when
    /// disposal ends the loop.
    /// </summary>
    public event Action<string?>? Closed;

    public Task ConnectAsync(SshConnectionInfo info, uint columns, uint rows, CancellationToken cancellationToken = default)
    {
        if (info == null) throw new ArgumentNullException(nameof(info));
        if (string.IsNullOrWhiteSpace(info.Host)) throw new InvalidOperationException("SSH host is empty.");
        if (info.Port is < 1 or > 65535) throw new InvalidOperationException("SSH port is invalid.");
        if (columns == 0 || rows == 0) throw new InvalidOperationException("SSH terminal size is invalid.");
        // The token only cancels the Task.Run scheduling; once Connect starts it runs to the end.
        return Task.Run(() => Connect(info, columns, rows), cancellationToken);
    }

    public void Write(ReadOnlySpan<byte> data)
    {
        if (data.IsEmpty) return;
        // ShellStream.Write takes an array, so the span is copied first.
        var buffer = data.ToArray();
        lock (_gate)
        {
            var stream = _stream;
            if (stream == null) return;
            // The stream disposes itself when the server ends the shell; input after that is dropped.
            try
            {
                stream.Write(buffer, 0, buffer.Length);
                stream.Flush();
            }
            catch (Exception ex) when (ex is ObjectDisposedException or Renci.SshNet.Common.SshException) { }
        }
    }

    public void Resize(uint columns, uint rows)
    {
        if (columns == 0 || rows == 0) return;
        lock (_gate)
        {
            _columns = columns;
            _rows = rows;
            ApplyWindowSize(_stream);
        }
    }

    public void Dispose()
    {
        // Second and later calls return at once.
        if (Interlocked.Exchange(ref _disposed, 1) != 0) return;
        ShellStream? stream;
        SshClient? client;
        CancellationTokenSource? readCancel;
        // Fields are detached under the lock so Write and Resize see null from now on; the slow
        // teardown happens outside it.
        lock (_gate)
        {
            stream = _stream;
            client = _client;
            readCancel = _readCancel;
            _stream = null;
            _client = null;
            _readCancel = null;
        }
        // Cancelling first makes the read loop treat the exception from the disposed stream as
        // expected, not as a Closed error.
        try { readCancel?.Cancel(); }
        catch (ObjectDisposedException) { }
        try { stream?.Dispose(); }
        catch (Exception) { }
        try
        {
            if (client is { IsConnected: true })
                client.Disconnect();
        }
        catch (Exception) { }
        try { client?.Dispose(); }
        catch (Exception) { }
        readCancel?.Dispose();
    }

    private void Connect(SshConnectionInfo info, uint columns, uint rows)
    {
        var keyboardInteractive = new KeyboardInteractiveAuthenticationMethod(info.Username);
        keyboardInteractive.AuthenticationPrompt += (_, e) =>
        {
            foreach (var prompt in e.Prompts)
                prompt.Response = info.Password;
        };
        var connectionInfo = new ConnectionInfo(
            info.Host,
            info.Port,
            info.Username,
            new PasswordAuthenticationMethod(info.Username, info.Password),
            keyboardInteractive)
        {
            Timeout = TimeSpan.FromSeconds(20)
        };
        var client = new SshClient(connectionInfo);
        client.KeepAliveInterval = TimeSpan.FromSeconds(30);
        client.HostKeyReceived += (_, e) => e.CanTrust = true;
        try
        {
            client.Connect();
            // Use terminal size if one was set before connect, otherwise the
            // view's initial dimensions.
            uint columnsValue, rowsValue;
            lock (_gate)
            {
                // For example, a Resize to 120x40 before connecting wins over a passed 80x24.
                columnsValue = _columns > 0 ? _columns : columns;
                rowsValue = _rows > 0 ? _rows : rows;
            }
            // Pixel size assumes 8x16 cells, so 80x24 gives 640x384; 32768 is the stream buffer
            // size.
            var stream = client.CreateShellStream(
                "xterm-256color", columnsValue, rowsValue,
                columnsValue * 8, rowsValue * 16, 32768);
            CancellationToken token;
            lock (_gate)
            {
                // Dispose ran during the connect and never saw these objects, so they are freed
                // here.
                if (Volatile.Read(ref _disposed) != 0)
                {
                    stream.Dispose();
                    client.Dispose();
                    return;
                }
                _client = client;
                _stream = stream;
                _readCancel = new CancellationTokenSource();
                token = _readCancel.Token;
                // Applies any Resize that arrived while connecting.
                ApplyWindowSize(stream);
            }
            // The loop holds its own stream and token, so clearing the fields does not stop it.
            ThreadPool.QueueUserWorkItem(_ => ReadLoop(stream, token));
        }
        catch
        {
            client.Dispose();
            throw;
        }
    }

    private void ApplyWindowSize(ShellStream? stream)
    {
        if (stream == null || _columns == 0 || _rows == 0) return;
        try { stream.ChangeWindowSize(_columns, _rows, _columns * 8, _rows * 16); }
        catch (Exception ex) when (ex is ObjectDisposedException or Renci.SshNet.Common.SshException) { }
    }

    private void ReadLoop(ShellStream stream, CancellationToken cancellationToken)
    {
        var buffer = new byte[8192];
        try
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                var count = stream.Read(buffer, 0, buffer.Length);
                // A zero count means the server ended the shell.
                if (count <= 0)
                {
                    Closed?.Invoke(null);
                    return;
                }
                var chunk = new byte[count];
                Buffer.BlockCopy(buffer, 0, chunk, 0, count);
                Output?.Invoke(chunk);
            }
        }
        catch when (cancellationToken.IsCancellationRequested || Volatile.Read(ref _disposed) != 0)
        {
            // expected when the session is being disposed
        }
        catch (Exception ex)
        {
            Closed?.Invoke(ex.Message);
        }
    }
}
