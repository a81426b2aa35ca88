/*
 * Builds the view for one recharge history entry entirely in code and exposes it through
 * HistoryRowTemplate. Each time the template is applied it creates a fresh Border holding an
 * eight-column grid. The grid's cells bind to the entry's data context: transaction id, status,
 * payment method, amount, ordered and credited points, date, and action flags. Buttons reach
 * commands on the enclosing HistoryRechargeView's DataContext through RootCommand. Localized text
 * refreshes on LocalizationService.CurrentLanguage, and theme-dependent brushes and icons refresh
 * on ThemeVariantSignal.Version.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Threading;
using SollaTro.App.Converters;
using SollaTro.App.Services;
using SollaTro.App.ViewModels.Main.Recharge;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Theming;

namespace SollaTro.App.Views.Main.Recharge;

public partial class HistoryRechargeView : UserControl
{
    /// <summary>
    /// Every read of this property creates a new FuncDataTemplate. The template ignores both the
    /// item and the namescope arguments and builds a new row, which gets its values from the
    /// DataContext the items control assigns to it.
    /// </summary>
    public IDataTemplate HistoryRowTemplate => new FuncDataTemplate<object>((_, _) => BuildHistoryRow());

    /// <summary>
    /// The path is resolved against the localization singleton, not the row's DataContext. So
    /// LocBinding("Pay") reads the Pay member of LocalizationService.Instance.
    /// </summary>
    private static Binding LocBinding(string path) => new(path) { Source = LocalizationService.Instance };

    /// <summary>
    /// Used only as an extra input in multi-bindings, so their converters run again whenever
    /// Version changes.
    /// </summary>
    private static Binding ThemeBinding() => new("Version") { Source = ThemeVariantSignal.Instance };

    /// <summary>
    /// The row's own DataContext is the history entry, so commands are looked up on the nearest
    /// HistoryRechargeView ancestor's DataContext instead. The binding finds no source until the
    /// row sits inside that view.
    /// </summary>
    private static Binding RootCommand(string commandName) => new($"DataContext.{commandName}") { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(HistoryRechargeView) } };


    /// <summary>
    /// Resources are searched from this view. The as-cast yields null when the key is missing or
    /// the resource is not an IMultiValueConverter.
    /// </summary>
    private IMultiValueConverter? FindMultiConverter(string key) => this.FindResource(key) as IMultiValueConverter;

    /// <summary>
    /// Pairs the entry's key property with CurrentLanguage so the LocKey converter translates the
    /// key and runs again after a language switch.
    /// </summary>
    private MultiBinding LocalizedKeyBinding(string keyPath) => new()
    {
        Converter = FindMultiConverter("LocKey"),
        Bindings = { new Binding(keyPath), LocBinding("CurrentLanguage") }
    };

    /// <summary>
    /// Returns a new MultiBinding on each call, because the date text and its tooltip each need
    /// their own instance. The language input makes the formatted date follow language changes.
    /// </summary>
    private static MultiBinding DateBinding() => new()
    {
        Converter = (IMultiValueConverter)DatetimeToReadFormatConverter.Instance,
        Bindings = { new Binding("CreatedAt"), LocBinding("CurrentLanguage") }
    };

    /// <summary>
    /// Column order is id, status, a 32 px method icon, amount, ordered points, credited points,
    /// date and a 108 px actions column. Star columns split what the fixed ones leave. For example,
    /// an 800 px row minus 8 px of horizontal padding gives 792, minus 140 fixed gives 652, divided
    /// by the total weight 6.6 gives about 98.8 per star, so the id column gets about 133 px.
    /// </summary>
    private Control BuildHistoryRow()
    {
        // A bottom-only border draws a divider line between consecutive rows.
        var row = new Border
        {
            BorderThickness = new Thickness(0, 0, 0, 1),
            Padding = new Thickness(4, 8, 4, 8)
        };
        row.Classes.Add("historyRow");
        BindResource(row, Border.BorderBrushProperty, "BorderMainColorBrush");

        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("1.35*,1.15*,32,0.7*,0.95*,1.05*,1.4*,108")
        };
        row.Child = grid;

        // Transaction id with copy button
        var idGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(0, 0, 8, 0),
            ClipToBounds = true
        };
        Grid.SetColumn(idGrid, 0);
        grid.Children.Add(idGrid);

        var idText = new TextBlock
        {
            TextTrimming = TextTrimming.CharacterEllipsis,
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetColumn(idText, 0);
        idText.Bind(TextBlock.TextProperty, new Binding("TransactionId"));
        // The tooltip carries the full id, since the visible text may be trimmed.
        idText.Bind(ToolTip.TipProperty, new Binding("TransactionId"));
        idGrid.Children.Add(idText);

        var copyButton = new Button { VerticalAlignment = VerticalAlignment.Center };
        copyButton.Classes.Add("copyId");
        Grid.SetColumn(copyButton, 1);
        // The copy button is hidden whenever HasTransactionId is false.
        copyButton.Bind(Visual.IsVisibleProperty, new Binding("HasTransactionId"));
        copyButton.Bind(Button.CommandProperty, RootCommand("CopyTransactionIdCommand"));
        // The command receives the id string itself, not the whole entry.
        copyButton.Bind(Button.CommandParameterProperty, new Binding("TransactionId"));
        copyButton.Bind(ToolTip.TipProperty, LocBinding("CopyTransactionId"));
        var copyIcon = new Image { Width = 14, Height = 14 };
        BindResource(copyIcon, Image.SourceProperty, "IconCopy");
        copyButton.Content = copyIcon;
        idGrid.Children.Add(copyButton);

        // Status
        var statusText = new TextBlock
        {
            FontWeight = FontWeight.Medium,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(0, 0, 8, 0),
            TextTrimming = TextTrimming.CharacterEllipsis
        };
        Grid.SetColumn(statusText, 1);
        // Text and tooltip each get their own LocalizedKeyBinding instance.
        statusText.Bind(TextBlock.TextProperty, LocalizedKeyBinding("StatusKey"));
        statusText.Bind(ToolTip.TipProperty, LocalizedKeyBinding("StatusKey"));
        // The brush depends on both Status and the theme Version, so the colour updates on a theme
        // switch without the status changing.
        statusText.Bind(TextBlock.ForegroundProperty, new MultiBinding
        {
            Converter = FindMultiConverter("TransactionStatusToBrushConverter"),
            Bindings = { new Binding("Status"), ThemeBinding() }
        });
        grid.Children.Add(statusText);

        // Payment method
        var methodIcon = new Image
        {
            Width = 22,
            Height = 22,
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Left
        };
        Grid.SetColumn(methodIcon, 2);
        methodIcon.Bind(ToolTip.TipProperty, new Binding("PaymentMethodName"));
        // The icon is chosen from PaymentMethod and reselected when the theme Version changes,
        // allowing variants per theme.
        methodIcon.Bind(Image.SourceProperty, new MultiBinding
        {
            Converter = FindMultiConverter("PaymentMethodToIconConverter"),
            Bindings = { new Binding("PaymentMethod"), ThemeBinding() }
        });
        grid.Children.Add(methodIcon);

        // Amount
        var amountPanel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 4,
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(0, 0, 10, 0)
        };
        Grid.SetColumn(amountPanel, 3);
        var dollarIcon = new Image { Width = 13, Height = 13 };
        BindResource(dollarIcon, Image.SourceProperty, "IconDollar");
        amountPanel.Children.Add(dollarIcon);
        var amountText = new TextBlock { TextTrimming = TextTrimming.CharacterEllipsis };
        // N0 adds group separators and rounds away decimals, so 1234567.8 shows as 1,234,568 in a
        // culture that groups with commas.
        amountText.Bind(TextBlock.TextProperty, new Binding("Amount") { StringFormat = "{0:N0}" });
        amountPanel.Children.Add(amountText);
        grid.Children.Add(amountPanel);

        // Points ordered
        var pointsPanel = CreatePointsColumn(4);
        // A null visibility path and no trimming means the ordered points and bonus rows stay
        // visible at all times.
        pointsPanel.Children.Add(CreatePointsRow("Points", "PointsLabel", "MainColorBrush", "IconIRP", null, false));
        pointsPanel.Children.Add(CreatePointsRow("BonusPoints", "BonusLabel", "GreenBrush", "IconCoin", null, false));
        grid.Children.Add(pointsPanel);

        // Points credited
        var actualPanel = CreatePointsColumn(5);
        // The value path doubles as the visibility path, so a credited row is hidden while its
        // value is null and appears once it is set.
        actualPanel.Children.Add(CreatePointsRow("ActualPoints", "PointsLabel", "MainColorBrush", "IconIRP", "ActualPoints", true));
        actualPanel.Children.Add(CreatePointsRow("ActualBonusPoints", "BonusLabel", "GreenBrush", "IconCoin", "ActualBonusPoints", true));
        grid.Children.Add(actualPanel);

        // Date
        var dateText = new TextBlock
        {
            VerticalAlignment = VerticalAlignment.Center,
            Opacity = 0.8,
            Margin = new Thickness(0, 0, 10, 0),
            FontSize = 12,
            TextTrimming = TextTrimming.CharacterEllipsis
        };
        Grid.SetColumn(dateText, 6);
        dateText.Bind(TextBlock.TextProperty, DateBinding());
        dateText.Bind(ToolTip.TipProperty, DateBinding());
        grid.Children.Add(dateText);

        // Actions
        var actionsPanel = new StackPanel
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Center,
            Spacing = 4
        };
        Grid.SetColumn(actionsPanel, 7);
        grid.Children.Add(actionsPanel);

        var expiredText = new TextBlock
        {
            Opacity = 0.7,
            HorizontalAlignment = HorizontalAlignment.Right
        };
        expiredText.Bind(TextBlock.TextProperty, LocBinding("Expired"));
        expiredText.Bind(Visual.IsVisibleProperty, new Binding("IsExpired"));
        actionsPanel.Children.Add(expiredText);

        var pendingPanel = new StackPanel
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            Spacing = 2
        };
        // The remaining time and the detail link appear only while IsPending is true.
        pendingPanel.Bind(Visual.IsVisibleProperty, new Binding("IsPending"));
        actionsPanel.Children.Add(pendingPanel);

        var remainingPanel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 4,
            HorizontalAlignment = HorizontalAlignment.Right
        };
        var clockIcon = new Image { Width = 14, Height = 14 };
        BindResource(clockIcon, Image.SourceProperty, "IconClockOrange");
        remainingPanel.Children.Add(clockIcon);
        var remainingText = new TextBlock { FontSize = 12 };
        remainingText.Bind(TextBlock.TextProperty, new Binding("RemainingTime"));
        BindResource(remainingText, TextBlock.ForegroundProperty, "OrangeBrush");
        remainingPanel.Children.Add(remainingText);
        pendingPanel.Children.Add(remainingPanel);

        var detailButton = new Button
        {
            FontSize = 12,
            Padding = new Thickness(0),
            HorizontalAlignment = HorizontalAlignment.Right
        };
        detailButton.Classes.Add("link");
        detailButton.Bind(ContentControl.ContentProperty, LocBinding("ViewDetail"));
        detailButton.Bind(Button.CommandProperty, RootCommand("ViewDetailCommand"));
        // An empty Binding passes the whole history entry as the command parameter.
        detailButton.Bind(Button.CommandParameterProperty, new Binding());
        pendingPanel.Children.Add(detailButton);

        var payButton = new Button();
        payButton.Classes.Add("historyAction");
        payButton.Classes.Add("filled");
        payButton.Bind(ContentControl.ContentProperty, LocBinding("Pay"));
        payButton.Bind(Visual.IsVisibleProperty, new Binding("CanPay"));
        payButton.Bind(Button.CommandProperty, RootCommand("PayCommand"));
        payButton.Bind(Button.CommandParameterProperty, new Binding());
        actionsPanel.Children.Add(payButton);

        var invoiceButton = new Button();
        invoiceButton.Classes.Add("historyAction");
        invoiceButton.Classes.Add("filled");
        invoiceButton.Bind(ContentControl.ContentProperty, LocBinding("Invoice"));
        invoiceButton.Bind(Visual.IsVisibleProperty, new Binding("CanExportInvoice"));
        invoiceButton.Bind(Button.CommandProperty, RootCommand("ExportInvoiceCommand"));
        invoiceButton.Bind(Button.CommandParameterProperty, new Binding());
        actionsPanel.Children.Add(invoiceButton);

        // This button is always disabled. Its warning class and tooltip mark the invoice as
        // unavailable whenever IsInvoiceUnavailable is true.
        var invoiceUnavailableButton = new Button { IsEnabled = false };
        invoiceUnavailableButton.Classes.Add("historyAction");
        invoiceUnavailableButton.Classes.Add("warning");
        invoiceUnavailableButton.Bind(ContentControl.ContentProperty, LocBinding("Invoice"));
        invoiceUnavailableButton.Bind(Visual.IsVisibleProperty, new Binding("IsInvoiceUnavailable"));
        invoiceUnavailableButton.Bind(ToolTip.TipProperty, LocBinding("InvoiceUnavailable"));
        actionsPanel.Children.Add(invoiceUnavailableButton);

        return row;
    }

    /// <summary>
    /// Creates the right-aligned vertical stack that holds the two points rows, already placed in
    /// the given grid column.
    /// </summary>
    private static StackPanel CreatePointsColumn(int column)
    {
        var panel = new StackPanel
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(0, 0, 10, 0),
            Spacing = 2
        };
        Grid.SetColumn(panel, column);
        return panel;
    }

    /// <summary>
    /// Builds one horizontal value-plus-icon line. The tooltip key, brush key and icon key are
    /// resource or localization names. A non-null visibilityPath hides the whole line while that
    /// property is null, and trimText adds an ellipsis for narrow columns.
    /// </summary>
    private static StackPanel CreatePointsRow(string valuePath, string tooltipKey, string brushKey, string iconKey, string? visibilityPath, bool trimText)
    {
        var panel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 4,
            HorizontalAlignment = HorizontalAlignment.Right
        };
        panel.Bind(ToolTip.TipProperty, LocBinding(tooltipKey));
        // With a null visibilityPath, IsVisible keeps its default, so the line always shows.
        if (visibilityPath != null)
        {
            panel.Bind(Visual.IsVisibleProperty, new Binding(visibilityPath) { Converter = ObjectConverters.IsNotNull });
        }

        var valueText = new TextBlock { FontWeight = FontWeight.Medium };
        // Decimal2IRPointConverter formats the bound value. The same converter is used for ordered
        // and credited values, so both columns display the same format.
        valueText.Bind(TextBlock.TextProperty, new Binding(valuePath) { Converter = (IValueConverter)Decimal2IRPointConverter.Instance });
        BindResource(valueText, TextBlock.ForegroundProperty, brushKey);
        if (trimText)
        {
            valueText.TextTrimming = TextTrimming.CharacterEllipsis;
        }
        panel.Children.Add(valueText);

        var icon = new Image
        {
            Width = 12,
            Height = 12,
            VerticalAlignment = VerticalAlignment.Center
        };
        BindResource(icon, Image.SourceProperty, iconKey);
        panel.Children.Add(icon);

        return panel;
    }
}
