namespace SollaTro.App.ViewModels.Main;

/// <summary>
/// Switches MainWindow's active top tab to a section page by its key. Service infra, NOT a page-specific control
/// (SOLID/ISP/DIP) — resolved from DI, so consumers depend on the abstraction, not the main page.
/// </summary>
public interface IMainNavigator
{
    /// <summary>
    /// The key is a plain string, so a mismatched key is not caught at compile time.
    /// </summary>
    void ShowTab(string key);
}
