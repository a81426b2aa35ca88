/*
 * Builds this view's whole visual tree in code: `BuildContent` puts a card holding a five-row grid
 * into `Content` and fills it from static factory methods. Each factory returns a control already
 * placed with Grid attached properties and bound by property path, so the bindings resolve against
 * whatever `DataContext` the control inherits. Visibility of the view, the source panels, the
 * overlay and the task list comes from boolean view-model properties, so the view model drives
 * which parts show. Labels bind to the localization service singleton, and brushes and icons bind
 * to resource keys through resource observables so they follow resource changes.
 */
using Avalonia;
using Avalonia.Input;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using SollaTro.App.Converters;
using SollaTro.App.Services.Localization;
using LoadingIndicators.Avalonia;

namespace SollaTro.App.Views.Main.TransferData.TransferWithImage;

public partial class TransferWithImageContainerView : UserControl
{
    /// <summary>
    /// Wires the whole control, so it is meant to run once; running it again replaces `Content`,
    /// registers the grid name a second time and sets a new name scope.
    /// </summary>
    private void BuildContent()
    {
        // Registering the grid here and attaching the scope at the end makes it findable by name
        // from this control.
        var nameScope = new NameScope();
        // Hides the entire view whenever the view model's `IsOpen` is false; the binding has no
        // source, so it resolves against the inherited `DataContext`.
        this.Bind(Visual.IsVisibleProperty, new Binding("IsOpen"));

        var card = new Border
        {
            Margin = new Thickness(10, 0, 10, 10),
            BoxShadow = BoxShadows.Parse("0 1 4 0 #33000000"),
            Padding = new Thickness(16),
            CornerRadius = new CornerRadius(10)
        };
        // Bound through a resource observable instead of a one-time lookup, so the card repaints
        // if the brush resource changes later.
        BindResource(card, Border.BackgroundProperty, "BackgroundPopupColorBrush");
        Content = card;

        var contentGrid = new Grid { Name = "TransferWithImageContentGrid" };
        nameScope.Register("TransferWithImageContentGrid", contentGrid);
        // Rows are header (0), a second Auto row (1), the transfer area taking all remaining
        // height (2), a 3 px splitter strip (3) and the task list (4).
        contentGrid.RowDefinitions.Add(new RowDefinition(new GridLength(0, GridUnitType.Auto)));
        contentGrid.RowDefinitions.Add(new RowDefinition(new GridLength(0, GridUnitType.Auto)));
        contentGrid.RowDefinitions.Add(new RowDefinition(new GridLength(1, GridUnitType.Star)));
        contentGrid.RowDefinitions.Add(new RowDefinition(new GridLength(3, GridUnitType.Pixel)));
        // The task-list row starts at zero pixels and the splitter can drag it open, but never
        // beyond 560 px.
        contentGrid.RowDefinitions.Add(new RowDefinition(new GridLength(0, GridUnitType.Pixel)) { MaxHeight = 560 });
        card.Child = contentGrid;

        contentGrid.Children.Add(CreateHeader());
        contentGrid.Children.Add(CreateTransferArea());
        // The splitter goes in before the panel it resizes; both bind to `IsTaskListVisible`, so
        // they show and hide together.
        contentGrid.Children.Add(CreateTaskListSplitter());
        contentGrid.Children.Add(CreateTaskListPanel());

        // The scope is attached only after every child exists, then completed to mark that no
        // further names will be registered.
        NameScope.SetNameScope(this, nameScope);
        nameScope.Complete();
    }

    /// <summary>
    /// The title part takes the star column and the close button the Auto column, so the close
    /// button stays pinned to the right edge at any width.
    /// </summary>
    private static Grid CreateHeader()
    {
        var header = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            Margin = new Thickness(0, 0, 0, 12)
        };
        Grid.SetRow(header, 0);

        var titlePanel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8,
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetColumn(titlePanel, 0);

        var backButton = new Button { Padding = new Thickness(4) };
        backButton.Classes.Add("link");
        backButton.Bind(ToolTip.TipProperty, Localized("Back"));
        // The back button and the close button bind the same `CloseCommand`, so both leave the
        // view in the same way.
        backButton.Bind(Button.CommandProperty, new Binding("CloseCommand"));
        // Only the width is given; the height stays unset so the icon keeps its own proportions.
        backButton.Content = CreateIcon("IconArrowLeft", width: 12);
        titlePanel.Children.Add(backButton);

        titlePanel.Children.Add(CreateIcon("IconMoveToImage", 15, 15));

