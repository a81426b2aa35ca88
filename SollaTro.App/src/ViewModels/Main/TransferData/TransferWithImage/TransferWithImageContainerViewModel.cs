using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json;
using SollaTro.App.Messaging;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Session;
using SollaTro.App.Services.Sync;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Dto.Content.TreeFolder;
using SollaTro.Core.Dto.Content.Machine;
using SollaTro.Core.Dto.TransferWithImage;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Enums.Explorer;
using SollaTro.Core.Enums.TransferWithImage;
using SollaTro.Core.Helper.Unit;

namespace SollaTro.App.ViewModels.Main.TransferData.TransferWithImage;

/// <summary>
/// The transfer-with-image panel over the Transfer data page: "Move to image" and "Connect image"
/// open it, Close returns to the drives. A machine chosen in the picker has its image mounted; the page's
/// selected items are copied into the image's open folder (a job on the server, listed in the task list).
/// </summary>
public sealed partial class TransferWithImageContainerViewModel : ViewModelBase
{
    private readonly ITransferWithImageManager _manager;
    private readonly ISessionService _session;
    private readonly IImageMountProvider _mounts;
    private readonly IRentalManager _rental;
    private readonly ILocalizationService _loc;
    private ExplorerViewModel? _source;

    [ObservableProperty] private bool _isOpen;
    [ObservableProperty] private bool _isImageConnected;
    [ObservableProperty] private string? _connectedImageName;
    [ObservableProperty] private bool _isTasksOpen;
    [ObservableProperty] private MachineDto? _connectedMachine;
    [ObservableProperty] private string? _title;
    /// <summary>The connected image's length in bytes (the server's image size, else the one remembered with the mount).</summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(VhdxLengthText))] private long _vhdxLength;
    [ObservableProperty] private bool _isDisconnecting;

    public string VhdxLengthText => ConvertByteToHumanReadable.Convert(VhdxLength);

    /// <summary>The left column shows the image (the picker, then the mounted image); the local-files source and the
    /// choice between sources are not offered: the copy's other side is the page's drive explorer, on the right.</summary>
    public bool IsImageSourceVisible => true;
    public bool ShowSourceSelection => false;
    public bool IsLocalSourceVisible => false;

    /// <summary>The page's explorer and breadcrumb (INPUT or OUTPUT), whose selection is copied into the image.</summary>
    public ExplorerViewModel? DestinationExplorer => _source;
    public BreadcrumbViewModel? DestinationBreadcrumb { get; private set; }
    public string? DestinationTitle => _source?.Drive.ToString().ToUpperInvariant();

    public MachinePickerViewModel MachinePicker { get; }
    public TransferWithImageTaskListViewModel TaskList { get; }
    public MachineExplorerViewModel MachineExplorer { get; }

    public bool IsTaskListVisible => IsTasksOpen;

    /// <summary>A machine is chosen and the page has a selection to copy.</summary>
    public bool CanTransfer => IsImageConnected && !IsBusy && _source?.SelectedItems.Count > 0;

    public TransferWithImageContainerViewModel(MachinePickerViewModel machinePicker, TransferWithImageTaskListViewModel taskList,
        ITransferWithImageManager manager, ISessionService session, IImageMountProvider mounts, MachineExplorerViewModel machineExplorer,
        IRentalManager rental, ILocalizationService loc)
    {
        _rental = rental;
        _loc = loc;
        MachinePicker = machinePicker;
        TaskList = taskList;
        MachineExplorer = machineExplorer;
        _manager = manager;
        _session = session;
        _mounts = mounts;
        MachinePicker.ConnectRequested += machine => _ = ConnectAsync(machine);
        // A finished copy shows its names in the mounted image.
        TaskList.JobFinished += job => Avalonia.Threading.Dispatcher.UIThread.Post(() =>
        {
            if (IsImageConnected) _ = MachineExplorer.RefreshCommand.ExecuteAsync(null);
        });
    }

