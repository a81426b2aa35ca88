/*
 * Shows the view-model's invoice HTML in a native web view and keeps that view hidden until the
 * matching document has loaded. When the DataContext becomes a MachineBillDialogViewModel, or its
 * InvoiceHtml changes, the HTML is stored as pending, the host shrinks to one pixel and navigation
 * starts. The navigation-completed handler restores full size and clears the view-model's
 * IsLoading only while a load is awaited and the view-model's current HTML still equals the
 * pending string.
 */
using System;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using SollaTro.App.ViewModels.Main.Machine.Dialogs;


namespace SollaTro.App.Views.Main.Machine.Dialogs;

// View for machine billing. Code-behind is limited to navigating the WebView
// with pre-rendered HTML produced by the view-model.
public partial class MachineBillDialogView : UserControl
{
    /// <summary>
    /// Looked up by name here and looked up again on each navigation while it is still null.
    /// </summary>
    private NativeWebView _invoiceWebView;
    private string _pendingInvoiceHtml;
    /// <summary>
    /// True from the start of NavigateToString until the matching completion reveals the host;
    /// completions arriving while it is false are ignored.
    /// </summary>
    private bool _awaitingDocument;

    public MachineBillDialogView()
    {
        InitializeComponent();
        _invoiceWebView = this.FindControl<NativeWebView>("InvoiceWebViewHost");
        if (_invoiceWebView != null)
        {
            _invoiceWebView.NavigationCompleted += OnInvoiceNavigationCompleted;
        }
        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object sender, EventArgs e)
    {
        if (DataContext is not MachineBillDialogViewModel vm)
        {
            return;
        }
        // Removing before adding keeps a single subscription when the same view-model is assigned
        // again.
        vm.PropertyChanged -= OnViewModelPropertyChanged;
        vm.PropertyChanged += OnViewModelPropertyChanged;

        NavigateToInvoiceHtml(vm.InvoiceHtml);
    }

    private void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (sender is not MachineBillDialogViewModel vm)
        {
            return;
        }
        if (e.PropertyName == nameof(MachineBillDialogViewModel.InvoiceHtml))
        {
            NavigateToInvoiceHtml(vm.InvoiceHtml);
        }
    }

    private void NavigateToInvoiceHtml(string html)
    {
        // Null or empty HTML leaves the current content, the host size and IsLoading unchanged.
        if (string.IsNullOrEmpty(html))
        {
            return;
        }

        _pendingInvoiceHtml = html;

        if (_invoiceWebView == null)
        {
            _invoiceWebView = this.FindControl<NativeWebView>("InvoiceWebViewHost");
        }
        if (_invoiceWebView == null)
        {
            return;
        }

        // Collapse the host while the new document loads so the previous invoice
        // (or a default surface) is not visible to the user.
        CollapseHost();
        _awaitingDocument = true;
        _invoiceWebView.NavigateToString(html);
    }

    private void OnInvoiceNavigationCompleted(object sender, WebViewNavigationCompletedEventArgs e)
    {
        if (!_awaitingDocument)
        {
            return;
        }

        if (DataContext is not MachineBillDialogViewModel vm)
        {
            return;
        }

        // Only trigger the reveal once the currently expected HTML document has
        // actually been navigated to.
        if (string.IsNullOrEmpty(vm.InvoiceHtml) || vm.InvoiceHtml != _pendingInvoiceHtml)
        {
            return;
        }

        // For example, if InvoiceHtml changes from A to B while A is loading, A's completion fails
        // the comparison, so the host stays collapsed until B completes.
        _awaitingDocument = false;
        ExpandHost();

        // IsLoading is cleared only once the expected document is actually visible.
        vm.IsLoading = false;
    }

    private void CollapseHost()
    {
        if (_invoiceWebView == null)
        {
            return;
        }

        // The control stays in the layout at 1 by 1, pinned to the top-left corner.
        _invoiceWebView.Width = 1;
        _invoiceWebView.Height = 1;
        _invoiceWebView.HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Left;
        _invoiceWebView.VerticalAlignment = Avalonia.Layout.VerticalAlignment.Top;
    }

    private void ExpandHost()
    {
        if (_invoiceWebView == null)
        {
            return;
        }

        // NaN clears the explicit size, so the stretch alignments let the control fill its parent.
        _invoiceWebView.Width = double.NaN;
        _invoiceWebView.Height = double.NaN;
        _invoiceWebView.HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Stretch;
        _invoiceWebView.VerticalAlignment = Avalonia.Layout.VerticalAlignment.Stretch;
    }
}
