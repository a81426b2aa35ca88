/*
 * Builds the whole machine list screen in code. It registers seventeen lazily built resources,
 * then styles for rows, tiles, toggles, badges and the item context menu, then a bordered panel
 * with a header toolbar, a list view and a tile view over one items source, a footer and a busy
 * bar. Every markup extension is resolved through one shared context, whose parent stack and
 * ProvideTargetProperty the local helpers at the end push, set, reset and pop around each
 * ProvideValue call. AddTo opens each control with BeginInit, and each must be closed with
 * EndInit, children before their parents.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Data.Core;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using SollaTro.App.Controls;
using SollaTro.App.Converters;
using SollaTro.App.Services.Localization;
using SollaTro.App.ViewModels.Main.Machine;
using SollaTro.Core.Dto.Content.Machine;
using XamlIlHelpers = CompiledAvaloniaXaml.XamlIlHelpers;

namespace SollaTro.App.Views.Main.Machine;

public partial class MachineListView : UserControl
{
    /// <summary>
    /// Fills root in place. The service provider goes into the context, so deferred resources and
    /// templates can build their content later against it. Passing the static Build_ methods as
    /// function pointers is what requires the unsafe context.
    /// </summary>
    private static unsafe void BuildLayout(IServiceProvider serviceProvider, MachineListView root)
    {
        // Every local helper below captures this context, so they all share its parent stack, its
        // name scope and the avares base URI given here.
        var context = new CompiledAvaloniaXaml.XamlIlContext.Context<MachineListView>(
            serviceProvider,
            new object[] { CompiledAvaloniaXaml.aen.ahi.Singleton },
            "avares://SollaTro/Views/Main/Machine/MachineListView.axaml")
        {
            RootObject = root,
            IntermediateRoot = root
        };

        // This BeginInit pairs with root.EndInit at the very end, so the root finishes
        // initializing only after all content, styles and bindings exist. PushParent(root) is
        // balanced by the PopParent just before that EndInit.
        root.BeginInit();
        context.PushParent(root);

        // Pre-sizes the dictionary for the seventeen entries added below, Build_1 through
        // Build_17. Keep this count in step if entries are added or removed.
        if (root.Resources is ResourceDictionary resourceDictionary)
            resourceDictionary.EnsureCapacity(resourceDictionary.Count + 17);
        // "Root" goes into the context's name scope so the context menu's command binding can
        // reach this view's DataContext by element name. That binding runs inside a menu whose own
        // DataContext is a menu item.
        root.Name = "Root";
        context.AvaloniaNameScope.Register("Root", root);

        var resources = (ResourceDictionary)root.Resources;
        // Each entry stores a builder that runs only when its key is first looked up, so a
        // converter is not created until something uses it. LocKey must be registered before the
        // context menu header resolves it as a static resource further down.
        AddResource(resources, "MachineStatusToBrushConverter", &XamlClosure_39.Build_1);
        AddResource(resources, "OperatingSystemTextToIconConverter", &XamlClosure_39.Build_2);
        AddResource(resources, "OperatingSystemStatusToIconConverter", &XamlClosure_39.Build_3);
        AddResource(resources, "MachineStatusToTooltipConverter", &XamlClosure_39.Build_4);
        AddResource(resources, "MachineStatusToBlinkConverter", &XamlClosure_39.Build_5);
        AddResource(resources, "MachineStatusToLabelConverter", &XamlClosure_39.Build_6);
        AddResource(resources, "MachineExpandedConverter", &XamlClosure_39.Build_7);
        AddResource(resources, "MachineProcessingTextConverter", &XamlClosure_39.Build_8);
        AddResource(resources, "MachineBootingStatusTextConverter", &XamlClosure_39.Build_9);
        AddResource(resources, "MachineCreatingStatusTextConverter", &XamlClosure_39.Build_10);
        AddResource(resources, "MachineShuttingDownStatusTextConverter", &XamlClosure_39.Build_11);
        AddResource(resources, "MachineDisconnectedTooltipConverter", &XamlClosure_39.Build_12);
        AddResource(resources, "MachineTextErrorConverter", &XamlClosure_39.Build_13);
        AddResource(resources, "MachineSoftwareLicenseNameConverter", &XamlClosure_39.Build_14);
        AddResource(resources, "MachineRentalPlanTooltipConverter", &XamlClosure_39.Build_15);
        AddResource(resources, "LocKey", &XamlClosure_39.Build_16);
        AddResource(resources, "LocFormat", &XamlClosure_39.Build_17);

        // Styles are appended in order. When two styles of equal rank set the same property on one
        // control, the later one wins, and the badge sizing below depends on that order.
        var styles = root.Styles;

        // The machineRows list gets no background, border or padding, and its items get no
        // padding, minimum height or focus adorner. Their presenters stay transparent on hover and
        // on selection, so rows show no built-in highlight and the item template alone draws each
        // row.
        AddStyle(styles, MachineRows(),
            new Setter(TemplatedControl.BackgroundProperty, TransparentBrush()),
            new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0)),
            new Setter(TemplatedControl.PaddingProperty, new Thickness(0)));
        AddStyle(styles, Selectors.OfType(Selectors.Descendant(MachineRows()), typeof(ListBoxItem)),
            new Setter(TemplatedControl.PaddingProperty, new Thickness(0)),
            new Setter(Layoutable.MinHeightProperty, 0d),
            new Setter(TemplatedControl.BackgroundProperty, TransparentBrush()),
            new Setter(Control.FocusAdornerProperty, null));
        AddStyle(styles, MachineRowPresenter(":pointerover"),
            new Setter(ContentPresenter.BackgroundProperty, TransparentBrush()));
        AddStyle(styles, MachineRowPresenter(":selected"),
            new Setter(ContentPresenter.BackgroundProperty, TransparentBrush()));

        // One ControlTemplate, built lazily by Build_18, serves every ToggleButton that carries
        // either the sortToggle class or the viewToggle class, because the Or selector matches
        // either one.
        var toggleTemplate = new ControlTemplate { Content = DeferredControl(&XamlClosure_39.Build_18) };
        AddStyle(styles,
            Selectors.Or(new List<Selector>
            {
                Classed(typeof(ToggleButton), "sortToggle"),
                Classed(typeof(ToggleButton), "viewToggle")
            }),
            new Setter(TemplatedControl.TemplateProperty, toggleTemplate));

        AddStyle(styles, Classed(typeof(ToggleButton), "sortToggle"),
            new Setter(TemplatedControl.BackgroundProperty, TransparentBrush()),
            ResourceSetter(TemplatedControl.BorderBrushProperty, "BorderControlColorBrush"),
            new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1)));
        // The left and right toggles form one segmented control. CornerRadius(5,0,0,5) rounds only
        // the left corners and CornerRadius(0,5,5,0) only the right. The right half drops its left
        // border with Thickness(0,1,1,1), so the shared edge is the left half's one-pixel right
        // border rather than two pixels.
        AddStyle(styles, Classed(typeof(ToggleButton), "sortToggleLeft"),
            new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(5, 0, 0, 5)));
        AddStyle(styles, Classed(typeof(ToggleButton), "sortToggleRight"),
            new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(0, 5, 5, 0)),
            new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0, 1, 1, 1)));
        // A checked toggle takes MainColorBrush as its background. The icon panels built later
        // show the white icon variant when their bound flag marks the toggle as checked, so the
        // glyph stays visible on that fill.
        AddStyle(styles, Selectors.Class(Classed(typeof(ToggleButton), "sortToggle"), ":checked"),
            ResourceSetter(TemplatedControl.BackgroundProperty, "MainColorBrush"));

        AddStyle(styles, Classed(typeof(ToggleButton), "viewToggle"),
            ResourceSetter(TemplatedControl.BackgroundProperty, "BackgroundContentColorBrush"),
            ResourceSetter(TemplatedControl.BorderBrushProperty, "BorderControlColorBrush"),
            new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1)),
            new Setter(Layoutable.WidthProperty, 40d),
            new Setter(Layoutable.HeightProperty, 35d));
        AddStyle(styles, Classed(typeof(ToggleButton), "viewToggleLeft"),
            new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(5, 0, 0, 5)));
        AddStyle(styles, Classed(typeof(ToggleButton), "viewToggleRight"),
            new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(0, 5, 5, 0)),
            new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0, 1, 1, 1)));
        AddStyle(styles, Selectors.Class(Classed(typeof(ToggleButton), "viewToggle"), ":checked"),
            ResourceSetter(TemplatedControl.BackgroundProperty, "MainColorBrush"));

        // Shutdown bars are tinted orange twice. The first style sets the control's Foreground.
        // The second reaches the Border named PART_Indicator inside the bar's template and sets
        // its Background directly.
        AddStyle(styles, Classed(typeof(ProgressBar), "shutdown"),
            ResourceSetter(TemplatedControl.ForegroundProperty, "OrangeBrush"));
        AddStyle(styles,
            Selectors.Name(Selectors.OfType(Selectors.Template(Classed(typeof(ProgressBar), "shutdown")), typeof(Border)), "PART_Indicator"),
            ResourceSetter(Border.BackgroundProperty, "OrangeBrush"));

        // Action buttons are dimmed to 0.55 opacity and become fully opaque under the pointer.
        // Inside a thumbnail card, each action button gets 2 px side margins and a 76 px content
        // panel whose text does not wrap, so all action labels take the same width.
        AddStyle(styles, Classed(typeof(Button), "machineAction"),
            new Setter(Visual.OpacityProperty, 0.55));
        AddStyle(styles, Selectors.Class(Classed(typeof(Button), "machineAction"), ":pointerover"),
            new Setter(Visual.OpacityProperty, 1d));
        AddStyle(styles, ThumbButton("machineAction"),
            new Setter(Layoutable.MarginProperty, new Thickness(2, 0, 2, 0)));
        AddStyle(styles, Selectors.OfType(Selectors.Descendant(ThumbButton("machineAction")), typeof(StackPanel)),
            new Setter(Layoutable.WidthProperty, 76d));
        AddStyle(styles,
            Selectors.OfType(Selectors.Child(Selectors.OfType(Selectors.Descendant(ThumbButton("machineAction")), typeof(StackPanel))), typeof(TextBlock)),
            new Setter(TextBlock.TextWrappingProperty, TextWrapping.NoWrap));

        // changePackage buttons get a 132 px content panel with non-wrapping text. The second
        // style repeats the 132 px width for such buttons inside thumbnail cards.
        AddStyle(styles, Selectors.OfType(Selectors.Descendant(Classed(typeof(Button), "changePackage")), typeof(StackPanel)),
            new Setter(Layoutable.WidthProperty, 132d));
        AddStyle(styles, Selectors.OfType(Selectors.Descendant(ThumbButton("changePackage")), typeof(StackPanel)),
            new Setter(Layoutable.WidthProperty, 132d));
        AddStyle(styles,
            Selectors.OfType(Selectors.Child(Selectors.OfType(Selectors.Descendant(Classed(typeof(Button), "changePackage")), typeof(StackPanel))), typeof(TextBlock)),
            new Setter(TextBlock.TextWrappingProperty, TextWrapping.NoWrap));

        // Badge rows are horizontal, 4 px apart and 24 px tall. The next style cuts the height to
        // 21 px for rows inside a thumbnail card.
        AddStyle(styles, Classed(typeof(StackPanel), "machineBadgeRow"),
            new Setter(StackPanel.OrientationProperty, Orientation.Horizontal),
            new Setter(StackPanel.SpacingProperty, 4d),
            new Setter(Layoutable.HeightProperty, 24d),
            new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center));
        AddStyle(styles, Selectors.Class(Selectors.OfType(Selectors.Descendant(Thumb()), typeof(StackPanel)), "machineBadgeRow"),
            new Setter(Layoutable.HeightProperty, 21d));

        // A default badge slot is 24×24 and holds an 18×18 image with uniform stretch.
        // ClipToBounds false lets a larger badge image spill past the slot instead of being cut.
        // BadgeSlot(false) has no ancestor constraint, so these rules also match slots inside
        // thumbnail cards until later thumbnail rules override them.
        AddStyle(styles, BadgeSlot(false),
            new Setter(Layoutable.WidthProperty, 24d),
            new Setter(Layoutable.HeightProperty, 24d),
            new Setter(Layoutable.MarginProperty, new Thickness(0)),
            new Setter(Decorator.PaddingProperty, new Thickness(0)),
            new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center),
            new Setter(Visual.ClipToBoundsProperty, false));
        AddStyle(styles, BadgeImage(BadgeSlot(false)),
            new Setter(Layoutable.WidthProperty, 18d),
            new Setter(Layoutable.HeightProperty, 18d),
            new Setter(Layoutable.MaxWidthProperty, 18d),
            new Setter(Layoutable.MaxHeightProperty, 18d),
            new Setter(Image.StretchProperty, Stretch.Uniform),
            new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center),
            new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center),
            new Setter(Layoutable.MarginProperty, new Thickness(0)));
        AddStyle(styles, BadgeSlot(true),
            new Setter(Layoutable.WidthProperty, 21d),
            new Setter(Layoutable.HeightProperty, 21d));
        // Sizes resolve by order. Take an image in a license slot inside a thumbnail card. It
        // matches the generic rule (18), the thumbnail rule (16), the generic license rule (27)
        // and the thumbnail license rule (24), and the last one added wins, so it ends at 24 px.
        // The same image outside a card ends at 27 px inside a 24 px slot.
        AddStyle(styles, BadgeImage(BadgeSlot(true)), ImageSize(16d));
        AddStyle(styles, BadgeImage(Selectors.Class(BadgeSlot(false), "machineBadgeRentalPlan")), ImageSize(24d));
        AddStyle(styles, BadgeImage(Selectors.Class(BadgeSlot(true), "machineBadgeRentalPlan")), ImageSize(21d));
        AddStyle(styles, BadgeImage(Selectors.Class(BadgeSlot(false), "machineBadgeDisconnect")), ImageSize(23d));
        AddStyle(styles, BadgeImage(Selectors.Class(BadgeSlot(true), "machineBadgeDisconnect")), ImageSize(20d));
        AddStyle(styles, BadgeImage(Selectors.Class(BadgeSlot(false), "machineBadgeLicense")), ImageSize(27d));
        // The margin (7,-4,0,4) moves a license slot 7 px right and 4 px up. Because -4 plus 4 is
        // zero, the slot keeps its layout height. The selector has no thumbnail constraint, so
        // license slots inside cards are offset the same way.
        AddStyle(styles, Selectors.Class(BadgeSlot(false), "machineBadgeLicense"),
            new Setter(Layoutable.MarginProperty, new Thickness(7, -4, 0, 4)));
        AddStyle(styles, BadgeImage(Selectors.Class(BadgeSlot(true), "machineBadgeLicense")), ImageSize(24d));

        // Item borders take their brush and thickness from resources. Thumbnail cards override the
        // thickness with 1. Demo items get their own background, border brush and a 1.5 thickness,
        // and because that style comes later, a demo thumbnail ends at 1.5.
        AddStyle(styles, Classed(typeof(Border), "machineItem"),
            ResourceSetter(Border.BorderBrushProperty, "BorderMachineItemColorBrush"),
            ResourceSetter(Border.BorderThicknessProperty, "MachineListItemBorderThickness"));
        AddStyle(styles, Selectors.Class(Classed(typeof(Border), "machineItem"), "machineItemThumb"),
            new Setter(Border.BorderThicknessProperty, new Thickness(1)));
        AddStyle(styles, Selectors.Class(Classed(typeof(Border), "machineItem"), "demo"),
            ResourceSetter(Border.BackgroundProperty, "ImageDemoBackgroundColorBrush"),
            ResourceSetter(Border.BorderBrushProperty, "BorderMachineIsDemoColorBrush"),
            new Setter(Border.BorderThicknessProperty, new Thickness(1.5)));

        // A status dot with the statusBlink class pulses for as long as it has that class. Each
        // one-second cycle takes its opacity from 1 down to 0.35 at the half-second mark and back
        // to 1.
        var blinkStyle = new Style { Selector = Selectors.Class(Classed(typeof(Border), "statusDot"), "statusBlink") };
        var blink = new Animation
        {
            IterationCount = IterationCount.Parse("INFINITE"),
            Duration = TimeSpan.FromSeconds(1)
        };
        blink.Children.Add(OpacityFrame("0%", 1d));
        blink.Children.Add(OpacityFrame("50%", 0.35));
        blink.Children.Add(OpacityFrame("100%", 1d));
        blinkStyle.Animations.Add(blink);
        styles.Add(blinkStyle);

        // Styles each MenuItem that sits directly under a machineContextMenu. The header, enabled
        // and separator bindings declare MachineItemContextMenuDto as their DataType, because that
        // is what each item binds to.
        var menuItemStyle = new Style
        {
            Selector = Selectors.OfType(Selectors.Child(Classed(typeof(ContextMenu), "machineContextMenu")), typeof(MenuItem))
        };
        // This PushParent pairs with the PopParent just before the style is added, so every setter
        // built in between resolves its extensions with this style on the parent stack.
        context.PushParent(menuItemStyle);

        var headerSetter = new Setter { Property = HeaderedSelectingItemsControl.HeaderProperty };
        context.PushParent(headerSetter);
        // The header is a MultiBinding whose converter is the LocKey resource. It receives the
        // item's mun value first and the jwa value from the localization source second, so the
        // order of the two Bindings.Add calls matters. ProvideTargetProperty is cleared right
        // after the lookup so it does not leak into later extensions.
        var header = new MultiBinding();
        context.PushParent(header);
        context.ProvideTargetProperty = XamlIlHelpers.kjm();
        header.Converter = (IMultiValueConverter)new StaticResourceExtension("LocKey").ProvideValue(context);
        context.ProvideTargetProperty = null;
        var headerKey = Bound(XamlIlHelpers.mun());
        headerKey.DataType = typeof(MachineItemContextMenuDto);
        header.Bindings.Add(Provide(headerKey, header, XamlIlHelpers.jvy()));
        header.Bindings.Add(Provide(Localized(XamlIlHelpers.jwa()), header, XamlIlHelpers.jvy()));
        context.PopParent();
        headerSetter.Value = header;
        context.PopParent();
        menuItemStyle.Add(headerSetter);

        var enabledBinding = Bound(XamlIlHelpers.muq());
        enabledBinding.DataType = typeof(MachineItemContextMenuDto);
        menuItemStyle.Add(BindingSetter(InputElement.IsEnabledProperty, enabledBinding));

        // The command path starts at the element named Root, reads its DataContext, treats it as
        // MachineViewModel and takes mus. So every menu item runs a command owned by the view's
        // data context, not by the item.
        var commandBinding = new CompiledBindingExtension(new CompiledBindingPathBuilder()
            .ElementName(context.AvaloniaNameScope, "Root")
            .Property(StyledElement.DataContextProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor)
            .TypeCast<MachineViewModel>()
            .Property(XamlIlHelpers.mus(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
            .Build());
        menuItemStyle.Add(BindingSetter(MenuItem.CommandProperty, commandBinding));
        // An empty binding path yields the menu item's own DataContext, so the clicked
        // MachineItemContextMenuDto becomes the command parameter.
        menuItemStyle.Add(BindingSetter(MenuItem.CommandParameterProperty, new CompiledBindingExtension()));

        // The icon is given as a Template, not as a control, so each matched menu item gets its
        // own Image from Build_19. A single control can have only one parent, so it could not be
        // shared across items.
        var iconSetter = new Setter { Property = MenuItem.IconProperty };
        context.PushParent(iconSetter);
        var iconTemplate = new Template();
        context.PushParent(iconTemplate);
        iconTemplate.Content = DeferredControl(&XamlClosure_39.Build_19);
        context.PopParent();
        iconSetter.Value = iconTemplate;
        context.PopParent();
        menuItemStyle.Add(iconSetter);

        // Every menu item gets a one-pixel top border and a 2 px bottom margin. The border's brush
        // comes from the item's muv value through BoolToSeparatorBorderBrushConverter, so that
        // per-item value picks how the top edge is drawn.
        menuItemStyle.Add(new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0, 1, 0, 0)));
        menuItemStyle.Add(new Setter(Layoutable.MarginProperty, new Thickness(0, 0, 0, 2)));

        var separatorBinding = Bound(XamlIlHelpers.muv());
        separatorBinding.DataType = typeof(MachineItemContextMenuDto);
        separatorBinding.Converter = BoolToSeparatorBorderBrushConverter.Instance;
        menuItemStyle.Add(BindingSetter(TemplatedControl.BorderBrushProperty, separatorBinding));
        context.PopParent();
        styles.Add(menuItemStyle);

        // The outer Border becomes the root's content. Its background and border brush are dynamic
        // resources, so they follow resource changes. The shadow is offset 1 px down with a 3 px
        // blur, no spread, in black at alpha 0x33 (about 20 %). Only the top-left corner stays
        // square.
        var border = new Border();
        border.BeginInit();
        root.Content = border;
        BindResource(border, Border.BackgroundProperty, "BackgroundPopupColorBrush");
        BindResource(border, Border.BorderBrushProperty, "SplitterColorBrush");
        border.BorderThickness = new Thickness(1);
        border.BoxShadow = BoxShadows.Parse("0 1 3 0 #33000000");
        border.CornerRadius = new CornerRadius(0, 10, 10, 10);
        border.Margin = new Thickness(2, 0, 10, 1);

        // The Panel overlays the layout grid and the busy bar in the same space. The bar is added
        // last, so it draws on top.
        var panel = new Panel();
        panel.BeginInit();
        border.Child = panel;

        var layoutGrid = AddTo(panel, new Grid());
        layoutGrid.Margin = new Thickness(16, 16, 16, 6);
        // Rows are header (Auto), content (Star) and footer (Auto), so the list, the tiles and the
        // empty-state panel share whatever height the header and footer leave.
        layoutGrid.RowDefinitions = new RowDefinitions
        {
            new RowDefinition(new GridLength(0, GridUnitType.Auto)),
            new RowDefinition(new GridLength(1, GridUnitType.Star)),
            new RowDefinition(new GridLength(0, GridUnitType.Auto))
        };

        var headerGrid = AddTo(layoutGrid, new Grid());
        Grid.SetRow(headerGrid, 0);
        // The summary sizes to its content in the Auto column. The right-aligned toolbar takes the
        // remaining width.
        headerGrid.ColumnDefinitions = new ColumnDefinitions
        {
            new ColumnDefinition(new GridLength(0, GridUnitType.Auto)),
            new ColumnDefinition(new GridLength(1, GridUnitType.Star))
        };

        var summaryGrid = AddTo(headerGrid, new Grid());
        Grid.SetColumn(summaryGrid, 0);
        summaryGrid.Margin = new Thickness(0, 0, 0, 12);
        summaryGrid.ColumnDefinitions = new ColumnDefinitions
        {
            new ColumnDefinition(new GridLength(0, GridUnitType.Auto)),
            new ColumnDefinition(new GridLength(0, GridUnitType.Auto))
        };

        // The primary add button runs mux. Its content is the localized muz text followed by a 12
        // px plus icon.
        var addButton = AddTo(summaryGrid, new Button());
        Grid.SetColumn(addButton, 0);
        addButton.Height = 35;
        addButton.Classes.Add("primary");
        BindTo(addButton, Button.CommandProperty, Bound(XamlIlHelpers.mux()));
        var addContent = new StackPanel();
        addContent.BeginInit();
        addButton.Content = addContent;
        addContent.Orientation = Orientation.Horizontal;
        addContent.Spacing = 8;
        var addText = AddTo(addContent, new TextBlock());
        BindTo(addText, TextBlock.TextProperty, Localized(XamlIlHelpers.muz()));
        addText.EndInit();
        var addIcon = AddTo(addContent, new Image());
        addIcon.Width = 12;
        BindResource(addIcon, Image.SourceProperty, "IconPlus");
        addIcon.EndInit();
        addContent.EndInit();
        addButton.EndInit();

        // The balance strip shows only while mvc is true. It lays out label and value pairs in a
        // row: the balance in orange, then the mvl value in the main colour, a faint "|"
        // separator, and the nfy-style green mvn value, each value followed by its icon.
        var balancePanel = AddTo(summaryGrid, new StackPanel());
        Grid.SetColumn(balancePanel, 1);
        balancePanel.Margin = new Thickness(16, 0, 0, 0);
        balancePanel.VerticalAlignment = VerticalAlignment.Center;
        BindTo(balancePanel, Visual.IsVisibleProperty, Bound(XamlIlHelpers.mvc()));
        balancePanel.Orientation = Orientation.Horizontal;
        balancePanel.Spacing = 4;

        var balanceLabel = AddTo(balancePanel, new TextBlock());
        balanceLabel.VerticalAlignment = VerticalAlignment.Center;
        balanceLabel.Opacity = 0.7;
        BindTo(balanceLabel, TextBlock.TextProperty, Localized(XamlIlHelpers.mve()));
        balanceLabel.EndInit();

        var balanceValue = AddTo(balancePanel, new TextBlock());
        balanceValue.VerticalAlignment = VerticalAlignment.Center;
        balanceValue.FontWeight = FontWeight.SemiBold;
        BindResource(balanceValue, TextBlock.ForegroundProperty, "OrangeBrush");
        var balanceBinding = Bound(XamlIlHelpers.mvh());
        // "{0:0.##}" prints at most two decimals and drops trailing zeros: 12.5 shows as "12.5",
        // 3.456 as "3.46" and 7.0 as "7".
        balanceBinding.StringFormat = "{0:0.##}";
        BindTo(balanceValue, TextBlock.TextProperty, balanceBinding);
        balanceValue.EndInit();

        var pointsLabel = AddTo(balancePanel, new TextBlock());
        pointsLabel.Margin = new Thickness(16, 0, 4, 0);
        pointsLabel.VerticalAlignment = VerticalAlignment.Center;
        pointsLabel.Opacity = 0.7;
        BindTo(pointsLabel, TextBlock.TextProperty, Localized(XamlIlHelpers.mvj()));
        pointsLabel.EndInit();

        var pointsValue = AddTo(balancePanel, new TextBlock());
        pointsValue.VerticalAlignment = VerticalAlignment.Center;
        pointsValue.FontWeight = FontWeight.SemiBold;
        BindResource(pointsValue, TextBlock.ForegroundProperty, "MainColorBrush");
        BindTo(pointsValue, TextBlock.TextProperty, Bound(XamlIlHelpers.mvl()));
        pointsValue.EndInit();

        var pointsIcon = AddTo(balancePanel, new Image());
        pointsIcon.Width = 10;
        pointsIcon.Height = 10;
        pointsIcon.VerticalAlignment = VerticalAlignment.Center;
        BindResource(pointsIcon, Image.SourceProperty, "IconIRP");
        pointsIcon.EndInit();

        var pointsSeparator = AddTo(balancePanel, new TextBlock());
        pointsSeparator.Margin = new Thickness(8, 0, 8, 0);
        pointsSeparator.VerticalAlignment = VerticalAlignment.Center;
        pointsSeparator.Opacity = 0.45;
        pointsSeparator.Text = "|";
        pointsSeparator.EndInit();

        var bonusValue = AddTo(balancePanel, new TextBlock());
        bonusValue.VerticalAlignment = VerticalAlignment.Center;
        bonusValue.FontWeight = FontWeight.SemiBold;
        BindResource(bonusValue, TextBlock.ForegroundProperty, "GreenBrush");
        BindTo(bonusValue, TextBlock.TextProperty, Bound(XamlIlHelpers.mvn()));
        bonusValue.EndInit();

        var bonusIcon = AddTo(balancePanel, new Image());
        bonusIcon.Width = 10;
        bonusIcon.Height = 10;
        bonusIcon.VerticalAlignment = VerticalAlignment.Center;
        BindResource(bonusIcon, Image.SourceProperty, "IconIRPGreenLight");
        bonusIcon.EndInit();

        balancePanel.EndInit();
        summaryGrid.EndInit();

        var toolbar = AddTo(headerGrid, new StackPanel());
        Grid.SetColumn(toolbar, 1);
        toolbar.Margin = new Thickness(0, 0, 0, 12);
        toolbar.HorizontalAlignment = HorizontalAlignment.Right;
        toolbar.VerticalAlignment = VerticalAlignment.Center;
        toolbar.Orientation = Orientation.Horizontal;
        toolbar.Spacing = 10;

        // The refresh button is disabled while kbn is true. The same flag shows the indeterminate
        // busy bar at the bottom of this method, so refresh cannot be pressed while that bar is
        // showing.
        var refreshButton = AddTo(toolbar, new Button());
        refreshButton.Classes.Add("refreshCircle");
        BindTo(refreshButton, Button.CommandProperty, Bound(XamlIlHelpers.mvp()));
        BindTo(refreshButton, InputElement.IsEnabledProperty, NotBound(XamlIlHelpers.kbn()));
        BindTo(refreshButton, ToolTip.TipProperty, Localized(XamlIlHelpers.mvr()));
        var refreshIcon = new Image();
        refreshIcon.BeginInit();
        refreshButton.Content = refreshIcon;
        refreshIcon.Width = 13;
        BindResource(refreshIcon, Image.SourceProperty, "IconRefresh");
        refreshIcon.EndInit();
        refreshButton.EndInit();

        // The search box binds its text to mvw and takes its placeholder from the localization
        // source.
        var searchBox = AddTo(toolbar, new TextBox());
        searchBox.Width = 230;
        searchBox.Height = 35;
        searchBox.VerticalContentAlignment = VerticalAlignment.Center;
        BindTo(searchBox, TextBox.PlaceholderTextProperty, Localized(XamlIlHelpers.mvt()));
        BindTo(searchBox, TextBox.TextProperty, Bound(XamlIlHelpers.mvw()));
        searchBox.EndInit();

        // Both combo boxes are never shown, but they stay in the tree with live bindings. Their
        // SelectedItem remains tied to mwc and mwf respectively.
        var hiddenFilterBox = AddTo(toolbar, new ComboBox());
        hiddenFilterBox.IsVisible = false;
        BindTo(hiddenFilterBox, ItemsControl.ItemsSourceProperty, Bound(XamlIlHelpers.mvz()));
        BindTo(hiddenFilterBox, SelectingItemsControl.SelectedItemProperty, Bound(XamlIlHelpers.mwc()));
        hiddenFilterBox.EndInit();

        var statusFilterBox = AddTo(toolbar, new ComboBox());
        statusFilterBox.IsVisible = false;
        statusFilterBox.ItemsSource = MachineViewModel.FilterStatuses;
        BindTo(statusFilterBox, SelectingItemsControl.SelectedItemProperty, Bound(XamlIlHelpers.mwf()));
        statusFilterBox.EndInit();

        // The options come from the static OrderByOptions list. SelectedValueBinding (mwl) picks
        // which member of each MachineOrderByOption becomes the selected value, and SelectedValue
        // is bound to mwi, so the data context receives that member rather than the option object.
        // Build_20 draws each option.
        var orderByBox = AddTo(toolbar, new ComboBox());
        orderByBox.Width = 122;
        orderByBox.Height = 35;
        orderByBox.VerticalContentAlignment = VerticalAlignment.Center;
        orderByBox.ItemsSource = MachineViewModel.OrderByOptions;
        BindTo(orderByBox, SelectingItemsControl.SelectedValueProperty, Bound(XamlIlHelpers.mwi()));
        orderByBox.SelectedValueBinding = Provide(Bound(XamlIlHelpers.mwl()), orderByBox, SelectingItemsControl.SelectedValueBindingProperty);
        orderByBox.ItemTemplate = ItemTemplate(typeof(MachineOrderByOption), &XamlClosure_39.Build_20);
        orderByBox.EndInit();

        var sortPanel = AddTo(toolbar, new StackPanel());
        sortPanel.Orientation = Orientation.Horizontal;
        sortPanel.Spacing = 0;

        // Both sort toggles read the same flag, mwr: ascending shows as checked when it is true
        // and descending when it is false. Each toggle stacks two icons with opposite visibility,
        // the plain arrow when unchecked and the white arrow when checked against the
        // MainColorBrush fill.
        var sortAscendingToggle = AddTo(sortPanel, new ToggleButton());
        sortAscendingToggle.Width = 35;
        sortAscendingToggle.Height = 35;
        sortAscendingToggle.Classes.Add("sortToggle");
        sortAscendingToggle.Classes.Add("sortToggleLeft");
        BindTo(sortAscendingToggle, ToggleButton.IsCheckedProperty, Bound(XamlIlHelpers.mwr()));
        BindTo(sortAscendingToggle, ToolTip.TipProperty, Localized(XamlIlHelpers.mwt()));
        var sortAscendingIcons = new Panel();
        sortAscendingIcons.BeginInit();
        sortAscendingToggle.Content = sortAscendingIcons;
        AddToggleIcon(sortAscendingIcons, 13, NotBound(XamlIlHelpers.mwr()), "IconArrowUp");
        AddToggleIcon(sortAscendingIcons, 13, Bound(XamlIlHelpers.mwr()), "IconArrowUpWhite");
        sortAscendingIcons.EndInit();
        sortAscendingToggle.EndInit();

        var sortDescendingToggle = AddTo(sortPanel, new ToggleButton());
        sortDescendingToggle.Width = 35;
        sortDescendingToggle.Height = 35;
        sortDescendingToggle.Classes.Add("sortToggle");
        sortDescendingToggle.Classes.Add("sortToggleRight");
        BindTo(sortDescendingToggle, ToggleButton.IsCheckedProperty, NotBound(XamlIlHelpers.mwr()));
        BindTo(sortDescendingToggle, ToolTip.TipProperty, Localized(XamlIlHelpers.mwv()));
        var sortDescendingIcons = new Panel();
        sortDescendingIcons.BeginInit();
        sortDescendingToggle.Content = sortDescendingIcons;
        AddToggleIcon(sortDescendingIcons, 13, Bound(XamlIlHelpers.mwr()), "IconArrowDown");
        AddToggleIcon(sortDescendingIcons, 13, NotBound(XamlIlHelpers.mwr()), "IconArrowDownWhite");
        sortDescendingIcons.EndInit();
        sortDescendingToggle.EndInit();

        sortPanel.EndInit();

        var viewPanel = AddTo(toolbar, new StackPanel());
        viewPanel.Orientation = Orientation.Horizontal;
        viewPanel.Spacing = 0;

        // The view toggles use mwy the same way: list view shows as checked when it is false and
        // grid view when it is true. That same flag decides which of the list and the tile
        // scroller below is visible.
        var listViewToggle = AddTo(viewPanel, new ToggleButton());
        listViewToggle.Classes.Add("viewToggle");
        listViewToggle.Classes.Add("viewToggleLeft");
        BindTo(listViewToggle, ToggleButton.IsCheckedProperty, NotBound(XamlIlHelpers.mwy()));
        BindTo(listViewToggle, ToolTip.TipProperty, Localized(XamlIlHelpers.mxa()));
        var listViewIcons = new Panel();
        listViewIcons.BeginInit();
        listViewToggle.Content = listViewIcons;
        AddToggleIcon(listViewIcons, 24, Bound(XamlIlHelpers.mwy()), "IconListView");
        AddToggleIcon(listViewIcons, 24, NotBound(XamlIlHelpers.mwy()), "IconListViewWhite");
        listViewIcons.EndInit();
        listViewToggle.EndInit();

        var gridViewToggle = AddTo(viewPanel, new ToggleButton());
        gridViewToggle.Classes.Add("viewToggle");
        gridViewToggle.Classes.Add("viewToggleRight");
        BindTo(gridViewToggle, ToggleButton.IsCheckedProperty, Bound(XamlIlHelpers.mwy()));
        BindTo(gridViewToggle, ToolTip.TipProperty, Localized(XamlIlHelpers.mxc()));
        var gridViewIcons = new Panel();
        gridViewIcons.BeginInit();
        gridViewToggle.Content = gridViewIcons;
        AddToggleIcon(gridViewIcons, 24, NotBound(XamlIlHelpers.mwy()), "IconGridView");
        AddToggleIcon(gridViewIcons, 24, Bound(XamlIlHelpers.mwy()), "IconGridViewWhite");
        gridViewIcons.EndInit();
        gridViewToggle.EndInit();

        viewPanel.EndInit();
        toolbar.EndInit();
        headerGrid.EndInit();

        // The empty-state panel shares the content row with both views. ZIndex 1 draws it above
        // them whenever mxe makes it visible.
        var emptyPanel = AddTo(layoutGrid, new StackPanel());
        Grid.SetRow(emptyPanel, 1);
        emptyPanel.HorizontalAlignment = HorizontalAlignment.Center;
        emptyPanel.VerticalAlignment = VerticalAlignment.Center;
        BindTo(emptyPanel, Visual.IsVisibleProperty, Bound(XamlIlHelpers.mxe()));
        emptyPanel.Spacing = 8;
        emptyPanel.ZIndex = 1;
        var emptyIcon = AddTo(emptyPanel, new Image());
        emptyIcon.Width = 48;
        emptyIcon.Height = 48;
        emptyIcon.Opacity = 0.5;
        BindResource(emptyIcon, Image.SourceProperty, "IconList");
        emptyIcon.EndInit();
        var emptyText = AddTo(emptyPanel, new TextBlock());
        emptyText.HorizontalAlignment = HorizontalAlignment.Center;
        emptyText.Opacity = 0.6;
        BindTo(emptyText, TextBlock.TextProperty, Localized(XamlIlHelpers.mkp()));
        emptyText.EndInit();
        emptyPanel.EndInit();

        // The row list is visible when mwy is false and takes its items from mxg. Focusable false
        // keeps the list itself out of keyboard focus. Each MachineDto row is built by Build_21.
        var machineRows = AddTo(layoutGrid, new ListBox());
        Grid.SetRow(machineRows, 1);
        machineRows.Classes.Add("machineRows");
        BindTo(machineRows, Visual.IsVisibleProperty, NotBound(XamlIlHelpers.mwy()));
        BindTo(machineRows, ItemsControl.ItemsSourceProperty, Bound(XamlIlHelpers.mxg()));
        machineRows.Focusable = false;
        machineRows.ItemTemplate = ItemTemplate(typeof(MachineDto), &XamlClosure_39.Build_21);
        machineRows.EndInit();

        // The tile scroller is visible when mwy is true and uses the same mxg source, so switching
        // views only changes which presenter shows. The tile panel comes from Build_23 and each
        // tile from Build_24.
        var tileScroller = AddTo(layoutGrid, new ScrollViewer());
        Grid.SetRow(tileScroller, 1);
        BindTo(tileScroller, Visual.IsVisibleProperty, Bound(XamlIlHelpers.mwy()));
        var machineTiles = new ItemsControl();
        machineTiles.BeginInit();
        tileScroller.Content = machineTiles;
        BindTo(machineTiles, ItemsControl.ItemsSourceProperty, Bound(XamlIlHelpers.mxg()));
        machineTiles.VerticalAlignment = VerticalAlignment.Top;
        machineTiles.ItemsPanel = new ItemsPanelTemplate { Content = DeferredControl(&XamlClosure_39.Build_23) };
        // This style sits in the tiles control's own Styles, so it stretches item
        // ContentPresenters only within that control. Each tile then fills the cell its panel
        // assigns.
        AddStyle(machineTiles.Styles,
            Selectors.OfType(Selectors.Child(Selectors.OfType(null, typeof(ItemsControl))), typeof(ContentPresenter)),
            new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch),
            new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Stretch));
        machineTiles.ItemTemplate = ItemTemplate(typeof(MachineDto), &XamlClosure_39.Build_24);
        machineTiles.EndInit();
        tileScroller.EndInit();

        // The footer puts the counters in an Auto column on the left and the footer bar in a Star
        // column, aligned right.
        var footerGrid = AddTo(layoutGrid, new Grid());
        Grid.SetRow(footerGrid, 2);
        footerGrid.Margin = new Thickness(0, 10, 0, 0);
        footerGrid.ColumnDefinitions = new ColumnDefinitions
        {
            new ColumnDefinition(new GridLength(0, GridUnitType.Auto)),
            new ColumnDefinition(new GridLength(1, GridUnitType.Star))
        };

        // The counters read as total nfn, then running nfr "/" limit nfu, for example "3 / 5". A
        // machine icon with a localized tooltip follows the limit.
        var countersPanel = AddTo(footerGrid, new StackPanel());
        countersPanel.Orientation = Orientation.Horizontal;
        countersPanel.Spacing = 16;
        countersPanel.VerticalAlignment = VerticalAlignment.Center;

        var totalPanel = AddTo(countersPanel, new StackPanel());
        totalPanel.Orientation = Orientation.Horizontal;
        totalPanel.Spacing = 4;
        var totalLabel = AddTo(totalPanel, new TextBlock());
        totalLabel.VerticalAlignment = VerticalAlignment.Center;
        totalLabel.FontSize = 12;
        totalLabel.Opacity = 0.7;
        BindTo(totalLabel, TextBlock.TextProperty, Localized(XamlIlHelpers.nfl()));
        totalLabel.EndInit();
        var totalValue = AddTo(totalPanel, new TextBlock());
        totalValue.VerticalAlignment = VerticalAlignment.Center;
        totalValue.FontSize = 12;
        totalValue.FontWeight = FontWeight.SemiBold;
        BindResource(totalValue, TextBlock.ForegroundProperty, "MainColorBrush");
        BindTo(totalValue, TextBlock.TextProperty, Bound(XamlIlHelpers.nfn()));
        totalValue.EndInit();
        totalPanel.EndInit();

        var runningPanel = AddTo(countersPanel, new StackPanel());
        runningPanel.Orientation = Orientation.Horizontal;
        runningPanel.Spacing = 4;
        var runningLabel = AddTo(runningPanel, new TextBlock());
        runningLabel.VerticalAlignment = VerticalAlignment.Center;
        runningLabel.FontSize = 12;
        runningLabel.Opacity = 0.7;
        BindTo(runningLabel, TextBlock.TextProperty, Localized(XamlIlHelpers.nfp()));
        runningLabel.EndInit();
        var runningValue = AddTo(runningPanel, new TextBlock());
        runningValue.VerticalAlignment = VerticalAlignment.Center;
        runningValue.FontSize = 12;
        runningValue.FontWeight = FontWeight.SemiBold;
        BindResource(runningValue, TextBlock.ForegroundProperty, "MainColorBrush");
        BindTo(runningValue, TextBlock.TextProperty, Bound(XamlIlHelpers.nfr()));
        runningValue.EndInit();
        var runningSeparator = AddTo(runningPanel, new TextBlock());
        runningSeparator.VerticalAlignment = VerticalAlignment.Center;
        runningSeparator.FontSize = 12;
        runningSeparator.Opacity = 0.7;
        runningSeparator.Text = "/";
        runningSeparator.EndInit();
        var runningLimit = AddTo(runningPanel, new TextBlock());
        runningLimit.VerticalAlignment = VerticalAlignment.Center;
        runningLimit.FontSize = 12;
        runningLimit.Opacity = 0.7;
        BindTo(runningLimit, TextBlock.TextProperty, Bound(XamlIlHelpers.nfu()));
        runningLimit.EndInit();
        var machineIcon = AddTo(runningPanel, new Image());
        machineIcon.Width = 14;
        machineIcon.Margin = new Thickness(4, 0, 0, 0);
        machineIcon.VerticalAlignment = VerticalAlignment.Center;
        BindResource(machineIcon, Image.SourceProperty, "IconMachine");
        BindTo(machineIcon, ToolTip.TipProperty, Localized(XamlIlHelpers.nfw()));
        machineIcon.EndInit();
        runningPanel.EndInit();
        countersPanel.EndInit();

        // FooterBarView gets its own DataContext from nfy, so its bindings resolve against that
        // object instead of this view's DataContext.
        var footerBar = AddTo(footerGrid, new FooterBarView());
        Grid.SetColumn(footerBar, 1);
        footerBar.HorizontalAlignment = HorizontalAlignment.Right;
        footerBar.VerticalAlignment = VerticalAlignment.Center;
        BindTo(footerBar, StyledElement.DataContextProperty, Bound(XamlIlHelpers.nfy()));
        footerBar.EndInit();
        footerGrid.EndInit();
        layoutGrid.EndInit();

        // A 2 px indeterminate strip along the top edge shows while kbn is true. With hit testing
        // off, clicks on it reach the header controls beneath.
        var busyBar = AddTo(panel, new ProgressBar());
        busyBar.Height = 2;
        busyBar.MinHeight = 2;
        busyBar.MinWidth = 0;
        busyBar.VerticalAlignment = VerticalAlignment.Top;
        busyBar.HorizontalAlignment = HorizontalAlignment.Stretch;
        busyBar.IsHitTestVisible = false;
        busyBar.IsIndeterminate = true;
        BindTo(busyBar, Visual.IsVisibleProperty, Bound(XamlIlHelpers.kbn()));
        busyBar.EndInit();

        // Initialization closes innermost first: panel, then border, then the root's parent frame
        // is popped, then the root itself.
        panel.EndInit();
        border.EndInit();
        context.PopParent();
        root.EndInit();

        // The context's name scope, which holds "Root", becomes the root's scope and is completed
        // only after every registration.
        NameScope.SetNameScope(root, context.AvaloniaNameScope);
        context.AvaloniaNameScope.Complete();

        // Wraps the builder pointer in a deferred factory tied to the shared context, which the
        // dictionary runs on the first lookup of the key.
        void AddResource(ResourceDictionary dictionary, string key, delegate*<IServiceProvider, object> build) =>
            dictionary.AddDeferred(key, XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<object>((nint)build, context));

        // Produces template content as a factory tied to the shared context, so each application
        // of the template gets its own control tree.
        object DeferredControl(delegate*<IServiceProvider, object> build) =>
            XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<Control>((nint)build, context);

        // Pushes the template as the parent while its content factory is created. DataType limits
        // the template to items of that type and gives compiled bindings inside it their source
        // type.
        DataTemplate ItemTemplate(Type dataType, delegate*<IServiceProvider, object> build)
        {
            var template = new DataTemplate();
            context.PushParent(template);
            template.DataType = dataType;
            template.Content = DeferredControl(build);
            context.PopParent();
            return template;
        }

        // 16777215 is 0x00FFFFFF, whose alpha byte is zero, so the brush is fully transparent.
        // Each call returns a new brush.
        IBrush TransparentBrush() => new ImmutableSolidColorBrush(16777215u);

        // Matches a type with one class, such as ToggleButton.sortToggle. A null previous selector
        // means no ancestor constraint.
        Selector Classed(Type type, string className) => Selectors.Class(Selectors.OfType(null, type), className);

        Selector MachineRows() => Classed(typeof(ListBox), "machineRows");

        // Matches the ContentPresenter in the template of a ListBoxItem that has the given
        // pseudo-class and sits under the machineRows list.
        Selector MachineRowPresenter(string pseudoClass) =>
            Selectors.OfType(
                Selectors.Template(Selectors.Class(Selectors.OfType(Selectors.Descendant(MachineRows()), typeof(ListBoxItem)), pseudoClass)),
                typeof(ContentPresenter));

        Selector Thumb() => Classed(typeof(Border), "machineItemThumb");

        // Matches buttons with the given class anywhere inside a thumbnail card border.
        Selector ThumbButton(string className) =>
            Selectors.Class(Selectors.OfType(Selectors.Descendant(Thumb()), typeof(Button)), className);

        // With inThumb false there is no ancestor constraint, so the selector matches every
        // machineBadgeSlot border, including those inside cards. With inThumb true it matches only
        // those inside a machineItemThumb border.
        Selector BadgeSlot(bool inThumb) =>
            Selectors.Class(Selectors.OfType(inThumb ? Selectors.Descendant(Thumb()) : null, typeof(Border)), "machineBadgeSlot");

        Selector BadgeImage(Selector slot) => Selectors.OfType(Selectors.Child(slot), typeof(Image));

        // Pins width and height and caps them with equal maxima, so an image of this size cannot
        // grow past it even with uniform stretch.
        SetterBase[] ImageSize(double size) => new SetterBase[]
        {
            new Setter(Layoutable.WidthProperty, size),
            new Setter(Layoutable.HeightProperty, size),
            new Setter(Layoutable.MaxWidthProperty, size),
            new Setter(Layoutable.MaxHeightProperty, size)
        };

        // Adds the setters in the given order, appends the style to target, and returns it; the
        // callers here ignore the result.
        Style AddStyle(Styles target, Selector selector, params SetterBase[] setters)
        {
            var style = new Style { Selector = selector };
            foreach (var setter in setters)
                style.Add(setter);
            target.Add(style);
            return style;
        }

        // Parses the percentage cue with the invariant culture, so "50%" reads the same under any
        // UI culture.
        KeyFrame OpacityFrame(string cue, double opacity)
        {
            var frame = new KeyFrame { Cue = Cue.Parse(cue, CultureInfo.InvariantCulture) };
            frame.Setters.Add(new Setter(Visual.OpacityProperty, opacity));
            return frame;
        }

        // Puts target and targetProperty on the context only for the duration of ProvideValue,
        // then restores both, so later extensions never see a stale target. The returned binding
        // tracks the resource by key at runtime.
        BindingBase DynamicResource(string key, object target, object? targetProperty)
        {
            context.PushParent(target);
            context.ProvideTargetProperty = targetProperty;
            var value = new DynamicResourceExtension(key).ProvideValue(context);
            context.ProvideTargetProperty = null;
            context.PopParent();
            return value;
        }

        // Same push, set, restore and pop sequence as for resources, so the compiled binding
        // extension sees which object and property it is being provided for.
        CompiledBinding Provide(CompiledBindingExtension extension, object target, object? targetProperty)
        {
            context.PushParent(target);
            context.ProvideTargetProperty = targetProperty;
            var binding = extension.ProvideValue(context);
            context.ProvideTargetProperty = null;
            context.PopParent();
            return binding;
        }

        // The setter itself is the target, with jqr() as the target property, so the resource is
        // looked up for whatever control the style is applied to.
        Setter ResourceSetter(AvaloniaProperty property, string key)
        {
            var setter = new Setter { Property = property };
            setter.Value = DynamicResource(key, setter, XamlIlHelpers.jqr());
            return setter;
        }

        Setter BindingSetter(AvaloniaProperty property, CompiledBindingExtension extension)
        {
            var setter = new Setter { Property = property };
            setter.Value = Provide(extension, setter, XamlIlHelpers.jqr());
            return setter;
        }

        // Builds a one-step path on the current DataContext through the INotifyPropertyChanged
        // accessor, so the target updates when that property raises its change event.
        CompiledBindingExtension Bound(IPropertyInfo property) =>
            new CompiledBindingExtension(new CompiledBindingPathBuilder()
                .Property(property, PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                .Build());

        // Not() inverts the value read from the property, so a true flag arrives as false.
        CompiledBindingExtension NotBound(IPropertyInfo property) =>
            new CompiledBindingExtension(new CompiledBindingPathBuilder()
                .Not()
                .Property(property, PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                .Build());

        // Setting Source makes the path read from LocalizationService.Instance instead of the
        // DataContext.
        CompiledBindingExtension Localized(IPropertyInfo property)
        {
            var extension = Bound(property);
            extension.Source = LocalizationService.Instance;
            return extension;
        }

        // Binds the property to the binding provided for this exact target and property pair.
        void BindTo(AvaloniaObject target, AvaloniaProperty property, CompiledBindingExtension extension) =>
            target.Bind(property, Provide(extension, target, property));

        void BindResource(AvaloniaObject target, AvaloniaProperty property, string key) =>
            target.Bind(property, DynamicResource(key, target, property));

        // Opens initialization and attaches child to parent. The caller must set properties and
        // then call EndInit.
        T AddTo<T>(Panel parent, T child) where T : Control
        {
            child.BeginInit();
            parent.Children.Add(child);
            return child;
        }

        // Runs the full lifecycle for one icon: create, size, bind visibility and source, close.
        // It is used to stack two icons with opposite visibility inside one toggle.
        void AddToggleIcon(Panel parent, double width, CompiledBindingExtension visibility, string source)
        {
            var icon = AddTo(parent, new Image());
            icon.Width = width;
            BindTo(icon, Visual.IsVisibleProperty, visibility);
            BindResource(icon, Image.SourceProperty, source);
            icon.EndInit();
        }
    }
}
