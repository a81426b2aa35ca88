using Avalonia.Controls;
using Avalonia.VisualTree;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App;
using SollaTro.App.ViewModels.Main;
using SollaTro.App.ViewModels.Main.Documentation;
using SollaTro.App.Views.Main.Documentation;
using SollaTro.Tests.Shell;

namespace SollaTro.Tests.Money;

/// <summary>The documentation section through the program's composition (its page addresses are not in the repo).</summary>
[Collection(StandInCollection.Name)]
public sealed class DocumentationTests(StandIn standIn)
{
    [Fact]
    public Task The_documentation_menu_shows_its_view_and_with_no_page_address_keeps_the_web_view_hidden() =>
        HeadlessApp.OnUi(async () =>
        {
            var (services, _) = await standIn.SignInAsync();
            try
            {
                var shell = services.GetRequiredService<MainShellViewModel>();
                shell.ShowTab("documentation");
                var docs = Assert.IsType<MenuDocumentationViewModel>(shell.CurrentView);
                var window = HeadlessApp.Show(docs);
                await HeadlessApp.WaitUntil(() => window.GetVisualDescendants().OfType<MenuDocumentationView>().Any());
                docs.OpenFaqCommand.Execute(null);
                Assert.False(docs.IsWebViewVisible);
                Assert.False(docs.IsLoading);
                window.Close();
            }
            finally
            {
                await StandIn.CloseAsync(services);
            }
        });
}
