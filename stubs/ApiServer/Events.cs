// Part of the backend stand-in (see Program.cs): publishes state changes to the nats-server on loopback,
// on the per-user subjects the desktop client subscribes to (desktop.user.{id}.>), as camelCase JSON.
using System.Text.Json;
using NATS.Client.Core;

namespace ApiServer;

public sealed class Events(string natsUrl, ILogger<Events> logger) : IAsyncDisposable
{
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);
    private readonly NatsConnection _nats = new(new NatsOpts { Url = natsUrl, Name = "api-stand-in" });

    public string Url { get; } = natsUrl;

    public Task BalanceChanged(User user) => Publish($"desktop.user.{user.Id}.balance", new
    {
        userId = user.Id.ToString(),
        balance = user.Balance,
        extraBalance = user.ExtraBalance,
        at = DateTime.UtcNow,
    });

    public Task NotificationChanged(User user, int unseenCount, int? notificationId) => Publish($"desktop.user.{user.Id}.notification", new
    {
        userId = user.Id.ToString(),
        notificationId,
        unseenCount,
        at = DateTime.UtcNow,
    });

    // Status codes as 005 TalbeMex.Core.MachineStatus (2 running, 3 shut down).
    public Task MachineStatusChanged(int userId, int machineId, int status) => Publish($"desktop.user.{userId}.machine-status", new
    {
        machineId,
        status,
        online = true,
        loadingProgress = 0,
        vhdxTransferring = false,
        at = DateTimeOffset.UtcNow,
    });

    // A disk-sync job's progress on the user's transfer subject (005 DiskSyncProgressMessage).
    public Task DiskSyncProgress(User user, SyncJob job, int step) => Publish($"desktop.user.{user.Id}.transfer", new
    {
        jobId = job.Id,
        userId = user.Id.ToString(),
        userName = user.UserName,
        step,
        status = job.Status,
        log = job.Progress,
    });

    private async Task Publish(string subject, object payload)
    {
        try
        {
            await _nats.PublishAsync(subject, JsonSerializer.SerializeToUtf8Bytes(payload, Json));
        }
        catch (Exception ex)
        {
            // The HTTP side keeps working without a nats-server; the event is only lost.
            logger.LogWarning(ex, "NATS publish to {Subject} at {Url} failed", subject, Url);
        }
    }

    public ValueTask DisposeAsync() => _nats.DisposeAsync();
}
