/*
 * Exception type for hardware communication failures, with one constructor taking a message and
 * another that also wraps an underlying exception.
 */
namespace NorraVio.Hardware.HardwareCommunications;

public class HardwareCommunicationException: Exception
{
    public HardwareCommunicationException(string message) : base(message)
    {
    }

    public HardwareCommunicationException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
