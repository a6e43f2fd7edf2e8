namespace SollaRix.Server.Contract.Contexts.DeviceContext.Saga.ChannelInfos
{
    /// <summary>
    /// The same numbers as ChannelType, so the two can be converted by value.
    /// </summary>
    public enum ChannelInfoType
    {
        NoHardware = 0,
        Mainboard =1,
        Channelboard = 2,
    }
}
