/*
 * Holds EEPROM settings as public fields on top of FT_EEPROM_DATA. A new instance has
 * SerNumEnable, USBVersionEnable, AIsVCP and BIsVCP set to true and USBVersion set to 0x200, and
 * every other flag false.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorraVio.Infrastructure.Ftdi
{
    [ExcludeFromCodeCoverage]
    public class FT2232_EEPROM_STRUCTURE : FT_EEPROM_DATA
    {
        public bool SerNumEnable = true;
        public bool PullDownEnable;
        public bool USBVersionEnable = true;
        public ushort USBVersion = 0x200;
        public bool AIsVCP = true;
        public bool BIsVCP = true;
        public bool AIsHighCurrent;
        public bool BIsHighCurrent;
        /// <summary>
        /// Each side, A and B, has three interface flags that are separate fields, so callers
        /// decide which of them to set.
        /// </summary>
        public bool IFAIsFifo;
        public bool IFAIsFifoTar;
        public bool IFAIsFastSer;
        public bool IFBIsFifo;
        public bool IFBIsFifoTar;
        public bool IFBIsFastSer;

        public FT2232_EEPROM_STRUCTURE()
        { }
    }
}
