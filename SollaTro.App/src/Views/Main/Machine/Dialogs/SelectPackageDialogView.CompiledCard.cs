/*
 * Builds one fixed-width package card in code: a Border holding a DockPanel whose bottom-docked
 * footer shows rental badges, price blocks and savings, and whose fill area shows name, GPU,
 * specifications, options, notes and an item list. Build_4 resolves the "LocFormat" converter once
 * from the service provider and hands it to every formatted line, so they all share that one
 * instance. Data values bind against the DataContext through INPC-based compiled bindings.
 * Localized strings bind to LocalizationService.Instance instead, and brushes, fonts and icons
 * follow resource observables. Element pairs bound to the same property, one plain and one
 * negated, make alternates visible in turn.
 */
namespace SollaTro.App.Views.Main.Machine.Dialogs;

using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Data.Core;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using CompiledAvaloniaXaml;
using SollaTro.App.Services.Localization;

public partial class SelectPackageDialogView : UserControl
{
    private partial class XamlClosure_34
    {
        public static object Build_4(IServiceProvider serviceProvider)
        {
            // The context does two jobs: the static resource lookup just below, and being captured
            // by the items panel and item template factories in CreateSpecifications.
            var context = CreateContext(serviceProvider);
            // The converter is resolved once when the card is built; a resource under that key
            // that is not an IMultiValueConverter makes this cast throw.
            var locFormat = (IMultiValueConverter)new StaticResourceExtension("LocFormat").ProvideValue(context);

            // The width is fixed at 286 so cards in a row line up, and the 18 bottom padding gives
            // the footer more room than the 14 on the other sides.
            var card = new Border
            {
                Width = 286d,
                VerticalAlignment = VerticalAlignment.Stretch,
                CornerRadius = new CornerRadius(10d),
                BorderThickness = new Thickness(1d),
                Padding = new Thickness(14d, 14d, 14d, 18d),
            };
            card.Classes.Add("packageCard");

            var content = new Grid();
            content.Classes.Add("packageContent");
            card.Child = content;

            var dock = new DockPanel { LastChildFill = true };
            content.Children.Add(dock);

            // The footer has to be docked to the bottom and added first, because with
            // LastChildFill the last child takes whatever space is left; adding the specifications
            // after it keeps them as the filling child.
            var footer = CreateFooter(locFormat);
            DockPanel.SetDock(footer, Dock.Bottom);
            dock.Children.Add(footer);

            dock.Children.Add(CreateSpecifications(locFormat, context));

            return card;
        }

