// Part of the backend stand-in (see Program.cs): the dashboard's state, in memory. Empty until a test adds to it.
namespace ApiServer;

public sealed record DashboardBanner(int Id, string Title, string? ImageUrl, string? Link);

public sealed class DashboardState
{
    public List<DashboardBanner> Banners { get; } = [];
}
