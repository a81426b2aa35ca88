/*
 * Holds the read-only data for a properties dialog. Initialize stores the item and derives a
 * location string from its parent and drive, and Dismiss closes the dialog with true.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Services.Localization;
using SollaTro.Core.Dto.Content.TreeFolder;
using SollaTro.Core.Enums.Explorer;

namespace SollaTro.App.ViewModels.Main.TransferData.Dialogs;

/// <summary>
/// Read-only properties dialog: the item and its location.
/// </summary>
public sealed partial class PropertiesDialogViewModel : DialogViewModelBase<bool>
{
    /// <summary>
    /// This stays null until Initialize assigns it.
    /// </summary>
    [ObservableProperty] private CloudItemDto _item;
    [ObservableProperty] private string _locationDisplay = string.Empty;

    private readonly ILocalizationService _loc;

    public PropertiesDialogViewModel(ILocalizationService loc)
    {
        _loc = loc;
    }

    public void Initialize(CloudItemDto item)
    {
        Item = item;
        // A non-root ParentName is shown as it is. For items at the root "/", the localized drive
        // name is shown instead, and an unrecognized drive falls back to "/".
        LocationDisplay = item.ParentName != "/"
            ? item.ParentName
            : item.DriveType switch
            {
                DriveEnum.Input => _loc["TransferData.Drive.Input"],
                DriveEnum.Output => _loc["TransferData.Drive.Output"],
                DriveEnum.SOFTWARE => _loc["TransferData.Drive.Software"],
                _ => item.ParentName,
            };
    }

    [RelayCommand]
    private void Dismiss() => Close(true);
}
