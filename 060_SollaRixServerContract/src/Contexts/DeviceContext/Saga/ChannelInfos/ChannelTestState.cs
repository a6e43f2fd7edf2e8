namespace SollaRix.Server.Contract.Contexts.DeviceContext.Saga.ChannelInfos
{
    /// <summary>
    /// Error is set to 99 to keep it apart from the ordered states.
    /// </summary>
    public enum ChannelTestState
    {
        Idle = 0,
        Reset = 1,
        Testing=2,
        Error = 99
    }
}
