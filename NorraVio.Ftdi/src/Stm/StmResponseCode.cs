/*
 * Reply codes stored as character values, with 'y' meaning Acknowledged.
 */
namespace NorraVio.Ftdi.Stm;

public enum StmResponseCode
{
    Acknowledged = 'y',
    NotAcknowledged = '\u001f'
}
