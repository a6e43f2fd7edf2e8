/*
 * Ways a script run ends, implicitly numbered 0 to 2 in order.
 */
namespace NorraVio.Device.Messages.Scripts
{
    public enum ScriptExecutionEndTypeDto
    {
        Finished,
        Stopped,
        Aborted
    }
}
