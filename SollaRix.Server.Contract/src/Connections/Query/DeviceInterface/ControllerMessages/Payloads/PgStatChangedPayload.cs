/*
 * Payload for a PgStat change: connection matrix, GStat, bandwidth and current range as ints, with
 * PStatSetVolt, GStatSetAmpere, time and message count as strings.
 */
namespace SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads
{
    public class PgStatChangedPayload : IPayload
    {
        public string Time { get; set; }
        public string MsgCount { get; set; }
        public int ConnectionMatrix { get; set; }
        public int GStat { get; set; }
        public int BandwidthRange { get; set; }
        public int CurrentRange { get; set; }
        public string PStatSetVolt { get; set; }
        public string GStatSetAmpere { get; set; }
    }
}
