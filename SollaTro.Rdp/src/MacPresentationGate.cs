namespace SollaTro.Rdp;

/// <summary>
/// Separated from <see cref="MacFullscreenChrome"/> so the refcounting is testable without
/// AppKit.
/// </summary>
internal sealed class MacPresentationGate
{
    private int _depth;
    private nuint _saved;

    /// <summary>
    /// True when this call is the outermost entry and the mask was just replaced.
    /// </summary>
    public bool Enter(Func<nuint> read, nuint fullscreen, Action<nuint> write)
    {
        // Only the first nested entry reads and replaces the mask; deeper entries just count.
        if (++_depth != 1)
        {
            return false;
        }

        // Saved before writing so the outermost exit restores what was there before fullscreen.
        _saved = read();
        write(fullscreen);
        return true;
    }

    /// <summary>
    /// True when this call is the outermost exit and the caller must restore
    /// <paramref name="previous"/>.
    /// </summary>
    public bool Exit(out nuint previous)
    {
        previous = _saved;
        // An unmatched Exit at depth zero is ignored and leaves the count non-negative.
        if (_depth == 0)
        {
            return false;
        }
        return --_depth == 0;
    }
}