        var title = new TextBlock
        {
            FontSize = 14,
            FontWeight = FontWeight.SemiBold,
            VerticalAlignment = VerticalAlignment.Center
        };
        title.Bind(TextBlock.TextProperty, new Binding("Title"));
        titlePanel.Children.Add(title);
        header.Children.Add(titlePanel);

        var closeButton = new Button();
        Grid.SetColumn(closeButton, 1);
        closeButton.Classes.Add("closeRed");
        closeButton.Bind(Button.CommandProperty, new Binding("CloseCommand"));
        closeButton.Content = CreateIcon("IconCloseWhite", 12, 12);
        header.Children.Add(closeButton);

        return header;
    }

    /// <summary>
    /// The middle column is a fixed 60 px lane for the transfer button between two equal star
    /// columns, source on the left and destination on the right.
    /// </summary>
    private static Grid CreateTransferArea()
    {
        var area = new Grid { ColumnDefinitions = new ColumnDefinitions("*,60,*") };
        Grid.SetRow(area, 2);

        area.Children.Add(CreateSourceColumn());
        area.Children.Add(CreateTransferButton());
        area.Children.Add(CreateDestinationPanel());
        // Added last and spanning all three columns, the status pill draws over the bottom-right
        // corner of the destination panel.
        area.Children.Add(CreateTaskStatusButton());

        return area;
    }

    /// <summary>
    /// All three children share one cell; which one shows is decided by their visibility bindings
    /// (`ShowSourceSelection`, `IsLocalSourceVisible`, `IsImageSourceVisible`). If several are true
    /// at once they overlap, and the later ones draw on top.
    /// </summary>
    private static Grid CreateSourceColumn()
    {
        var column = new Grid();
        Grid.SetColumn(column, 0);

        column.Children.Add(CreateSourceSelection());
        column.Children.Add(CreateLocalSourcePanel());
        column.Children.Add(CreateImageSourcePanel());

        return column;
    }

    private static StackPanel CreateSourceSelection()
    {
        var selection = new StackPanel { Spacing = 8 };
        selection.Bind(Visual.IsVisibleProperty, new Binding("ShowSourceSelection"));

        var hint = new TextBlock { FontWeight = FontWeight.Bold };
        hint.Bind(TextBlock.TextProperty, Localized("SelectSource"));
        selection.Children.Add(hint);

        selection.Children.Add(CreateOutlineButton("BrowseLocalFiles", "SelectLocalSourceCommand"));

        // A one-cell grid lets the connected badge sit over the right end of the image button, 10
        // px in from the edge, without taking space of its own.
        var imageRow = new Grid();
        imageRow.Children.Add(CreateOutlineButton("BrowseImage", "SelectImageSourceCommand"));

        var connectedBadge = new Border
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(0, 0, 10, 0)
        };
        connectedBadge.Classes.Add("connectedImageBadge");
        connectedBadge.Bind(Visual.IsVisibleProperty, new Binding("IsImageConnected"));
        // Hovering the badge shows the connected image's name.
        connectedBadge.Bind(ToolTip.TipProperty, new Binding("ConnectedImageName"));
        imageRow.Children.Add(connectedBadge);

        selection.Children.Add(imageRow);
        return selection;
    }

    /// <summary>
    /// `labelKey` is resolved against the localization service, while `commandPath` is resolved
    /// against the view model; the two strings come from different sources.
    /// </summary>
    private static Button CreateOutlineButton(string labelKey, string commandPath)
    {
        var button = new Button { HorizontalAlignment = HorizontalAlignment.Left };
        button.Classes.Add("outline");
        button.Bind(ContentControl.ContentProperty, Localized(labelKey));
        button.Bind(Button.CommandProperty, new Binding(commandPath));
        return button;
    }

    private static Border CreateLocalSourcePanel()
    {
        var panel = CreateSectionPanel("IsLocalSourceVisible");

        // Rows are section title, breadcrumb, and an explorer area that takes the rest.
        var layout = new Grid { RowDefinitions = new RowDefinitions("Auto,Auto,*") };

        var header = CreateSectionHeader("LocalSourceTitle");
        Grid.SetRow(header, 0);
        layout.Children.Add(header);

        var breadcrumbHost = new Border { Margin = new Thickness(10) };
        Grid.SetRow(breadcrumbHost, 1);
        var breadcrumb = new BreadcrumbView { Margin = new Thickness(0, 0, 0, 8) };
        breadcrumb.Bind(StyledElement.DataContextProperty, new Binding("LocalBreadcrumb"));
        breadcrumbHost.Child = breadcrumb;
        layout.Children.Add(breadcrumbHost);

        // The stats grid sets its own row to 3, and Grid clamps that to the last defined row, so
        // here it lands in the Auto row under the explorer.
        var explorerArea = new Grid { RowDefinitions = new RowDefinitions("*,Auto") };
        Grid.SetRow(explorerArea, 2);
        var explorer = new ExplorerView { IsCompact = true };
        explorer.Bind(StyledElement.DataContextProperty, new Binding("LocalExplorer"));
        explorerArea.Children.Add(explorer);
        // The prefix makes the stats read from `LocalExplorer.Statistics.*`, the same object the
        // explorer above uses as its context.
        explorerArea.Children.Add(CreateExplorerStats("LocalExplorer"));
        layout.Children.Add(explorerArea);

        panel.Child = layout;
        return panel;
    }

    private static Border CreateImageSourcePanel()
    {
        // No `Grid.SetColumn` is needed because this panel lives inside the source column's single
        // cell.
        var panel = CreateSectionPanel("IsImageSourceVisible");

        var layout = new Grid();

        var pickerHost = new Border();
        // The leading `!` negates the bound value, so the picker shows only while no image is
        // connected and the machine area below only while one is; the two never show together.
        pickerHost.Bind(Visual.IsVisibleProperty, new Binding("!IsImageConnected"));
        var picker = new MachinePickerView();
        picker.Bind(StyledElement.DataContextProperty, new Binding("MachinePicker"));
        pickerHost.Child = picker;
        layout.Children.Add(pickerHost);

        var machineArea = new Grid { RowDefinitions = new RowDefinitions("Auto,*") };
        machineArea.Bind(Visual.IsVisibleProperty, new Binding("IsImageConnected"));
        machineArea.Children.Add(CreateMachineHeader());

        var machineExplorer = new MachineExplorerView();
        Grid.SetRow(machineExplorer, 1);
        machineExplorer.Bind(StyledElement.DataContextProperty, new Binding("MachineExplorer"));
        machineArea.Children.Add(machineExplorer);
        layout.Children.Add(machineArea);

        // Added last so it draws above both the picker and the machine area, covering the panel
        // whenever `IsBusy` is true.
        layout.Children.Add(CreateLoadingOverlay());

        panel.Child = layout;
        return panel;
    }

    /// <summary>
    /// Sits in the Auto row of the machine area, above the machine explorer.
    /// </summary>
    private static Grid CreateMachineHeader()
    {
        var header = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            Margin = new Thickness(5, 5, 5, 8)
        };
        Grid.SetRow(header, 0);

        var info = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8,
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetColumn(info, 0);

        var imageName = new TextBlock
        {
            FontWeight = FontWeight.Bold,
            VerticalAlignment = VerticalAlignment.Center
        };
        imageName.Bind(TextBlock.TextProperty, new Binding("ConnectedImageName"));
        info.Children.Add(imageName);

        var sizeBadge = new Border
        {
            CornerRadius = new CornerRadius(8),
            Padding = new Thickness(6, 2, 6, 2),
            VerticalAlignment = VerticalAlignment.Center
        };
        // The badge colour is derived from the raw `VhdxLength` by the converter, while the text
        // shows the separate `VhdxLengthText` property.
        sizeBadge.Bind(Border.BackgroundProperty, new Binding("VhdxLength") { Converter = ByteToColorVhdxLengthConverter.Instance });
        sizeBadge.Bind(ToolTip.TipProperty, Localized("ImageSize"));
        var sizeText = new TextBlock
        {
            Foreground = new ImmutableSolidColorBrush(Colors.White),
            FontSize = 11
        };
        sizeText.Bind(TextBlock.TextProperty, new Binding("VhdxLengthText"));
        sizeBadge.Child = sizeText;
        info.Children.Add(sizeBadge);

        // Both paths go through `MachineExplorer`, so the button shows and runs only what that
        // nested explorer exposes.
        var quickAccessButton = CreateQuickAccessButton("MachineExplorer.OpenQuickAccessCommand", "QuickAccess");
        quickAccessButton.Bind(Visual.IsVisibleProperty, new Binding("MachineExplorer.HasQuickAccess"));
        info.Children.Add(quickAccessButton);

        header.Children.Add(info);

        var disconnectButton = new Button
        {
            Width = 95,
            Height = 25,
            Padding = new Thickness(0)
        };
        Grid.SetColumn(disconnectButton, 1);
        disconnectButton.Classes.Add("danger");
        disconnectButton.Bind(Button.CommandProperty, new Binding("DisconnectImageCommand"));
        // Disabled while `IsDisconnecting` is true, so a second disconnect can't be started while
        // one is still running.
        disconnectButton.Bind(InputElement.IsEnabledProperty, new Binding("!IsDisconnecting"));

        var disconnectContent = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 4,
            HorizontalAlignment = HorizontalAlignment.Center
        };
        disconnectContent.Children.Add(CreateIcon("IconCloseWhite", 10, 10));
        var disconnectLabel = new TextBlock
        {
            FontSize = 12,
            Foreground = new ImmutableSolidColorBrush(Colors.White)
        };
        disconnectLabel.Bind(TextBlock.TextProperty, Localized("Disconnect"));
        disconnectContent.Children.Add(disconnectLabel);
        disconnectButton.Content = disconnectContent;

        header.Children.Add(disconnectButton);
        return header;
    }

    private static Border CreateLoadingOverlay()
    {
        var overlay = new Border
        {
            Background = new ImmutableSolidColorBrush(0x33000000),
            CornerRadius = new CornerRadius(10)
        };
        overlay.Bind(Visual.IsVisibleProperty, new Binding("IsBusy"));

        var box = new Border
        {
            Width = 200,
            Height = 120,
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(10)
        };
        BindResource(box, Border.BackgroundProperty, "BackgroundPopupColorBrush");
        BindResource(box, Border.BorderBrushProperty, "BorderMainColor");

        var content = new StackPanel
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            Spacing = 10
        };

        var indicator = new LoadingIndicator
        {
            Mode = LoadingIndicatorMode.Wave,
            Width = 60,
            Height = 60,
            HorizontalAlignment = HorizontalAlignment.Center
        };
        // The indicator's activity follows the same flag as the overlay's visibility, so the
        // animation runs only while it can be seen.
        indicator.Bind(LoadingIndicator.IsActiveProperty, new Binding("IsBusy"));
        BindResource(indicator, TemplatedControl.ForegroundProperty, "MainColorBrush");
        content.Children.Add(indicator);

        var message = new TextBlock
        {
            FontSize = 12,
            HorizontalAlignment = HorizontalAlignment.Center,
            TextWrapping = TextWrapping.Wrap,
            TextAlignment = TextAlignment.Center
        };
        // Wraps and centres inside the fixed 200 by 120 box, so longer messages break onto more
        // lines.
        message.Bind(TextBlock.TextProperty, new Binding("LoadingMessage"));
        content.Children.Add(message);

        box.Child = content;
        overlay.Child = box;
        return overlay;
    }

    private static Button CreateTransferButton()
    {
        var button = new Button
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            Width = 45,
            Height = 35,
            Padding = new Thickness(0)
        };
        Grid.SetColumn(button, 1);
        button.Classes.Add("primary");
        // Enablement comes from `CanTransfer`, which is bound directly alongside the command.
        button.Bind(InputElement.IsEnabledProperty, new Binding("CanTransfer"));
        button.Bind(Button.CommandProperty, new Binding("TransferCommand"));
        button.Bind(ToolTip.TipProperty, Localized("Transfer"));
        button.Content = CreateIcon("IconArrowRightWhite", 16, 16);
        return button;
    }

    private static Border CreateDestinationPanel()
    {
        // Passing null skips the visibility binding, so the destination panel is always shown.
        var panel = CreateSectionPanel(null);
        Grid.SetColumn(panel, 2);

        // Rows are header, breadcrumb, explorer taking the rest, and the stats row; row 3 matches
        // the row `CreateExplorerStats` sets.
        var layout = new Grid { RowDefinitions = new RowDefinitions("Auto,Auto,*,Auto") };

        var header = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            Margin = new Thickness(0, 0, 0, 8)
        };
        Grid.SetRow(header, 0);

        var title = CreateSectionHeader("DestinationTitle");
        Grid.SetColumn(title, 0);
        header.Children.Add(title);

        // The command path is `DestinationExplorer.QuickAccessCommand`; the machine header uses
        // `OpenQuickAccessCommand`, so the two names can't be swapped.
        var quickAccessButton = CreateQuickAccessButton("DestinationExplorer.QuickAccessCommand", "QuickAccessFolders");
        Grid.SetColumn(quickAccessButton, 1);
        // This margin overrides the default and spaces the pill away from the panel border.
        quickAccessButton.Margin = new Thickness(10);
        header.Children.Add(quickAccessButton);
        layout.Children.Add(header);

        var breadcrumb = new BreadcrumbView { Margin = new Thickness(0, 0, 10, 8) };
        Grid.SetRow(breadcrumb, 1);
        breadcrumb.Bind(StyledElement.DataContextProperty, new Binding("DestinationBreadcrumb"));
        layout.Children.Add(breadcrumb);

        var explorer = new ExplorerView { IsCompact = true };
        Grid.SetRow(explorer, 2);
        explorer.Bind(StyledElement.DataContextProperty, new Binding("DestinationExplorer"));
        layout.Children.Add(explorer);

        layout.Children.Add(CreateExplorerStats("DestinationExplorer"));

        panel.Child = layout;
        return panel;
    }

    private static Button CreateTaskStatusButton()
    {
        var button = new Button
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Bottom
        };
        Grid.SetColumn(button, 0);
        Grid.SetColumnSpan(button, 3);
        button.Classes.Add("taskStatusPill");
        // The pill colour follows `TaskList.Status` through the converter, and clicking it runs
        // `ToggleTaskListCommand`, which opens or closes the task list.
        button.Bind(TemplatedControl.BackgroundProperty, new Binding("TaskList.Status") { Converter = TasksStatusToBrushConverter.Instance });
        button.Bind(Button.CommandProperty, new Binding("ToggleTaskListCommand"));

        var content = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6 };

        var status = new TextBlock { FontWeight = FontWeight.Bold };
        // Status and progress are two separate texts, so either can be empty without affecting the
        // other.
        status.Bind(TextBlock.TextProperty, new Binding("TaskList.StatusText"));
        content.Children.Add(status);

        var progress = new TextBlock();
        progress.Bind(TextBlock.TextProperty, new Binding("TaskList.ProgressText"));
        content.Children.Add(progress);

        button.Content = content;
        return button;
    }

    private static GridSplitter CreateTaskListSplitter()
    {
        // `ResizeDirection.Rows` means dragging it moves height between the transfer area above
        // and the task-list row below, within that row's 560 px cap.
        var splitter = new GridSplitter
        {
            Height = 3,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Center,
            ResizeDirection = GridResizeDirection.Rows
        };
        Grid.SetRow(splitter, 3);
        BindResource(splitter, TemplatedControl.BackgroundProperty, "SplitterColorBrush");
        splitter.Bind(Visual.IsVisibleProperty, new Binding("IsTaskListVisible"));
        return splitter;
    }

    private static Border CreateTaskListPanel()
    {
        var panel = new Border
        {
            Padding = new Thickness(8),
            Margin = new Thickness(0, 5, 0, 0),
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(5)
        };
        // Row 4 is the task-list row that starts at zero height, so the panel only gains room once
        // the splitter is dragged.
        Grid.SetRow(panel, 4);
        BindResource(panel, Border.BackgroundProperty, "BackgroundPopupColorBrush");
        BindResource(panel, Border.BorderBrushProperty, "BorderMainColor");
        panel.Bind(Visual.IsVisibleProperty, new Binding("IsTaskListVisible"));

        var taskList = new TransferWithImageTaskListView();
        // The task-list view gets `TaskList` as its context, the same object the status pill reads
        // from.
        taskList.Bind(StyledElement.DataContextProperty, new Binding("TaskList"));
        panel.Child = taskList;
        return panel;
    }

    /// <summary>
    /// Shared frame for the source and destination sections; `visibilityPath` names a boolean
    /// view-model property, or null for a panel that is always visible.
    /// </summary>
    private static Border CreateSectionPanel(string? visibilityPath)
    {
        var panel = new Border
        {
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(10)
        };
        BindResource(panel, Border.BorderBrushProperty, "BorderMainColor");
        BindResource(panel, Border.BackgroundProperty, "BackgroundPopupColorBrush");
        if (visibilityPath != null)
        {
            panel.Bind(Visual.IsVisibleProperty, new Binding(visibilityPath));
        }
        return panel;
    }

    /// <summary>
    /// `titlePath` is a view-model property path, not a localization key, so the titles come from
    /// the view model.
    /// </summary>
    private static Border CreateSectionHeader(string titlePath)
    {
        var badge = new Border
        {
            Height = 25,
            VerticalAlignment = VerticalAlignment.Top,
            HorizontalAlignment = HorizontalAlignment.Left
        };
        badge.Classes.Add("sectionHeaderBadge");

        var title = new TextBlock
        {
            FontWeight = FontWeight.Bold,
            FontSize = 13,
            Foreground = new ImmutableSolidColorBrush(Colors.White)
        };
        title.Bind(TextBlock.TextProperty, new Binding(titlePath));
        badge.Child = title;
        return badge;
    }

    private static Button CreateQuickAccessButton(string commandPath, string labelKey)
    {
        var button = new Button
        {
            Height = 25,
            Padding = new Thickness(10, 0, 10, 0)
        };
        button.Classes.Add("quickAccessPill");
        button.Bind(Button.CommandProperty, new Binding(commandPath));

        var content = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6 };
        content.Children.Add(CreateIcon("ImageExtensionFolder", width: 14));
        var label = new TextBlock { FontSize = 12 };
        label.Bind(TextBlock.TextProperty, Localized(labelKey));
        content.Children.Add(label);

        button.Content = content;
        return button;
    }

    /// <summary>
    /// `explorerPath` prefixes every stat binding; for example, "DestinationExplorer" gives
    /// "DestinationExplorer.Statistics.FolderCountText".
    /// </summary>
    private static Grid CreateExplorerStats(string explorerPath)
    {
        var stats = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            Margin = new Thickness(5)
        };
        // Row 3 fits the destination layout directly; in the local source area it is clamped to
        // that grid's last row.
        Grid.SetRow(stats, 3);

        var counts = new StackPanel
        {
            Margin = new Thickness(2),
            Orientation = Orientation.Horizontal,
            Spacing = 10
        };
        Grid.SetColumn(counts, 0);

        var folders = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 5 };
        // The folder icon is given only a height, unlike the quick-access icon which is given only
        // a width, so each keeps its proportions in its own direction.
        folders.Children.Add(CreateIcon("ImageExtensionFolder", height: 14));
        folders.Children.Add(CreateStatText(explorerPath + ".Statistics.FolderCountText"));
        counts.Children.Add(folders);

        var files = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 5 };
        files.Children.Add(CreateIcon("IconWindowsFile", height: 13));
        files.Children.Add(CreateStatText(explorerPath + ".Statistics.FileCountText"));
        files.Children.Add(CreateStatText(explorerPath + ".Statistics.TotalSizeText"));
        counts.Children.Add(files);

        stats.Children.Add(counts);

        // In the Auto column the selected count and size stay flush right, while the totals take
        // the remaining width.
        var selection = new StackPanel
        {
            Margin = new Thickness(2),
            Orientation = Orientation.Horizontal,
            Spacing = 5
        };
        Grid.SetColumn(selection, 1);
        selection.Children.Add(CreateStatText(explorerPath + ".Statistics.SelectedCountText"));
        selection.Children.Add(CreateStatText(explorerPath + ".Statistics.SelectedSizeText"));
        stats.Children.Add(selection);

        return stats;
    }

    /// <summary>
    /// Dimmed to 70% opacity so the counts read as secondary to the explorer contents.
    /// </summary>
    private static TextBlock CreateStatText(string path)
    {
        var text = new TextBlock { FontSize = 12, Opacity = 0.7 };
        text.Bind(TextBlock.TextProperty, new Binding(path));
        return text;
    }

    /// <summary>
    /// NaN is the "not given" marker: only the dimensions passed in are set, and the others stay at
    /// their unset NaN default so the image sizes itself.
    /// </summary>
    private static Image CreateIcon(string resourceKey, double width = double.NaN, double height = double.NaN)
    {
        var image = new Image();
        if (!double.IsNaN(width))
        {
            image.Width = width;
        }
        if (!double.IsNaN(height))
        {
            image.Height = height;
        }
        BindResource(image, Image.SourceProperty, resourceKey);
        return image;
    }

    /// <summary>
    /// Setting `Source` makes the key a property path on `LocalizationService.Instance` instead of
    /// on the `DataContext`; for example, "Back" reads that service's `Back` property.
    /// </summary>
    private static Binding Localized(string key)
    {
        return new Binding(key) { Source = LocalizationService.Instance };
    }

    /// <summary>
    /// The resource observable searches the control's resource scopes and pushes a new value
    /// whenever the resource becomes available or changes, so this can be called before the control
    /// is in the tree.
    /// </summary>
    private static void BindResource(Control control, AvaloniaProperty property, string resourceKey)
    {
        control.Bind(property, control.GetResourceObservable(resourceKey));
    }
}
