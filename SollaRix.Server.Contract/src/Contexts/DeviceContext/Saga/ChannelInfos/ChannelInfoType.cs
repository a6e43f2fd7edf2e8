namespace SollaRix.Server.Contract.Contexts.DeviceContext.Saga.ChannelInfos
{
    /// <summary>
    /// The hardware kinds share their numbers with ChannelType, so the two can be converted by
    /// value; Voltage is what a new channel shows until its type is known.
    /// </summary>
    public enum ChannelInfoType
    {
        NoHardware = 0,
        MainBoard = 1,
        ChannelBoard = 2,
        Voltage = 3,
    }
}
