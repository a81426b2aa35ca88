/*
 * Connects a native web view to a documentation view model. Changes to the view model's CurrentUrl
 * drive navigation, and the web view's navigation-completed event writes the loading flag and
 * back/forward availability back into the view model. Each navigation path (URL change, back,
 * forward, refresh) first sets IsLoading, which the completion handler clears.
 */
using System;
using Avalonia.Controls;
using Avalonia.Interactivity;
using SollaTro.App.ViewModels.Main.Documentation;
using System.ComponentModel;

namespace SollaTro.App.Views.Main.Documentation;

public partial class MenuDocumentationView : UserControl
{
    private readonly NativeWebView _webView;

    public MenuDocumentationView()
    {
        InitializeComponent();
        _webView = this.FindControl<NativeWebView>("DocWebViewHost")!;
        if (_webView is not null)
            _webView.NavigationCompleted += OnNavigationCompleted;

        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object? sender, EventArgs e)
    {
        if (DataContext is not MenuDocumentationViewModel vm) return;
        vm.PropertyChanged -= OnViewModelPropertyChanged; // avoid double-subscription
        vm.PropertyChanged += OnViewModelPropertyChanged;
        // Navigating here loads the view model's current URL at once, without waiting for a later
        // property change.
        Navigate(vm.CurrentUrl);
    }

    private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(MenuDocumentationViewModel.CurrentUrl) && sender is MenuDocumentationViewModel vm)
            Navigate(vm.CurrentUrl);
    }

    private void Navigate(string url)
    {
        // Null or empty URLs skip navigation and leave IsLoading untouched; other strings must be
        // absolute URIs for new Uri to accept them.
        if (string.IsNullOrEmpty(url)) return;
        SetLoading();
        _webView?.Navigate(new Uri(url));
    }

    private void SetLoading()
    {
        if (DataContext is MenuDocumentationViewModel vm)
            vm.IsLoading = true;
    }

    private void OnNavigationCompleted(object? sender, WebViewNavigationCompletedEventArgs e)
    {
        if (DataContext is MenuDocumentationViewModel vm)
        {
            vm.IsLoading = false;
            // History state is read after every completed navigation so the back and forward flags
            // stay current.
            vm.CanGoBack = _webView?.CanGoBack ?? false;
            vm.CanGoForward = _webView?.CanGoForward ?? false;
        }
    }

    private void Back_Click(object? sender, RoutedEventArgs e) { SetLoading(); _webView?.GoBack(); }
    private void Forward_Click(object? sender, RoutedEventArgs e) { SetLoading(); _webView?.GoForward(); }
    private void Refresh_Click(object? sender, RoutedEventArgs e) { SetLoading(); _webView?.Refresh(); }
}
