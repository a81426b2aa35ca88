/*
 * Supplies a shared control template for the billing list view: a border that takes its
 * background, border brush, thickness and corner radius from the templated control, with that
 * control's content centered inside it.
 */
using global::Avalonia;
using global::Avalonia.Controls;
using global::Avalonia.Controls.Presenters;
using global::Avalonia.Controls.Primitives;
using global::Avalonia.Controls.Templates;
using global::Avalonia.Data;
using global::Avalonia.Layout;

namespace SollaTro.App.Views.Main.Billing;
public partial class MenuBillingListView : UserControl
{
    /// <summary>
    /// Static, so every instance of the view shares one template object; the lambda runs on each
    /// application of the template and builds a new border and presenter each time.
    /// </summary>
    private static readonly FuncControlTemplate ContentBorderTemplate = new FuncControlTemplate((parent, scope) =>
    {
        var border = new Border();
        border.Bind(Border.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty));
        border.Bind(Border.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty));
        border.Bind(Border.BorderThicknessProperty, new TemplateBinding(TemplatedControl.BorderThicknessProperty));
        border.Bind(Border.CornerRadiusProperty, new TemplateBinding(TemplatedControl.CornerRadiusProperty));
        var presenter = new ContentPresenter();
        border.Child = presenter;
        // The presenter shows whatever the templated ContentControl currently holds in Content.
        presenter.Bind(ContentPresenter.ContentProperty, new TemplateBinding(ContentControl.ContentProperty));
        // Template priority marks both alignments as template-set, so a local value set on the
        // presenter still overrides them.
        presenter.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center, BindingPriority.Template);
        presenter.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
        return border;
    });
}
