using Microsoft.Extensions.DependencyInjection;
using SollaTro.App.Services.Dialog;
using SollaTro.App.Services.WindowChrome;
using SollaTro.App.ViewModels.DialogsCommon;
using SollaTro.App.ViewModels.Main.TransferData;
using SollaTro.Core.Dto.Content;
using SollaTro.Core.Entity.Application;
using SollaTro.Core.Enums.Tasks;

using static SollaTro.Tests.HeadlessApp;

namespace SollaTro.Tests.Shell;

/// <summary>The update popup's guard before installing, through App.BuildServices (no download is started).</summary>
[Collection(StandInCollection.Name)]
public sealed class UpdatePopupTests
{
    [Theory]
    [InlineData(StatusTaskEnum.RUNNING)]
    [InlineData(StatusTaskEnum.STOPED)]
    [InlineData(StatusTaskEnum.WAITING)]
    public Task Update_now_asks_first_while_a_transfer_is_unfinished_and_a_no_keeps_the_popup(StatusTaskEnum status) => OnUi(async () =>
    {
        var services = global::SollaTro.App.App.BuildServices(new WindowChromeService());
        services.GetRequiredService<TasksViewModel>().Tasks.Add(new TaskItemDto { Status = status });
        var popup = services.GetRequiredService<UpdatePopupViewModel>();
        popup.Initialize(new VersionInformation { Version = "99.0.0" });

        var run = popup.UpdateNowCommand.ExecuteAsync(null);
        var confirm = Assert.IsType<ConfirmDialogViewModel>(services.GetRequiredService<DialogService>().CurrentDialog);
        confirm.CancelCommand.Execute(null);
        await run;

        Assert.False(popup.IsUpdating);
        Assert.Equal(string.Empty, popup.UpdateStatus);
    });
}
