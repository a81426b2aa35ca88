using SollaTro.App.ViewModels;

namespace SollaTro.App.Services.Dialog;

public interface IDialogService
{
    /// <summary>
    /// Completes with the dialog's result; the generic parameter ties the awaited result type to
    /// the view model shown.
    /// </summary>
    Task<TResult> ShowAsync<TResult>(DialogViewModelBase<TResult> viewModel);

    void CloseCurrent();

    /// <summary>
    /// Closes the topmost overlay in the single shared stack: the full-page BUSY hold dialog if shown,
    /// else the topmost modal dialog — at most one closes per call (never BUSY + a modal together).
    /// </summary>
    void CloseTopmost();

    /// <summary>
    /// Raised as dialogs open and close, so the host can track whether an overlay is currently up.
    /// </summary>
    event Action? DialogOpened;
    event Action? DialogClosed;

    /// <summary>
    /// Notifies the host that a NATIVE (separate top-level popup) is about to open so
    /// non-modal overlays currently behind it can hide themselves.
    /// </summary>
    void NotifyNativeOverlayOpening();

    /// <summary>
    /// Notifies the host that the previous native overlay closed so non-modal overlays
    /// can decide whether (and how) to come back.
    /// </summary>
    void NotifyNativeOverlayClosed();
}
