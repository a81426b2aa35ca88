using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using Avalonia.Metadata;

namespace LoadingIndicators.Avalonia;

/// <summary>
/// <inheritdoc cref="TemplatedControl"/>
/// </summary>
public partial class LoadingIndicator : TemplatedControl
{
}
