/*
 * Shows the failed parts of one task and lets the user copy a path, or close with a retry or
 * dismiss answer. Initialize must run before the dialog is shown, because it sets the task and
 * builds the failed-detail list that the view binds to.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Messaging;
using SollaTro.App.Services.Clipboard;
using SollaTro.App.Services.Localization;
using SollaTro.Core.Dto.Content;
using SollaTro.Core.Dto.Content.Tasks;
using SollaTro.Core.Enums.Tasks;

namespace SollaTro.App.ViewModels.Main.TransferData.Dialogs;

public sealed record TaskDetailDialogResult(bool RetryRequested);

public sealed partial class TaskDetailDialogViewModel : DialogViewModelBase<TaskDetailDialogResult>
{
    private readonly IClipboardService _clipboard;
    private readonly ILocalizationService _loc;

    [ObservableProperty] private TaskItemDto _taskFailed;
    [ObservableProperty] private List<TaskDetailDto> _listDetailsFailed = new();

    public TaskDetailDialogViewModel(IClipboardService clipboard, ILocalizationService loc)
    {
        _clipboard = clipboard;
        _loc = loc;
    }

    public void Initialize(TaskItemDto task)
    {
        TaskFailed = task;
        // Only details whose status is Failed are kept, so a task with no failed details gives an
        // empty list.
        ListDetailsFailed = task.Detail.Where(x => x.Status == StatusTaskEnum.Failed).ToList();
    }

    [RelayCommand]
    private async Task CopyPath(string? path)
    {
        // A null or empty path returns early, with no clipboard write and no notification.
        if (string.IsNullOrEmpty(path))
        {
            return;
        }

        await _clipboard.SetTextAsync(path);
        Notify(_loc["TransferData.Common.Copied"], NotificationLevel.Info);
    }

    [RelayCommand]
    private void Retry()
    {
        // Retry and Dismiss both close the dialog, and only the RetryRequested flag tells the
        // caller which was chosen.
        Close(new TaskDetailDialogResult(true));
    }

    [RelayCommand]
    private void Dismiss()
    {
        Close(new TaskDetailDialogResult(false));
    }
}
