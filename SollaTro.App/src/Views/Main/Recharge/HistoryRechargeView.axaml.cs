/*
 * Shows a recharge view model's invoice HTML in an embedded native web view. Data-context changes,
 * view-model property changes and visual-tree attachment all lead to NavigateToInvoiceHtml. That
 * method keeps the latest non-empty HTML and loads it once the web view control is found.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using SollaTro.App.ViewModels.Main.Recharge;
using System;
using System.ComponentModel;

namespace SollaTro.App.Views.Main.Recharge
{
    public partial class HistoryRechargeView : UserControl
    {
        private NativeWebView _invoiceWebView;
        /// <summary>
        /// Holds the last non-empty HTML received. It is never cleared, so attachment reloads it.
        /// </summary>
        private string _pendingInvoiceHtml;

        public HistoryRechargeView()
        {
            InitializeComponent();
            _invoiceWebView = this.FindControl<NativeWebView>("InvoiceWebViewHost");

            DataContextChanged += OnDataContextChanged;
            AttachedToVisualTree += OnAttachedToVisualTree;
        }

        private void OnDataContextChanged(object sender, EventArgs e)
        {
            if (DataContext is HistoryRechargeViewModel vm)
            {
                // Removing the handler first avoids a duplicate subscription when the same view
                // model is assigned again.
                vm.PropertyChanged -= OnViewModelPropertyChanged;
                vm.PropertyChanged += OnViewModelPropertyChanged;
                NavigateToInvoiceHtml(vm.InvoiceHtml);
            }
        }

        private void OnAttachedToVisualTree(object sender, Avalonia.VisualTreeAttachmentEventArgs e)
        {
            // Flush any HTML that arrived before the view was attached.
            NavigateToInvoiceHtml(_pendingInvoiceHtml);
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is not HistoryRechargeViewModel vm) return;

            // Visibility changes reload the same HTML, so the web view gets content when the
            // invoice screen appears.
            if (e.PropertyName is nameof(HistoryRechargeViewModel.InvoiceHtml)
                              or nameof(HistoryRechargeViewModel.IsWebviewVisible)
                              or nameof(HistoryRechargeViewModel.IsShowInvoiceScreen))
            {
                NavigateToInvoiceHtml(vm.InvoiceHtml);
            }
        }

        private void NavigateToInvoiceHtml(string html)
        {
            // Null or empty HTML changes neither the displayed page nor the pending copy.
            if (string.IsNullOrEmpty(html)) return;
            _pendingInvoiceHtml = html;

            // Re-resolve the control if it was not found yet.
            if (_invoiceWebView == null)
                _invoiceWebView = this.FindControl<NativeWebView>("InvoiceWebViewHost");

            // If the control is still missing, the HTML stays pending for a later call.
            _invoiceWebView?.NavigateToString(html, null);
        }
    }
}
