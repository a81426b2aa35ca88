/*
 * Shows the view model's invoice HTML in an embedded web view, but only at full size once that
 * document has finished loading. Data context changes and view model property changes feed
 * NavigateToInvoiceHtml. It shrinks the host to a 1×1 top-left box, marks a load as pending and
 * navigates. The navigation-completed handler then restores full size and clears the view model's
 * loading flag, but only if the details screen is showing and the completed document still matches
 * the current HTML. The last requested HTML is kept so it can be sent again when the control is
 * attached to the visual tree.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Layout;
using System;
using System.ComponentModel;
using SollaTro.App.ViewModels.Main.Billing;

namespace SollaTro.App.Views.Main.Billing;

public partial class MenuBillingListView : UserControl
{
    private NativeWebView? m_invoiceWebView;
    /// <summary>
    /// Last HTML sent to the web view, compared on completion so that the finish of an older
    /// document does not expand the host.
    /// </summary>
    private string? m_pendingInvoiceHtml;
    /// <summary>
    /// True from a navigation request until its matching completion, and cleared when a new details
    /// load starts.
    /// </summary>
    private bool m_awaitingDocument;

    public MenuBillingListView()
    {
        InitializeComponent();
        m_invoiceWebView = this.FindControl<NativeWebView>("InvoiceWebViewHost");
        if (m_invoiceWebView is not null)
        {
            m_invoiceWebView.NavigationCompleted += OnInvoiceNavigationCompleted;
        }
        DataContextChanged += OnDataContextChanged;
        AttachedToVisualTree += OnAttachedToVisualTree;
    }

    private void OnDataContextChanged(object? sender, EventArgs e)
    {
        if (DataContext is not MenuBillingListViewModel vm)
        {
            return;
        }

        // Unsubscribing first stops a repeated assignment of the same view model from attaching
        // the handler twice.
        vm.PropertyChanged -= OnViewModelPropertyChanged;
        vm.PropertyChanged += OnViewModelPropertyChanged;
        NavigateToInvoiceHtml(vm.InvoiceHtml);
    }

    private void OnAttachedToVisualTree(object? sender, VisualTreeAttachmentEventArgs e)
    {
        // Sends the last requested HTML again once the control is attached.
        NavigateToInvoiceHtml(m_pendingInvoiceHtml);
    }

    private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (sender is not MenuBillingListViewModel vm)
        {
            return;
        }

        // A new details load is starting, so any pending completion is dropped and the host stays
        // hidden until the next document is ready.
        if (e.PropertyName == nameof(MenuBillingListViewModel.IsLoadingDetails) && vm.IsLoadingDetails)
        {
            m_awaitingDocument = false;
            CollapseHost();
        }

        if (e.PropertyName is nameof(MenuBillingListViewModel.InvoiceHtml)
            or nameof(MenuBillingListViewModel.IsShowDetailsScreen))
        {
            NavigateToInvoiceHtml(vm.InvoiceHtml);
        }
    }

    private void NavigateToInvoiceHtml(string? html)
    {
        if (string.IsNullOrEmpty(html))
        {
            return;
        }

        // When the context is not a MenuBillingListViewModel this check passes and navigation goes
        // ahead.
        if (DataContext is MenuBillingListViewModel vm && !vm.IsShowDetailsScreen)
        {
            return;
        }

        m_pendingInvoiceHtml = html;
        // Looks the host up again if the constructor did not find it.
        m_invoiceWebView ??= this.FindControl<NativeWebView>("InvoiceWebViewHost");
        if (m_invoiceWebView is null)
        {
            return;
        }

        // Collapsed before navigating so the previous document is not shown at full size while the
        // new one loads.
        CollapseHost();
        m_awaitingDocument = true;
        m_invoiceWebView.NavigateToString(html);
    }

    private void OnInvoiceNavigationCompleted(object? sender, WebViewNavigationCompletedEventArgs e)
    {
        if (!m_awaitingDocument)
        {
            return;
        }

        if (DataContext is not MenuBillingListViewModel vm)
        {
            return;
        }

        // For example, if the details screen closed after A was sent and InvoiceHtml then became
        // B, the pending HTML is still A, so this completion is ignored.
        if (!vm.IsShowDetailsScreen
            || string.IsNullOrEmpty(vm.InvoiceHtml)
            || vm.InvoiceHtml != m_pendingInvoiceHtml)
        {
            return;
        }

        m_awaitingDocument = false;
        ExpandHost();
        // Setting this to false raises PropertyChanged, but the handler only collapses the host on
        // true, so this does not loop.
        vm.IsLoadingDetails = false;
    }

    private void CollapseHost()
    {
        if (m_invoiceWebView is null)
        {
            return;
        }

        m_invoiceWebView.Width = 1;
        m_invoiceWebView.Height = 1;
        m_invoiceWebView.HorizontalAlignment = HorizontalAlignment.Left;
        m_invoiceWebView.VerticalAlignment = VerticalAlignment.Top;
    }

    private void ExpandHost()
    {
        if (m_invoiceWebView is null)
        {
            return;
        }

        // NaN returns the size to automatic, so Stretch alignment fills the parent.
        m_invoiceWebView.Width = double.NaN;
        m_invoiceWebView.Height = double.NaN;
        m_invoiceWebView.HorizontalAlignment = HorizontalAlignment.Stretch;
        m_invoiceWebView.VerticalAlignment = VerticalAlignment.Stretch;
    }
}
