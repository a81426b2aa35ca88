/*
 * Builds the visual tree of a spinning loading indicator as a control template. A Border follows
 * the templated LoadingIndicator's look and visibility and holds a Viewbox, which scales a fixed
 * 80 by 80 Grid of twelve rotated Line spokes. Styles on the Border and Viewbox give the spokes
 * their stroke and geometry, and per-spoke animations fade their opacity while the indicator has
 * the :active pseudo-class. A shared context tracks the current parent and name scope, so every
 * PushParent needs a matching PopParent in reverse nesting order, and BeginInit/EndInit pairs
 * bracket each element the same way.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Animation.Easings;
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

namespace CompiledAvaloniaXaml
{
    public partial class LoadingIndicatorTemplate
    {
        private partial class XamlClosure
        {
            /// <summary>
            /// Returns the finished Border as the template root; the service provider feeds the
            /// context used by markup extensions and name registration.
            /// </summary>
            public static object BuildSpinner(IServiceProvider serviceProvider)
            {
                var context = CreateContext(serviceProvider);
                var border = new Border();
                context.IntermediateRoot = border;
                ((ISupportInitialize)border).BeginInit();
                context.PushParent(border);
                border.Name = "PART_Border";
                // Registering the name in the template's name scope lets the templated control
                // find this part by name.
                context.AvaloniaNameScope.Register("PART_Border", border);
                border.Bind(Border.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty).ProvideValue());
                border.Bind(Border.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty).ProvideValue());
                border.Bind(Border.BorderThicknessProperty, new TemplateBinding(TemplatedControl.BorderThicknessProperty).ProvideValue());
                border.Bind(Border.CornerRadiusProperty, new TemplateBinding(TemplatedControl.CornerRadiusProperty).ProvideValue());
                // The whole spinner shows only while the indicator's IsActive is true; when it is
                // false, the border and all spokes are hidden.
                border.Bind(Visual.IsVisibleProperty, new TemplateBinding(LoadingIndicator.IsActiveProperty).ProvideValue());
                border.Bind(InputElement.IsHitTestVisibleProperty, new TemplateBinding(InputElement.IsHitTestVisibleProperty).ProvideValue());
                border.Bind(Visual.ClipToBoundsProperty, new TemplateBinding(Visual.ClipToBoundsProperty).ProvideValue());

                // Sizes the Viewbox to the templated control's Width and Height and lets it scale
                // the 80 by 80 drawing both up and down to fit.
                var viewboxStyle = new Style();
                viewboxStyle.Selector = Selectors.OfType(null, typeof(Viewbox));
                viewboxStyle.Add(new Setter(Layoutable.WidthProperty, new TemplateBinding(Layoutable.WidthProperty).ProvideValue()));
                viewboxStyle.Add(new Setter(Layoutable.HeightProperty, new TemplateBinding(Layoutable.HeightProperty).ProvideValue()));
                viewboxStyle.Add(new Setter(Viewbox.StretchDirectionProperty, StretchDirection.Both));
                // The render transform halves the drawn size without changing layout size, so an
                // indicator 80 wide draws a spinner 40 wide.
                var scale = new ScaleTransform();
                scale.SetValue(ScaleTransform.ScaleXProperty, 0.5, BindingPriority.Template);
                scale.SetValue(ScaleTransform.ScaleYProperty, 0.5, BindingPriority.Template);
                viewboxStyle.Add(new Setter(Visual.RenderTransformProperty, scale));
                border.Styles.Add(viewboxStyle);

                var spokeStyle = new Style();
                context.PushParent(spokeStyle);
                spokeStyle.Selector = Selectors.Class(Selectors.OfType(null, typeof(Line)), "spoke");
                // Stroke and thickness come from the nearest LoadingIndicator ancestor, so
                // changing its Foreground or Thickness restyles all twelve spokes at once.
                spokeStyle.Add(CreateBoundSetter(Shape.StrokeProperty, TemplatedControl.ForegroundProperty));
                spokeStyle.Add(CreateBoundSetter(Shape.StrokeThicknessProperty, LoadingIndicator.ThicknessProperty));
                spokeStyle.Add(new Setter(Shape.StrokeLineCapProperty, PenLineCap.Round));
                // Each spoke runs from y 4 to y 20 at x 40, the horizontal centre of the 80 by 80
                // grid, so before rotation it sits at twelve o'clock.
                spokeStyle.Add(new Setter(Line.StartPointProperty, new Point(40d, 4d)));
                spokeStyle.Add(new Setter(Line.EndPointProperty, new Point(40d, 20d)));
                spokeStyle.Add(new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
                spokeStyle.Add(new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Stretch));
                context.PopParent();
                border.Styles.Add(spokeStyle);

                var viewbox = new Viewbox();
                ((ISupportInitialize)viewbox).BeginInit();
                border.Child = viewbox;
                context.PushParent(viewbox);

                var inactiveSpokeStyle = new Style();
                // Matches spokes while the indicator has the :inactive pseudo-class; it adds no
                // setters, so spokes keep the opacity of 0 set in AddSpoke.
                inactiveSpokeStyle.Selector = Selectors.Class(Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.OfType(null, typeof(LoadingIndicator)), ":inactive")), typeof(Line)), "spoke");
                viewbox.Styles.Add(inactiveSpokeStyle);

                // Spoke1 fades linearly from full opacity to 0 over one 1200 ms cycle.
                viewbox.Styles.Add(CreateSpokeStyle("Spoke1", ("0%", 1d), ("100%", 0d)));
                // Spoke2 has the same fade at a later phase: it starts at 1/12, reaches 0 at 8.333
                // percent (100 ms), jumps to 1 just after, and falls back to 1/12 by the end, so
                // the loop joins seamlessly. Each later spoke shifts its peak by another 1/12, so
                // SpokeN peaks (N-1) times 100 ms after Spoke1.
                viewbox.Styles.Add(CreateSpokeStyle("Spoke2", ("0%", 0.083333), ("8.333%", 0d), ("8.334%", 1d), ("100%", 0.083333)));
                viewbox.Styles.Add(CreateSpokeStyle("Spoke3", ("0%", 0.166667), ("16.667%", 0d), ("16.668%", 1d), ("100%", 0.166667)));
                viewbox.Styles.Add(CreateSpokeStyle("Spoke4", ("0%", 0.25), ("25%", 0d), ("25.001%", 1d), ("100%", 0.25)));
                viewbox.Styles.Add(CreateSpokeStyle("Spoke5", ("0%", 0.333333), ("33.333%", 0d), ("33.334%", 1d), ("100%", 0.333333)));
                viewbox.Styles.Add(CreateSpokeStyle("Spoke6", ("0%", 0.416667), ("41.667%", 0d), ("41.668%", 1d), ("100%", 0.416667)));
                viewbox.Styles.Add(CreateSpokeStyle("Spoke7", ("0%", 0.5), ("50%", 0d), ("50.001%", 1d), ("100%", 0.5)));
                viewbox.Styles.Add(CreateSpokeStyle("Spoke8", ("0%", 0.583333), ("58.333%", 0d), ("58.334%", 1d), ("100%", 0.583333)));
                viewbox.Styles.Add(CreateSpokeStyle("Spoke9", ("0%", 0.666667), ("66.667%", 0d), ("66.668%", 1d), ("100%", 0.666667)));
                viewbox.Styles.Add(CreateSpokeStyle("Spoke10", ("0%", 0.75), ("75%", 0d), ("75.001%", 1d), ("100%", 0.75)));
                viewbox.Styles.Add(CreateSpokeStyle("Spoke11", ("0%", 0.833333), ("83.333%", 0d), ("83.334%", 1d), ("100%", 0.833333)));
                viewbox.Styles.Add(CreateSpokeStyle("Spoke12", ("0%", 0.916667), ("91.667%", 0d), ("91.668%", 1d), ("100%", 0.916667)));

                // The fixed 80 by 80 grid gives the spokes a constant coordinate system, which the
                // Viewbox then scales.
                var spinnerHost = new Grid();
                ((ISupportInitialize)spinnerHost).BeginInit();
                viewbox.Child = spinnerHost;
                spinnerHost.Name = "SpinnerHost";
                context.AvaloniaNameScope.Register("SpinnerHost", spinnerHost);
                spinnerHost.SetValue(Layoutable.WidthProperty, 80d, BindingPriority.Template);
                spinnerHost.SetValue(Layoutable.HeightProperty, 80d, BindingPriority.Template);

                // Spokes are rotated about the grid centre in 30 degree steps; Spoke2 at -330
                // lands where +30 would, so with the phases above the brightest spoke moves
                // clockwise one step every 100 ms.
                AddSpoke("Spoke1", 0d);
                AddSpoke("Spoke12", -30d);
                AddSpoke("Spoke11", -60d);
                AddSpoke("Spoke10", -90d);
                AddSpoke("Spoke9", -120d);
                AddSpoke("Spoke8", -150d);
                AddSpoke("Spoke7", -180d);
                AddSpoke("Spoke6", -210d);
                AddSpoke("Spoke5", -240d);
                AddSpoke("Spoke4", -270d);
                AddSpoke("Spoke3", -300d);
                AddSpoke("Spoke2", -330d);

                ((ISupportInitialize)spinnerHost).EndInit();
                context.PopParent();
                ((ISupportInitialize)viewbox).EndInit();
                context.PopParent();
                ((ISupportInitialize)border).EndInit();
                return border;

                // Builds a compiled binding that walks up to the first LoadingIndicator ancestor
                // and reads the given property from it.
                CompiledBindingExtension CreateAncestorBinding(AvaloniaProperty source)
                {
                    return new CompiledBindingExtension(new CompiledBindingPathBuilder()
                        .Ancestor(typeof(LoadingIndicator), 0)
                        .Property(source, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor)
                        .Build());
                }

                Setter CreateBoundSetter(AvaloniaProperty property, AvaloniaProperty source)
                {
                    var setter = new Setter();
                    context.PushParent(setter);
                    setter.Property = property;
                    // The setter is the pushed parent while the binding is provided, so the
                    // extension sees the setter as its owner.
                    setter.Value = CreateAncestorBinding(source).ProvideValue(context);
                    context.PopParent();
                    return setter;
                }

                // Each tuple gives a cue percentage and the opacity at that cue; the style runs
                // the animation on the named spoke while the indicator is :active.
                Style CreateSpokeStyle(string spokeName, params (string Cue, double Opacity)[] keyFrames)
                {
                    var style = new Style();
                    context.PushParent(style);
                    // The name selector only matches because AddSpoke registers spokes under these
                    // exact names.
                    style.Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.OfType(null, typeof(LoadingIndicator)), ":active")), typeof(Line)), spokeName);
                    var animation = new Animation();
                    context.PushParent(animation);
                    // With 1200 ms and linear easing, each 30 degree step of the highlight takes
                    // 100 ms at SpeedRatio 1.
                    animation.Duration = TimeSpan.FromMilliseconds(1200);
                    animation.Easing = Easing.Parse("LinearEasing");
                    animation.IterationCount = IterationCount.Parse("Infinite");
                    var speedRatio = CreateAncestorBinding(LoadingIndicator.SpeedRatioProperty);
                    // The target property is set only while the binding is provided and is then
                    // cleared, so later uses of the context do not see a stale target.
                    context.ProvideTargetProperty = Animation.SpeedRatioProperty;
                    var speedRatioBinding = speedRatio.ProvideValue(context);
                    context.ProvideTargetProperty = null;
                    // Binding SpeedRatio to the indicator lets callers change the pace of all
                    // spokes together; a ratio of 2 halves the cycle to 600 ms.
                    animation.Bind(Animation.SpeedRatioProperty, speedRatioBinding);
                    foreach (var (cue, opacity) in keyFrames)
                    {
                        var keyFrame = new KeyFrame();
                        // Invariant culture parses cues such as "8.333%" with a dot decimal
                        // separator whatever the current culture.
                        keyFrame.Cue = Cue.Parse(cue, CultureInfo.InvariantCulture);
                        keyFrame.Setters.Add(new Setter(Visual.OpacityProperty, opacity));
                        animation.Children.Add(keyFrame);
                    }
                    context.PopParent();
                    style.Animations.Add(animation);
                    context.PopParent();
                    return style;
                }

                void AddSpoke(string spokeName, double angle)
                {
                    var spokeHost = new Grid();
                    ((ISupportInitialize)spokeHost).BeginInit();
                    spinnerHost.Children.Add(spokeHost);
                    // Origin 0.5, 0.5 rotates the wrapper, which fills the 80 by 80 grid, about
                    // point 40, 40, so each spoke swings around the spinner centre.
                    spokeHost.SetValue(Visual.RenderTransformOriginProperty, new RelativePoint(0.5, 0.5, RelativeUnit.Relative), BindingPriority.Template);
                    var rotate = new RotateTransform();
                    rotate.SetValue(RotateTransform.AngleProperty, angle, BindingPriority.Template);
                    spokeHost.SetValue(Visual.RenderTransformProperty, (ITransform)rotate, BindingPriority.Template);
                    var spoke = new Line();
                    ((ISupportInitialize)spoke).BeginInit();
                    spokeHost.Children.Add(spoke);
                    spoke.Name = spokeName;
                    context.AvaloniaNameScope.Register(spokeName, spoke);
                    spoke.Classes.Add("spoke");
                    // Opacity starts at 0 at template priority, so a spoke stays invisible unless
                    // a running animation, which has higher priority, drives it.
                    spoke.SetValue(Visual.OpacityProperty, 0d, BindingPriority.Template);
                    ((ISupportInitialize)spoke).EndInit();
                    ((ISupportInitialize)spokeHost).EndInit();
                }
            }
        }
    }
}
