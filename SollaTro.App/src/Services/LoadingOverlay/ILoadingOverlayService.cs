namespace SollaTro.App.Services.LoadingOverlay;

/// <summary>
/// Full-window busy indicator: dims the current page + shows a rotating loader and a
/// status message.
/// </summary>
public interface ILoadingOverlayService
{
    bool IsVisible { get; }
    string Message { get; }

    /// <summary>
    /// Message and IsVisible expose the state that Show and Hide set, for binding.
    /// </summary>
    void Show(string message);
    void Hide();
}
