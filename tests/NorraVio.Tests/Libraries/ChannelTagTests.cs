/*
 * Checks how ChannelTag builds a stable Id, the tester type and the FTDI channel from its
 * description string, and the display name it gives each channel.
 */
using NorraVio.Hardware.Extensions;
using NorraVio.Hardware.HardwareCommunications;

namespace NorraVio.Tests.Libraries;

public class ChannelTagTests
{
    [Fact]
    public void Id_depends_on_description_and_short_serial_only()
    {
        var first = new ChannelTag("4:0:1", "4", "0", 11, "PAM32_V23_A0009 B", "3");
        // Differs from first in every argument except the description and the last one, and must
        // still get the same Id.
        var moved = new ChannelTag("5:7.9", "5", "7", 99, "PAM32_V23_A0009 B", "3");
        // Only the last argument differs from first, which is enough for a different Id.
        var other = new ChannelTag("4:0:1", "4", "0", 11, "PAM32_V23_A0009 B", "4");

        Assert.Equal(first.Id, moved.Id);
        Assert.NotEqual(first.Id, other.Id);
        // In the big-endian byte layout the high nibble of byte 6 holds the UUID version, so the
        // Id must be a name-based version 5 UUID.
        Assert.Equal(5, first.Id.ToByteArray(true)[6] >> 4);
        Assert.Equal("PAM32", first.TesterType);
        Assert.Equal("B", first.ChannelOnFtdi);
        // A description without a third underscore-separated part is refused.
        Assert.Throws<ArgumentException>(() => new ChannelTag("p", "1", "1", 1, "PAM32_V23 B", "3"));
    }

    [Fact]
    public void Channel_name_follows_ftdi_channel_and_position_or_the_serial_number()
    {
        Assert.Equal("Channel 10", new ChannelTag("p", "1", "1", 1, "PAM32_V23_A0009 B", "3").GenerateChannelName());
        // FTDI channel D gives a name built from the serial part of the description with the
        // suffix MB, for either tester type and any last argument.
        Assert.Equal("SN-A0009 MB", new ChannelTag("p", "1", "1", 1, "PAM32_V23_A0009 D", "5").GenerateChannelName());
        Assert.Equal("SN-X0001 MB", new ChannelTag("p", "1", "1", 1, "PCH1_V1_X0001 D", "9").GenerateChannelName());
    }
}
