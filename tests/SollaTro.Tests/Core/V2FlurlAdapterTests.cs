/*
 * Sends a real POST through Flurl to a one-shot local HttpListener after
 * V2FlurlAdapter.EnsureConfigured installs its global hook, then reports the method, query and
 * body that the listener received. The cases show which /api/v1/app paths the hook rewrites. A
 * listed read path becomes a bodiless GET with camel-cased filters in the query and AccessToken
 * left out. Writes on listed paths and calls to unlisted paths go out unchanged.
 */
using System.Net;
using System.Net.Sockets;
using Flurl.Http;
using SollaTro.Core.Http;

namespace SollaTro.Tests.Core;

/// <summary>
/// The global Flurl hook the services send through: listed read paths go out as a bodiless GET
/// with their filters in the query; writes on a shared path keep their verb and body.
/// </summary>
public class V2FlurlAdapterTests
{
    private sealed record Seen(string Method, string Query, string Body);

    private static async Task<Seen> SendAsync(string path, string body)
    {
        V2FlurlAdapter.EnsureConfigured();
        // Binding to port 0 lets the OS pick a free port; the probe is stopped so that
        // HttpListener can bind the same port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        using var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        // Serves exactly one request: it records the request, answers with a minimal successful v2
        // reply so the Flurl call completes, and closes the response.
        var served = Task.Run(async () =>
        {
            var ctx = await listener.GetContextAsync();
            using var reader = new StreamReader(ctx.Request.InputStream);
            var seen = new Seen(ctx.Request.HttpMethod, ctx.Request.Url!.Query, await reader.ReadToEndAsync());
            var reply = """{"success":true,"data":null,"error":null,"apiVersion":"2"}"""u8.ToArray();
            ctx.Response.ContentType = "application/json";
            await ctx.Response.OutputStream.WriteAsync(reply);
            ctx.Response.Close();
            return seen;
        });
        // Awaiting the send first guarantees the request has been handled, and the listener task
        // then yields what arrived.
        await $"http://127.0.0.1:{port}/api/v1/app/{path}".WithHeader("Content-Type", "application/json").PostStringAsync(body);
        return await served;
    }

    [Fact]
    public async Task Read_path_becomes_a_get_with_paging_in_the_query()
    {
        var seen = await SendAsync("billing/history",
            """{"PageIndex":2,"PageSize":10,"DirectionSort":"desc","Type":1,"AccessToken":"t"}""");
        Assert.Equal("GET", seen.Method);
        Assert.Equal("", seen.Body);
        Assert.Contains("pageIndex=2", seen.Query);
        Assert.Contains("pageSize=10", seen.Query);
        Assert.Contains("directionSort=desc", seen.Query);
        // The token is expected to stay out of the query even though the other filters are moved
        // there.
        Assert.DoesNotContain("AccessToken", seen.Query);
    }

    [Fact]
    public async Task Profile_save_on_the_read_path_stays_a_post_with_its_body()
    {
        var body = """{"fullName":"Ann"}""";
        // This path is shared with reads, yet the POST and its body are expected to survive
        // untouched.
        var seen = await SendAsync("auth/profile-settings", body);
        Assert.Equal("POST", seen.Method);
        Assert.Equal(body, seen.Body);
    }

    [Fact]
    public async Task Snapshot_create_on_the_base_path_stays_a_post_with_its_body()
    {
        var body = """{"Name":"s1","MachineId":5}""";
        // The trailing slash marks the base path, which must also keep its POST and body.
        var seen = await SendAsync("machine-snapshot/", body);
        Assert.Equal("POST", seen.Method);
        Assert.Equal(body, seen.Body);
    }

    [Fact]
    public async Task Unlisted_path_is_left_alone()
    {
        var seen = await SendAsync("rental/restart", """{"MachineId":5}""");
        Assert.Equal("POST", seen.Method);
        Assert.Equal("""{"MachineId":5}""", seen.Body);
    }
}
