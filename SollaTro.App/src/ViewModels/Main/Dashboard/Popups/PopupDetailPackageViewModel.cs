/*
 * Shows one package at a time from a fixed list and moves through it by index. Changing Index
 * re-raises the shown package, both navigation flags and the commands' can-execute state, so the
 * buttons disable at either end. Deploy closes the dialog with the package at the current index;
 * close gives null. PackageDetail turns a package entity into the strings and flags the popup
 * binds to.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SollaTro.Core.Entity.Rental;

namespace SollaTro.App.ViewModels.Main.Dashboard.Popups;

/// <summary>
/// The dashboard package widget's detail popup: one package of the list at a time (previous/next);
/// deploy closes it with that package, close with null.
/// </summary>
public sealed partial class PopupDetailPackageViewModel(IReadOnlyList<ServicePackageViewEntity> packages, int index)
    : DialogViewModelBase<ServicePackageViewEntity?>
{
    /// <summary>A package as the popup shows it. The catalogue holds no maintenance or per-part prices, so those rows stay hidden.</summary>
    public sealed class PackageDetail(ServicePackageViewEntity package)
    {
        public ServicePackageViewEntity Entity => package;
        public string Name => package.Name;
        /// <summary>
        /// A package counts as special only when its original hourly price is above the current
        /// one; equal prices show no struck-out price.
        /// </summary>
        public bool IsSpecial => package.PriceHourOriginal > package.PriceHour;
        public string? Discount => package.IsShowSaveOff ? "-" + package.SaveOffFormat : null;
        public string Tier => package.GetShortName;
        /// <summary>
        /// The format keeps at most two decimals and drops trailing zeros: 12.5 shows as "12.5", 12
        /// as "12" and 12.456 as "12.46".
        /// </summary>
        public string? OriginalPrice => IsSpecial ? $"{package.PriceHourOriginal:0.##}" : null;
        public string FinalPrice => $"{package.PriceHour:0.##}";
        public double? PricePerHour => package.PriceHour;
        public string Micro => package.Microarchitecture;
        public string Cpus => package.DetailCpu;
        public string Ram => package.DetailMemory;
        public string Storage => package.DetailStorage;
        public bool HasMaintenance => false;
        public bool HasNoMaintenance => true;
        public List<string> ListSoftware => package.GetListSupportSoftware;
        public double? CpuPrice => null;
        public double? CpuSaving => null;
        public double? RamPrice => null;
        public double? RamSaving => null;
        public double? StoragePrice => null;
        public double? StorageSaving => null;
    }

    /// <summary>
    /// Package, HasPrevious and HasNext all read Index, so a step must raise each of them, and the
    /// commands must re-check CanExecute.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Package), nameof(HasPrevious), nameof(HasNext))]
    [NotifyCanExecuteChangedFor(nameof(PreviousCommand), nameof(NextCommand))]
    private int _index = index;

    /// <summary>
    /// A new wrapper is built on each read; it holds no state beyond the entity.
    /// </summary>
    public PackageDetail Package => new(packages[Index]);

    public bool IsLoading => false;

    public bool HasPrevious => Index > 0;

    /// <summary>
    /// With three packages, index 2 is the last, so HasNext is false there and the Next command
    /// disables.
    /// </summary>
    public bool HasNext => Index < packages.Count - 1;

    [RelayCommand(CanExecute = nameof(HasPrevious))]
    private void Previous() => Index--;

    [RelayCommand(CanExecute = nameof(HasNext))]
    private void Next() => Index++;

    [RelayCommand]
    private void OpenDeploy() => Close(packages[Index]);

    [RelayCommand]
    private void Close() => Close(null);
}
