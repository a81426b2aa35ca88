/*
 * Acts as the starter shell and its navigator. Each Show method resolves a page from the service
 * provider and makes it CurrentPage, and the splash pairs a busy message with IsBusy. Two-factor
 * confirmation goes back through the login page's LoginAsync, so the same form is sent again with
 * the code. On first activation the login banners are fetched on a worker thread, downloaded, and
 * sorted into GIF or still-image slides, which are shown from the UI thread. The previous and next
 * commands wrap around the slide list.
 */
using System.Net.Http;
using Avalonia.Labs.Gif;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.Services.AppUpdate;
using SollaTro.App.Services.Localization;
using SollaTro.App.ViewModels.Starter;
using SollaTro.Core.Common;
using SollaTro.Core.Dto.Promotion;
using SollaTro.Core.Services.Interface;

namespace SollaTro.App.ViewModels;

/// <summary>
/// The starter screen (sign-in, sign-up, forgot password, two-factor) and its navigator: the page
/// switch, the busy splash over the pages, the language picker, the version text and the slides
/// of the active login banners.
/// </summary>
public partial class StarterViewModel : ViewModelBase, IStarterNavigator
{
    public const string WebsiteUrl = "https://www.studio-farm.example";

    /// <summary>
    /// One static client is shared by every banner download across all instances.
    /// </summary>
    private static readonly HttpClient HttpClient = new();

    private readonly IServiceProvider _services;
    private readonly ILocalizationService _loc;
    private readonly IPromotionService _promotions;
    /// <summary>
    /// Each slide holds either a GIF source or a bitmap, with the other left null.
    /// </summary>
    private readonly List<(IGifSource? Gif, Bitmap? Image)> _slides = [];
    private int _slideIndex;
    /// <summary>
    /// This flag is set before the load starts, so a second Activate during a load does not start
    /// another one.
    /// </summary>
    private bool _slidesLoaded;

    [ObservableProperty]
    private ViewModelBase? _currentPage;

    [ObservableProperty]
    private string? _busyMessage;

    [ObservableProperty]
    private IGifSource? _currentGif;

    [ObservableProperty]
    private Bitmap? _currentImage;

    [ObservableProperty]
    private bool _hasMultipleSlides;

    [ObservableProperty]
    private string _selectedLanguageCode;

    public StarterViewModel(IServiceProvider services, ILocalizationService loc, IPromotionService promotions)
    {
        _services = services;
        _loc = loc;
        _promotions = promotions;
        _selectedLanguageCode = loc.CurrentCulture;
    }

    public IReadOnlyList<LocaleOption> Languages => _loc.AvailableCultures;

    public string VersionText => "v" + AppUpdateService.CurrentVersion.ToString(3);

    partial void OnSelectedLanguageCodeChanged(string value) => _loc.SetCulture(value);

    /// <summary>
    /// The login page is reset only when asked. Otherwise the user's earlier input stays on it.
    /// </summary>
    public void ShowLogin(bool resetUnrememberedUser = false)
    {
        var login = _services.GetRequiredService<LoginViewModel>();
        if (resetUnrememberedUser)
            login.Reset();
        CurrentPage = login;
    }

    public void ShowRegister() => CurrentPage = _services.GetRequiredService<RegisterViewModel>();

    public void ShowForgotPassword() => CurrentPage = _services.GetRequiredService<ForgotPasswordViewModel>();

    public void ShowTwoFactor() => CurrentPage = _services.GetRequiredService<TwoFactorViewModel>();

    /// <summary>Signs in again with the same form, now with the code.</summary>
    public Task ConfirmTwoFactorAsync(string code) => _services.GetRequiredService<LoginViewModel>().LoginAsync(code);

    public void ShowSplash(string message)
    {
        BusyMessage = message;
        IsBusy = true;
    }

    /// <summary>
    /// Only IsBusy is cleared. BusyMessage keeps its last text until the next ShowSplash.
    /// </summary>
    public void HideSplash() => IsBusy = false;

    /// <summary>Called each time the starter is shown: loads the login banners once.</summary>
    public void Activate()
    {
        if (_slidesLoaded)
            return;
        _slidesLoaded = true;
        _ = LoadSlidesAsync();
    }

    /// <summary>
    /// Leaving the starter drops any splash still showing.
    /// </summary>
    public void Deactivate() => HideSplash();

    /// <summary>The update popup joins with UpdatePopupViewModel (main shell).</summary>
    public void CheckForUpdateOnOpened() => CheckForUpdateCore();

    partial void CheckForUpdateCore();

    private async Task LoadSlidesAsync()
    {
        var result = await Task.Run(_promotions.GetActiveLoginBanners);
        // A failed call, or data that is not a banner list, leaves the starter with no slides.
        if (result.Result != ExecutionResult.Status.Success || result.Data is not List<PromotionInfoDto> banners)
            return;
        foreach (var banner in banners)
        {
            try
            {
                // A failed download or an unreadable image skips just that banner, and the
                // remaining banners still load.
                var bytes = await HttpClient.GetByteArrayAsync(banner.ImageUrl);
                // GIF files start with "GIF"; anything else is taken as a still image.
                _slides.Add(bytes is [(byte)'G', (byte)'I', (byte)'F', ..]
                    ? (GifStreamSource.FromStream(new MemoryStream(bytes)), null)
                    : (null, new Bitmap(new MemoryStream(bytes))));
            }
            catch (Exception ex)
            {
                AppLog.Warn(GetType(), "Login banner image could not be loaded.", ex);
            }
        }

        // The slide properties are set on the UI thread after every download has finished. The
        // arrows show only when there is more than one slide.
        Dispatcher.UIThread.Post(() =>
        {
            HasMultipleSlides = _slides.Count > 1;
            ShowSlide(0);
        });
    }

    private void ShowSlide(int index)
    {
        if (_slides.Count == 0)
            return;
        // Adding the count before the modulo wraps a step past either end. With 3 slides, index -1
        // gives (-1 + 3) % 3 = 2, and index 3 gives 0.
        _slideIndex = (index + _slides.Count) % _slides.Count;
        (CurrentGif, CurrentImage) = _slides[_slideIndex];
    }

    [RelayCommand]
    private void NextSlide() => ShowSlide(_slideIndex + 1);

    [RelayCommand]
    private void PreviousSlide() => ShowSlide(_slideIndex - 1);

    [RelayCommand]
    private void OpenWebsite() => OpenUrl(WebsiteUrl);
}
