namespace SollaRix.Server.Contract.Infrastructure.Settings;

/// <summary>
/// User and password the server gives a tester's MQTT broker for every controller connection,
/// bound from configuration.
/// </summary>
public class ControllerMqttSettings
{
    public string UserName { get; set; }
    public string Password { get; set; }
}
