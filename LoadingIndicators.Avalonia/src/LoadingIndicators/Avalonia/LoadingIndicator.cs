using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Media;
using Avalonia.Metadata;

namespace LoadingIndicators.Avalonia;

public partial class LoadingIndicator : TemplatedControl
{
  /// <summary>
  /// Defines the <see cref="SpeedRatio"/> property.
  /// </summary>
  public static readonly StyledProperty<double> SpeedRatioProperty =
    AvaloniaProperty.Register<LoadingIndicator, double>(nameof(SpeedRatio),
      1);

  /// <summary>
  /// Defines the <see cref="Thickness"/> property.
  /// </summary>
  public static readonly StyledProperty<double> ThicknessProperty =
    AvaloniaProperty.Register<LoadingIndicator, double>(nameof(Thickness),
      2.0);

  /// <summary>
  /// Gets or sets the ratio of the element's normal speed to its observed speed. For instance, if the speed is doubled, the value of this property will be 2.
  /// </summary>
  public double SpeedRatio
  {
    get { return GetValue( SpeedRatioProperty ); }
    set { SetValue( SpeedRatioProperty, value ); }
  }
  
  /// <summary>
  /// The thickness of the <see cref="Arc"/> indicator
  /// </summary>
  public double Thickness
  {
    get { return this.GetValue( ThicknessProperty ); }
    set { this.SetValue( ThicknessProperty, value ); }
  }
}