    /// <summary>Mounts the machine's image and lists its root.</summary>
    private async Task ConnectAsync(MachineDto machine)
    {
        IsBusy = true;
        try
        {
            if (!await _mounts.MountAsync((int)machine.Id))
            {
                Notify("The machine's image could not be mounted.", NotificationLevel.Error);
                return;
            }
            ConnectedMachine = machine;
            ConnectedImageName = machine.Name;
            IsImageConnected = true;
            var size = TryDeserialize<GetImageSizeResponse>(ExtractApiJson(await Task.Run(() => _rental.GetImageSize(
                new GetImageSizeRequest { AccessToken = _session.AccessToken ?? string.Empty, MachineId = machine.Id }))));
            ImageMountStateStore.Save((int)machine.Id, size?.Data?.VhdxLength ?? 0);
            VhdxLength = ImageMountStateStore.TryReadVhdxLength();
            await MachineExplorer.OpenAsync(machine.RemoteUser);
        }
        catch (Exception ex)
        {
            Notify(ex.Message, NotificationLevel.Error);
        }
        finally
        {
            IsBusy = false;
            OnPropertyChanged(nameof(CanTransfer));
        }
    }

    /// <summary>The page's explorer, whose selection (INPUT or OUTPUT) is the copy's source.</summary>
    public void UseSource(ExplorerViewModel source, BreadcrumbViewModel breadcrumb)
    {
        _source = source;
        DestinationBreadcrumb = breadcrumb;
        source.SelectedItems.CollectionChanged += (_, _) => OnPropertyChanged(nameof(CanTransfer));
    }

    [RelayCommand]
    private void MoveToImage() => Open("TransferData.MoveToImage");

    [RelayCommand]
    private void ConnectImage() => Open("TransferData.ConnectImage");

    private void Open(string titleKey)
    {
        Title = _loc[titleKey];
        OnPropertyChanged(nameof(DestinationTitle));
        IsOpen = true;
        _ = MachinePicker.LoadAsync();
        TaskList.StartPolling();
    }

    [RelayCommand]
    private void Close()
    {
        IsOpen = false;
        TaskList.StopPolling();
    }

    [RelayCommand]
    private async Task DisconnectImage()
    {
        IsDisconnecting = true;
        try
        {
            await _mounts.UnmountAsync();
        }
        catch (Exception ex)
        {
            Notify(ex.Message, NotificationLevel.Error);
            return;
        }
        finally
        {
            IsDisconnecting = false;
        }
        ImageMountStateStore.Clear();
        VhdxLength = 0;
        IsImageConnected = false;
        ConnectedMachine = null;
        ConnectedImageName = null;
        OnPropertyChanged(nameof(CanTransfer));
    }

    [RelayCommand]
    private void ToggleTaskList()
    {
        IsTasksOpen = !IsTasksOpen;
        OnPropertyChanged(nameof(IsTaskListVisible));
    }

    /// <summary>Queues one job copying the selected items of INPUT (Z) or OUTPUT (Y) into the image's open folder.</summary>
    [RelayCommand]
    private async Task Transfer()
    {
        if (!CanTransfer || ConnectedMachine is not { } machine || _source is null)
            return;
        var type = _source.Drive == DriveEnum.Output ? JobTransferWithImageType.COPY_Y_TO_IMAGE : JobTransferWithImageType.COPY_Z_TO_IMAGE;
        var data = JsonConvert.SerializeObject(_source.SelectedItems.OfType<CloudItemDto>().Select(item => new AddJobCopyDataRequest
        {
            SourceFile = item.Path, SourceIsFolder = item.TypeItem == TypeItemEnum.FOLDER, DestFile = MachineExplorer.CurrentPath,
        }).ToList());
        IsBusy = true;
        OnPropertyChanged(nameof(CanTransfer));
        try
        {
            var request = new AddJobTransferWithImageRequest
            {
                AccessToken = _session.AccessToken ?? string.Empty, MachineId = (int)machine.Id,
                TypeId = (int)type, CommandId = (int)type, Status = (int)JobTransferWithImageStatus.Waiting, Data = data,
            };
            var response = TryDeserialize<AddJobTransferWithImageResponse>(ExtractApiJson(await Task.Run(() => _manager.AddJobTransferWithImage(request))));
            if (response is not { Data: > 0 })
            {
                Notify(response?.Message ?? "The transfer could not be queued.", NotificationLevel.Error);
                return;
            }
            TaskList.AddOptimistic(new JobTransferWithImageDto
            {
                Id = response.Data, Type = type, Status = JobTransferWithImageStatus.Waiting, Data = data,
                CreatedAt = DateTime.UtcNow, LastModifiedAt = DateTime.UtcNow,
            });
            IsTasksOpen = true;
            OnPropertyChanged(nameof(IsTaskListVisible));
        }
        finally
        {
            IsBusy = false;
            OnPropertyChanged(nameof(CanTransfer));
        }
    }
}
