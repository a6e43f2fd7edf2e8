/*
 * Tester kinds with explicit numbers, where NotIdentified is zero and the default.
 */
namespace NorraVio.Device.Messages.Messages;

public enum TesterTypeDto {
    NotIdentified = 0,
    I16 = 1,
    X8 = 2,
}
