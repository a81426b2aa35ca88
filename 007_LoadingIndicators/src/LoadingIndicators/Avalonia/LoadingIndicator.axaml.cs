using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;

namespace LoadingIndicators.Avalonia;

public partial class LoadingIndicator : TemplatedControl
{
  /// <summary>
  /// Defines the <see cref="IsActive"/> property.
  /// </summary>
  public static readonly StyledProperty<bool> IsActiveProperty =
    AvaloniaProperty.Register<LoadingIndicator, bool>(nameof(IsActive),
      true);

  /// <summary>
  /// Gets or sets if the loading indicator should be static with active off or animated with active on.
  /// </summary>
  public bool IsActive
  {
    get { return this.GetValue( IsActiveProperty ); }
    set { this.SetValue( IsActiveProperty, value ); }
  }
}
