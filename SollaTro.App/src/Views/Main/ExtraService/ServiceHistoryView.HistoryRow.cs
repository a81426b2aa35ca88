/*
 * Builds, entirely in code, the visual for one entry of the service history list: a bordered
 * six-column grid whose text, tooltips and visibility bind to the entry in the row's data context.
 * Item bindings such as Id, Status or Amount resolve against whatever DataContext the returned
 * Border inherits. Commands and column-visibility flags come instead from the enclosing
 * ServiceHistoryView's view model, reached through an ancestor lookup. Localized strings, dates
 * and status brushes are multi-bindings that also watch the current culture or a theme version
 * signal, so they re-evaluate when either changes.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using SollaTro.App.Converters;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Theming;
using SollaTro.App.ViewModels.Main.ExtraService;
using System;

namespace SollaTro.App.Views.Main.ExtraService
{
    public partial class ServiceHistoryView : UserControl
    {
        // Builds one row of the service history list.
        private Control BuildHistoryRow()
        {
            var rootScope = new WeakReference<INameScope?>(NameScope.GetNameScope(this));

            // Walks up the visual tree to the nearest ServiceHistoryView and binds to
            // "DataContext." plus the path, so controls inside an item row can reach view-model
            // members. It only resolves once the row is attached under that view.
            Binding RootBinding(string path) =>
                new Binding("DataContext." + path) { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(ServiceHistoryView) } };

            // Binds against the localization singleton; a bracketed path such as "[Unit_Hours]"
            // goes through its indexer, while "CurrentCulture" reads a property.
            static Binding Localized(string path) =>
                new Binding(path) { Source = LocalizationService.Instance };

            // The "LocKey" converter is looked up once, at build time, from this view's resources.
            // Its first input is the item's key property and its second is the culture, which
            // makes the text refresh when the language changes.
            MultiBinding LocalizedKey(string keyPath) => new MultiBinding
            {
                Converter = (IMultiValueConverter?)this.FindResource("LocKey"),
                Bindings = { new Binding(keyPath), Localized("CurrentCulture") }
            };

            // The converter gets both the raw date and the culture, so the readable form is
            // rebuilt after a culture switch.
            static MultiBinding ReadableDate(string path) => new MultiBinding
            {
                Converter = DatetimeToReadFormatConverter.Instance,
                Bindings = { new Binding(path), Localized("CurrentCulture") }
            };

            // Combines the item's Status with the theme signal's Version, so the brush is
            // recomputed on a theme change. The converter parameter lets one converter serve both
            // badge background ("Background") and text foreground (null).
            static MultiBinding StatusBrush(object? parameter) => new MultiBinding
            {
                Converter = ExtraServiceHistoryStatusToBrushConverter.Instance,
                ConverterParameter = parameter,
                Bindings = { new Binding("Status"), new Binding("Version") { Source = ThemeVariantSignal.Instance } }
            };

            // Produces "first second" as two separately bound Runs with a literal space between.
            // For an hours entry with Amount 5, that is the amount followed by the localized hours
            // unit.
            static void AddRuns(TextBlock target, Binding first, Binding second)
            {
                // Creates the inline collection if the TextBlock has none yet, then appends to it.
                var inlines = target.Inlines ??= new InlineCollection();
                var firstRun = new Run();
                firstRun.Bind(Run.TextProperty, first);
                inlines.Add(firstRun);
                inlines.Add(" ");
                var secondRun = new Run();
                secondRun.Bind(Run.TextProperty, second);
                inlines.Add(secondRun);
            }

            // Only a one-pixel bottom border is drawn, which forms a separator line between
            // consecutive rows.
            var row = new Border
            {
                BorderThickness = new Thickness(0, 0, 0, 1),
                Padding = new Thickness(4, 8, 4, 8)
            };
            row.Classes.Add("historyRow");
            // A resource observable keeps the border brush in step with resource changes such as a
            // theme switch, instead of reading it once.
            row.Bind(Border.BorderBrushProperty, row.GetResourceObservable("BorderMainColorBrush"));

            // The star weights sum to 7.3, so each column gets weight/7.3 of the width. For
            // example, column 2 gets 1.75/7.3, about 24%.
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("0.7*,1.05*,1.75*,1.15*,1.4*,1.25*")
            };
            row.Child = grid;

            // Column 0: id with copy button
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
            idText.Bind(TextBlock.TextProperty, new Binding("Id"));
            // The tooltip repeats the full Id so it stays readable when the text is trimmed.
            idText.Bind(ToolTip.TipProperty, new Binding("Id"));
            idGrid.Children.Add(idText);

            var copyButton = new Button { VerticalAlignment = VerticalAlignment.Center };
            Grid.SetColumn(copyButton, 1);
            copyButton.Classes.Add("copyId");
            // The command lives on the view model, not the item, and the item's Id is passed as
            // its parameter.
            copyButton.Bind(Button.CommandProperty, RootBinding(nameof(ServiceHistoryViewModel.CopyIdCommand)));
            copyButton.Bind(Button.CommandParameterProperty, new Binding("Id"));
            copyButton.Bind(ToolTip.TipProperty, Localized("[ServiceHistory_CopyId]"));
            var copyIcon = new Image { Width = 14, Height = 14 };
            copyIcon.Bind(Image.SourceProperty, copyIcon.GetResourceObservable("IconCopy"));
            copyButton.Content = copyIcon;
            idGrid.Children.Add(copyButton);

            // Column 1: status badge
            var statusBadge = new Border
            {
                CornerRadius = new CornerRadius(4),
                Padding = new Thickness(8, 3, 8, 3),
                Margin = new Thickness(0, 0, 10, 0),
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                ClipToBounds = true,
                MaxWidth = 140
            };
            Grid.SetColumn(statusBadge, 1);
            // Background and foreground are both derived from Status, with the parameter selecting
            // which brush the converter returns.
            statusBadge.Bind(Border.BackgroundProperty, StatusBrush("Background"));
            grid.Children.Add(statusBadge);

            var statusText = new TextBlock { TextTrimming = TextTrimming.CharacterEllipsis };
            // StatusKey is a localization key on the item, translated here rather than shown raw.
            statusText.Bind(TextBlock.TextProperty, LocalizedKey("StatusKey"));
            statusText.Bind(ToolTip.TipProperty, LocalizedKey("StatusKey"));
            statusText.Bind(TextBlock.ForegroundProperty, StatusBrush(null));
            statusBadge.Child = statusText;

            // Column 2: service name, or service type with date
            var serviceNameText = new TextBlock
            {
                TextTrimming = TextTrimming.CharacterEllipsis,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 10, 0)
            };
            Grid.SetColumn(serviceNameText, 2);
            serviceNameText.Bind(TextBlock.TextProperty, new Binding("ServiceName"));
            serviceNameText.Bind(ToolTip.TipProperty, new Binding("ServiceName"));
            // The service name and the type/date panel share column 2. The view model's
            // ShowServiceName and ShowServiceType flags decide which is visible for the whole
            // list.
            serviceNameText.Bind(Visual.IsVisibleProperty, RootBinding(nameof(ServiceHistoryViewModel.ShowServiceName)));
            grid.Children.Add(serviceNameText);

            var serviceTypePanel = new StackPanel
            {
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 10, 0),
                Spacing = 2,
                ClipToBounds = true
            };
            Grid.SetColumn(serviceTypePanel, 2);
            serviceTypePanel.Bind(Visual.IsVisibleProperty, RootBinding(nameof(ServiceHistoryViewModel.ShowServiceType)));
            grid.Children.Add(serviceTypePanel);

            var serviceTypeText = new TextBlock { TextTrimming = TextTrimming.CharacterEllipsis };
            serviceTypeText.Bind(TextBlock.TextProperty, LocalizedKey("ServiceTypeKey"));
            serviceTypeText.Bind(ToolTip.TipProperty, LocalizedKey("ServiceTypeKey"));
            serviceTypePanel.Children.Add(serviceTypeText);

            var createdText = new TextBlock
            {
                Opacity = 0.65,
                FontSize = 12,
                TextTrimming = TextTrimming.CharacterEllipsis
            };
            // Column 2 shows the creation date, while column 5 shows the completion date.
            createdText.Bind(TextBlock.TextProperty, ReadableDate("CreatedAt"));
            createdText.Bind(ToolTip.TipProperty, ReadableDate("CreatedAt"));
            serviceTypePanel.Children.Add(createdText);

            // Column 3: amount or target details
            var detailPanel = new StackPanel
            {
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 10, 0),
                ClipToBounds = true
            };
            Grid.SetColumn(detailPanel, 3);
            grid.Children.Add(detailPanel);

            var hoursText = new TextBlock { TextTrimming = TextTrimming.CharacterEllipsis };
            // Hours, days and credit lines each appear only when the item's matching flag is true.
            // Hidden children of the StackPanel take no space.
            hoursText.Bind(Visual.IsVisibleProperty, new Binding("IsHours"));
            hoursText.Bind(ToolTip.TipProperty, new Binding("Amount"));
            AddRuns(hoursText, new Binding("Amount"), Localized("[Unit_Hours]"));
            detailPanel.Children.Add(hoursText);

            var daysText = new TextBlock { TextTrimming = TextTrimming.CharacterEllipsis };
            daysText.Bind(Visual.IsVisibleProperty, new Binding("IsDays"));
            daysText.Bind(ToolTip.TipProperty, new Binding("Amount"));
            AddRuns(daysText, new Binding("Amount"), Localized("[Unit_Days]"));
            detailPanel.Children.Add(daysText);

            var creditText = new TextBlock { TextTrimming = TextTrimming.CharacterEllipsis };
            creditText.Bind(Visual.IsVisibleProperty, new Binding("IsCredit"));
            creditText.Bind(ToolTip.TipProperty, new Binding("CreditAmount"));
            // Unlike hours and days, credit puts the localized label first and the amount after
            // it.
            AddRuns(creditText, Localized("[Label_Credit]"), new Binding("CreditAmount"));
            detailPanel.Children.Add(creditText);

            var targetPanel = new StackPanel { Spacing = 2 };
            // Target name and detail are shown together, and only when the item reports HasTarget.
            targetPanel.Bind(Visual.IsVisibleProperty, new Binding("HasTarget"));
            detailPanel.Children.Add(targetPanel);

            var targetNameText = new TextBlock { TextTrimming = TextTrimming.CharacterEllipsis };
            targetNameText.Bind(TextBlock.TextProperty, new Binding("TargetName"));
            targetNameText.Bind(ToolTip.TipProperty, new Binding("TargetName"));
            targetPanel.Children.Add(targetNameText);

            var targetDetailText = new TextBlock
            {
                Opacity = 0.65,
                FontSize = 12,
                TextTrimming = TextTrimming.CharacterEllipsis
            };
            targetDetailText.Bind(TextBlock.TextProperty, new Binding("TargetDetail"));
            targetDetailText.Bind(ToolTip.TipProperty, new Binding("TargetDetail"));
            targetPanel.Children.Add(targetDetailText);

            // Wrapping is allowed, but MaxHeight 40 caps the block, and text past that height is
            // trimmed with an ellipsis. The full text remains in the tooltip.
            var detailsText = new TextBlock
            {
                TextWrapping = TextWrapping.Wrap,
                MaxHeight = 40,
                TextTrimming = TextTrimming.CharacterEllipsis
            };
            detailsText.Bind(TextBlock.TextProperty, new Binding("Details"));
            detailsText.Bind(ToolTip.TipProperty, new Binding("Details"));
            detailsText.Bind(Visual.IsVisibleProperty, new Binding("ShowDetails"));
            detailPanel.Children.Add(detailsText);

            // Binds the same Details text as the block above but is controlled by
            // ShowFallbackDetails. Which of the two shows depends on the item's flags.
            var fallbackDetailsText = new TextBlock
            {
                TextWrapping = TextWrapping.Wrap,
                MaxHeight = 40,
                TextTrimming = TextTrimming.CharacterEllipsis
            };
            fallbackDetailsText.Bind(TextBlock.TextProperty, new Binding("Details"));
            fallbackDetailsText.Bind(ToolTip.TipProperty, new Binding("Details"));
            fallbackDetailsText.Bind(Visual.IsVisibleProperty, new Binding("ShowFallbackDetails"));
            detailPanel.Children.Add(fallbackDetailsText);

            // Column 4: message
            var messageText = new TextBlock
            {
                TextWrapping = TextWrapping.Wrap,
                MaxHeight = 40,
                TextTrimming = TextTrimming.CharacterEllipsis,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 10, 0)
            };
            // Message uses the same wrap, 40-unit cap and ellipsis trimming as the details blocks.
            Grid.SetColumn(messageText, 4);
            messageText.Bind(TextBlock.TextProperty, new Binding("Message"));
            messageText.Bind(ToolTip.TipProperty, new Binding("Message"));
            grid.Children.Add(messageText);

            // Column 5: date
            var dateText = new TextBlock
            {
                Opacity = 0.65,
                FontSize = 12,
                VerticalAlignment = VerticalAlignment.Center,
                TextTrimming = TextTrimming.CharacterEllipsis
            };
            Grid.SetColumn(dateText, 5);
            // The readable completion date uses the same culture-aware converter as the creation
            // date.
            dateText.Bind(TextBlock.TextProperty, ReadableDate("CompletedAt"));
            dateText.Bind(ToolTip.TipProperty, ReadableDate("CompletedAt"));
            grid.Children.Add(dateText);

            // The Border is returned without a DataContext of its own; item bindings resolve
            // against the one it inherits where it is placed.
            return row;
        }
    }
}
