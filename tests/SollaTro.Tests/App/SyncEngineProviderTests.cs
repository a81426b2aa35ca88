using Avalonia.Headless;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.Messaging;
using SollaTro.App.Services.Navigation;
using SollaTro.App.Services.Session;
using SollaTro.App.Services.Sync;
using SollaTro.App.Services.WindowChrome;
using SollaTro.App.ViewModels;
using SollaTro.App.ViewModels.Main;
using SollaTro.App.ViewModels.Starter;
using SollaTro.Core.Sync.Enum;
using SollaTro.Sync.Provider;
using SollaTro.Tests.Shell;
using AppRoot = SollaTro.App.App;

using static SollaTro.Tests.HeadlessApp;

namespace SollaTro.Tests.App;

/// <summary>
/// The sync engine as the program's composition (App.BuildServices) hands it out, for a user signed
/// in through the starter's login against the backend stand-in (which also vends the storage session).
/// </summary>
[Collection(StandInCollection.Name)]
public sealed class SyncEngineProviderTests(StandIn standIn)
{
    [Fact]
    public Task A_token_refresh_reaches_the_live_engine_and_sign_out_drops_it() => OnUi(async () =>
    {
        // The engine opens its SFTP sessions on creation: keep them on loopback (a refusal is fine here).
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("SFTP_HOST")))
            Environment.SetEnvironmentVariable("SFTP_HOST", "127.0.0.1");
        var (services, _) = await standIn.SignInAsync();
        var session = services.GetRequiredService<ISessionService>();
        var provider = services.GetRequiredService<ISyncEngineProvider>();
        // A domestic account (no region given at registration) transfers over SFTP: no S3 host needed.
        Assert.Equal(EnumTranferServerType.Sftp, services.GetRequiredService<ITransferTypeService>().Effective);

        var engine = Assert.IsType<TalbemexSyncAppProvider>(await Task.Run(provider.GetOrCreate));
        Assert.Equal(session.AccessToken, engine.xStorageDbProvider.UserToken);
        var first = session.AccessToken;
        Assert.NotNull(services.GetRequiredService<SessionTokenRefreshService>().EnsureForSyncJob(force: true));
        Assert.NotEqual(first, session.AccessToken);
        Assert.Equal(session.AccessToken, engine.xStorageDbProvider.UserToken);
        Assert.Equal(session.AccessToken, engine.localDbProvider.userToken);

        WeakReferenceMessenger.Default.Send(new SignOutRequestedMessage(true));
        await WaitUntil(() => services.GetRequiredService<INavigationService>().CurrentViewModel is StarterViewModel);
        Assert.Null(provider.Current);

        foreach (var recipient in new object[] { services.GetRequiredService<MainShellViewModel>(), services.GetRequiredService<ShellViewModel>() })
            WeakReferenceMessenger.Default.UnregisterAll(recipient);
    });
}
