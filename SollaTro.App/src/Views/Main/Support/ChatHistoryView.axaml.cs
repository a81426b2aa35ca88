/*
 * Builds the support chat history screen in code. A header holds refresh, a date filter toggle
 * that gives way to a clear button and date picker, and scroll-to-top and scroll-to-bottom
 * buttons. Below it sit a 280-wide conversation list and a message thread pane, with a thin
 * loading bar and an image preview overlay stacked over them; the overlay is added last to the
 * same Grid, so it covers everything while PreviewImage is set. Data comes in through bindings on
 * the DataContext and on the localization singleton, and styles registered up front give the
 * controls their look. Scrolling the thread writes a flag back to the view model, and the scroll
 * buttons look the thread viewer up by name, so they depend on the name scope set up at the end of
 * InitializeComponent.
 */
using System;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Interactivity;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Styling;
using SollaTro.App.Services.Localization;
using SollaTro.App.ViewModels.Main.Support;
using SollaTro.Core.Entity.Settings;

namespace SollaTro.App.Views.Main.Support;

public partial class ChatHistoryView : UserControl
{
    /// <summary>
    /// The tree is built in code, so names are registered on a NameScope by hand. SetNameScope and
    /// Complete must run after every Register, or FindControl("MessagesScrollViewer") finds
    /// nothing.
    /// </summary>
    private void InitializeComponent()
    {
        var nameScope = new NameScope();
        Name = "Root";
        nameScope.Register("Root", this);

        Resources = new ResourceDictionary
        {
            ThemeDictionaries =
            {
                [ThemeVariant.Light] = new ResourceDictionary { ["ScrollEndsHoverBrush"] = BuildLightScrollEndsHoverBrush() },
                [ThemeVariant.Dark] = new ResourceDictionary { ["ScrollEndsHoverBrush"] = BuildDarkScrollEndsHoverBrush() }
            }
        };

        AddStyles();

        // Header: refresh, date filter and scroll shortcuts
        var refreshIcon = CreateIcon("IconRefresh", 16);
        refreshIcon.VerticalAlignment = VerticalAlignment.Center;
        var refreshButton = new Button
        {
            Classes = { "headerLabel" },
            Margin = new Thickness(0, 2, 8, 0),
            Content = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 6,
                Children = { refreshIcon, CreateLabel("Refresh") }
            }
        };
        refreshButton.Bind(ToolTip.TipProperty, Localized("Refresh"));
        refreshButton.Bind(Button.CommandProperty, new Binding("RefreshCommand"));

