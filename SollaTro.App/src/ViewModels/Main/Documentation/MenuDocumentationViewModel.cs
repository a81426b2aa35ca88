using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace SollaTro.App.ViewModels.Main.Documentation;

/// <summary>
/// The documentation section: a web view on the documentation pages (home, changelog, tips, FAQ)
/// with back, forward and refresh, which the view performs and reports back here.
/// </summary>
public sealed partial class MenuDocumentationViewModel : ViewModelBase
{
    /// <summary>
    /// The documentation pages' addresses are nowhere in this build; while they are empty the view
    /// navigates nowhere (it skips an empty address) and the web view stays hidden.
    /// </summary>
    private const string HomeUrl = "", ChangelogUrl = "", TipsUrl = "", FaqUrl = "";

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsWebViewVisible))]
    private string _currentUrl = HomeUrl;

    [ObservableProperty] private bool _isLoading;
    [ObservableProperty] private bool _canGoBack;
    [ObservableProperty] private bool _canGoForward;

    public bool IsWebViewVisible => !string.IsNullOrEmpty(CurrentUrl);

    [RelayCommand]
    private void GoHome() => CurrentUrl = HomeUrl;

    [RelayCommand]
    private void OpenChangelog() => CurrentUrl = ChangelogUrl;

    [RelayCommand]
    private void OpenTips() => CurrentUrl = TipsUrl;

    [RelayCommand]
    private void OpenFaq() => CurrentUrl = FaqUrl;
}
