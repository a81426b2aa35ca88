/*
 * Checks four things: matching reported MAC addresses to physical servers, comparing MAC texts,
 * the entity-to-table map in DbSchema, and the bell notification rules. The MAC cases show that
 * separators and letter case are ignored, while length and hex digits are not. The schema cases
 * show lookup by entity type, with a refusal for unmapped types.
 */
using TalbeMex.Core;

namespace SollaTro.Tests.Lib;

public class ServerAndSchemaTests
{
    [Fact]
    public void ServerIsBoundByItsBestMatchingMac()
    {
        // Server 1 holds the first address as its second MAC and the other in dotted BMC form.
        // Server 2 holds the first address as its primary. Server 3 is deleted and is not bound.
        var servers = new[]
        {
            new PhysicalServer { Id = 1, MacAddress2 = "AA-BB-CC-00-00-01", BmcMacAddress = "aabb.cc00.0002" },
            new PhysicalServer { Id = 2, MacAddress = "aa:bb:cc:00:00:01" },
            new PhysicalServer { Id = 3, MacAddress = "aa:bb:cc:00:00:02", Deleted = true },
        };

        var bound = PhysicalServerMacBinder.Resolve(servers, ["AA:BB:CC:00:00:01", "aa:bb:cc:00:00:02", " "]);

        // Server 1 has two secondary matches (2), server 2 one primary match (2): the earlier wins the tie.
        Assert.Equal(1, bound!.Id);
        // A bare 12-digit hex text matches server 2's primary MAC and scores 2.
        Assert.Equal(2, PhysicalServerMacBinder.Score(servers[1], ["aabbcc000001"]));
        // An address that no server has, or an empty list, binds no server.
        Assert.Null(PhysicalServerMacBinder.Resolve(servers, ["aa:bb:cc:00:00:09"]));
        Assert.Null(PhysicalServerMacBinder.Resolve(servers, []));
    }

    [Theory]
    [InlineData("aa:bb:cc:dd:ee:ff", "AA-BB-CC-DD-EE-FF", true)]
    [InlineData("aabb.ccdd.eeff", "AABBCCDDEEFF", true)]
    [InlineData("aa:bb:cc:dd:ee:ff", "aa:bb:cc:dd:ee:00", false)]
    [InlineData("aa:bb:cc:dd:ee", "aa:bb:cc:dd:ee", false)]
    [InlineData("zz:bb:cc:dd:ee:ff", "zz:bb:cc:dd:ee:ff", false)]
    [InlineData("aa:bb:cc:dd:ee:ff", null, false)]
    public void MacTextsCompareAsAddresses(string mac, string? other, bool expected)
    {
        Assert.Equal(expected, MacAddressText.Equals(mac, other));
    }

    [Fact]
    public void EntityTableAndColumnsAreLookedUp()
    {
        var table = DbSchema.For<Machine>();

        Assert.Equal("VM_MACHINE", table.Name);
        Assert.Equal(("ID", nameof(Machine.Id)), (table.KeyColumn, table.KeyProperty));
        Assert.True(table.HasDeleted);
        Assert.Contains(new DbColumn("MAC_ADDRESS", nameof(Machine.MacAddress)), table.Columns);
        Assert.Contains(DbSchema.All, t => t.EntityType == typeof(Account) && t.Name == "USERS");
        Assert.False(DbSchema.For<Wallet>().HasDeleted);
    }

    [Fact]
    public void UnmappedEntityIsRefused()
    {
        Assert.False(DbSchema.TryGet(typeof(DiskSyncProgressMessage), out _));
        Assert.Throws<InvalidOperationException>(() => DbSchema.For<DiskSyncProgressMessage>());
    }

    /// <summary>
    /// With no settings row the user is notified. With a row, a flag such as " TRUE " or "1" turns
    /// it on, while "yes" or a missing flag does not.
    /// </summary>
    [Theory]
    [InlineData(false, null, true)]
    [InlineData(true, " TRUE ", true)]
    [InlineData(true, "1", true)]
    [InlineData(true, "yes", false)]
    [InlineData(true, null, false)]
    public void BellNotificationFollowsTheUsersFlag(bool rowExists, string? flag, bool expected)
    {
        Assert.Equal(expected, BellNotificationRules.ShouldNotify(rowExists, flag));
    }

    [Fact]
    public void BellNotificationKindsMapToTheirSettingColumns()
    {
        // Several kinds share a column: a running machine uses BOOT_SUCCESS and a new fixed rental
        // uses BALANCE_CHANGE. An undefined kind throws.
        Assert.Equal("RECHARGE", BellNotificationRules.SettingColumn(BellNotificationKind.Recharge));
        Assert.Equal("BOOT_SUCCESS", BellNotificationRules.SettingColumn(BellNotificationKind.MachineIsRunning));
        Assert.Equal("BALANCE_CHANGE", BellNotificationRules.SettingColumn(BellNotificationKind.CreatedFixedRental));
        Assert.Throws<ArgumentOutOfRangeException>(() => BellNotificationRules.SettingColumn((BellNotificationKind)99));
    }
}
