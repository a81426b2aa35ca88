using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.App.Messaging;
using SollaTro.App.Services.FileSave;
using SollaTro.App.Services.InvoiceExport;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Session;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Helper;

namespace SollaTro.App.ViewModels.Main.Machine.Dialogs;

/// <summary>
/// A machine's bill: the invoice of one billing record (a shutdown reports its BillingId) from
/// billing/invoice/{id}, shown in the web view, printed (the PDF opened in the system viewer) or
/// saved as a PDF, as the billing section does. Nothing in the program opens it yet.
/// </summary>
public sealed partial class MachineBillDialogViewModel(IBillingManager billing, ISessionService session,
    IInvoiceExportService export, IFileSaveService fileSave, ILocalizationService loc) : DialogViewModelBase<bool>
{
    private string _billingId = string.Empty;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsInvoiceReady))]
    private string? _invoiceHtml;

    /// <summary>Set while the invoice is fetched; the view clears it once the web view shows the document.</summary>
    [ObservableProperty] private bool _isLoading;

    [ObservableProperty] private string? _errorMessage;

    public bool IsInvoiceReady => InvoiceHtml is not null;

    public async Task InitializeAsync(string billingId)
    {
        _billingId = billingId;
        InvoiceHtml = ErrorMessage = null;
        IsLoading = true;
        var request = new DownloadInvoiceRequest
        {
            AccessToken = session.AccessToken ?? string.Empty,
            DeviceInformation = DeviceInformationBuilder.Build(),
            Id = billingId,
        };
        var response = TryDeserialize<DownloadInvoiceResponse>(ExtractApiJson(await Task.Run(() => billing.DownloadInvoice(request))));
        if (response is { Result: Core.Common.ExecutionResult.Status.Success } && !string.IsNullOrEmpty(response.Data))
            InvoiceHtml = response.Data;
        else
        {
            ErrorMessage = loc["BillingInvoiceUnavailable"];
            IsLoading = false;
        }
    }

    [RelayCommand]
    private async Task Print()
    {
        if (InvoiceHtml is not { } html) return;
        var pdf = await export.ConvertToPdfAsync(html);
        if (pdf is null || !await export.OpenAsync(pdf, $"invoice-{_billingId}.pdf"))
            Notify(loc["BillingInvoiceExportFailed"], NotificationLevel.Error);
    }

    [RelayCommand]
    private async Task Download()
    {
        if (InvoiceHtml is not { } html) return;
        var pdf = await export.ConvertToPdfAsync(html);
        if (pdf is null)
            Notify(loc["BillingInvoiceExportFailed"], NotificationLevel.Error);
        else
            await fileSave.SaveAsync($"invoice-{_billingId}.pdf", pdf);
    }

    [RelayCommand]
    private void Close() => Close(false);
}
