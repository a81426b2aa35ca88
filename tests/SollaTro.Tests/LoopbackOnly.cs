using System.Net;
using System.Runtime.CompilerServices;

namespace SollaTro.Tests;

/// <summary>
/// Keeps the test run's HTTP on this machine: the program's own code fetches a few outside pages
/// (the dashboard's video thumbnail); in the tests every request to a host that is not loopback goes
/// to a closed loopback port and fails at once, with no lookup of the outside host.
/// </summary>
internal sealed class LoopbackOnly : IWebProxy
{
    private static readonly Uri Closed = new("http://127.0.0.1:9");

    public ICredentials? Credentials { get; set; }

    public Uri GetProxy(Uri destination) => Closed;

    public bool IsBypassed(Uri host) => host.IsLoopback;

    [ModuleInitializer]
    internal static void Install() => HttpClient.DefaultProxy = new LoopbackOnly();
}
