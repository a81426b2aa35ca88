/*
 * Builds the visuals for a breadcrumb trail: a shared horizontal items panel and an item template
 * that renders each path segment as a clickable button followed by a chevron image. Clicking a
 * segment runs the view model's folder-navigation command with that segment.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Button = Avalonia.Controls.Button;
using Image = Avalonia.Controls.Image;
using UserControl = Avalonia.Controls.UserControl;

namespace SollaTro.App.Views.Main.TransferData.TransferWithImage;

public partial class MachineExplorerView : UserControl
{
    /// <summary>
    /// Static, so one template is shared by every instance of the view; each use of the template
    /// creates its own new StackPanel.
    /// </summary>
    private static ITemplate<Panel?> BreadcrumbItemsPanel { get; } =
        new FuncTemplate<Panel?>(() =>
        {
            StackPanel panel = new StackPanel();
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal, BindingPriority.Template);
            return panel;
        });

    /// <summary>
    /// An instance method rather than static because the command binding below uses this view as
    /// its source.
    /// </summary>
    private FuncDataTemplate<object> CreateBreadcrumbItemTemplate() =>
        new FuncDataTemplate<object>((_, _) =>
        {
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };

            Button button = new Button { Padding = new Thickness(4, 0, 4, 0) };
            button.Classes.Add("breadcrumb");
            button.Bind(ContentControl.ContentProperty, new Binding("Name"));
            // Each segment's DataContext is the segment itself, so the command is taken from this
            // view's DataContext.
            button.Bind(Button.CommandProperty, new Binding("DataContext.NavigateToFolderCommand") { Source = this });
            // A binding with no path passes the segment object itself as the command parameter.
            button.Bind(Button.CommandParameterProperty, new Binding());
            panel.Children.Add(button);

            // Added after every segment, the last one included.
            Image separator = new Image
            {
                Width = 10,
                Height = 10,
                Margin = new Thickness(10, 1, 2.5, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            // A dynamic resource lets the icon follow resource changes such as a theme switch.
            separator.Bind(Image.SourceProperty, new DynamicResourceExtension("IconChervonRight"));
            panel.Children.Add(separator);

            return panel;
        });
}
