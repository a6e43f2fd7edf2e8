/*
 * Tester kinds, where NotIdentified has value 0 and is therefore the enum's default.
 */
namespace NorraVio.Device.State;

public enum TesterType
{
    NotIdentified, I16, X8
}
