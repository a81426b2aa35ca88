using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Presenters;
using Avalonia.Layout;
using Avalonia.Threading;
using SollaTro.App.ViewModels.Main.Machine.Dialogs;
using SollaTro.App.Views.Main.Machine.Dialogs;
using SollaTro.Core.Dto.Content.Machine;

namespace SollaTro.App.Services.Dialog;

/// <summary>
/// Pre-instantiates the settings dialog once the main window reports machines
/// and reuses it afterwards, so the first settings popup is faster.
/// The warm instance is built in a zero-size, opacity-0, input-transparent host
/// inside the main window's own content and removed from it again after one
/// background pass. When the dialog is needed the view is detached from its
/// host and handed over; until the warm instance exists the dialog is built
/// the normal way.
/// </summary>
public sealed class SettingsDialogWarmup
{
    private readonly DialogService? _dialogs;
    private readonly SettingsMachineDialogViewModel _viewModel;

    private SettingsMachineDialogView? _view;
    private bool _warmed;

    public SettingsDialogWarmup(
        IDialogService dialogs,
        SettingsMachineDialogViewModel viewModel)
    {
        // Null when a different IDialogService is supplied, which disables the check for the
        // dialog being already open.
        _dialogs = dialogs as DialogService;
        _viewModel = viewModel;
    }

    /// <summary>
    /// Initializes the settings view-model with the requested machine and
    /// attaches the warm view to it, if one exists.
    /// </summary>
    public SettingsMachineDialogViewModel Prepare(MachineDto machine)
    {
        // The same view-model instance is reused for every machine, so each Prepare overwrites the
        // state from the last one.
        _viewModel.Initialize(machine);
        if(_view is not null)
        {
            _view.DataContext = _viewModel;
        }

        return _viewModel;
    }

    /// <summary>
    /// Hands over the warm view, detached from whatever hosts it, when it is
    /// bound to <paramref name="viewModel"/>; otherwise returns null.
    /// </summary>
    public Control? TakeView(SettingsMachineDialogViewModel viewModel)
    {
        // The warm view is handed out only when bound to this exact view-model instance; otherwise
        // the caller builds its own view.
        if(_view is null || !ReferenceEquals(_view.DataContext, viewModel))
        {
            return null;
        }

        Detach(_view);
        return _view;
    }

    /// <summary>
    /// Called whenever the main window reports machines. Schedules a
    /// background-priority build with the first machine until the warm
    /// instance exists.
    /// </summary>
    public void NoteMachines(System.Collections.Generic.IReadOnlyList<MachineDto> machines)
    {
        // After a successful warm-up, later machine reports do nothing.
        if(_warmed || machines.Count == 0 || Application.Current is null)
        {
            return;
        }

        var firstMachine = machines[0];
        // Background priority defers building until pending layout and input work is done, keeping
        // startup responsive.
        Dispatcher.UIThread.Post(() => Warm(firstMachine), DispatcherPriority.Background);
    }

    /// <summary>
    /// Builds the settings dialog tree for <paramref name="machine"/> and parks
    /// it in a hidden host inside the main window's content.
    /// </summary>
    private void Warm(MachineDto machine)
    {
        // Several posts may be queued before the first one runs; only the first to succeed builds.
        if(_warmed || Application.Current is null)
        {
            return;
        }

        // The dialog is already open with this view-model: leave it alone.
        if(ReferenceEquals(_dialogs?.CurrentDialog, _viewModel))
        {
            return;
        }

        _viewModel.Initialize(machine);
        _view ??= new SettingsMachineDialogView();
        _view.DataContext = _viewModel;

        // Without a desktop lifetime or a Panel as window content nothing is parked, _warmed stays
        // false, and the next machine report tries again.
        var host = EnsureHost();
        if(host is null)
        {
            return;
        }

        // A view that already has a parent is not added again, since a control can belong to only
        // one parent.
        if(_view.Parent is null)
        {
            host.Children.Add(_view);
        }

        _warmed = true;
        // Removing the view in a later background pass lets it go through one layout and render
        // before it is taken out; the view object is kept for reuse.
        Dispatcher.UIThread.Post(() => Unpark(host), DispatcherPriority.Background);
    }

    /// <summary>
    /// Removes the parked view from the host, and the host from the window's
    /// content.
    /// </summary>
    private void Unpark(Panel host)
    {
        if(_view?.Parent == host)
        {
            host.Children.Remove(_view);
        }

        // The host is only removed when it still sits in a Panel.
        if(host.Parent is Panel fixedCanvas)
        {
            fixedCanvas.Children.Remove(host);
        }
    }

    private static Panel? EnsureHost()
    {
        var desktop = Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;
        if(desktop is null)
        {
            return null;
        }

        if(desktop.MainWindow?.Content is not Panel fixedCanvas)
        {
            return null;
        }

        // The fixed size and large negative top margin give the view a real layout while placing
        // it far outside the visible window area.
        var host = new Panel
        {
            IsHitTestVisible = false,
            Opacity = 0,
            Focusable = false,
            Width = 820,
            Height = 700,
            Margin = new Thickness(0, -8000, 0, 0),
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Top,
        };
        fixedCanvas.Children.Add(host);
        return host;
    }

    /// <summary>Removes the view from whatever currently hosts it.</summary>
    private static void Detach(Control view)
    {
        if(view.Parent is not { } parent)
        {
            return;
        }

        // Only these parent kinds are handled; a view under any other parent stays attached.
        switch(parent)
        {
            case Panel panel:
                panel.Children.Remove(view);
                break;
            case Decorator decorator:
                decorator.Child = null;
                break;
            case ContentPresenter presenter:
                presenter.Content = null;
                break;
            case ContentControl contentControl:
                contentControl.Content = null;
                break;
        }
    }
}
