/*
 * Fills the dashboard's balance card. RefreshAsync fetches the user profile and then the billing
 * summary, both on worker threads with the same token and device info. It drops both answers if
 * the session changed in the meantime. Otherwise it sets the balance, deposit and render-spent
 * values and rebuilds the pie through BuildSlices. A realtime balance message posts the same
 * refresh onto the UI thread. Resize only switches the wide layout flag.
 */
using Avalonia;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Avalonia.Threading;
using SollaTro.App.Messaging;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using SollaTro.App.Services.Session;
using SollaTro.Core.Business.Interface;
using SollaTro.Core.Dto.User;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Entity.Response;
using SollaTro.Core.Helper;

namespace SollaTro.App.ViewModels.Main.Dashboard;

/// <summary>One part of the spending pie: its 140x140 wedge, colour and title key.</summary>
public sealed record PieSlice(Geometry Geometry, IBrush Fill, string TitleKey);

/// <summary>
/// The balance card: balance and total deposit from the user's profile, spending from the billing
/// summary, and a pie of the spending parts.
/// </summary>
public sealed partial class BalanceStatisticsChartViewModel : ViewModelBase, IRecipient<UserBalanceChangedMessage>
{
    /// <summary>From this chart-area width on, the total-spent legend moves beside the pie.</summary>
    private const double WideWidth = 360;
    /// <summary>
    /// Half of the 140-unit square that both the wedges and the whole-circle ellipse are drawn in.
    /// </summary>
    private const double Radius = 70;

    private readonly IUserManager _userManager;
    private readonly IBillingManager _billingManager;
    private readonly ISessionService _session;
    private readonly IServiceProvider _services;

    [ObservableProperty] private double _balance;
    [ObservableProperty] private double _totalDeposit;
    [ObservableProperty] private double _renderSpent;
    /// <summary>The billing summary holds no storage charge, so this part stays 0.</summary>
    [ObservableProperty] private double _storageSpent;
    [ObservableProperty] private bool _isWide;
    [ObservableProperty] private IReadOnlyList<PieSlice> _slices = [];

    public BalanceStatisticsChartViewModel(IUserManager userManager, IBillingManager billingManager, ISessionService session, IServiceProvider services)
    {
        _userManager = userManager;
        _billingManager = billingManager;
        _session = session;
        _services = services;
        // The weak messenger does not hold this view model alive, and registration is what routes
        // UserBalanceChangedMessage to Receive.
        WeakReferenceMessenger.Default.Register(this);
    }

    /// <summary>A realtime balance change: the card reads the balance again.</summary>
    public void Receive(UserBalanceChangedMessage message) => Dispatcher.UIThread.Post(() => _ = RefreshAsync());

    /// <summary>
    /// Derived from two observable fields, so RefreshAsync raises its change by hand.
    /// </summary>
    public double TotalSpent => RenderSpent + StorageSpent;

    public bool HasSlices => Slices.Count > 0;

    /// <summary>Nothing deposited, spent or held yet.</summary>
    public bool IsEmpty => Balance == 0 && TotalDeposit == 0 && TotalSpent == 0;

    public void OnTabActivated() => _ = RefreshAsync();

    /// <summary>
    /// A width of 360 or more sets IsWide; 359.9 clears it.
    /// </summary>
    public void Resize(double width) => IsWide = width >= WideWidth;

    [RelayCommand]
    private void TopUp() => _services.GetRequiredService<IMainNavigator>().ShowTab("recharge");

    private async Task RefreshAsync()
    {
        var generation = _session.Generation;
        var token = _session.AccessToken ?? string.Empty;
        var device = DeviceInformationBuilder.Build();
        var me = await Task.Run(() => _userManager.HandleUserInformation(new UserInformationRequest { AccessToken = token, DeviceInformation = device }));
        var summary = await Task.Run(() => _billingManager.BillingDashboardView(new BaseRequest { AccessToken = token, DeviceInformation = device }));
        // A single check after both calls: if the session is no longer current, neither answer is
        // applied.
        if (!_session.IsCurrent(generation))
            return;
        // An unreadable profile leaves Balance and TotalDeposit at their previous values; the
        // summary is still applied below.
        if (ExtractApiJson(me) is { } meJson && JsonConvert.DeserializeObject<UserInformationResponse>(meJson)?.Data is { } entity)
        {
            var profile = UserInformationDto.Map(entity);
            Balance = profile.Balance;
            TotalDeposit = profile.Recharged;
        }
        if (ExtractApiJson(summary) is { } summaryJson && JsonConvert.DeserializeObject<GetBillingDashboardViewResponse>(summaryJson)?.Data is { } data)
            RenderSpent = data.TotalMainBalanceCharge;
        // The pie is rebuilt from the current fields even when one or both answers were
        // unreadable.
        Slices = BuildSlices(RenderSpent, StorageSpent);
        // These computed properties depend on fields the generated setters know nothing about, so
        // their bindings are refreshed explicitly.
        OnPropertyChanged(nameof(TotalSpent));
        OnPropertyChanged(nameof(HasSlices));
        OnPropertyChanged(nameof(IsEmpty));
    }

    /// <summary>The non-zero parts as wedges of one circle, clockwise from the top; one part alone is the whole circle.</summary>
    public static IReadOnlyList<PieSlice> BuildSlices(double render, double storage)
    {
        // Parts at zero or below are dropped, so 0 render and 0 storage give no slices and
        // HasSlices is false.
        var parts = new[] { (render, "#FF529421", "Dashboard.RenderSpent"), (storage, "#FFC1F069", "Dashboard.StorageSpent") }
            .Where(p => p.Item1 > 0).ToList();
        var total = parts.Sum(p => p.Item1);
        var slices = new List<PieSlice>();
        var start = 0.0;
        foreach (var (value, color, key) in parts)
        {
            // With render 30 and storage 10 the total is 40, so render sweeps 270 degrees from 0
            // and storage sweeps 90 from 270.
            var sweep = value / total * 360;
            var fill = new SolidColorBrush(Color.Parse(color));
            // One part would sweep 360 degrees, and an arc whose start and end points coincide
            // draws nothing, so a full ellipse is used instead.
            slices.Add(new PieSlice(parts.Count == 1 ? new EllipseGeometry(new Rect(0, 0, 2 * Radius, 2 * Radius)) : Wedge(start, sweep), fill, key));
            start += sweep;
        }
        return slices;
    }

    private static Geometry Wedge(double startDegrees, double sweepDegrees)
    {
        // Degrees run clockwise from the top in screen coordinates: 0 gives (70, 0), 90 gives
        // (140, 70) and 180 gives (70, 140).
        static Point At(double degrees) => new(Radius + Radius * Math.Sin(degrees * Math.PI / 180), Radius - Radius * Math.Cos(degrees * Math.PI / 180));
        var geometry = new StreamGeometry();
        using (var context = geometry.Open())
        {
            context.BeginFigure(new Point(Radius, Radius), true);
            context.LineTo(At(startDegrees));
            // A sweep over 180 degrees needs the large-arc flag; otherwise the arc would take the
            // short way round between the same two points.
            context.ArcTo(At(startDegrees + sweepDegrees), new Size(Radius, Radius), 0, sweepDegrees > 180, SweepDirection.Clockwise);
            context.EndFigure(true);
        }
        return geometry;
    }
}
