using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using SollaTro.App.Converters;
using SollaTro.App.Converters.Machine;
using Avalonia.Interactivity;
using SollaTro.App.ViewModels.Main.Machine.Dialogs;
using SollaTro.Core.Entity.Rental;

namespace SollaTro.App.Views.Main.Machine.Dialogs;

public partial class SelectPackageDialogView : UserControl
{
    /// <summary>Size of the small icons in the package cards and the empty state.</summary>
    public static double IconSize => 20;

    public SelectPackageDialogView()
    {
        // Controls declared in the markup exist only after this call.
        this.InitializeComponent();
        // The list's SelectedItem binding is one-way; a click on a card picks the package.
        PackageList.SelectionChanged += (_, _) =>
        {
            if (DataContext is SelectPackageDialogViewModel vm && PackageList.SelectedItem is ServicePackageViewEntity package)
                vm.SelectedPackage = package;
        };
    }

    private void OnBackClick(object? sender, RoutedEventArgs e) => PackageList.ScrollIntoView(0);

    private void OnNextClick(object? sender, RoutedEventArgs e) => PackageList.ScrollIntoView(Math.Max(0, PackageList.ItemCount - 1));

    /// <summary>
    /// Each call builds a new converter; nothing is cached.
    /// </summary>
    private static PackageSoftwareSupportToIconConverter CreateSoftwareSupportIconConverter()
    {
        return new PackageSoftwareSupportToIconConverter();
    }

    private static LocalizedFormatConverter CreateLocalizedFormatConverter()
    {
        return new LocalizedFormatConverter();
    }

    /// <summary>
    /// One package row: the support icon and the localized text side by side, 12 units apart.
    /// </summary>
    private static StackPanel CreatePackageItemPanel()
    {
        return new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 12
        };
    }
}