        /// <summary>
        /// Stacks, from top to bottom: a splitter, two alternate rental badges, two alternate price
        /// blocks, a caption and a savings row. Visibility for every part comes from bindings, so
        /// the card reacts to data changes without being rebuilt.
        /// </summary>
        private static StackPanel CreateFooter(IMultiValueConverter locFormat)
        {
            var footer = new StackPanel { Spacing = 6d };

            var splitter = new Border { Height = 1d, Margin = new Thickness(0d, 4d, 0d, 0d) };
            // Binding to the resource observable rather than reading the brush once lets the
            // splitter colour follow resource changes.
            BindResource(splitter, Border.BackgroundProperty, "SplitterColorBrush");
            footer.Children.Add(splitter);

            var flexibleBadge = CreateRentalBadge("packageRentalTypeFlexible");
            // Shown while kru is true; the fixed badge below binds the same property negated, so
            // the two badges take turns.
            flexibleBadge.Bind(Visual.IsVisibleProperty, CreateBinding(XamlIlHelpers.kru()));
            var flexibleText = new TextBlock
            {
                FontWeight = FontWeight.SemiBold,
                FontSize = 12d,
                HorizontalAlignment = HorizontalAlignment.Center,
                TextAlignment = TextAlignment.Center,
            };
            flexibleText.Classes.Add("packageRentalFlexible");
            flexibleText.Bind(TextBlock.TextProperty, CreateLocalizedBinding(XamlIlHelpers.krw()));
            flexibleBadge.Child = flexibleText;
            footer.Children.Add(flexibleBadge);

            var fixedBadge = CreateRentalBadge("packageRentalTypeOnly");
            // inverted puts Not in the path, so this badge shows when kru is false; it is the only
            // badge that carries a tooltip.
            fixedBadge.Bind(Visual.IsVisibleProperty, CreateBinding(XamlIlHelpers.kru(), inverted: true));
            fixedBadge.Bind(ToolTip.TipProperty, CreateLocalizedBinding(XamlIlHelpers.kry()));
            var fixedText = new TextBlock
            {
                FontWeight = FontWeight.SemiBold,
                FontSize = 12d,
                HorizontalAlignment = HorizontalAlignment.Center,
            };
            fixedText.Classes.Add("packageRentalOnly");
            fixedText.Bind(TextBlock.TextProperty, CreateLocalizedBinding(XamlIlHelpers.ksa()));
            fixedBadge.Child = fixedText;
            footer.Children.Add(fixedBadge);

            // Both price blocks call CreatePriceRow, which binds ksf, so they show the same
            // number; only the flexible block adds a title above it.
            var flexiblePrice = CreatePriceBlock();
            flexiblePrice.Bind(Visual.IsVisibleProperty, CreateBinding(XamlIlHelpers.kru()));
            var flexibleTitle = new TextBlock
            {
                FontWeight = FontWeight.Bold,
                HorizontalAlignment = HorizontalAlignment.Center,
            };
            flexibleTitle.Bind(TextBlock.TextProperty, CreateLocalizedBinding(XamlIlHelpers.ksc()));
            flexiblePrice.Children.Add(flexibleTitle);
            flexiblePrice.Children.Add(CreatePriceRow());
            flexiblePrice.Children.Add(CreatePriceUnit());
            footer.Children.Add(flexiblePrice);

            var fixedPrice = CreatePriceBlock();
            // Negated like the fixed badge, so price block and badge switch together on the same
            // kru value.
            fixedPrice.Bind(Visual.IsVisibleProperty, CreateBinding(XamlIlHelpers.kru(), inverted: true));
            fixedPrice.Children.Add(CreatePriceRow());
            fixedPrice.Children.Add(CreatePriceUnit());
            footer.Children.Add(fixedPrice);

            var caption = new TextBlock
            {
                FontWeight = FontWeight.Bold,
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(0d, 8d, 0d, 0d),
            };
            caption.Bind(TextBlock.TextProperty, CreateLocalizedBinding(XamlIlHelpers.ksj()));
            footer.Children.Add(caption);

            var savings = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("*,Auto"),
                Margin = new Thickness(0d, 4d, 0d, 0d),
            };
            var savingsVisibility = CreateBinding(XamlIlHelpers.mky());
            // IsNotNull hides the whole savings row only when mky is null; any non-null value,
            // including a zero, keeps it visible.
            savingsVisibility.Converter = ObjectConverters.IsNotNull;
            savings.Bind(Visual.IsVisibleProperty, savingsVisibility);

            var savingsLabel = new TextBlock
            {
                FontSize = 11d,
                Opacity = 0.7,
                VerticalAlignment = VerticalAlignment.Center,
            };
            Grid.SetColumn(savingsLabel, 0);
            savingsLabel.Bind(TextBlock.TextProperty, CreateLocalizedBinding(XamlIlHelpers.mla()));
            savings.Children.Add(savingsLabel);

