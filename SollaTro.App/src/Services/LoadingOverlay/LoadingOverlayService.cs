/*
 * Observable loading-overlay state: Show sets the message, then visibility; Hide only clears
 * visibility and keeps the last message.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace SollaTro.App.Services.LoadingOverlay;

public sealed partial class LoadingOverlayService : ObservableObject, ILoadingOverlayService
{
    [ObservableProperty]
    private bool _isVisible;
    [ObservableProperty]
    private string? _message;

    public void Show(string? message)
    {
        // Set before IsVisible, so the new text is already in place when visibility changes.
        Message = message;
        IsVisible = true;
    }

    public void Hide() => IsVisible = false;
}
