/*
 * Settings object holding one heartbeat interval as a TimeSpan.
 */
namespace NorraVio.Settings;

public class HeartbeatSettings
{
    public TimeSpan HeartbeatInterval { get; set; }
}
