/*
 * Avalonia user control whose markup is built in the constructor; once loaded, it passes itself to
 * ConfirmChoiceHover's static Attach.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using static SollaTro.App.Views.DialogsCommon.ConfirmChoiceHover;

namespace SollaTro.App.Views.Main.TransferData.Dialogs;

public partial class TaskDetailDialogView : UserControl
{
    public TaskDetailDialogView()
    {
        InitializeComponent();
    }

    protected override void OnLoaded(RoutedEventArgs e)
    {
        base.OnLoaded(e);
        // This runs only after base loading, when the control is in the visual tree.
        Attach(this);
    }
}
