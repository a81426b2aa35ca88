/*
 * Sizes a banner whose height follows the available width, and redoes layout whenever the bound
 * view model or its image or aspect-ratio properties change. The data context handler moves the
 * property-changed subscription to the new view model and invalidates measure. Measure and arrange
 * both call Fit, and fall back to base layout when it returns a zero size.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Labs.Gif;
using Avalonia.Layout;
using Avalonia.LogicalTree;
using Avalonia.Media.Imaging;
using SollaTro.App.ViewModels.Main.Dashboard;
using System;
using System.ComponentModel;

namespace SollaTro.App.Views.Main.Dashboard;

public partial class BannerView : UserControl {

    /// <summary>
    /// Kept so the handler can be detached from the previous view model when the data context
    /// changes.
    /// </summary>
    private BannerViewModel? _viewModel;

    public BannerView() {
        InitializeComponent();
        this.DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object? sender, EventArgs e) {
        // Detaching first stops a replaced view model from still invalidating this view.
        if (_viewModel is not null)
            _viewModel.PropertyChanged -= OnViewModelPropertyChanged;

        _viewModel = DataContext as BannerViewModel;

        if (_viewModel is not null)
            _viewModel.PropertyChanged += OnViewModelPropertyChanged;

        InvalidateMeasure();
    }

    private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e) {
        // Only the properties that Fit reads start a new measure pass.
        if (e.PropertyName is nameof(BannerViewModel.StaticImage) or nameof(BannerViewModel.GifImage)
                or nameof(BannerViewModel.BannerAspectRatio))
            InvalidateMeasure();
    }

    protected override Avalonia.Size MeasureOverride(Avalonia.Size availableSize) {
        Avalonia.Size size = Fit(availableSize.Width);
        // A NaN, infinite or non-positive width makes Fit return zero, so default measuring is
        // used instead.
        if (size.Width <= 0 || size.Height <= 0)
            return base.MeasureOverride(availableSize);
        if (VisualChildren.Count > 0 && VisualChildren[0] is Layoutable child)
            child.Measure(size);
        return size;
    }

    protected override Avalonia.Size ArrangeOverride(Avalonia.Size finalSize) {
        Avalonia.Size size = Fit(finalSize.Width);
        if (size.Width <= 0 || size.Height <= 0)
            return base.ArrangeOverride(finalSize);
        double height = size.Height;
        if (VisualChildren.Count > 0 && VisualChildren[0] is Layoutable child)
            child.Arrange(new Rect(0, 0, finalSize.Width, height));
        return new Avalonia.Size(finalSize.Width, height);
    }

    private Avalonia.Size Fit(double width) {
        if (double.IsNaN(width) || double.IsInfinity(width) || width <= 0) return new Avalonia.Size(0, 0);
        // With no view model, or with both images null, the banner takes the fixed empty height.
        if (_viewModel?.GifImage is null && _viewModel?.StaticImage is null)
            return new Avalonia.Size(width, DashboardBannerLayout.EmptyHeight);
        return DashboardBannerLayout.FitWidth(width, _viewModel?.BannerAspectRatio ?? DashboardBannerLayout.DefaultAspectWidthOverHeight, 4);
    }

}
