/*
 * Checks the pricing and provisioning helpers: FixedRentalPlan for prepaid blocks, PaygUsage for
 * metered time and wallet draws, VmMachineEstimate for boot timing and the progress bar, and
 * VmMachineCreateImage, MachineRemotePassword and UbuntuImageFile for the fields a new machine
 * gets. The pricing cases share one package priced at 1.2 per hour, 20 per day and 100 per week,
 * with no hour price of its own and a 0.5 minimum boot charge.
 */
using TalbeMex.Core;

namespace SollaTro.Tests.Lib;

public class RentalAndMachineTests
{
    private static readonly GpuPackage Package = new()
    {
        Pricing = 1.2m, PriceHour = 0m, PriceDay = 20m, PriceWeek = 100m, MinimumBoot = 0.5m,
    };

    [Fact]
    public void FixedRentalChargesWholeBlocksAndEndsAfterThem()
    {
        var start = new DateTimeOffset(2026, 1, 31, 10, 0, 0, TimeSpan.Zero);

        // Three day blocks at 20 each give 60.
        Assert.Equal(60m, FixedRentalPlan.Charge(Package, BillingPeriod.Day, 3));
        // An hour block without its own price falls back to the package pricing; units below one count as one.
        Assert.Equal(1.2m, FixedRentalPlan.Charge(Package, BillingPeriod.Hour, 0));
        Assert.Equal(start.AddDays(14), FixedRentalPlan.EndFrom(start, BillingPeriod.Week, 2));
        // A month from 31 January ends on 28 February at the same time, because February has no
        // 31st.
        Assert.Equal(new DateTimeOffset(2026, 2, 28, 10, 0, 0, TimeSpan.Zero), FixedRentalPlan.EndFrom(start, BillingPeriod.Month, 1));
    }

    [Fact]
    public void PayAsYouGoChargesElapsedTimeWithTheMinimumBootAsFloor()
    {
        var start = new DateTimeOffset(2026, 1, 1, 10, 0, 0, TimeSpan.Zero);

        // 90 minutes at 1.2 per hour is 1.8. Five minutes would be 0.1, so the 0.5 floor applies.
        // A negative elapsed time charges nothing rather than the floor.
        Assert.Equal(1.8m, PaygUsage.Charge(Package, start, start.AddMinutes(90), null));
        Assert.Equal(0.5m, PaygUsage.Charge(Package, start, start.AddMinutes(5), null));
        Assert.Equal(0m, PaygUsage.Charge(Package, start, start.AddMinutes(-5), null));

        // Extra balance is spent first, and never more than the wallet holds.
        Assert.Equal(new WalletTake(1.8m, 0.2m, 0m), PaygUsage.TakeFunds(1.8m, 1m, 1m));
        // With 1 in each of the two funds, a 1.8 charge is taken whole and leaves 0.2. A 5 charge
        // is capped at the 2 held and leaves nothing.
        Assert.Equal(new WalletTake(2m, 0m, 0m), PaygUsage.TakeFunds(5m, 1m, 1m));
    }

    [Fact]
    public void BootEstimateAddsAckCopyAndRebootAndSplitsBandwidth()
    {
        const long image = 200L * 1024 * 1024 * 1024;
        // The plan holds acknowledgement, copy and reboot seconds. Its total, 5 + 240 + 180 = 425,
        // is what FormatRemaining shows as 7m 5s.
        var plan = VmMachineEstimate.BootPlan(image, 2, 1, 0);

        // 200 GiB at 1.1 GiB/s is 182 s, rounded up to whole minutes.
        Assert.Equal(new ActivityPlan(5, 240, 180), plan);
        // Two transfers at once halve the speed.
        Assert.Equal(420, VmMachineEstimate.BootPlan(image, 1, 1, 1).CopySeconds);

        // In the first Compose case, 1 is the 5-second acknowledgement as a percent of 425, and
        // 420 is the copy and reboot still ahead. With progress 100 and a completion time, the bar
        // reads 100 with nothing left.
        var started = new DateTime(2026, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        // Before copy progress arrives the bar stops at the end of the pre-copy phase.
        Assert.Equal(new BarProgress(1, 420), VmMachineEstimate.Compose(plan, started, started.AddSeconds(60), null, null, null, null, null));
        Assert.Equal(new BarProgress(100, 0), VmMachineEstimate.Compose(plan, started, started.AddHours(1), 100, null, null, null, started.AddMinutes(10)));
        Assert.Equal("7m 5s", VmMachineEstimate.FormatRemaining(plan.TotalSeconds));
    }

    [Fact]
    public void NewMachineGetsGeneratedNamesAndAPasswordAndItsUserImagePath()
    {
        var machine = new Machine { Id = 12, OperatingSystem = OperatingSystemKind.Ubuntu, UserId = "u1", UserName = "ann" };

        // For an Ubuntu machine with ServiceKind.All, the defaults set the status to Creating and
        // generate an image name tied to id 12 and a computer name. They also narrow the service
        // kind to DorvoNex and create a 16-character password that contains a digit.
        VmMachineCreateImage.ApplyMemoryDefaults(machine, null, "pkg", null, ServiceKind.All);

        Assert.Equal(MachineStatus.Creating, machine.Status);
        Assert.True(VmMachineCreateImage.IsImageName(machine.ImageName, 12));
        Assert.True(VmMachineCreateImage.IsComputerName(machine.ComputerName));
        Assert.Equal(ServiceKind.DorvoNex, machine.ServiceKind);
        Assert.Equal(16, machine.RemotePassword!.Length);
        Assert.Contains(machine.RemotePassword, char.IsDigit);
        // The user image goes into the normalized default shared folder under the user id, named
        // after the image with the Ubuntu extension, not into the master's folder.
        Assert.Equal(Path.Combine(VmMachineCreateImage.NormalizeSharedFolder(null), "u1", machine.ImageName + ".ubimg"),
            VmMachineCreateImage.BuildUserImagePath(machine, @"\\nas\masters\ubuntu.raw"));

        // Ensure leaves an existing password unchanged.
        machine.RemotePassword = "kept";
        MachineRemotePassword.Ensure(machine);
        Assert.Equal("kept", machine.RemotePassword);
    }

    [Theory]
    [InlineData(OperatingSystemKind.Windows, @"\\nas\m\win.vhd", ".vhd")]
    [InlineData(OperatingSystemKind.Windows, null, ".vhdx")]
    [InlineData(OperatingSystemKind.Ubuntu, @"\\nas\m\u.vhdx", ".ubimg")]
    public void UserImageExtensionFollowsTheOsAndMaster(OperatingSystemKind os, string? master, string expected)
    {
        // A Windows copy keeps the master's .vhd extension and gets .vhdx when there is no master.
        // Ubuntu gets .ubimg even from a .vhdx master.
        Assert.Equal(expected, UbuntuImageFile.UserImageExtension(os, master));
    }
}
