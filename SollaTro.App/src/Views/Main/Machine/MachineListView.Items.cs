/*
 * Builds a per-machine context menu from the view model, and defines a shared item template and a
 * three-column items panel for the list. The click handler pairs the button's MachineDto with the
 * view's MachineViewModel, and each menu entry routes back through MenuActionCommand with that
 * entry as its parameter.
 */
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Media.Immutable;
using SollaTro.App.Services.Localization;
using SollaTro.App.ViewModels.Main.Machine;
using SollaTro.Core.Dto.Content.Machine;

namespace SollaTro.App.Views.Main.Machine;

public partial class MachineListView : UserControl
{
    public MachineListView()
    {
        InitializeComponent();
    }

    /// <summary>Opens a machine's context menu (settings, renew, reset, remove) under its "⋯" button.</summary>
    private void OnMenuClick(object? sender, RoutedEventArgs e)
    {
        // Returns without opening anything if the button isn't bound to a machine or the view
        // lacks its view model.
        if (sender is not Button { DataContext: MachineDto machine } button || DataContext is not MachineViewModel vm)
            return;
        var menu = new ContextMenu();
        foreach (var item in vm.MenuItems(machine))
            menu.Items.Add(new MenuItem
            {
                Header = LocalizationService.Instance[item.NameKey],
                Command = vm.MenuActionCommand,
                CommandParameter = item,
                IsEnabled = item.IsEnabled,
            });
        menu.Open(button);
    }

    private static readonly FuncControlTemplate MachineItemTemplate = new((parent, scope) =>
    {
        var border = new Border();
        // An alpha of zero keeps the border transparent but still hit-testable; Template priority
        // lets styles override it.
        border.SetValue(Border.BackgroundProperty, new ImmutableSolidColorBrush(0x00FFFFFFu), BindingPriority.Template);

        var presenter = new ContentPresenter();
        border.Child = presenter;
        presenter.Bind(ContentPresenter.ContentProperty, new TemplateBinding(ContentControl.ContentProperty));

        return border;
    });

    private static readonly FuncTemplate<Panel?> MachineItemsPanel = new(() =>
    {
        var grid = new UniformGrid();
        // Rows follow the item count, so seven machines fill three rows.
        grid.SetValue(UniformGrid.ColumnsProperty, 3, BindingPriority.Template);
        return grid;
    });
}
