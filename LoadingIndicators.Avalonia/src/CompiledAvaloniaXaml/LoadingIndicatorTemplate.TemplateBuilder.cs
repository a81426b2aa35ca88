/*
 * Builds the visual tree of the LoadingIndicator template: a Border whose look follows the
 * templated control, holding a half-scale Viewbox that wraps a five-column grid of three ellipses
 * in columns 0, 2 and 4. A base style sets every ellipse to scale 0, so they stay invisible unless
 * something drives their scale. For each ellipse, a named style adds an endless 1200 ms scale
 * animation whenever the templated LoadingIndicator carries the :active class. Every element is
 * wrapped in BeginInit/EndInit, and each PushParent on the shared context is matched by a
 * PopParent in reverse nesting order.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using Avalonia.Media;
using Avalonia.Styling;
using LoadingIndicators.Avalonia;

namespace CompiledAvaloniaXaml;

public partial class LoadingIndicatorTemplate
{
    private partial class TemplateBuilder
    {
        public static object BuildTemplate(IServiceProvider serviceProvider)
        {
            var context = CreateContext(serviceProvider);
            var border = new Border();
            // The root is recorded on the context before any child is built, so later steps can
            // resolve against it.
            context.IntermediateRoot = border;
            ((ISupportInitialize)border).BeginInit();
            context.PushParent(border);

            border.Name = "PART_Border";
            // Registering the name in the template's name scope lets the control find this part by
            // the name "PART_Border".
            context.AvaloniaNameScope.Register("PART_Border", border);
            BindToTemplate(border, Border.BackgroundProperty, TemplatedControl.BackgroundProperty);
            BindToTemplate(border, Border.BorderBrushProperty, TemplatedControl.BorderBrushProperty);
            BindToTemplate(border, Border.BorderThicknessProperty, TemplatedControl.BorderThicknessProperty);
            BindToTemplate(border, Border.CornerRadiusProperty, TemplatedControl.CornerRadiusProperty);
            // The whole indicator, border included, is visible only while IsActive is true.
            BindToTemplate(border, Visual.IsVisibleProperty, LoadingIndicator.IsActiveProperty);
            BindToTemplate(border, InputElement.IsHitTestVisibleProperty, InputElement.IsHitTestVisibleProperty);
            BindToTemplate(border, Visual.ClipToBoundsProperty, Visual.ClipToBoundsProperty);

            var viewboxStyle = new Style { Selector = Selectors.OfType(null, typeof(Viewbox)) };
            viewboxStyle.Add(new Setter(Layoutable.WidthProperty, new TemplateBinding(Layoutable.WidthProperty)));
            viewboxStyle.Add(new Setter(Layoutable.HeightProperty, new TemplateBinding(Layoutable.HeightProperty)));
            viewboxStyle.Add(new Setter(Viewbox.StretchDirectionProperty, StretchDirection.Both));
            // The viewbox renders at half its laid-out size.
            viewboxStyle.Add(new Setter(Visual.RenderTransformProperty, CreateScaleTransform(0.5)));
            border.Styles.Add(viewboxStyle);

            // Scale 0 about the centre (0.5, 0.5 relative) hides each ellipse, and the animations
            // grow it outward from its middle.
            var ellipseStyle = new Style { Selector = Selectors.OfType(null, typeof(Ellipse)) };
            ellipseStyle.Add(new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            ellipseStyle.Add(new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center));
            ellipseStyle.Add(new Setter(Visual.RenderTransformOriginProperty, new RelativePoint(0.5, 0.5, RelativeUnit.Relative)));
            ellipseStyle.Add(new Setter(Visual.RenderTransformProperty, CreateScaleTransform(0)));
            border.Styles.Add(ellipseStyle);

            var viewbox = new Viewbox();
            ((ISupportInitialize)viewbox).BeginInit();
            border.Child = viewbox;
            context.PushParent(viewbox);

            viewbox.Styles.Add(new Style
            {
                Selector = Selectors.OfType(
                    Selectors.Template(Selectors.Class(Selectors.OfType(null, typeof(LoadingIndicator)), ":inactive")),
                    typeof(Ellipse))
            });

            // Each keyframe list ends on the same scale it starts with, so a loop restarts without
            // a jump. At speed ratio 1, Ellipse1 peaks at 17.143% of 1200 ms, about 206 ms.
            viewbox.Styles.Add(CreateEllipseStyle("Ellipse1",
                ("0%", 0.571429),
                ("17.143%", 1),
                ("37.143%", 0.5),
                ("57.143%", 0),
                ("77.143%", 0),
                ("97.143%", 0.5),
                ("100%", 0.571429)));

            // Ellipse2 peaks at 28.571%, about 343 ms, which is after Ellipse1.
            viewbox.Styles.Add(CreateEllipseStyle("Ellipse2",
                ("0%", 0.285714),
                ("8.571%", 0.5),
                ("28.571%", 1),
                ("48.571%", 0.5),
                ("68.571%", 0),
                ("88.571%", 0),
                ("100%", 0.285714)));

            // Ellipse3 peaks last, at 40% (480 ms), so the pulse moves from left to right across
            // the row.
            viewbox.Styles.Add(CreateEllipseStyle("Ellipse3",
                ("0%", 0),
                ("20%", 0.5),
                ("40%", 1),
                ("60%", 0.5),
                ("80%", 0),
                ("100%", 0)));

            var grid = new Grid();
            ((ISupportInitialize)grid).BeginInit();
            viewbox.Child = grid;
            // The grid height equals Thickness, which is also each ellipse's diameter, so the row
            // is exactly one ellipse tall.
            BindToTemplate(grid, Layoutable.HeightProperty, LoadingIndicator.ThicknessProperty);
            // The auto columns size to the ellipses and the 8-pixel columns are gaps between them.
            // With Thickness 10 the grid is 3×10 + 2×8 = 46 wide before the Viewbox scales it.
            grid.ColumnDefinitions = new ColumnDefinitions
            {
                new ColumnDefinition(new GridLength(0, GridUnitType.Auto)),
                new ColumnDefinition(new GridLength(8, GridUnitType.Pixel)),
                new ColumnDefinition(new GridLength(0, GridUnitType.Auto)),
                new ColumnDefinition(new GridLength(8, GridUnitType.Pixel)),
                new ColumnDefinition(new GridLength(0, GridUnitType.Auto))
            };

            AddEllipse("Ellipse1", 0);
            AddEllipse("Ellipse2", 2);
            AddEllipse("Ellipse3", 4);

            ((ISupportInitialize)grid).EndInit();
            // Pops the viewbox and then the border, the reverse of the order they were pushed in.
            context.PopParent();
            ((ISupportInitialize)viewbox).EndInit();
            context.PopParent();
            ((ISupportInitialize)border).EndInit();
            return border;

            static void BindToTemplate(AvaloniaObject target, AvaloniaProperty property, AvaloniaProperty source) =>
                target.Bind(property, new TemplateBinding(source));

            // Both axes get the same factor at Template priority, giving a uniform scale.
            static ScaleTransform CreateScaleTransform(double scale)
            {
                var transform = new ScaleTransform();
                transform.SetValue(ScaleTransform.ScaleXProperty, scale, BindingPriority.Template);
                transform.SetValue(ScaleTransform.ScaleYProperty, scale, BindingPriority.Template);
                return transform;
            }

            // The selector matches an Ellipse with the given name inside the template of an
            // :active LoadingIndicator. Each (Cue, Scale) tuple becomes one keyframe.
            Style CreateEllipseStyle(string ellipseName, params (string Cue, double Scale)[] keyFrames)
            {
                var style = new Style();
                // The style and then the animation are pushed as parents while they are built, and
                // both are popped before the style is returned.
                context.PushParent(style);
                style.Selector = Selectors.Name(
                    Selectors.OfType(
                        Selectors.Template(Selectors.Class(Selectors.OfType(null, typeof(LoadingIndicator)), ":active")),
                        typeof(Ellipse)),
                    ellipseName);

                var animation = new Animation();
                context.PushParent(animation);
                animation.Duration = TimeSpan.FromMilliseconds(1200);
                animation.IterationCount = IterationCount.Infinite;

                // Resolves SpeedRatio on the nearest LoadingIndicator ancestor (level 0).
                var speedRatioPath = new CompiledBindingPathBuilder()
                    .Ancestor(typeof(LoadingIndicator), 0)
                    .Property(LoadingIndicator.SpeedRatioProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor)
                    .Build();
                // The target property is set only for this ProvideValue call, then cleared so the
                // shared context carries no stale target.
                context.ProvideTargetProperty = Animation.SpeedRatioProperty;
                var speedRatioBinding = new CompiledBindingExtension(speedRatioPath).ProvideValue(context);
                context.ProvideTargetProperty = null;
                animation.Bind(Animation.SpeedRatioProperty, speedRatioBinding);

                foreach (var (cue, scale) in keyFrames)
                {
                    // Invariant culture makes cues such as "17.143%" parse the same whatever the
                    // current locale's decimal separator is.
                    var keyFrame = new KeyFrame { Cue = Cue.Parse(cue, CultureInfo.InvariantCulture) };
                    keyFrame.Setters.Add(new Setter(ScaleTransform.ScaleXProperty, scale));
                    keyFrame.Setters.Add(new Setter(ScaleTransform.ScaleYProperty, scale));
                    animation.Children.Add(keyFrame);
                }

                // The animation is popped before it is attached, and then the style is popped,
                // mirroring the push order.
                context.PopParent();
                style.Animations.Add(animation);
                context.PopParent();
                return style;
            }

            void AddEllipse(string ellipseName, int column)
            {
                var ellipse = new Ellipse();
                ((ISupportInitialize)ellipse).BeginInit();
                // The ellipse joins the grid before it is named and bound.
                grid.Children.Add(ellipse);
                ellipse.Name = ellipseName;
                // Registering the name is what lets the name-based animation styles find this
                // ellipse.
                context.AvaloniaNameScope.Register(ellipseName, ellipse);
                ellipse.SetValue(Grid.ColumnProperty, column, BindingPriority.Template);
                BindToTemplate(ellipse, Shape.FillProperty, TemplatedControl.ForegroundProperty);
                // Width and height both follow Thickness, which keeps the ellipse a circle.
                BindToTemplate(ellipse, Layoutable.WidthProperty, LoadingIndicator.ThicknessProperty);
                BindToTemplate(ellipse, Layoutable.HeightProperty, LoadingIndicator.ThicknessProperty);
                ((ISupportInitialize)ellipse).EndInit();
            }
        }
    }
}
