namespace SollaRix.Server.Contract.Contexts.DeviceContext.Saga.ChannelInfos
{
    /// <summary>
    /// What a channel's test is doing. Error is set to 99 to keep it apart from the ordered states.
    /// </summary>
    public enum ChannelTestState
    {
        Idle = 0,
        Reset = 1,
        Testing = 2,
        NotTesting = 3,
        Finished = 4,
        Error = 99
    }
}
