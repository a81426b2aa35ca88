using System.Diagnostics;
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.Services.Session;
using SollaTro.App.ViewModels;
using SollaTro.App.ViewModels.Main;
using SollaTro.App.ViewModels.Main.Notification;
using SollaTro.Core.Realtime;
using SollaTro.App.Services.Navigation;
using SollaTro.App.Services.WindowChrome;
using SollaTro.App.ViewModels.Starter;

namespace SollaTro.Tests.Shell;

[CollectionDefinition(Name)]
public sealed class StandInCollection : ICollectionFixture<StandIn>
{
    public const string Name = "Backend stand-in";
}

/// <summary>
/// The backend stand-in (stubs/ApiServer) run in this process on a loopback port, publishing to a
/// nats-server this fixture starts on another loopback port. APPDESKTOP_API points the client at it.
/// Access tokens live 125 s, so the client's refresh (2 min lead) renews them within seconds.
/// </summary>
public sealed class StandIn : IDisposable
{
    public const int AccessTokenSeconds = 125;
    private readonly Process _nats;

    public StandIn()
    {
        var natsPort = FreePort();
        _nats = Process.Start(new ProcessStartInfo(File.Exists("/usr/sbin/nats-server") ? "/usr/sbin/nats-server" : "nats-server", $"-a 127.0.0.1 -p {natsPort}") { RedirectStandardError = true, RedirectStandardOutput = true })!;
        WaitForPort(natsPort);
        var apiPort = FreePort();
        Url = $"http://127.0.0.1:{apiPort}";
        string[] args = [$"--urls={Url}", $"--NATS_URL=nats://127.0.0.1:{natsPort}", $"--ACCESS_TOKEN_SECONDS={AccessTokenSeconds}", "--Logging:LogLevel:Default=Warning",
            // Machines' connection info: SSH to the loopback sshd of the sync hosts, RDP to loopback.
            $"--MACHINE_SSH_PORT={Host("SFTP_PORT", "22")}", $"--MACHINE_USER={Host("SYNC_TEST_USER", "")}", $"--MACHINE_PASSWORD={Host("SYNC_TEST_PASSWORD", "")}",
            // The storage session: the loopback s3rver of the sync hosts.
            $"--S3_ENDPOINT={Host("S3_ENDPOINT", "")}", $"--S3_BUCKET={Host("S3_BUCKET", "")}", $"--S3_ACCESS_KEY={Host("S3_ACCESS_KEY", "")}", $"--S3_SECRET_KEY={Host("S3_SECRET_KEY", "")}",
            // The sshd's authorized-keys folder, where a registered device key goes.
            $"--SYNC_TEST_SFTP_KEYS={Host("SYNC_TEST_SFTP_KEYS", "")}"];
        new Thread(() => typeof(ApiServer.Store).Assembly.EntryPoint!.Invoke(null, [args])) { IsBackground = true }.Start();
        WaitForPort(apiPort);
        Environment.SetEnvironmentVariable("APPDESKTOP_API", Url);
    }

    /// <summary>Signs a fresh user in through the starter's login, which opens the main shell.</summary>
    private static string Host(string key, string fallback)
    {
        try
        {
            return Sync.SyncHosts.Get(key);
        }
        catch (InvalidOperationException)
        {
            return fallback;
        }
    }

    public async Task<(IServiceProvider Services, string User)> SignInAsync()
    {
        var user = await NewUserAsync();
        var services = global::SollaTro.App.App.BuildServices(new WindowChromeService());
        services.GetRequiredService<INavigationService>().NavigateToStarter();
        var login = services.GetRequiredService<LoginViewModel>();
        login.Form.Username = user;
        login.Form.Password = "secret-1";
        Assert.True(await login.LoginAsync(string.Empty));
        return (services, user);
    }

    /// <summary>Ends the test's session services and takes its view models off the shared messenger.</summary>
    public static async Task CloseAsync(IServiceProvider services)
    {
        services.GetRequiredService<SessionTokenRefreshService>().Stop();
        await services.GetRequiredService<IRealtimeService>().DisconnectAsync();
        foreach (var recipient in new object[]
                 {
                     services.GetRequiredService<MainShellViewModel>(), services.GetRequiredService<MainHeaderViewModel>(),
                     services.GetRequiredService<NotificationsPopoverViewModel>(), services.GetRequiredService<ShellViewModel>(),
                 })
            WeakReferenceMessenger.Default.UnregisterAll(recipient);
    }

    public string Url { get; }

    public HttpClient Http { get; } = new();

    /// <summary>Registers a fresh user and returns its name (password "secret-1").</summary>
    public async Task<string> NewUserAsync()
    {
        var name = "u" + Guid.NewGuid().ToString("N")[..10];
        var reply = await Http.PostAsJsonAsync($"{Url}/api/v1/app/auth/register", new { username = name, email = name + "@example.test", password = "secret-1" });
        reply.EnsureSuccessStatusCode();
        return name;
    }

    /// <summary>A test-only call: the stand-in creates a notification for the user and publishes the change.</summary>
    public async Task<int> AddNotificationAsync(string userName, string body, int category = 4)
    {
        var reply = await Http.PostAsJsonAsync($"{Url}/_test/notifications", new { userName, title = "Test", body, category });
        var json = JsonNode.Parse(await reply.Content.ReadAsStringAsync())!;
        return json["data"]!["id"]!.GetValue<int>();
    }

    public void Dispose()
    {
        _nats.Kill();
        _nats.Dispose();
    }

    private static int FreePort()
    {
        using var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    private static void WaitForPort(int port)
    {
        for (var i = 0; i < 150; i++)
        {
            try
            {
                using var client = new TcpClient();
                client.Connect(IPAddress.Loopback, port);
                return;
            }
            catch (SocketException)
            {
                Thread.Sleep(100);
            }
        }
        throw new TimeoutException($"Nothing listens on 127.0.0.1:{port}.");
    }
}
