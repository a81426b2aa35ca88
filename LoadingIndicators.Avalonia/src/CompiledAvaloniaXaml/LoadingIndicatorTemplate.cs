/*
 * Builds the visual tree for the loading indicator's control template. A Border takes its brush,
 * border thickness, corner radius, hit testing and clipping from the templated control, and its
 * visibility from IsActive. Inside it, a half-scaled Viewbox holds a Grid of arcs: eight dim arcs
 * form a static ring, and eight named arcs at the same angles are drawn over them. Viewbox styles
 * give each named arc an endless, staggered fade while the control has :active. Each PushParent
 * must be matched by a PopParent and each BeginInit by an EndInit.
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
  private partial class TemplateBuilderClosure
  {
    public static object BuildTemplate(IServiceProvider serviceProvider)
    {
      var context = CreateContext(serviceProvider);

      // The angles are 45 degrees apart, and each arc sweeps 20 degrees, which leaves a 25-degree
      // gap between arcs. Index i supplies the angle for one dim arc and for the named arc
      // "Arc{i+1}".
      double[] startAngles = { -100d, -55d, -10d, 35d, 80d, 125d, 170d, 215d };
      (string Cue, double Opacity)[] fadeKeyFrames = { ("0%", 1d), ("20%", 1d), ("30%", 0d), ("100%", 0d) };

      var border = new Border();
      context.IntermediateRoot = border;
      ((ISupportInitialize)border).BeginInit();
      context.PushParent(border);

      border.Name = "PART_Border";
      // Registering the Border in the template name scope lets "PART_Border" be found by name.
      context.AvaloniaNameScope.Register("PART_Border", border);
      border.Bind(Border.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty));
      border.Bind(Border.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty));
      border.Bind(Border.BorderThicknessProperty, new TemplateBinding(TemplatedControl.BorderThicknessProperty));
      border.Bind(Border.CornerRadiusProperty, new TemplateBinding(TemplatedControl.CornerRadiusProperty));
      border.Bind(Visual.IsVisibleProperty, new TemplateBinding(LoadingIndicator.IsActiveProperty));
      border.Bind(InputElement.IsHitTestVisibleProperty, new TemplateBinding(InputElement.IsHitTestVisibleProperty));
      border.Bind(Visual.ClipToBoundsProperty, new TemplateBinding(Visual.ClipToBoundsProperty));

      var viewboxStyle = new Style { Selector = Selectors.OfType(null, typeof(Viewbox)) };
      viewboxStyle.Add(new Setter(Layoutable.WidthProperty, new TemplateBinding(Layoutable.WidthProperty)));
      viewboxStyle.Add(new Setter(Layoutable.HeightProperty, new TemplateBinding(Layoutable.HeightProperty)));
      viewboxStyle.Add(new Setter(Viewbox.StretchDirectionProperty, StretchDirection.Both));
      var halfScale = new ScaleTransform();
      // A render transform scales only the drawing, not the layout, so the Viewbox still takes the
      // control's full Width and Height.
      halfScale.SetValue(ScaleTransform.ScaleXProperty, 0.5, BindingPriority.Template);
      halfScale.SetValue(ScaleTransform.ScaleYProperty, 0.5, BindingPriority.Template);
      viewboxStyle.Add(new Setter(Visual.RenderTransformProperty, halfScale));
      border.Styles.Add(viewboxStyle);

      var arcStyle = new Style { Selector = Selectors.OfType(null, typeof(Arc)) };
      arcStyle.Add(new Setter(Layoutable.MarginProperty, new Thickness(5d, 5d, 5d, 5d)));
      arcStyle.Add(new Setter(Layoutable.MinWidthProperty, 64d));
      arcStyle.Add(new Setter(Layoutable.MinHeightProperty, 64d));
      arcStyle.Add(new Setter(Shape.StrokeLineCapProperty, PenLineCap.Square));
      // This sweep applies to all sixteen arcs, because each of them picks up this type style.
      arcStyle.Add(new Setter(Arc.SweepAngleProperty, 20d));
      border.Styles.Add(arcStyle);

      var viewbox = new Viewbox();
      ((ISupportInitialize)viewbox).BeginInit();
      border.Child = viewbox;
      context.PushParent(viewbox);

      viewbox.Styles.Add(new Style
      {
        Selector = Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.OfType(null, typeof(LoadingIndicator)), ":inactive")), typeof(Arc))
      });

      // Each style matches one named Arc, and only inside the template of a LoadingIndicator that
      // has :active. When IsActive becomes false, the selector stops matching and the animation is
      // removed.
      Style CreateFadeStyle(int index)
      {
        var name = "Arc" + index;
        var style = new Style();
        context.PushParent(style);
        style.Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.OfType(null, typeof(LoadingIndicator)), ":active")), typeof(Arc)), name);

        var animation = new Animation();
        context.PushParent(animation);
        animation.Duration = TimeSpan.FromSeconds(1);
        // The delays step by 125 ms, so Arc1 starts at 0 ms and Arc8 at 875 ms. Eight steps add up
        // to the one-second duration, so the bright segment circles the ring without a pause.
        animation.Delay = TimeSpan.FromMilliseconds(125 * (index - 1));
        animation.IterationCount = IterationCount.Infinite;

        var speedRatio = new CompiledBindingExtension(new CompiledBindingPathBuilder()
          .Ancestor(typeof(LoadingIndicator), 0)
          .Property(LoadingIndicator.SpeedRatioProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor)
          .Build());
        // The target property is set only while ProvideValue runs and is cleared right after, so
        // later provide calls on this shared context don't see it.
        context.ProvideTargetProperty = Animation.SpeedRatioProperty;
        var speedRatioBinding = speedRatio.ProvideValue(context);
        context.ProvideTargetProperty = null;
        animation.Bind(Animation.SpeedRatioProperty, speedRatioBinding);

        foreach (var (cue, opacity) in fadeKeyFrames)
        {
          var keyFrame = new KeyFrame { Cue = Cue.Parse(cue, CultureInfo.InvariantCulture) };
          keyFrame.Setters.Add(new Setter(Visual.OpacityProperty, opacity));
          animation.Children.Add(keyFrame);
        }

        context.PopParent();
        style.Animations.Add(animation);
        context.PopParent();
        return style;
      }

      // The loop starts at 1 so the style names match "Arc1" to "Arc8" given to the arcs below.
      for (var index = 1; index <= startAngles.Length; index++)
      {
        viewbox.Styles.Add(CreateFadeStyle(index));
      }

      var grid = new Grid();
      ((ISupportInitialize)grid).BeginInit();
      viewbox.Child = grid;

      void AddArc(string? name, double opacity, double startAngle)
      {
        var arc = new Arc();
        ((ISupportInitialize)arc).BeginInit();
        grid.Children.Add(arc);
        if (name != null)
        {
          arc.Name = name;
          context.AvaloniaNameScope.Register(name, arc);
        }
        arc.Bind(Shape.StrokeProperty, new TemplateBinding(TemplatedControl.ForegroundProperty));
        arc.Bind(Shape.StrokeThicknessProperty, new TemplateBinding(LoadingIndicator.ThicknessProperty));
        arc.SetValue(Visual.OpacityProperty, opacity, BindingPriority.Template);
        arc.SetValue(Arc.StartAngleProperty, startAngle, BindingPriority.Template);
        ((ISupportInitialize)arc).EndInit();
      }

      // The dim arcs are added first, so the named arcs, which come later in the Grid's children,
      // are drawn on top of them.
      foreach (var startAngle in startAngles)
      {
        AddArc(null, 0.5, startAngle);
      }

      for (var index = 0; index < startAngles.Length; index++)
      {
        // The named arcs start fully transparent at template priority. Only the running animation
        // makes them visible.
        AddArc("Arc" + (index + 1), 0d, startAngles[index]);
      }

      ((ISupportInitialize)grid).EndInit();
      // The first pop removes the Viewbox and the second removes the Border, the reverse of the
      // order they were pushed.
      context.PopParent();
      ((ISupportInitialize)viewbox).EndInit();
      context.PopParent();
      ((ISupportInitialize)border).EndInit();
      return border;
    }
  }
}
