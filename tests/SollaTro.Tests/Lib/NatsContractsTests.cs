/*
 * Pins the wire contracts shared over NATS. These are the desktop subject names and their per-user
 * matching, the JSON format (camelCase, numeric enums, UTC times), the secret box for sealed
 * values, and the mapping of transfer progress onto the desktop envelope.
 */
using System.Security.Cryptography;
using System.Text;
using TalbeMex.Core;

namespace SollaTro.Tests.Lib;

public class NatsContractsTests
{
    [Fact]
    public void DesktopSubjectIsBuiltAndClassifiedForItsUserOnly()
    {
        var subject = NatsSubjects.DesktopUserMachineStatus("u42");

        Assert.Equal("desktop.user.u42.machine-status", subject);
        // A subject is expected to match only when both the user id and the topic agree; either
        // one differing gives false.
        Assert.True(NatsSubjects.IsDesktopUserSubject(subject, "u42", "machine-status"));
        Assert.False(NatsSubjects.IsDesktopUserSubject(subject, "u43", "machine-status"));
        Assert.False(NatsSubjects.IsDesktopUserSubject(subject, "u42", "balance"));
        Assert.Equal("desktop.user.u42.>", NatsSubjects.DesktopUserWildcard("u42"));
        // An id of 0 is expected to be rejected as out of range.
        Assert.Throws<ArgumentOutOfRangeException>(() => NatsSubjects.WebRtcSignal(0));
    }

    [Fact]
    public void WireFormatIsCamelCaseWithNumericEnumsAndUtcTimes()
    {
        var at = new DateTimeOffset(2026, 1, 2, 3, 4, 5, TimeSpan.Zero);
        var sent = new DesktopMachineStatusChanged { MachineId = 7, Status = MachineStatus.ShutDown, Online = true, At = at };

        // The message is serialized once as text for inspection and once as bytes for the round
        // trip.
        var json = NatsJson.SerializeToString(sent);
        var back = NatsJson.Deserialize<DesktopMachineStatusChanged>(NatsJson.Serialize(sent));

        Assert.Contains("\"machineId\":7", json);
        // MachineStatus.ShutDown goes out as its number, 3, rather than its name.
        Assert.Contains("\"status\":3", json);
        Assert.Equal(at, back!.At);
        Assert.Equal(MachineStatus.ShutDown, back.Status);
        // An empty payload is expected to deserialize to null rather than throw.
        Assert.Null(NatsJson.Deserialize<DesktopMachineStatusChanged>(ReadOnlyMemory<byte>.Empty));

        // A DateTime without a zone on the wire is read as UTC, not as local time.
        var read = NatsJson.Deserialize<DateTime>(Encoding.UTF8.GetBytes("\"2026-01-02T03:04:05\""));
        // The zone-less time keeps hour 3 and is labelled UTC, with no local-offset shift.
        Assert.Equal(DateTimeKind.Utc, read.Kind);
        Assert.Equal(3, read.Hour);
    }

    [Fact]
    public void AsUtcTakesUnspecifiedAsUtcAndConvertsLocal()
    {
        var unspecified = new DateTime(2026, 5, 6, 7, 8, 9, DateTimeKind.Unspecified);
        var local = new DateTime(2026, 5, 6, 7, 8, 9, DateTimeKind.Local);

        // An unspecified time keeps its ticks and is relabelled UTC, while a local time is
        // converted.
        Assert.Equal(DateTimeKind.Utc, UtcJson.AsUtc(unspecified).Kind);
        Assert.Equal(unspecified.Ticks, UtcJson.AsUtc(unspecified).Ticks);
        Assert.Equal(local.ToUniversalTime(), UtcJson.AsUtc(local));
    }

    [Fact]
    public void SecretIsSealedAndOpenedOnlyWithTheSameKey()
    {
        var sealedValue = NatsSecretBox.Seal("p@ss", "key-1");

        // A sealed value starts with Prefix and does not contain the plain text.
        Assert.StartsWith(NatsSecretBox.Prefix, sealedValue);
        Assert.DoesNotContain("p@ss", sealedValue);
        Assert.Equal("p@ss", NatsSecretBox.Open(sealedValue, "key-1"));
        // Unseal passes a value without the prefix through unchanged, whereas Open throws on it.
        Assert.Equal("plain", NatsSecretBox.Unseal("plain", "key-1"));
        // A wrong key, an unsealed value and a too-short sealed body are expected to throw
        // CryptographicException; ThrowsAny also accepts subclasses for the wrong key.
        Assert.ThrowsAny<CryptographicException>(() => NatsSecretBox.Open(sealedValue, "key-2"));
        Assert.Throws<CryptographicException>(() => NatsSecretBox.Open("p@ss", "key-1"));
        Assert.Throws<CryptographicException>(() => NatsSecretBox.Open(NatsSecretBox.Prefix + "AAAA", "key-1"));
    }

    [Theory]
    [InlineData(DataTransferStatus.Running, 1, false)]
    [InlineData(DataTransferStatus.Succeeded, 2, true)]
    [InlineData(DataTransferStatus.Failed, 3, true)]
    [InlineData(DataTransferStatus.Cancelled, 4, true)]
    [InlineData(DataTransferStatus.Queued, 0, false)]
    public void TransferProgressBecomesTheDesktopEnvelope(DataTransferStatus status, int desktopStatus, bool done)
    {
        // Machine 9 and stage 2 pass straight into the envelope. Statuses map Queued 0, Running 1,
        // Succeeded 2, Failed 3 and Cancelled 4, and only the last three count as done.
        var env = DataTransferDesktopProgress.ToEnvelope(new DataTransferProgressMessage
        {
            JobId = 5, Status = status, BytesTransferred = 10, TotalBytes = 20,
            FilesTransferred = 1, TotalFiles = 3_000_000_000,
        }, 9, 2);

        Assert.Equal((9, 2), (env.MachineId, env.Stage));
        Assert.Equal((desktopStatus, done), (env.Message.Status, env.Message.IsDone));
        Assert.Equal((10L, 20L, 1), (env.Message.ByteTransferred, env.Message.TotalByte, env.Message.FileTransferred));
        // 3,000,000,000 total files exceeds the int range and is expected to be clamped to
        // int.MaxValue.
        Assert.Equal(int.MaxValue, env.Message.TotalFile);
    }
}
