/*
 * Builds, in code, the visual for one chat history row: a 50-pixel bordered row with an icon on
 * the left and, beside it, a relative time above the last message, plus a tooltip with the
 * formatted creation time. Colors and the icon are bound to resource observables, so they follow
 * resource lookups rather than fixed values. Text comes from bindings against whatever DataContext
 * the row receives. Two helpers also supply fixed hover brushes for light and dark scroll ends.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using SollaTro.App.Converters;
using SollaTro.App.Services.Localization;

namespace SollaTro.App.Views.Main.Support;

public partial class ChatHistoryView : UserControl
{
    /// <summary>
    /// Each call returns a new brush instance with a fixed color rather than a resource lookup.
    /// </summary>
    private static IBrush BuildLightScrollEndsHoverBrush()
    {
        return new SolidColorBrush { Color = Color.FromUInt32(0xFFE5E5EA) };
    }

    private static IBrush BuildDarkScrollEndsHoverBrush()
    {
        return new SolidColorBrush { Color = Color.FromUInt32(0xFF353535) };
    }

    /// <summary>
    /// Builds one row; its relative bindings resolve against the row's DataContext, which must
    /// expose CreatedAt and LastMessage (ChatHistoryConversationEntity).
    /// </summary>
    private static Control BuildConversationItem()
    {
        var border = new Border
        {
            Height = 50,
            BorderThickness = new Thickness(0, 0, 0, 1)
        };
        border.Bind(Border.BorderBrushProperty, border.GetResourceObservable("BorderControlColorBrush"));

        var tip = new MultiBinding { Converter = DatetimeToReadFormatConverter.Instance };
        tip.Bindings.Add(new Binding("CreatedAt"));
        // Adding the culture as a second input lets the tooltip be reconverted when that property
        // reports a change, not only when CreatedAt does.
        tip.Bindings.Add(new Binding("CurrentCulture") { Source = LocalizationService.Instance });
        border.Bind(ToolTip.TipProperty, tip);

        // The first column sizes to the icon; the details take all remaining width.
        var grid = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,*") };
        border.Child = grid;

        var icon = new Image
        {
            Width = 30,
            Margin = new Thickness(10),
            VerticalAlignment = VerticalAlignment.Center
        };
        icon.Bind(Image.SourceProperty, icon.GetResourceObservable("IconChatHistory"));
        grid.Children.Add(icon);

        var details = new StackPanel
        {
            Margin = new Thickness(7),
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetColumn(details, 1);
        grid.Children.Add(details);

        var timeAgo = new TextBlock { FontSize = 13 };
        timeAgo.Bind(TextBlock.ForegroundProperty, timeAgo.GetResourceObservable("MainColorBrush"));
        // Same two inputs as the tooltip, but converted to a relative time.
        var timeAgoText = new MultiBinding { Converter = DateTimeToTimeAgoConverter.Instance };
        timeAgoText.Bindings.Add(new Binding("CreatedAt"));
        timeAgoText.Bindings.Add(new Binding("CurrentCulture") { Source = LocalizationService.Instance });
        timeAgo.Bind(TextBlock.TextProperty, timeAgoText);
        details.Children.Add(timeAgo);

        // Ellipsis trimming plus the right margin keeps long messages inside the star column
        // instead of overflowing the row.
        var title = new TextBlock
        {
            Margin = new Thickness(0, 2, 8, 0),
            FontSize = 13,
            TextTrimming = TextTrimming.CharacterEllipsis
        };
        title.Bind(TextBlock.ForegroundProperty, title.GetResourceObservable("SecondColorBrush"));
        title.Bind(TextBlock.TextProperty, new Binding("LastMessage"));
        details.Children.Add(title);

        // The Border is the root, so the caller's DataContext set on it reaches every binding
        // above.
        return border;
    }
}
