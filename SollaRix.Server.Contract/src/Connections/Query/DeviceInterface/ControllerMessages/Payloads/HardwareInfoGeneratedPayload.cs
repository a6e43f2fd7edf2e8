/*
 * Payload describing a board's id, major revision, firmware version and date, and board type; all
 * six fields, time included, are plain strings.
 */
namespace SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads
{
    public class HardwareInfoGeneratedPayload : IPayload
    {
        public string Time { get; set; }
        public string BoardId { get; set; }
        public string BoardRevMajor { get; set; }
        public string FirmwareVersion { get; set; }
        public string FirmwareDate { get; set; }
        public string BoardType { get; set; }
    }
}
