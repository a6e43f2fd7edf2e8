/*
 * Exception that keeps the failing FT_STATUS and puts it before the reason in its message.
 */
using NorraVio.Ftdi.Ftdi;

namespace NorraVio.Ftdi.Exceptions;

public class FtdiException : Exception
{
    public FtdiException(FT_STATUS status, string reason) : base($"{status} - {reason}")
    {
        Status = status;
    }

    public FT_STATUS Status { get; }
}
