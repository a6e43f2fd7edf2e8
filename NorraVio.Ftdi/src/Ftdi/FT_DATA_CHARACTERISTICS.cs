using System.Diagnostics.CodeAnalysis;

namespace NorraVio.Ftdi.Ftdi
{
    /// <summary>
    /// Values passed as the dataBits argument of SetDataCharacteristics.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class FT_DATA_BITS
    {
        public const byte FT_BITS_8 = 0x08;
    }

    /// <summary>
    /// Values passed as the parity argument of SetDataCharacteristics.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class FT_PARITY
    {
        public const byte FT_PARITY_NONE = 0x00;
    }

    /// <summary>
    /// Baud rates passed to SetBaudRate.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class FT_BAUD_RATE
    {
        public const uint FT_BAUD_6000000 = 6000000;
    }
}
