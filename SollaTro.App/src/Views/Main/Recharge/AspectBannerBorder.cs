/*
 * Sizes a Border so that its height follows its width through AspectRatio, for banner content.
 * Measure settles on a usable width, capped by a finite positive MaxWidth, and gets the desired
 * size from DashboardBannerLayout.FitWidth. Arrange calls FitWidth again with the final width and
 * gives the child the full width and the computed height.
 */
using Avalonia;
using Avalonia.Layout;
using Avalonia.VisualTree;
using SollaTro.App.ViewModels.Main.Dashboard;

namespace SollaTro.App.Views.Main.Recharge;

public class AspectBannerBorder : Avalonia.Controls.Border
{
    /// <summary>
    /// Defaults to 3.2, and the static constructor makes any change to it invalidate measure.
    /// </summary>
    public static readonly StyledProperty<double> AspectRatioProperty =
        AvaloniaProperty.Register<AspectBannerBorder, double>(nameof(AspectRatio), 3.2);

    public double AspectRatio
    {
        get => GetValue(AspectRatioProperty);
        set => SetValue(AspectRatioProperty, value);
    }

    static AspectBannerBorder()
    {
        AffectsMeasure<AspectBannerBorder>(AspectRatioProperty);
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        var availableWidth = availableSize.Width;
        // Hostile host contexts (Grid star columns, ScrollViewer content) can
        // hand us NaN/Infinity/0. Fall back to MaxWidth, then 800px, before
        // resolving the proportional rectangle.
        if (double.IsNaN(availableWidth) || double.IsInfinity(availableWidth) || availableWidth <= 0)
        {
            availableWidth = MaxWidth > 0 && !double.IsInfinity(MaxWidth) ? MaxWidth : 800d;
        }
        else if (MaxWidth > 0 && !double.IsInfinity(MaxWidth) && availableWidth > MaxWidth)
        {
            // For example, with 1200 available and a MaxWidth of 900, the banner is measured at
            // 900.
            availableWidth = MaxWidth;
        }
        var desired = DashboardBannerLayout.FitWidth(availableWidth, AspectRatio, 0d);
        Child?.Measure(desired);
        return desired;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        var desired = DashboardBannerLayout.FitWidth(finalSize.Width, AspectRatio, 0d);
        // Arrange takes the final width as given, without the MaxWidth cap used in measure, so the
        // height is recomputed for that width.
        Child?.Arrange(new Rect(0, 0, finalSize.Width, desired.Height));
        return new Size(finalSize.Width, desired.Height);
    }
}
