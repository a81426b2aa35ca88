/*
 * Builds the service history view's whole visual tree in code instead of markup. It first
 * registers styles for hover-revealed copy buttons, row highlighting, a two-part sort toggle, a
 * round refresh button and header cells. It then builds a card holding a right-aligned toolbar, a
 * paging bar at the bottom, a header row, and a scrolling list whose rows come from
 * BuildHistoryRow. An empty-state placeholder and a thin progress bar sit on top of the list. Most
 * bindings are ReflectionBindings resolved against the DataContext, while localized text binds to
 * LocalizationService.Instance.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using SollaTro.App.Services.Localization;
using SollaTro.App.Views.Common;
using SollaTro.App.ViewModels.Main.ExtraService;

namespace SollaTro.App.Views.Main.ExtraService
{
    public partial class ServiceHistoryView : UserControl
    {
        /// <summary>
        /// Builds everything between BeginInit and EndInit. The "Root" name scope is attached and
        /// completed only after EndInit.
        /// </summary>
        private void InitializeLayout()
        {
            // Paired with EndInit, this holds back the control's initialization until the whole
            // tree and its bindings exist.
            BeginInit();
            Name = "Root";
            var nameScope = new NameScope();
            nameScope.Register("Root", this);

            ((ResourceDictionary)Resources).AddDeferred("LocKey", BuildLocKeyResource);

            // Opacity 0 hides copy buttons but keeps their layout space, so a row's cells do not
            // shift when the hover style shows them.
            Styles.Add(new Style(x => x.OfType<Button>().Class("copyId"))
            {
                Setters =
                {
                    new Setter(Visual.OpacityProperty, 0d),
                    new Setter(TemplatedControl.PaddingProperty, new Thickness(4, 0, 4, 0)),
                    new Setter(InputElement.CursorProperty, new Cursor(StandardCursorType.Hand)),
                    new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0)),
                    new Setter(TemplatedControl.BackgroundProperty, new ImmutableSolidColorBrush(Colors.Transparent))
                }
            });
            // Hovering anywhere on a history row sets every copyId button inside it to opacity 1.
            // The Descendant step matches buttons at any depth, not only direct children.
            Styles.Add(new Style(x => x.OfType<Border>().Class("historyRow").Class(":pointerover").Descendant().OfType<Button>().Class("copyId"))
            {
                Setters =
                {
                    new Setter(Visual.OpacityProperty, 1d)
                }
            });
            // Clipping together with the 4px corner radius keeps the hover background inside the
            // row's rounded corners.
            Styles.Add(new Style(x => x.OfType<Border>().Class("historyRow"))
            {
                Setters =
                {
                    new Setter(Visual.ClipToBoundsProperty, true),
                    new Setter(Border.CornerRadiusProperty, new CornerRadius(4))
                }
            });
            // The background comes from a DynamicResource, so it follows theme changes while a row
            // is hovered.
            Styles.Add(new Style(x => x.OfType<Border>().Class("historyRow").Class(":pointerover"))
            {
                Setters =
                {
                    new Setter(Border.BackgroundProperty, new DynamicResourceExtension("MainBrush10"))
                }
            });
            // Replaces the ToggleButton template with BuildSortToggleTemplate. It also gives each
            // toggle a transparent fill and a 1px border, which the left and right styles then
            // adjust.
            Styles.Add(new Style(x => x.OfType<ToggleButton>().Class("sortToggle"))
            {
                Setters =
                {
                    new Setter(TemplatedControl.TemplateProperty, new FuncControlTemplate<ToggleButton>(BuildSortToggleTemplate)),
                    new Setter(TemplatedControl.BackgroundProperty, new ImmutableSolidColorBrush(Colors.Transparent)),
                    new Setter(TemplatedControl.BorderBrushProperty, new DynamicResourceExtension("BorderControlColorBrush")),
                    new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1))
                }
            });
            // Rounds only the outer corners of the left toggle, so the pair reads as one segmented
            // control.
            Styles.Add(new Style(x => x.OfType<ToggleButton>().Class("sortToggleLeft"))
            {
                Setters =
                {
                    new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(5, 0, 0, 5))
                }
            });
            // The right toggle drops its left border. The shared edge is then the left toggle's
            // single 1px border instead of 1+1 = 2px.
            Styles.Add(new Style(x => x.OfType<ToggleButton>().Class("sortToggleRight"))
            {
                Setters =
                {
                    new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(0, 5, 5, 0)),
                    new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0, 1, 1, 1))
                }
            });
            // A checked toggle gets MainColorBrush as its fill. The white icon variant is shown on
            // it through CreateToggleIcon's visibility binding.
            Styles.Add(new Style(x => x.OfType<ToggleButton>().Class("sortToggle").Class(":checked"))
            {
                Setters =
                {
                    new Setter(TemplatedControl.BackgroundProperty, new DynamicResourceExtension("MainColorBrush"))
                }
            });
            // A corner radius of 18 is more than half of the 35px size, so the button draws as a
            // circle. Zero padding keeps the 13px icon centred.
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
            // Header text is dimmed to 0.72 opacity and trimmed with an ellipsis. The 10px right
            // margin leaves a gap before the next column.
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

            // The shadow border and the content border share the grid's single cell. The shadow
            // border, added first, draws the background and shadow behind the content.
            var rootGrid = new Grid { Margin = new Thickness(2, 10, 2, 1) };
            Content = rootGrid;

            var shadowBorder = new Border
            {
                CornerRadius = new CornerRadius(10),
                BoxShadow = BoxShadows.Parse("0 1 3 0 #33000000")
            };
            shadowBorder.Bind(Border.BackgroundProperty, new DynamicResourceExtension("BackgroundPopupColorBrush"));
            rootGrid.Children.Add(shadowBorder);

            // Has no background of its own, so the shadow border's popup brush shows through.
            // ClipToBounds with the same 10px radius keeps children, including the progress bar,
            // inside the rounded card.
            var contentBorder = new Border
            {
                CornerRadius = new CornerRadius(10),
                Padding = new Thickness(16),
                ClipToBounds = true
            };
            rootGrid.Children.Add(contentBorder);

            // A plain Panel stacks its children, which lets the progress bar overlay mainDock.
            var contentPanel = new Panel();
            contentBorder.Child = contentPanel;

            var mainDock = new DockPanel();
            contentPanel.Children.Add(mainDock);

            var toolbar = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 10,
                Margin = new Thickness(0, 0, 0, 8),
                HorizontalAlignment = HorizontalAlignment.Right
            };
            DockPanel.SetDock(toolbar, Dock.Top);
            mainDock.Children.Add(toolbar);

            var refreshButton = new Button();
            refreshButton.Classes.Add("refreshCircle");
            // The "!" prefix negates IsRefreshing, so the button is disabled while a refresh is
            // running. Only the tooltip reads from LocalizationService.Instance.
            refreshButton.Bind(Button.CommandProperty, new ReflectionBinding("RefreshHistoryCommand"));
            refreshButton.Bind(InputElement.IsEnabledProperty, new ReflectionBinding("!IsRefreshing"));
            refreshButton.Bind(ToolTip.TipProperty, new ReflectionBinding("RefreshHint") { Source = LocalizationService.Instance });
            var refreshIcon = new Image { Width = 13 };
            refreshIcon.Bind(Image.SourceProperty, new DynamicResourceExtension("IconRefresh"));
            refreshButton.Content = refreshIcon;
            toolbar.Children.Add(refreshButton);

            // Items must expose Label, which is shown, and Value, which is the selected value.
            // SelectedItem binds the whole option object to SelectedSortOption.
            var sortComboBox = new ComboBox
            {
                MinWidth = 120,
                MaxWidth = 160,
                Height = 35,
                SelectedValueBinding = new ReflectionBinding("Value"),
                DisplayMemberBinding = new ReflectionBinding("Label")
            };
            sortComboBox.Bind(ItemsControl.ItemsSourceProperty, new ReflectionBinding("SortOptions"));
            sortComboBox.Bind(SelectingItemsControl.SelectedItemProperty, new ReflectionBinding("SelectedSortOption"));
            toolbar.Children.Add(sortComboBox);

            // Built the same way as the sort box, but fed from PageSizes, with the chosen option
            // object bound to SelectedPageSize.
            var pageSizeComboBox = new ComboBox
            {
                MinWidth = 120,
                MaxWidth = 160,
                Height = 35,
                SelectedValueBinding = new ReflectionBinding("Value"),
                DisplayMemberBinding = new ReflectionBinding("Label")
            };
            pageSizeComboBox.Bind(ItemsControl.ItemsSourceProperty, new ReflectionBinding("PageSizes"));
            pageSizeComboBox.Bind(SelectingItemsControl.SelectedItemProperty, new ReflectionBinding("SelectedPageSize"));
            toolbar.Children.Add(pageSizeComboBox);

            // The two toggles below form the segmented grid/list switch, placed 1px apart.
            var togglePanel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 1
            };
            toolbar.Children.Add(togglePanel);

            // Checked when IsGridView is true. Its panel stacks two icons: the plain arrow shows
            // when IsListView is true, and the white arrow shows when IsGridView is true.
            var leftToggle = new ToggleButton { Width = 35, Height = 35 };
            leftToggle.Classes.Add("sortToggle");
            leftToggle.Classes.Add("sortToggleLeft");
            leftToggle.Bind(ToggleButton.IsCheckedProperty, new ReflectionBinding("IsGridView"));
            leftToggle.Bind(ToolTip.TipProperty, new ReflectionBinding("SwitchToGridViewHint") { Source = LocalizationService.Instance });
            var leftIcons = new Panel();
            leftIcons.Children.Add(CreateToggleIcon("IconArrowUp", "IsListView"));
            leftIcons.Children.Add(CreateToggleIcon("IconArrowUpWhite", "IsGridView"));
            leftToggle.Content = leftIcons;
            togglePanel.Children.Add(leftToggle);

            // Mirrors the left toggle, but is checked by IsListView and swaps its arrow-down icons
            // on the opposite flags.
            var rightToggle = new ToggleButton { Width = 35, Height = 35 };
            rightToggle.Classes.Add("sortToggle");
            rightToggle.Classes.Add("sortToggleRight");
            rightToggle.Bind(ToggleButton.IsCheckedProperty, new ReflectionBinding("IsListView"));
            rightToggle.Bind(ToolTip.TipProperty, new ReflectionBinding("SwitchToListViewHint") { Source = LocalizationService.Instance });
            var rightIcons = new Panel();
            rightIcons.Children.Add(CreateToggleIcon("IconArrowDown", "IsGridView"));
            rightIcons.Children.Add(CreateToggleIcon("IconArrowDownWhite", "IsListView"));
            rightToggle.Content = rightIcons;
            togglePanel.Children.Add(rightToggle);

            // Docked to the bottom and added before bodyDock, because a DockPanel gives its last
            // child all the remaining space. The pager's DataContext is the view model's Paging
            // object.
            var pagingView = new PagingView { Margin = new Thickness(0, 12, 0, 0) };
            DockPanel.SetDock(pagingView, Dock.Bottom);
            pagingView.Bind(StyledElement.DataContextProperty, new ReflectionBinding("Paging"));
            mainDock.Children.Add(pagingView);

            var bodyDock = new DockPanel();
            mainDock.Children.Add(bodyDock);

            // The 1px bottom border draws the divider between the header and the rows.
            var headerBorder = new Border
            {
                BorderThickness = new Thickness(0, 0, 0, 1),
                Padding = new Thickness(4, 0, 4, 8),
                Margin = new Thickness(0, 0, 0, 2)
            };
            DockPanel.SetDock(headerBorder, Dock.Top);
            headerBorder.Bind(Border.BorderBrushProperty, new DynamicResourceExtension("BorderMainColorBrush"));
            // The "!!" double negation turns Items.Count into a bool, so a count of 0 hides the
            // header and a count of 3 shows it.
            headerBorder.Bind(Visual.IsVisibleProperty, new ReflectionBinding("!!Items.Count"));
            bodyDock.Children.Add(headerBorder);

            // The star weights add up to 7.3, so, for example, the third column gets 1.75/7.3,
            // about 24% of the width.
            var headerGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("0.7*,1.05*,1.75*,1.15*,1.4*,1.25*")
            };
            headerBorder.Child = headerGrid;

            // Adds a styled header cell to the given column with text bound to a localization key,
            // and returns it to the caller.
            TextBlock AddHeaderCell(int column, string textPath)
            {
                var cell = new TextBlock();
                cell.Classes.Add("historyHeaderCell");
                Grid.SetColumn(cell, column);
                cell.Bind(TextBlock.TextProperty, new ReflectionBinding(textPath) { Source = LocalizationService.Instance });
                headerGrid.Children.Add(cell);
                return cell;
            }

            // Each header names what the row template (ServiceHistoryView.HistoryRow) puts in its column:
            // id, status badge, service with its date, amount or target, message, completion time.
            AddHeaderCell(0, "RequestNoHeader");
            AddHeaderCell(1, "OrderedStatusHeader");
            AddHeaderCell(2, "OrderedTypeHeader");
            AddHeaderCell(3, "OrderedAmountHeader");
            AddHeaderCell(4, "RequestMessageHeader");
            AddHeaderCell(5, "CreatedAtHeader");

            // A Panel overlays the empty state and the scroll viewer. Their bindings to IsEmpty
            // and !IsEmpty mean one of them is visible at a time.
            var listPanel = new Panel();
            bodyDock.Children.Add(listPanel);

            var emptyState = new StackPanel
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Spacing = 8
            };
            emptyState.Bind(Visual.IsVisibleProperty, new ReflectionBinding("IsEmpty"));
            listPanel.Children.Add(emptyState);

            var emptyIcon = new Image { Width = 48, Height = 48, Opacity = 0.5 };
            emptyIcon.Bind(Image.SourceProperty, new DynamicResourceExtension("IconList"));
            emptyState.Children.Add(emptyIcon);

            // Shows the localized LoadingText from LocalizationService.Instance whenever IsEmpty
            // is true.
            var emptyText = new TextBlock { Opacity = 0.6, HorizontalAlignment = HorizontalAlignment.Center };
            emptyText.Bind(TextBlock.TextProperty, new ReflectionBinding("LoadingText") { Source = LocalizationService.Instance });
            emptyState.Children.Add(emptyText);

            // With horizontal scrolling disabled, rows are measured to the viewport width. Star
            // columns then share that width and trim text instead of scrolling sideways.
            var scrollViewer = new ScrollViewer { HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled };
            scrollViewer.Bind(Visual.IsVisibleProperty, new ReflectionBinding("!IsEmpty"));
            listPanel.Children.Add(scrollViewer);

            // The template ignores its item and name-scope arguments. Each row comes from
            // BuildHistoryRow, and the ItemsControl gives each row its item as DataContext.
            var historyList = new ItemsControl
            {
                ItemTemplate = new FuncDataTemplate<ServiceHistoryItemViewModel>((_, _) => BuildHistoryRow())
            };
            historyList.Bind(ItemsControl.ItemsSourceProperty, new ReflectionBinding("Items"));
            scrollViewer.Content = historyList;

            // The -16 margins cancel the content border's 16px padding, so the bar spans the
            // card's full width along its top edge. It is added last so it draws above the dock.
            // Turning off hit testing lets clicks pass through to the toolbar beneath.
            var progressBar = new ProgressBar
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
            progressBar.Bind(Visual.IsVisibleProperty, new ReflectionBinding("IsRefreshing"));
            contentPanel.Children.Add(progressBar);

            // The name scope is attached and completed only after EndInit, and Complete closes it
            // to further registrations.
            EndInit();
            NameScope.SetNameScope(this, nameScope);
            nameScope.Complete();
        }

        /// <summary>
        /// Builds a 13px icon from a resource key whose visibility follows a boolean view-model
        /// property. The toggles stack two such icons so each flag picks which one is shown.
        /// </summary>
        private static Image CreateToggleIcon(string resourceKey, string visibilityPath)
        {
            var icon = new Image { Width = 13 };
            icon.Bind(Image.SourceProperty, new DynamicResourceExtension(resourceKey));
            icon.Bind(Visual.IsVisibleProperty, new ReflectionBinding(visibilityPath));
            return icon;
        }
    }
}
