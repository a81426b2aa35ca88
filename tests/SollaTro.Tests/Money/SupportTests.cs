/*
 * Drives the support menu's chat history end to end. It seeds one conversation for a freshly
 * signed-in user through the StandIn's test-only chat endpoint, opens the support tab through the
 * main shell and shows that view model in a headless window, so both the view model's lists and
 * the rendered text can be checked. The day filter is then switched on for a day with no chat, and
 * moved back to the chat's own day, so the list is seen to empty and fill again. The signed-in
 * services are closed in the finally block even when an assertion fails.
 */
using System.Net.Http.Json;
using Avalonia.Controls;
using Avalonia.VisualTree;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App;
using SollaTro.App.ViewModels.Main;
using SollaTro.App.ViewModels.Main.Support;
using SollaTro.App.Views.Main.Support;
using SollaTro.Tests.Shell;

namespace SollaTro.Tests.Money;

/// <summary>The support section through the program's composition, against the backend stand-in.</summary>
[Collection(StandInCollection.Name)]
public sealed class SupportTests(StandIn standIn)
{
    [Fact]
    public Task The_support_menu_shows_the_chat_history_with_its_messages_and_filters_it_by_day() =>
        HeadlessApp.OnUi(async () =>
        {
            var (services, user) = await standIn.SignInAsync();
            try
            {
                // The chat's UTC timestamp; the day filter below is set relative to it, and one
                // day later holds no conversation.
                var at = new DateTime(2026, 3, 2, 9, 0, 0, DateTimeKind.Utc);
                (await standIn.Http.PostAsJsonAsync($"{standIn.Url}/_test/chat", new
                {
                    userName = user, at,
                    messages = new object[]
                    {
                        new { body = "My machine does not boot", isUser = true, attachments = new[] { "http://127.0.0.1:9/files/boot%20log.txt" } },
                        new { body = "We restarted it", isUser = false },
                    },
                })).EnsureSuccessStatusCode();

                var shell = services.GetRequiredService<MainShellViewModel>();
                shell.ShowTab("support");
                var support = Assert.IsType<MenuSupportViewModel>(shell.CurrentView);
                var window = HeadlessApp.Show(support);
                // The tab is chosen only after the window is shown, and WaitUntil then polls until
                // both seeded messages have loaded.
                support.SelectedTabIndex = (int)SupportTab.ChatHistory;
                var chat = support.ChatHistoryView;
                await HeadlessApp.WaitUntil(() => chat.Messages.Count == 2);
                Assert.Equal("We restarted it", Assert.Single(chat.Conversations).LastMessage);
                // The attachment's file name comes out of its percent-encoded path decoded, with
                // the encoded space turned back into a plain space.
                Assert.Equal(("My machine does not boot", true, "boot log.txt"), (chat.Messages[0].Content, chat.Messages[0].IsUser, chat.Messages[0].Attachments.Single().file_name));
                await HeadlessApp.WaitUntil(() => window.GetVisualDescendants().OfType<TextBlock>().Any(t => t.Text == "We restarted it"));
                // Exactly one ChatHistoryView is in the visual tree, so the tab renders its view
                // once.
                Assert.Single(window.GetVisualDescendants().OfType<ChatHistoryView>());

                // The date is set before the filter is enabled, so enabling it filters on a day
                // after the chat, which must leave the list empty once loading ends.
                chat.SelectedDate = new DateTimeOffset(at.AddDays(1));
                chat.IsDateFilterEnabled = true;
                await HeadlessApp.WaitUntil(() => chat.HasNoConversations && !chat.IsLoading);
                chat.SelectedDate = new DateTimeOffset(at);
                await HeadlessApp.WaitUntil(() => chat.Conversations.Count == 1 && chat.Messages.Count == 2);
                window.Close();
            }
            finally
            {
                await StandIn.CloseAsync(services);
            }
        });
}
