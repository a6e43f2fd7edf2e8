/*
 * Carries EEPROM settings as public fields on top of FT_EEPROM_DATA; a new instance starts with
 * both enable flags true and USBVersion at 0x200.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorraVio.Infrastructure.Ftdi
{
    [ExcludeFromCodeCoverage]
    public class FT232B_EEPROM_STRUCTURE : FT_EEPROM_DATA
    {
        public bool SerNumEnable = true;
        public bool PullDownEnable;
        public bool USBVersionEnable = true;
        public ushort USBVersion = 0x200;

        public FT232B_EEPROM_STRUCTURE()
        { }
    }
}
