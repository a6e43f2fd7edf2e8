/*
 * Carries raw Modbus bytes with their start address and an optional description.
 */
namespace NorraVio.Hardware.Commands;
public record ModbusCommand
{
    public required byte[] RawBytes { get; set; }
    public required ushort StartAddress { get; set; }
    public string Description { get; init; }
}
