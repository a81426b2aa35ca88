namespace SollaTro.App.Messaging;

/// <summary>
/// Sent whenever the dashboard banner / promotion / current-mission value
/// changes. Carries no payload — consumers read the current state on receipt.
/// </summary>
public sealed record DashboardBannerUpdatedMessage;
