/*
 * Turns one incoming NATS message (subject plus raw JSON bytes) into a typed desktop event, or
 * returns null when the message is not for the current user or carries nothing usable. Route tests
 * the subject against a fixed sequence of checks: exact broadcast subjects, per-user subjects via
 * NatsSubjects.IsDesktopUserSubject, and suffix subjects that fall back to reading the user id
 * from the payload. Transfer messages try the application transfer object, then the flat progress
 * form, then disk-sync progress. The class keeps no state between calls.
 */
using System.Text.Json;
using TalbeMex.Core;
using SollaTro.Core.Entity.Application;

namespace SollaTro.Core.Realtime;

public static class DesktopRealtimeRouter
{
    /// <summary>
    /// The first matching branch wins, so reordering the checks changes which event a subject
    /// produces.
    /// </summary>
    public static DesktopRealtimeEvent? Route(string subject, ReadOnlyMemory<byte> payload, string? currentUserId)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(subject);

        // The broadcast banner carries no data, so the payload is not read.
        if (string.Equals(subject, "desktop.broadcast.banner", StringComparison.Ordinal))
        {
            return new DesktopBannerUpdatedEvent();
        }

        if (string.Equals(subject, "desktop.broadcast.server-report", StringComparison.Ordinal))
        {
            var report = NatsJson.Deserialize<List<EventServerStatusEntity>>(payload);
            // A null or empty server list yields no event rather than an empty report.
            if (report is not { Count: > 0 }) return null;
            return new DesktopServerReportEvent(report);
        }

        if (NatsSubjects.IsDesktopUserSubject(subject, currentUserId, "machine-status"))
        {
            // If the payload deserializes to null, the fallbacks below still produce an event:
            // machine 0, ShutDown, Online true, progress 0, not transferring, and a default
            // timestamp.
            var m = NatsJson.Deserialize<DesktopMachineStatusChanged>(payload);
            return new DesktopMachineStatusChangedEvent(
                m?.MachineId ?? 0,
                m?.Status ?? MachineStatus.ShutDown,
                m?.Online ?? true,
                m?.LoadingProgress ?? 0,
                m?.VhdxTransferring ?? false,
                m?.At ?? default,
                m?.Reason);
        }

        // A message matches either on the user's own balance subject or on any subject ending in
        // ".balance" whose payload names the same user. For example, "x.balance" carrying UserId
        // "42" reaches only a client whose currentUserId is "42".
        if (NatsSubjects.IsDesktopUserSubject(subject, currentUserId, "balance")
            || (subject.EndsWith(".balance", StringComparison.Ordinal)
                && PayloadUserMatches(payload, currentUserId)))
        {
            return new DesktopBalanceChangedEvent();
        }

        // Notifications reuse PayloadUserMatches, which reads the payload as DesktopBalanceChanged
        // only to get its UserId.
        if (NatsSubjects.IsDesktopUserSubject(subject, currentUserId, "notification")
            || (subject.EndsWith(".notification", StringComparison.Ordinal)
                && PayloadUserMatches(payload, currentUserId)))
        {
            return new DesktopNotificationChangedEvent();
        }

        if (NatsSubjects.IsDesktopUserSubject(subject, currentUserId, "banner"))
        {
            return new DesktopBannerUpdatedEvent();
        }

        if (NatsSubjects.IsDesktopUserSubject(subject, currentUserId, "server-report"))
        {
            var report = NatsJson.Deserialize<List<EventServerStatusEntity>>(payload);
            if (report is not { Count: > 0 }) return null;
            return new DesktopServerReportEvent(report);
        }

        if (NatsSubjects.IsDesktopUserSubject(subject, currentUserId, "transfer"))
        {
            // The cast lets ?? join the two event types, so disk sync is tried only when no
            // transfer event was mapped.
            return MapTransfer(payload)
                ?? (DesktopRealtimeEvent?)MapUserDiskSync(payload, currentUserId);
        }

