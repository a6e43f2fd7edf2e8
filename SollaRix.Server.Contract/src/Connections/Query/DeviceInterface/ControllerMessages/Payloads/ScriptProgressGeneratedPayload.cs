namespace SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads
{
    /// <summary>
    /// Payload reporting script progress as cycle, step and percent strings, alongside time and
    /// message count; none are parsed here.
    /// </summary>
    public class ScriptProgressGeneratedPayload : IPayload
    {
        public string Time { get; set; }
        public string MsgCount { get; set; }
        public string Cycle { get; set; }
        public string Step { get; set; }
        public string Percent { get; set; }
    }
}
