/*
 * Provides the tray icon's commands, which RelayCommand turns into commands: show the main window,
 * exit, or check for updates. The update check first shows the window and then waits for the
 * update service. A null result posts an info notification. Any other result fills an update popup
 * with the remote version and shows it as a dialog.
 */
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Services.AppUpdate;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.WindowChrome;
using CommunityToolkit.Mvvm.Messaging;
using SollaTro.App.Messaging;
using SollaTro.App.ViewModels.DialogsCommon;
using SollaTro.Core.Entity.Application;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Threading.Tasks;

namespace SollaTro.App.ViewModels
{
    public sealed partial class TrayIconViewModel
    {
        private readonly IWindowChromeService _windowChrome;
        private readonly IAppUpdateService _appUpdate;
        private readonly IDialogService _dialogs;
        private readonly IServiceProvider _services;

        public TrayIconViewModel(IWindowChromeService windowChrome, IAppUpdateService appUpdate, IDialogService dialogs, IServiceProvider services)
        {
            _windowChrome = windowChrome;
            _appUpdate = appUpdate;
            _dialogs = dialogs;
            _services = services;
        }

        [RelayCommand]
        private void ShowWindow() => _windowChrome.ShowWindow();

        [RelayCommand]
        private void Quit() => _windowChrome.ExitApplication();

        [RelayCommand]
        private async Task CheckForUpdates()
        {
            // The window is shown before the await, so the notification or popup has a visible
            // window.
            _windowChrome.ShowWindow();
            var remoteVersion = await _appUpdate.CheckForUpdateAsync();
            // Null means there is nothing to offer, so the user gets a notification through the
            // default weak messenger instead of a dialog.
            if (remoteVersion == null)
            {
                WeakReferenceMessenger.Default.Send(new NotificationMessage(LocalizationService.Instance["Settings.Update.LatestVersion"], NotificationLevel.Info));
                return;
            }
            // GetRequiredService throws if the popup is not registered. Initialize must run before
            // ShowAsync so the popup has the version.
            var viewModel = _services.GetRequiredService<UpdatePopupViewModel>();
            viewModel.Initialize(remoteVersion);
            // The dialog's bool result is awaited but not used.
            await _dialogs.ShowAsync<bool>(viewModel);
        }
    }
}
