/*
 * Builds the whole HistoryRechargeView visual tree in code. InitializeComponent registers three
 * converter resources and the view's styles, then stacks three panels inside one rounded, shadowed
 * card: the transaction history, the VAT invoice request form and the invoice viewer. Each panel
 * binds IsVisible to its own DataContext flag (IsHistoryVisible, IsVatRequestVisible,
 * IsInvoiceVisible), so the view model decides what shows and this layout never switches panels
 * itself. Data bindings resolve against the inherited DataContext. Text comes through
 * LocalizationService.Instance, and brushes and icons come from resource lookups that update when
 * the resource changes. The invoice web view is registered in the view's name scope as
 * InvoiceWebViewHost so it can be looked up by name.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Styling;
using Avalonia.Threading;
using SollaTro.App.Converters;
using SollaTro.App.Services.Localization;
using SollaTro.App.Views.Common;

namespace SollaTro.App.Views.Main.Recharge;

public partial class HistoryRechargeView : UserControl
{

    /// <summary>
    /// The name scope has to receive every registration, "Root" here and "InvoiceWebViewHost"
    /// inside CreateInvoicePanel, before Complete is called, because a completed NameScope refuses
    /// further registrations. That is why the scope is passed down while Content is built and
    /// completed only at the end, after it is attached to this control.
    /// </summary>
    private void InitializeComponent()
    {
        var nameScope = new NameScope();
        Name = "Root";
        nameScope.Register("Root", this);

        Resources.Add("TransactionStatusToBrushConverter", CreateTransactionStatusToBrushConverter());
        Resources.Add("LocKey", CreateLocKey());
        Resources.Add("PaymentMethodToIconConverter", CreatePaymentMethodToIconConverter());

        AddStyles();

        Content = new Grid
        {
            Margin = new Thickness(2, 10, 2, 1),
            Children =
            {
                CreateBackground(),
                new Border
                {
                    CornerRadius = new CornerRadius(10),
                    Padding = new Thickness(16),
                    ClipToBounds = true,
                    Child = new Grid
                    {
                        Children =
                        {
                            CreateHistoryPanel(),
                            CreateVatRequestPanel(),
                            CreateInvoicePanel(nameScope)
                        }
                    }
                }
            }
        };

        NameScope.SetNameScope(this, nameScope);
        nameScope.Complete();
    }

    /// <summary>
    /// Resolves the localization key as a property path on the LocalizationService singleton
    /// instead of the DataContext. For example, Localized("Refresh") reads the Refresh member of
    /// LocalizationService.Instance and re-reads it whenever the service raises a change for that
    /// path.
    /// </summary>
    private static Binding Localized(string key) => new(key) { Source = LocalizationService.Instance };

    /// <summary>
    /// GetResourceObservable looks the key up from the control's place in the logical tree and
    /// pushes a new value whenever that resource changes, such as on a theme switch. Images and
    /// brushes bound this way follow the active theme without markup.
    /// </summary>
    private static void BindResource(Control control, AvaloniaProperty property, string key) =>
        control.Bind(property, control.GetResourceObservable(key));

    /// <summary>
    /// In Avalonia, when several styles in the same collection set one property, the later style
    /// wins. That is why each :checked, :pointerover, side-specific or variant style is added after
    /// the base style it refines.
    /// </summary>
    private void AddStyles()
    {
        // Header cells are dimmed to 0.72, semi-bold and ellipsized when their column is too
        // narrow. They keep a 10px right gap so adjacent labels never touch. CreateHeaderCell
        // applies this style through the historyHeaderCell class.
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

        // Gives both sort toggles a replacement template, a transparent fill and a 1px border. The
        // border brush is a dynamic resource, so it tracks theme changes.
        Styles.Add(new Style(x => x.OfType<ToggleButton>().Class("sortToggle"))
        {
            Setters =
            {
                new Setter(TemplatedControl.TemplateProperty, CreateSortToggleTemplate()),
                new Setter(TemplatedControl.BackgroundProperty, Brushes.Transparent),
                new Setter(TemplatedControl.BorderBrushProperty, new DynamicResourceExtension("BorderControlColorBrush")),
                new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1))
            }
        });

        // The two sort toggles sit edge to edge (Spacing 0 in CreateHistoryPanel), so the left one
        // rounds only its outer left corners.
        Styles.Add(new Style(x => x.OfType<ToggleButton>().Class("sortToggleLeft"))
        {
            Setters =
            {
                new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(5, 0, 0, 5))
            }
        });

        // The right toggle rounds its outer corners and drops its left border edge. Without that,
        // the left toggle's right edge and this one's left edge would draw a doubled 2px seam
        // between them.
        Styles.Add(new Style(x => x.OfType<ToggleButton>().Class("sortToggleRight"))
        {
            Setters =
            {
                new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(0, 5, 5, 0)),
                new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0, 1, 1, 1))
            }
        });

        // The :checked toggle, meaning the active sort direction, is filled with the main colour.
        // This style comes after the base sortToggle style so its Background replaces the
        // transparent one.
        Styles.Add(new Style(x => x.OfType<ToggleButton>().Class("sortToggle").Class(":checked"))
        {
            Setters =
            {
                new Setter(TemplatedControl.BackgroundProperty, new DynamicResourceExtension("MainColorBrush"))
            }
        });

        // A 35x35 button with CornerRadius 18, just over half of 35, renders the refresh button as
        // a circle.
        Styles.Add(new Style(x => x.OfType<Button>().Class("refreshCircle"))
        {
            Setters =
            {
                new Setter(Layoutable.WidthProperty, 35d),
                new Setter(Layoutable.HeightProperty, 35d),
                new Setter(TemplatedControl.PaddingProperty, new Thickness(0)),
                new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(18)),
                new Setter(TemplatedControl.BackgroundProperty, new DynamicResourceExtension("BackgroundContentColorBrush")),
                new Setter(TemplatedControl.BorderBrushProperty, new DynamicResourceExtension("BorderControlColorBrush")),
                new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1))
            }
        });

        Styles.Add(new Style(x => x.OfType<Button>().Class("refreshCircle").Class(":pointerover"))
        {
            Setters =
            {
                new Setter(TemplatedControl.BackgroundProperty, new DynamicResourceExtension("MainBrush10")),
                new Setter(TemplatedControl.BorderBrushProperty, new DynamicResourceExtension("MainBrush20"))
            }
        });

        // Copy buttons start at opacity 0 rather than being hidden, so they keep their layout
        // space and the row content does not shift when they appear.
        Styles.Add(new Style(x => x.OfType<Button>().Class("copyId"))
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

        // Reveals copyId buttons only while the pointer is over the historyRow border that
        // contains them. The descendant selector reaches any depth inside the row.
        Styles.Add(new Style(x => x.OfType<Border>().Class("historyRow").Class(":pointerover").Descendant().OfType<Button>().Class("copyId"))
        {
            Setters =
            {
                new Setter(Visual.OpacityProperty, 1d)
            }
        });

        // Rows clip to their own 4px rounded corners, so the hover background below does not show
        // square corners.
        Styles.Add(new Style(x => x.OfType<Border>().Class("historyRow"))
        {
            Setters =
            {
                new Setter(Visual.ClipToBoundsProperty, true),
                new Setter(Border.CornerRadiusProperty, new CornerRadius(4))
            }
        });

        Styles.Add(new Style(x => x.OfType<Border>().Class("historyRow").Class(":pointerover"))
        {
            Setters =
            {
                new Setter(Border.BackgroundProperty, new DynamicResourceExtension("MainBrush10"))
            }
        });

        // Action buttons are at least 96px wide and 26px tall and stretch across their column with
        // centred content. The filled, outline and warning styles that follow only change colours.
        Styles.Add(new Style(x => x.OfType<Button>().Class("historyAction"))
        {
            Setters =
            {
                new Setter(Layoutable.MinWidthProperty, 96d),
                new Setter(Layoutable.HeightProperty, 26d),
                new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(4)),
                new Setter(TemplatedControl.FontSizeProperty, 12d),
                new Setter(TemplatedControl.PaddingProperty, new Thickness(8, 0, 8, 0)),
                new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch),
                new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Center),
                new Setter(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center)
            }
        });

        Styles.Add(new Style(x => x.OfType<Button>().Class("historyAction").Class("filled"))
        {
            Setters =
            {
                new Setter(TemplatedControl.BackgroundProperty, new DynamicResourceExtension("MainColorBrush")),
                new Setter(TemplatedControl.ForegroundProperty, Brushes.White)
            }
        });

        // Targets the ContentPresenter inside the button template, where the hover value applies,
        // rather than the Button. On hover the button keeps the main colour and white text and
        // only dims to 0.85.
        Styles.Add(new Style(x => x.OfType<Button>().Class("historyAction").Class("filled").Class(":pointerover").Template().OfType<ContentPresenter>())
        {
            Setters =
            {
                new Setter(ContentPresenter.BackgroundProperty, new DynamicResourceExtension("MainColorBrush")),
                new Setter(ContentPresenter.ForegroundProperty, Brushes.White),
                new Setter(Visual.OpacityProperty, 0.85)
            }
        });

        // Disabled filled buttons keep their colours and fade to 0.6 opacity, so they stay
        // recognisable but look inactive.
        Styles.Add(new Style(x => x.OfType<Button>().Class("historyAction").Class("filled").Class(":disabled").Template().OfType<ContentPresenter>())
        {
            Setters =
            {
                new Setter(ContentPresenter.BackgroundProperty, new DynamicResourceExtension("MainColorBrush")),
                new Setter(ContentPresenter.ForegroundProperty, Brushes.White),
                new Setter(Visual.OpacityProperty, 0.6)
            }
        });

        Styles.Add(new Style(x => x.OfType<Button>().Class("historyAction").Class("outline"))
        {
            Setters =
            {
                new Setter(TemplatedControl.BackgroundProperty, Brushes.Transparent),
                new Setter(TemplatedControl.BorderBrushProperty, new DynamicResourceExtension("ButtonOutlineBorderColorBrush")),
                new Setter(TemplatedControl.ForegroundProperty, new DynamicResourceExtension("ButtonOutlineBorderColorBrush")),
                new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1))
            }
        });

        Styles.Add(new Style(x => x.OfType<Button>().Class("historyAction").Class("warning"))
        {
            Setters =
            {
                new Setter(TemplatedControl.BackgroundProperty, new DynamicResourceExtension("OrangeBrush")),
                new Setter(TemplatedControl.ForegroundProperty, Brushes.White)
            }
        });
    }

    /// <summary>
    /// The shadowed card is a separate sibling underneath the clipped content border in the outer
    /// grid, so the content border's ClipToBounds does not apply to this layer or its box shadow.
    /// </summary>
    private static Border CreateBackground()
    {
        var background = new Border
        {
            CornerRadius = new CornerRadius(10),
            BoxShadow = BoxShadows.Parse("0 1 3 0 #33000000")
        };
        BindResource(background, Border.BackgroundProperty, "BackgroundPopupColorBrush");
        return background;
    }

    /// <summary>
    /// Builds the history panel: a right-aligned toolbar, a column header, the transaction list or
    /// an empty-state message, paging at the bottom, and a thin loading bar laid over the top edge.
    /// </summary>
    private Grid CreateHistoryPanel()
    {
        var refreshIcon = new Image { Width = 13 };
        BindResource(refreshIcon, Image.SourceProperty, "IconRefresh");
        var refreshButton = new Button { Classes = { "refreshCircle" }, Content = refreshIcon };
        refreshButton.Bind(Button.CommandProperty, new Binding("RefreshCommand"));
        // "!IsLoading" disables refresh while a load is running, so a second refresh cannot start
        // on top of one in progress.
        refreshButton.Bind(InputElement.IsEnabledProperty, new Binding("!IsLoading"));
        refreshButton.Bind(ToolTip.TipProperty, Localized("Refresh"));

        // Each filter item is shown by its DisplayName. SelectedItem binds two-way by default, so
        // choosing an entry writes it back to SelectedStatusFilter.
        var filterBox = new ComboBox
        {
            DisplayMemberBinding = new Binding("DisplayName"),
            Width = 140,
            Height = 35
        };
        filterBox.Bind(ItemsControl.ItemsSourceProperty, new Binding("StatusFilters"));
        filterBox.Bind(SelectingItemsControl.SelectedItemProperty, new Binding("SelectedStatusFilter"));

        var toolbar = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 10,
            Margin = new Thickness(0, 0, 0, 16),
            HorizontalAlignment = HorizontalAlignment.Right,
            Children =
            {
                refreshButton,
                filterBox,
                new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Spacing = 0,
                    Children =
                    {
                        CreateSortToggle("sortToggleLeft", "IsSortAscending", "IsSortDescending", "SortAscending", "IconArrowUp", "IconArrowUpWhite"),
                        CreateSortToggle("sortToggleRight", "IsSortDescending", "IsSortAscending", "SortDescending", "IconArrowDown", "IconArrowDownWhite")
                    }
                }
            }
        };
        DockPanel.SetDock(toolbar, Dock.Top);

        var paging = new PagingView { Margin = new Thickness(0, 12, 0, 0) };
        DockPanel.SetDock(paging, Dock.Bottom);
        // Paging gets its own DataContext, the Paging object, so the PagingView's bindings resolve
        // against that object and not this view's model.
        paging.Bind(StyledElement.DataContextProperty, new Binding("Paging"));

        var header = CreateHistoryHeader();
        DockPanel.SetDock(header, Dock.Top);

        var emptyIcon = new Image { Width = 48, Height = 48, Opacity = 0.5 };
        BindResource(emptyIcon, Image.SourceProperty, "IconList");
        var emptyText = new TextBlock { Opacity = 0.6, HorizontalAlignment = HorizontalAlignment.Center };
        emptyText.Bind(TextBlock.TextProperty, Localized("NoTransactions"));
        var emptyState = new StackPanel
        {
            Spacing = 6,
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            Children = { emptyIcon, emptyText }
        };
        // The "!" operator converts Count to a boolean and negates it. A Count of 0 gives true
        // (empty state shown), and a Count of 3 gives false.
        emptyState.Bind(Visual.IsVisibleProperty, new Binding("!Transactions.Count"));

        var transactionList = new ListBox
        {
            Classes = { "flatRows" },
            ItemTemplate = CreateHistoryRowTemplate()
        };
        transactionList.Bind(ItemsControl.ItemsSourceProperty, new Binding("Transactions"));
        // "!!" turns Count into a plain boolean: 0 gives false and 3 gives true. The list is
        // therefore the exact opposite of the empty state, and only one of the two is visible.
        transactionList.Bind(Visual.IsVisibleProperty, new Binding("!!Transactions.Count"));

        // The -16 margins on the left, top and right cancel the card border's 16px Padding, so the
        // 2px indeterminate bar runs across the card's full width along its top edge. Hit testing
        // is off so it never swallows clicks on the toolbar beneath it.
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
        progress.Bind(Visual.IsVisibleProperty, new Binding("IsLoading"));

        // The DockPanel and the progress bar share the grid's single cell, so the bar is drawn
        // over the content instead of taking layout space.
        var historyPanel = new Grid
        {
            Children =
            {
                new DockPanel
                {
                    // DockPanel docks children in order: toolbar at the top, paging at the bottom,
                    // then the header at the top below the toolbar. The last child is not docked
                    // and fills the remaining space with either the empty state or the list.
                    Children =
                    {
                        toolbar,
                        paging,
                        header,
                        new Panel { Children = { emptyState, transactionList } }
                    }
                },
                progress
            }
        };
        historyPanel.Bind(Visual.IsVisibleProperty, new Binding("IsHistoryVisible"));
        return historyPanel;
    }

    /// <summary>
    /// Builds one half of the ascending/descending pair. IsChecked follows checkedPath. The plain
    /// icon shows while otherPath is true, and the white icon shows while checkedPath is true. For
    /// example, the ascending toggle with IsSortAscending true and IsSortDescending false is filled
    /// and shows IconArrowUpWhite. If both flags were false, neither icon would show.
    /// </summary>
    private static ToggleButton CreateSortToggle(string sideClass, string checkedPath, string otherPath, string tipKey, string iconKey, string checkedIconKey)
    {
        var icon = new Image { Width = 13 };
        BindResource(icon, Image.SourceProperty, iconKey);
        icon.Bind(Visual.IsVisibleProperty, new Binding(otherPath));

        var checkedIcon = new Image { Width = 13 };
        BindResource(checkedIcon, Image.SourceProperty, checkedIconKey);
        checkedIcon.Bind(Visual.IsVisibleProperty, new Binding(checkedPath));

        var toggle = new ToggleButton
        {
            Classes = { "sortToggle", sideClass },
            Width = 35,
            Height = 35,
            Content = new Panel { Children = { icon, checkedIcon } }
        };
        // ToggleButton.IsChecked binds two-way by default, so clicking the toggle writes its new
        // state straight back to the flag named by checkedPath.
        toggle.Bind(ToggleButton.IsCheckedProperty, new Binding(checkedPath));
        toggle.Bind(ToolTip.TipProperty, Localized(tipKey));
        return toggle;
    }

    /// <summary>
    /// The header has eight columns: four fixed pixels are summed first (32 for the method icon,
    /// 108 unlabelled at the end), and the remaining width is split by star weights totalling 6.6.
    /// For example, with a grid 800px wide, 660px is left, so TransactionId gets 660×1.35/6.6 =
    /// 135px and Time gets 140px. Column 2 holds an empty panel that carries only a tooltip.
    /// </summary>
    private static Border CreateHistoryHeader()
    {
        var methodHeader = new Panel();
        Grid.SetColumn(methodHeader, 2);
        methodHeader.Bind(ToolTip.TipProperty, Localized("PaymentMethod"));

        var header = new Border
        {
            BorderThickness = new Thickness(0, 0, 0, 1),
            Padding = new Thickness(4, 0, 4, 8),
            Margin = new Thickness(0, 0, 0, 2),
            Child = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("1.35*,1.15*,32,0.7*,0.95*,1.05*,1.4*,108"),
                Children =
                {
                    CreateHeaderCell(0, "TransactionId"),
                    CreateHeaderCell(1, "Status"),
                    methodHeader,
                    CreateHeaderCell(3, "Amount", alignRight: true),
                    CreateHeaderCell(4, "Bonus", alignRight: true),
                    CreateHeaderCell(5, "Total", alignRight: true),
                    CreateHeaderCell(6, "Time")
                }
            }
        };
        BindResource(header, Border.BorderBrushProperty, "BorderMainColorBrush");
        // Uses the same "!!Transactions.Count" test as the list, so the header hides together with
        // an empty list.
        header.Bind(Visual.IsVisibleProperty, new Binding("!!Transactions.Count"));
        return header;
    }

    private static TextBlock CreateHeaderCell(int column, string textKey, bool alignRight = false)
    {
        var cell = new TextBlock { Classes = { "historyHeaderCell" } };
        Grid.SetColumn(cell, column);
        cell.Bind(TextBlock.TextProperty, Localized(textKey));
        // Amount, Bonus and Total pass alignRight, so their labels sit flush right in those
        // columns.
        if (alignRight)
            cell.HorizontalAlignment = HorizontalAlignment.Right;
        return cell;
    }

    /// <summary>
    /// Builds the VAT request panel as a two-row grid: the back link in row 0 and a scrolling form,
    /// capped at 460px and centred, in row 1. Every TextBox binds two-way by default to a member of
    /// SelectedTransaction, so typed values land directly on the selected transaction object.
    /// </summary>
    private static Grid CreateVatRequestPanel()
    {
        var backButton = new Button
        {
            Classes = { "link" },
            HorizontalAlignment = HorizontalAlignment.Left,
            Padding = new Thickness(0),
            Margin = new Thickness(0, 0, 0, 16)
        };
        Grid.SetRow(backButton, 0);
        backButton.Bind(ContentControl.ContentProperty, Localized("Back"));
        backButton.Bind(Button.CommandProperty, new Binding("BackToHistoryCommand"));

        var codeLabel = new TextBlock { Opacity = 0.7 };
        codeLabel.Bind(TextBlock.TextProperty, Localized("VatInvoiceForTransaction"));
        var codeValue = new TextBlock { FontWeight = FontWeight.SemiBold };
        codeValue.Bind(TextBlock.TextProperty, new Binding("SelectedTransaction.TransactionCode"));

        var createdAt = new TextBlock
        {
            Opacity = 0.6,
            FontSize = 12,
            HorizontalAlignment = HorizontalAlignment.Center
        };
        // Combining CreatedAt with the localized CurrentLanguage value makes the converter run
        // again when either changes, so the date text is rebuilt after a language switch as well
        // as when the transaction changes.
        createdAt.Bind(TextBlock.TextProperty, new MultiBinding
        {
            Converter = DatetimeToReadFormatConverter.Instance,
            Bindings =
            {
                new Binding("SelectedTransaction.CreatedAt"),
                Localized("CurrentLanguage")
            }
        });

        var summary = new StackPanel
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            Spacing = 2,
            Children =
            {
                new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Spacing = 6,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Children = { codeLabel, codeValue }
                },
                createdAt
            }
        };

        var requestedText = new TextBlock
        {
            TextWrapping = TextWrapping.Wrap,
            TextAlignment = TextAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center
        };
        BindResource(requestedText, TextBlock.ForegroundProperty, "MainColorBrush");
        requestedText.Bind(TextBlock.TextProperty, Localized("VatInvoiceAlreadyRequested"));

        var requestedNotice = new Border
        {
            CornerRadius = new CornerRadius(8),
            Padding = new Thickness(12),
            Child = requestedText
        };
        BindResource(requestedNotice, Border.BackgroundProperty, "MainColor10Brush");
        // The "already requested" notice and the form's IsEnabled (below) both test
        // VatRequestedAt. When it is null, the notice is hidden and the form is editable. When it
        // has a value, the notice shows and the whole form is disabled.
        requestedNotice.Bind(Visual.IsVisibleProperty, new Binding("SelectedTransaction.VatRequestedAt") { Converter = ObjectConverters.IsNotNull });

        // Both radio buttons share GroupName "VatCustomerType", so checking one unchecks the
        // other. Through their two-way IsChecked bindings, that writes true to one customer flag
        // and false to the other.
        var personalOption = new RadioButton { GroupName = "VatCustomerType" };
        personalOption.Bind(ContentControl.ContentProperty, Localized("Individual"));
        personalOption.Bind(ToggleButton.IsCheckedProperty, new Binding("IsPersonalCustomer"));

        var companyOption = new RadioButton { GroupName = "VatCustomerType" };
        companyOption.Bind(ContentControl.ContentProperty, Localized("Company"));
        companyOption.Bind(ToggleButton.IsCheckedProperty, new Binding("IsCompanyCustomer"));

        var emailField = new StackPanel { Spacing = 6 };
        // The email field sits outside both type-specific groups, so it is shown for individuals
        // and companies alike.
        AddField(emailField, "Email", "SelectedTransaction.VatEmail", "EmailPlaceholder");

        var personalFields = new StackPanel { Spacing = 6 };
        personalFields.Bind(Visual.IsVisibleProperty, new Binding("IsPersonalCustomer"));
        // The personal and company groups bind the same three paths (VatName, VatTaxCode,
        // VatAddress). Switching customer type therefore keeps what was typed, and only the labels
        // and placeholders change. For example, a tax code entered as "IdentityNumber" reappears
        // under "TaxCode".
        AddField(personalFields, "FullName", "SelectedTransaction.VatName", "FullNamePlaceholder");
        AddField(personalFields, "IdentityNumber", "SelectedTransaction.VatTaxCode", "IdentityNumberPlaceholder");
        AddField(personalFields, "Address", "SelectedTransaction.VatAddress", "AddressPlaceholder");

        var companyFields = new StackPanel { Spacing = 6 };
        companyFields.Bind(Visual.IsVisibleProperty, new Binding("IsCompanyCustomer"));
        AddField(companyFields, "CompanyName", "SelectedTransaction.VatName", "CompanyNamePlaceholder");
        AddField(companyFields, "TaxCode", "SelectedTransaction.VatTaxCode", "TaxCodePlaceholder");
        AddField(companyFields, "CompanyAddress", "SelectedTransaction.VatAddress", "CompanyAddressPlaceholder");

        var noteLabel = new TextBlock();
        noteLabel.Bind(TextBlock.TextProperty, Localized("Note"));
        // AcceptsReturn lets Enter insert line breaks in the note. The fixed 60px height with
        // wrapping keeps long notes inside the box.
        var noteBox = new TextBox
        {
            AcceptsReturn = true,
            Height = 60,
            TextWrapping = TextWrapping.Wrap
        };
        noteBox.Bind(TextBox.TextProperty, new Binding("SelectedTransaction.VatNote"));
        noteBox.Bind(TextBox.PlaceholderTextProperty, Localized("NotePlaceholder"));

        var submitButton = new Button
        {
            Classes = { "primary" },
            HorizontalAlignment = HorizontalAlignment.Center,
            Width = 160
        };
        submitButton.Bind(ContentControl.ContentProperty, Localized("SubmitVatRequest"));
        submitButton.Bind(Button.CommandProperty, new Binding("SubmitVatRequestCommand"));

        var form = new StackPanel
        {
            Spacing = 12,
            Children =
            {
                new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Spacing = 16,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Children = { personalOption, companyOption }
                },
                emailField,
                personalFields,
                companyFields,
                new StackPanel { Spacing = 6, Children = { noteLabel, noteBox } },
                submitButton
            }
        };
        // Disabling the container disables every field, radio button and the submit button
        // together once a request has a VatRequestedAt value.
        form.Bind(InputElement.IsEnabledProperty, new Binding("SelectedTransaction.VatRequestedAt") { Converter = ObjectConverters.IsNull });

        var scroll = new ScrollViewer
        {
            Content = new StackPanel
            {
                Spacing = 14,
                MaxWidth = 460,
                HorizontalAlignment = HorizontalAlignment.Center,
                Children = { summary, requestedNotice, form }
            }
        };
        Grid.SetRow(scroll, 1);

        var vatPanel = new Grid
        {
            RowDefinitions = new RowDefinitions("Auto,*"),
            Children = { backButton, scroll }
        };
        vatPanel.Bind(Visual.IsVisibleProperty, new Binding("IsVatRequestVisible"));
        return vatPanel;
    }

    /// <summary>
    /// Appends the label first and then its two-way TextBox to the given panel. Callers rely on
    /// this order, because a StackPanel lays out children in the order they are added.
    /// </summary>
    private static void AddField(Panel panel, string labelKey, string valuePath, string placeholderKey)
    {
        var label = new TextBlock();
        label.Bind(TextBlock.TextProperty, Localized(labelKey));

        var box = new TextBox();
        box.Bind(TextBox.TextProperty, new Binding(valuePath));
        box.Bind(TextBox.PlaceholderTextProperty, Localized(placeholderKey));

        panel.Children.Add(label);
        panel.Children.Add(box);
    }

    /// <summary>
    /// Builds the invoice viewer: Back on the left and Download in an Auto-width column on the
    /// right, above a content area that shows either the web view or a "not available" message.
    /// </summary>
    private static Grid CreateInvoicePanel(NameScope nameScope)
    {
        var closeButton = new Button
        {
            Height = 32,
            Width = 120,
            Classes = { "primary" },
            HorizontalAlignment = HorizontalAlignment.Left,
            Padding = new Thickness(0)
        };
        Grid.SetColumn(closeButton, 0);
        closeButton.Bind(ContentControl.ContentProperty, Localized("Back"));
        closeButton.Bind(Button.CommandProperty, new Binding("CloseInvoiceCommand"));

        var downloadButton = new Button
        {
            Height = 32,
            Width = 120,
            Classes = { "primary" }
        };
        Grid.SetColumn(downloadButton, 1);
        downloadButton.Bind(ContentControl.ContentProperty, Localized("DownloadInvoice"));
        downloadButton.Bind(Button.CommandProperty, new Binding("DownloadInvoiceCommand"));
        // The command receives the current InvoiceUrl as its parameter instead of reading it from
        // the model. It is disabled while IsLoading is true.
        downloadButton.Bind(Button.CommandParameterProperty, new Binding("InvoiceUrl"));
        downloadButton.Bind(InputElement.IsEnabledProperty, new Binding("!IsLoading"));

        var toolbar = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            Margin = new Thickness(0, 0, 0, 16),
            Children = { closeButton, downloadButton }
        };
        Grid.SetRow(toolbar, 0);

        var invoiceWebView = new NativeWebView { Name = "InvoiceWebViewHost" };
        // The web view is registered in the view's shared name scope under the same name, so it
        // can be found by name after InitializeComponent. This must happen before the scope is
        // completed.
        nameScope.Register("InvoiceWebViewHost", invoiceWebView);
        invoiceWebView.Bind(Visual.IsVisibleProperty, new Binding("IsInvoiceLoaded"));

        var unavailableText = new TextBlock
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            Opacity = 0.6
        };
        unavailableText.Bind(TextBlock.TextProperty, Localized("InvoiceNotAvailable"));
        // The web view and this message have separate visibility flags, IsInvoiceLoaded and
        // IsInvoiceUnavailable. If both are false, the content area stays empty.
        unavailableText.Bind(Visual.IsVisibleProperty, new Binding("IsInvoiceUnavailable"));

        var invoiceContent = new Panel { Children = { invoiceWebView, unavailableText } };
        Grid.SetRow(invoiceContent, 1);

        var invoicePanel = new Grid
        {
            RowDefinitions = new RowDefinitions("Auto,*"),
            Margin = new Thickness(0),
            Children = { toolbar, invoiceContent }
        };
        invoicePanel.Bind(Visual.IsVisibleProperty, new Binding("IsInvoiceVisible"));
        return invoicePanel;
    }
}
