/*
 * Connection lifecycle for the realtime channel, keyed by user id and access token, with
 * asynchronous disposal.
 */
using System;
using System.Threading.Tasks;

namespace SollaTro.Core.Realtime;

/// <summary>
/// Application-facing realtime (NATS/JetStream) abstraction.
/// </summary>
public interface IRealtimeService : IAsyncDisposable
{
    bool IsConnected { get; }

    Task ConnectAsync(string userId, string accessToken);
    Task DisconnectAsync();
}
