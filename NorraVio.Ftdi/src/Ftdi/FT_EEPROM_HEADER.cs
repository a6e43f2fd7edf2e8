using System.Runtime.InteropServices;

namespace NorraVio.Ftdi.Ftdi
{

    // The following structures are defined for use with the relevant device types (FT_232B_EEPROM_STRUCTURE for FT232BM and FT245BM devices and so on)
    // The fields in the FT_EEPROM_HEADER structure are common to all device types and must be fully defined
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    internal struct FT_EEPROM_HEADER
    {
        /// <summary>
        /// Field order, field sizes and Pack = 4 set the unmanaged layout. Reordering or retyping
        /// any field changes what native code reads.
        /// </summary>
        public uint deviceType; // FTxxxx device type to be programmed
        public ushort VendorId; // 0x0403
        public ushort ProductId; // 0x6001

        public byte SerNumEnable; // non-zero if serial number to be used
        public ushort MaxPower; // 0 < MaxPower <= 500
        public byte SelfPowered; // 0 = bus powered, 1 = self powered
        public byte RemoteWakeup; // 0 = not capable, 1 = capable
        public byte PullDownEnable; // non-zero if pull down enabled
    }
}
