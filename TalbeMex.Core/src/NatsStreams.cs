/*
 * Maps subjects to the single TALBEMEX stream, marks the subjects that must reach every subscriber
 * rather than a shared queue, and builds durable names that are safe to use in NATS. IsAgentFanout
 * matches eight exact machine command subjects. IsLiveFanout accepts those, WebRTC signaling,
 * anything under desktop.user., desktop.broadcast. or admin.live., and four further exact
 * subjects.
 */
namespace TalbeMex.Core;

public static class NatsStreams
{
    /// <summary>
    /// The stream wildcards use NATS '&gt;', which matches one or more further tokens; subjects
    /// starting with admin., license. or api. fall under none of them.
    /// </summary>
    public const string TalbeMex = "TALBEMEX";

    /// <summary>TALBEMEX stream subject wildcards.</summary>
    public static readonly string[] Subjects =
    [
        "talbemex.>",
        "gpu.>",
        "desktop.>",
    ];

    public static string ForSubject(string subject)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(subject);
        // Every non-blank subject maps to the same stream; the subject is only validated.
        return TalbeMex;
    }

    /// <summary>Machine agent commands; fan-out per agent (not a shared queue).</summary>
    public static bool IsAgentFanout(string subject) =>
        subject is NatsSubjects.MachineDownloadVhdx or NatsSubjects.MachineUploadVhdx
            or NatsSubjects.PowerServerCommand
            or NatsSubjects.MachineBoot
            or NatsSubjects.MachineReset or NatsSubjects.MachineCommand
            or NatsSubjects.MachineShutdown
            or NatsSubjects.MachineBackup;

    /// <summary>Real-time signals that must reach every subscriber (agent, desktop, admin).</summary>
    public static bool IsLiveFanout(string subject) =>
        IsAgentFanout(subject)
        || IsWebRtcSignaling(subject)
        || subject.StartsWith("desktop.user.", StringComparison.Ordinal)
        || subject.StartsWith("desktop.broadcast.", StringComparison.Ordinal)
        || subject.StartsWith("admin.live.", StringComparison.Ordinal)
        || subject == NatsSubjects.SoftwareLicenseChanged
        || subject == NatsSubjects.DiskSyncCancel
        || subject == NatsSubjects.MachineTransferProgress
        || subject == NatsSubjects.ServerReportRefresh;

    /// <summary>
    /// This is a substring match, so subjects built by both NatsSubjects.WebRtcSignal and
    /// NatsSubjects.WebRtcReply qualify.
    /// </summary>
    public static bool IsWebRtcSignaling(string subject) =>
        subject.Contains(".webrtc.signal", StringComparison.Ordinal)
        || subject.Contains(".webrtc.reply.", StringComparison.Ordinal);

    /// <summary>NATS durable name segment: ASCII letters, digits, <c>-</c>, <c>_</c> only.</summary>
    public static string DurableName(string prefix, string instanceId, string subject, string? queueGroup = null)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(prefix);
        ArgumentException.ThrowIfNullOrWhiteSpace(subject);

        // A queueGroup, when given, replaces instanceId, and blank parts are dropped before
        // joining. For example, "talbemex", "PC 01" and "gpu.machine.boot" join to "talbemex-PC
        // 01-gpu.machine.boot", which the mapping below turns into
        // "talbemex-PC-01-gpu-machine-boot".
        var raw = string.Join('-', new[] { prefix, string.IsNullOrWhiteSpace(queueGroup) ? instanceId : queueGroup, subject }
            .Where(static p => !string.IsNullOrWhiteSpace(p)));
        var safe = new string(raw
            .Select(static c => char.IsAsciiLetterOrDigit(c) || c is '-' or '_' ? c : '-')
            .ToArray());

        // Collapses runs left by the mapping, such as "a..b" becoming "a--b", into single dashes.
        while (safe.Contains("--", StringComparison.Ordinal))
        {
            safe = safe.Replace("--", "-", StringComparison.Ordinal);
        }

        safe = safe.Trim('-');
        if (safe.Length == 0)
        {
            // This is reached when every character mapped to a dash, for example a prefix of
            // "...".
            safe = "talbemex";
        }

        if (safe.Length > 64)
        {
            // The name is cut to 64 characters, then any dashes the cut leaves at the end are
            // trimmed, so the result can be shorter than 64.
            return safe[..64].TrimEnd('-');
        }

        return safe;
    }
}
