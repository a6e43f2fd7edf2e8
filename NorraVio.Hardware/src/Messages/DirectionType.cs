namespace NorraVio.Hardware.Messages;

/// <summary>
/// Whether bytes went to the hardware or came from it.
/// </summary>
public enum DirectionType
{
    Send,
    Receive
}
