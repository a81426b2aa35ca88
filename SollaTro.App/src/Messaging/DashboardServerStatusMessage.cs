/*
 * Carries the status list for dashboard event servers to its subscribers.
 */
using SollaTro.Core.Entity.Application;

namespace SollaTro.App.Messaging;

public sealed record DashboardServerStatusMessage(IReadOnlyList<EventServerStatusEntity> Servers);
