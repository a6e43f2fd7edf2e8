/*
 * Board kinds numbered 0 to 2 from NoHardware, the same values as ChannelType.
 */
namespace SollaRix.Server.Contract.Connections.Query.DeviceInterface
{
    public enum BoardTypeEnum
    {
        NoHardware = 0,
        Mainboard,
        ChannelBoard
    }
}
