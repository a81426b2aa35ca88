using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using SollaTro.App.ViewModels;

namespace SollaTro.App.Services.Dialog;

public sealed partial class DialogService : ObservableObject, IDialogService
{
    /// <summary>
    /// Cancel closes this layer with the default result, for stack-wide or topmost closes.
    /// </summary>
    private readonly record struct StackedDialog(ViewModelBase ViewModel, Action Cancel);

    public event System.Action? DialogOpened;
    public event System.Action? DialogClosed;

    /// <summary>
    /// Multi-layer stack of currently open dialogs.
    /// <see cref="CurrentDialog" /> mirrors the top of this stack so the
    /// single-dialog bindings keep working.
    /// </summary>
    private readonly Stack<StackedDialog> _stack = new();

    [ObservableProperty]
    private ViewModelBase? _currentDialog;

    public Task<TResult> ShowAsync<TResult>(DialogViewModelBase<TResult> viewModel)
    {
        var tcs = new TaskCompletionSource<TResult>();

        // Capture the post-close actions once the dialog reports its result.
        // RequestClose is raised whether the user clicks OK / Cancel; we
        // close exactly that one layer (the topmost when the dialog reported).
        void OnRequestClose(TResult result)
        {
            // Guards against a second close, such as Cancel running after RequestClose already
            // fired, which would otherwise pop or notify twice.
            if(tcs.Task.IsCompleted)
            {
                return;
            }

            viewModel.RequestClose -= OnRequestClose;

            // Remove the layer that owns this callback. We don't pop blindly -
            // the dialog might not have been on top (e.g., the user closed a
            // lower dialog first by stacking control calls).
            if(_stack.Count > 0 && ReferenceEquals(_stack.Peek().ViewModel, viewModel))
            {
                _stack.Pop();
            }
            else
            {
                var above = new Stack<StackedDialog>();
                while(_stack.Count > 0 && !ReferenceEquals(_stack.Peek().ViewModel, viewModel))
                {
                    above.Push(_stack.Pop());
                }
                if(_stack.Count > 0)
                {
                    _stack.Pop();
                }
                while(above.Count > 0)
                {
                    _stack.Push(above.Pop());
                }
            }

            // CurrentDialog now mirrors the new top of the stack (or null).
            CurrentDialog = _stack.Count > 0 ? _stack.Peek().ViewModel : null;
            // DialogClosed fires only once the last layer is gone, pairing with DialogOpened for
            // the overlay as a whole.
            if(_stack.Count == 0)
            {
                DialogClosed?.Invoke();
            }

            tcs.TrySetResult(result);
        }

        viewModel.RequestClose += OnRequestClose;

        // Register the layer first, then mirror it into CurrentDialog so the
        // single-dialog bindings see it. Cancelling a layer closes it with the
        // default result.
        _stack.Push(new StackedDialog(viewModel, () => OnRequestClose(default!)));

        // DialogOpened fires on every push, including when a dialog is stacked over another,
        // before CurrentDialog changes: listeners still see the dialog (if any) that was showing.
        DialogOpened?.Invoke();
        CurrentDialog = viewModel;

        return tcs.Task;
    }

    public void CloseCurrent()
    {
        // Each Cancel removes the top layer through OnRequestClose, so the loop ends once the
        // stack is empty; a Cancel that did not pop would keep it spinning.
        while(_stack.Count > 0)
        {
            _stack.Peek().Cancel();
        }
    }

    public void CloseTopmost()
    {
        if(_stack.Count > 0)
        {
            _stack.Peek().Cancel();
        }
    }

    public void NotifyNativeOverlayOpening() => DialogOpened?.Invoke();

    public void NotifyNativeOverlayClosed()
    {
        // A native overlay closing must not report closed while in-app dialogs are still stacked.
        if(_stack.Count == 0)
        {
            DialogClosed?.Invoke();
        }
    }
}
