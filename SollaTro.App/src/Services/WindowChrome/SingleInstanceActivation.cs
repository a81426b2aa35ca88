/*
 * Lets a second launch of the app ask the running instance to activate itself over a named pipe.
 * The running instance calls Start, which listens on a background task for one client at a time. A
 * new launch calls TryNotifyExisting, which connects and waits for a single byte. The server runs
 * the callback before writing that byte, so a true result means the callback has already run.
 * Dispose cancels the listener.
 */
using System;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using SollaTro.Core.Common;

namespace SollaTro.App.Services.WindowChrome;

    public sealed class SingleInstanceActivation : IDisposable
    {
        public const string DefaultPipeName = "SollaTro.Activate";

        readonly string _pipeName;
        CancellationTokenSource? _cts;

        public SingleInstanceActivation(string? pipeName = null)
        {
            _pipeName = string.IsNullOrWhiteSpace(pipeName) ? DefaultPipeName : pipeName!;
        }

        public void Start(Action onActivated)
        {
            ArgumentNullException.ThrowIfNull(onActivated);
            // A second Start is ignored while listening; once Dispose clears _cts, Start can
            // listen again.
            if (_cts is not null)
                return;

            _cts = new CancellationTokenSource();
            _ = Task.Run(() => ListenAsync(onActivated, _cts.Token));
        }

        public static bool TryNotifyExisting(TimeSpan timeout, string? pipeName = null)
        {
            var name = string.IsNullOrWhiteSpace(pipeName) ? DefaultPipeName : pipeName!;
            try
            {
                using var client = new NamedPipeClientStream(".", name, PipeDirection.InOut);
                client.Connect(timeout);
                var buffer = new byte[1];
                var readTask = client.ReadAsync(buffer, default).AsTask();
                // The timeout applies to the connect and to the read separately, so a call can
                // take up to twice the timeout.
                var delivered = readTask.Wait(timeout);
                // The result is true only when exactly one byte, equal to 1, arrived in time.
                return delivered && readTask.Result == 1 && buffer[0] == 1;
            }
            catch (TimeoutException)
            {
                return false;
            }
            catch (System.IO.IOException)
            {
                return false;
            }
            catch (AggregateException)
            {
                return false;
            }
        }

        async Task ListenAsync(Action onActivated, CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    // A new single-instance server is created for each connection and disposed
                    // after it, so a second client waits for the next pass of the loop.
                    await using var server = new NamedPipeServerStream(
                        _pipeName,
                        PipeDirection.InOut,
                        maxNumberOfServerInstances: 1,
                        PipeTransmissionMode.Byte,
                        PipeOptions.Asynchronous);
                    await server.WaitForConnectionAsync(cancellationToken).ConfigureAwait(false);
                    onActivated();
                    server.WriteByte(1);
                    await server.FlushAsync(cancellationToken).ConfigureAwait(false);
                    var ack = new byte[1];
                    // TryNotifyExisting writes nothing back, so this read ends when that client
                    // closes its end.
                    await server.ReadAsync(ack, cancellationToken).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (Exception ex)
                {
                    AppLog.Warn(GetType(), "Activate listener failed.", ex);
                    try
                    {
                        // The pause keeps a failure that repeats at once from spinning the loop;
                        // cancellation during the pause ends the loop.
                        await Task.Delay(200, cancellationToken).ConfigureAwait(false);
                    }
                    catch (OperationCanceledException)
                    {
                        break;
                    }
                }
            }
        }

        public void Dispose()
        {
            _cts?.Cancel();
            _cts?.Dispose();
            _cts = null;
        }
    }
