/*
 * Backs a confirmation dialog for deleting a machine. Initialize stores the target machine.
 * Confirm closes the dialog at once and starts the removal without awaiting it, while Cancel
 * closes with a null result. The removal shows a loading overlay and calls the rental manager on a
 * thread-pool thread with the session token and device information. It then parses the reply and
 * raises a success or error notification. In every case the overlay is hidden and a
 * MachineListChangedMessage is broadcast so that listeners can reload.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using SollaTro.App.Messaging;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.LoadingOverlay;
using SollaTro.App.Services.Session;
using SollaTro.App.ViewModels;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Dto.Content.Machine;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Helper;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace SollaTro.App.ViewModels.Main.Machine.Dialogs;

/// <summary>机器删除确认对话框结果。</summary>
public sealed record RemoveMachineDialogResult(bool Removed);

/// <summary>机器删除确认对话框 ViewModel。</summary>
/// <remarks>
/// 对话框只负责"弹关、提交"——真正的 API 删除动作放后台 Task 跑。
/// </remarks>
public sealed partial class RemoveMachineDialogViewModel : DialogViewModelBase<RemoveMachineDialogResult>
{
    private readonly IRentalManager _rentalManager;
    private readonly ISessionService _session;
    private readonly ILoadingOverlayService _loadingOverlay;
    private readonly ILocalizationService _loc;

    /// <summary>
    /// Set by Initialize. Confirm does nothing while this is null.
    /// </summary>
    [ObservableProperty] private MachineDto? _machine;

    public RemoveMachineDialogViewModel(
        IRentalManager rentalManager,
        ISessionService session,
        ILoadingOverlayService loadingOverlay,
        ILocalizationService loc)
    {
        _rentalManager = rentalManager;
        _session = session;
        _loadingOverlay = loadingOverlay;
        _loc = loc;
    }

    public void Initialize(MachineDto machine) => Machine = machine;

    [RelayCommand]
    private void Confirm()
    {
        if (Machine is null) return;
        // Copied to a local so the background removal works on the machine chosen at confirm time,
        // even if the property changes later.
        var machine = Machine;

        // 先让对话框立刻关闭；
        // 删除动作本身由下方 Task.Run 异步执行
        Close(new RemoveMachineDialogResult(Removed: false));
        // The task is discarded, so Confirm returns before the removal finishes. The dialog result
        // stays Removed false whatever the outcome.
        _ = RemoveInBackgroundAsync(machine);
    }

    private async Task RemoveInBackgroundAsync(MachineDto machine)
    {
        _loadingOverlay.Show(_loc["Machine.Remove.Progress"]);
        try
        {
            // A missing access token is sent as an empty string instead of stopping the request.
            var request = new RemoveMachineRequest
            {
                AccessToken = _session.AccessToken ?? string.Empty,
                DeviceInformation = DeviceInformationBuilder.Build(),
                MachineId = machine.Id,
            };

            // RemoveMachine is synchronous, so Task.Run keeps it off the calling thread while the
            // overlay is shown.
            var raw = await Task.Run(() => _rentalManager.RemoveMachine(request));
            var json = ExtractApiJson(raw);
            if (json is null) { Notify(_loc["Machine.Common.ServerUnreachable"], NotificationLevel.Error); return; }

            var result = JsonConvert.DeserializeObject<RemoveMachineResponse>(json);
            // Only an exact "SUCCESS" message counts as success. A null response or any other
            // message produces the failure notification.
            var success = result?.Message == "SUCCESS";
            Notify(success
                    ? string.Format(_loc["Machine.Remove.SuccessFormat"], machine.Name)
                    : _loc["Machine.Remove.Failed"],
                success ? NotificationLevel.Success : NotificationLevel.Error);
        }
        finally
        {
            _loadingOverlay.Hide();
            // 不论成功/失败都刷新一次，让列表与服务器状态对齐
            WeakReferenceMessenger.Default.Send(new MachineListChangedMessage());
        }
    }

    [RelayCommand]
    private void Cancel() => Close(null);
}
