/*
 * Runs a dialog in which the user fills in a showcase contribution form for a coupon voucher,
 * picks image files and submits it. The username is prefilled from the session. Initialize must
 * run before Submit, because Submit reads the stored voucher without a null check. Submit builds a
 * request from the form, sends it on a background thread and closes the dialog with true on
 * success. Cancel closes it with false.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using SollaTro.App.Messaging;
using SollaTro.App.Services.FilePicker;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Session;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Dto.Promotion;
using SollaTro.Core.Entity.Requests.Promotion;

namespace SollaTro.App.ViewModels.Main.Promotion.Dialogs;

/// <summary>
/// ViewModel for showcase contribution survey form.
/// </summary>
public sealed partial class ShowcaseContributionDialogViewModel : DialogViewModelBase<bool>
{
    private readonly IPromotionManager _promotionManager;
    private readonly IFilePickerService _filePicker;
    /// <summary>
    /// Set only by Initialize. Submit dereferences it with the null-forgiving operator.
    /// </summary>
    private CouponVoucherItemDto? _voucherInfo;

    /// <summary>
    /// Form data bound to the dialog.
    /// </summary>
    public ShowcaseContributionForm Form { get; } = new();
    
    /// <summary>
    /// Initializes a new instance.
    /// </summary>
    public ShowcaseContributionDialogViewModel(IPromotionManager promotionManager, IFilePickerService filePicker, ISessionService session)
    {
        _promotionManager = promotionManager;
        _filePicker = filePicker;
        Form.Username = session.Username ?? string.Empty;
    }

    /// <summary>
    /// Gets or sets the dialog title.
    /// </summary>
    [ObservableProperty]
    private string _surveyTitle = string.Empty;

    /// <summary>
    /// Gets or sets the dialog description.
    /// </summary>
    [ObservableProperty]
    private string _surveyDescription = string.Empty;

    /// <summary>
    /// Initializes the dialog with coupon context.
    /// </summary>
    public void Initialize(CouponVoucherItemDto voucherInfo)
    {
        _voucherInfo = voucherInfo;
        // For example, BonusAmount 12.5 with BonusAsPercent true gives "12.5%", and 10 with false
        // gives "10iR". The "0.##" format drops trailing zeros and keeps at most two decimals.
        var bonusUnit = voucherInfo.BonusAsPercent ? "%" : "iR";
        var bonusDisplay = $"{voucherInfo.BonusAmount:0.##}{bonusUnit}";
        SurveyTitle = string.Format(LocalizationService.Instance["Promotion.ShowcaseContribution.TitleFormat"], bonusDisplay);
        SurveyDescription = string.Format(LocalizationService.Instance["Promotion.ShowcaseContribution.DescriptionFormat"], bonusDisplay);
    }

    [RelayCommand]
    private async Task SelectFileWorkspace()
    {
        // Only the first picked file is kept. An empty selection leaves the earlier choice in
        // place.
        var files = await _filePicker.OpenFilesAsync();
        if (files.Count > 0)
        {
            Form.WorkspaceScreenshot = files[0];
        }
    }

    [RelayCommand]
    private async Task SelectFileRender()
    {
        var files = await _filePicker.OpenFilesAsync();
        if (files.Count > 0)
        {
            Form.FinalRender = files[0];
        }
    }

    [RelayCommand]
    private async Task Submit()
    {
        if (!ValidateForm(Form))
        {
            return;
        }

        // The finally block clears IsBusy even if building the request or the manager call throws.
        try
        {
            IsBusy = true;
            // When FinalRender does not resolve to an existing file, its raw text is sent and
            // FinalRenderFileInfo is null. Otherwise it is sent as a file.
            var request = new ShowcaseContributionRequest
            {
                CouponVoucherId = _voucherInfo!.Id,
                Username = Form.Username,
                BrandName = Form.BrandName,
                ProjectName = Form.ProjectName,
                ProjectBrief = Form.ProjectBrief,
                WorkspaceScreenshotFileInfo = new FileInfo(Form.WorkspaceScreenshot),
                FinalRenderFileInfo = IsValidFilePath(Form.FinalRender) ? new FileInfo(Form.FinalRender!) : null,
                FinalRender = IsValidFilePath(Form.FinalRender) ? null : Form.FinalRender
            };

            // No cancellation token is passed, so the submission cannot be cancelled from the
            // dialog.
            var result = await Task.Run(() => _promotionManager.SubmitCouponShowcase(request, CancellationToken.None));
            // Both an Ok status and Data being exactly true are required. Any other result falls
            // through to the warning.
            if (result.Result == Core.Common.ExecutionResult.Status.Ok && result.Data is true)
            {
                Close(true);
                return;
            }

            // The generic retry text is used when the result carries no message.
            Notify(LocalizationService.Instance["Promotion.Common.SomethingWentWrongPrefix"] + (result.Message ?? LocalizationService.Instance["Promotion.Common.PleaseCheckAndTryAgain"]), NotificationLevel.Warning);
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand]
    private void Cancel()
    {
        Close(false);
    }

    /// <summary>
    /// Returns false for blank paths and for any path that GetFullPath rejects, because the
    /// exception is swallowed.
    /// </summary>
    private static bool IsValidFilePath(string? path)
    {
        if (string.IsNullOrWhiteSpace(path))
        {
            return false;
        }

        try
        {
            return File.Exists(Path.GetFullPath(path));
        }
        catch
        {
            return false;
        }
    }
}
