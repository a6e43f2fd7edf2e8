/*
 * Controller message payload with a time string, electrode count, EEPROM detection and read
 * results as ints, and the raw EEPROM content string.
 */
namespace SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads
{
    public class CellInfoGeneratedPayload : IPayload
    {
        public string Time { get; set; }
        public int NumberOfElectrodesDetected { get; set; }
        public int EepromDetected { get; set; }
        public int EepromReadSuccess { get; set; }
        public string EepromContent { get; set; }
    }
}
