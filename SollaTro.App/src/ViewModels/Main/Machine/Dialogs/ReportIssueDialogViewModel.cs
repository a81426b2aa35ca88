/*
 * Collects an issue category and a note for one machine, closes at once, and then files a
 * report-issues extra-service request in the background. The background step first loads the
 * user's extra-service history. If an open report already exists for that machine, it skips the
 * create call and treats the outcome as an existing request. Success and an existing request both
 * switch to Support's report history tab. A loading overlay covers the network work, and the chat
 * widget opens afterwards unless the create step produced no reply.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Messaging;
using SollaTro.App.Services.LoadingOverlay;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Session;
using SollaTro.App.ViewModels.Main;
using SollaTro.App.ViewModels.Main.Support;
using Newtonsoft.Json;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Dto.Content.Machine;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Enums.Rental;
using SollaTro.Core.Enums.Rental.ExtraService;
using SollaTro.Core.Helper;

namespace SollaTro.App.ViewModels.Main.Machine.Dialogs
{
    /// <summary>
    /// Report a problem with a machine. Stamps an IssuesType on the request;
    /// closes immediately and submits + navigates in the background.
    /// </summary>
    public sealed partial class ReportIssueDialogViewModel : DialogViewModelBase<ReportIssueDialogResult>
    {
        private readonly IExtraServiceManager _extraServiceManager;
        private readonly ISessionService _session;
        private readonly ILoadingOverlayService _loadingOverlay;
        private readonly ILocalizationService _loc;
        private readonly ChatWidgetViewModel _chatWidget;
        private readonly IMainNavigator _navigator;
        private readonly MenuSupportViewModel _support;
        /// <summary>
        /// Shows the current length against the 1000 limit; for example, a 12-character note gives
        /// "12/1000". NotifyPropertyChangedFor on Note keeps it refreshed.
        /// </summary>
        public string CountLength => $"{Note.Length}/1000";
        /// <summary>
        /// Static and shared by all instances. Only the chosen option's IssuesType is sent, so
        /// labels that map to the same type, such as the five OTHER entries, are told apart only by
        /// the note.
        /// </summary>
        public static IReadOnlyList<ReportIssueOption> IssueOptions { get; } =
        [
            new ReportIssueOption("Machine.ReportIssue.Option.CouldNotRemote", IssuesType.UNABLE_TO_CONNECT),
            new ReportIssueOption("Machine.ReportIssue.Option.SlowOrLaggy", IssuesType.UNABLE_TO_CONNECT),
            new ReportIssueOption("Machine.ReportIssue.Option.PleaseWaitScreen", IssuesType.BLACK_SCREEN),
            new ReportIssueOption("Machine.ReportIssue.Option.CantConnectDrives", IssuesType.CANT_CONNECT_Z_DRIVE),
            new ReportIssueOption("Machine.ReportIssue.Option.NoDataOnDrives", IssuesType.NO_DATA_FOUND_ON_Z_DRIVE),
            new ReportIssueOption("Machine.ReportIssue.Option.CantInstallSoftware", IssuesType.OTHER),
            new ReportIssueOption("Machine.ReportIssue.Option.CantOpenSoftware", IssuesType.OTHER),
            new ReportIssueOption("Machine.ReportIssue.Option.SoftwareLicenseIssues", IssuesType.OTHER),
            new ReportIssueOption("Machine.ReportIssue.Option.GpuPerformance", IssuesType.OTHER),
            new ReportIssueOption("Machine.ReportIssue.Option.OtherIssues", IssuesType.OTHER),
        ];

        [ObservableProperty]
        private MachineDto? _machine;

        /// <summary>Selected (localized) issue option ([ObservableProperty] → <c>SelectedIssueOption</c>).</summary>
        [ObservableProperty]
        private ReportIssueOption _selectedIssueOption = IssueOptions[0];

        /// <summary>
        /// The note text ([ObservableProperty] → <c>Note</c>), max 1000 characters; required, at least
        /// 10 characters other than blanks before Confirm is enabled.
        /// </summary>
        [ObservableProperty, NotifyPropertyChangedFor(nameof(CountLength))]
        [NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
        private string _note = string.Empty;

        /// <summary>
        /// Trim removes only leading and trailing blanks, so inner spaces count. "a b c d e" has 9
        /// characters and keeps Confirm disabled, while "a b c d e f" has 11 and enables it.
        /// </summary>
        private bool CanConfirm() => !string.IsNullOrWhiteSpace(Note) && Note.Trim().Length >= 10;


        public ReportIssueDialogViewModel(
            IExtraServiceManager extraServiceManager,
            ISessionService session,
            ILoadingOverlayService loadingOverlay,
            ILocalizationService loc,
            ChatWidgetViewModel chatWidget,
            IMainNavigator navigator,
            MenuSupportViewModel support)
        {
            _navigator = navigator;
            _support = support;
            _extraServiceManager = extraServiceManager;
            _session = session;
            _loadingOverlay = loadingOverlay;
            _loc = loc;
            _chatWidget = chatWidget;
        }

        /// <summary>Resets the note/option before showing the dialog with the given machine.</summary>
        public void Initialize(MachineDto machine)
        {
            Machine = machine;
            // Resets the option and note so a reused instance does not carry over the previous
            // report. Setting Note also refreshes CountLength and Confirm's enabled state.
            SelectedIssueOption = IssueOptions[0];
            Note = string.Empty;
        }

        /// <summary>Confirm command (button closes, then submits + navigates in the background).</summary>
        [RelayCommand(CanExecute = nameof(CanConfirm))]
        private void Confirm()
        {
            if (Machine == null) return;

            // Values are copied before Close so the background task submits exactly these choices,
            // even if the properties change later.
            var machine = Machine;
            var issueType = SelectedIssueOption.IssuesType;
            var note = Note;
            // The result is always false because nothing has been submitted yet; the later outcome
            // never reaches the host through this result.
            Close(new ReportIssueDialogResult(false));
            // The task is discarded so the command returns at once. Its outcome surfaces only
            // through notifications, navigation and the chat.
            _ = SubmitInBackgroundAsync(machine, issueType, note);
        }

        /// <summary>(Fire-and-forget) Submits the issue request, navigates to the extra-service history and opens the chat.</summary>
        private async Task SubmitInBackgroundAsync(MachineDto machine, IssuesType issueType, string note)
        {
            var submitted = false;
            // The overlay stays up across both network calls and is hidden in finally, even when a
            // step throws.
            _loadingOverlay.Show(_loc["Machine.ReportIssue.Progress"]);
            try
            {
                // A machine with an open report (pending or in progress) gets no second one.
                var history = new ExtraServiceHistoryViewRequest
                {
                    AccessToken = _session.AccessToken ?? string.Empty,
                    DeviceInformation = DeviceInformationBuilder.Build(),
                    PageSize = 1000,
                    DirectionSort = "DESC",
                    Status = ExtraServiceStatus.ALL,
                };
                // Reads up to 1000 newest-first entries of every status. When no rows come back,
                // the duplicate check is skipped and the create request is sent anyway.
                var rows = TryDeserialize<GetExtraServiceHistoryViewResponse>(
                    ExtractApiJson(await Task.Run(() => _extraServiceManager.ExtraServiceHistoryView(history))))?.Data?.Data;
                var request = new CommonCreateRequestRequest
                {
                    AccessToken = _session.AccessToken ?? string.Empty,
                    DeviceInformation = DeviceInformationBuilder.Build(),
                    Type = ExtraServiceType.REPORT_ISSUES,
                    MachineId = machine.Id,
                    IssuesType = issueType,
                    Note = note,
                };
                // A match produces a synthetic reply carrying REQUEST_ALREADY_EXIST. The switch
                // then handles it like a server-side duplicate, and no create call is made.
                var data = rows is not null && OpenReportMatch.ForMachine(rows, machine.Id)
                    ? JsonConvert.SerializeObject(new BaseResponse { ErrorCode = (int)ExtraServiceResult.REQUEST_ALREADY_EXIST })
                    : ExtractApiJson(await Task.Run(() => _extraServiceManager.CreateRequest(request)));
                // Returning here still hides the overlay in finally, but skips the success dialog
                // and the chat widget.
                if (data == null) { Notify(_loc["Machine.Common.ServerUnreachable"], NotificationLevel.Error); return; }

                // A null deserialized reply maps to -1 and is then matched against the listed
                // results.
                var error = (ExtraServiceResult)(JsonConvert.DeserializeObject<BaseResponse>(data)?.ErrorCode ?? -1);
                switch (error)
                {
                    case ExtraServiceResult.CREATE_REQUEST_SUCCESS:
                        // Only this case sets the flag, so the success dialog appears after the
                        // overlay is already hidden.
                        submitted = true;
                        ShowReportHistory();
                        break;
                    case ExtraServiceResult.VALUE_ERROR:
                        Notify(_loc["Machine.ReportIssue.ValueError"], NotificationLevel.Error);
                        break;
                    case ExtraServiceResult.REQUEST_ALREADY_EXIST:
                        ShowReportHistory();
                        // The dialog is not awaited, so the chat widget opens without waiting for
                        // it to close.
                        _ = NotifyDialog(_loc["Machine.ReportIssue.AlreadyOpenMessage"], DialogsCommon.DialogIcon.Warning);
                        break;
                    case ExtraServiceResult.NOT_ALLOW_BECAUSE_NO_RECHARGE:
                        Notify(_loc["Machine.ReportIssue.NoRecharge"], NotificationLevel.Error);
                        break;
                    case ExtraServiceResult.ONLY_ALLOW_PRIME_USER:
                        Notify(_loc["Machine.ReportIssue.PrimeOnly"], NotificationLevel.Error);
                        break;
                    default:
                        Notify(_loc["Machine.ReportIssue.Failed"], NotificationLevel.Error);
                        break;
                }
            }
            finally { _loadingOverlay.Hide(); }

            if (submitted)
                await NotifyDialog(_loc["Machine.ReportIssue.Submitted"], DialogsCommon.DialogIcon.Success);
            // Reached after every handled result, failures included, so the user can follow up in
            // chat.
            await _chatWidget.ShowChat();
        }

        /// <summary>Support › Report history, where the report (or the open one) is listed.</summary>
        private void ShowReportHistory()
        {
            // Switches the main view to the support tab, then selects report history on the
            // injected support view model.
            _navigator.ShowTab("support");
            _support.SelectedTabIndex = (int)SupportTab.ReportHistory;
        }

        /// <summary>Cancel (close) command.</summary>
        [RelayCommand]
        private void Cancel()
        {
            // Null signals cancellation, unlike the false result Confirm returns when it starts a
            // submission.
            Close(null);
        }
    }
}
