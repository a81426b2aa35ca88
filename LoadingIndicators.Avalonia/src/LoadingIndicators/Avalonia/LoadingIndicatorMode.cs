namespace LoadingIndicators.Avalonia;

/// <summary>
/// Selects the template of a <see cref="LoadingIndicator"/>; each member has its own template in
/// Themes/LoadingIndicators.axaml.
/// </summary>
public enum LoadingIndicatorMode
{
  Arcs,
  ThreeDots,
  Spinner,
  Wave
}
