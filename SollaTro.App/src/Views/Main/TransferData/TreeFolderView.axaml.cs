/*
 * Turns pointer and key input on folder tree nodes into commands on the TreeFolderViewModel held
 * in DataContext. A left single click selects the pressed node, a double click expands it unless
 * it is a drive, and Space runs the delete command.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using SollaTro.Core.Dto.Content.TreeFolder;
using SollaTro.App.ViewModels.Main.TransferData;

namespace SollaTro.App.Views.Main.TransferData;

public partial class TreeFolderView : UserControl
{
    public TreeFolderView() => InitializeComponent();

    private void OnNodePointerPressed(object? sender, PointerPressedEventArgs e)
    {
        PointerPoint point = e.GetCurrentPoint(this);
        if (!point.Properties.IsLeftButtonPressed) return;

        // Presses on elements whose DataContext is not a CloudItemDto are left unhandled.
        if (sender is not Control c || c.DataContext is not CloudItemDto item) return;
        if (this.DataContext is not TreeFolderViewModel vm) return;

        // 把焦点给整棵树的根容器，后续键盘事件才能冒泡到 OnTreeKeyDown
        e.Handled = true;
        this.Focus();

        // 单击：选中；双击：展开/折叠
        // 跳过 Root 节点的双击展开
        if (e.ClickCount >= 2)
        {
            if (item.TypeItem != Core.Enums.Explorer.TypeItemEnum.DRIVE)
                vm.ExpandCommand.ExecuteAsync(item);
            // Returning here keeps the second press of a double click from also running
            // SelectCommand.
            return;
        }

        vm.SelectCommand.ExecuteAsync(item);
    }

    private void OnTreeKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key != Key.Space) return;
        if (this.DataContext is not TreeFolderViewModel vm) return;

        // 空格 → 删除当前选中节点
        e.Handled = true;
        // No node is passed, so the event itself does not pick the target.
        vm.DeleteSelectedCommand.ExecuteAsync(null);
    }
}