            var saveBadge = new Border
            {
                CornerRadius = new CornerRadius(3d),
                Padding = new Thickness(8d, 2d, 8d, 2d),
            };
            Grid.SetColumn(saveBadge, 1);
            saveBadge.Classes.Add("packageSaveBadge");
            // The badge's visibility hangs on mlc, not on mky, so the row can show its label while
            // the badge stays hidden when mlc is null.
            var saveVisibility = CreateBinding(XamlIlHelpers.mlc());
            saveVisibility.Converter = ObjectConverters.IsNotNull;
            saveBadge.Bind(Visual.IsVisibleProperty, saveVisibility);
            var saveText = new TextBlock { FontSize = 11d, Foreground = Brushes.White };
            // The badge text is mlc run through the shared converter with the SaveFormat key, the
            // same route that CreateFormattedLine uses.
            saveText.Bind(TextBlock.TextProperty,
                CreateFormatBinding(locFormat, "Dashboard.PackagePopup.SaveFormat", XamlIlHelpers.mlc()));
            saveBadge.Child = saveText;
            savings.Children.Add(saveBadge);

            footer.Children.Add(savings);

            return footer;
        }

        /// <summary>
        /// Builds, in order, a header, a GPU line, four formatted spec lines, an options row, two
        /// rich-text notes and a horizontal item list. The converter goes to the formatted lines,
        /// and the context goes to the items control's factories.
        /// </summary>
        private static StackPanel CreateSpecifications(IMultiValueConverter locFormat, IServiceProvider context)
        {
            var specifications = new StackPanel { Spacing = 6d };

            var header = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 6d,
                HorizontalAlignment = HorizontalAlignment.Center,
            };
            var name = new TextBlock
            {
                FontSize = 16.8,
                FontWeight = FontWeight.Bold,
                VerticalAlignment = VerticalAlignment.Center,
            };
            // The name is plain data from kpr and is not localized; its font family comes from the
            // "GeForce" resource key.
            name.Bind(TextBlock.TextProperty, CreateBinding(XamlIlHelpers.kpr()));
            BindResource(name, TextBlock.FontFamilyProperty, "GeForce");
            header.Children.Add(name);

            var typeBadge = new Border
            {
                CornerRadius = new CornerRadius(5d),
                Padding = new Thickness(6d, 2d, 6d, 2d),
            };
            typeBadge.Classes.Add("packageTypeBadge");
            var typeVisibility = CreateBinding(XamlIlHelpers.kpt());
            // With StringConverters.IsNotNullOrEmpty an empty string hides the type badge the same
            // way null does, and the badge's text binds the same kpt value.
            typeVisibility.Converter = StringConverters.IsNotNullOrEmpty;
            typeBadge.Bind(Visual.IsVisibleProperty, typeVisibility);
            var typeText = new TextBlock { FontWeight = FontWeight.Bold, Foreground = Brushes.White };
            typeText.Bind(TextBlock.TextProperty, CreateBinding(XamlIlHelpers.kpt()));
            BindResource(typeText, TextBlock.FontFamilyProperty, "GeForce");
            typeBadge.Child = typeText;
            header.Children.Add(typeBadge);
            specifications.Children.Add(header);

