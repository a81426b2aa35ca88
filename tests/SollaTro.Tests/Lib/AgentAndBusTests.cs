/*
 * Covers TalbeMex.Core pieces used by the agent and the bus. These are NatsBus over an in-memory
 * INatsClient, sealing of SFTP passwords, agent command payloads built from a machine,
 * usage-session closing, version checks and WebRTC port normalization. LoopbackClient replaces the
 * network transport. PublishAsync calls, in order, each handler registered for the exact subject,
 * and every subscription returns the client itself as its handle, so nothing is ever unsubscribed.
 */
using TalbeMex.Core;

namespace SollaTro.Tests.Lib;

public class AgentAndBusTests
{
    /// <summary>In-memory transport: a publish reaches every handler subscribed to the same subject.</summary>
    private sealed class LoopbackClient : INatsClient
    {
        /// <summary>
        /// Subscriptions are kept in registration order, and subjects are compared as exact
        /// strings, so a wildcard subject matches nothing here.
        /// </summary>
        private readonly List<(string Subject, Func<string, ReadOnlyMemory<byte>, CancellationToken, Task> Handler)> _subs = [];
        public bool IsConnected { get; private set; }
        public Task ConnectAsync(CancellationToken cancellationToken = default) { IsConnected = true; return Task.CompletedTask; }
        public async Task PublishAsync(string subject, ReadOnlyMemory<byte> payload, CancellationToken cancellationToken = default)
        {
            // ToArray copies the matches first, so a handler that subscribes during delivery does
            // not change the list being iterated.
            foreach (var (s, h) in _subs.Where(s => s.Subject == subject).ToArray()) await h(subject, payload, cancellationToken);
        }
        /// <summary>
        /// The payload-only overload wraps its handler to drop the subject and then reuses the
        /// other overload.
        /// </summary>
        public Task<IAsyncDisposable> SubscribeAsync(string subject, Func<ReadOnlyMemory<byte>, CancellationToken, Task> handler,
            NatsSubscribeOptions options, CancellationToken cancellationToken = default) =>
            SubscribeAsync(subject, (_, p, ct) => handler(p, ct), options, cancellationToken);
        public Task<IAsyncDisposable> SubscribeAsync(string subject, Func<string, ReadOnlyMemory<byte>, CancellationToken, Task> handler,
            NatsSubscribeOptions options, CancellationToken cancellationToken = default)
        {
            _subs.Add((subject, handler));
            // Handing back the client as the disposable makes disposing a subscription a no-op.
            return Task.FromResult<IAsyncDisposable>(this);
        }
        public ValueTask DisposeAsync() => ValueTask.CompletedTask;
    }

    [Fact]
    public async Task BusDeliversTypedMessagesAndSkipsEmptyPayloads()
    {
        var client = new LoopbackClient();
        INatsBus bus = new NatsBus(client);
        var got = new List<(string, DesktopBalanceChanged)>();
        await bus.SubscribeAsync<DesktopBalanceChanged>("desktop.user.u1.balance", (s, m, _) => { got.Add((s, m)); return Task.CompletedTask; });

        await bus.PublishAsync("desktop.user.u1.balance", new DesktopBalanceChanged { UserId = "u1" });
        // An empty payload published straight on the client reaches the bus's handler but is
        // expected to be skipped, so only the first message is recorded.
        await client.PublishAsync("desktop.user.u1.balance", ReadOnlyMemory<byte>.Empty);

        // The bus is expected to have connected the client on its own.
        Assert.True(client.IsConnected);
        var (subject, message) = Assert.Single(got);
        Assert.Equal(("desktop.user.u1.balance", "u1"), (subject, message.UserId));
        // A blank subject is expected to be rejected with ArgumentException.
        await Assert.ThrowsAsync<ArgumentException>(() => bus.PublishAsync(" ", 1));
    }

    [Fact]
    public void SftpPasswordTravelsSealedAndOpensWithTheKey()
    {
        var account = new Account { Id = "u1", UserName = "ann", HomeDirectory = "/home/ann", UserCode = 7 };

        // Sealing an already sealed password is expected to leave it unchanged, and opening with
        // the same key restores the plain text with the other fields intact.
        var sent = SftpUserSyncMessage.FromAccount(account, "s3cret", "create").SealPassword("k");

        Assert.True(NatsSecretBox.IsSealed(sent.Password));
        Assert.Equal(sent.Password, sent.SealPassword("k").Password);
        var opened = sent.OpenPassword("k");
        Assert.Equal(("s3cret", "ann", "/home/ann", 7), (opened.Password, opened.UserName, opened.HomeDirectory, opened.UserCode));
    }

