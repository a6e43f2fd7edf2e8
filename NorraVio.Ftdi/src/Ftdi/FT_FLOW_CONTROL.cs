using System.Diagnostics.CodeAnalysis;

namespace NorraVio.Ftdi.Ftdi
{
    /// <summary>
    /// Values passed as the flowControl argument of SetFlowControl, with the XON and XOFF
    /// characters used by the serial link.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class FT_FLOW_CONTROL
    {
        public const ushort FT_FLOW_NONE = 0x0000;

        public const ushort FT_FLOW_RTS_CTS = 0x0100;

        public const byte XON = 0x11;

        public const byte XOFF = 0x13;
    }
}