        var calendarIcon = CreateIcon("IconCalendar", 16);
        calendarIcon.VerticalAlignment = VerticalAlignment.Center;
        var dateFilterButton = new ToggleButton
        {
            Classes = { "dateFilter" },
            Margin = new Thickness(0, 2, 0, 0),
            Content = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 6,
                Children = { calendarIcon, CreateLabel("FilterByDate") }
            }
        };
        dateFilterButton.Bind(ToggleButton.IsCheckedProperty, new Binding("IsDateFilterEnabled"));
        dateFilterButton.Bind(ToolTip.TipProperty, Localized("FilterByDate"));
        dateFilterButton.Bind(IsVisibleProperty, new Binding("!IsDateFilterEnabled"));

        var clearDateFilterButton = new Button
        {
            Classes = { "headerIcon" },
            Margin = new Thickness(0, 2, 0, 0),
            Content = CreateIcon("IconCloseRed", 13)
        };
        clearDateFilterButton.Bind(ToolTip.TipProperty, Localized("ClearDateFilter"));
        clearDateFilterButton.Bind(Button.CommandProperty, new Binding("ClearDateFilterCommand"));

        var datePicker = new DatePicker
        {
            Width = 140,
            Height = 25,
            Margin = new Thickness(4, 1, 5, 0),
            BorderThickness = new Thickness(1)
        };
        datePicker.Bind(DatePicker.SelectedDateProperty, new Binding("SelectedDate"));
        datePicker.Bind(TemplatedControl.BorderBrushProperty, new DynamicResourceExtension("BorderControl2ColorBrush"));

        var dateFilterPanel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Children = { clearDateFilterButton, datePicker }
        };
        dateFilterPanel.Bind(IsVisibleProperty, new Binding("IsDateFilterEnabled"));

        var header = new Grid
        {
            Children =
            {
                new StackPanel
                {
                    Margin = new Thickness(15, 5, 15, 5),
                    Orientation = Orientation.Horizontal,
                    VerticalAlignment = VerticalAlignment.Center,
                    Children = { refreshButton, dateFilterButton, dateFilterPanel }
                },
                new StackPanel
                {
                    Margin = new Thickness(5, 0, 10, 0),
                    HorizontalAlignment = HorizontalAlignment.Right,
                    Orientation = Orientation.Horizontal,
                    VerticalAlignment = VerticalAlignment.Center,
                    Children =
                    {
                        CreateScrollEndsButton("ScrollToTop", "IconArrowUp", "ToTop", ScrollToTop_Click),
                        CreateScrollEndsButton("ScrollToBottom", "IconArrowDown", "ToBottom", ScrollToBottom_Click)
                    }
                }
            }
        };

        // Conversation list
        var conversationList = new ListBox
        {
            Classes = { "conversations" },
            ItemTemplate = new FuncDataTemplate<ChatHistoryConversationEntity>((_, _) => BuildConversationItem())
        };
        conversationList.Bind(ItemsControl.ItemsSourceProperty, new Binding("Conversations"));
        conversationList.Bind(SelectingItemsControl.SelectedItemProperty, new Binding("SelectedConversation"));
        ScrollViewer.SetHorizontalScrollBarVisibility(conversationList, ScrollBarVisibility.Disabled);

        var conversationsBorder = CreatePaneBorder();
        conversationsBorder.Child = new Grid
        {
            Children = { conversationList, CreateEmptyPlaceholder("HasNoConversations") }
        };

        // Message thread
        var messageList = new ItemsControl
        {
            ItemTemplate = new FuncDataTemplate<ChatHistoryMessageEntity>((_, _) => BuildMessageItem())
        };
        messageList.Bind(ItemsControl.ItemsSourceProperty, new Binding("Messages"));

        var messagesScrollViewer = new ScrollViewer
        {
            Name = "MessagesScrollViewer",
            Content = messageList
        };
        nameScope.Register("MessagesScrollViewer", messagesScrollViewer);
        messagesScrollViewer.Bind(IsVisibleProperty, new Binding("!HasNoMessages"));
        messagesScrollViewer.ScrollChanged += MessagesScrollViewer_ScrollChanged;

        var messagesBorder = CreatePaneBorder();
        messagesBorder.Margin = new Thickness(10, 0, 0, 0);
        Grid.SetColumn(messagesBorder, 1);
        messagesBorder.Child = new Grid
        {
            Children = { CreateEmptyPlaceholder("HasNoMessages"), messagesScrollViewer }
        };

        var body = new Grid
        {
            Margin = new Thickness(10, 0, 10, 10),
            ColumnDefinitions = new ColumnDefinitions("280,*"),
            Children = { conversationsBorder, messagesBorder }
        };
        Grid.SetRow(body, 1);

        var mainGrid = new Grid
        {
            RowDefinitions = new RowDefinitions("44,*"),
            Children = { header, body }
        };

        // Loading indicator
        var loadingBar = new ProgressBar
        {
            Height = 2,
            MinHeight = 2,
            MinWidth = 0,
            VerticalAlignment = VerticalAlignment.Top,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            IsIndeterminate = true,
            IsHitTestVisible = false
        };
        loadingBar.Bind(IsVisibleProperty, new Binding("IsLoading"));

        // Image preview overlay
        var previewImage = new Image
        {
            MaxWidth = 900,
            MaxHeight = 520,
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center
        };
        previewImage.Bind(Image.SourceProperty, new Binding("PreviewImage"));

        var closePreviewButton = new Button
        {
            Classes = { "headerIcon" },
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Top,
            Margin = new Thickness(8),
            Content = CreateIcon("IconClose", 14)
        };
        closePreviewButton.Bind(Button.CommandProperty, new Binding("ClosePreviewCommand"));

        var previewBorder = new Border
        {
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(5),
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch,
            Child = new Grid { Children = { previewImage, closePreviewButton } }
        };
        previewBorder.Bind(IsVisibleProperty, new Binding("PreviewImage") { Converter = ObjectConverters.IsNotNull });
        previewBorder.Bind(Border.BackgroundProperty, new DynamicResourceExtension("BackgroundPopupColorBrush"));
        previewBorder.Bind(Border.BorderBrushProperty, new DynamicResourceExtension("BorderPopupColorBrush"));

        var rootBorder = new Border
        {
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(10),
            Margin = new Thickness(2, 10, 2, 1),
            BoxShadow = BoxShadows.Parse("0 1 3 0 #33000000"),
            Child = new Grid { Children = { mainGrid, loadingBar, previewBorder } }
        };
        rootBorder.Bind(Border.BackgroundProperty, new DynamicResourceExtension("BackgroundPopupColorBrush"));
        rootBorder.Bind(Border.BorderBrushProperty, new DynamicResourceExtension("BorderPopupColorBrush"));

        Content = rootBorder;

        NameScope.SetNameScope(this, nameScope);
        nameScope.Complete();
    }

    /// <summary>
    /// Adds the view's local styles. They match controls by class name, so any control created with
    /// "headerIcon", "headerLabel", "dateFilter", "scrollEnds", "conversations" or "chatBubble"
    /// picks them up, including controls built in the item templates.
    /// </summary>
    private void AddStyles()
    {
        // Gives small icon buttons a 23 by 23 square with no padding, border or background. A
        // local Width or Height, such as the 20 set on the attachment download button, takes
        // precedence over these setters.
        Styles.Add(new Style(x => x.OfType<Button>().Class("headerIcon"))
        {
            Setters =
            {
                new Setter(Layoutable.WidthProperty, 23d),
                new Setter(Layoutable.HeightProperty, 23d),
                new Setter(TemplatedControl.PaddingProperty, new Thickness(0)),
                new Setter(TemplatedControl.BackgroundProperty, Brushes.Transparent),
                new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0)),
                new Setter(InputElement.CursorProperty, new Cursor(StandardCursorType.Hand))
            }
        });

        // This is the shared pill look for the header buttons. Scroll buttons add their margin in
        // the next style.
        Styles.Add(new Style(x => Selectors.Or(
            x.OfType<Button>().Class("headerLabel"),
            x.OfType<ToggleButton>().Class("dateFilter"),
            x.OfType<Button>().Class("scrollEnds")))
        {
            // The background and foreground come from dynamic resources, so the pills repaint when
            // the theme changes.
            Setters =
            {
                new Setter(Layoutable.HeightProperty, 26d),
                new Setter(TemplatedControl.PaddingProperty, new Thickness(8, 0, 8, 0)),
                new Setter(TemplatedControl.BackgroundProperty, new DynamicResourceExtension("BackgroundChatMessageColorBrush")),
                new Setter(TemplatedControl.ForegroundProperty, new DynamicResourceExtension("TextColorBrush")),
                new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(5)),
                new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0)),
                new Setter(InputElement.CursorProperty, new Cursor(StandardCursorType.Hand))
            }
        });

        // Sets only Margin, which the pill style does not touch, so scroll buttons get both styles
        // without any conflict.
        Styles.Add(new Style(x => x.OfType<Button>().Class("scrollEnds"))
        {
            Setters =
            {
                new Setter(Layoutable.MarginProperty, new Thickness(5, 0, 5, 0))
            }
        });

        // Hover and pressed share one look, so each pseudo-class gets its own copy of the style.
        foreach (var pseudoClass in new[] { ":pointerover", ":pressed" })
        {
            // The background is set on the template's ContentPresenter rather than on the button.
            // A button Background setter would not override what the control theme paints there on
            // hover.
            Styles.Add(new Style(x => Selectors.Or(
                x.OfType<Button>().Class("headerLabel").Class(pseudoClass).Template().OfType<ContentPresenter>(),
                x.OfType<Button>().Class("scrollEnds").Class(pseudoClass).Template().OfType<ContentPresenter>(),
                x.OfType<ToggleButton>().Class("dateFilter").Class(pseudoClass).Template().OfType<ContentPresenter>().Name("PART_ContentPresenter")))
            {
                // ScrollEndsHoverBrush is defined in this view's own light and dark theme
                // dictionaries, so the hover colour switches with the theme variant.
                Setters =
                {
                    new Setter(ContentPresenter.BackgroundProperty, new DynamicResourceExtension("ScrollEndsHoverBrush"))
                }
            });
        }

        // Clears the list box's background, border and padding so the pane border around it
        // provides the frame.
        Styles.Add(new Style(x => x.OfType<ListBox>().Class("conversations"))
        {
            Setters =
            {
                new Setter(TemplatedControl.BackgroundProperty, Brushes.Transparent),
                new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0)),
                new Setter(TemplatedControl.PaddingProperty, new Thickness(0))
            }
        });

        // Zero MinHeight and padding let the item template decide row size. A null FocusAdorner
        // hides the keyboard focus rectangle on rows.
        Styles.Add(new Style(x => x.OfType<ListBox>().Class("conversations").Descendant().OfType<ListBoxItem>())
        {
            Setters =
            {
                new Setter(TemplatedControl.PaddingProperty, new Thickness(0)),
                new Setter(Layoutable.MinHeightProperty, 0d),
                new Setter(TemplatedControl.BackgroundProperty, Brushes.Transparent),
                new Setter(Control.FocusAdornerProperty, null)
            }
        });

        // Hover is made transparent so only the selected conversation is highlighted.
        Styles.Add(new Style(x => x.OfType<ListBox>().Class("conversations").Descendant().OfType<ListBoxItem>().Class(":pointerover").Template().OfType<ContentPresenter>())
        {
            Setters =
            {
                new Setter(ContentPresenter.BackgroundProperty, Brushes.Transparent)
            }
        });

        // This is the only highlight a conversation row gets. It reuses the bubble brush with
        // rounded corners.
        Styles.Add(new Style(x => x.OfType<ListBox>().Class("conversations").Descendant().OfType<ListBoxItem>().Class(":selected").Template().OfType<ContentPresenter>())
        {
            Setters =
            {
                new Setter(ContentPresenter.BackgroundProperty, new DynamicResourceExtension("MainColor10Brush")),
                new Setter(ContentPresenter.CornerRadiusProperty, new CornerRadius(5))
            }
        });

        // The square bottom-left corner acts as the bubble's tail for messages aligned left.
        Styles.Add(new Style(x => x.OfType<Border>().Class("chatBubble"))
        {
            Setters =
            {
                new Setter(Border.BackgroundProperty, new DynamicResourceExtension("MainColor10Brush")),
                new Setter(Border.CornerRadiusProperty, new CornerRadius(10, 10, 10, 0)),
                new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left)
            }
        });

        // This selector is more specific than plain chatBubble, so "mine" wins and flips the
        // square corner and the alignment to the right.
        Styles.Add(new Style(x => x.OfType<Border>().Class("chatBubble").Class("mine"))
        {
            Setters =
            {
                new Setter(Border.BackgroundProperty, new DynamicResourceExtension("BackgroundChatMessageColorBrush")),
                new Setter(Border.CornerRadiusProperty, new CornerRadius(10, 10, 0, 10)),
                new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Right)
            }
        });
    }

    /// <summary>
    /// The source is the localization singleton, so these bindings ignore the view's DataContext.
    /// </summary>
    private static Binding Localized(string key) => new Binding(key) { Source = LocalizationService.Instance };

    /// <summary>
    /// Returns a square image of the given size; 16 gives 16 by 16.
    /// </summary>
    private static Image CreateIcon(string resourceKey, double size)
    {
        var image = new Image { Width = size, Height = size };
        // A dynamic resource lets the icon follow the active theme dictionary.
        image.Bind(Image.SourceProperty, new DynamicResourceExtension(resourceKey));
        return image;
    }

    /// <summary>
    /// The key names a property on the localization service, so the label text changes when the
    /// language does.
    /// </summary>
    private static TextBlock CreateLabel(string key)
    {
        var label = new TextBlock { VerticalAlignment = VerticalAlignment.Center, FontSize = 13 };
        // Bound to LocalizationService rather than the DataContext, so the label works before any
        // view model is set.
        label.Bind(TextBlock.TextProperty, Localized(key));
        return label;
    }

    /// <summary>
    /// The handler is attached directly, so scroll buttons act on the view and not through a view
    /// model command.
    /// </summary>
    private static Button CreateScrollEndsButton(string toolTipKey, string iconKey, string textKey, EventHandler<RoutedEventArgs> click)
    {
        // 13.3 keeps the arrow icons slightly smaller than the 16-pixel refresh and calendar
        // icons.
        var icon = CreateIcon(iconKey, 13.3);
        icon.Margin = new Thickness(5, 0, 0, 0);
        icon.VerticalAlignment = VerticalAlignment.Center;

        var label = CreateLabel(textKey);
        // The 8 on the right adds to the pill's own padding of 8, giving the label extra room on
        // that side.
        label.Margin = new Thickness(4, 0, 8, 0);

        // The "scrollEnds" class picks up the pill, margin and hover styles from AddStyles.
        var button = new Button
        {
            Classes = { "scrollEnds" },
            Content = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Children = { icon, label }
            }
        };
        // The handler is added once when the button is created and never removed; it lives as long
        // as the button.
        button.Click += click;
        button.Bind(ToolTip.TipProperty, Localized(toolTipKey));
        return button;
    }

    /// <summary>
    /// Both panes share this frame. The message pane changes Margin and its grid column after the
    /// call, so callers can adjust the returned border freely.
    /// </summary>
    private static Border CreatePaneBorder()
    {
        var border = new Border
        {
            Padding = new Thickness(3),
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(5)
        };
        // Dynamic resources keep the pane colours in step with the active theme.
        border.Bind(Border.BackgroundProperty, new DynamicResourceExtension("BackgroundPopup2ColorBrush"));
        border.Bind(Border.BorderBrushProperty, new DynamicResourceExtension("BorderThemeColorBrush"));
        return border;
    }

    /// <summary>
    /// The placeholder shows while the given view model flag is true. In the message pane it sits
    /// under a scroll viewer bound to the inverse of the same flag, so only one of them is visible.
    /// </summary>
    private static StackPanel CreateEmptyPlaceholder(string visibilityPath)
    {
        // Only Height is fixed, so the icon's width follows the image's aspect ratio.
        var icon = new Image
        {
            Height = 40,
            Margin = new Thickness(0, 10, 0, 10),
            Opacity = 0.7
        };
        icon.Bind(Image.SourceProperty, new DynamicResourceExtension("IconList"));

        var text = new TextBlock
        {
            FontSize = 12,
            HorizontalAlignment = HorizontalAlignment.Center
        };
        text.Bind(TextBlock.ForegroundProperty, new DynamicResourceExtension("SecondColorBrush"));
        // Uses the same "NoDataAvailable" text for the empty conversation list and the empty
        // thread.
        text.Bind(TextBlock.TextProperty, Localized("NoDataAvailable"));

        // Centred both ways in its Grid cell, so it sits in the middle of whichever pane it is
        // added to.
        var panel = new StackPanel
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            Children = { icon, text }
        };
        // The path is resolved against the DataContext, not the localization source.
        panel.Bind(IsVisibleProperty, new Binding(visibilityPath));
        return panel;
    }

    /// <summary>
    /// With an extent of 1000 and a viewport of 300, the view counts as at the bottom once Offset.Y
    /// reaches 600 (300 + 600 &gt;= 1000 - 100). Zero extent also counts as at the bottom.
    /// </summary>
    public void MessagesScrollViewer_ScrollChanged(object? sender, ScrollChangedEventArgs e)
    {
        // The viewer is found by name through the name scope registered on this view; the method
        // returns without doing anything if the lookup gives null.
        var viewer = this.FindControl<ScrollViewer>("MessagesScrollViewer");
        if (viewer == null)
            return;

        // Check if scrolled past 10% offset from bottom to show scroll-to-bottom button
        bool atBottom = viewer.Offset.Y + viewer.Viewport.Height >= viewer.Extent.Height - (viewer.Extent.Height * 0.1);
        // The flag is only written when the DataContext is this exact view model type; otherwise
        // scrolling changes nothing.
        if (DataContext is ChatHistoryViewModel vm)
            vm.FloatingScrollToBottomVisible = !atBottom;
    }

    /// <summary>
    /// FindControl may return null if the name scope is not set, hence the null-conditional call.
    /// </summary>
    private void ScrollToBottom_Click(object? sender, RoutedEventArgs e)
    {
        // ScrollToEnd moves the offset to the end of the extent, which brings the last item of the
        // message list into view.
        var viewer = this.FindControl<ScrollViewer>("MessagesScrollViewer");
        // Because the view model's flag is recomputed from the viewer's own ScrollChanged event,
        // scrolling to the end also clears FloatingScrollToBottomVisible.
        viewer?.ScrollToEnd();
    }

    private void ScrollToTop_Click(object? sender, RoutedEventArgs e)
    {
        // Uses the same name lookup as the other scroll handlers, so it does nothing until the
        // name scope is set.
        var viewer = this.FindControl<ScrollViewer>("MessagesScrollViewer");
        // ScrollToHome sets the offset back to zero, showing the first message in the list.
        viewer?.ScrollToHome();
    }
}
