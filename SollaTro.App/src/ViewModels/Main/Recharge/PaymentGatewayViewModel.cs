/*
 * Drives the top-up tab: the chosen gateway and the typed amount go to the payment manager for the
 * gateway's limits and for a quote in points, and Recharge checks the amount against those limits
 * before asking the server to create the payment. Each server call runs through Task.Run, and its
 * reply is read with ExtractApiJson and TryDeserialize; a reply that cannot be read leaves the
 * shown values as they were. A created payment stores its pay URL and invoice id and opens the
 * URL, which OpenPayUrl can open again later. Limits load when the tab activates or the gateway
 * changes, and quotes load when the gateway or the amount changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json.Linq;
using SollaTro.App.Messaging;
using SollaTro.App.Services.Localization;
using SollaTro.App.Services.Session;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Enums.Rental.Transaction;
using SollaTro.Core.Helper;

namespace SollaTro.App.ViewModels.Main.Recharge;

/// <summary>
/// The top-up tab: a gateway and an amount within the gateway's limits, the points the amount buys,
/// and Recharge, which creates the payment on the server (unpaid) and opens the gateway's page in
/// the browser. The card or wallet data never passes through the app; the payment shows as paid in
/// the history once the gateway settles it.
/// </summary>
public sealed partial class PaymentGatewayViewModel : ViewModelBase
{
    private readonly IPaymentManager _payments;
    private readonly ISessionService _session;

    [ObservableProperty] private GatewayItem _selectedGateway;
    [ObservableProperty] private string? _amount;
    [ObservableProperty] private decimal _minimum;
    [ObservableProperty] private decimal _maximum;
    [ObservableProperty] private double _points;
    [ObservableProperty] private double _bonusPoints;
    [ObservableProperty] private string? _errorMessage;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasPayment))]
    private string? _payUrl;

    [ObservableProperty] private string? _invoiceId;

    public PaymentGatewayViewModel(IPaymentManager payments, ISessionService session)
    {
        _payments = payments;
        _session = session;
        Gateways =
        [
            new(PaymentMethod.PAYPAL, "PayPal"),
            new(PaymentMethod.STRIPE, "Stripe"),
            new(PaymentMethod.MOMO, "MoMo"),
            new(PaymentMethod.ONEPAY, "OnePay"),
            new(PaymentMethod.PAYONEER, "Payoneer"),
            new(PaymentMethod.BANKING_VIETCOMBANK, "Vietcombank"),
        ];
        // Assigning the field rather than the property raises no change, so no limits or quote
        // load here; the first limits come from OnTabActivated.
        _selectedGateway = Gateways[0];
    }

    public sealed record GatewayItem(PaymentMethod Method, string Title);

    public IReadOnlyList<GatewayItem> Gateways { get; }

    public bool HasPayment => !string.IsNullOrEmpty(PayUrl);

    public void OnTabActivated() => _ = LoadConditionalAsync();

    public void OnTabDeactivated()
    {
    }

    partial void OnSelectedGatewayChanged(GatewayItem value)
    {
        _ = LoadConditionalAsync();
        // Neither call is awaited, so the limits and the quote for the new gateway load side by
        // side.
        _ = CalculateAsync();
    }

    partial void OnAmountChanged(string? value) => _ = CalculateAsync();

    private async Task LoadConditionalAsync()
    {
        var request = new GetPaymentConditionalRequest { AccessToken = _session.AccessToken ?? string.Empty, DeviceInformation = DeviceInformationBuilder.Build(), PaymentMethod = SelectedGateway.Method };
        var result = await Task.Run(() => _payments.GetPaymentConditional(request));
        // When the reply cannot be read, the limits of the previous gateway stay in place.
        if (TryDeserialize<GetPaymentConditionalResponse>(ExtractApiJson(result))?.Data is { } limits)
            (Minimum, Maximum) = (limits.Minimum, limits.Maximum);
    }

    private async Task CalculateAsync()
    {
        // An empty, non-numeric, zero or negative amount clears the quote without calling the
        // server.
        if (!long.TryParse(Amount, out var amount) || amount <= 0)
        {
            (Points, BonusPoints) = (0, 0);
            return;
        }
        var request = new PaymentCalculateRequest { AccessToken = _session.AccessToken ?? string.Empty, DeviceInformation = DeviceInformationBuilder.Build(), Amount = amount, PaymentMethod = SelectedGateway.Method };
        var result = await Task.Run(() => _payments.PaymentCalculate(request));
        // The quote is kept only if the box still holds the amount it was asked for: typing 100
        // and then 1000 drops a late reply for 100.
        if (TryDeserialize<PaymentCalculateResponse>(ExtractApiJson(result))?.Data is { } quote && Amount == amount.ToString())
            (Points, BonusPoints) = (quote.TalbemexPoint ?? 0, quote.BonusPoint ?? 0);
    }

    /// <summary>Creates the payment for the amount and opens its gateway page; refused outside the gateway's limits.</summary>
    [RelayCommand]
    public async Task RechargeAsync()
    {
        ErrorMessage = null;
        var loc = LocalizationService.Instance;
        // A Maximum of 0 means there is no upper limit: with Minimum 10 and Maximum 0, an amount
        // of 5 is refused and 1000000 passes.
        if (!long.TryParse(Amount, out var amount) || amount <= 0 || amount < Minimum || (Maximum > 0 && amount > Maximum))
        {
            ErrorMessage = string.Format(loc?["Recharge.Payment.AmountOutOfRange"] ?? "{0} - {1}", Minimum, Maximum);
            return;
        }
        IsBusy = true;
        try
        {
            var request = new RechargeRequest { AccessToken = _session.AccessToken ?? string.Empty, DeviceInformation = DeviceInformationBuilder.Build(), Amount = amount, PaymentMethod = SelectedGateway.Method };
            var result = await Task.Run(() => _payments.CreatePayment(request));
            var response = TryDeserialize<RechargeResponse>(ExtractApiJson(result));
            // The pay URL is read from MainData under PayUrl, and a reply without it counts as a
            // failure even when its status is Success.
            var url = (response?.Data?.MainData as JObject)?.Value<string>("PayUrl");
            if (response is not { Result: Core.Common.ExecutionResult.Status.Success } || string.IsNullOrEmpty(url))
            {
                ErrorMessage = loc?["Recharge.Payment.CreateFailed"] ?? "Recharge.Payment.CreateFailed";
                return;
            }
            // Data cannot be null here, because the check above needed a URL read from it.
            InvoiceId = response.Data!.InvoiceResult?.InvoiceId;
            PayUrl = url;
            OpenUrl(url);
            Notify(loc?["Recharge.Payment.Created"] ?? "Recharge.Payment.Created", NotificationLevel.Info);
        }
        finally
        {
            // Cleared on every way out, including the early return and an exception from the call.
            IsBusy = false;
        }
    }

    [RelayCommand]
    private void OpenPayUrl()
    {
        if (PayUrl is { } url)
            OpenUrl(url);
    }
}
