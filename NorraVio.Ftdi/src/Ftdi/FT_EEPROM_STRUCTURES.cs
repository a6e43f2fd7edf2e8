namespace NorraVio.Ftdi.Ftdi
{
    // EEPROM contents per device family, as IFtdiDevce reads and writes them. The program never
    // programs an EEPROM, so these carry no fields yet.
    public class FT232B_EEPROM_STRUCTURE { }

    public class FT2232_EEPROM_STRUCTURE { }

    public class FT232R_EEPROM_STRUCTURE { }

    public class FT2232H_EEPROM_STRUCTURE { }

    public class FT4232H_EEPROM_STRUCTURE { }

    public class FT232H_EEPROM_STRUCTURE { }

    public class FT_XSERIES_EEPROM_STRUCTURE { }
}
