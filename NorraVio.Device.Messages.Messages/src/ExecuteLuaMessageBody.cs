namespace NorraVio.Device.Messages.Messages;

/// <summary>
/// The body of POST api/connections/luacommand: a Lua command for the given channels.
/// </summary>
public class ExecuteLuaMessageBody
{
    public Guid[] ChannelIds { get; set; } = [];

    public string Script { get; set; } = string.Empty;
}
