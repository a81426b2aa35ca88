/*
 * Builds, in code, the control templates and resources the view uses. A single shared converter is
 * handed out as a resource through a factory method. A centred-content template wraps the
 * templated control's content in a Border whose background, brush, thickness and corner radius
 * follow that control. The sort toggles reuse the same builder, since a ToggleButton is a
 * ContentControl.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using SollaTro.App.Converters;

namespace SollaTro.App.Views.Main.ExtraService;

public partial class ServiceHistoryView : UserControl
{
    /// <summary>Converter resource that maps localization keys to display text.</summary>
    private static readonly LocalizationKeyConverter KeyConverter = new();

    /// <summary>Bordered template that centres its content inside the templated control.</summary>
    private static readonly FuncControlTemplate<ContentControl> CenteredContentTemplate = new(BuildCenteredContent);

    /// <summary>The "LocKey" resource ServiceHistoryView.Layout adds deferred.</summary>
    private static object? BuildLocKeyResource(IServiceProvider? _) => KeyConverter;

    /// <summary>The sort toggles' template: the centred, bordered content above.</summary>
    private static Control BuildSortToggleTemplate(ToggleButton toggle, INameScope scope) => BuildCenteredContent(toggle, scope);

    /// <summary>
    /// Each call builds a new Border and presenter tree, so every templated control gets its own
    /// visuals. Nothing is registered in the name scope.
    /// </summary>
    private static Control BuildCenteredContent(ContentControl owner, INameScope scope)
    {
        var border = new Border();
        // TemplateBinding makes the border follow the owner's values, so styles or local values
        // set on the toggle restyle the border.
        border.Bind(Border.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty));
        border.Bind(Border.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty));
        border.Bind(Border.BorderThicknessProperty, new TemplateBinding(TemplatedControl.BorderThicknessProperty));
        border.Bind(Border.CornerRadiusProperty, new TemplateBinding(TemplatedControl.CornerRadiusProperty));

        var presenter = new ContentPresenter();
        border.Child = presenter;
        // Content flows from the owner to the presenter.
        presenter.Bind(ContentPresenter.ContentProperty, new TemplateBinding(ContentControl.ContentProperty));
        // Template priority is the level a template uses for its own parts, so a local value on
        // the presenter would still take precedence.
        presenter.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center, BindingPriority.Template);
        presenter.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);

        // The border is the template's root.
        return border;
    }
}
