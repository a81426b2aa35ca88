/*
 * Runs a dashboard promotion-banner carousel. It asks the payment manager for banner entries,
 * turns each entry's image source into an animated GIF or a static bitmap, and exposes the current
 * slide and its aspect ratio as observable properties. Loads start at construction, on a
 * banner-updated message, on tab activation when there are no slides, and hourly while polling; a
 * successful load disposes and replaces the previous slides. StartPolling runs the repoll and
 * auto-advance loops under one cancellation source, which StopPolling and ClearForSignOut cancel.
 * A session generation captured before each load throws away results that arrive after the session
 * has changed.
 */
using System.Net.Http;
using System.Text.Json;
using Avalonia.Labs.Gif;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Entity.Payment;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Enums.Rental;
using SollaTro.Core.Helper;
using SollaTro.App.Messaging;
using SollaTro.App.Services.Session;

namespace SollaTro.App.ViewModels.Main.Dashboard;

public sealed partial class BannerViewModel : ViewModelBase, IRecipient<DashboardBannerUpdatedMessage>
{
    private static readonly TimeSpan RepollInterval = TimeSpan.FromHours(1);
    private static readonly TimeSpan GifSlideInterval = TimeSpan.FromSeconds(12);
    private static readonly TimeSpan StaticSlideInterval = TimeSpan.FromSeconds(30);
    private static readonly HttpClient HttpClient = new HttpClient();
    private readonly IPaymentManager _paymentManager;
    private readonly ISessionService _session;
    private readonly IServiceProvider _services;
    private readonly IMessenger _messenger;
    /// <summary>
    /// Position in _slides of the slide on show; every path that sets it keeps it within 0..Count-1
    /// when slides exist.
    /// </summary>
    private int _index;
    /// <summary>
    /// While false, the next Next call shows slide 0 instead of advancing, so each fresh slide list
    /// starts at its first banner.
    /// </summary>
    private bool _started;
    /// <summary>
    /// A single source is shared by both polling loops, so one Cancel stops both.
    /// </summary>
    private CancellationTokenSource? _pollCts;
    [ObservableProperty]
    private IGifSource? _gifImage;
    [ObservableProperty]
    private Bitmap? _staticImage;
    [ObservableProperty]
    private bool _isShowButtonBackNext;
    private List<BannerSlide> _slides = new();
    [ObservableProperty]
    private double _bannerAspectRatio = 3.2;
    public BannerViewModel(IPaymentManager paymentManager, ISessionService session, IServiceProvider services, IMessenger? messenger = null)
    {
        _paymentManager = paymentManager;
        _session = session;
        _services = services;
        _messenger = messenger ?? WeakReferenceMessenger.Default;
        _messenger.RegisterAll(this);
        // The first load starts without being awaited, so the constructor returns before any
        // banner arrives.
        _ = LoadBannersAsync();
    }
    public void Receive(DashboardBannerUpdatedMessage message) => _ = LoadBannersAsync();
    public void StartPolling()
    {
        // Cancels any loops from an earlier call so repeated starts don't leave duplicate loops
        // running.
        _pollCts?.Cancel();
        CancellationTokenSource cancellationTokenSource;
        _pollCts = cancellationTokenSource = new CancellationTokenSource();
        _ = RepollLoopAsync(cancellationTokenSource.Token);
        _ = AutoAdvanceLoopAsync(cancellationTokenSource.Token);
    }
    public void StopPolling()
    {
        _pollCts?.Cancel();
    }
    public void ClearForSignOut()
    {
        StopPolling();
        GifImage = null;
        StaticImage = null;
        IsShowButtonBackNext = false;
        foreach (BannerSlide slide in _slides)
        {
            (slide.Gif as IDisposable)?.Dispose();
        }
        _slides = new List<BannerSlide>();
        _index = 0;
        // Resetting this means the first Next after the next load shows slide 0.
        _started = false;
    }
    public void OnTabActivated()
    {
        if (_slides.Count == 0)
        {
            _ = LoadBannersAsync();
            return;
        }
        // Activation jumps to a random slide. ShowCurrentSlide leaves _started untouched, unlike
        // Next.
        _index = Random.Shared.Next(_slides.Count);
        ShowCurrentSlide();
    }
    private async Task RepollLoopAsync(CancellationToken ct)
    {
        while (!ct.IsCancellationRequested)
        {
            try
            {
                // The delay comes first, so the first repoll happens an hour after polling starts.
                // Cancellation throws here and ends the loop.
                await Task.Delay(RepollInterval, ct);
                if (_session.IsLoggedIn)
                {
                    await LoadBannersAsync();
                }
            }
            catch (OperationCanceledException)
            {
                break;
            }
        }
    }
    private async Task AutoAdvanceLoopAsync(CancellationToken ct)
    {
        while (!ct.IsCancellationRequested)
        {
            try
            {
                if (_session.IsLoggedIn && _slides.Count > 0)
                {
                    // Next advances first; the wait then depends on the slide just shown: 12 s for
                    // a GIF, 30 s otherwise, including slides with no image.
                    Next();
                    await Task.Delay(_slides[_index].Gif != null ? GifSlideInterval : StaticSlideInterval, ct);
                    continue;
                }
                // With no slides or no login, it checks again every 12 s.
                await Task.Delay(GifSlideInterval, ct);
            }
            catch (OperationCanceledException)
            {
                break;
            }
        }
    }
    private async Task LoadBannersAsync()
    {
        // Captured before any await so that a sign-out or new session during the request can be
        // detected afterwards.
        long generation = _session.Generation;
        var request = new PromotionBannerViewRequest
        {
            AccessToken = _session.AccessToken ?? string.Empty,
            DeviceInformation = DeviceInformationBuilder.Build(),
            Platform = Platform.DESKTOP_APP
        };
        // The manager call runs on the thread pool rather than the calling thread.
        var result = await Task.Run(() => _paymentManager.PromotionBannerView(request));
        if (!_session.IsCurrent(generation))
        {
            return;
        }
        string? json = ExtractApiJson(result);
        var resp = json == null ? null : JsonConvert.DeserializeObject<PromotionBannerViewResponse>(json);
        List<BannerEntity>? banners = resp?.Data;
        // Missing JSON or an empty list leaves the slides already on show in place.
        if (banners == null || banners.Count == 0)
        {
            return;
        }
        var slides = new List<BannerSlide>(banners.Count);
        foreach (BannerEntity banner in banners)
        {
            // Banners are fetched one at a time in list order. A failed image still yields a
            // slide, so the indexes stay aligned with the banner list.
            slides.Add(await LoadSlideAsync(banner));
        }
        if (!_session.IsCurrent(generation))
        {
            // The session changed during the fetch, so the freshly built GIFs are never shown and
            // are disposed here.
            foreach (BannerSlide slide in slides)
            {
                (slide.Gif as IDisposable)?.Dispose();
            }
            return;
        }
        // The bound images are cleared before the old GIF sources are disposed, so the view never
        // points at a disposed source.
        GifImage = null;
        StaticImage = null;
        foreach (BannerSlide slide in _slides)
        {
            (slide.Gif as IDisposable)?.Dispose();
        }
        _slides = slides;
        _started = false;
        // Back and next buttons appear only when there are at least two slides.
        IsShowButtonBackNext = _slides.Count > 1;
        Next();
    }
    private static async Task<BannerSlide> LoadSlideAsync(BannerEntity banner)
    {
        byte[]? bytes = await FetchImageBytesAsync(banner.Banner);
        if (bytes == null)
        {
            return new BannerSlide(banner, null, null, 0, 0);
        }
        try
        {
            var stream = new MemoryStream(bytes);
            // If the bytes aren't a GIF, the exception falls through to the bitmap attempt below.
            var gif = GifStreamSource.FromStream(stream);
            int pw = gif.Size.Width;
            int ph = gif.Size.Height;
            // A size read directly from the GIF bytes takes precedence over the size reported by
            // the source.
            if (DashboardBannerLayout.TryReadGifPixelSize(bytes, out int w, out int h))
            {
                pw = w;
                ph = h;
            }
            return new BannerSlide(banner, gif, null, pw, ph);
        }
        catch
        {
        }
        try
        {
            using var ms = new MemoryStream(bytes);
            var bitmap = new Bitmap(ms);
            return new BannerSlide(banner, null, bitmap, bitmap.PixelSize.Width, bitmap.PixelSize.Height);
        }
        catch
        {
            // Undecodable bytes give an image-less slide with a 0×0 size.
            return new BannerSlide(banner, null, null, 0, 0);
        }
    }
    private static async Task<byte[]?> FetchImageBytesAsync(string? source)
    {
        if (string.IsNullOrEmpty(source))
        {
            return null;
        }
        try
        {
            if (source!.StartsWith("data:image/", StringComparison.OrdinalIgnoreCase))
            {
                // Decodes everything after the first comma, e.g. "data:image/png;base64,QUJD"
                // decodes "QUJD". With no comma, IndexOf gives -1, so the whole string is decoded;
                // that fails and returns null.
                return Convert.FromBase64String(source[(source.IndexOf(',') + 1)..]);
            }
            // Any network or decoding failure ends in the catch and yields null.
            return await HttpClient.GetByteArrayAsync(source);
        }
        catch
        {
            return null;
        }
    }
    [RelayCommand]
    private void Back()
    {
        if (_slides.Count == 0)
        {
            return;
        }
        _index--;
        if (_index < 0)
        {
            // Wraps backwards: with 3 slides, Back from index 0 goes to 2.
            _index = _slides.Count - 1;
        }
        ShowCurrentSlide();
    }
    [RelayCommand]
    private void Next()
    {
        if (_slides.Count == 0)
        {
            return;
        }
        // The first Next after a load shows slide 0 instead of skipping it.
        if (!_started)
        {
            _index = 0;
            _started = true;
        }
        else
        {
            _index++;
            if (_index >= _slides.Count)
            {
                // Wraps forwards: with 3 slides, Next from index 2 goes to 0.
                _index = 0;
            }
        }
        ShowCurrentSlide();
    }
    private void ShowCurrentSlide()
    {
        if (_slides.Count == 0)
        {
            GifImage = null;
            StaticImage = null;
            BannerAspectRatio = 3.2;
            return;
        }
        BannerSlide slide = _slides[_index];
        GifImage = slide.Gif;
        StaticImage = slide.Static;
        BannerAspectRatio = DashboardBannerLayout.AspectRatio(slide.PixelWidth, slide.PixelHeight);
    }
    [RelayCommand]
    private void ClickBanner()
    {
        // A click does nothing while there are no slides; a banner with a web link opens it, any
        // other opens Recharge.
        if (_slides.Count == 0)
        {
            return;
        }
        // Only absolute http or https links open; a relative link or another scheme such as mailto
        // falls through to the recharge tab.
        if (Uri.TryCreate(_slides[_index].Entity.Link, UriKind.Absolute, out var link) && (link.Scheme == Uri.UriSchemeHttp || link.Scheme == Uri.UriSchemeHttps))
        {
            OpenUrl(link.AbsoluteUri);
        }
        else
        {
            // The navigator is resolved at click time from the service provider, not held as a
            // field.
            _services.GetRequiredService<IMainNavigator>().ShowTab("recharge");
        }
    }
    /// <summary>
    /// Pixel sizes feed the aspect ratio; at most one of Gif and Static is set.
    /// </summary>
    private readonly record struct BannerSlide(BannerEntity Entity, IGifSource? Gif, Bitmap? Static, int PixelWidth, int PixelHeight);
}
