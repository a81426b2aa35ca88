/*
 * Declares the three styled properties of LoadingIndicator, each with a get/set wrapper. The
 * template binds to them: IsActive drives the root border's visibility, Thickness sets both the
 * ellipse diameter and the row height, and SpeedRatio feeds each ellipse animation's speed ratio.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using Avalonia.Metadata;

namespace LoadingIndicators.Avalonia;

/// <summary>
/// <inheritdoc cref="TemplatedControl"/>
/// </summary>
public partial class LoadingIndicator
{
    public static readonly StyledProperty<bool> IsActiveProperty =
        AvaloniaProperty.Register<LoadingIndicator, bool>(nameof(IsActive));

    /// <summary>
    /// No default value is given here, so Thickness starts at 0 and SpeedRatio at 0, while IsActive
    /// starts at false.
    /// </summary>
    public static readonly StyledProperty<double> ThicknessProperty =
        AvaloniaProperty.Register<LoadingIndicator, double>(nameof(Thickness));

    public static readonly StyledProperty<double> SpeedRatioProperty =
        AvaloniaProperty.Register<LoadingIndicator, double>(nameof(SpeedRatio));

    /// <summary>
    /// Gets or sets the value indicating whether the loading indicator is actively displaying.
    /// </summary>
    public bool IsActive
    {
        get => GetValue(IsActiveProperty);
        set => SetValue(IsActiveProperty, value);
    }

    public double SpeedRatio
    {
        get => GetValue(SpeedRatioProperty);
        set => SetValue(SpeedRatioProperty, value);
    }

    public double Thickness
    {
        get => GetValue(ThicknessProperty);
        set => SetValue(ThicknessProperty, value);
    }
}
