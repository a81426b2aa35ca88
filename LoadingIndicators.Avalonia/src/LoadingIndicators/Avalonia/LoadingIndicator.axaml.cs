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

  /// <summary>
  /// Defines the <see cref="Mode"/> property.
  /// </summary>
  public static readonly StyledProperty<LoadingIndicatorMode> ModeProperty =
    AvaloniaProperty.Register<LoadingIndicator, LoadingIndicatorMode>(nameof(Mode));

  /// <summary>
  /// Gets or sets which animation the indicator shows; the theme picks the template of the mode.
  /// </summary>
  public LoadingIndicatorMode Mode
  {
    get { return this.GetValue( ModeProperty ); }
    set { this.SetValue( ModeProperty, value ); }
  }

  public LoadingIndicator()
  {
    UpdateActiveState();
  }

  protected override void OnPropertyChanged( AvaloniaPropertyChangedEventArgs change )
  {
    base.OnPropertyChanged( change );
    if ( change.Property == IsActiveProperty )
      UpdateActiveState();
  }

  // The template's animations run under :active and stop under :inactive.
  private void UpdateActiveState()
  {
    PseudoClasses.Set( ":active", IsActive );
    PseudoClasses.Set( ":inactive", !IsActive );
  }
}
