/*
 * Builds the remote desktop tab's visual tree in code: a two-row grid whose header shows machine
 * status, billing figures and a toolbar, and whose body stacks three session hosts and two message
 * overlays on a black background. Nearly every shown value, visibility flag and command is a
 * binding against the DataContext. Localized text binds to the LocalizationService singleton, and
 * colours and icons follow theme resources through resource observables. InitializeComponent fills
 * the fields and registers the hosts in a new NameScope, which is attached to the control and
 * completed only after the whole tree exists.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using SollaTro.App.Converters;
using SollaTro.App.Converters.Machine;
using SollaTro.App.Services.Localization;
using SollaTro.Rdp;
using SollaTro.WebRtc;

namespace SollaTro.App.Views.Main.Machine;

public partial class RemoteDesktopTabView : UserControl
{
    /// <summary>
    /// One shared immutable brush highlights every emphasised billing figure: used time, current
    /// cost, remaining time and plan price.
    /// </summary>
    private static readonly IBrush AccentBrush = new ImmutableSolidColorBrush(0xFFED8A34);

    /// <summary>
    /// These start as null! and are assigned only in BuildVideoLayer, so they hold null until
    /// InitializeComponent has run.
    /// </summary>
    private Grid VideoLayer = null!;
    private FreeRdpHost RdpHost = null!;
    private MacRdpSurface MacRdp = null!;
    private WebRtcSessionHost WebRtcHost = null!;

    /// <summary>
    /// Order matters here: the tooltip converter must be in Resources before BuildHeader runs,
    /// because BuildMachineInfo fetches it through the Resources indexer while building the status
    /// dot. Binding IsVisible to IsSelected hides the whole tab, video layer included, whenever it
    /// is not the selected tab.
    /// </summary>
    private void InitializeComponent()
    {
        var nameScope = new NameScope();

        this.Bind(IsVisibleProperty, new Binding("IsSelected"));
        BindResource(this, BackgroundProperty, "BackgroundPopupColorBrush");

        Resources.Add("MachineDisconnectedTooltipConverter", new MachineDisconnectedTooltipConverter());
        Resources.Add("LocFormat", new LocalizedFormatConverter());

        var root = new Grid { RowDefinitions = new RowDefinitions("Auto,*") };
        root.Children.Add(BuildHeader());
        root.Children.Add(BuildVideoLayer(nameScope));
        Content = root;

        NameScope.SetNameScope(this, nameScope);
        nameScope.Complete();
    }

    /// <summary>
    /// The first column takes the leftover width and the other two size to their content, so the
    /// billing and toolbar columns keep their size while the clipped info panel absorbs any
    /// shortage.
    /// </summary>
    private Grid BuildHeader()
    {
        var header = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto,Auto"),
            MinHeight = 40
        };
        Grid.SetRow(header, 0);
        BindResource(header, Panel.BackgroundProperty, "BackgroundPopupColorBrush");

        // Each builder places its panel with Grid.SetColumn, so the order they are added in does
        // not decide their columns.
        header.Children.Add(BuildMachineInfo());
        header.Children.Add(BuildBillingInfo());
        header.Children.Add(BuildToolbar());
        return header;
    }

    /// <summary>
    /// Unlike the other builders this is an instance method, because it reads the converter from
    /// this control's Resources.
    /// </summary>
    private StackPanel BuildMachineInfo()
    {
        var statusDot = new Ellipse { Width = 8, Height = 8 };
        statusDot.Bind(IsVisibleProperty, new Binding("Machine.HasStatus"));
        // The dot's fill comes from IsAvailable through a converter, and the dot appears only when
        // HasStatus is true.
        statusDot.Bind(Shape.FillProperty, new Binding("Machine.IsAvailable")
        {
            Converter = BoolToAvailabilityBrushConverter.Instance
        });
        // Adding the CurrentLanguage binding makes the converter run again whenever that property
        // changes, not only when Machine changes.
        statusDot.Bind(ToolTip.TipProperty, new MultiBinding
        {
            Converter = (IMultiValueConverter)Resources["MachineDisconnectedTooltipConverter"]!,
            Bindings = { new Binding("Machine"), Loc("CurrentLanguage") }
        });

        var machineName = new TextBlock
        {
            FontSize = 12,
            Opacity = 0.8,
            VerticalAlignment = VerticalAlignment.Center
        };
        // Label and name are separate Runs in one TextBlock, so only the name is semibold while
        // both share one line.
        machineName.Inlines!.Add(BoundRun(Loc("MachineLabel")));
        machineName.Inlines.Add(BoundRun(new Binding("Machine.Name"), FontWeight.SemiBold));

        var region = new TextBlock
        {
            FontSize = 12,
            Opacity = 0.8,
            VerticalAlignment = VerticalAlignment.Center
        };
        region.Bind(TextBlock.TextProperty, new Binding("Machine.Region"));

        var badgeText = new TextBlock
        {
            FontSize = 11,
            FontWeight = FontWeight.SemiBold,
            Foreground = new ImmutableSolidColorBrush(0xFFFFFFFF)
        };
        badgeText.Bind(TextBlock.TextProperty, new Binding("Machine.PlanBadge"));

        var badge = new Border
        {
            CornerRadius = new CornerRadius(3),
            Padding = new Thickness(5, 1),
            Child = badgeText
        };
        // The badge colour is a theme resource binding, so it updates when the resource changes
        // instead of being fixed at build time.
        BindResource(badge, Border.BackgroundProperty, "GreenBrush");

        // This run is built apart because its foreground is a resource binding, which BoundRun's
        // fixed-brush parameter cannot express.
        var planDetailRun = BoundRun(new Binding("Machine.PlanDetail"));
        BindResource(planDetailRun, TextElement.ForegroundProperty, "MainColorBrush");

        var plan = new TextBlock
        {
            FontSize = 12,
            VerticalAlignment = VerticalAlignment.Center
        };
        plan.Inlines!.Add(BoundRun(new Binding("Machine.PlanName"), FontWeight.Bold));
        plan.Inlines.Add(new Run { Text = " " });
        plan.Inlines.Add(planDetailRun);

        var planPanel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 6,
            VerticalAlignment = VerticalAlignment.Center,
            Children = { badge, plan }
        };
        // The leading "!" negates the bound value, so the badge and plan name are hidden for trial
        // machines.
        planPanel.Bind(IsVisibleProperty, new Binding("!Machine.IsTrial"));

        var machinePanel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 6,
            VerticalAlignment = VerticalAlignment.Center,
            Children = { statusDot, machineName, region, planPanel }
        };

        var dash = new TextBlock
        {
            Text = "-",
            FontSize = 12,
            Opacity = 0.5,
            VerticalAlignment = VerticalAlignment.Center
        };

        // The status text is ConnectionStatusLog on the DataContext rather than a Machine
        // property.
        var status = new TextBlock
        {
            FontWeight = FontWeight.SemiBold,
            VerticalAlignment = VerticalAlignment.Center
        };
        status.Bind(TextBlock.TextProperty, new Binding("ConnectionStatusLog"));
        BindResource(status, TextBlock.ForegroundProperty, "TextColorBrush");

        var info = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8,
            Margin = new Thickness(12, 4, 12, 4),
            VerticalAlignment = VerticalAlignment.Center,
            ClipToBounds = true,
            Children = { machinePanel, dash, status }
        };
        Grid.SetColumn(info, 0);
        return info;
    }

    /// <summary>
    /// Hourly and fixed figures sit in two panels that each follow their own flag. Nothing here
    /// makes the flags exclusive, so the column may show both panels, one or none.
    /// </summary>
    private static StackPanel BuildBillingInfo()
    {
        var usage = new TextBlock { FontSize = 12, Opacity = 0.8 };
        usage.Inlines!.Add(BoundRun(Loc("UsageLabel")));
        // Only the used time gets the accent brush; the total after the slash keeps the
        // TextBlock's colour.
        usage.Inlines.Add(BoundRun(new Binding("Machine.UsedTime"), FontWeight.SemiBold, AccentBrush));
        usage.Inlines.Add(new Run { Text = " / " });
        usage.Inlines.Add(BoundRun(new Binding("Machine.TotalTime"), FontWeight.SemiBold));

        var cost = new TextBlock { FontSize = 12, Opacity = 0.8 };
        // A null CurrentCost hides the whole cost line, label included, instead of showing an
        // empty value.
        cost.Bind(IsVisibleProperty, new Binding("Machine.CurrentCost")
        {
            Converter = ObjectConverters.IsNotNull
        });
        cost.Inlines!.Add(BoundRun(Loc("CostLabel")));
        // The format keeps at most two decimals and drops trailing zeros: 12.5 gives "12.5 iR", 3
        // gives "3 iR" and 1.236 gives "1.24 iR".
        cost.Inlines.Add(BoundRun(new Binding("Machine.CurrentCost") { StringFormat = "{0:0.##} iR" },
            FontWeight.SemiBold, AccentBrush));

        var hourlyPanel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 16,
            Children = { usage, cost }
        };
        hourlyPanel.Bind(IsVisibleProperty, new Binding("Machine.IsHourlyPlan"));

        var remaining = new TextBlock { FontSize = 12, Opacity = 0.8 };
        remaining.Inlines!.Add(BoundRun(Loc("RemainingLabel")));
        remaining.Inlines.Add(BoundRun(new Binding("Machine.RemainingTime"), FontWeight.SemiBold, AccentBrush));

        var price = new TextBlock { FontSize = 12, Opacity = 0.8 };
        price.Inlines!.Add(BoundRun(Loc("PriceLabel")));
        price.Inlines.Add(BoundRun(new Binding("Machine.PlanPrice") { StringFormat = "{0:0.##} iR" },
            FontWeight.SemiBold, AccentBrush));

        var fixedPanel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 16,
            Children = { remaining, price }
        };
        fixedPanel.Bind(IsVisibleProperty, new Binding("Machine.IsFixedPlan"));

        var billing = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 16,
            Margin = new Thickness(12, 0, 8, 0),
            VerticalAlignment = VerticalAlignment.Center,
            Children = { hourlyPanel, fixedPanel }
        };
        Grid.SetColumn(billing, 1);
        return billing;
    }

    /// <summary>
    /// Every button comes from LinkButton, so each gets the link style, a localized tooltip and a
    /// command bound by path on the DataContext. Separators split renew, then favourite and
    /// settings, then the window and session actions.
    /// </summary>
    private static StackPanel BuildToolbar()
    {
        var renewButton = LinkButton("RenewTooltip", "OpenRenewalCommand");
        renewButton.Bind(IsVisibleProperty, new Binding("Machine.CanRenew"));
        renewButton.Content = Icon("IconRenewalMenu", 16);

        // The glyph's large font with a smaller LineHeight, together with the button's zero
        // MinHeight, reduced padding and negative top margin, keeps it in line with the 16-pixel
        // icons without making the header taller.
        var favoriteText = new TextBlock
        {
            Text = "*",
            FontSize = 33,
            LineHeight = 24,
            FontWeight = FontWeight.Bold,
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center
        };
        BindResource(favoriteText, TextBlock.ForegroundProperty, "SecondColorBrush");

        var favoriteButton = LinkButton("FavoriteTooltip", "ToggleFavoriteCommand");
        favoriteButton.Padding = new Thickness(4, 0, 4, 2);
        favoriteButton.Margin = new Thickness(0, -2, 0, 0);
        favoriteButton.MinHeight = 0;
        favoriteButton.VerticalAlignment = VerticalAlignment.Center;
        favoriteButton.Content = favoriteText;

        var settingsButton = LinkButton("SettingsTooltip", "OpenSettingsCommand");
        settingsButton.Content = Icon("IconSettings", 20.8);

        // Detach and attach bind to opposite values of IsDetached, so only one of the two shows at
        // a time; both use the same icon.
        var detachButton = LinkButton("DetachTabTooltip", "DetachCommand");
        detachButton.Bind(IsVisibleProperty, new Binding("!IsDetached"));
        detachButton.Content = Icon("IconDetachTab", 16);

        var attachButton = LinkButton("AttachTabTooltip", "ReattachCommand");
        attachButton.Bind(IsVisibleProperty, new Binding("IsDetached"));
        attachButton.Content = Icon("IconDetachTab", 16);

        var downloadButton = LinkButton("DownloadRdpTooltip", "DownloadRdpCommand");
        downloadButton.Content = Icon("IconDownloadRdp", 16);

        var reconnectButton = LinkButton("ReconnectTooltip", "ReconnectCommand");
        reconnectButton.Content = Icon("IconRefresh", 16);

        var fullscreenButton = LinkButton("FullscreenTooltip", "FullscreenCommand");
        fullscreenButton.Content = Icon("IconFullscreen", 16);

        var toolbar = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 4,
            Margin = new Thickness(0, 4, 10, 4),
            VerticalAlignment = VerticalAlignment.Center,
            Children =
            {
                renewButton,
                Separator(),
                favoriteButton,
                settingsButton,
                Separator(),
                detachButton,
                attachButton,
                downloadButton,
                reconnectButton,
                fullscreenButton
            }
        };
        Grid.SetColumn(toolbar, 2);
        return toolbar;
    }

    /// <summary>
    /// A Grid without row or column definitions stacks its children in one cell, with later
    /// children drawn on top. The overlays are added last, so they cover whichever session host is
    /// visible.
    /// </summary>
    private Grid BuildVideoLayer(NameScope nameScope)
    {
        VideoLayer = new Grid
        {
            Name = "VideoLayer",
            Background = new ImmutableSolidColorBrush(0xFF000000)
        };
        Grid.SetRow(VideoLayer, 1);
        // Setting Name alone does not make a control findable here; registering it in the scope
        // passed in from InitializeComponent is what lets name lookups on this control resolve it.
        nameScope.Register("VideoLayer", VideoLayer);

        RdpHost = new FreeRdpHost { Name = "RdpHost" };
        nameScope.Register("RdpHost", RdpHost);
        RdpHost.Bind(IsVisibleProperty, new Binding("IsRdpHostVisible"));
        VideoLayer.Children.Add(RdpHost);

        MacRdp = new MacRdpSurface { Name = "MacRdp" };
        nameScope.Register("MacRdp", MacRdp);
        // Unlike the other two hosts, this surface has no visibility binding and starts hidden;
        // its IsVisible is set directly.
        MacRdp.IsVisible = false;
        VideoLayer.Children.Add(MacRdp);

        WebRtcHost = new WebRtcSessionHost { Name = "WebRtcHost" };
        nameScope.Register("WebRtcHost", WebRtcHost);
        WebRtcHost.Bind(IsVisibleProperty, new Binding("IsWebRtcHostVisible"));
        VideoLayer.Children.Add(WebRtcHost);

        // With these arguments the detached overlay shows while IsDetached is true and runs
        // ReattachCommand, the same command as the toolbar's attach button.
        VideoLayer.Children.Add(BuildOverlay("IsDetached", "TabDetachedMessage", "ReattachTab", "ReattachCommand"));
        VideoLayer.Children.Add(BuildOverlay("IsFullscreen", "FullscreenActiveMessage", "ExitFullscreen", "FullscreenCommand"));
        return VideoLayer;
    }

    /// <summary>
    /// The four strings are binding paths or localization keys, not literal text: visibility and
    /// command paths resolve on the DataContext, the message and button keys on the localization
    /// service.
    /// </summary>
    private static Border BuildOverlay(string visibilityPath, string messageKey, string buttonKey, string commandPath)
    {
        var message = new TextBlock
        {
            Opacity = 0.7,
            HorizontalAlignment = HorizontalAlignment.Center
        };
        message.Bind(TextBlock.TextProperty, Loc(messageKey));

        var button = new Button
        {
            Width = 150,
            HorizontalAlignment = HorizontalAlignment.Center
        };
        button.Classes.Add("primary");
        button.Bind(ContentControl.ContentProperty, Loc(buttonKey));
        button.Bind(Button.CommandProperty, new Binding(commandPath));

        var overlay = new Border
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(10),
            Padding = new Thickness(30, 24),
            BoxShadow = BoxShadows.Parse("0 4 16 0 #40000000"),
            Child = new StackPanel
            {
                Spacing = 14,
                HorizontalAlignment = HorizontalAlignment.Center,
                Children = { message, button }
            }
        };
        // The overlay card appears only while its bound flag is true.
        overlay.Bind(IsVisibleProperty, new Binding(visibilityPath));
        BindResource(overlay, Border.BackgroundProperty, "BackgroundPopupColorBrush");
        BindResource(overlay, Border.BorderBrushProperty, "BorderPopupColorBrush");
        return overlay;
    }

    private static Button LinkButton(string tooltipKey, string commandPath)
    {
        var button = new Button();
        button.Classes.Add("link");
        button.Bind(ToolTip.TipProperty, Loc(tooltipKey));
        button.Bind(Button.CommandProperty, new Binding(commandPath));
        return button;
    }

    /// <summary>
    /// Only the width is fixed; with Image's default uniform stretch the height follows the source
    /// image's aspect ratio.
    /// </summary>
    private static Image Icon(string resourceKey, double width)
    {
        var image = new Image { Width = width };
        BindResource(image, Image.SourceProperty, resourceKey);
        return image;
    }

    private static Border Separator()
    {
        var separator = new Border
        {
            Width = 1,
            Height = 20,
            Margin = new Thickness(4, 0)
        };
        BindResource(separator, Border.BackgroundProperty, "SplitterColorBrush");
        return separator;
    }

    /// <summary>
    /// A null weight or brush leaves the run's value unset, so it takes its look from the enclosing
    /// TextBlock.
    /// </summary>
    private static Run BoundRun(BindingBase binding, FontWeight? weight = null, IBrush? foreground = null)
    {
        var run = new Run();
        run.Bind(Run.TextProperty, binding);
        if (weight.HasValue)
            run.FontWeight = weight.Value;
        if (foreground != null)
            run.Foreground = foreground;
        return run;
    }

    /// <summary>
    /// The key is used as a property path on the LocalizationService singleton; setting Source
    /// makes the binding ignore the DataContext.
    /// </summary>
    private static Binding Loc(string path) =>
        new Binding(path) { Source = LocalizationService.Instance };

    /// <summary>
    /// The resource observable supplies the resource's current value and follows later changes,
    /// such as a theme switch, for as long as the binding exists.
    /// </summary>
    private static void BindResource(StyledElement target, AvaloniaProperty property, string resourceKey) =>
        target.Bind(property, target.GetResourceObservable(resourceKey));
}
