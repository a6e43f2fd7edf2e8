using System.Diagnostics.CodeAnalysis;

namespace NorraVio.Ftdi.Ftdi
{
    /// <summary>
    /// Bit flags for Purge; combine with OR to clear both buffers (0x03).
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class FT_PURGE
    {
        //Purge receive buffer.
        public const Byte FT_PURGE_RX = 0x01;

        //Purge transmit buffer.
        public const Byte FT_PURGE_TX = 0x02;
    }
}
