/*
 * Builds the billing screen's control tree in code rather than from markup, with every value
 * coming through bindings to the view's data context. A summary strip of statistic cards with
 * refresh and sort controls sits above a rounded card. Inside that card, a paged history list and
 * an invoice preview overlay each other in the same grid cell. The single IsInvoiceVisible flag
 * decides which one shows: it hides the summary strip and the list and reveals the preview.
 * AddStyles registers the class-based styles that the controls pick up through their Classes,
 * while Localized and Resource supply the text and theme bindings used throughout.
 */
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Styling;
using Avalonia.Threading;
using LoadingIndicators.Avalonia;
using SollaTro.App.Services.Localization;
using SollaTro.App.Views.Common;
using SollaTro.Core.Dto.Billing;
using SollaTro.App.ViewModels.Main.Billing;
using SollaTro.App.ViewModels.Main;
using CommunityToolkit.Mvvm.Input;

namespace SollaTro.App.Views.Main.Billing;
public partial class MenuBillingListView : UserControl
{
    /// <summary>
    /// Creates one name scope, registers this control as "Root", and then builds the tree top-down.
    /// CreateInvoicePreview adds "InvoiceWebViewHost" to the same scope, so the scope is attached
    /// and completed only after both child areas are built. Completing the scope closes it to
    /// further registrations, which is why that step comes last. The outer grid has an Auto row for
    /// the summary and a star row where a shadowed background border and a padded, clipped content
    /// border stack in the same cell.
    /// </summary>
    private void InitializeComponent()
    {
        var nameScope = new NameScope();
        Name = "Root";
        nameScope.Register("Root", this);

        AddStyles();

        var root = new Grid
        {
            Margin = new Thickness(2, 10, 10, 1),
            RowDefinitions = new RowDefinitions("Auto,*")
        };
        Content = root;

        // Summary cards and list toolbar
        var summary = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,Auto,Auto,*,Auto") };
        Grid.SetRow(summary, 0);
        summary.Bind(IsVisibleProperty, new Binding("!IsInvoiceVisible"));

        var countValue = new TextBlock { Margin = new Thickness(30, 0, 0, 0) };
        countValue.Classes.Add("statValue");
        countValue.Bind(TextBlock.TextProperty, new Binding("TotalCount"));
        summary.Children.Add(CreateStatCard(0, "BillingTotalCount", countValue));
        summary.Children.Add(CreateStatCard(1, "BillingTotalSpent", CreateAmountValue("TotalSpent", "IconIRP")));
        summary.Children.Add(CreateStatCard(2, "BillingTotalBonus", CreateAmountValue("TotalBonus", "IconIRPGreenLight")));

        var refreshIcon = new Image { Width = 13 };
        refreshIcon.Bind(Image.SourceProperty, Resource("IconRefresh"));
        var refreshButton = new Button { Content = refreshIcon };
        refreshButton.Classes.Add("refreshCircle");
        refreshButton.Bind(Button.CommandProperty, new Binding("RefreshCommand"));
        refreshButton.Bind(IsEnabledProperty, new Binding("!IsLoading"));
        refreshButton.Bind(ToolTip.TipProperty, Localized("Refresh"));

        var sortToggles = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 0,
            Children =
            {
                CreateSortToggle("sortToggleLeft", "IsSortAscending", "SortAscending",
                    "IconArrowUp", "!IsSortAscending", "IconArrowUpWhite", "IsSortAscending"),
                CreateSortToggle("sortToggleRight", "!IsSortAscending", "SortDescending",
                    "IconArrowDown", "IsSortAscending", "IconArrowDownWhite", "!IsSortAscending")
            }
        };

