namespace NorraVio.Core.Message;

/// <summary>
/// Which actor of the controller a message from a server or the UI goes to. The server sends the
/// first three by number, so their order stays.
/// </summary>
public enum ServerMessageTarget
{
    Script,
    Controller,
    Maintenance,
    Server
}