    [Fact]
    public void AgentCommandCarriesTheMachineAndFallsBackWhereBlank()
    {
        // VhdxPath is blank, so the payload's path is expected to come from DownloadPath.
        var machine = new Machine { Id = 5, ServerId = 2, Name = "m", VhdxPath = " ", DownloadPath = @"\\nas\d.vhdx", Status = 0 };
        var command = new MachineCommand { Id = 9, CommandCode = MachineCommandCode.Boot };

        var message = AgentCommandPayload.From(command, machine, "boot", "aa:bb:cc:dd:ee:ff");

        Assert.Equal((9, 2, "m", @"\\nas\d.vhdx"), (message.CommandId, message.ServerId, message.ImageName, message.DownloadPath));
        // ToImage keeps the status it is given, while ToGuest is expected to report Running on
        // port 3389.
        Assert.Equal(MachineStatus.Saved, AgentCommandPayload.ToImage(message, MachineStatus.Saved).Status);
        var guest = AgentCommandPayload.ToGuest(message);
        Assert.Equal((MachineStatus.Running, 3389), (guest.Status, guest.LocalPort));
    }

    [Fact]
    public void UsageSessionClosesOnceAndNeverRunsBackwards()
    {
        var start = new DateTimeOffset(2026, 1, 1, 10, 0, 0, TimeSpan.Zero);
        var machine = new Machine { FixedRental = false, Billed = true };

        machine.BeginNewBootSession();
        // Before StartTime is set there is no session to close, so this returns false.
        Assert.False(machine.CloseUsageSession(start));
        machine.StartTime = start;

        // A close 90.7 s after start records 90 whole seconds and returns true, and a second close
        // returns false, leaving the machine Starting and no longer billed.
        Assert.True(machine.CloseUsageSession(start.AddSeconds(90.7)));
        Assert.Equal(90, machine.UpTimeSeconds);
        Assert.False(machine.CloseUsageSession(start.AddHours(1)));
        Assert.Equal((MachineStatus.Starting, false), (machine.Status, machine.Billed));
        // A default DateTimeOffset does not count as a usage instant.
        Assert.False(Machine.HasUsageInstant(default));
    }

    /// <summary>
    /// Equal versions that differ only by a trailing .0, or a non-numeric current version such as
    /// latest, need no update; a missing or non-numeric stored version does.
    /// </summary>
    [Theory]
    [InlineData("1.2.3", "1.2.3.0", false)]
    [InlineData("1.2.3", "1.2.4", true)]
    [InlineData(null, "1.2", true)]
    [InlineData("1.2", "latest", false)]
    [InlineData("beta", "1.0", true)]
    public void BootAgentUpdatesOnlyToAnotherKnownVersion(string? stored, string current, bool expected)
    {
        Assert.Equal(expected, VmBootVersion.NeedsUpdate(stored, current));
    }

    /// <summary>
    /// The rows pin 2.1.0 to 2100 and 2.1.145 to 21145, and an unparsable version gives 0.
    /// </summary>
    [Theory]
    [InlineData("2.1.0", 2100)]
    [InlineData("2.1.145", 21145)]
    [InlineData("x", 0)]
    public void SyncAppVersionBecomesItsCode(string version, int code)
    {
        Assert.Equal(code, DorvoNexSyncVersion.ToVersionCode(version));
    }

    /// <summary>
    /// An odd port is stepped down to even (50001 to 50000), while 0, 1 and 70000 (above 65535)
    /// fall back to DefaultUdpPort.
    /// </summary>
    [Theory]
    [InlineData(50001, 50000)]
    [InlineData(0, WebRtcMediaPorts.DefaultUdpPort)]
    [InlineData(70000, WebRtcMediaPorts.DefaultUdpPort)]
    [InlineData(1, WebRtcMediaPorts.DefaultUdpPort)]
    public void WebRtcMediaPortIsAnEvenValidPort(int requested, int expected)
    {
        Assert.Equal(expected, WebRtcMediaPorts.Normalize(requested));
    }
}
