namespace SollaTro.App.ViewModels.Main.Dashboard;

/// <summary>
/// Groups the dashboard sections and passes tab activation on to those that refresh.
/// </summary>
public sealed class MenuDashboardViewModel : ViewModelBase, ITabLifecycle
{
    public WelcomeViewModel Welcome { get; }
    public BannerViewModel Banner { get; }
    public HistoryViewModel History { get; }
    public StatisticInfoViewModel StatisticInfo { get; }
    public BalanceStatisticsChartViewModel BalanceStatisticsChart { get; }
    public PackageStatusViewModel PackageStatus { get; }
    public EarnMorePointViewModel EarnMorePoint { get; }
    public TalbeMexChannelDashboardViewModel TalbeMexChannel { get; }

    // Where the view's grid places each section: greeting and banner on top, the usage totals and
    // the balance card below them, packages on the left, earn-more above the history, the channel
    // under the balance card.
    public object TopLeftWidget => Welcome;
    public object TopRightWidget => Banner;
    public object SummaryWidget => StatisticInfo;
    public object SideWidget => BalanceStatisticsChart;
    public object BottomLeftWidget => PackageStatus;
    public object MiddleWidget => EarnMorePoint;
    public object BottomMiddleWidget => History;
    public object BottomRightWidget => TalbeMexChannel;

    public MenuDashboardViewModel(
        WelcomeViewModel welcome,
        BannerViewModel banner,
        HistoryViewModel history,
        StatisticInfoViewModel statisticInfo,
        BalanceStatisticsChartViewModel balanceStatisticsChart,
        PackageStatusViewModel packageStatus,
        EarnMorePointViewModel earnMorePoint,
        TalbeMexChannelDashboardViewModel talbeMexChannel)
    {
        Welcome = welcome;
        Banner = banner;
        History = history;
        StatisticInfo = statisticInfo;
        BalanceStatisticsChart = balanceStatisticsChart;
        PackageStatus = packageStatus;
        EarnMorePoint = earnMorePoint;
        TalbeMexChannel = talbeMexChannel;
    }

    /// <summary>
    /// PackageStatus, EarnMorePoint and TalbeMexChannel are not refreshed here. They keep what they
    /// loaded when built.
    /// </summary>
    public void OnTabActivated()
    {
        Welcome.Refresh();
        Banner.StartPolling();
        Banner.OnTabActivated();
        History.OnTabActivated();
        StatisticInfo.OnTabActivated();
        BalanceStatisticsChart.OnTabActivated();
    }

    /// <summary>
    /// Only banner polling is stopped on leaving. The other sections keep their data until the next
    /// activation.
    /// </summary>
    public void OnTabDeactivated() => Banner.StopPolling();
}
