/*
 * Kinds of hardware a channel reports, numbered 0 to 2.
 */
namespace SollaRix.Server.Contract.Connections
{
    public enum ChannelType
    {
        NoHardware = 0,
        MainBoard = 1,
        ChannelBoard = 2,
    }
}
