namespace SollaTro.App.Services.Network;
/// <summary>
/// Requires the same link classification on two consecutive samples before it replaces the
/// shown one, so a short radio/carrier blip is suppressed before the UI or authorization
/// state sees it.
///
/// This belongs beside the platform link detector: it is pure adapter transition policy,
/// shared by Windows and Linux.
/// </summary>
public sealed class NetworkLinkStabilizer
{
    public const int SamplesRequired = 2;

    private string? _candidate;
    private int _hits;

    public NetworkLinkStabilizer(string initial)
    {
        Shown = initial;
    }

    /// <summary>The link label the user currently sees.</summary>
    public string Shown { get; private set; }

    /// <summary>Start from a later hardware decision without carrying a stale candidate.</summary>
    public void Reset(string kind)
    {
        Shown = kind;
        _candidate = null;
        _hits = 0;
    }

    /// <summary>
    /// Returns true only when Shown changes. With SamplesRequired 2: Shown Ethernet, then Wireless,
    /// Wireless switches on the second; Wireless, Ethernet, Wireless never switches, because a
    /// reading equal to Shown drops the candidate.
    /// </summary>
    public bool Observe(string kind)
    {
        if (string.Equals(kind, Shown, StringComparison.Ordinal))
        {
            _candidate = null;
            _hits = 0;
            return false;
        }

        if (string.Equals(kind, _candidate, StringComparison.Ordinal))
        {
            _hits++;
        }
        else
        {
            // A different new kind restarts the count at 1, so alternating non-shown kinds never
            // reach SamplesRequired.
            _candidate = kind;
            _hits = 1;
        }

        if (_hits < SamplesRequired)
        {
            return false;
        }

        // The candidate is cleared after switching so the next change needs a fresh run of
        // samples.
        Shown = kind;
        _candidate = null;
        _hits = 0;
        return true;
    }
}
