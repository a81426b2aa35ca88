using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Messaging;
using SollaTro.App.Services.Clipboard;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Terminal;

namespace SollaTro.App.ViewModels.Main.Machine.Dialogs
{
    public sealed record ConnectSshDialogResult(bool Connect);

    public sealed partial class ConnectSshDialogViewModel : DialogViewModelBase<ConnectSshDialogResult>
    {
        private readonly IClipboardService _clipboard;
        private readonly ILocalizationService _loc;
        private readonly ITerminalLauncher _terminal;

        [ObservableProperty] private string _ip = string.Empty;
        [ObservableProperty] private string _port = string.Empty;
        [ObservableProperty] private string _user = string.Empty;
        [ObservableProperty] private string _password = string.Empty;
        [ObservableProperty] private bool _isPasswordVisible;

        /// <summary>
        /// Returns the password masked when the eye-toggle is in the default (hidden) state,
        /// and the cleartext when toggled visible. The underlying <see cref="Password"/> property
        /// always holds the real value.
        /// </summary>
        public string PasswordDisplay => string.IsNullOrEmpty(Password)
            ? string.Empty : IsPasswordVisible ? Password : new string('\u25CF', Password.Length);

        /// <summary>
        /// PasswordDisplay is computed and raises no change on its own, so both of its inputs must
        /// forward the notification or the bound text goes stale.
        /// </summary>
        partial void OnPasswordChanged(string value) => OnPropertyChanged(nameof(PasswordDisplay));
        partial void OnIsPasswordVisibleChanged(bool value) => OnPropertyChanged(nameof(PasswordDisplay));

        public ConnectSshDialogViewModel(IClipboardService clipboard, ILocalizationService loc,
            ITerminalLauncher terminal)
        {
            _clipboard = clipboard;
            _loc = loc;
            _terminal = terminal;
        }

        public void Initialize(string ip, string port, string user, string password)
        {
            Ip = ip;
            Port = port;
            User = user;
            // Visibility is reset before the password is set, so a reused dialog never shows a new
            // password unmasked, even for one change notification.
            IsPasswordVisible = false;
            // A null password becomes empty, so PasswordDisplay never reads Length on null.
            Password = password ?? string.Empty;
        }

        [RelayCommand]
        private void TogglePassword() => IsPasswordVisible = !IsPasswordVisible;

        /// <summary>Copies the given field's value to the clipboard and shows an info toast.</summary>
        [RelayCommand]
        private async Task Copy(string? value)
        {
            // Null or empty fields are ignored: nothing reaches the clipboard and no toast is
            // shown.
            if (string.IsNullOrEmpty(value)) return;
            await _clipboard.SetTextAsync(value);
            Notify(_loc["Machine.Ssh.Copied"], NotificationLevel.Info);
        }

        /// <summary>Connect button — closes the dialog with a positive result.</summary>
        [RelayCommand]
        private void Connect() => Close(new ConnectSshDialogResult(true));

        /// <summary>Connect: CMD button — launches the OS terminal via <see cref="ITerminalLauncher"/>; notifies when no terminal could be started.</summary>
        [RelayCommand]
        private void ConnectCmd()
        {
            // Launching the terminal never closes the dialog; on failure it stays open with a
            // notice.
            if (!_terminal.TryLaunchSsh(Ip, Port, User))
                Notify(_loc["Machine.List.NoTerminalAppError"], NotificationLevel.Info);
        }

        [RelayCommand]
        private void Cancel() => Close(null);
    }
}
