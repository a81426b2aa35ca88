using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Media.Immutable;
using SollaTro.App.ViewModels.Main;
using PasswordList = SollaTro.Core.Projects.PasswordList;

namespace SollaTro.App.Views.Main.Machine;

public partial class MachineListView : UserControl
{
    /// <summary>
    /// Static, so every view instance shares one password list; GetPasswordsList returns this same
    /// list, not a copy.
    /// </summary>
    public static List<PasswordList> Passwords { get; set; }  = new();

    public static VncData VncData { get; set; } = new();
    
    public static string PwdDbPath { get; set; }

    private static readonly FuncControlTemplate MachineItemTemplate = new((parent, scope) =>
    {
        var border = new Border();
        // The brush is fully transparent white rather than null, so the whole card area still
        // hit-tests for pointer input; Template priority lets a style or local value on the item
        // override it.
        border.SetValue(Border.BackgroundProperty, new ImmutableSolidColorBrush(0x00FFFFFFu), BindingPriority.Template);

        var presenter = new ContentPresenter();
        border.Child = presenter;
        presenter.Bind(ContentPresenter.ContentProperty, new TemplateBinding(ContentControl.ContentProperty));

        return border;
    });

    private static readonly FuncTemplate<Panel?> MachineItemsPanel = new(() =>
    {
        var grid = new UniformGrid();
        // Three columns at Template priority; a style setting Columns replaces this value.
        grid.SetValue(UniformGrid.ColumnsProperty, 3, BindingPriority.Template);
        return grid;
    });

    public static List<PasswordList> GetPasswordsList()
    {
        return Passwords;
    }
}
