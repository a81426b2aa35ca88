/*
 * Builds the whole explorer view in code rather than from markup: InitializeComponent creates a
 * name scope, adds the view's local styles, then sets Content to a four-row grid holding a
 * quick-access bar, a navigation bar, a sortable multi-select file list with an empty-state
 * overlay, and a status bar. Nearly every value comes from bindings by path against the inherited
 * DataContext, including commands, items, selection, sort state and summary text. Labels bind to
 * the localization service instead, and icons and brushes follow resource keys through
 * BindResource. Style classes added in AddStyles only take effect on elements whose builders add
 * the same class strings.
 */
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Transformation;
using Avalonia.Platform.Storage;
using Avalonia.Styling;
using SollaTro.App.Converters;
using SollaTro.App.Services.Localization;
using SollaTro.App.ViewModels.Main.TransferData;
using SollaTro.App.ViewModels.Main.TransferData.TransferWithImage;
using SollaTro.Core.Dto.Content;
using SollaTro.Core.Dto.Content.TreeFolder;
using Path = Avalonia.Controls.Shapes.Path;

namespace SollaTro.App.Views.Main.TransferData.TransferWithImage;

public partial class MachineExplorerView : UserControl
{
    /// <summary>
    /// The control is registered as "Root" in a new scope, and the scope is attached and completed
    /// only after the content is built, so registration is closed once the tree exists.
    /// </summary>
    private void InitializeComponent()
    {
        var nameScope = new NameScope();
        Name = "Root";
        nameScope.Register("Root", this);

        AddStyles();
        Content = BuildLayout();

        NameScope.SetNameScope(this, nameScope);
        nameScope.Complete();
    }