            var gpu = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 4d,
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(0d, 6d, 0d, 6d),
            };
            var gpuBadge = new Border
            {
                Width = 26d,
                Height = 24d,
                CornerRadius = new CornerRadius(3d),
                VerticalAlignment = VerticalAlignment.Center,
            };
            gpuBadge.Classes.Add("packageGpuBadge");
            var gpuCount = new TextBlock
            {
                FontSize = 15d,
                FontWeight = FontWeight.Bold,
                Foreground = Brushes.White,
                TextAlignment = TextAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
            };
            // The count goes inside a 26 by 24 badge at font size 15, so values with several
            // digits may not fit the fixed width.
            gpuCount.Bind(TextBlock.TextProperty, CreateBinding(XamlIlHelpers.kpw()));
            BindResource(gpuCount, TextBlock.FontFamilyProperty, "GeForce");
            gpuBadge.Child = gpuCount;
            gpu.Children.Add(gpuBadge);

            var gpuName = new TextBlock
            {
                FontSize = 18d,
                FontWeight = FontWeight.Bold,
                VerticalAlignment = VerticalAlignment.Center,
            };
            gpuName.Bind(TextBlock.TextProperty, CreateBinding(XamlIlHelpers.kpy()));
            BindResource(gpuName, TextBlock.FontFamilyProperty, "GeForce");
            BindResource(gpuName, TextBlock.ForegroundProperty, "TextColorBrush");
            gpu.Children.Add(gpuName);

            var gpuDetail = new TextBlock
            {
                FontSize = 18d,
                FontWeight = FontWeight.Bold,
                VerticalAlignment = VerticalAlignment.Center,
            };
            gpuDetail.Classes.Add("packageGreenAccent");
            gpuDetail.Bind(TextBlock.TextProperty, CreateBinding(XamlIlHelpers.kqa()));
            BindResource(gpuDetail, TextBlock.FontFamilyProperty, "GeForce");
            gpu.Children.Add(gpuDetail);
            specifications.Children.Add(gpu);

            // Only the microarchitecture and CPU lines may wrap; the RAM and storage lines stay on
            // one line.
            specifications.Children.Add(CreateFormattedLine(locFormat, "Machine.Detail.MicroarchitectureFormat", XamlIlHelpers.kqd(), wrap: true));
            specifications.Children.Add(CreateFormattedLine(locFormat, "Machine.Detail.CpuFormat", XamlIlHelpers.kqg(), wrap: true));
            specifications.Children.Add(CreateFormattedLine(locFormat, "Machine.CreateDetails.RamFormat", XamlIlHelpers.kqj(), wrap: false));
            specifications.Children.Add(CreateFormattedLine(locFormat, "Machine.CreateDetails.StorageFormat", XamlIlHelpers.kqm(), wrap: false));

            var optionsRow = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 0d,
                HorizontalAlignment = HorizontalAlignment.Center,
            };
            var optionsLabel = new TextBlock { FontSize = 12d };
            // The label stays visible all the time, and each option text after it shows or hides
            // through its own flag.
            optionsLabel.Bind(TextBlock.TextProperty, CreateLocalizedBinding(XamlIlHelpers.kqo()));
            optionsRow.Children.Add(optionsLabel);

            var firstOption = new TextBlock { FontSize = 12d };
            firstOption.Bind(TextBlock.TextProperty, CreateLocalizedBinding(XamlIlHelpers.kqq()));
            // The text comes from the localization service, but visibility from kqt on the
            // DataContext, so the two bindings resolve against different sources.
            firstOption.Bind(Visual.IsVisibleProperty, CreateBinding(XamlIlHelpers.kqt()));
            optionsRow.Children.Add(firstOption);

            var secondOption = new TextBlock { FontSize = 12d };
            secondOption.Bind(TextBlock.TextProperty, CreateLocalizedBinding(XamlIlHelpers.kqv()));
            secondOption.Bind(Visual.IsVisibleProperty, CreateBinding(XamlIlHelpers.kqy()));
            optionsRow.Children.Add(secondOption);
            specifications.Children.Add(optionsRow);

            var firstNote = CreateNoteText();
            // Inlines is asserted non-null with the bang operator. The literal " " strings between
            // runs keep neighbouring words apart, because runs are joined without spacing.
            firstNote.Inlines!.Add(CreateRun(XamlIlHelpers.kra(), bold: true));
            firstNote.Inlines.Add(" ");
            firstNote.Inlines.Add(CreateRun(XamlIlHelpers.krc(), bold: false));
            firstNote.Inlines.Add(" ");
            // The runs alternate bold and regular, so paired label and value strings read as bold
            // text followed by plain text.
            firstNote.Inlines.Add(CreateRun(XamlIlHelpers.kre(), bold: true));
            firstNote.Inlines.Add(" ");
            firstNote.Inlines.Add(CreateRun(XamlIlHelpers.krg(), bold: false));
            specifications.Children.Add(firstNote);

            var secondNote = CreateNoteText();
            secondNote.Inlines!.Add(CreateRun(XamlIlHelpers.kri(), bold: true));
            secondNote.Inlines.Add(" ");
            secondNote.Inlines.Add(CreateRun(XamlIlHelpers.krk(), bold: false));
            specifications.Children.Add(secondNote);

            var itemsRow = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Center,
                Spacing = 0d,
                Margin = new Thickness(0d, 4d, 0d, 4d),
            };
            // Both factories call Build_5 or Build_6 with the captured context each time a panel
            // or item container is needed. The template lambda ignores its data and scope
            // arguments, and FuncDataTemplate<string> is typed for string items.
            var items = new ItemsControl
            {
                ItemsPanel = new FuncTemplate<Panel?>(() => (Panel)Build_5(context)),
                ItemTemplate = new FuncDataTemplate<string>((_, _) => (Control)Build_6(context)),
            };
            // Items come from krm on the DataContext; a null or empty source leaves only the
            // suffix text in this row.
            items.Bind(ItemsControl.ItemsSourceProperty, CreateBinding(XamlIlHelpers.krm()));
            itemsRow.Children.Add(items);

            var itemsSuffix = new TextBlock
            {
                FontSize = 12d,
                Opacity = 0.6,
                Margin = new Thickness(4d, 0d, 0d, 0d),
            };
            itemsSuffix.Bind(TextBlock.TextProperty, CreateLocalizedBinding(XamlIlHelpers.krr()));
            itemsRow.Children.Add(itemsSuffix);
            specifications.Children.Add(itemsRow);

            return specifications;
        }

        /// <summary>
        /// Shared frame for both rental badges; only the style class differs, so styles keyed on
        /// className supply the colours.
        /// </summary>
        private static Border CreateRentalBadge(string className)
        {
            var badge = new Border
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                BorderThickness = new Thickness(1d),
                CornerRadius = new CornerRadius(4d),
                Padding = new Thickness(10d, 4d, 10d, 4d),
                Margin = new Thickness(0d, 2d, 0d, 0d),
            };
            badge.Classes.Add(className);
            return badge;
        }

        /// <summary>
        /// Fresh panel per call, since one control instance cannot sit under two parents; the 8 top
        /// margin separates it from the badge above.
        /// </summary>
        private static StackPanel CreatePriceBlock() =>
            new StackPanel
            {
                Spacing = 0d,
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(0d, 8d, 0d, 0d),
            };

        /// <summary>
        /// A large number and an 18 by 18 coin icon sit side by side. The icon's 9 bottom margin
        /// raises it from the row's bottom edge so it lines up with the text.
        /// </summary>
        private static StackPanel CreatePriceRow()
        {
            var row = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Center,
                Spacing = 4d,
            };

            var price = new TextBlock { FontSize = 32d, FontWeight = FontWeight.Bold };
            price.Classes.Add("packageMainAccent");
            var priceBinding = CreateBinding(XamlIlHelpers.ksf());
            // The "0.##" format drops trailing zeros and keeps at most two decimals: 12.0 shows as
            // "12", 12.5 as "12.5" and 3.14159 as "3.14".
            priceBinding.StringFormat = "{0:0.##}";
            price.Bind(TextBlock.TextProperty, priceBinding);
            BindResource(price, TextBlock.FontFamilyProperty, "GeForce");
            row.Children.Add(price);

            var coin = new Panel
            {
                Width = 18d,
                Height = 18d,
                VerticalAlignment = VerticalAlignment.Bottom,
                Margin = new Thickness(0d, 0d, 0d, 9d),
            };
            // Panel stacks its children in the same space, so both images fill the 18 by 18 area,
            // and IconIRP, added second, is drawn above IconIRPDisable.
            coin.Children.Add(CreateCoin("coinMuted", "IconIRPDisable"));
            coin.Children.Add(CreateCoin("coinLive", "IconIRP"));
            row.Children.Add(coin);

            return row;
        }

        private static Image CreateCoin(string className, string resourceKey)
        {
            var image = new Image();
            image.Classes.Add(className);
            // The image source follows the resource observable, so a resource change under this
            // key swaps the icon.
            BindResource(image, Image.SourceProperty, resourceKey);
            return image;
        }

        private static TextBlock CreatePriceUnit()
        {
            var unit = new TextBlock
            {
                FontSize = 11d,
                Opacity = 0.7,
                HorizontalAlignment = HorizontalAlignment.Center,
            };
            // This is also a fresh instance per price block, for the same single-parent reason as
            // the other helpers.
            unit.Bind(TextBlock.TextProperty, CreateLocalizedBinding(XamlIlHelpers.ksh()));
            return unit;
        }

        /// <summary>
        /// Centered 12-point line whose text is formatKey filled with value through the shared
        /// converter; wrap turns on wrapping, otherwise the default no-wrap stays.
        /// </summary>
        private static TextBlock CreateFormattedLine(IMultiValueConverter locFormat, string formatKey, IPropertyInfo value, bool wrap)
        {
            var line = new TextBlock
            {
                FontSize = 12d,
                HorizontalAlignment = HorizontalAlignment.Center,
            };
            if (wrap)
            {
                line.TextWrapping = TextWrapping.Wrap;
            }
            line.Bind(TextBlock.TextProperty, CreateFormatBinding(locFormat, formatKey, value));
            return line;
        }

        private static TextBlock CreateNoteText() =>
            new TextBlock
            {
                FontSize = 12d,
                TextAlignment = TextAlignment.Center,
                TextWrapping = TextWrapping.Wrap,
            };

        /// <summary>
        /// Run text always comes from the localization service, and bold only sets the weight, so
        /// the note texts are localized strings and not data values.
        /// </summary>
        private static Run CreateRun(IPropertyInfo text, bool bold)
        {
            var run = new Run();
            if (bold)
            {
                run.FontWeight = FontWeight.Bold;
            }
            run.Bind(Run.TextProperty, CreateLocalizedBinding(text));
            return run;
        }

        /// <summary>
        /// The converter receives values in binding order, index 0 being the data value and index 1
        /// jwa from the localization service, with formatKey as the parameter. Because jwa is
        /// bound, a change to it re-runs the conversion and refreshes the text.
        /// </summary>
        private static MultiBinding CreateFormatBinding(IMultiValueConverter locFormat, string formatKey, IPropertyInfo value) =>
            new MultiBinding
            {
                Converter = locFormat,
                ConverterParameter = formatKey,
                Bindings =
                {
                    CreateBinding(value),
                    CreateLocalizedBinding(XamlIlHelpers.jwa()),
                },
            };

        /// <summary>
        /// Not is added to the path ahead of the property, so the negation applies to the value
        /// read. The INPC accessor makes the binding update when the source raises PropertyChanged
        /// for that property.
        /// </summary>
        private static CompiledBindingExtension CreateBinding(IPropertyInfo property, bool inverted = false)
        {
            var path = new CompiledBindingPathBuilder();
            if (inverted)
            {
                // Without this step inverted would have no effect, and each Not-bound alternate
                // would show together with its plain counterpart.
                path = path.Not();
            }
            return new CompiledBindingExtension(path
                .Property(property, Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateInpcPropertyAccessor)
                .Build());
        }

        private static CompiledBindingExtension CreateLocalizedBinding(IPropertyInfo property)
        {
            // Setting Source replaces the DataContext as the root, so the path reads from
            // LocalizationService.Instance, and a property with the same name on the view model is
            // never used.
            var binding = CreateBinding(property);
            binding.Source = LocalizationService.Instance;
            return binding;
        }

        /// <summary>
        /// Unlike a one-time lookup, the resource observable pushes a new value whenever the
        /// resource under that key changes in the element's scope.
        /// </summary>
        private static void BindResource(StyledElement element, AvaloniaProperty property, string resourceKey) =>
            element.Bind(property, element.GetResourceObservable(resourceKey));
    }
}
