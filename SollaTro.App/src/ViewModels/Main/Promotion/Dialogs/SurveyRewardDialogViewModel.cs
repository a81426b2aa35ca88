/*
 * Loads the survey questions linked to a coupon voucher, numbers them for display, and gathers the
 * user's answers. It then serializes the answers to JSON and submits them through the promotion
 * manager. InitializeAsync must complete before Submit, since Submit reads the stored voucher and
 * parses its ReferenceId again. On success it broadcasts a balance-changed message and closes the
 * dialog with true. On failure it shows a warning and stays open.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using SollaTro.App.Messaging;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Common;
using SollaTro.Core.Dto.Promotion;
using SollaTro.Core.Entity.Requests.Promotion;
using Newtonsoft.Json;
using SollaTro.App.Services.Localization;

namespace SollaTro.App.ViewModels.Main.Promotion.Dialogs;

public sealed partial class SurveyRewardDialogViewModel : DialogViewModelBase<bool>
{
    private readonly IPromotionManager _promotionManager;
    private CouponVoucherItemDto? _voucherInfo;

    /// <summary>
    /// Filled only by InitializeAsync. Each DTO also holds the user's selections and other-text,
    /// which Submit validates and serializes.
    /// </summary>
    public ObservableCollection<CouponVoucherSurveyDto> Questions { get; } = new ObservableCollection<CouponVoucherSurveyDto>();

    [ObservableProperty]
    private string _surveyTitle = string.Empty;

    [ObservableProperty]
    private string _surveyDescription = string.Empty;

    public SurveyRewardDialogViewModel(IPromotionManager promotionManager)
    {
        _promotionManager = promotionManager;
    }

    public async Task InitializeAsync(CouponVoucherItemDto voucherInfo)
    {
        _voucherInfo = voucherInfo;
        // Clearing first stops a second initialization from appending a duplicate set of
        // questions.
        Questions.Clear();
        
        try
        {
            IsBusy = true;

            // Questions load only for a Survey reference with a non-empty id. Otherwise the list
            // stays empty and the title and description keep their previous values.
            if (voucherInfo.ReferenceType == ReferenceTypeEnum.Survey && !string.IsNullOrEmpty(voucherInfo.ReferenceId))
            {
                if (!string.IsNullOrEmpty(voucherInfo.ReferenceParams))
                {
                    // ReferenceParams is JSON holding the survey title and description. A null
                    // result from deserialization leaves both texts empty.
                    var surveyInfo = JsonConvert.DeserializeObject<SurveyInfo>(voucherInfo.ReferenceParams);
                    SurveyTitle = surveyInfo?.SurveyTitle ?? string.Empty;
                    SurveyDescription = surveyInfo?.SurveyDescription ?? string.Empty;
                }

                // A non-numeric ReferenceId skips the fetch, which leaves no questions.
                if (int.TryParse(voucherInfo.ReferenceId, out int refId))
                {
                    var result = await Task.Run(() => _promotionManager.GetSurveyQuestion(refId));
                    if (result.Result == ExecutionResult.Status.Completed && result.Data is System.Collections.Generic.IEnumerable<CouponVoucherSurveyDto> questions)
                    {
                        // Numbers follow the order the manager returns and start at 1, so three
                        // questions are shown as 1, 2 and 3.
                        int counter = 1;
                        foreach (var question in questions)
                        {
                            question.DisplayNumber = counter++;
                            Questions.Add(question);
                        }
                    }
                }
            }
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand]
    private async Task Submit()
    {
        // Every question is validated before checking errors, so each invalid question shows its
        // error at once. Calling Validate inside Any would stop at the first failure.
        foreach (var q in Questions)
        {
            q.Validate();
        }

        if (Questions.Any(q => q.HasErrors))
        {
            return;
        }

        try
        {
            IsBusy = true;

            var request = new SurveyRewardRequest
            {
                CouponVoucherId = _voucherInfo!.Id,
                RefId = int.Parse(_voucherInfo.ReferenceId!),
                JsonAnswers = JsonConvert.SerializeObject(Questions.Select(q => new
                {
                    question_id = q.Id,
                    selections = q.Options.Where(o => o.IsChecked).Select(o => o.Label).ToList(),
                    other_text = q.OtherText
                }))
            };

            var result = await Task.Run(() => _promotionManager.SubmitCouponShowcase(request, CancellationToken.None));

            if (result.Result == ExecutionResult.Status.Completed && result.Data is true)
            {
                // Listeners are told the balance changed only after a confirmed success, and
                // before the dialog closes.
                WeakReferenceMessenger.Default.Send(new UserBalanceChangedMessage());
                Close(true);
            }
            else
            {
                Notify(LocalizationService.Instance["Promotion.Common.SomethingWentWrongPrefix"] + (result.Message ?? LocalizationService.Instance["Promotion.Common.PleaseCheckAndTryAgain"]), NotificationLevel.Warning);
            }
        }
        finally
        {
            // Clears the busy state even when serialization or the manager call throws.
            IsBusy = false;
        }
    }

    [RelayCommand]
    private void Cancel() => Close(false);
}
