namespace SollaTro.App.Services.Clipboard;

/// <summary>
/// Cross-platform clipboard abstraction. Wraps <see cref="Avalonia.Input.Platform.IClipboard"/>
/// so the app talks to a stable, ISP-friendly handle instead of reaching into the
/// Avalonia top-level by hand at every call site.
/// </summary>
public interface IClipboardService
{
    /// <summary>
    /// Asynchronous because the Avalonia clipboard it wraps is itself asynchronous.
    /// </summary>
    Task SetTextAsync(string text);
}
