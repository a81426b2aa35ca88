using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace SollaTro.App.ViewModels.Main.TransferData.TransferWithImage;

/// <summary>
/// The transfer-with-image panel over the Transfer data page: "Move to image" and "Connect image"
/// open it, Close returns to the drives.
/// </summary>
public sealed partial class TransferWithImageContainerViewModel : ViewModelBase
{
    [ObservableProperty] private bool _isOpen;
    [ObservableProperty] private bool _isImageConnected;
    [ObservableProperty] private string? _connectedImageName;
    [ObservableProperty] private bool _isTasksOpen;

    public bool IsTaskListVisible => IsTasksOpen;

    [RelayCommand]
    private void MoveToImage() => IsOpen = true;

    [RelayCommand]
    private void ConnectImage() => IsOpen = true;

    [RelayCommand]
    private void Close() => IsOpen = false;

    [RelayCommand]
    private void ToggleTaskList()
    {
        IsTasksOpen = !IsTasksOpen;
        OnPropertyChanged(nameof(IsTaskListVisible));
    }
}