        if (string.Equals(subject, "talbemex.sync.progress", StringComparison.Ordinal))
        {
            var m = NatsJson.Deserialize<DiskSyncProgressMessage>(payload);
            // The message's UserId must equal currentUserId exactly, whereas on the user transfer
            // subject a blank UserId is also accepted.
            if (m is null || !string.Equals(m.UserId, currentUserId, StringComparison.Ordinal)) return null;
            return new DesktopDiskSyncProgressEvent(m);
        }

        return null;
    }

    private static DesktopTransferProgressEvent? MapTransfer(ReadOnlyMemory<byte> payload)
    {
        // 优先：TalbeMex 发布的传输对象。
        var app = NatsJson.Deserialize<EventTransferWithImageObject>(payload);
        // The payload is accepted as a transfer object only when its Message is present; otherwise
        // the flat form is tried.
        if (app?.Message is not null)
        {
            return new DesktopTransferProgressEvent(app);
        }

        // 扁平 DataTransferProgressMessage（jobId + totalBytes）：仅在包含扁平字段时映射，避免误解析。
        if (!HasJsonProperty(payload, "totalBytes"))
        {
            return null;
        }

        var flat = NatsJson.Deserialize<DataTransferProgressMessage>(payload);
        // A missing or non-positive JobId means the payload is not a flat progress message.
        if (flat is null || flat.JobId <= 0)
        {
            return null;
        }

        // Both extra arguments are passed as 0. The fields are then copied one by one, and Status
        // is cast between the two enum types by numeric value.
        var env = DataTransferDesktopProgress.ToEnvelope(flat, 0, 0);
        return new DesktopTransferProgressEvent(new EventTransferWithImageObject
        {
            MachineId = env.MachineId,
            Stage = env.Stage,
            Message = new SollaTro.Core.Entity.TransferWithImage.ProgressJobEntity
            {
                TotalFile = env.Message.TotalFile,
                FileTransferred = env.Message.FileTransferred,
                TotalByte = env.Message.TotalByte,
                ByteTransferred = env.Message.ByteTransferred,
                Status = (SollaTro.Core.Enums.TransferWithImage.JobTransferWithImageStatus)env.Message.Status,
                Type = env.Message.Type,
                DesPath = env.Message.DesPath,
                IsDone = env.Message.IsDone,
            },
        });
    }

    private static DesktopDiskSyncProgressEvent? MapUserDiskSync(ReadOnlyMemory<byte> payload, string? currentUserId)
    {
        var m = NatsJson.Deserialize<DiskSyncProgressMessage>(payload);
        // A blank UserId is treated as the current user's, because this path runs only for the
        // user's own transfer subject.
        if (m is null || (!string.IsNullOrWhiteSpace(m.UserId)
            && !string.Equals(m.UserId, currentUserId, StringComparison.Ordinal)))
        {
            return null;
        }

        return new DesktopDiskSyncProgressEvent(m);
    }

    private static bool PayloadUserMatches(ReadOnlyMemory<byte> payload, string? currentUserId)
    {
        // With no user id or an empty payload, nothing is deserialized and the result is no match.
        if (string.IsNullOrWhiteSpace(currentUserId) || payload.Length == 0) return false;
        var m = NatsJson.Deserialize<DesktopBalanceChanged>(payload);
        return m is not null && string.Equals(m.UserId, currentUserId, StringComparison.Ordinal);
    }

    /// <summary>判断 JSON 顶层对象是否包含指定字段。</summary>
    private static bool HasJsonProperty(ReadOnlyMemory<byte> payload, string name)
    {
        try
        {
            using var doc = JsonDocument.Parse(payload);
            // Only a field on a top-level object counts; arrays and nested fields do not.
            // Malformed JSON returns false instead of throwing.
            return doc.RootElement is { ValueKind: JsonValueKind.Object } root
                   && root.TryGetProperty(name, out _);
        }
        catch (JsonException)
        {
            return false;
        }
    }
}
