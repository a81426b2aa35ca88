using CommunityToolkit.Mvvm.Input;
using SollaTro.Core.Constants.Requests;

namespace SollaTro.App.ViewModels.Main.Support;

/// <summary>
/// The live support chat: it opens the configured live-chat address in the browser. Without one
/// (talbeMexHost.AppSupportApi_LiveChat is empty in this build) the widget stays hidden and
/// opening it does nothing.
/// </summary>
public sealed partial class ChatWidgetViewModel : ViewModelBase
{
    public static string LiveChatUrl => talbeMexHost.AppSupportApi_LiveChat;

    public bool IsAvailable => !string.IsNullOrEmpty(LiveChatUrl);

    [RelayCommand]
    public Task ShowChat()
    {
        if (IsAvailable)
            OpenUrl(LiveChatUrl);
        return Task.CompletedTask;
    }
}
