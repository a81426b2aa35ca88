using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Avalonia.Labs.Gif;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.Settings;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Dto.Promotion;

namespace SollaTro.App.ViewModels.DialogsCommon;

/// <summary>
/// Dialog ViewModel for the full-bleed promotional popup with a GIF image.
/// </summary>
public sealed partial class PromotionPopupViewModel : DialogViewModelBase<bool>
{
    /// <summary>
    /// One static client is shared by every popup, so repeated popups don't each create their own
    /// connection pool.
    /// </summary>
    private static readonly HttpClient HttpClient = new();

    [ObservableProperty]
    private IGifSource? _gifImage;

    /// <summary>Static fallback image when GIF decoding fails.</summary>
    [ObservableProperty]
    private Bitmap? _staticImage;

    public override bool IsFullBleed => true;

    /// <summary>Loads the image from the URL or data URI in the promotion info.</summary>
    public async Task<bool> LoadAsync(PromotionPopupImageInfo info)
    {
        // Null covers an empty source, a data URI without a comma, bad base64 and a failed
        // download. In those cases no image property is set.
        var imageBytes = await FetchImageBytesAsync(info.ImageUrl);
        if (imageBytes is null) return false;

        // Try GIF decoding.
        try
        {
            // The animated decoder is tried first. If it throws, the same bytes are retried as a
            // static bitmap.
            GifImage = GifStreamSource.FromStream(new MemoryStream(imageBytes));
            return true;
        }
        catch
        {
            // Fall through to static bitmap.
        }

        // Fallback: static bitmap.
        try
        {
            using var ms = new MemoryStream(imageBytes);
            StaticImage = new Bitmap(ms);
            return true;
        }
        catch
        {
            return false;
        }
    }

    private static async Task<byte[]?> FetchImageBytesAsync(string? source)
    {
        if (string.IsNullOrEmpty(source))
            return null;

        try
        {
            // Handle data: URI.
            if (source.StartsWith("data:image/", StringComparison.OrdinalIgnoreCase))
            {
                // Everything after the first comma is decoded as base64. The media type and any
                // base64 marker are not checked.
                var commaIndex = source.IndexOf(',');
                if (commaIndex >= 0)
                    return Convert.FromBase64String(source[(commaIndex + 1)..]);
                return null;
            }

            // Any other string is treated as a web address. Request failures land in the catch and
            // return null.
            return await HttpClient.GetByteArrayAsync(source);
        }
        catch
        {
            return null;
        }
    }

    [RelayCommand]
    private void ClosePopup() => Close(false);

    /// <summary>Closes with true: this popup is not shown again (SettingsEntity.DontShowPromotionPopupAgain).</summary>
    [RelayCommand]
    private void DontShowAgain() => Close(true);

    /// <summary>
    /// After sign-in: the server's active promotion popup, unless the user turned it off or its image
    /// does not load; turning it off is saved under the popup's id.
    /// </summary>
    public static async Task ShowIfActiveAsync(IServiceProvider services)
    {
        var result = await Task.Run(() => services.GetRequiredService<IPromotionManager>().GetActivePromotionPopup());
        var settings = services.GetRequiredService<ISettingsService>();
        if (result.Data is not PromotionPopupImageInfo info || settings.Current.DontShowPromotionPopupAgain.GetValueOrDefault(info.Id.ToString()))
            return;
        var popup = services.GetRequiredService<PromotionPopupViewModel>();
        if (!await popup.LoadAsync(info) || !await services.GetRequiredService<IDialogService>().ShowAsync(popup))
            return;
        settings.Current.DontShowPromotionPopupAgain[info.Id.ToString()] = true;
        settings.Save();
    }
}
