/*
 * Turns any FT_STATUS other than FT_OK into a thrown FtdiException carrying that status and the
 * message.
 */
using NorraVio.Ftdi.Exceptions;
using NorraVio.Ftdi.Ftdi;

namespace NorraVio.Ftdi.Extensions;

public static class FluentFtdiExtensions
{
    public static void ThrowIfNotOk(this FT_STATUS ftdi, string message)
    {
        if (ftdi != FT_STATUS.FT_OK)
        {
            throw new FtdiException(ftdi, message);
        }
    }
}
