/*
 * Export stream states, implicitly numbered 0, 1 and 2 in declared order.
 */
namespace NorraVio.Device.Messages.Scripts;

public enum ExportDataStreamStateDto
{
    Started,
    Live,
    Ended
}
