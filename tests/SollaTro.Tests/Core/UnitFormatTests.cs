using SollaTro.Core.Dto.Content;
using SollaTro.Core.Helper.Unit;

namespace SollaTro.Tests.Core;

public class UnitFormatTests
{
    /// <summary>
    /// Units step by 1024: 1023 stays in bytes, and 1536 / 1024 = 1.5 KB.
    /// </summary>
    [Theory]
    [InlineData(0, "0 B")]
    [InlineData(1023, "1023 B")]
    [InlineData(1536, "1.5 KB")]
    [InlineData(1572864, "1.5 MB")]
    [InlineData(5L * 1024 * 1024 * 1024 * 1024, "5 TB")]
    public void Bytes_take_the_largest_unit_of_at_least_one(long bytes, string expected)
    {
        Assert.Equal(expected, ConvertByteToHumanReadable.Convert(bytes));
    }

    [Fact]
    public void Speed_is_bytes_per_second()
    {
        // 2621440 / 1048576 = 2.5 MB per second.
        Assert.Equal("2.5 MB/s", ConvertSpeedToHumanReadable.Convert(2621440));
    }

    [Fact]
    public void Transferred_is_shown_in_the_unit_of_the_total()
    {
        // 524288 bytes would read 512 KB alone; it is shown in the total's unit as 0.5 MB.
        var task = new TaskItemDto { Size = 3 * 1024 * 1024, Transferred = 512 * 1024 };
        Assert.Equal("3 MB", task.SizeHumanReadable);
        Assert.Equal("0.5 MB", task.TransferredHumanReadable);
    }
}
