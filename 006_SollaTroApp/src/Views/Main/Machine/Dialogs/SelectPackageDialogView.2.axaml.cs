using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using SollaTro.App.Converters;
using SollaTro.App.Converters.Machine;
using SollaTro.App.Control.Extensions;
using SollaTro.App.ViewModels.Base.Controller;
using SollaTro.App.ViewModels.Machine.Dialogs;

namespace SollaTro.App.Views.Main.Machine.Dialogs;

public partial class SelectPackageDialogView : UserControl
{
    public SelectPackageDialogView()
    {
        // Controls declared in the markup exist only after this call.
        this.InitializeComponent();
    }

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
