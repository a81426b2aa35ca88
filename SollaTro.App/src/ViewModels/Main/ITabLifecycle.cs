namespace SollaTro.App.ViewModels.Main;

/// <summary>
/// Optional per-tab activation hooks: OnTabActivated when a tab becomes the active page,
/// OnTabDeactivated right before another tab takes over — so a tab can clear its own per-visit state.
/// </summary>
public interface ITabLifecycle
{
    /// <summary>
    /// Both hooks have empty default bodies, so a tab implements only the ones it needs.
    /// </summary>
    void OnTabActivated()
    {
    }

    void OnTabDeactivated()
    {
    }
}
