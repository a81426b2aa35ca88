using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.ViewModels.Main.ExtraService;

namespace SollaTro.App.ViewModels.Main.Support;

/// <summary>
/// The support section: the support centre (live chat, social page, e-mail), the user's issue
/// reports and the chat history. A tab loads its list when it is shown.
/// </summary>
public sealed partial class MenuSupportViewModel : ViewModelBase, ITabLifecycle
{
    /// <summary>The support page and address the support centre names (the page is the shell's own social link).</summary>
    private const string SocialUrl = "https://www.facebook.com/example";
    private const string SupportEmail = "support@helpdesk.example";

    private readonly ChatWidgetViewModel _chatWidget;

    [ObservableProperty] private int _selectedTabIndex;

    public MenuSupportViewModel(IServiceProvider services, ChatWidgetViewModel chatWidget, ChatHistoryViewModel chatHistory)
    {
        _chatWidget = chatWidget;
        var reports = ActivatorUtilities.CreateInstance<ServiceHistoryViewModel>(services);
        reports.Kind = ServiceHistoryKind.Reports;
        ReportHistoryView = reports;
        ChatHistoryView = chatHistory;
    }

    public ServiceHistoryViewModel ReportHistoryView { get; }

    public ChatHistoryViewModel ChatHistoryView { get; }

    public void OnTabActivated() => LoadTab((SupportTab)SelectedTabIndex);

    partial void OnSelectedTabIndexChanged(int value) => LoadTab((SupportTab)value);

    private void LoadTab(SupportTab tab)
    {
        if (tab == SupportTab.ReportHistory)
            ReportHistoryView.OnTabActivated();
        else if (tab == SupportTab.ChatHistory)
            _ = ChatHistoryView.RefreshAsync();
    }

    [RelayCommand]
    private Task OpenLiveChat() => _chatWidget.ShowChat();

    [RelayCommand]
    private void OpenSocial() => OpenUrl(SocialUrl);

    [RelayCommand]
    private void SendEmail() => OpenUrl("mailto:" + SupportEmail);
}
