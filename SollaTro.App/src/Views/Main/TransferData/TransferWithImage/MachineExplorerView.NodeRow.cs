/*
 * Builds the rows that the machine explorer shows for each file node, and turns a double tap on a
 * row into the view model's open command. NodeTemplate creates each row once per item through
 * BuildNodeRow. A row's own bindings read the FileNodeViewModel it displays. Bindings made with
 * ViewModelBinding, and the sync status column widths, instead read the explorer view model
 * through the view's DataContext. The constructor only loads the markup; the template is built the
 * first time NodeTemplate is read.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Threading;
using SollaTro.App.Converters;
using SollaTro.App.Services.Localization;
using SollaTro.App.ViewModels.Main.TransferData.TransferWithImage;

namespace SollaTro.App.Views.Main.TransferData.TransferWithImage;

public partial class MachineExplorerView : UserControl
{
    /// <summary>
    /// Created on first access to NodeTemplate and then reused, so every item control asking for
    /// the template gets the same instance.
    /// </summary>
    private FuncDataTemplate<FileNodeViewModel>? _nodeTemplate;

    /// <summary>
    /// Receives double taps raised on the row itself or bubbled up from its icon and text.
    /// </summary>
    private void OnItemDoubleTapped(object? sender, TappedEventArgs e)
    {
        // Queues the open on the UI dispatcher rather than running it inside the tap dispatch. A
        // source whose DataContext is not a FileNodeViewModel is ignored.
        Dispatcher.UIThread.InvokeAsync(() =>
        {
            if ((e.Source as Control)?.DataContext is FileNodeViewModel node)
                ((MachineExplorerViewModel)DataContext!).OpenNodeCommand.Execute(node);
        });
    }

    public MachineExplorerView()
    {
        InitializeComponent();
    }

    public IDataTemplate NodeTemplate =>
        _nodeTemplate ??= new FuncDataTemplate<FileNodeViewModel>((_, _) => BuildNodeRow());

    /// <summary>
    /// Reaches the explorer view model from inside a row whose DataContext is a node. For example,
    /// "DeleteCommand" becomes "DataContext.DeleteCommand", read on this view.
    /// </summary>
    private Binding ViewModelBinding(string path) =>
        new Binding("DataContext." + path) { Source = this };

    private Control BuildNodeRow()
    {
        // A fully transparent brush still gives the row a background, so taps on empty space
        // between the columns hit the row.
        var row = new Grid
        {
            Background = new ImmutableSolidColorBrush(0x00FFFFFFu)
        };
        row.AddHandler(DoubleTappedEvent, OnItemDoubleTapped, RoutingStrategies.Direct | RoutingStrategies.Bubble);
        // Unlike the sync status bindings, this has no Source, so it reads Opacity from the node.
        row.Bind(OpacityProperty, new Binding("Opacity"));
        // The image items' menu (BaseItemImageExplorerDto: Delete, Rename), off for a profile's known folders.
        row.ContextMenu = new ContextMenu
        {
            Items = { RowMenuItem("TransferData.Menu.Delete", "IconDelete", "DeleteCommand"), RowMenuItem("TransferData.Menu.Rename", "IconRename", "RenameCommand") }
        };

        var statusColumn = new ColumnDefinition();
        // This width and the spacer's both follow the view model's ShowSyncStatus through the
        // converter, with 50 and 24 as parameters.
        statusColumn.Bind(ColumnDefinition.WidthProperty, new Binding("DataContext.ShowSyncStatus")
        {
            Source = this,
            Converter = BoolToGridLengthConverter.Instance,
            ConverterParameter = "50"
        });

        var spacerColumn = new ColumnDefinition();
        spacerColumn.Bind(ColumnDefinition.WidthProperty, new Binding("DataContext.ShowSyncStatus")
        {
            Source = this,
            Converter = BoolToGridLengthConverter.Instance,
            ConverterParameter = "24"
        });

        // Columns by index: 0 name (star), 1 status, 2 spacer with no child, 3 type (85 px), 4
        // modified (135 px), 5 size (80 px). The Grid.SetColumn calls below depend on this order.
        row.ColumnDefinitions.Add(new ColumnDefinition(1, GridUnitType.Star));
        row.ColumnDefinitions.Add(statusColumn);
        row.ColumnDefinitions.Add(spacerColumn);
        row.ColumnDefinitions.Add(new ColumnDefinition(85, GridUnitType.Pixel));
        row.ColumnDefinitions.Add(new ColumnDefinition(135, GridUnitType.Pixel));
        row.ColumnDefinitions.Add(new ColumnDefinition(80, GridUnitType.Pixel));

        // Icon and name
        var nameGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions
            {
                new ColumnDefinition(0, GridUnitType.Auto),
                new ColumnDefinition(1, GridUnitType.Star)
            }
        };
        Grid.SetColumn(nameGrid, 0);

        var icon = new Image
        {
            Width = 20,
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetColumn(icon, 0);
        icon.Bind(Image.SourceProperty, new Binding("IconKey") { Converter = ResourceKeyToImageConverter.Instance });
        nameGrid.Children.Add(icon);

        var nameText = new TextBlock
        {
            Margin = new Thickness(8, 0, 0, 0),
            VerticalAlignment = VerticalAlignment.Center,
            TextTrimming = TextTrimming.CharacterEllipsis
        };
        Grid.SetColumn(nameText, 1);
        nameText.Bind(TextBlock.TextProperty, new Binding("Name"));
        nameText.Bind(ToolTip.TipProperty, new Binding("Name"));
        nameGrid.Children.Add(nameText);

        row.Children.Add(nameGrid);

        // Sync status
        var statusPanel = new Panel();
        Grid.SetColumn(statusPanel, 1);
        // Hidden along with its column when the view model turns sync status off.
        statusPanel.Bind(IsVisibleProperty, ViewModelBinding("ShowSyncStatus"));

        var statusIcon = new Image
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            RenderTransformOrigin = new RelativePoint(0.5, 0.5, RelativeUnit.Relative),
            RenderTransform = new RotateTransform()
        };
        statusIcon.Bind(WidthProperty, new Binding("StatusIconSize"));
        statusIcon.Bind(HeightProperty, new Binding("StatusIconSize"));
        // Adds statusSpin only while StatusIconKey equals "Sync.Syncing".
        statusIcon.BindClass("statusSpin", new Binding("StatusIconKey")
        {
            Converter = ObjectConverters.Equal,
            ConverterParameter = "Sync.Syncing"
        }, null);
        // A null StatusIconKey hides the icon, leaving the status cell empty.
        statusIcon.Bind(IsVisibleProperty, new Binding("StatusIconKey") { Converter = ObjectConverters.IsNotNull });
        statusIcon.Bind(Image.SourceProperty, new Binding("StatusIconKey") { Converter = ResourceKeyToImageConverter.Instance });
        statusIcon.Bind(ToolTip.TipProperty, new Binding("StatusTooltip"));
        statusPanel.Children.Add(statusIcon);

        row.Children.Add(statusPanel);

        // Type
        var typeText = new TextBlock
        {
            FontSize = 13,
            Opacity = 0.7,
            HorizontalAlignment = HorizontalAlignment.Left,
            TextAlignment = TextAlignment.Left,
            VerticalAlignment = VerticalAlignment.Center,
            TextTrimming = TextTrimming.CharacterEllipsis
        };
        Grid.SetColumn(typeText, 3);
        typeText.Bind(TextBlock.TextProperty, new Binding("TypeDisplay"));
        row.Children.Add(typeText);

        // Modified time
        var modifiedText = new TextBlock
        {
            FontSize = 13,
            Opacity = 0.7,
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetColumn(modifiedText, 4);
        var modifiedBinding = new MultiBinding
        {
            Converter = UtcToLocalDisplayConverter.Instance
        };
        modifiedBinding.Bindings.Add(new Binding("ModifiedUtc"));
        // CurrentCulture is a second input only so the text is converted again when the culture
        // changes, not just when ModifiedUtc does.
        modifiedBinding.Bindings.Add(new Binding("CurrentCulture") { Source = LocalizationService.Instance });
        modifiedText.Bind(TextBlock.TextProperty, modifiedBinding);
        row.Children.Add(modifiedText);

        // Size
        var sizeText = new TextBlock
        {
            FontSize = 13,
            Opacity = 0.7,
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetColumn(sizeText, 5);
        sizeText.Bind(TextBlock.TextProperty, new Binding("SizeDisplay"));
        row.Children.Add(sizeText);

        return row;
    }

    /// <summary>A row menu entry: the view model's command, with the row's FileNodeViewModel as its parameter.</summary>
    private MenuItem RowMenuItem(string textKey, string iconKey, string command)
    {
        // The icon's height is fixed at 15 so every menu entry's icon has the same height.
        var icon = new Image { Height = 15 };
        BindResource(icon, Image.SourceProperty, iconKey);
        var item = new MenuItem { Icon = icon };
        // Binds the localization indexer, for example "[TransferData.Menu.Delete]", so the header
        // follows the current language.
        item.Bind(HeaderedSelectingItemsControl.HeaderProperty, new Binding($"[{textKey}]") { Source = LocalizationService.Instance });
        item.Bind(MenuItem.CommandProperty, ViewModelBinding(command));
        item.Bind(MenuItem.CommandParameterProperty, new Binding());
        // The "!" negates IsProtected, so protected nodes get disabled entries.
        item.Bind(IsEnabledProperty, new Binding("!IsProtected"));
        return item;
    }
}