        var toolbar = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(0, 0, 0, 10),
            Children = { refreshButton, sortToggles }
        };
        Grid.SetColumn(toolbar, 4);
        summary.Children.Add(toolbar);
        root.Children.Add(summary);

        // Card background
        var background = new Border
        {
            CornerRadius = new CornerRadius(10),
            BoxShadow = BoxShadows.Parse("0 1 3 0 #33000000")
        };
        Grid.SetRow(background, 1);
        background.Bind(Border.BackgroundProperty, Resource("BackgroundPopupColorBrush"));
        root.Children.Add(background);

        var contentGrid = new Grid();
        var contentBorder = new Border
        {
            CornerRadius = new CornerRadius(10),
            Padding = new Thickness(16),
            ClipToBounds = true,
            Child = contentGrid
        };
        Grid.SetRow(contentBorder, 1);
        root.Children.Add(contentBorder);

        contentGrid.Children.Add(CreateHistoryList());
        contentGrid.Children.Add(CreateInvoicePreview(nameScope));

        NameScope.SetNameScope(this, nameScope);
        nameScope.Complete();
    }

    /// <summary>
    /// Builds the history side of the shared content cell: a dock panel with paging at the bottom
    /// and the header plus rows filling the rest, with a loading bar drawn on top.
    /// </summary>
    private Grid CreateHistoryList()
    {
        var listGrid = new Grid();
        listGrid.Bind(IsVisibleProperty, new Binding("!IsInvoiceVisible"));

        var paging = new PagingView { Margin = new Thickness(0, 12, 0, 0) };
        // Paging is the first child of the outer dock panel but is docked to the bottom. The last
        // child, historyDock, fills whatever space remains.
        DockPanel.SetDock(paging, Dock.Bottom);
        paging.Bind(DataContextProperty, new Binding("Paging"));

        // The grid has nine columns, and header cells fill columns 0 through 7, so the fixed
        // 88-pixel last column has no header. Any row meant to line up under these headers must
        // use the same column definitions.
        var headerGrid = new Grid { ColumnDefinitions = new ColumnDefinitions("1.35*,70,*,1.15*,1.15*,0.7*,1.1*,*,88") };
        headerGrid.Children.Add(CreateHeaderCell(0, "BillingHeaderDate", null));
        var typeHeader = CreateHeaderCell(1, "BillingHeaderType", HorizontalAlignment.Center);
        // The historyHeaderCell style gives a 10-pixel right margin, and this local value
        // overrides it. That keeps the centred Type label truly centred in its fixed 70-pixel
        // column.
        typeHeader.Margin = new Thickness(0);
        headerGrid.Children.Add(typeHeader);
        headerGrid.Children.Add(CreateHeaderCell(2, "BillingHeaderDescription", null));
        headerGrid.Children.Add(CreateHeaderCell(3, "BillingHeaderAmount", HorizontalAlignment.Right));
        headerGrid.Children.Add(CreateHeaderCell(4, "BillingHeaderBonus", HorizontalAlignment.Right));
        headerGrid.Children.Add(CreateHeaderCell(5, "BillingHeaderDiscount", HorizontalAlignment.Right));
        headerGrid.Children.Add(CreateHeaderCell(6, "BillingHeaderTotal", HorizontalAlignment.Right));
        headerGrid.Children.Add(CreateHeaderCell(7, "BillingHeaderBalance", HorizontalAlignment.Right));

        var header = new Border
        {
            BorderThickness = new Thickness(0, 0, 0, 1),
            Padding = new Thickness(4, 0, 4, 8),
            Margin = new Thickness(0, 0, 0, 2),
            Child = headerGrid
        };
        DockPanel.SetDock(header, Dock.Top);
        header.Bind(Border.BorderBrushProperty, Resource("BorderMainColorBrush"));
        // The double negation turns the count into a visibility flag. A count of 0 gives false and
        // hides the header, while a count of 5 gives true and shows it.
        header.Bind(IsVisibleProperty, new Binding("!!BillingHistories.Count"));

        var emptyIcon = new Image { Width = 48, Height = 48, Opacity = 0.5 };
        emptyIcon.Bind(Image.SourceProperty, Resource("IconList"));
        var emptyText = new TextBlock { Opacity = 0.6, HorizontalAlignment = HorizontalAlignment.Center };
        emptyText.Bind(TextBlock.TextProperty, Localized("BillingHistoryEmpty"));
        var emptyState = new StackPanel
        {
            Spacing = 6,
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            Children = { emptyIcon, emptyText }
        };
        // This is the single negation, the mirror of the header and scroll bindings. A count of 0
        // shows the empty-state message, and any nonzero count hides it. As a result, exactly one
        // of the empty state and the scrolling list is visible at a time.
        emptyState.Bind(IsVisibleProperty, new Binding("!BillingHistories.Count"));

        // Each BillingHistoryDto item is turned into a row by BuildBillingHistoryRow. Horizontal
        // scrolling is disabled below, so rows are measured to the viewport width and their star
        // columns can share it.
        var historyItems = new ItemsControl
        {
            ItemTemplate = new FuncDataTemplate<BillingHistoryDto>(BuildBillingHistoryRow)
        };
        historyItems.Bind(ItemsControl.ItemsSourceProperty, new Binding("BillingHistories"));
        var historyScroll = new ScrollViewer
        {
            HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
            Content = historyItems
        };
        historyScroll.Bind(IsVisibleProperty, new Binding("!!BillingHistories.Count"));

        // The header is docked to the top. The panel after it fills the remaining height and
        // overlays the empty state and the scroll viewer, of which the count bindings make only
        // one visible.
        var historyDock = new DockPanel
        {
            Children =
            {
                header,
                new Panel { Children = { emptyState, historyScroll } }
            }
        };

        listGrid.Children.Add(new DockPanel { Children = { paging, historyDock } });

        // The negative margins cancel the content border's 16-pixel padding, so the bar runs edge
        // to edge along the card's top and is clipped by its rounded corners. Because the bar is
        // not hit-testable, it never blocks clicks on the list it covers.
        var progress = new ProgressBar
        {
            Height = 2,
            MinHeight = 2,
            MinWidth = 0,
            Margin = new Thickness(-16, -16, -16, 0),
            VerticalAlignment = VerticalAlignment.Top,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            IsIndeterminate = true,
            IsHitTestVisible = false
        };
        progress.Bind(IsVisibleProperty, new Binding("IsLoading"));
        // Added after the dock panel so that it draws above the list while IsLoading is true.
        listGrid.Children.Add(progress);

        return listGrid;
    }

    /// <summary>
    /// Builds the invoice side of the shared content cell. A toolbar row with Back and Download
    /// sits above a host panel where the web view and a loading state overlay each other.
    /// </summary>
    private Grid CreateInvoicePreview(NameScope nameScope)
    {
        var invoiceGrid = new Grid();
        // This is the opposite flag of the summary strip and the history list, so switching
        // IsInvoiceVisible swaps the whole card between list and invoice.
        invoiceGrid.Bind(IsVisibleProperty, new Binding("IsInvoiceVisible"));

        var backButton = new Button
        {
            Height = 32,
            Width = 120,
            HorizontalAlignment = HorizontalAlignment.Left,
            Padding = new Thickness(0)
        };
        Grid.SetColumn(backButton, 0);
        backButton.Classes.Add("primary");
        backButton.Bind(ContentControl.ContentProperty, Localized("Back"));
        backButton.Bind(Button.CommandProperty, new Binding("CloseInvoiceCommand"));

        var downloadButton = new Button { Height = 32, Width = 120 };
        Grid.SetColumn(downloadButton, 1);
        downloadButton.Classes.Add("primary");
        downloadButton.Bind(ContentControl.ContentProperty, Localized("DownloadInvoice"));
        downloadButton.Bind(Button.CommandProperty, new Binding("DownloadInvoiceCommand"));
        // The download command receives SelectedInvoice as its parameter. It is disabled while
        // IsLoading is true, just like the refresh button.
        downloadButton.Bind(Button.CommandParameterProperty, new Binding("SelectedInvoice"));
        downloadButton.Bind(IsEnabledProperty, new Binding("!IsLoading"));

        // With a star column followed by an Auto column, Back sits at the left edge and Download
        // is pushed to the right edge.
        var invoiceToolbar = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            Margin = new Thickness(0, 0, 0, 16),
            Children = { backButton, downloadButton }
        };
        Grid.SetRow(invoiceToolbar, 0);

        var webView = new NativeWebView { Name = "InvoiceWebViewHost" };
        // The web view is registered in the scope the caller created, so it can be looked up by
        // this name once InitializeComponent completes the scope.
        nameScope.Register("InvoiceWebViewHost", webView);
        webView.Bind(IsVisibleProperty, new Binding("IsInvoiceLoaded"));

        // The mode is left at the enum's zero value. Activity and colour come from the bindings
        // below.
        var indicator = new LoadingIndicator
        {
            Mode = default(LoadingIndicatorMode),
            Width = 80,
            Height = 80,
            Thickness = 4,
            HorizontalAlignment = HorizontalAlignment.Center
        };
        indicator.Bind(LoadingIndicator.IsActiveProperty, new Binding("IsInvoiceLoading"));
        indicator.Bind(TemplatedControl.ForegroundProperty, Resource("MainColorBrush"));

        var loadingText = new TextBlock { Opacity = 0.6, HorizontalAlignment = HorizontalAlignment.Center };
        loadingText.Bind(TextBlock.TextProperty, Localized("LoadingInvoice"));

        var loadingState = new StackPanel
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            Spacing = 12,
            Children = { indicator, loadingText }
        };
        // The web view and the loading state have separate flags, IsInvoiceLoaded and
        // IsInvoiceLoading. Both can be hidden at the same time, which leaves the host panel
        // empty.
        loadingState.Bind(IsVisibleProperty, new Binding("IsInvoiceLoading"));

        var invoiceHost = new Panel { Children = { webView, loadingState } };
        Grid.SetRow(invoiceHost, 1);

        var invoiceBorder = new Border
        {
            CornerRadius = new CornerRadius(10),
            ClipToBounds = true,
            Child = new Grid
            {
                RowDefinitions = new RowDefinitions("Auto,*"),
                Children = { invoiceToolbar, invoiceHost }
            }
        };
        invoiceBorder.Bind(Border.BackgroundProperty, Resource("BackgroundPopupColorBrush"));
        invoiceGrid.Children.Add(invoiceBorder);

        return invoiceGrid;
    }

    /// <summary>
    /// Wraps a localized label and a value control in a horizontal card and places it in the given
    /// column of the summary grid. That grid's columns are Auto, Auto, Auto, star and Auto, so
    /// cards go in columns 0 to 2 and the star column pushes the toolbar in column 4 to the right
    /// edge.
    /// </summary>
    private static Border CreateStatCard(int column, string labelKey, Control value)
    {
        var label = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
        label.Classes.Add("statLabel");
        label.Bind(TextBlock.TextProperty, Localized(labelKey));

        var card = new Border
        {
            Margin = new Thickness(0, 0, 10, 10),
            Child = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Children = { label, value }
            }
        };
        card.Classes.Add("billingStatCard");
        Grid.SetColumn(card, column);
        return card;
    }

    /// <summary>
    /// Pairs a bound amount with a currency icon. The icon key lets spent and bonus totals use
    /// different icons.
    /// </summary>
    private static StackPanel CreateAmountValue(string path, string iconKey)
    {
        var value = new TextBlock();
        value.Classes.Add("statValue");
        // N2 gives two decimals with group separators. For example, 1234.5 shows as "1,234.50"
        // under a culture that groups with commas.
        value.Bind(TextBlock.TextProperty, new Binding(path) { StringFormat = "{0:N2}" });

        var icon = new Image
        {
            Width = 14,
            Height = 14,
            Margin = new Thickness(5, 0, 0, 0),
            VerticalAlignment = VerticalAlignment.Center
        };
        icon.Bind(Image.SourceProperty, Resource(iconKey));

        return new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Margin = new Thickness(30, 0, 0, 0),
            Children = { value, icon }
        };
    }

    /// <summary>
    /// Builds one half of the ascending/descending pair. Each toggle holds two stacked icons whose
    /// visibility paths are opposite, so exactly one icon shows. For the ascending toggle with
    /// IsSortAscending set to true, the toggle is checked and shows the white up arrow on the
    /// main-colour checked background. The descending toggle is then unchecked and shows the plain
    /// down arrow.
    /// </summary>
    private static ToggleButton CreateSortToggle(string cornerClass, string isCheckedPath, string tipKey,
        string iconKey, string iconVisiblePath, string checkedIconKey, string checkedIconVisiblePath)
    {
        var icon = new Image { Width = 13 };
        icon.Bind(Image.SourceProperty, Resource(iconKey));
        icon.Bind(IsVisibleProperty, new Binding(iconVisiblePath));

        var checkedIcon = new Image { Width = 13 };
        checkedIcon.Bind(Image.SourceProperty, Resource(checkedIconKey));
        checkedIcon.Bind(IsVisibleProperty, new Binding(checkedIconVisiblePath));

        var toggle = new ToggleButton
        {
            Width = 35,
            Height = 35,
            Content = new Panel { Children = { icon, checkedIcon } }
        };
        toggle.Classes.Add("sortToggle");
        toggle.Classes.Add(cornerClass);
        // The ascending toggle binds to IsSortAscending and the descending toggle to its negation,
        // so at most one toggle appears checked at a time.
        toggle.Bind(ToggleButton.IsCheckedProperty, new Binding(isCheckedPath));
        toggle.Bind(ToolTip.TipProperty, Localized(tipKey));
        return toggle;
    }

    /// <summary>
    /// A null alignment leaves HorizontalAlignment unset, so the control's default applies. The
    /// Date and Description headers use this.
    /// </summary>
    private static TextBlock CreateHeaderCell(int column, string key, HorizontalAlignment? alignment)
    {
        var cell = new TextBlock();
        Grid.SetColumn(cell, column);
        cell.Bind(TextBlock.TextProperty, Localized(key));
        cell.Classes.Add("historyHeaderCell");
        if (alignment.HasValue)
        {
            cell.HorizontalAlignment = alignment.Value;
        }
        return cell;
    }

    /// <summary>
    /// These are class-selector styles added to this control's own Styles, so they reach every
    /// matching descendant, including row content built by templates. Later entries take precedence
    /// over earlier ones for the same property.
    /// </summary>
    private void AddStyles()
    {
        Styles.Add(new Style(x => x.OfType<TextBlock>().Class("historyHeaderCell"))
        {
            Setters =
            {
                new Setter(TextBlock.FontSizeProperty, 12d),
                new Setter(TextBlock.FontWeightProperty, FontWeight.SemiBold),
                new Setter(Visual.OpacityProperty, 0.72),
                new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center),
                new Setter(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis),
                new Setter(Layoutable.MarginProperty, new Thickness(0, 0, 10, 0))
            }
        });

        Styles.Add(new Style(x => x.OfType<Border>().Class("billingStatCard"))
        {
            Setters =
            {
                new Setter(Border.BackgroundProperty, Resource("BackgroundPopupColorBrush")),
                new Setter(Border.CornerRadiusProperty, new CornerRadius(10)),
                new Setter(Decorator.PaddingProperty, new Thickness(14, 10, 14, 10)),
                new Setter(Border.BoxShadowProperty, BoxShadows.Parse("0 1 6 0 #33000000")),
                new Setter(Layoutable.MinHeightProperty, 48d)
            }
        });

        Styles.Add(new Style(x => x.OfType<TextBlock>().Class("statLabel"))
        {
            Setters =
            {
                new Setter(TextBlock.FontSizeProperty, 12d),
                new Setter(Visual.OpacityProperty, 0.62),
                new Setter(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis)
            }
        });

        Styles.Add(new Style(x => x.OfType<TextBlock>().Class("statValue"))
        {
            Setters =
            {
                new Setter(TextBlock.FontSizeProperty, 16d),
                new Setter(TextBlock.FontWeightProperty, FontWeight.SemiBold),
                new Setter(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis),
                new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center)
            }
        });

        // Replaces the toggle template with BuildSortToggleTemplate. Background, border brush and
        // thickness here are only starting values that the corner and :checked styles below
        // refine.
        Styles.Add(new Style(x => x.OfType<ToggleButton>().Class("sortToggle"))
        {
            Setters =
            {
                new Setter(TemplatedControl.TemplateProperty, new FuncControlTemplate<ToggleButton>(BuildSortToggleTemplate)),
                new Setter(TemplatedControl.BackgroundProperty, Brushes.Transparent),
                new Setter(TemplatedControl.BorderBrushProperty, Resource("BorderControlColorBrush")),
                new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1))
            }
        });

        Styles.Add(new Style(x => x.OfType<ToggleButton>().Class("sortToggleLeft"))
        {
            Setters =
            {
                new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(5, 0, 0, 5))
            }
        });

        // The zero left border stops the two joined toggles from drawing a doubled 1-pixel seam,
        // because the left toggle already supplies that edge.
        Styles.Add(new Style(x => x.OfType<ToggleButton>().Class("sortToggleRight"))
        {
            Setters =
            {
                new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(0, 5, 5, 0)),
                new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0, 1, 1, 1))
            }
        });

        // A checked toggle fills with the main colour, which is why the white icon variant is the
        // one made visible in that state.
        Styles.Add(new Style(x => x.OfType<ToggleButton>().Class("sortToggle").Class(":checked"))
        {
            Setters =
            {
                new Setter(TemplatedControl.BackgroundProperty, Resource("MainColorBrush"))
            }
        });

        Styles.Add(new Style(x => x.OfType<Button>().Class("refreshCircle"))
        {
            Setters =
            {
                new Setter(Layoutable.WidthProperty, 35d),
                new Setter(Layoutable.HeightProperty, 35d),
                new Setter(TemplatedControl.PaddingProperty, new Thickness(0)),
                new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(18)),
                new Setter(TemplatedControl.BackgroundProperty, Resource("BackgroundContentColorBrush")),
                new Setter(TemplatedControl.BorderBrushProperty, Resource("BorderControlColorBrush")),
                new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1))
            }
        });

        Styles.Add(new Style(x => x.OfType<Button>().Class("refreshCircle").Class(":pointerover"))
        {
            Setters =
            {
                new Setter(TemplatedControl.BackgroundProperty, Resource("MainBrush10")),
                new Setter(TemplatedControl.BorderBrushProperty, Resource("MainBrush20"))
            }
        });

        Styles.Add(new Style(x => x.OfType<TextBlock>().Class("detailsLabel"))
        {
            Setters =
            {
                new Setter(Visual.OpacityProperty, 0.7)
            }
        });

        // Copy buttons start fully transparent. The following descendant style brings them back to
        // full opacity only while the pointer is over their enclosing billingRow border.
        Styles.Add(new Style(x => x.OfType<Button>().Class("copyOnHover"))
        {
            Setters =
            {
                new Setter(Visual.OpacityProperty, 0d),
                new Setter(TemplatedControl.PaddingProperty, new Thickness(4, 0, 4, 0)),
                new Setter(InputElement.CursorProperty, new Cursor(StandardCursorType.Hand)),
                new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0)),
                new Setter(TemplatedControl.BackgroundProperty, Brushes.Transparent)
            }
        });

        // This selector matches a copyOnHover button anywhere inside a hovered billingRow border.
        // Hovering the row, not just the button, is what reveals the button.
        Styles.Add(new Style(x => x.OfType<Border>().Class("billingRow").Class(":pointerover").Descendant().OfType<Button>().Class("copyOnHover"))
        {
            Setters =
            {
                new Setter(Visual.OpacityProperty, 1d)
            }
        });

        Styles.Add(new Style(x => x.OfType<Border>().Class("billingRow"))
        {
            Setters =
            {
                new Setter(Visual.ClipToBoundsProperty, true),
                new Setter(Border.CornerRadiusProperty, new CornerRadius(4))
            }
        });

        Styles.Add(new Style(x => x.OfType<Border>().Class("billingRow").Class(":pointerover"))
        {
            Setters =
            {
                new Setter(Border.BackgroundProperty, Resource("MainBrush10"))
            }
        });

        Styles.Add(new Style(x => x.OfType<Button>().Class("historyAction"))
        {
            Setters =
            {
                new Setter(Layoutable.MinWidthProperty, 72d),
                new Setter(Layoutable.HeightProperty, 26d),
                new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(4)),
                new Setter(TemplatedControl.FontSizeProperty, 12d),
                new Setter(TemplatedControl.PaddingProperty, new Thickness(10, 0, 10, 0)),
                new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Center),
                new Setter(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center),
                new Setter(TemplatedControl.BackgroundProperty, Resource("MainColorBrush")),
                new Setter(TemplatedControl.ForegroundProperty, Brushes.White),
                new Setter(InputElement.CursorProperty, new Cursor(StandardCursorType.Hand))
            }
        });

        // The selector reaches into the button's template to the ContentPresenter. On hover, it
        // resets the presenter's background to the main colour and its text to white, replacing
        // whatever the theme's pointer-over setters put there. The only visible hover change is
        // the drop to 0.85 opacity.
        Styles.Add(new Style(x => x.OfType<Button>().Class("historyAction").Class(":pointerover").Template().OfType<ContentPresenter>())
        {
            Setters =
            {
                new Setter(ContentPresenter.BackgroundProperty, Resource("MainColorBrush")),
                new Setter(ContentPresenter.ForegroundProperty, Brushes.White),
                new Setter(Visual.OpacityProperty, 0.85)
            }
        });
    }

    /// <summary>
    /// Binds to the indexer of the shared localization service with the key as the index. For
    /// example, "Back" becomes the path "[Back]" on LocalizationService.Instance.
    /// </summary>
    private static Binding Localized(string key) => new Binding($"[{key}]") { Source = LocalizationService.Instance };

    /// <summary>
    /// A dynamic resource is looked up by key in the resource tree and follows later changes to
    /// that resource, such as a theme swap. That holds both for direct bindings and inside the
    /// style setters above.
    /// </summary>
    private static DynamicResourceExtension Resource(string key) => new DynamicResourceExtension(key);
}
