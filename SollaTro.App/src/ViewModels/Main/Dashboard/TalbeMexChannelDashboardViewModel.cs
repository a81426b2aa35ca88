/*
 * Backs the dashboard's video channel card: a featured thumbnail plus commands that open fixed
 * channel, video and playlist links. The constructor starts the thumbnail download without waiting
 * for it. The download tries the full-resolution image first and the high-quality one second, and
 * the first successful response becomes Thumbnail. If both attempts fail, Thumbnail is set to
 * null. QuickStartYear is the local year, read once when the instance is built.
 */
namespace SollaTro.App.ViewModels.Main.Dashboard;

using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

public sealed partial class TalbeMexChannelDashboardViewModel : ViewModelBase
{
    /// <summary>
    /// One static client is shared by every instance of this view model.
    /// </summary>
    private static readonly HttpClient HttpClient = new();

    private const string ChannelUrl = "https://www.youtube.com/@ExampleChannel";
    private const string QuickStartVideoId = "ExampleVid1";
    private const string TipsAndTricksUrl =
        "https://www.youtube.com/watch?v=ExampleVid2&list=ExamplePlaylist1";
    private const string TutorialUrl =
        "https://www.youtube.com/watch?v=ExampleVid3&list=ExamplePlaylist2";
    private const string FeaturedVideoId = "ExampleVid4";

    [ObservableProperty] private Bitmap? _thumbnail;

    public int QuickStartYear { get; } = DateTime.Now.Year;

    public TalbeMexChannelDashboardViewModel() => _ = LoadThumbnailAsync();

    private async Task LoadThumbnailAsync()
    {
        var urls = new[]
        {
            "https://img.youtube.com/vi/ExampleVid4/maxresdefault.jpg",
            "https://img.youtube.com/vi/ExampleVid4/hqdefault.jpg",
        };

        foreach (var url in urls)
        {
            try
            {
                var response = await HttpClient.GetAsync(url);
                // A non-success status moves on to the next URL, and so does any exception caught
                // below, with nothing reported.
                if (!response.IsSuccessStatusCode)
                {
                    continue;
                }

                // The whole body is read into memory first, and the bitmap is then decoded from
                // that stream.
                await using var stream = new MemoryStream(await response.Content.ReadAsByteArrayAsync());
                Thumbnail = new Bitmap(stream);
                return;
            }
            catch
            {
                // ignore
            }
        }

        Thumbnail = null;
    }

    [RelayCommand]
    private static void OpenChannel() => OpenUrl(ChannelUrl);

    [RelayCommand]
    private static void OpenQuickStart() =>
        OpenUrl($"https://www.youtube.com/watch?v={QuickStartVideoId}");

    [RelayCommand]
    private static void OpenTipsAndTricks() => OpenUrl(TipsAndTricksUrl);

    [RelayCommand]
    private static void OpenTutorial() => OpenUrl(TutorialUrl);

    [RelayCommand]
    private static void OpenFeaturedVideo() =>
        OpenUrl($"https://www.youtube.com/watch?v={FeaturedVideoId}");
}
