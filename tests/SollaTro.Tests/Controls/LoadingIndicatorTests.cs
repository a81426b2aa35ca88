/*
 * Checks LoadingIndicator inside a shown headless window. Toggling IsActive swaps the :active and
 * :inactive classes and hides or shows PART_Border. Each Mode change, after UpdateLayout, is
 * expected to bring in that mode's template parts and drop the previous mode's parts.
 */
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.VisualTree;
using LoadingIndicators.Avalonia;

namespace SollaTro.Tests.Controls;

public class LoadingIndicatorTests
{
    /// <summary>
    /// Searches the visual tree for a part by name; SingleOrDefault returns null when the part is
    /// absent and throws if two parts share the name.
    /// </summary>
    private static T Named<T>(LoadingIndicator indicator, string name) where T : Control =>
        indicator.GetVisualDescendants().OfType<T>().SingleOrDefault(c => c.Name == name);

    [Fact]
    public Task Switches_active_state_and_applies_the_template_of_its_mode() => HeadlessApp.Run(() =>
    {
        var indicator = new LoadingIndicator { Mode = LoadingIndicatorMode.Wave, Width = 40, Height = 40 };
        var window = new Window { Content = indicator };
        window.Show();

        Assert.True(indicator.IsActive);
        Assert.Contains(":active", indicator.Classes);
        Assert.NotNull(Named<Rectangle>(indicator, "Bar1"));
        var border = Named<Border>(indicator, "PART_Border");
        Assert.True(border.IsVisible);

        indicator.IsActive = false;
        Assert.Contains(":inactive", indicator.Classes);
        Assert.DoesNotContain(":active", indicator.Classes);
        Assert.False(border.IsVisible);

        indicator.IsActive = true;
        indicator.Mode = LoadingIndicatorMode.Arcs;
        // UpdateLayout applies the new mode's template before the tree is searched; without it the
        // old parts could still be found.
        window.UpdateLayout();
        Assert.NotNull(Named<Arc>(indicator, "Arc8"));
        Assert.Null(Named<Rectangle>(indicator, "Bar1"));

        indicator.Mode = LoadingIndicatorMode.Spinner;
        window.UpdateLayout();
        // Spinner is expected to render exactly 12 Line shapes.
        Assert.Equal(12, indicator.GetVisualDescendants().OfType<Line>().Count());

        indicator.Mode = LoadingIndicatorMode.ThreeDots;
        window.UpdateLayout();
        Assert.NotNull(Named<Ellipse>(indicator, "Ellipse3"));
        window.Close();
    });
}
