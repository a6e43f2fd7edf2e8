namespace SollaRix.Server.Services.Contexts.DeviceContext
{
    /// <summary>
    /// Something a channel can do (reset, detect a cell, run a script, ...). The capability classes
    /// beside this file are markers; a channel's list of them travels in the channel commands and
    /// events.
    /// </summary>
    public interface IChannelCapability
    {
    }
}
