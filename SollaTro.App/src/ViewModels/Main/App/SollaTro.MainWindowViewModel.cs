using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Media;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Assets.Controls.Notification;
using SollaTro.App.Assets.Controls.Notification.Extensions;
using SollaTro.App.Messages;
using SollaTro.App.Services.AppLogging;
using SollaTro.App.Services.Configuration;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Machine;
using SollaTro.App.Services.Notification;
using SollaTro.App.Services.PowerShell;
using SollaTro.App.Services.Windows;
using SollaTro.App.ViewModels.Main.Topup;
using SollaTro.App.ViewModels.Main.Update;
using SollaTro.App.ViewModels.Viewer;
using SollaTro.App.Views.Main;
using SollaTro.Core.Dto.Notification;
using SollaTro.Core.Dto.ReleaseUpdate;
using SollaTro.Core.Interfaces.Services.GrpcClient.Providers.PowerShell;
using SollaTro.Core.Interfaces.Services.Rental;
using SollaTro.Core.Interfaces.Services.ReleaseUpdate;
using SollaTro.Core.Interfaces.Services.Rental;
using SollaTro.Core.Policies;
using SollaTro.Core.Providers.PowerShell;
using SollaTro.Core.Providers.Rental;
using SollaTro.Core.Providers.ReleaseUpdate;
using SollaTro.Core.Providers.Rental;
using SollaTro.WebRtc.Services.PowerShell.Messages;
using SollaTro.WebRtc.Services.SignalR;
using SollaTro.WebRtc.Services.SignalR.Messages;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using SvcSystems.UI.Terminal.ViewModels;
using SollaTro.App.Services.Interactions;

namespace SollaTro.App.ViewModels.Main.App;

public partial class MainWindowViewModel : ViewModelBase
{
    #region Private Methods

    /// <summary>
    /// Read release notes file safely
    /// </summary>
    private async Task<string> GetReleaseNoteAsync()
    {
        // Any failure here, such as a missing directory or denied access, is logged rather than
        // thrown. A missing file and a failed read both return an empty string, so callers cannot
        // tell them apart.
        try
        {
            // Construct a full path to the release notes file
            var releaseNotesPath = Path.Combine(AppContext.BaseDirectory, "ReleaseNotes.md");

            // Log the full resolved path for debugging/diagnostics
            _logger.LogInformation("Attempting to read release notes from path: {Path}", releaseNotesPath);

            // Check whether the release notes file exists
            if (File.Exists(releaseNotesPath))
            {
                // Read and return the contents of the release notes file asynchronously
                return await File.ReadAllTextAsync(releaseNotesPath);
            }

            // Log when the release notes file is missing from the expected location
            _logger.LogWarning("Release notes file not found at path: {Path}", releaseNotesPath);
        }
        catch (Exception ex)
        {
            // Log exception if reading release notes fails
            _logger.LogError(ex, "Failed to read release notes from disk.");
        }

        // Return empty string if file not found or read failed
        return string.Empty;
    }

    /// <summary>
    /// Sync title setting to local
    /// </summary>
    private void SyncTitle()
    {
        // Get ApplicationTitle from LocalSetting (auto sync from server)
        var title = _localAppSetting.Setting?.AppSetting?.ApplicationTitle;

        // If title is available and different
        if (!string.IsNullOrWhiteSpace(title) && title != this.Title)
        {
            // Update application title
            this.Title = title;
        }
    }

    /// <summary>
    /// Refresh the notification count text and background color.
    /// </summary>
    /// <remarks>
    /// This method encapsulates the logic to update <see cref="NotificationCountText"/>
    /// and <see cref="NotificationCountBackground"/> based on the current
    /// <see cref="NotificationCount"/>.
    /// </remarks>
    private void RefreshNotificationUi()
    {
        // Set notification count text
        this.NotificationCountText = this.NotificationCount > 99
                                        ? "99+"
                                        : this.NotificationCount.ToString();

        // Set notification count background color
        this.NotificationCountBackground = this.NotificationCount > 0
                                        ? Brushes.Red
                                        : Brushes.Transparent;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Only the notification service is released here. Nothing else owned by this view model is
    /// touched.
    /// </summary>
    public void Dispose()
    {
        // Dispose notification service instance
        _notificationService.Dispose();
    }

    #endregion
}