    /// <summary>
    /// The styles live in this control's Styles collection, so their selectors reach only this
    /// view's subtree, and each class string here must match the one its builder adds exactly.
    /// </summary>
    private void AddStyles()
    {
        Styles.Add(new Style(x => x.OfType<Button>().Class("explorerHeaderSort"))
        {
            Setters =
            {
                new Setter(TemplatedControl.BackgroundProperty, Brushes.Transparent),
                new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0)),
                new Setter(TemplatedControl.PaddingProperty, new Thickness(0)),
                new Setter(InputElement.CursorProperty, new Cursor(StandardCursorType.Hand)),
                new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Left)
            }
        });

        // Hover fading targets the ContentPresenter inside the button template, so the label and
        // arrow dim to 0.75 while the transparent button background is unchanged.
        Styles.Add(new Style(x => x.OfType<Button>().Class("explorerHeaderSort").Class(":pointerover").Template().OfType<ContentPresenter>())
        {
            Setters =
            {
                new Setter(Visual.OpacityProperty, 0.75)
            }
        });

        // The vertical scrollbar is always shown, so the rows never change width when content
        // starts to overflow; the header's right margin relies on that fixed width.
        Styles.Add(new Style(x => x.OfType<ListBox>().Class("explorerRows"))
        {
            Setters =
            {
                new Setter(TemplatedControl.PaddingProperty, new Thickness(0)),
                new Setter(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Visible)
            }
        });

        // The 8 px left padding of each row matches the header grid's 8 px left margin, so row
        // cells start at the same x as the header cells.
        Styles.Add(new Style(x => x.OfType<ListBox>().Class("explorerRows").Descendant().OfType<ListBoxItem>())
        {
            Setters =
            {
                new Setter(TemplatedControl.PaddingProperty, new Thickness(8, 6, 0, 6)),
                new Setter(Layoutable.MinHeightProperty, 35d)
            }
        });

        // Forcing the scrollbar to 14 px matches the header's 14 px right margin. Header columns
        // then end exactly where row columns end, just left of the scrollbar.
        Styles.Add(new Style(x => x.OfType<ListBox>().Class("explorerRows").Descendant().OfType<ScrollBar>().Class(":vertical"))
        {
            Setters =
            {
                new Setter(Layoutable.WidthProperty, 14d),
                new Setter(Layoutable.MinWidthProperty, 14d)
            }
        });

        Styles.Add(new Style(x => x.OfType<Path>().Class("sortArrow"))
        {
            Setters =
            {
                new Setter(Visual.RenderTransformOriginProperty, new RelativePoint(0.5, 0.5, RelativeUnit.Absolute))
            }
        });

        // Arrows with the desc class are mirrored vertically by scaleY(-1) about the origin set in
        // the sortArrow style, turning the downward triangle into an upward one.
        Styles.Add(new Style(x => x.OfType<Path>().Class("sortArrow").Class("desc"))
        {
            Setters =
            {
                new Setter(Visual.RenderTransformProperty, TransformOperations.Parse("scaleY(-1)"))
            }
        });

        // Buttons carrying the breadcrumb class get a flat look here and fade to half opacity on
        // hover in the next style.
        Styles.Add(new Style(x => x.OfType<Button>().Class("breadcrumb"))
        {
            Setters =
            {
                new Setter(TemplatedControl.BackgroundProperty, Brushes.Transparent),
                new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0))
            }
        });

        Styles.Add(new Style(x => x.OfType<Button>().Class("breadcrumb").Class(":pointerover"))
        {
            Setters =
            {
                new Setter(Visual.OpacityProperty, 0.5)
            }
        });
    }

    /// <summary>
    /// Each builder places its own element with Grid.SetRow (0 to 3), so placement does not depend
    /// on Add order; only the list row is star-sized and takes the leftover height.
    /// </summary>
    private Grid BuildLayout()
    {
        var root = new Grid { RowDefinitions = new RowDefinitions("Auto,Auto,*,Auto") };
        root.Children.Add(BuildQuickAccessBar());
        root.Children.Add(BuildNavigationBar());
        root.Children.Add(BuildExplorerList());
        root.Children.Add(BuildStatusBar());
        return root;
    }

    /// <summary>
    /// The whole bar hides when IsQuickAccessVisible is false. Each pill sends its folder string to
    /// OpenQuickAccessCommand.
    /// </summary>
    private static Border BuildQuickAccessBar()
    {
        var label = new TextBlock
        {
            FontSize = 12,
            Opacity = 0.7,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(10, 0, 6, 0)
        };
        // Localized binds to the property named by the key on the localization service, not on the
        // DataContext.
        label.Bind(TextBlock.TextProperty, Localized("QuickAccess"));

        var panel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            VerticalAlignment = VerticalAlignment.Center
        };
        panel.Children.Add(label);
        // The first argument becomes the command parameter and the third the localization key;
        // here both happen to be the same word.
        panel.Children.Add(CreateQuickAccessPill("Desktop", "IconWindowsDesktop", "Desktop"));
        panel.Children.Add(CreateQuickAccessPill("Downloads", "IconWindowsDownload", "Downloads"));
        panel.Children.Add(CreateQuickAccessPill("Documents", "IconWindowsDocument", "Documents"));
        panel.Children.Add(CreateQuickAccessPill("Pictures", "IconWindowsPicture", "Pictures"));
        panel.Children.Add(CreateQuickAccessPill("Videos", "IconWindowsVideos", "Videos"));

        var border = new Border
        {
            Height = 30,
            VerticalAlignment = VerticalAlignment.Center,
            Background = Brushes.Transparent,
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(5),
            Margin = new Thickness(0, 0, 0, 8),
            Child = panel
        };
        Grid.SetRow(border, 0);
        BindResource(border, Border.BorderBrushProperty, "SplitterColorBrush");
        border.Bind(Visual.IsVisibleProperty, new Binding("IsQuickAccessVisible"));
        return border;
    }

    /// <summary>
    /// Only the command binds to the DataContext; the folder string is fixed at build time as
    /// CommandParameter, so every pill shares one command and tells folders apart by that
    /// parameter.
    /// </summary>
    private static Button CreateQuickAccessPill(string folder, string iconKey, string textKey)
    {
        var icon = new Image { Width = 14, Height = 14 };
        BindResource(icon, Image.SourceProperty, iconKey);

        var text = new TextBlock { FontSize = 12 };
        text.Bind(TextBlock.TextProperty, Localized(textKey));

        var button = new Button
        {
            Margin = new Thickness(2, 0, 2, 0),
            Padding = new Thickness(8, 2, 8, 2),
            CommandParameter = folder,
            Content = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 4,
                Children = { icon, text }
            }
        };
        button.Classes.Add("quickAccessPill");
        button.Bind(Button.CommandProperty, new Binding("OpenQuickAccessCommand"));
        return button;
    }

    private Grid BuildNavigationBar()
    {
        var back = CreateNavigationButton("GoBackCommand", "CanGoBack", "Back", "IconArrowLeft");
        var forward = CreateNavigationButton("GoForwardCommand", "CanGoForward", "Forward", "IconArrowRight");
        // A margin on the middle button only gives 5 px gaps on both sides between back, forward
        // and up.
        forward.Margin = new Thickness(5, 0, 5, 0);
        var up = CreateNavigationButton("GoUpCommand", "CanGoUp", "Up", "IconArrowUp");

        var buttons = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(0, 0, 8, 0),
            Children = { back, forward, up }
        };
        Grid.SetColumn(buttons, 0);

        var driveIcon = new Image { Width = 20, Margin = new Thickness(5, 0, 0, 0) };
        // Column 0 here is the 25 px column of pathGrid, not of the outer bar, because the icon is
        // added to pathGrid.
        Grid.SetColumn(driveIcon, 0);
        // The icon is derived from the whole Breadcrumbs value through the converter, not from a
        // single crumb.
        driveIcon.Bind(Image.SourceProperty, new Binding("Breadcrumbs") { Converter = BreadcrumbDriveToIconConverter.Instance });

        var breadcrumbs = new ItemsControl
        {
            ItemsPanel = BreadcrumbItemsPanel,
            ItemTemplate = CreateBreadcrumbItemTemplate()
        };
        breadcrumbs.Bind(ItemsControl.ItemsSourceProperty, new Binding("Breadcrumbs"));

        // Long paths scroll sideways; vertical scrolling is disabled so the crumbs stay within the
        // 36 px border.
        var scrollViewer = new ScrollViewer
        {
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
            VerticalScrollBarVisibility = ScrollBarVisibility.Disabled,
            Content = breadcrumbs
        };
        Grid.SetColumn(scrollViewer, 1);

        var refreshIcon = new Image { Width = 14 };
        BindResource(refreshIcon, Image.SourceProperty, "IconRefresh");

        var refresh = new Button
        {
            Width = 24,
            HorizontalAlignment = HorizontalAlignment.Right,
            Content = refreshIcon
        };
        Grid.SetColumn(refresh, 2);
        refresh.Classes.Add("link");
        refresh.Bind(ToolTip.TipProperty, Localized("Refresh"));
        refresh.Bind(Button.CommandProperty, new Binding("RefreshCommand"));

        var pathGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("25,*,40"),
            Children = { driveIcon, scrollViewer, refresh }
        };

        var pathBorder = new Border
        {
            Height = 36,
            CornerRadius = new CornerRadius(5),
            BorderThickness = new Thickness(1),
            Child = pathGrid
        };
        Grid.SetColumn(pathBorder, 1);
        BindResource(pathBorder, Border.BorderBrushProperty, "SplitterColorBrush");

        var bar = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*"),
            Margin = new Thickness(0, 0, 0, 8),
            Children = { buttons, pathBorder }
        };
        Grid.SetRow(bar, 1);
        return bar;
    }

    /// <summary>
    /// Enablement comes from a separate boolean path (such as CanGoBack) as well as from the bound
    /// command, so the view model must keep both in step.
    /// </summary>
    private static Button CreateNavigationButton(string commandPath, string canExecutePath, string toolTipKey, string iconKey)
    {
        var icon = new Image { Width = 14 };
        BindResource(icon, Image.SourceProperty, iconKey);

        var button = new Button
        {
            Height = 30,
            Width = 35,
            Content = icon
        };
        button.Classes.Add("navIcon");
        button.Bind(Button.CommandProperty, new Binding(commandPath));
        button.Bind(InputElement.IsEnabledProperty, new Binding(canExecutePath));
        button.Bind(ToolTip.TipProperty, Localized(toolTipKey));
        return button;
    }

    /// <summary>
    /// Header columns by index: 0 Name (star), 1 status (50), 2 gap (24), 3 Type (85), 4 Date
    /// (135), 5 Size (80). With status shown, the fixed columns total 374 px; with it collapsed
    /// they total 300 px, and Name takes the rest.
    /// </summary>
    private Grid BuildExplorerList()
    {
        var header = new Grid
        {
            Margin = new Thickness(8, 0, 14, 0),
            Height = 30
        };
        Grid.SetRow(header, 0);
        header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        // Both the status column and the gap column collapse through the converter when
        // ShowSyncStatus is false. The string width is passed as the converter parameter.
        header.ColumnDefinitions.Add(CreateStatusColumn("50"));
        header.ColumnDefinitions.Add(CreateStatusColumn("24"));
        header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(85) });
        header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(135) });
        header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });

        // Column 0 gets the Name header, and the arrow follows the text.
        header.Children.Add(CreateSortHeader(0, ExplorerSortColumn.Name, "Name", false));

        var status = new TextBlock
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            FontSize = 13,
            Opacity = 0.7,
            TextTrimming = TextTrimming.CharacterEllipsis
        };
        Grid.SetColumn(status, 1);
        // Hiding the text only clears the cell; the width of its column is collapsed separately by
        // CreateStatusColumn.
        status.Bind(Visual.IsVisibleProperty, new Binding("ShowSyncStatus"));
        status.Bind(TextBlock.TextProperty, Localized("Status"));
        status.Bind(ToolTip.TipProperty, Localized("Status"));
        header.Children.Add(status);

        // Column 2 is left without a child and acts purely as spacing after the status column.
        header.Children.Add(CreateSortHeader(3, ExplorerSortColumn.Type, "Type", false));
        header.Children.Add(CreateSortHeader(4, ExplorerSortColumn.Date, "DateModified", false));

        // Placing the arrow first keeps the label's right edge fixed inside this right-aligned
        // button. When the arrow is hidden it takes no layout space, and only the left side moves.
        var sizeHeader = CreateSortHeader(5, ExplorerSortColumn.Size, "Size", true);
        sizeHeader.Margin = new Thickness(0, 0, 15, 0);
        sizeHeader.HorizontalAlignment = HorizontalAlignment.Right;
        header.Children.Add(sizeHeader);

        // Each item of type FileNodeViewModel gets a fresh row from BuildNodeRow. The row's
        // bindings resolve against the item as its DataContext, and the template ignores its
        // arguments.
        var list = new ListBox
        {
            SelectionMode = SelectionMode.Multiple,
            BorderThickness = new Thickness(0, 0, 0, 1),
            ItemTemplate = new FuncDataTemplate<FileNodeViewModel>((_, _) => BuildNodeRow())
        };
        list.Classes.Add("explorerRows");
        list.Bind(ItemsControl.ItemsSourceProperty, new Binding("Items"));
        // Multiple selection is pushed to and read from the view model's SelectedItems collection.
        list.Bind(ListBox.SelectedItemsProperty, new Binding("SelectedItems"));

        var emptyIcon = new Image
        {
            Height = 40,
            Margin = new Thickness(0, 10, 0, 10),
            Opacity = 0.7
        };
        BindResource(emptyIcon, Image.SourceProperty, "IconEmptyFolder");

        var emptyText = new TextBlock
        {
            FontSize = 12,
            Opacity = 0.6,
            HorizontalAlignment = HorizontalAlignment.Center
        };
        emptyText.Bind(TextBlock.TextProperty, Localized("EmptyFolder"));

        // The empty state overlays the list in the same cell. Hit testing is off so clicks still
        // reach the list beneath, and visibility follows IsEmpty.
        var emptyState = new StackPanel
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            IsHitTestVisible = false,
            Children = { emptyIcon, emptyText }
        };
        emptyState.Bind(Visual.IsVisibleProperty, new Binding("IsEmpty"));

        // Both children share the single cell of this grid; emptyState is added last, so it draws
        // on top of the list.
        var body = new Grid { Children = { list, emptyState } };
        Grid.SetRow(body, 1);

        var explorer = new Grid
        {
            RowDefinitions = new RowDefinitions("Auto,*"),
            Children = { header, body }
        };
        Grid.SetRow(explorer, 2);
        return explorer;
    }

    /// <summary>
    /// The string width is handed to the converter unchanged; the binding through the view's
    /// DataContext keeps the width tracking whichever view model is currently assigned.
    /// </summary>
    private ColumnDefinition CreateStatusColumn(string width)
    {
        // A column has no DataContext of its own: the view's, as the rows' columns do.
        var column = new ColumnDefinition();
        column.Bind(ColumnDefinition.WidthProperty, new Binding("DataContext.ShowSyncStatus")
        {
            Source = this,
            Converter = BoolToGridLengthConverter.Instance,
            ConverterParameter = width
        });
        return column;
    }

    /// <summary>
    /// The enum value passed as CommandParameter tells SortCommand which column was clicked. The
    /// arrow inside shows only while this column is the active sort column.
    /// </summary>
    private static Button CreateSortHeader(int column, ExplorerSortColumn sortColumn, string textKey, bool arrowFirst)
    {
        var text = new TextBlock
        {
            FontSize = 13,
            Opacity = 0.7,
            VerticalAlignment = VerticalAlignment.Center
        };
        text.Bind(TextBlock.TextProperty, Localized(textKey));

        var arrow = CreateSortArrow(sortColumn);

        var content = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 4
        };
        if (arrowFirst)
        {
            content.Children.Add(arrow);
            content.Children.Add(text);
        }
        else
        {
            content.Children.Add(text);
            content.Children.Add(arrow);
        }

        var button = new Button
        {
            CommandParameter = sortColumn,
            Content = content
        };
        Grid.SetColumn(button, column);
        button.Classes.Add("explorerHeaderSort");
        button.Bind(Button.CommandProperty, new Binding("SortCommand"));
        return button;
    }

    /// <summary>
    /// The geometry is an 8×5 triangle with its tip at the bottom (points 0,0 / 8,0 / 4,5), drawn
    /// as-is when sorting ascending.
    /// </summary>
    private static Path CreateSortArrow(ExplorerSortColumn sortColumn)
    {
        var arrow = new Path
        {
            Width = 8,
            Height = 5,
            VerticalAlignment = VerticalAlignment.Center,
            Data = Geometry.Parse("M0,0 L8,0 L4,5 Z")
        };
        arrow.Classes.Add("sortArrow");
        // The class is bound to the negated SortAscending value, so desc is present exactly when
        // SortAscending is false.
        arrow.BindClass("desc", new Binding("!SortAscending"), null);
        BindResource(arrow, Shape.FillProperty, "SecondColorBrush");
        // ObjectConverters.Equal compares SortColumn with this header's enum value. Because
        // SortColumn holds one value, at most one header arrow is visible; for example, Size makes
        // only column 5's arrow show.
        arrow.Bind(Visual.IsVisibleProperty, new Binding("SortColumn")
        {
            Converter = ObjectConverters.Equal,
            ConverterParameter = sortColumn
        });
        return arrow;
    }

    /// <summary>
    /// Totals sit on the left in the star column and the selection summary on the right in the Auto
    /// column. All texts are read from properties under Summary on the DataContext and shown as
    /// supplied.
    /// </summary>
    private static Grid BuildStatusBar()
    {
        var folderIcon = new Image { Height = 14 };
        BindResource(folderIcon, Image.SourceProperty, "ImageExtensionFolder");

        var folders = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 5,
            Children = { folderIcon, CreateSummaryText("Summary.FolderCount") }
        };

        // The file icon is 13 px high against 14 px for the folder icon, so the two rows of totals
        // use slightly different icon sizes.
        var fileIcon = new Image { Height = 13 };
        BindResource(fileIcon, Image.SourceProperty, "IconWindowsFile");

        var files = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 5,
            Children = { fileIcon, CreateSummaryText("Summary.FileCount"), CreateSummaryText("Summary.TotalSize") }
        };

        var totals = new StackPanel
        {
            Margin = new Thickness(2),
            Orientation = Orientation.Horizontal,
            Spacing = 10,
            Children = { folders, files }
        };
        Grid.SetColumn(totals, 0);

        var selection = new StackPanel
        {
            Margin = new Thickness(2),
            Orientation = Orientation.Horizontal,
            Spacing = 5,
            Children = { CreateSummaryText("Summary.SelectedCount"), CreateSummaryText("Summary.SelectedSize") }
        };
        Grid.SetColumn(selection, 1);

        var bar = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            Margin = new Thickness(5),
            Children = { totals, selection }
        };
        Grid.SetRow(bar, 3);
        return bar;
    }

    /// <summary>
    /// The text is a plain binding with no converter or format, so any formatting of counts and
    /// sizes must already be in the bound string.
    /// </summary>
    private static TextBlock CreateSummaryText(string path)
    {
        var text = new TextBlock
        {
            FontSize = 12,
            Opacity = 0.7
        };
        text.Bind(TextBlock.TextProperty, new Binding(path));
        return text;
    }

    /// <summary>
    /// Setting Source replaces the DataContext as the binding root, so the key is resolved as a
    /// property path on the localization service.
    /// </summary>
    private static Binding Localized(string key)
    {
        return new Binding(key) { Source = LocalizationService.Instance };
    }

    /// <summary>
    /// GetResourceObservable resolves the key from the control's place in the logical tree and
    /// pushes a new value whenever the matching resource changes, so theme switches reach icons and
    /// brushes.
    /// </summary>
    private static void BindResource(Control target, AvaloniaProperty property, string key)
    {
        target.Bind(property, target.GetResourceObservable(key));
    }
}
