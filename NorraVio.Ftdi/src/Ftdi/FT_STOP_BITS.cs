/*
 * Stop-bit codes: two stop bits is 0x02 and one is 0x00, so pass these constants, not bit counts.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorraVio.Ftdi.Ftdi
{
    [ExcludeFromCodeCoverage]
    public class FT_STOP_BITS
    {
        //1 stop bit.
        public const Byte FT_STOP_BITS_1 = 0x00;

        //2 stop bits.
        public const Byte FT_STOP_BITS_2 = 0x02;
    }
}
