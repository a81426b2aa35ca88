/*
 * Shows an SSH shell session for a tab's view model in a terminal control and passes keystrokes
 * and size changes to it. The first SshTabViewModel data context subscribes to the view model and
 * starts a connection. Each reconnect request starts another attempt, which disposes the prior
 * session and replaces the terminal model. A generation counter, bumped per attempt, and a closed
 * flag, set on detach, let callbacks from superseded attempts or arriving after detach be dropped.
 * Connection state and status text go back to the view model.
 */
using System.ComponentModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Threading;
using SollaTro.App.Services.Ssh;
using SollaTro.App.Services.Localization;
using SollaTro.App.ViewModels.Main.Machine;
using SvcSystems.UI.Terminal;
using System;
using System.Threading;
using System.Threading.Tasks;
namespace SollaTro.App.Views.Main.Machine;

public partial class SshTabView : UserControl
{
    /// <summary>
    /// Terminal size in cells, sent with each connect and resize; 120x32 only sizes the first model
    /// until the control reports a real size.
    /// </summary>
    private uint _columns = 120;
    private uint _rows = 32;
    /// <summary>
    /// Incremented once per connect attempt; callbacks capture their value and compare it with this
    /// to drop work from older attempts.
    /// </summary>
    private int _generation;
    private TerminalControlModel _model;
    private SshShellSession? _session;
    private SshTabViewModel? _viewModel;
    /// <summary>
    /// A 0/1 flag set atomically so only the first SshTabViewModel data context starts a
    /// connection.
    /// </summary>
    private int _started;
    /// <summary>
    /// Set to 1 on detach and never cleared, so reconnects and late callbacks after detach do
    /// nothing.
    /// </summary>
    private int _closed;

    public SshTabView()
    {
        InitializeComponent();
        _model = CreateModel();
        TerminalHost.Model = _model;
        _model.UserInput += OnUserInput;
        _model.SizeChanged += OnSizeChanged;
        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object? sender, EventArgs e)
    {
        if (Interlocked.Exchange(ref _started, 1) is not 0)
            return;
        if (DataContext is not SshTabViewModel viewModel)
        {
            // Releases the start flag when the data context is not an SshTabViewModel, so a later
            // change can still connect.
            Interlocked.Exchange(ref _started, 0);
            return;
        }

        _viewModel = viewModel;
        viewModel.PropertyChanged += OnViewModelPropertyChanged;
        viewModel.ReconnectRequested += OnReconnectRequested;
        _ = ConnectAsync(viewModel);
    }

    private void OnReconnectRequested(object? sender, EventArgs e)
    {
        if (_viewModel is null || Volatile.Read(ref _closed) is not 0)
            return;
        _ = ConnectAsync(_viewModel);
    }

    protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
    {
        // Set before the session is disposed so that its pending callbacks see the tab as closed.
        Volatile.Write(ref _closed, 1);
        if (_viewModel is not null)
        {
            _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            _viewModel.ReconnectRequested -= OnReconnectRequested;
        }
        _model.UserInput -= OnUserInput;
        _model.SizeChanged -= OnSizeChanged;
        _session?.Dispose();
        _session = null;
        base.OnDetachedFromVisualTree(e);
    }

