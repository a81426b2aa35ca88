/*
 * Lists the user's support conversations, optionally limited to one day, and loads the messages of
 * the selected one. Turning the date filter on or off, or changing the date while the filter is
 * on, calls RefreshAsync. RefreshAsync replaces Conversations and selects the first entry, and
 * that selection change in turn calls LoadMessagesAsync. Image attachments are downloaded over a
 * shared HttpClient for an in-app preview, falling back to OpenUrl.
 */
using System.Collections.ObjectModel;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Services.Session;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Entity.Settings;
using SollaTro.Core.Helper;

namespace SollaTro.App.ViewModels.Main.Support;

/// <summary>
/// The support chat history: the user's conversations (all, or those of one day), and the
/// messages of the one selected, with their attachments (images open in a preview, files in the browser).
/// </summary>
public sealed partial class ChatHistoryViewModel : ViewModelBase
{
    /// <summary>
    /// Both lists request only page 0 of this size, so at most one page of 200 conversations or
    /// messages is asked for.
    /// </summary>
    private const int PageSize = 200;
    /// <summary>
    /// A single static client, shared by all instances, used for image previews.
    /// </summary>
    private static readonly HttpClient Http = new();

    private readonly IChatwootHistoryManager _chat;
    private readonly ISessionService _session;

    [ObservableProperty] private bool _isLoading;
    [ObservableProperty] private bool _isDateFilterEnabled;
    [ObservableProperty] private DateTimeOffset? _selectedDate;
    [ObservableProperty] private ChatHistoryConversationEntity? _selectedConversation;
    [ObservableProperty] private Bitmap? _previewImage;
    [ObservableProperty] private bool _floatingScrollToBottomVisible;

    public ChatHistoryViewModel(IChatwootHistoryManager chat, ISessionService session)
    {
        _chat = chat;
        _session = session;
        // The empty-state flags are computed from Count, so they are raised on every change to the
        // collection.
        Conversations.CollectionChanged += (_, _) => OnPropertyChanged(nameof(HasNoConversations));
        Messages.CollectionChanged += (_, _) => OnPropertyChanged(nameof(HasNoMessages));
    }

    public ObservableCollection<ChatHistoryConversationEntity> Conversations { get; } = [];

    public ObservableCollection<ChatHistoryMessageEntity> Messages { get; } = [];

    public bool HasNoConversations => Conversations.Count == 0;

    public bool HasNoMessages => Messages.Count == 0;

    /// <summary>
    /// Toggling the filter reloads at once, whether it is switched on or off.
    /// </summary>
    partial void OnIsDateFilterEnabledChanged(bool value) => _ = RefreshAsync();

    /// <summary>
    /// A date picked while the filter is off is only stored; it takes effect when the filter is
    /// switched on.
    /// </summary>
    partial void OnSelectedDateChanged(DateTimeOffset? value)
    {
        if (IsDateFilterEnabled)
            _ = RefreshAsync();
    }

    /// <summary>
    /// Any change of SelectedConversation, including to null, reloads the message pane.
    /// </summary>
    partial void OnSelectedConversationChanged(ChatHistoryConversationEntity? value) => _ = LoadMessagesAsync(value);

    [RelayCommand]
    public async Task RefreshAsync()
    {
        // The generation is captured before the await, so a list that arrives after the session
        // has changed is discarded.
        var generation = _session.Generation;
        IsLoading = true;
        try
        {
            // FilterDate carries only the calendar date of SelectedDate, and only while the filter
            // is on; null asks for all conversations.
            var request = new GetListConversationChatwootByUserRequest
            {
                AccessToken = _session.AccessToken ?? string.Empty,
                DeviceInformation = DeviceInformationBuilder.Build(),
                PageIndex = 0,
                PageSize = PageSize,
                FilterDate = IsDateFilterEnabled ? SelectedDate?.Date : null,
            };
            var result = await Task.Run(() => _chat.GetListConversationsByUser(request));
            // If the session changed during the call, or the response could not be read, the
            // current list stays as it was.
            if (!_session.IsCurrent(generation) || TryDeserialize<GetListConversationChatwootResponse>(ExtractApiJson(result)) is not { } response)
                return;
            Conversations.Clear();
            foreach (var conversation in response.Data ?? [])
                Conversations.Add(conversation);
            // Selecting the first conversation starts loading its messages; an empty list sets
            // null and clears the message pane.
            SelectedConversation = Conversations.FirstOrDefault();
        }
        finally
        {
            // IsLoading is reset on every path, including the early return.
            IsLoading = false;
        }
    }

    private async Task LoadMessagesAsync(ChatHistoryConversationEntity? conversation)
    {
        // Cleared before the request, so the old conversation's messages never show under a new
        // selection.
        Messages.Clear();
        if (conversation is null)
            return;
        var request = new GetListMessageChatwootByConversationIdRequest
        {
            AccessToken = _session.AccessToken ?? string.Empty,
            DeviceInformation = DeviceInformationBuilder.Build(),
            ConversationId = conversation.Id,
            PageIndex = 0,
            PageSize = PageSize,
        };
        var result = await Task.Run(() => _chat.GetChatConversationById(request));
        // If another conversation was picked while this request ran, the result is discarded, so a
        // slow response cannot overwrite the newer pane.
        if (!ReferenceEquals(conversation, SelectedConversation) || TryDeserialize<GetListMessageChatwootResponse>(ExtractApiJson(result)) is not { } response)
            return;
        foreach (var message in response.Data ?? [])
            Messages.Add(message);
    }

    [RelayCommand]
    private void ClearDateFilter()
    {
        // With the filter off, neither assignment reloads: the toggle does not change, and the
        // date alone does not refresh.
        SelectedDate = null;
        IsDateFilterEnabled = false;
    }

    [RelayCommand]
    private async Task OpenImageAsync(string? url)
    {
        if (string.IsNullOrEmpty(url))
            return;
        try
        {
            // The whole image is downloaded into memory and decoded into a Bitmap for the preview.
            await using var stream = new MemoryStream(await Http.GetByteArrayAsync(url));
            PreviewImage = new Bitmap(stream);
        }
        catch (Exception)
        {
            // Any download or decode failure falls back to opening the address outside the app.
            OpenUrl(url);
        }
    }

    [RelayCommand]
    private void ClosePreview() => PreviewImage = null;

    [RelayCommand]
    private void DownloadAttachment(Attachments? attachment)
    {
        // Attachments without a data_url do nothing.
        if (!string.IsNullOrEmpty(attachment?.data_url))
            OpenUrl(attachment.data_url);
    }
}
