/*
 * Uploads a local stream into an open SFTP file while several write requests are outstanding on
 * the SSH.NET session at once. The static constructor resolves the session's non-public members by
 * reflection and emits two dynamic methods, and IsSupported is true only when every piece Copy
 * needs was found. Copy loops on one thread: it reads a chunk into a single reused request buffer,
 * records the chunk in a ContiguousAckWindow, and sends it with a reply callback bound to an
 * AckRelay that carries the chunk's offset. Replies arrive through OnStatus under the same lock
 * the loop waits on. On stop, pause, disconnect or failure, outstanding requests get a bounded
 * wait and the remote file is cut back to the committed prefix.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using Renci.SshNet;
using Renci.SshNet.Sftp;

namespace SollaTro.Sync.Provider
{
    /// <summary>
    /// SSH.NET's SftpFileStream.Write sends one packet and waits for its reply,
    /// so every write costs a full round trip. This keeps up to MaxInFlightWrites
    /// write requests on the wire and advances the committed offset only by
    /// contiguous reply offsets. It reaches the SFTP session through reflection.
    /// </summary>
    internal static class SftpPipelinedUpload
    {
        /// <summary>Hard cap on outstanding write requests, which bounds memory and disk risk.</summary>
        public const int MaxInFlightWrites = 32;
        /// <summary>Write size.</summary>
        public const uint TransferBufferSize = 65536;
        /// <summary>How long to wait for a pending ack before dropping the pending offset</summary>
        private const int AckWaitTimeoutMs = 2000;

        /// <summary>
        /// Member handles are resolved once by their name strings; any of them is null when this
        /// build of the library lacks the member.
        /// </summary>
        private static readonly FieldInfo SessionField;
        private static readonly Type SessionType;
        private static readonly Type BufferType;
        private static readonly Type StatusType;
        private static readonly MethodInfo OptimalWriteLength;
        private static readonly MethodInfo RequestWrite;
        private static readonly Func<byte[], int, object> CreateBuffer;
        private static readonly DynamicMethod StatusRelay;
        private static readonly PropertyInfo ServerOffsetProp;
        private static readonly PropertyInfo DataLengthProp;
        private static readonly PropertyInfo DataProp;
        private static readonly PropertyInfo StatusCodeProp;
        private static readonly PropertyInfo ErrorMessageProp;

        static SftpPipelinedUpload()
        {
            SessionField = typeof(SftpClient).GetField("_sftpSession", BindingFlags.Instance | BindingFlags.NonPublic);
            SessionType = typeof(SftpClient).Assembly.GetType("Renci.SshNet.Sftp.SftpSession");
            BufferType = typeof(SftpClient).Assembly.GetType("Renci.SshNet.Sftp.Requests.SftpWriteRequestBuffer");
            StatusType = typeof(SftpClient).Assembly.GetType("Renci.SshNet.Sftp.Responses.SftpStatusResponse");
            // Asks the session for the write payload size it would use, so Copy can size its
            // packets the same way the library's own writes do.
            OptimalWriteLength = SessionType?.GetMethod("CalculateOptimalWriteLength",
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            RequestWrite = FindRequestWrite();
            CreateBuffer = CompileBufferCtor();
            StatusRelay = CompileStatusRelay();
            ServerOffsetProp = BufferType?.GetProperty("ServerFileOffset");
            DataLengthProp = BufferType?.GetProperty("DataLength");
            DataProp = BufferType?.GetProperty("Data");
            StatusCodeProp = StatusType?.GetProperty("StatusCode");
            ErrorMessageProp = StatusType?.GetProperty("ErrorMessage");
            // ErrorMessageProp is left out of this check because OnStatus reads it with a
            // null-conditional and falls back to a generic message.
            IsSupported = SessionField != null && SessionType != null && BufferType != null
                && StatusType != null && OptimalWriteLength != null && RequestWrite != null
                && CreateBuffer != null && StatusRelay != null && ServerOffsetProp != null
                && DataLengthProp != null && DataProp != null && StatusCodeProp != null;
        }

        /// <summary>False when this ssh.net build does not expose what pipelining needs.</summary>
        public static bool IsSupported { get; }

        /// <summary>True when a write request buffer fits one pipelined packet.</summary>
        internal static bool TryCreateWriteBuffer(byte[] handle, int capacity, out int dataLength)
        {
            dataLength = 0;
            // Builds a buffer with the given capacity and reads its Data segment; success needs a
            // backing array and at least capacity bytes of room.
            if (CreateBuffer == null || DataProp == null) return false;
            var buffer = CreateBuffer(handle, capacity);
            if (DataProp.GetValue(buffer) is not ArraySegment<byte> data) return false;
            dataLength = data.Count;
            return dataLength >= capacity && data.Array != null;
        }

        /// <summary>True when the status relay delegate can be bound to this build.</summary>
        internal static bool TryBindStatusRelay()
        {
            if (!IsSupported || StatusRelay == null || RequestWrite == null) return false;
            // Uses a throwaway relay at offset 0 to test whether the emitted method binds to
            // RequestWrite's callback parameter type, without sending anything.
            var relay = new AckRelay(0, (_, _) => { });
            return StatusRelay.CreateDelegate(RequestWrite.GetParameters()[1].ParameterType, relay) != null;
        }

        /// <summary>
        /// Streams up to totalBytes bytes from local into remote while keeping up to
        /// MaxInFlightWrites write requests on the wire. onCommitted is told each time
        /// the contiguous acked prefix grows. Returns false when paused, stopped or
        /// disconnected, truncating the remote to the committed prefix; rethrows
        /// write failures after truncating.
        /// </summary>
        public static bool Copy(SftpClient client, SftpFileStream remote, Stream local, long resumeOffset,
                                long totalBytes, Func<bool> isPaused, Func<bool> isStopped, Action<long> onCommitted)
        {
            if (!IsSupported || !TryGetSession(client, out var session))
                throw new NotSupportedException("This SSH.NET build has no pipelined SFTP write.");
            // The payload size is derived from the client's BufferSize and this file's handle.
            // Values outside 1 KiB to 256 KiB are refused rather than used.
            var packetPayload = (uint)OptimalWriteLength.Invoke(session, new object[] { client.BufferSize, remote.Handle });
            if (packetPayload < 1024 || packetPayload > 262144)
                throw new NotSupportedException("SFTP write packet size is outside the pipelined range.");

            var gate = new object();
            var window = new ContiguousAckWindow(resumeOffset);
            Exception fault = null;
            // A single request buffer and its payload segment are refilled for every chunk; only
            // the offset and length set on the buffer change between requests.
            var buffer = CreateBuffer(remote.Handle, (int)packetPayload);
            var payload = (ArraySegment<byte>)DataProp.GetValue(buffer);
            var readOffset = resumeOffset;
            // Starts one below the resume offset so the first pass reports it.
            var reported = resumeOffset - 1;
            void ReportCommitted()
            {
                long committed;
                lock (gate) committed = window.Committed;
                // onCommitted is only called when the committed value differs from the last
                // reported one.
                if (committed == reported) return;
                reported = committed;
                onCommitted(committed);
            }
            long stuckSince = 0;
            try
            {
                while (true)
                {
                    var stopped = isStopped();
                    var paused = isPaused();
                    var connected = IsAlive(client);
                    // The deadline is set once, when a stop, pause, disconnect or write failure is
                    // first seen; in-flight acks then get AckWaitTimeoutMs to arrive.
                    if ((stopped || paused || !connected || fault != null) && stuckSince == 0)
                        stuckSince = Environment.TickCount64 + AckWaitTimeoutMs;
                    // For example, a pause first seen at tick 10000 sets the deadline to 12000;
                    // from then on drainTimedOut is true, whatever later checks find.
                    var drainTimedOut = stuckSince != 0 && Environment.TickCount64 >= stuckSince;
                    int inFlight;
                    bool canceled;
                    lock (gate)
                    {
                        inFlight = window.PendingCount;
                        canceled = stopped || paused || !connected || fault != null;
                        // The loop waits, up to 100 ms per wake-up, while requests are outstanding
                        // and the deadline has not passed, in three cases: it is shutting down,
                        // every byte is already sent, or the window is full at MaxInFlightWrites.
                        // Monitor.Wait releases the lock, so OnStatus can run and pulse it.
                        if (inFlight > 0 && !drainTimedOut
                            && (canceled || readOffset >= totalBytes || inFlight >= MaxInFlightWrites))
                        {
                            Monitor.Wait(gate, 100);
                            continue;
                        }
                        // When shutting down or timed out, pending offsets that were never acked
                        // are dropped, so Committed stays at the last contiguous acked byte.
                        if (inFlight > 0 && (drainTimedOut || canceled))
                            window.ForgetAll();
                    }
                    ReportCommitted();
                    if (!connected || stopped || paused)
                    {
                        // Stop, pause and disconnect end with false instead of an exception, after
                        // the remote is truncated to the committed length.
                        Truncate(client, remote, ReadCommitted(gate, window), totalBytes);
                        return false;
                    }
                    // A recorded write failure is thrown here and reaches the outer catch, which
                    // drains and truncates before rethrowing.
                    if (fault != null) throw fault;
                    long committedNow;
                    int inFlightNow;
                    lock (gate) { committedNow = window.Committed; inFlightNow = window.PendingCount; }
                    // After all bytes are read, the loop keeps spinning until acks cover
                    // totalBytes. If nothing is outstanding yet committed is short, some chunk was
                    // never acknowledged, and that is reported as an error.
                    if (readOffset >= totalBytes)
                    {
                        if (committedNow >= totalBytes) return true;
                        if (inFlightNow == 0)
                            throw new IOException("SFTP upload ended with a gap in the acknowledged bytes.");
                        continue;
                    }
                    if (inFlightNow >= MaxInFlightWrites) continue;

                    // For example, with totalBytes 100000, a 32768-byte payload and readOffset
                    // 98304, take is 1696.
                    var take = (int)Math.Min((long)payload.Count, totalBytes - readOffset);
                    var read = local.Read(payload.Array, payload.Offset, take);
                    if (read <= 0) throw new EndOfStreamException("Local file ended before the expected length.");
                    var sentOffset = readOffset;
                    readOffset += read;
                    ServerOffsetProp.SetValue(buffer, (ulong)sentOffset);
                    DataLengthProp.SetValue(buffer, read);
                    var relay = new AckRelay(sentOffset, OnStatus);
                    var callback = StatusRelay.CreateDelegate(RequestWrite.GetParameters()[1].ParameterType, relay);
                    // The chunk is tracked before it is sent, so a reply that arrives before
                    // RequestWrite returns already has an entry to acknowledge.
                    lock (gate) window.Track(sentOffset, read);
                    try { RequestWrite.Invoke(session, new object[] { buffer, callback }); }
                    catch (TargetInvocationException ex)
                    {
                        lock (gate)
                        {
                            window.Forget(sentOffset);
                            // Only the first failure is kept; later ones are dropped so the
                            // rethrown exception is the original cause.
                            if (fault == null) fault = ex.InnerException ?? ex;
                            Monitor.PulseAll(gate);
                        }
                    }
                    catch (Exception ex)
                    {
                        lock (gate)
                        {
                            window.Forget(sentOffset);
                            if (fault == null) fault = ex;
                            Monitor.PulseAll(gate);
                        }
                    }

                    // OnStatus runs on whatever thread delivers the reply, which is why every
                    // access to window and fault is inside the lock.
                    void OnStatus(long statusOffset, object status)
                    {
                        lock (gate)
                        {
                            // Status code 0 is the SFTP OK status; any other code becomes the
                            // fault that the loop throws on its next pass.
                            if (Convert.ToInt32(StatusCodeProp.GetValue(status)) == 0)
                                window.Ack(statusOffset);
                            else
                            {
                                var message = ErrorMessageProp?.GetValue(status) as string;
                                fault ??= new IOException(string.IsNullOrEmpty(message) ? "SFTP write failed." : message);
                            }
                            Monitor.PulseAll(gate);
                        }
                    }
                }
            }
            catch
            {
                // On any exception, including a local short read, outstanding replies get one more
                // bounded chance before the remote is truncated and the exception is rethrown.
                Drain(gate, window, client, isStopped);
                Truncate(client, remote, ReadCommitted(gate, window), totalBytes);
                throw;
            }
        }

        private static bool TryGetSession(SftpClient client, out object session)
        {
            session = null;
            var value = SessionField?.GetValue(client);
            // A session object that exists while the client is not connected counts as
            // unavailable, so Copy fails with NotSupportedException.
            if (value is null || !IsAlive(client)) return false;
            session = value;
            return true;
        }

        private static void Drain(object gate, ContiguousAckWindow window, SftpClient client, Func<bool> isStopped)
        {
            var deadline = Environment.TickCount64 + AckWaitTimeoutMs;
            lock (gate)
            {
                // The wait ends early if the client disconnects or a stop is requested, because
                // replies can no longer be expected or are no longer wanted.
                while (window.PendingCount > 0 && IsAlive(client) && !isStopped() && Environment.TickCount64 < deadline)
                    Monitor.Wait(gate, 100);
                window.ForgetAll();
            }
        }

        private static long ReadCommitted(object gate, ContiguousAckWindow window)
        {
            lock (gate) return window.Committed;
        }

        private static void Truncate(SftpClient client, SftpFileStream remote, long committed, long totalBytes)
        {
            // Nothing is cut when the acked prefix already covers the whole file.
            if (committed >= totalBytes) return;
            // Truncation failures are swallowed so the caller still sees the original result,
            // either false or the rethrown exception.
            try
            {
                if (IsAlive(client)) remote.SetLength(committed);
            }
            catch (Exception) { }
        }

        private static bool IsAlive(SftpClient client)
        {
            // Any exception from IsConnected is treated as disconnected.
            try { return client.IsConnected; }
            catch (Exception) { return false; }
        }

        private static MethodInfo FindRequestWrite()
        {
            if (SessionType is null) return null;
            // Selects the RequestWrite overload with two parameters whose first is the buffer
            // type. The second parameter's type is what the callback delegate is created for.
            return SessionType.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .SingleOrDefault(method => method.Name == "RequestWrite" && method.GetParameters().Length == 2
                    && method.GetParameters()[0].ParameterType == BufferType);
        }

        private static Func<byte[], int, object> CompileBufferCtor()
        {
            // Looks for the buffer constructor with three parameters whose second is an int.
            var ctor = BufferType?.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .SingleOrDefault(candidate => candidate.GetParameters() is { Length: 3 } parameters
                    && parameters[1].ParameterType == typeof(int));
            var readOnlyImplicit = typeof(ReadOnlySpan<byte>).GetMethod("op_Implicit", BindingFlags.Static | BindingFlags.Public,
                null, new[] { typeof(byte[]) }, null);
            if (ctor is null || BufferType is null || readOnlyImplicit is null) return null;
            // The emitted method passes the handle as a ReadOnlySpan<byte> through its implicit
            // conversion, the capacity as the int, and a constant zero as the third argument, then
            // returns the new buffer as object.
            var method = new DynamicMethod("CreateSftpWriteBuffer", typeof(object),
                new[] { typeof(byte[]), typeof(int) }, typeof(SftpPipelinedUpload).Module, true);
            var il = method.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Call, readOnlyImplicit);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Ldc_I4_0);
            il.Emit(OpCodes.Newobj, ctor);
            il.Emit(OpCodes.Ret);
            return method.CreateDelegate<Func<byte[], int, object>>();
        }

        /// <summary>
        /// The response type is only known through reflection, so a C# lambda cannot be typed to
        /// match the callback. This method takes an AckRelay first, so binding it to a relay
        /// instance yields a delegate that accepts just the response and forwards it to
        /// AckRelay.Invoke.
        /// </summary>
        private static DynamicMethod CompileStatusRelay()
        {
            if (StatusType is null) return null;
            var method = new DynamicMethod("RelaySftpStatus", typeof(void), new[] { typeof(AckRelay), StatusType },
                typeof(SftpPipelinedUpload).Module, true);
            var il = method.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Call, typeof(AckRelay).GetMethod(nameof(AckRelay.Invoke))!);
            il.Emit(OpCodes.Ret);
            return method;
        }

        /// <summary>
        /// Each request gets its own relay, so the one OnStatus handler learns which chunk offset a
        /// reply belongs to.
        /// </summary>
        private sealed class AckRelay
        {
            private readonly long _offset;
            private readonly Action<long, object> _onStatus;

            public AckRelay(long offset, Action<long, object> onStatus)
            {
                _offset = offset;
                _onStatus = onStatus;
            }

            public void Invoke(object status) => _onStatus(_offset, status);
        }
    }
}
