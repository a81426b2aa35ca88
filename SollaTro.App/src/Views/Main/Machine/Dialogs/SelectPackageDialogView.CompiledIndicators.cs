/*
 * Builds two parts of a package's software-support indicator in code: a horizontal row container,
 * and a 24-by-24 panel that layers two same-sized images on top of each other. Each image gets its
 * Source from a multi-binding. That binding feeds a shared converter resource with the current
 * data context and the theme signal's Current value, so the icon is recomputed when either
 * changes. The two images differ only in their style class and in the muted image passing "muted"
 * as the converter parameter.
 */
#nullable enable
namespace SollaTro.App.Views.Main.Machine.Dialogs
{
    public partial class SelectPackageDialogView : global::Avalonia.Controls.UserControl
    {
        /// <summary>
        /// The service provider argument is discarded; the row lays out its children left to right
        /// with 4 units between them.
        /// </summary>
        private global::Avalonia.Controls.StackPanel BuildStaticSupportIndicator1(global::System.IServiceProvider _) => new global::Avalonia.Controls.StackPanel {Orientation = global::Avalonia.Layout.Orientation.Horizontal, Spacing = 4};
        private global::Avalonia.Controls.Panel BuildStaticSupportIndicator2(global::System.IServiceProvider _) => new global::Avalonia.Controls.Panel
        {
            // A plain Panel does not place children side by side, so both images fill the same
            // 24-by-24 square, with the live image drawn after the muted one.
            Width = 24,
            Height = 24,
            Children = {new global::Avalonia.Controls.Image
            {
                Classes = {
                    "softwareMuted",
                },
                Width = 24,
                Height = 24,
                [!global::Avalonia.Controls.Image.SourceProperty] = new global::Avalonia.Data.MultiBinding
                {
                    // The converter is looked up by resource key; the "muted" parameter is the
                    // only converter input that differs from the live image's binding.
                    Converter = (global::Avalonia.Data.Converters.IMultiValueConverter?)new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("PackageSoftwareSupportToIconConverter").ProvideValue(default!),
                    ConverterParameter = "muted",
                    Bindings =
                    {
                        new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension()
                        .ProvideValue(default!),
                        new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension
                        {
                            // The first binding has no path, so it passes the data context itself;
                            // this one reads Current from the theme signal singleton through a
                            // property-changed accessor, so a theme change re-runs the converter.
                            Path = new global::Avalonia.Data.CompiledBindingPathBuilder()
                            .Property(new global::Avalonia.Data.Core.ClrPropertyInfo("Current", static (object o) => ((global::SollaTro.App.Services.Theming.ThemeVariantSignal)o).Current, null, typeof(object)), global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                            .Build(),
                            Source = global::SollaTro.App.Services.Theming.ThemeVariantSignal.Instance,
                        }.ProvideValue(default!),
                    },
                },
            }, new global::Avalonia.Controls.Image
            {
                // Same size, converter and bindings as the muted image; only this class name and
                // the absent parameter set it apart, so styles aimed at either layer key off these
                // class names.
                Classes = {
                    "softwareLive",
                },
                Width = 24,
                Height = 24,
                [!global::Avalonia.Controls.Image.SourceProperty] = new global::Avalonia.Data.MultiBinding
                {
                    Converter = (global::Avalonia.Data.Converters.IMultiValueConverter?)new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("PackageSoftwareSupportToIconConverter").ProvideValue(default!),
                    Bindings =
                    {
                        new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension()
                        .ProvideValue(default!),
                        new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension
                        {
                            // Same theme source as the muted layer, so both images update together
                            // when Current changes.
                            Path = new global::Avalonia.Data.CompiledBindingPathBuilder()
                            .Property(new global::Avalonia.Data.Core.ClrPropertyInfo("Current", static (object o) => ((global::SollaTro.App.Services.Theming.ThemeVariantSignal)o).Current, null, typeof(object)), global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                            .Build(),
                            Source = global::SollaTro.App.Services.Theming.ThemeVariantSignal.Instance,
                        }.ProvideValue(default!),
                    },
                },
            }},
        };
    }
}