    private async Task ConnectAsync(SshTabViewModel viewModel)
    {
        // Example: if attempt 1 is still awaiting the connect when a reconnect makes this 2,
        // attempt 1's output and close callbacks compare 1 with 2 and return.
        var generation = Interlocked.Increment(ref _generation);
        var loc = LocalizationService.Instance;

        _session?.Dispose();
        _session = null;
        // A fresh model clears the previous session's screen; ResetTerminal moves the input and
        // size handlers onto it.
        ResetTerminal();

        viewModel.IsConnected = false;
        ShowStatus(loc["Machine.Ssh.Connecting"]);

        try
        {
            // Takes the new model's size into _columns and _rows before they are passed to the
            // connect call.
            ApplyViewportSize();

            var session = new SshShellSession();
            _session = session;
            // The session reads off the UI thread; its close callback posts back to the UI thread
            // because it touches the model and the view model.
            session.Output += data => OnOutput(generation, data);
            // A server may end the session before the connected state below is shown; the end then
            // waits for it, so the tab never stays "connected" to a closed session.
            string? endedWith = null;
            var shownConnected = false;
            void ShowEnded()
            {
                viewModel.IsConnected = false;
                // A null or empty close message shows the generic disconnected text; only a
                // non-empty message is also written into the terminal.
                var text = string.IsNullOrEmpty(endedWith) ? loc["Machine.Ssh.Disconnected"] : endedWith;
                ShowStatus(text);
                if (!string.IsNullOrEmpty(endedWith))
                    _model.Feed("\r\n" + text + "\r\n");
            }
            session.Closed += message => Dispatcher.UIThread.Post(() =>
            {
                if (generation != Volatile.Read(ref _generation) || Volatile.Read(ref _closed) is not 0)
                    return;
                // Null becomes empty so endedWith still marks the session as ended when the server
                // gives no message.
                endedWith = message ?? string.Empty;
                if (shownConnected)
                    ShowEnded();
            });
            await session.ConnectAsync(viewModel.Connection, _columns, _rows, CancellationToken.None);
            // The await can outlast a reconnect or a detach; without this check a stale session
            // would keep writing into the new terminal.
            if (generation != Volatile.Read(ref _generation) || Volatile.Read(ref _closed) is not 0)
                return;

            Dispatcher.UIThread.Post(() =>
            {
                if (generation != Volatile.Read(ref _generation) || Volatile.Read(ref _closed) is not 0)
                    return;
                // Reads the size again because the terminal may have been laid out while
                // connecting.
                ApplyViewportSize();
                viewModel.IsConnected = true;
                ShowStatus(loc["Machine.Ssh.Connected"]);
                if (viewModel.IsSelected)
                    TerminalHost.Focus();
                // Set before the endedWith check, so an end that arrived earlier is shown right
                // after the connected state.
                shownConnected = true;
                if (endedWith is not null)
                    ShowEnded();
            });
        }
        catch (Exception ex)
        {
            // Awaited on the UI thread because the model and view model are touched there; a
            // superseded attempt shows nothing.
            await Dispatcher.UIThread.InvokeAsync(() =>
            {
                if (generation != Volatile.Read(ref _generation) || Volatile.Read(ref _closed) is not 0)
                    return;
                ShowStatus(ex.Message);
                _model.Feed("\r\n" + ex.Message + "\r\n");
            });
        }
    }

    private void ResetTerminal()
    {
        _model.UserInput -= OnUserInput;
        _model.SizeChanged -= OnSizeChanged;
        _model = CreateModel();
        TerminalHost.Model = _model;
        _model.UserInput += OnUserInput;
        _model.SizeChanged += OnSizeChanged;
    }

    /// <summary>
    /// Each dimension is clamped to at least 1 cell; 5000 lines of scrollback are kept.
    /// </summary>
    private TerminalControlModel CreateModel() => new(new TerminalOptions
    {
        Cols = (int)Math.Max(1u, _columns),
        Rows = (int)Math.Max(1u, _rows),
        Scrollback = 5000,
        ReflowOnResize = false,
        TermName = "xterm-256color",
    });

    private void DisposeSession()
    {
        var session = _session;
        _session = null;
        if (session is not null)
            _ = Task.Run(session.Dispose);
    }

    /// <summary>
    /// Input is dropped while no session exists.
    /// </summary>
    private void OnUserInput(object? sender, TerminalUserInputEventArgs e) => _session?.Write(e.Data.Span);

    private void OnSizeChanged(object? sender, TerminalSizeChangedEventArgs e)
    {
        // Non-positive sizes are ignored because casting them to uint would give huge values.
        if (e.Cols <= 0 || e.Rows <= 0)
            return;
        _columns = (uint)e.Cols;
        _rows = (uint)e.Rows;
        _session?.Resize(_columns, _rows);
    }

    private void ApplyViewportSize()
    {
        var cols = (uint)Math.Max(_model.Terminal.Cols, 1);
        var rows = (uint)Math.Max(_model.Terminal.Rows, 1);
        _columns = cols;
        _rows = rows;
        _session?.Resize(cols, rows);
    }

    private void OnOutput(int generation, byte[] data)
    {
        // Checked on the reading thread to avoid posting, and again on the UI thread because a
        // reconnect can happen in between.
        if (generation != Volatile.Read(ref _generation) || Volatile.Read(ref _closed) is not 0)
            return;
        Dispatcher.UIThread.Post(() =>
        {
            if (generation != Volatile.Read(ref _generation) || Volatile.Read(ref _closed) is not 0)
                return;
            _model.Feed(data, data.Length);
        });
    }

    private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Focuses the terminal when this tab becomes selected, so typing goes to the shell.
        if (e.PropertyName == nameof(SshTabViewModel.IsSelected) && _viewModel?.IsSelected == true)
            TerminalHost.Focus();
    }

    private void ShowStatus(string status)
    {
        if (_viewModel is not null)
            _viewModel.Status = status;
    }
}
